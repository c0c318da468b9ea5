/*
 * Creates a material for lil-toon source data in four steps: find the named shader, copy the
 * serialized property values onto a new material, enable the recorded keywords the shader
 * declares, and set the stored render queue.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Builds a material by copying the Unity property values serialized in the avatar file.
    /// </summary>
    internal class LilToonMaterialCopier
    {
        private readonly RawPropertyCopier _propertyCopier = new RawPropertyCopier();

        public Material Create(MaterialData materialData, IReadOnlyDictionary<string, Texture2D> textures)
        {
            Shader shader = Shader.Find(materialData.ShaderName);
            // A missing shader stops the import with an ImportException that names both the
            // material and the shader.
            if (shader == null)
            {
                throw new ImportException(string.Concat(new string[]
                {
                    "Material '",
                    materialData.Name,
                    "' needs the shader '",
                    materialData.ShaderName,
                    "', which is not available in this project."
                }));
            }

            Material material = new Material(shader);
            material.name = materialData.Name;
            _propertyCopier.Copy(materialData, material, textures);
            foreach (string keyWord in materialData.Keywords)
            {
                LocalKeyword localKeyword = new LocalKeyword(shader, keyWord);
                // A keyword the shader does not declare gives an invalid LocalKeyword and is
                // skipped without error.
                if (localKeyword.isValid)
                {
                    material.SetKeyword(ref localKeyword, true);
                }
            }
            // This is assigned after the property and keyword steps, so the stored queue is the
            // material's final value.
            material.renderQueue = materialData.RenderQueue;
            return material;
        }
    }
}
