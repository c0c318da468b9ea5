/*
 * Copies the raw shader property values recorded in a MaterialData onto a Unity Material whose
 * shader may differ from the one they were captured from. Copy walks the recorded properties and
 * looks each name up in the material's current shader. ApplyProperty writes a value only when the
 * recorded kind fits the target property type. Texture properties are resolved through the
 * supplied dictionary by their texture id.
 */
using System.Collections.Generic;
using RaldaVio.AvatarTransfer.Contract;
using UnityEngine;
using UnityEngine.Rendering;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Applies the original shader properties of a source material to a compatible
    /// target shader by name and property type.
    /// </summary>
    internal class RawPropertyCopier
    {
        /// <summary>
        /// Properties are applied in RawProperties order, so if two entries share a name, the later
        /// one overwrites the earlier.
        /// </summary>
        public void Copy(
            MaterialData materialData,
            Material material,
            IReadOnlyDictionary<string, Texture2D> textures)
        {
            var shader = material.shader;

            foreach (var property in materialData.RawProperties)
            {
                // A null entry is mapped to -1 so that it takes the same skip path as a name the
                // shader does not declare.
                var index = property != null ? shader.FindPropertyIndex(property.Name) : -1;
                if (index < 0)
                    continue;

                var type = shader.GetPropertyType(index);
                ApplyProperty(material, type, property, textures);
            }
        }

        private void ApplyProperty(
            Material material,
            ShaderPropertyType type,
            MaterialPropertyData property,
            IReadOnlyDictionary<string, Texture2D> textures)
        {
            var hasNumeric = property.Kind is MaterialPropertyKind.Float
                or MaterialPropertyKind.Range or MaterialPropertyKind.Int;
            var hasVector = property.Kind is MaterialPropertyKind.Vector
                or MaterialPropertyKind.Color;
            // For Vector and Color kinds this value is computed but never written, because
            // hasNumeric is false for them.
            var numeric = property.Kind is MaterialPropertyKind.Int
                ? property.IntValue
                : property.FloatValue;

            switch (type)
            {
                case ShaderPropertyType.Float:
                    if (hasNumeric)
                        material.SetFloat(property.Name, numeric);
                    break;
                case ShaderPropertyType.Range:
                    if (hasNumeric)
                        material.SetFloat(property.Name, numeric);
                    break;
                // An integer target receives the rounded number, so a recorded float of 1.6 is
                // stored as 2.
                case ShaderPropertyType.Int:
                    if (hasNumeric)
                        material.SetInteger(property.Name, Mathf.RoundToInt(numeric));
                    break;
                case ShaderPropertyType.Vector:
                    if (hasVector)
                    {
                        var value = ContractConverter.ToVector4(property.VectorValue);
                        material.SetVector(property.Name, value);
                    }
                    break;
                // The vector components map in order to red, green, blue and alpha.
                case ShaderPropertyType.Color:
                    if (hasVector)
                    {
                        var value = ContractConverter.ToVector4(property.VectorValue);
                        material.SetColor(property.Name, new Color(value.x, value.y, value.z, value.w));
                    }
                    break;
                // Other shader property types match no case and leave the material unchanged.
                case ShaderPropertyType.Texture:
                    if (property.Kind == MaterialPropertyKind.Texture)
                        ApplyTexture(material, property, textures);
                    break;
            }
        }

        private void ApplyTexture(
            Material material,
            MaterialPropertyData property,
            IReadOnlyDictionary<string, Texture2D> textures)
        {
            var value = property.TextureValue;

            // A missing value or the None id clears the slot explicitly instead of keeping
            // whatever texture the material already had.
            if (value == null || value.TextureId == TextureId.None)
            {
                material.SetTexture(property.Name, null);
                return;
            }

            // An id absent from the dictionary leaves the texture, scale and offset exactly as
            // they were.
            if (!textures.TryGetValue(value.TextureId, out var texture))
                return;

            material.SetTexture(property.Name, texture);
            // Scale and offset are written only after a texture has been resolved, so they always
            // accompany an assigned texture.
            material.SetTextureScale(property.Name, ContractConverter.ToVector2(value.Scale));
            material.SetTextureOffset(property.Name, ContractConverter.ToVector2(value.Offset));
        }
    }
}
