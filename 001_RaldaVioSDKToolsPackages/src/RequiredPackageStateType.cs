/*
 * Three-valued enum naming which action a required package needs.
 */
using System;

namespace RaldaVio.SDK.Tools.Packages {
  [Serializable]
  public enum RequiredPackageStateType {
    Install,
    Update,
    Actual
  }
}
