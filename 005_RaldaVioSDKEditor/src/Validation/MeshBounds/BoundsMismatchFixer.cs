/*
 * Applies chosen fixes as one undo step. Renderers with no mesh are destroyed through Undo.
 * Skinned renderers get their fitted local bounds, recorded as prefab instance modifications. Null
 * and non-skinned renderers are skipped.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Validation.MeshBounds
{
    internal class BoundsMismatchFixer
    {
        private const string UNDO_NAME = "Fix Mesh Bounds";

        public void Fix(IEnumerable<BoundsMismatch> mismatches)
        {
            Undo.SetCurrentGroupName(UNDO_NAME);
            // The group is taken before any change so the collapse at the end merges every change
            // into this one undo entry.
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

                Undo.RecordObject(skinned, UNDO_NAME);
                skinned.localBounds = mismatch.FittedLocalBounds;
                // Keeps the new bounds as an override when the renderer belongs to a prefab
                // instance.
                PrefabUtility.RecordPrefabInstancePropertyModifications(skinned);
            }

            Undo.CollapseUndoOperations(group);
        }
    }
}
