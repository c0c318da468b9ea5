// Stand-in for JetBrains.Annotations as shipped inside UnityEngine: code-analysis attributes, no behaviour.
using System;

namespace JetBrains.Annotations
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class NotNullAttribute : Attribute { }
}
