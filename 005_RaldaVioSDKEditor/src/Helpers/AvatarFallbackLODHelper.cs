using UnityEngine;
using System.Linq;

namespace RaldaVio.SDK.Editor.Helpers
{
    public static class AvatarFallbackLodHelper
    {
        public static void SetupFallbackLODGroup(
            GameObject avatarRoot,
            SkinnedMeshRenderer fallbackRenderer,
            float fallbackValue,
            float culledValue,
            bool animateCrossFading)
        {
            //get all renderers that are not the fallback renderer
            Renderer[] renderers = avatarRoot
                .GetComponentsInChildren<Renderer>(true)
                .Where(renderer => renderer != fallbackRenderer)
                .ToArray();

            // check if LODGroup component exists in avatarRoot
            // if not, add it
            if (!avatarRoot.TryGetComponent<LODGroup>(out var lodGroup))
            {
                lodGroup = avatarRoot.AddComponent<LODGroup>();
            }

            //set lod levels
            lodGroup.SetLODs(new LOD[]
            {
                new (fallbackValue, renderers),
                new (culledValue, new Renderer[] { fallbackRenderer })
            });

            //fade mode CrossFade
            lodGroup.fadeMode = LODFadeMode.CrossFade;
            lodGroup.animateCrossFading = animateCrossFading;

            lodGroup.RecalculateBounds();
        }
    }
}
