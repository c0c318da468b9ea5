// Stand-in for UnityEngine.InspectorNameAttribute: the name an enum value shows in the Inspector.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class InspectorNameAttribute : Attribute
    {
        public readonly string displayName;
        public InspectorNameAttribute(string displayName) { this.displayName = displayName; }
    }
}
