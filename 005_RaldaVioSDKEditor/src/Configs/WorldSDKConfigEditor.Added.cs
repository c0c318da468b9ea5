/*
 * Members the world inspector pieces call and no piece defines: the created-assembly callback, the
 * scripting section's "?" action and the section numbers of the older layout.
 */
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs
{
    public partial class WorldSDKConfigEditor
    {
        // The asmdef was written: back to the picker, which lists it
        private void OnAssemblyCreatedCallback()
        {
            Target.AssemblyVisualise = false;
            SetupAssemblyNames();
        }

        // "?" of the scripting section: the user scripts wiki the section's help names
        private void DrawVisualScripting()
        {
            Application.OpenURL("https://docs.example/creator/scripting/userscripts.html");
        }
    }

    public static class SectionPriority
    {
        public const int Highest = 1;
        public const int High = 2;
    }
}
