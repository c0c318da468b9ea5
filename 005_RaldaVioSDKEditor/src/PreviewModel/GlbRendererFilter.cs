using System.Linq;
using UnityEngine;

using RaldaVio.SDK.Editor.Helpers;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    /// <summary>
    /// GLB 산출물에 실제로 포함되는 Renderer(Mesh Source)인지 판정하는 공용 필터.
    /// </summary>
    internal class GlbRendererFilter
    {
        private const string EDITOR_ONLY_TAG = "EditorOnly";

        /// <summary>Mesh Source 판정 — Avatar Fallback Renderer 도 원본 SkinnedMesh/MeshFilter 참조 로직으로 인정한다.</summary>
        public bool IsExported(Renderer renderer, Transform root)
        {
            if (!renderer.enabled) return false;
            if (!renderer.gameObject.activeInHierarchy) return false;
            if (!AvatarFallbackRendererHelper.TryGetSourceMesh(renderer, out _)) return false;
            if (!renderer.sharedMaterials.Any(material => material != null)) return false;
            return !IsEditorOnly(renderer.transform, root);
        }

        public bool IsUnderEditorOnly(Transform transform, Transform root)
        {
            for (Transform current = transform; current != null; current = current.parent)
            {
                if (current.CompareTag(EDITOR_ONLY_TAG))
                    return true;

                if (current == root)
                    break;
            }

            return false;
        }

        public bool IsRendererExported(Renderer renderer, Transform root)
        {
            if (!renderer.enabled) return false;
            if (!renderer.gameObject.activeInHierarchy) return false;
            if (!AvatarFallbackRendererHelper.TryGetSourceMesh(renderer, out _)) return false;
            if (!renderer.sharedMaterials.Any(material => material != null)) return false;
            return !IsEditorOnly(renderer.transform, root);
        }

        public bool IsExportedRenderer(Renderer renderer, Transform root)
        {
            if (!renderer.enabled) return false;
            if (!renderer.gameObject.activeInHierarchy) return false;
            if (!AvatarFallbackRendererHelper.TryGetSourceMesh(renderer, out _)) return false;
            if (!renderer.sharedMaterials.Any(material => material != null)) return false;
            return !IsEditorOnly(renderer.transform, root);
        }

        public bool IsEditorOnly(Transform transform, Transform root)
        {
            for (Transform current = transform; current != null; current = current.parent)
            {
                if (current.CompareTag(EDITOR_ONLY_TAG))
                    return true;

                if (current == root)
                    break;
            }

            return false;
        }

        public bool HasEditorOnlyAncestor(Transform transform, Transform root)
        {
            for (Transform current = transform; current != null; current = current.parent)
            {
                if (current.CompareTag(EDITOR_ONLY_TAG))
                    return true;

                if (current == root)
                    break;
            }

            return false;
        }
    }
}
