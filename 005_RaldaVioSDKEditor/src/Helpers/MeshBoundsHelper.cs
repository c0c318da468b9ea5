/*
 * Measures the world-space box around every mesh and skinned mesh renderer under a GameObject,
 * including inactive children, and checks a size against per-axis limits. Both bounds methods give
 * the same result.
 */
using System;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Helpers
{
    public static class MeshBoundsHelper
    {
        public static Bounds GetMeshBounds(GameObject obj)
        {
            if (obj == null)
            {
                // A null object yields default Bounds: center zero and size zero.
                return new Bounds();
            }
            
            return EncapsulateBounds(GetMeshRenderers(obj), obj);
        }

        /// <summary>
        /// Inclusive on every axis: a size of (1,2,3) fits within a limit of (1,2,3), but x = 1.01
        /// against 1 does not.
        /// </summary>
        public static bool IsBoundsFit(Vector3 bounds, Vector3 maxBounds)
        {
            if (bounds.x > maxBounds.x)
            {
                return false;
            }
            
            if (bounds.y > maxBounds.y)
            {
                return false;
            }

            return bounds.z <= maxBounds.z;
        }
        
        public static Bounds GetCombinedMeshBounds(GameObject obj)
        {
            if (obj == null)
            {
                return new Bounds();
            }
            
            return EncapsulateBounds(GetMeshRenderers(obj), obj);
        }
        
        /// <summary>
        /// Starts from the first renderer's bounds and grows to include the rest. Example: boxes
        /// spanning x -1..1 and 2..4 combine to span -1..4, size 5, center 1.5. With no renderers,
        /// the result is a zero-size box at the object's position.
        /// </summary>
        private static Bounds EncapsulateBounds(Renderer[] renderers, GameObject obj)
        {
            Bounds bounds = renderers.Length > 0
                ? renderers[0].bounds
                : new Bounds(obj.transform.position, Vector3.zero);

            for (int j = 1; j < renderers.Length; j++)
            {
                bounds.Encapsulate(renderers[j].bounds);
            }

            return bounds;
        }
        
        /// <summary>
        /// The object must not be null. The result lists mesh renderers first, then skinned ones.
        /// </summary>
        public static Renderer[] GetMeshRenderers(GameObject obj)
        {
            MeshRenderer[] meshRndrs = obj.GetComponentsInChildren<MeshRenderer>(true);
            SkinnedMeshRenderer[] skinRndrs = obj.GetComponentsInChildren<SkinnedMeshRenderer>(true);

            Renderer[] renderers = new Renderer[meshRndrs.Length + skinRndrs.Length];
            
            Array.Copy(meshRndrs, 0, renderers, 0, meshRndrs.Length);
            Array.Copy(skinRndrs, 0, renderers, meshRndrs.Length, skinRndrs.Length);
            
            return renderers;
        }
    }
}
