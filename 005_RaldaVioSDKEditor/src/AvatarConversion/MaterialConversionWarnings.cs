/*
 * Walks the materials once and resolves each one's effective target from the selection. It tallies
 * three things: materials that did not get their chosen target, emission the target cannot render
 * (counted per target display name), and toon effects that will be approximated or lost. It then
 * builds the warnings in a fixed order: fallbacks, lost toon effects, lost emission, approximated
 * toon effects. Empty input, or input that trips none of the checks, returns an empty list.
 */
using System.Collections.Generic;
using RaldaVio.AvatarTransfer.Contract;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    // Builds the list of warnings for a material conversion.
    internal class MaterialConversionWarnings
    {
        private bool HasEmission(MaterialData material)
        {
            var common = material.Common;

            // The emission strength is multiplied in, so a dark EmissionColor
            // with a high strength still counts as emission.
            var emissionColor = common.EmissionColor.ToColor() * common.EmissionStrength;

            // maxColorComponent ignores alpha, so only RGB counts. Example: colour (0.02, 0, 0)
            // with strength 10 gives 0.2, so this returns true. Any colour with strength 0 gives
            // 0, so it returns false.
            return emissionColor.maxColorComponent > 0f;
        }

        private bool HasToonEffects(MaterialToonBlock toon)
        {
            // A material with no toon block is treated as having no outline, rim light or matcap.
            if (toon == null) return false;
            return toon.Outline.Enabled || toon.RimLight.Enabled || toon.Matcap.Enabled;
        }

        public List<string> Create(IEnumerable<MaterialData> materials, MaterialTargetSelection selection)
        {
            var fallbackNames = new List<string>();
            var unsupportedEmission = new Dictionary<string, int>();
            var unsupportedToonEffects = 0;
            var supportedToonApproximations = 0;

            foreach (var material in materials)
            {
                var target = selection.GetEffectiveTarget(material);

                // Compare the target instances themselves, not their families.
                if (!ReferenceEquals(target, selection.GetChosenTarget(material)))
                {
                    fallbackNames.Add(material.Name);
                }

                if (!target.SupportsEmission && HasEmission(material))
                {
                    // TryGetValue leaves count at 0 when the name is absent, so the first hit
                    // stores 1. Targets that share a DisplayName are counted together.
                    unsupportedEmission.TryGetValue(target.DisplayName, out var count);
                    unsupportedEmission[target.DisplayName] = count + 1;
                }

                // Exact suitability means the effects carry over unchanged, so only non-exact
                // matches are counted. They count as approximations when the target supports toon
                // effects, and as lost otherwise.
                if (HasToonEffects(material.Toon) && target.GetSuitability(material) != ShaderSuitability.Exact)
                {
                    if (target.SupportsToonEffects) supportedToonApproximations++;
                    else unsupportedToonEffects++;
                }
            }

            var warnings = new List<string>();

            if (fallbackNames.Count > 0)
            {
                // The message names selection.Fallback for every listed material, whatever
                // effective target each one resolved to.
                warnings.Add(string.Format(
                    "{0} material(s) will use {1}: {2}",
                    fallbackNames.Count,
                    selection.Fallback.DisplayName,
                    string.Join(", ", fallbackNames)
                ));
            }

            if (unsupportedToonEffects > 0)
            {
                warnings.Add(string.Format(
                    "{0} material(s) have outline/rim/matcap but that family is not imported yet. Those effects will be lost.",
                    unsupportedToonEffects
                ));
            }

            // One line per shader rather than one line per material.
            foreach (var entry in unsupportedEmission)
            {
                warnings.Add(string.Format(
                    "{0} material(s) use emission, which {1} does not support. That glow will be lost.",
                    entry.Value,
                    entry.Key
                ));
            }

            if (supportedToonApproximations > 0)
            {
                warnings.Add(string.Format(
                    "{0} material(s) have outline/rim/matcap. The target shader handles these differently, so compare them in Play Mode.",
                    supportedToonApproximations
                ));
            }

            return warnings;
        }
    }
}
