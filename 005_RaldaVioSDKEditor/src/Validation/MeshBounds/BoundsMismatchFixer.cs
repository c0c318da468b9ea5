using System.Collections.Generic;
using RaldaVio.Common.LanguageManagement.Internal;
using RaldaVio.SDK.Editor.UI.Localization;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Validation.MeshBounds
{
    internal class BoundsMismatchFixer
    {
        private const string UNDO_NAME = "Fix Mesh Bounds";

        public void Fix(IEnumerable<BoundsMismatch> mismatches)
        {
            Undo.SetCurrentGroupName(LM.FixMeshBoundsUndoName());
            var group = Undo.GetCurrentGroup();

            foreach (var mismatch in mismatches)
            {
                if (mismatch.Renderer == null)
                    continue;

                if (mismatch.Cause == BoundsMismatchCause.NoMesh)
                {
                    Undo.DestroyObjectImmediate(mismatch.Renderer);
                    continue;
                }

                if (mismatch.Renderer is not SkinnedMeshRenderer skinned)
                    continue;

                Undo.RecordObject(skinned, LM.FixMeshBoundsUndoName());
                skinned.localBounds = mismatch.FittedLocalBounds;
                PrefabUtility.RecordPrefabInstancePropertyModifications(skinned);
            }

            Undo.CollapseUndoOperations(group);
        }
        public void FixVariantA(IEnumerable<BoundsMismatch> mismatches)
        {
            Undo.SetCurrentGroupName(LM.FixMeshBoundsGroupName());
            var group = Undo.GetCurrentGroup();

            foreach (var mismatch in mismatches)
            {
                if (mismatch.Renderer == null)
                    continue;

                if (mismatch.Cause == BoundsMismatchCause.NoMesh)
                {
                    Undo.DestroyObjectImmediate(mismatch.Renderer);
                    continue;
                }

                if (mismatch.Renderer is not SkinnedMeshRenderer skinned)
                    continue;

                Undo.RecordObject(skinned, LM.FixMeshBoundsRecordName());
                skinned.localBounds = mismatch.FittedLocalBounds;
                PrefabUtility.RecordPrefabInstancePropertyModifications(skinned);
            }

            Undo.CollapseUndoOperations(group);
        }
        public void FixVariantB(IEnumerable<BoundsMismatch> mismatches)
        {
            Undo.SetCurrentGroupName(LM.FixMeshBoundsGroupLabel());
            var group = Undo.GetCurrentGroup();

            foreach (var mismatch in mismatches)
            {
                if (mismatch.Renderer == null)
                    continue;

                if (mismatch.Cause == BoundsMismatchCause.NoMesh)
                {
                    Undo.DestroyObjectImmediate(mismatch.Renderer);
                    continue;
                }

                if (mismatch.Renderer is not SkinnedMeshRenderer skinned)
                    continue;

                Undo.RecordObject(skinned, LM.FixMeshBoundsRecordLabel());
                skinned.localBounds = mismatch.FittedLocalBounds;
                PrefabUtility.RecordPrefabInstancePropertyModifications(skinned);
            }

            Undo.CollapseUndoOperations(group);
        }
    }
}
