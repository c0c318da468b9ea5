using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Windows
{
    public static class EditorHelper
    {
        /// <summary>The class whose code called the method that asks (the first class on the stack past the asking one).</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Type NameOfCallingClass()
        {
            var frames = new StackTrace(1).GetFrames();
            var asking = frames[0].GetMethod().DeclaringType;
            foreach (var frame in frames)
            {
                var type = frame.GetMethod().DeclaringType;
                if (type != asking) return type;
            }
            return asking;
        }
    }

    public static class EditorStyleHelper
    {
        public static class Styles
        {
            public static GUIStyle ScrollViewStyle() => new GUIStyle(GUI.skin.scrollView);
        }
    }
}
