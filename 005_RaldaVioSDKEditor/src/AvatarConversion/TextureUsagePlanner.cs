/*
 * Works out which exported textures the selected material targets actually consume, by building
 * trial materials that hold placeholder textures instead of real pixels. Plan first registers one
 * placeholder per exported texture, keyed by its TextureId. For each material it then plans
 * placeholders for a combined emission map and for matcap and rim masks. It creates a trial
 * material through the material's factory and records every texture property whose bound texture
 * maps back to a placeholder. All placeholders and lookup maps are released at the end of every
 * Plan call, so one planner can run Plan again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Tries out the exported materials with placeholder textures to find the textures
    /// that the selected material targets really use, without reading pixels.
    /// </summary>
    internal class TextureUsagePlanner
    {
        /// <summary>
        /// A texture property counts as primary when it has this exact name or carries the shader's
        /// MainTexture flag.
        /// </summary>
        private const string MAIN_TEXTURE_PROPERTY = "_MainTex";
        /// <summary>
        /// Matched as a case-insensitive substring, so a property such as "_RimMask" counts as a
        /// mask use.
        /// </summary>
        private const string MASK_PROPERTY_MARKER = "mask";

        private readonly ExportPackage _package;
        private readonly MaterialTargetSelection _selection;
        private readonly ExportTextureSource _textureSource;
        private readonly CombinedEmissionRule _emissionRule;
        private readonly EmissionMapBaker _emissionBaker;
        private readonly ToonMaskRule _maskRule;
        private readonly MaskTextureBaker _maskBaker;
        private readonly PlaceholderTextureSet _placeholders;
        /// <summary>
        /// Passed to each factory so that exported texture ids resolve to placeholders rather than
        /// real textures.
        /// </summary>
        private readonly Dictionary<string, UnityEngine.Texture2D> _exportedPlaceholders;
        /// <summary>
        /// Keyed by mask name, so materials that request the same mask share one placeholder.
        /// </summary>
        private readonly Dictionary<string, UnityEngine.Texture2D> _maskPlaceholders;

        /// <summary>Creates a reusable placeholder simulator for one export package.</summary>
        public TextureUsagePlanner(ExportPackage package, MaterialTargetSelection selection)
        {
            this._package = package;
            this._selection = selection;

            // One lookup table is shared by the texture source and the emission baker.
            var srgbTable = new SrgbLookupTable();
            this._textureSource = new ExportTextureSource(package, srgbTable);
            this._emissionBaker = new EmissionMapBaker(srgbTable);
            this._emissionRule = new CombinedEmissionRule();
            this._maskRule = new ToonMaskRule();
            this._maskBaker = new MaskTextureBaker();

            this._placeholders = new PlaceholderTextureSet();
            this._exportedPlaceholders = new Dictionary<string, UnityEngine.Texture2D>(StringComparer.Ordinal);
            this._maskPlaceholders = new Dictionary<string, UnityEngine.Texture2D>(StringComparer.Ordinal);
        }

        /// <summary>Returns only the textures consumed by the selected material targets.</summary>
        public List<PlannedTexture> Plan()
        {
            var textures = new List<PlannedTexture>();
            // Without an available fallback nothing is simulated and no placeholders are created.
            if (!this._selection.Fallback.IsAvailable)
            {
                return textures;
            }

            try
            {
                foreach (var texture in this._package.Materials.Textures)
                {
                    // Indexer assignment, so a repeated TextureId replaces the earlier map entry
                    // instead of throwing.
                    this._exportedPlaceholders[texture.TextureId] = this._placeholders.Add(new TextureUsage(texture));
                }

                foreach (var material in this._package.Materials.Materials)
                {
                    var factory = this._selection.GetFactory(material);
                    var preparation = new MaterialPreparation
                    {
                        CombinedEmissionMap = this.PlanCombinedEmissionMap(material, factory),
                        MatcapMask = this.PlanMask(this._maskRule.GetMatcapMask(material, factory)),
                        RimMask = this.PlanMask(this._maskRule.GetRimMask(material, factory))
                    };
                    // The preparation is built before the trial so the factory can bind the
                    // emission and mask placeholders.
                    this.CollectUses(material, factory, preparation);
                }

                // ToList forces the lazy Select to run here, before the finally block destroys the
                // placeholders it reads.
                return this._placeholders.UsedTextures.Select(usage => usage.ToPlannedTexture()).ToList();
            }
            finally
            {
                // Runs even if a factory throws, so no placeholder textures outlive the call.
                this._placeholders.DestroyAll();
                this._exportedPlaceholders.Clear();
                this._maskPlaceholders.Clear();
            }
        }

        private void CollectUses(MaterialData materialData, IMaterialFactory factory, MaterialPreparation preparation)
        {
            var material = CreateTrialMaterial(materialData, factory, preparation);
            // A null material means the factory rejected it with an ImportException, so it
            // contributes no uses.
            if (material == null)
            {
                return;
            }

            try
            {
                var shader = material.shader;
                for (var index = 0; index < shader.GetPropertyCount(); index++)
                {
                    if (shader.GetPropertyType(index) != UnityEngine.Rendering.ShaderPropertyType.Texture)
                    {
                        continue;
                    }

                    var propertyName = shader.GetPropertyName(index);
                    // Textures that did not come from the placeholder set, including unassigned
                    // slots, are skipped.
                    if (!this._placeholders.TryGetUsage(material.GetTexture(shader.GetPropertyNameId(index)), out var usage))
                    {
                        continue;
                    }

                    var propertyFlags = shader.GetPropertyFlags(index);
                    var isPrimary = propertyName == MAIN_TEXTURE_PROPERTY ||
                                    (propertyFlags & UnityEngine.Rendering.ShaderPropertyFlags.MainTexture) != 0;
                    var isMask = propertyName.IndexOf(MASK_PROPERTY_MARKER, StringComparison.OrdinalIgnoreCase) >= 0;
                    usage.AddUse(isPrimary, isMask);
                }
            }
            finally
            {
                // Trial materials are throwaway objects and are destroyed immediately after
                // scanning.
                UnityEngine.Object.DestroyImmediate(material);
            }
        }

        private UnityEngine.Texture2D PlanCombinedEmissionMap(MaterialData materialData, IMaterialFactory factory)
        {
            var source = this._emissionRule.Find(materialData, factory, this._textureSource);
            if (source == null)
            {
                return null;
            }

            // Width and height are baked separately from the source textures' widths and heights,
            // so the two axes may come from different textures.
            var width = this._emissionBaker.GetBakedSize(source.Textures.Select(texture => texture.Width));
            var height = this._emissionBaker.GetBakedSize(source.Textures.Select(texture => texture.Height));
            // The combined emission placeholder is created without alpha and gets the DetailColor
            // role.
            return this._placeholders.Add(new TextureUsage(width, height, false, TextureRole.DetailColor));
        }

        private UnityEngine.Texture2D PlanMask(ToonMaskRequest request)
        {
            if (request == null)
            {
                return null;
            }

            var source = this._textureSource.Find(request.Mask);
            if (source == null)
            {
                return null;
            }

            var maskName = request.GetMaskName(source);
            // A cached mask is returned as is, so a shared mask produces one usage entry.
            if (this._maskPlaceholders.TryGetValue(maskName, out var placeholder))
            {
                return placeholder;
            }

            // Only the Alpha layout requests an alpha channel; every other layout plans an opaque
            // mask.
            var alpha = request.Layout == MaskTextureLayout.Alpha;
            placeholder = this._placeholders.Add(new TextureUsage(
                this._maskBaker.GetBakedSize(source.Width),
                this._maskBaker.GetBakedSize(source.Height),
                alpha,
                TextureRole.Mask));
            this._maskPlaceholders.Add(maskName, placeholder);
            return placeholder;
        }

        private UnityEngine.Material CreateTrialMaterial(MaterialData materialData, IMaterialFactory factory, MaterialPreparation preparation)
        {
            try
            {
                return factory.Create(materialData, this._exportedPlaceholders, preparation);
            }
            catch (ImportException)
            {
                return null;
            }
        }
    }
}
