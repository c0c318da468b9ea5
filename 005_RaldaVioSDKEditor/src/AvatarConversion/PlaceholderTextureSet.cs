/*
 * Hands out 1x1 placeholder textures, each tied to a TextureUsage, so a placeholder met later can
 * be traced back to its usage. UsedTextures yields only the usages that report IsUsed, and
 * DestroyAll frees every placeholder.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class PlaceholderTextureSet
    {
        private readonly Dictionary<Texture, TextureUsage> _usagesByPlaceholder =
            new Dictionary<Texture, TextureUsage>();

        public IEnumerable<TextureUsage> UsedTextures =>
            this._usagesByPlaceholder.Values.Where(usage => usage.IsUsed);

        public Texture2D Add(TextureUsage usage)
        {
            var placeholder = new Texture2D(1, 1);
            // HideAndDontSave keeps the placeholder out of the hierarchy and out of saved assets,
            // so DestroyAll is what frees it.
            placeholder.hideFlags = HideFlags.HideAndDontSave;
            this._usagesByPlaceholder.Add(placeholder, usage);
            return placeholder;
        }
        public bool TryGetUsage(Texture texture, out TextureUsage usage)
        {
            // Dictionary lookups throw on a null key, so a null texture simply maps to no usage.
            if (texture == null)
            {
                usage = null;
                return false;
            }

            return this._usagesByPlaceholder.TryGetValue(texture, out usage);
        }

        public void DestroyAll()
        {
            foreach (var placeholder in this._usagesByPlaceholder.Keys)
            {
                UnityEngine.Object.DestroyImmediate(placeholder);
            }

            this._usagesByPlaceholder.Clear();
        }
    }
}
