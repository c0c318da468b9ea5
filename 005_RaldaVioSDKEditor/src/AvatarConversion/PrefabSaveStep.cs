/*
 * Saves the context's root object as a prefab asset named after the root's sanitized name in the
 * asset folder, keeps the object connected to it, and stores the result in the context.
 */
using UnityEditor;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class PrefabSaveStep : IImportStep
    {
        private const string PREFAB_EXTENSION = ".prefab";
        private readonly AssetNameSanitizer _nameSanitizer = new AssetNameSanitizer();
        public string ProgressText => aa.ý.生j();
        public void Execute(ImportContext context)
        {
            string prefabPath = context.AssetFolder + aa.ý.Ґ() + _nameSanitizer.ToSafeName(context.Root.name) + PREFAB_EXTENSION;
            bool success;
            UnityEngine.GameObject prefab = PrefabUtility.SaveAsPrefabAssetAndConnect(context.Root, prefabPath, InteractionMode.AutomatedAction, out success);
            // A missing prefab is treated as failure even when the success flag is set.
            if (!success || prefab == null)
            {
                throw new ImportException(aa.ý.生ν());
            }
            context.Prefab = prefab;
            context.Report.AddLine(aa.ý.生П() + prefabPath);
        }
    }
}
