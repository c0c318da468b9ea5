/*
 * Builds the pre-import review on the converter's import page: a summary of what the export
 * package holds and how it will be converted, plus a list of warnings. The constructor looks up
 * the named UI elements and wires the convert button to the supplied callback. Bind then rebuilds
 * the summary and the warnings from a package, the chosen import options and a texture memory
 * forecast. It can be called repeatedly because it clears both containers first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RaldaVio.AvatarTransfer.Contract;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class ImportPage
    {
        private readonly AssetNameSanitizer _nameSanitizer = new AssetNameSanitizer();
        private readonly ConverterElements _elements;
        private readonly VisualElement _summary;
        private readonly MaterialConversionWarnings _warnings;
        private readonly VisualElement _warningsSection;
        private readonly VisualElement _warningList;

        public ImportPage(VisualElement root, ConverterElements elements, Action onImport)
        {
            _elements = elements;
            _summary = root.Q<VisualElement>("summary");
            _warnings = new MaterialConversionWarnings();
            _warningsSection = root.Q<VisualElement>("warnings");
            _warningList = root.Q<VisualElement>("warning-list");
            // The page does not run the import itself; clicking convert only invokes the caller's
            // callback.
            root.Q<Button>("convert-button").clicked += onImport;
        }

        public void Bind(ExportPackage package, AvatarImportOptions options, TextureMemoryForecast textureMemory)
        {
            // Clearing first keeps a repeated Bind from appending a second set of rows.
            _summary.Clear();
            _summary.Add(_elements.CreateInfoRow("Avatar", package.Manifest.AvatarName));
            _summary.Add(_elements.CreateInfoRow("Folder", "Assets/Avatars/" + _nameSanitizer.ToSafeName(package.Manifest.AvatarName) + "/"));

            List<MaterialData> materialData = package.Materials.Materials;
            // Materials are grouped by the display name of their effective target. For example,
            // three materials with two going to A and one to B give "3 (2 → A\n1 → B)". Groups
            // appear in the order their first material occurs.
            string materials = string.Join("\n", materialData
                .GroupBy(material => options.MaterialTargets.GetEffectiveTarget(material).DisplayName)
                .Select(group => $"{group.Count()} → {group.Key}"));
            _summary.Add(_elements.CreateInfoRow("Materials", $"{materialData.Count} ({materials})"));

            string textureSize = GetTextureSizeText(options.TextureSizes);
            _summary.Add(_elements.CreateInfoRow("Textures", $"{package.Materials.Textures.Count.ToString(CultureInfo.InvariantCulture)}, {textureSize}, {textureMemory.EstimatedMegabytes} gaebap memory"));
            _summary.Add(_elements.CreateInfoRow("Mesh", package.Renderers.Meshes.Count.ToString(CultureInfo.InvariantCulture)));
            _summary.Add(_elements.CreateInfoRow("Bones", package.Rig.Humanoid.Bones.Count.ToString(CultureInfo.InvariantCulture)));

            ExportEffectsPackage effects = package.Effects;
            // The Effects row appears only when there is at least one trail, line or audio source;
            // audio clips alone do not count toward this test.
            if (effects.TrailRenderers.Count + effects.LineRenderers.Count + effects.AudioSources.Count > 0)
            {
                _summary.Add(_elements.CreateInfoRow(
                    "Effects",
                    $"Trails: {effects.TrailRenderers.Count}, Lines: {effects.LineRenderers.Count}, Audio: {effects.AudioSources.Count}({effects.AudioClips.Count} Clips)"));
            }

            // Null means nothing to report, so the row is left out rather than shown empty.
            string notConvertedText = GetNotConvertedText(package);
            if (notConvertedText != null)
                _summary.Add(_elements.CreateInfoRow("Not converted", notConvertedText));

            List<string> warnings = _warnings.Create(
                materialData,
                options.MaterialTargets);
            // The over-limit texture memory warning goes to index 0 so it leads the list ahead of
            // the material warnings.
            if (textureMemory.IsOverLimit)
                warnings.Insert(0, textureMemory.GetWarning());

            _warningList.Clear();
            warnings.ForEach(warning => _warningList.Add(_elements.CreateReportItem(warning, "ConverterWarning")));
            // The section carries the hidden class while the list is empty and loses it once any
            // warning is present.
            _warningsSection.EnableInClassList("hidden", warnings.Count == 0);
        }

        /// <summary>
        /// Collects the source features this conversion drops and joins them one per line under a
        /// shared suffix. For example, 4 PhysBones plus avatar data give "4 PhysBone\nFace
        /// expressions in source are not converted." Returns null when nothing applies.
        /// </summary>
        private string GetNotConvertedText(ExportPackage package)
        {
            List<string> items = new List<string>();

            if (package.HasPhysicsData && package.Physics.PhysBones.Count > 0)
                items.Add(package.Physics.PhysBones.Count.ToString(CultureInfo.InvariantCulture) + " PhysBone");

            // Eye bones are reported only when eye look is enabled and its eyelids are driven by
            // bones.
            if (package.HasAvatarData && package.Avatar.EyeLook.Enabled)
            {
                if (package.Avatar.EyeLook.EyelidType == EyelidType.Bones)
                    items.Add("Eye bones");
            }

            // Face expressions are listed whenever avatar data is present, without checking
            // whether any exist.
            if (package.HasAvatarData)
                items.Add("Face expressions");

            if (items.Count <= 0)
                return null;

            return string.Join("\n", items) + " in source are not converted.";
        }

        /// <summary>
        /// Mixed per-texture limits are checked first. A uniform limit of zero or below means
        /// textures keep their size, and a uniform 1024 yields "restricted to 1024px".
        /// </summary>
        private string GetTextureSizeText(TextureSizeLimits limits)
        {
            if (!limits.IsUniform)
                return "per-texture limits";

            if (limits.UniformLimit <= 0)
                return "original size";

            return $"restricted to {limits.UniformLimit}px";
        }
    }
}
