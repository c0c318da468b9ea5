/*
 * Contract for a pass given the full list of built materials and an import report.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal interface IMaterialFinisher
    {
        void Finish(IReadOnlyList<Material> materials, ImportReport report);
    }
}
