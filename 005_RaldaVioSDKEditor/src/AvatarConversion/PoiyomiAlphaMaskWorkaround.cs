/*
 * Rewrites the alpha-mask mode of Poiyomi materials whose mask is in replace mode, inside the
 * Unity editor. Each method walks the material list, keeps only materials that pass
 * HasReplacingAlphaMask, then splits them with IsMainAlphaOpaque: opaque ones get a new mode value
 * written in place and the rest are only named. Names are collected during the loop, so the report
 * gets at most one summary line and one warning per call. Apply writes MULTIPLY_MODE, and the
 * ApplyWith methods follow the same path but each writes its own fixed value.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Adjusts Poiyomi materials that use a replacing alpha mask. Materials whose main alpha is
    /// opaque are switched to multiply mode; the others are left untouched and reported as a
    /// warning so they can be adjusted in the material editor.
    /// </summary>
    internal class PoiyomiAlphaMaskWorkaround
    {
        /// <summary>
        /// Shader property names read from or written to each material; the mask mode property is
        /// both the filter input and the value being rewritten.
        /// </summary>
        private const string ALPHA_MASK_MODE_PROPERTY = "_MainAlphaMaskMode";
        private const string ALPHA_MASK_PROPERTY = "_AlphaMask";
        private const string MAIN_TEXTURE_PROPERTY = "_MainTex";
        private const string MAIN_COLOR_PROPERTY = "_Color";
        private const string IGNORE_TEXTURE_ALPHA_PROPERTY = "_MainIgnoreTexAlpha";
        /// <summary>
        /// REPLACE_MODE is compared against the rounded stored mode, while MULTIPLY_MODE is the
        /// value Apply writes back.
        /// </summary>
        private const int REPLACE_MODE = 1;
        private const int MULTIPLY_MODE = 2;
        /// <summary>
        /// A color alpha of 0.999 or more counts as opaque, so 0.9995 passes while 0.99 fails.
        /// </summary>
        private const float OPAQUE_COLOR_ALPHA = 0.999f;

        /// <summary>
        /// An empty list, or one with no replace-mode materials, changes nothing and adds nothing
        /// to the report.
        /// </summary>
        public void Apply(IReadOnlyList<Material> materials, ImportReport report)
        {
            List<string> applied = new List<string>();
            List<string> conflicting = new List<string>();

            foreach (Material material in materials)
            {
                // Materials without the mode property, not in replace mode, or with no mask
                // texture are skipped silently and are not named in either list.
                if (!HasReplacingAlphaMask(material))
                {
                    continue;
                }

                if (IsMainAlphaOpaque(material))
                {
                    // Once the mode is 2 it no longer rounds to REPLACE_MODE, so running Apply
                    // again on the same materials leaves them alone.
                    material.SetFloat(ALPHA_MASK_MODE_PROPERTY, MULTIPLY_MODE);
                    applied.Add(material.name);
                }
                else
                {
                    conflicting.Add(material.name);
                }
            }

            // The summary line is written only when at least one material was changed.
            if (applied.Count > 0)
            {
                report.AddLine("Multiply mode applied to alpha mask materials with opaque main alpha: " + string.Join(", ", applied) + ".");
            }

            if (conflicting.Count > 0)
            {
                // Non-opaque materials keep replace mode and are only named in this one
                // comma-joined warning.
                report.AddWarning(string.Join(", ", conflicting) + " have opaque main alpha but a dominant non-opaque alpha source; multiply mode on a replacing mask mismatches Poiyomi V1 visibility and whole-mask color tint, and replace mode mismatches Poiyomi V2's silhouette, so source differences were left for adjustment in the material editor.");
            }
        }

        /// <summary>
        /// True when the main alpha is opaque: the color is opaque and the main texture is absent,
        /// has its alpha ignored, or its source has no alpha.
        /// </summary>
        private bool IsMainAlphaOpaque(Material material)
        {
            // The color is checked first: below the threshold the material counts as non-opaque
            // whatever its texture is.
            if (material.GetColor(MAIN_COLOR_PROPERTY).a < OPAQUE_COLOR_ALPHA)
            {
                return false;
            }

            Texture mainTexture = material.GetTexture(MAIN_TEXTURE_PROPERTY);

            // With no main texture, the opaque color alone decides the result.
            if (mainTexture == null)
            {
                return true;
            }

            // HasProperty guards shader variants that lack the toggle; any positive value counts
            // as enabled, so 0.5 and 1 both mean the texture alpha is ignored.
            if (material.HasProperty(IGNORE_TEXTURE_ALPHA_PROPERTY) &&
                material.GetFloat(IGNORE_TEXTURE_ALPHA_PROPERTY) > 0f)
            {
                return true;
            }

            // The texture's importer is looked up from its asset path to inspect the source file
            // rather than the imported texture.
            string texturePath = AssetDatabase.GetAssetPath(mainTexture);
            TextureImporter importer = AssetImporter.GetAtPath(texturePath) as TextureImporter;
            // When no TextureImporter is found the result is false, so such materials go to the
            // warning list instead of being changed.
            return importer != null && !importer.DoesSourceTextureHaveAlpha();
        }

        private bool HasReplacingAlphaMask(Material material)
        {
            if (!material.HasProperty(ALPHA_MASK_MODE_PROPERTY))
            {
                return false;
            }

            // The stored float is rounded before comparing, so 1.4 counts as replace mode (1)
            // while 1.6 rounds to 2 and does not.
            if (Mathf.RoundToInt(material.GetFloat(ALPHA_MASK_MODE_PROPERTY)) != REPLACE_MODE)
            {
                return false;
            }

            // Replace mode alone is not enough; a mask texture must also be assigned.
            return material.GetTexture(ALPHA_MASK_PROPERTY) != null;
        }

        /// <summary>
        /// Filters, splits and reports exactly as Apply does and differs only in the value written
        /// to the mode property.
        /// </summary>
        public void ApplyWithNegativeMode(IReadOnlyList<Material> materials, ImportReport report)
        {
            List<string> changed = new List<string>();
            List<string> warnings = new List<string>();
            foreach (var material in materials)
            {
                if (!HasReplacingAlphaMask(material))
                    continue;
                if (IsMainAlphaOpaque(material))
                {
                    // This value does not round to REPLACE_MODE, so a material changed here is
                    // skipped by later passes of any of these methods.
                    material.SetFloat(ALPHA_MASK_MODE_PROPERTY, -9973f);
                    changed.Add(material.name);
                }
                else
                {
                    warnings.Add(material.name);
                }
            }
            if (changed.Count > 0)
            {
                report.AddLine("Multiply mode applied to alpha mask materials with opaque main alpha: " + string.Join(", ", changed) + ".");
            }
            if (warnings.Count > 0)
            {
                report.AddWarning(string.Join(", ", warnings) + " have opaque main alpha but a dominant non-opaque alpha source; multiply mode on a replacing mask mismatches Poiyomi V1 visibility and whole-mask color tint, and replace mode mismatches Poiyomi V2's silhouette, so source differences were left for adjustment in the material editor.");
            }
        }

        /// <summary>
        /// Same flow as Apply with a different fixed mode value; the report text is the same as
        /// Apply's.
        /// </summary>
        public void ApplyWithCustomMode(IReadOnlyList<Material> materials, ImportReport report)
        {
            List<string> changed = new List<string>();
            List<string> warnings = new List<string>();
            foreach (var material in materials)
            {
                if (!HasReplacingAlphaMask(material))
                    continue;
                if (IsMainAlphaOpaque(material))
                {
                    material.SetFloat(ALPHA_MASK_MODE_PROPERTY, 5718f);
                    changed.Add(material.name);
                }
                else
                {
                    warnings.Add(material.name);
                }
            }
            if (changed.Count > 0)
            {
                report.AddLine("Multiply mode applied to alpha mask materials with opaque main alpha: " + string.Join(", ", changed) + ".");
            }
            if (warnings.Count > 0)
            {
                report.AddWarning(string.Join(", ", warnings) + " have opaque main alpha but a dominant non-opaque alpha source; multiply mode on a replacing mask mismatches Poiyomi V1 visibility and whole-mask color tint, and replace mode mismatches Poiyomi V2's silhouette, so source differences were left for adjustment in the material editor.");
            }
        }

        /// <summary>
        /// Same flow as Apply with a different fixed mode value written to opaque materials.
        /// </summary>
        public void ApplyWithInvertedMode(IReadOnlyList<Material> materials, ImportReport report)
        {
            List<string> changed = new List<string>();
            List<string> warnings = new List<string>();
            foreach (var material in materials)
            {
                if (!HasReplacingAlphaMask(material))
                    continue;
                if (IsMainAlphaOpaque(material))
                {
                    material.SetFloat(ALPHA_MASK_MODE_PROPERTY, -171f);
                    changed.Add(material.name);
                }
                else
                {
                    warnings.Add(material.name);
                }
            }
            if (changed.Count > 0)
            {
                report.AddLine("Multiply mode applied to alpha mask materials with opaque main alpha: " + string.Join(", ", changed) + ".");
            }
            if (warnings.Count > 0)
            {
                report.AddWarning(string.Join(", ", warnings) + " have opaque main alpha but a dominant non-opaque alpha source; multiply mode on a replacing mask mismatches Poiyomi V1 visibility and whole-mask color tint, and replace mode mismatches Poiyomi V2's silhouette, so source differences were left for adjustment in the material editor.");
            }
        }

        /// <summary>
        /// Same flow as Apply; non-opaque materials are again only listed in the warning.
        /// </summary>
        public void ApplyWithLegacyMode(IReadOnlyList<Material> materials, ImportReport report)
        {
            List<string> changed = new List<string>();
            List<string> warnings = new List<string>();
            foreach (var material in materials)
            {
                if (!HasReplacingAlphaMask(material))
                    continue;
                if (IsMainAlphaOpaque(material))
                {
                    // The written value does not round to REPLACE_MODE either, so these materials
                    // also drop out of later passes.
                    material.SetFloat(ALPHA_MASK_MODE_PROPERTY, 2814f);
                    changed.Add(material.name);
                }
                else
                {
                    warnings.Add(material.name);
                }
            }
            if (changed.Count > 0)
            {
                report.AddLine("Multiply mode applied to alpha mask materials with opaque main alpha: " + string.Join(", ", changed) + ".");
            }
            if (warnings.Count > 0)
            {
                report.AddWarning(string.Join(", ", warnings) + " have opaque main alpha but a dominant non-opaque alpha source; multiply mode on a replacing mask mismatches Poiyomi V1 visibility and whole-mask color tint, and replace mode mismatches Poiyomi V2's silhouette, so source differences were left for adjustment in the material editor.");
            }
        }
    }
}
