/*
 * Picks, for a Unity material, which shader properties hold its main texture, main color, normal
 * map, normal scale and emission inputs, so a caller can read them without knowing the shader.
 * Each Try method walks a fixed ladder of checks: shader property flags first, then standard
 * property names, then import settings or a single-candidate test, and last a keyword match over
 * the property name plus its shader description. The rule out value names the rung that matched.
 * Emission resolution can fall back to main-texture resolution, and the class keeps only readonly
 * word lists, so its methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using UnityEngine.Rendering;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    internal class GlbMaterialPropertyResolver
    {
        /// <summary>
        /// Rule strings returned through the rule out parameters (and
        /// GlbEmissionInputs.TextureRule) so a caller can report which step chose a property.
        /// </summary>
        public const string RULE_MAIN_TEXTURE_FLAG = "main texture flag";
        public const string RULE_MAIN_COLOR_FLAG = "main color flag";
        public const string RULE_NORMAL_FLAG = "normal map flag";
        public const string RULE_STANDARD_NAME = "standard name";
        public const string RULE_ONLY_COLOR_TEXTURE = "only color texture";
        public const string RULE_NORMAL_MAP_IMPORT = "imported as normal map";
        public const string RULE_NAME_MATCH = "name match";
        public const string RULE_BASE_COLOR_AS_EMISSION = "base color used as emission map";

        /// <summary>
        /// When this float equals EMISSION_BLEND_MODE_MULTIPLY (3), TryResolveEmission gives up and
        /// sets a skip reason.
        /// </summary>
        private const string EMISSION_BLEND_MODE_PROPERTY = "_EmissionBlendMode";
        private const float EMISSION_BLEND_MODE_MULTIPLY = 3f;
        private const string EMISSION_BASE_COLOR_AS_MAP_PROPERTY = "_EmissionBaseColorAsMap";

        /// <summary>
        /// In the standard-name arrays the array order, not the material's property order, sets
        /// priority: the first listed name that the material has wins.
        /// </summary>
        private readonly string[] _standardMainTextureNames =
        {
            "_MainTex", "_BaseMap", "_BaseColorMap", "_MainMap"
        };

        private readonly string[] _standardMainColorNames =
        {
            "_Color", "_BaseColor"
        };

        private readonly string[] _standardNormalMapNames =
        {
            "_BumpMap", "_NormalMap", "_NormalTex", "_ByteNormalTex"
        };

        private readonly string[] _standardEmissionMapNames =
        {
            "_EmissionMap", "_EmissionTex", "_EmissiveMap", "_EmissionColorMap"
        };

        private readonly string[] _standardEmissionColorNames =
        {
            "_EmissionColor", "_EmissiveColor", "_EmissionTint"
        };

        /// <summary>
        /// Only float properties count as toggles (HasUsableFloat), so a texture named _NormalMap
        /// is never read as a toggle here.
        /// </summary>
        private readonly string[] _normalMapToggleNames =
        {
            "_NormalMap"
        };

        private readonly string[] _emissionToggleNames =
        {
            "_EmissionMap", "_EmissionMap_ON", "_Emission"
        };

        private readonly string[] _emissionStrengthNames =
        {
            "_EmissionStrength", "_EmissionRate"
        };

        private readonly string[] _normalScaleNames =
        {
            "_BumpScale", "_NormalScale", "_NormalMapScale"
        };

        /// <summary>
        /// Strong words for main-texture scoring; each hit is worth 2 points, while each hit from
        /// _colorTextureWords is worth 1.
        /// </summary>
        private readonly string[] _mainTextureWords =
        {
            "albedo", "basecolor", "color", "diffuse"
        };

        private readonly string[] _colorTextureWords =
        {
            "color", "rgb", "diff", "albedo"
        };

        private readonly string[] _mainColorWords =
        {
            "color", "rgb", "base", "albedo", "basecolor", "tint"
        };

        private readonly string[] _normalMapWords =
        {
            "bump", "normal"
        };

        private readonly string[] _emissionWords =
        {
            "emission", "emis"
        };

        /// <summary>
        /// Words match as substrings of the lowercased search text, so "metal" also catches
        /// "metallic" and "spec" catches "specular"; any hit excludes the texture from main-texture
        /// candidates.
        /// </summary>
        private readonly string[] _nonColorTextureWords =
        {
            "bump", "normal", "emission", "emis", "ao", "ambient",
            "occlusion", "metallic", "metal", "roughness", "rough",
            "smoothness", "smooth", "mask", "height", "parallax",
            "depth", "opacity", "alpha", "specular", "spec", "gloss", "orm"
        };

        private readonly string[] _nonMainColorWords =
        {
            "emission", "emis", "ao", "ambient", "bump", "normal",
            "metallic", "metal", "roughness", "rough", "smoothness",
            "smooth", "mask", "specular", "spec", "height"
        };


        public bool TryResolveMainTexture(Material material, out string propertyName, out string rule)
        {
            propertyName = null;
            rule = null;

            var textureNames = GetAssignedTextureProperties(material);

            // Only properties with an assigned Texture2D are searched, so a flagged but empty slot
            // never wins here.
            propertyName = textureNames.FirstOrDefault(name =>
                HasShaderFlag(material, name, ShaderPropertyFlags.MainTexture));

            if (propertyName != null)
            {
                rule = RULE_MAIN_TEXTURE_FLAG;
                return true;
            }

            propertyName = _standardMainTextureNames.FirstOrDefault(textureNames.Contains);

            if (propertyName != null)
            {
                rule = RULE_STANDARD_NAME;
                return true;
            }

            // Textures that look like normal, mask or other data maps are dropped; if exactly one
            // remains it is taken even without any name match.
            var candidates = textureNames
                .Where(name => !IsNonColorTexture(material, name))
                .ToList();

            if (candidates.Count == 1)
            {
                propertyName = candidates[0];
                rule = RULE_ONLY_COLOR_TEXTURE;
                return true;
            }

            propertyName = GetBestNameMatch(
                material,
                candidates,
                _mainTextureWords,
                _colorTextureWords);

            // The rule is set to name match even when nothing scored, so check the return value
            // before trusting propertyName.
            rule = RULE_NAME_MATCH;
            return propertyName != null;
        }

        public bool TryResolveMainColor(Material material, bool allowNameMatch,
                                        out string propertyName, out string rule)
        {
            propertyName = null;
            rule = null;

            var colorNames = GetShaderPropertiesOfType(
                material, ShaderPropertyType.Color);

            propertyName = colorNames.FirstOrDefault(name =>
                HasShaderFlag(material, name, ShaderPropertyFlags.MainColor));

            if (propertyName != null)
            {
                rule = RULE_MAIN_COLOR_FLAG;
                return true;
            }

            // Unlike textures, a standard color only needs to exist in the shader; its value is
            // not checked here.
            propertyName = _standardMainColorNames.FirstOrDefault(name =>
                HasUsableColor(material, name));

            if (propertyName != null)
            {
                rule = RULE_STANDARD_NAME;
                return true;
            }

            // With name matching disallowed, failure still reports the standard-name rule as the
            // last one tried.
            if (!allowNameMatch)
            {
                rule = RULE_STANDARD_NAME;
                return false;
            }

            var candidates = colorNames.Where(name =>
                !ContainsAnyWord(material, name, _nonMainColorWords)).ToList();

            // No weak words are passed, so every hit scores 2; for example "_tintcolor tint" hits
            // "color" and "tint" for a score of 4.
            propertyName = GetBestNameMatch(material, candidates, _mainColorWords);

            rule = RULE_NAME_MATCH;
            return propertyName != null;
        }

        public bool TryResolveNormalMap(Material material, out string propertyName, out string rule)
        {
            propertyName = null;
            rule = null;

            // An explicit toggle set to about 0 stops the search before any texture is looked at.
            if (IsDisabledByToggle(material, _normalMapToggleNames))
                return false;

            var textureNames = GetAssignedTextureProperties(material);

            propertyName = textureNames.FirstOrDefault(name =>
                HasShaderFlag(material, name, ShaderPropertyFlags.Normal));

            if (propertyName != null)
            {
                rule = RULE_NORMAL_FLAG;
                return true;
            }

            propertyName = _standardNormalMapNames.FirstOrDefault(textureNames.Contains);

            if (propertyName != null)
            {
                rule = RULE_STANDARD_NAME;
                return true;
            }

            // Only textures whose importer is a TextureImporter set to NormalMap match this rung.
            propertyName = textureNames.FirstOrDefault(name =>
                IsImportedAsNormalMap(material.GetTexture(name)));

            if (propertyName != null)
            {
                rule = RULE_NORMAL_MAP_IMPORT;
                return true;
            }

            // Last rung takes the first texture containing "bump" or "normal" with no scoring.
            propertyName = textureNames.FirstOrDefault(name =>
                ContainsAnyWord(material, name, _normalMapWords));

            rule = RULE_NAME_MATCH;
            return propertyName != null;
        }

        public bool TryResolveNormalScale(Material material, out string propertyName)
        {
            // First of the scale names that is a float property of the material, in array order.
            propertyName = _normalScaleNames.FirstOrDefault(name =>
                HasUsableFloat(material, name));

            return propertyName != null;
        }

        public bool TryResolveEmission(Material material, out GlbEmissionInputs inputs,
                                       out string skipReason)
        {
            // On a false return, inputs may still hold names resolved before the failing check, so
            // read the return value first.
            inputs = new GlbEmissionInputs();
            skipReason = null;

            if (IsDisabledByToggle(material, _emissionToggleNames))
                return false;

            if (HasUsableFloat(material, EMISSION_BLEND_MODE_PROPERTY))
            {
                var blendMode = material.GetFloat(EMISSION_BLEND_MODE_PROPERTY);

                if (Mathf.Approximately(blendMode, EMISSION_BLEND_MODE_MULTIPLY))
                {
                    skipReason = $"{EMISSION_BLEND_MODE_PROPERTY} is MULTIPLY";
                    return false;
                }
            }

            // The texture is resolved first because the gate below needs TexturePropertyName.
            ResolveEmissionTexture(material, inputs);

            var colorNames = GetShaderPropertiesOfType(
                material, ShaderPropertyType.Color);

            inputs.ColorPropertyName = _standardEmissionColorNames.FirstOrDefault(name =>
                HasUsableColor(material, name))

                ?? colorNames.FirstOrDefault(name =>
                    ContainsAnyWord(material, name, _emissionWords));

            // Emission counts as signalled by _EmissionBaseColorAsMap or any toggle name enabled
            // as a shader keyword.
            var hasKeyword = material.IsKeywordEnabled(EMISSION_BASE_COLOR_AS_MAP_PROPERTY)
                             || _emissionToggleNames.Any(keyword => material.IsKeywordEnabled(keyword));

            var hasToggle = _emissionToggleNames.Any(name => HasUsableFloat(material, name));

            // Without a texture, keyword or toggle property, a lone color such as _EmissionColor
            // is not enough to report emission.
            if (inputs.TexturePropertyName == null && !hasKeyword && !hasToggle)
                return false;

            if (inputs.ColorPropertyName != null)
            {
                var color = material.GetColor(inputs.ColorPropertyName);

                // maxColorComponent is the largest of r, g and b, so black (0,0,0) fails here
                // regardless of alpha, and skipReason stays null.
                if (color.maxColorComponent <= 0f)
                    return false;
            }

            inputs.StrengthPropertyName = _emissionStrengthNames.FirstOrDefault(name =>
                HasUsableFloat(material, name));

            // A strength of 0 or below disables emission and, unlike the black-color case, sets a
            // skip reason.
            if (inputs.StrengthPropertyName != null &&
                material.GetFloat(inputs.StrengthPropertyName) <= 0f)
            {
                skipReason = $"{inputs.StrengthPropertyName} <= 0";
                return false;
            }

            return inputs.TexturePropertyName != null || inputs.ColorPropertyName != null;
        }

        /// <summary>
        /// Keeps properties present in the shader (or all, when the shader gives no property info)
        /// whose value is a Texture2D; null, cubemap and render textures drop out.
        /// </summary>
        private List<string> GetAssignedTextureProperties(Material material)
        {
            return material.GetTexturePropertyNames()
                .Where(name =>
                    IsUsableProperty(material, name) &&
                    material.GetTexture(name) is Texture2D)
                .ToList();
        }

        private void ResolveEmissionTexture(Material material, GlbEmissionInputs inputs)
        {
            var textureNames = GetAssignedTextureProperties(material);

            // TextureRule is set even when nothing matches; TexturePropertyName decides whether it
            // means anything.
            inputs.TexturePropertyName = _standardEmissionMapNames.FirstOrDefault(textureNames.Contains);
            inputs.TextureRule = RULE_STANDARD_NAME;

            if (inputs.TexturePropertyName == null)
            {
                inputs.TexturePropertyName = textureNames.FirstOrDefault(name =>
                    ContainsAnyWord(material, name, _emissionWords));

                inputs.TextureRule = RULE_NAME_MATCH;
            }

            if (inputs.TexturePropertyName != null)
                return;

            // Fallback: when _EmissionBaseColorAsMap is a nonzero float, the main texture, found
            // through the full main-texture ladder, doubles as the emission map.
            if (!HasUsableFloat(material, EMISSION_BASE_COLOR_AS_MAP_PROPERTY))
                return;

            if (Mathf.Approximately(material.GetFloat(EMISSION_BASE_COLOR_AS_MAP_PROPERTY), 0f))
                return;

            if (TryResolveMainTexture(material, out var mainTexture, out var mainRule))
            {
                inputs.TexturePropertyName = mainTexture;
                inputs.TextureRule = RULE_BASE_COLOR_AS_EMISSION;
            }
        }

        /// <summary>
        /// Builds the lowercased text that the word lists are matched against; for example
        /// "_BaseMap" with description "Base Map" gives "_basemap base map". All word lists are
        /// lowercase, so matching relies on this lowering.
        /// </summary>
        private string GetSearchText(Material material, string propertyName)
        {
            var shader = material.shader;

            var description = string.Empty;
            if (shader != null)
            {
                var propertyIndex = shader.FindPropertyIndex(propertyName);

                if (propertyIndex >= 0)
                    description = shader.GetPropertyDescription(propertyIndex);
            }

            return (propertyName + " " + description).ToLowerInvariant();
        }

        private bool ContainsAnyWord(Material material, string propertyName, string[] words)
        {
            return words.Any(GetSearchText(material, propertyName).Contains);
        }

        private int GetNameScore(Material material, string propertyName,
                                 string[] strongWords, string[] weakWords)
        {
            var searchText = GetSearchText(material, propertyName);

            // Example with strong main-texture words and weak color words on "_basecolormap base
            // color": strong hits "basecolor" and "color" give 4, weak hit "color" gives 1, score
            // 5.
            return strongWords.Count(searchText.Contains) * 2
                 + weakWords.Count(searchText.Contains);
        }

        private string GetBestNameMatch(Material material, List<string> candidates,
                                        string[] strongWords, params string[] weakWords)
        {
            // Zero scores are dropped; OrderByDescending is stable, so among equal scores the
            // earliest candidate in the list wins, and no candidates gives null.
            return candidates
                .Select(name => new
                {
                    Name = name,
                    Score = GetNameScore(material, name, strongWords, weakWords)
                })
                .Where(candidate => candidate.Score > 0)
                .OrderByDescending(candidate => candidate.Score)
                .Select(candidate => candidate.Name)
                .FirstOrDefault();
        }

        /// <summary>
        /// Walks the shader's declared properties in index order; a missing shader gives an empty
        /// list.
        /// </summary>
        private List<string> GetShaderPropertiesOfType(Material material, ShaderPropertyType propertyType)
        {
            var result = new List<string>();

            var shader = material.shader;
            if (shader == null)
                return result;

            for (var i = 0; i < shader.GetPropertyCount(); i++)
            {
                if (shader.GetPropertyType(i) != propertyType)
                    continue;

                result.Add(shader.GetPropertyName(i));
            }

            return result;
        }

        private bool HasUsableColor(Material material, string propertyName)
        {
            return material.HasColor(propertyName)
                   && IsUsableProperty(material, propertyName);
        }

        private bool HasUsableFloat(Material material, string propertyName)
        {
            return material.HasFloat(propertyName)
                   && IsUsableProperty(material, propertyName);
        }

        /// <summary>
        /// Treated as usable whenever the shader is missing or reports no properties, so only a
        /// shader that lists properties can rule one out.
        /// </summary>
        private bool IsUsableProperty(Material material, string propertyName)
        {
            var shader = material.shader;
            if (shader == null)
                return true;
            if (shader.GetPropertyCount() == 0)
                return true;

            return shader.FindPropertyIndex(propertyName) >= 0;
        }

        /// <summary>
        /// A missing shader or an undeclared property gives false instead of reading flags at index
        /// -1.
        /// </summary>
        private bool HasShaderFlag(Material material, string propertyName,
                                   ShaderPropertyFlags flag)
        {
            var shader = material.shader;

            var propertyIndex = shader != null
                ? shader.FindPropertyIndex(propertyName)
                : -1;

            if (propertyIndex < 0)
                return false;

            return (shader.GetPropertyFlags(propertyIndex) & flag) != 0;
        }

        /// <summary>
        /// Only the first toggle name present as a float decides; for the emission list, a texture
        /// _EmissionMap is skipped and _EmissionMap_ON is checked next. No toggle means not
        /// disabled.
        /// </summary>
        private bool IsDisabledByToggle(Material material, string[] toggleNames)
        {
            var toggle = toggleNames.FirstOrDefault(name =>
                HasUsableFloat(material, name));

            if (toggle == null)
                return false;

            return Mathf.Approximately(material.GetFloat(toggle), 0f);
        }


        /// <summary>
        /// Any one of the three checks marks the texture as data rather than color.
        /// </summary>
        private bool IsNonColorTexture(Material material, string propertyName)
        {
            return HasShaderFlag(material, propertyName, ShaderPropertyFlags.Normal)
                   || IsImportedAsNormalMap(material.GetTexture(propertyName))
                   || ContainsAnyWord(material, propertyName, _nonColorTextureWords);
        }

        private bool IsImportedAsNormalMap(Texture texture)
        {
            var path = AssetDatabase.GetAssetPath(texture);
            var importer = AssetImporter.GetAtPath(path) as TextureImporter;

            return importer != null
                   && importer.textureType == TextureImporterType.NormalMap;

        }
    }
}
