using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace RaldaVio.SDK.Editor.Helpers.UnitySettings
{
    internal static partial class GraphicsAssetFactory
    {
        // Adds the feature to the renderer when it has none of that type; true when it was created.
        private static bool EnsureFeature<T>(UniversalRendererData renderer, string name, List<string> report) where T : ScriptableRendererFeature
        {
            if (renderer.rendererFeatures.Any(feature => feature is T)) return false;
            var feature = ScriptableObject.CreateInstance<T>();
            feature.name = name;
            AddFeature(renderer, feature);
            report.Add($"[RalroNor] Added {name} to {renderer.name}");
            return true;
        }
    }
}
