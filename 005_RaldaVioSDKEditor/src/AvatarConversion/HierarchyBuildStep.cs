/*
 * Creates one GameObject per entry of the rig's transform list and stores each Transform in
 * context.Transforms under its path, where later steps look it up. Entries are read in list order,
 * and a child finds its parent only in that dictionary. The list must therefore open with the root
 * path and name every parent before its children. The root entry becomes context.Root, named after
 * the rig.
 */
using RaldaVio.AvatarTransfer.Contract;
using UnityEngine;
using Transform = UnityEngine.Transform;
using S = RaldaVio.SDK.Editor.AvatarConversion.LocalizationStrings.HierarchyBuild;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Reconstructs the full node hierarchy and local transforms.
    /// </summary>
    internal class HierarchyBuildStep : IImportStep
    {
        public string ProgressText => S.ProgressText;

        public void Execute(ImportContext context)
        {
            var rig = context.Package.Rig;

            // Checking the first entry up front means the root branch of CreateGameObject runs
            // before any child needs a parent.
            if (rig.Transforms[0].Path != RigPaths.Root)
            {
                throw new ImportException(S.FirstNotRoot);
            }

            foreach (var transformData in rig.Transforms)
            {
                // Path is the unique key, so a repeated path aborts the import instead of
                // overwriting the earlier Transform.
                if (context.Transforms.ContainsKey(transformData.Path))
                {
                    throw new ImportException(S.DuplicatePath + transformData.Path + S.DuplicatePathEnd);
                }

                var gameObject = CreateGameObject(context, rig, transformData);
                // These values are applied after parenting, so they are read as relative to the
                // parent.
                gameObject.transform.localPosition = transformData.LocalPosition.ToVector3();
                gameObject.transform.localRotation = transformData.LocalRotation.ToQuaternion();
                gameObject.transform.localScale = transformData.LocalScale.ToVector3();

                context.Transforms.Add(transformData.Path, gameObject.transform);
            }

            context.Report.AddLine(string.Format(S.CreatedTransforms, context.Transforms.Count));
        }

        private GameObject CreateGameObject(ImportContext context, ExportRigPackage rig, TransformData transformData)
        {
            if (transformData.Path == RigPaths.Root)
            {
                if (context.Root != null)
                {
                    throw new ImportException(S.MultipleRoots);
                }

                context.Root = new GameObject(rig.RootName);
                return context.Root;
            }

            var parentPath = RigPaths.GetParent(transformData.Path);
            // The parent must come from an earlier entry, because later entries have not been
            // created yet.
            if (!context.Transforms.TryGetValue(parentPath, out var parent))
            {
                throw new ImportException(S.ParentTransformNotFound + transformData.Path + S.NotPresent);
            }

            var child = new GameObject(transformData.Name ?? string.Empty);
            child.transform.SetParent(parent, false);
            return child;
        }
    }
}
