// Stand-in for UnityEngine.SerializeField: marks a non-public field that Unity serializes.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
