/*
 * Declares an SDKWindow subclass whose only member is an empty public constructor.
 */
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Windows
{
    public class GenerateHashWindow : SDKWindow
    {
        public GenerateHashWindow()
        {
        }
    }
}
