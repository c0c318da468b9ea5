using System;
using System.Collections.Generic;
using RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Decides which shader target converts each material. The avatar target serves avatar
    /// materials, the effect target serves effect materials, and a per-material override wins over
    /// both. MaterialData factories are cached per target, so each target builds its factory only once.
    /// </summary>
    internal class MaterialTargetSelection
    {
        private readonly HashSet<string> _effectOnlyMaterialIds;
        private readonly Dictionary<string, IShaderTarget> _overrides = new Dictionary<string, IShaderTarget>(StringComparer.Ordinal);
        private readonly Dictionary<IShaderTarget, IMaterialFactory> _factories = new Dictionary<IShaderTarget, IMaterialFactory>();

        public MaterialTargetSelection(IShaderTarget avatarTarget, IShaderTarget fallback, IShaderTarget effectTarget, HashSet<string> effectOnlyMaterialIds)
        {
            AvatarTarget = avatarTarget;
            Fallback = fallback;
            EffectTarget = effectTarget;
            _effectOnlyMaterialIds = effectOnlyMaterialIds;
        }

        public IShaderTarget AvatarTarget { get; set; }
        public IShaderTarget Fallback { get; }
        public IShaderTarget EffectTarget { get; }

        /// <summary>
        /// Default target for a material: split-selected effect materials use the effect target,
        /// everything else uses the avatar target.
        /// </summary>
        public IShaderTarget GetDefaultTarget(MaterialData materialData)
        {
            if (_effectOnlyMaterialIds.Contains(materialData.MaterialId))
            {
                return EffectTarget;
            }

            return AvatarTarget;
        }

        /// <summary>Per-material override, if any.</summary>
        public IShaderTarget GetOverride(string materialId)
        {
            return _overrides.TryGetValue(materialId, out IShaderTarget target) ? target : null;
        }

        public void SetOverride(string materialId, IShaderTarget target)
        {
            if (target == null)
            {
                _overrides.Remove(materialId);
                return;
            }

            _overrides[materialId] = target;
        }

        /// <summary>The user's choice: the override if set, otherwise the default by split.</summary>
        public IShaderTarget GetChosenTarget(MaterialData materialData)
        {
            return GetOverride(materialData.MaterialId) ?? GetDefaultTarget(materialData);
        }

        /// <summary>True if the target is available and supports the material.</summary>
        public bool CanConvert(IShaderTarget target, MaterialData materialData)
        {
            return target.IsAvailable && target.GetSuitability(materialData) != ShaderSuitability.Unsupported;
        }

        /// <summary>
        /// The chosen target when it supports the material, otherwise the fallback target. The
        /// fallback is only used when the chosen target is unavailable or cannot convert this
        /// material.
        /// </summary>
        public IShaderTarget GetEffectiveTarget(MaterialData materialData)
        {
            IShaderTarget target = GetChosenTarget(materialData);
            return CanConvert(target, materialData) ? target : Fallback;
        }

        /// <summary>The factory for a material, built once per target.</summary>
        public IMaterialFactory GetFactory(MaterialData materialData)
        {
            IShaderTarget target = GetEffectiveTarget(materialData);

            if (!_factories.TryGetValue(target, out IMaterialFactory factory))
            {
                factory = target.CreateFactory();
                _factories.Add(target, factory);
            }

            return factory;
        }

        public void ClearOverrides()
        {
            _overrides.Clear();
        }

        public IShaderTarget ResolveTarget(MaterialData materialData)
        {
            var target = GetChosenTarget(materialData);
            return CanConvert(target, materialData) ? target : Fallback;
        }

        public bool SupportsMaterial(IShaderTarget target, MaterialData materialData)
        {
            return target.IsAvailable && target.GetSuitability(materialData) != ShaderSuitability.Unsupported;
        }

        public bool IsTargetUsable(IShaderTarget target, MaterialData materialData)
        {
            return target.IsAvailable && target.GetSuitability(materialData) != ShaderSuitability.Unsupported;
        }

        public IShaderTarget GetPreferredTarget(MaterialData materialData) =>
            GetOverride(materialData.MaterialId) ?? GetDefaultTarget(materialData);

        public IShaderTarget FindOverride(string materialId) =>
            _overrides.TryGetValue(materialId, out var target) ? target : null;

        public void AssignOverride(string materialId, IShaderTarget target)
        {
            if (target == null)
            {
                _overrides.Remove(materialId);
                return;
            }

            _overrides[materialId] = target;
        }

        public IShaderTarget GetRequestedTarget(MaterialData materialData) =>
            GetOverride(materialData.MaterialId) ?? GetDefaultTarget(materialData);

        public IShaderTarget SelectTarget(MaterialData materialData)
        {
            var target = GetChosenTarget(materialData);
            return CanConvert(target, materialData) ? target : Fallback;
        }

        public IShaderTarget GetSelectedTarget(MaterialData materialData) =>
            GetOverride(materialData.MaterialId) ?? GetDefaultTarget(materialData);

        public IMaterialFactory GetOrCreateFactory(MaterialData materialData)
        {
            var target = GetEffectiveTarget(materialData);
            if (!_factories.TryGetValue(target, out var factory))
            {
                factory = target.CreateFactory();
                _factories.Add(target, factory);
            }

            return factory;
        }

        public void ReplaceOverride(string materialId, IShaderTarget target)
        {
            if (target == null)
            {
                _overrides.Remove(materialId);
                return;
            }

            _overrides[materialId] = target;
        }
    }
}
