/*
 * Builds and drives the page where the creator picks one shader for the whole avatar (the
 * clickable cards) and can override it per material (the dropdown rows). It also offers texture
 * size caps, each labelled with its estimated memory, and warns when the chosen cap exceeds the
 * memory limit. All choices live in the shared MaterialTargetSelection. Changing the avatar target
 * clears every override and rebuilds the cards and rows, while changing a single material only
 * refreshes its own row. Either change re-plans the textures, because which textures are used
 * depends on the targets. Bind must be called before any card, row or dropdown is used, since
 * everything reads _package and _selection.
 */
using System;
using System.Collections.Generic;
using RaldaVio.AvatarTransfer.Contract;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// The converter page where the creator decides, for each material, which shader it will be rendered with in-world.
    /// </summary>
    internal class MaterialsPage
    {
        /// <summary>
        /// Toggled on both the per-material notes and the texture memory note to flag a replaced
        /// shader or an estimate over the limit.
        /// </summary>
        private const string WARNING_NOTE_CLASS = "option-note--warning";
        private const string FIT_LIMIT_NAME = "Fit the limit";
        private const string KEEP_SIZES_NAME = "Keep exported sizes";
        /// <summary>
        /// Size choice keys sort choices into three kinds: fixed caps use their positive pixel
        /// size, keeping exported sizes uses 0, and the fitted choice uses this negative key.
        /// IsOffered and IsFitToLimitOffered rely on that split.
        /// </summary>
        private const int FIT_LIMIT_KEY = -1;
        /// <summary>
        /// Selected whenever the creator has not picked a size or their pick is no longer offered.
        /// Index 0 is the fitted choice when one exists, otherwise keeping exported sizes.
        /// </summary>
        private const int PRESELECTED_INDEX = 0;
    
        /// <summary>
        /// Candidate uniform caps in descending order. That order matters: GetFittingChoicesText
        /// takes the first fitting entry, so it suggests the largest cap that fits.
        /// </summary>
        private readonly int[] _textureSizeLimits = new []
        {
            4096,
            2048,
            1024,
            512
        };
    
        /// <summary>
        /// Cleared and refilled on every refresh in the same order as the dropdown's choices, so
        /// the dropdown index addresses this list directly.
        /// </summary>
        private readonly List<TextureSizeChoice> _offeredSizeChoices = new List<TextureSizeChoice>();
    
        /// <summary>
        /// Also the fallback for ChosenSizeChoice while the offered list is still empty, before the
        /// first refresh.
        /// </summary>
        private readonly TextureSizeChoice _keepSizesChoice = new TextureSizeChoice(KEEP_SIZES_NAME, new TextureSizeLimits(0), 0);
        private readonly TextureMemoryCalculator _memoryCalculator = new TextureMemoryCalculator();
        private readonly TextureSizeFitter _sizeFitter = new TextureSizeFitter();
        
        private readonly ShaderTargetCatalog _catalog;
        private readonly ConverterElements _elements;
        private readonly TextureMemoryLimit _memoryLimit;
    
        private readonly VisualElement _shaderCards;
        private readonly VisualElement _installPanel;
        private readonly Label _installMessage;
        private readonly Button _openInstallPageButton;
        private readonly DropdownField _maxTextureSizeField;
        private readonly Label _textureMemoryNote;
        private readonly VisualElement _materialList;
        
        private ExportPackage _package;
        private MaterialTargetSelection _selection;
        /// <summary>
        /// Recomputed on every refresh from the current selection; every memory estimate and
        /// reduction description reads it.
        /// </summary>
        private List<PlannedTexture> _plannedTextures = new List<PlannedTexture>();
        private IShaderTarget _recommended;
        private ShaderInstallInfo _shownInstallInfo;
        /// <summary>
        /// Reset by Bind and set only when the creator picks from the size dropdown; while false,
        /// each refresh jumps back to the preselected index.
        /// </summary>
        private bool _isTextureSizeChosenByCreator;

        /// <summary>
        /// The page's controls are already built in the UXML, which keeps them out of the plugin's code.
        /// </summary>
        public MaterialsPage(
            VisualElement root,
            ShaderTargetCatalog catalog,
            ConverterElements elements,
            TextureMemoryLimit memoryLimit)
        {
            _catalog = catalog;
            _elements = elements;
            _memoryLimit = memoryLimit;

            _shaderCards = root.Q<VisualElement>("ShaderCards");
            _installPanel = root.Q<VisualElement>("InstallPanel");
            _installMessage = root.Q<Label>("InstallMessage");
            _openInstallPageButton = root.Q<Button>("OpenInstallPageButton");
            _maxTextureSizeField = root.Q<DropdownField>("MaxTextureSize");
            _textureMemoryNote = root.Q<Label>("TextureMemoryNote");
            _materialList = root.Q<VisualElement>("MaterialList");

            // The URL is read at click time from whatever install info is currently shown;
            // ShowInstallInfo hides the button when that URL is null.
            _openInstallPageButton.clicked += () => UnityEngine.Application.OpenURL(_shownInstallInfo.InstallPageUrl);
            // Programmatic updates use SetValueWithoutNotify, so this fires only for the creator's
            // own picks.
            _maxTextureSizeField.RegisterValueChangedCallback(_ => OnTextureSizeChosen());
        }

        /// <summary>
        /// Inclusive comparison: an estimate exactly equal to the limit counts as fitting.
        /// </summary>
        private bool Fits(TextureSizeChoice choice)
        {
            return GetMegabytes(choice) <= _memoryLimit.Megabytes;
        }

        /// <summary>
        /// The texture memory all of the materials use together once the limit is applied, so the creator can see how much
        /// each choice in the dropdown is worth.
        /// </summary>
        private int GetMegabytes(TextureSizeChoice choice)
        {
            return _memoryCalculator.GetMegabytes(_plannedTextures, choice.Limits);
        }

        /// <summary>
        /// Cards and rows are recreated from scratch, so the selected and recommended markings and
        /// each row's dropdown reflect the current selection; the old elements and their callbacks
        /// are dropped.
        /// </summary>
        private void Rebuild()
        {
            _shaderCards.Clear();
            foreach (var target in _catalog.Targets)
            {
                _shaderCards.Add(CreateShaderCard(target));
            }

            _materialList.Clear();
            _materialList.Add(CreateMaterialHeader());
            _package.Materials.Materials.ForEach(AddMaterialRow);
        }

        private void AddMaterialRow(MaterialData materialData)
        {
            _materialList.Add(CreateMaterialRow(materialData));
        }
        
        private bool IsOffered(TextureSizeChoice choice)
        {
            // Key > 0 excludes both keeping exported sizes (0) and the fitted choice (negative),
            // leaving only fixed caps.
            return choice.Key > 0 && Fits(choice);
        }

        private bool IsFitToLimitOffered(TextureSizeChoice choice)
        {
            return choice.Key == FIT_LIMIT_KEY && Fits(choice);
        }

        private void RefreshTextureSizeChoices()
        {
            // Read before the list is cleared, because ChosenSizeChoice indexes into that list.
            var chosenKey = ChosenSizeChoice.Key;
            _plannedTextures = new TextureUsagePlanner(_package, _selection).Plan();

            // Uses every texture in the package, not just the planned ones. For example, a
            // 3000x2048 largest texture gives 3000, so 2048, 1024 and 512 are offered but 4096 is
            // not.
            var largestSize = 0;
            _package.Materials.Textures.ForEach(
                texture => largestSize = Math.Max(largestSize, Math.Max(texture.Width, texture.Height)));

            _offeredSizeChoices.Clear();
            // A fitted choice is offered only when keeping exported sizes would exceed the limit.
            // Adding it first makes it the preselected entry.
            if (!Fits(_keepSizesChoice))
            {
                _offeredSizeChoices.Add(new TextureSizeChoice(
                    FIT_LIMIT_NAME,
                    _sizeFitter.Fit(_plannedTextures, _memoryLimit.Megabytes),
                    FIT_LIMIT_KEY));
            }

            _offeredSizeChoices.Add(_keepSizesChoice);
            foreach (int size in _textureSizeLimits)
            {
                if (size < largestSize)
                {
                    _offeredSizeChoices.Add(new TextureSizeChoice($"{size}x{size}", new TextureSizeLimits(size), size));
                }
            }

            // Restores the creator's earlier pick by key rather than by index, since entries come
            // and go. The fitted key still matches after its limits are recomputed.
            var matchingIndex = _isTextureSizeChosenByCreator
                ? _offeredSizeChoices.FindIndex(choice => choice.Key == chosenKey)
                : -1;
            var choices = _offeredSizeChoices.ConvertAll(
                choice => string.Format(Strings.MaxTextureSizeChoice, choice.Name, GetMegabytes(choice)));
            _maxTextureSizeField.choices = choices;
            // Falls back to index 0 when the creator never picked or their key vanished; setting
            // without notify keeps the creator flag unchanged.
            _maxTextureSizeField.SetValueWithoutNotify(choices[matchingIndex < 0 ? PRESELECTED_INDEX : matchingIndex]);

            UpdateTextureMemoryNote();
        }

        private void ShowInstallInfo(ShaderInstallInfo installInfo)
        {
            _shownInstallInfo = installInfo;
            // A null info hides the whole panel and leaves the message and button as they were.
            _installPanel.EnableInClassList(ElementClasses.HIDDEN, installInfo == null);
            if (installInfo == null)
            {
                return;
            }

            _installMessage.text = installInfo.Message;
            _openInstallPageButton.EnableInClassList(ElementClasses.HIDDEN, installInfo.InstallPageUrl == null);
        }

        private VisualElement CreateShaderCard(IShaderTarget target)
        {
            var card = new VisualElement();
            card.AddToClassList(ElementClasses.SHADER_CARD);
            // Targets are compared by reference against the selection and the recommended target.
            if (target == _selection.AvatarTarget)
            {
                card.AddToClassList(ElementClasses.SHADER_CARD_SELECTED);
            }
            if (!target.IsAvailable)
            {
                card.AddToClassList(ElementClasses.SHADER_CARD_MISSING);
            }
            
            var header = new VisualElement();
            header.AddToClassList(ElementClasses.SHADER_CARD_HEADER);
            header.Add(_elements.CreateLabel(target.DisplayName, ElementClasses.SHADER_NAME));
            if (target == _recommended)
            {
                header.Add(_elements.CreateChip(Strings.RecommendedBadge, ElementClasses.SHADER_RECOMMENDED_BADGE));
            }
            if (!target.IsAvailable)
            {
                header.Add(_elements.CreateChip(target.InstallInfo.StatusText, ElementClasses.SHADER_MISSING_BADGE));
            }
            card.Add(header);
            
            card.Add(_elements.CreateLabel(target.Description, ElementClasses.SHADER_DESCRIPTION));

            // Counts materials for which this target is anything but Unsupported, shown against
            // the total, e.g. 7 of 9.
            var coverage = _package.Materials.Materials.FindAll(materialData => target.GetSuitability(materialData) != ShaderSuitability.Unsupported).Count;
            card.Add(_elements.CreateLabel(string.Format(Strings.AvatarShaderSummaryFormat, coverage, _package.Materials.Materials.Count), ElementClasses.SHADER_SUMMARY));

            card.RegisterCallback<ClickEvent>(_ => SelectAvatarTarget(target));
            return card;
        }

        private void SelectAvatarTarget(IShaderTarget target)
        {
            // An unavailable target never becomes selected; clicking it only shows how to install
            // it.
            if (!target.IsAvailable)
            {
                ShowInstallInfo(target.InstallInfo);
                return;
            }

            // Clicking the already selected card just hides the install panel without rebuilding.
            if (target == _selection.AvatarTarget)
            {
                ShowInstallInfo(null);
                return;
            }

            _selection.AvatarTarget = target;
            // Clearing overrides makes every material follow the new target. The rebuild then
            // redraws the card highlight and the rows, and the texture plan is redone for the new
            // targets.
            _selection.ClearOverrides();
            Rebuild();
            RefreshTextureSizeChoices();

            ShowInstallInfo(null);
        }
        
        public void Bind(ExportPackage package, MaterialTargetSelection selection, IShaderTarget recommended)
        {
            _package = package;
            _selection = selection;
            _recommended = recommended;
            _isTextureSizeChosenByCreator = false;

            // Needs _package and _selection set above; the creator flag is reset first so the
            // preselected size is shown for the new package.
            RefreshTextureSizeChoices();
            Rebuild();
            // The recommended target must not be null; its install info is shown up front when it
            // is unavailable.
            ShowInstallInfo(recommended.IsAvailable ? null : recommended.InstallInfo);

            // Passing the refresh as the callback lets choices and estimates be recalculated
            // against the loaded limit.
            _memoryLimit.Load(RefreshTextureSizeChoices);
        }
        
        private void OnTextureSizeChosen()
        {
            // Only the note is updated; the choice list and its estimates stay as they were.
            _isTextureSizeChosenByCreator = true;
            UpdateTextureMemoryNote();
        }

        private VisualElement CreateMaterialRow(MaterialData materialData)
        {
            var row = CreateMaterialRowElement();
            
            row.Add(_elements.CreateLabel(materialData.Name, ElementClasses.MATERIAL_NAME));
            row.Add(_elements.CreateLabel(GetSourceShaderText(materialData), ElementClasses.MATERIAL_SOURCE));

            // Parallel lists: a dropdown index picks the matching target, and only targets the
            // selection can convert this material to are listed.
            var targets = new List<IShaderTarget>();
            var choosables = new List<string>();
            foreach (var target in _catalog.MaterialTargets)
            {
                if (_selection.CanConvert(target, materialData))
                {
                    targets.Add(target);
                    choosables.Add(GetTargetChoiceText(target, materialData));
                }
            }

            // IndexOf gives -1 when the effective target is not listed, so the first entry is
            // shown instead.
            var targetField = new DropdownField(
                choosables,
                Math.Max(0, targets.IndexOf(_selection.GetEffectiveTarget(materialData))));
            targetField.AddToClassList(ElementClasses.MATERIAL_TARGET_FIELD);
            row.Add(targetField);

            var note = _elements.CreateLabel(string.Empty, ElementClasses.MATERIAL_NOTE);
            UpdateRowState(targetField, note, materialData);
            row.Add(note);

            targetField.RegisterValueChangedCallback(_ =>
            {
                var target = targets[targetField.index];
                // An override equal to the material's default is stored as null, so the material
                // keeps following its default.
                _selection.SetOverride(materialData.MaterialId, target == _selection.GetDefaultTarget(materialData) ? null : target);
                UpdateRowState(targetField, note, materialData);
                // Re-planned because a different target can change which textures the material
                // uses.
                RefreshTextureSizeChoices();
            });

            return row;
        }

        private VisualElement CreateMaterialHeader()
        {
            var header = CreateMaterialRowElement();
            header.AddToClassList(ElementClasses.MATERIAL_HEADER);
            header.Add(_elements.CreateLabel(Strings.MaterialColumnName, ElementClasses.MATERIAL_NAME));
            header.Add(_elements.CreateLabel(Strings.MaterialColumnSource, ElementClasses.MATERIAL_SOURCE));
            header.Add(_elements.CreateLabel(Strings.MaterialColumnTarget, ElementClasses.MATERIAL_TARGET_FIELD));
            header.Add(_elements.CreateLabel(Strings.MaterialColumnNote, ElementClasses.MATERIAL_NOTE));
            return header;
        }

        private void UpdateRowState(DropdownField targetField, Label note, MaterialData materialData)
        {
            // Marks the dropdown when the material ends up on a target other than the avatar-wide
            // one.
            targetField.EnableInClassList(ElementClasses.MATERIAL_TARGET_FIELD_OVERRIDEN, _selection.GetEffectiveTarget(materialData) != _selection.AvatarTarget);
            UpdateNote(note, materialData);
        }

        private void UpdateNote(Label note, MaterialData materialData)
        {
            var chosen = _selection.GetChosenTarget(materialData);
            var effective = _selection.GetEffectiveTarget(materialData);
            // Chosen and effective differ when the chosen target is replaced; an unavailable
            // chosen target gets the missing-shader message.
            var replaced = chosen != effective;

            if (replaced)
            {
                note.text = chosen.IsAvailable
                    ? string.Format(Strings.MaterialNoteReplacedWithOverride, effective.DisplayName, chosen.DisplayName, GetSourceShaderText(materialData))
                    : string.Format(Strings.MaterialNoteMissingShader, effective.DisplayName, chosen.DisplayName);
            }
            else if (effective.GetSuitability(materialData) == ShaderSuitability.Exact)
            {
                note.text = string.Format(Strings.MaterialNoteExact, effective.DisplayName);
            }
            else
            {
                // A non-exact target that supports toon effects notes what is kept from the source
                // shader; otherwise only its name is shown.
                note.text = effective.SupportsToonEffects
                    ? string.Format(Strings.MaterialNoteKept, effective.DisplayName, GetSourceShaderText(materialData))
                    : effective.DisplayName;
            }

            note.EnableInClassList(WARNING_NOTE_CLASS, replaced);
        }

        private VisualElement CreateMaterialRowElement()
        {
            var row = new VisualElement();
            row.AddToClassList(ElementClasses.MATERIAL_ROW);
            return row;
        }

        private string GetSourceShaderText(MaterialData materialData)
        {
            // Mobile materials get a fixed text and unknown ones their raw shader name. Any other
            // family shows its name plus the version when present, e.g. "<family> 1.8".
            switch (materialData.Family)
            {
                case ShaderFamily.VRChatMobile:
                    return Strings.SourceShaderVrcMobile;
                case ShaderFamily.Unknown:
                    return materialData.ShaderName;
            }

            var family = GetFamilyName(materialData.Family);
            return string.IsNullOrEmpty(materialData.FamilyVersion)
                ? family
                : $"{family} {materialData.FamilyVersion}";
        }

        private string GetFamilyName(ShaderFamily family)
        {
            return family == ShaderFamily.LilToon ? Strings.ShaderFamilyLilToon : family.ToString();
        }

        private string GetTargetChoiceText(IShaderTarget target, MaterialData materialData)
        {
            return target.GetSuitability(materialData) == ShaderSuitability.Exact
                ? string.Format(Strings.MaterialTargetExact, target.DisplayName)
                : target.DisplayName;
        }

        private void UpdateTextureMemoryNote()
        {
            var forecast = GetTextureMemoryForecast();
            var limits = ChosenSizeChoice.Limits;
            // Per-texture reductions are described only for non-uniform limits such as the fitted
            // choice; uniform caps show just the forecast note.
            var reductions = limits.IsUniform ? null : limits.DescribeReductions(_plannedTextures);
            _textureMemoryNote.text = reductions != null
                ? string.Format(Strings.TextureSizeUniformNoteWithMixedReductions, forecast.GetNote(), reductions)
                : forecast.GetNote();
            // The warning style follows the forecast's over-limit state.
            _textureMemoryNote.EnableInClassList(WARNING_NOTE_CLASS, forecast.IsOverLimit);
        }

        public TextureMemoryForecast GetTextureMemoryForecast()
        {
            return new TextureMemoryForecast(GetMegabytes(ChosenSizeChoice), _memoryLimit.Megabytes, GetFittingChoicesText());
        }

        /// <summary>
        /// Only the limits that actually fit the creator's limit, so the suggestion never names a size that would still
        /// leave the package over it.
        /// </summary>
        private string GetFittingChoicesText()
        {
            var choices = new List<string>();
            // Find returns the first match; with caps stored in descending order, that is the
            // largest fixed cap that fits.
            var fitLimit = _offeredSizeChoices.Find(IsFitToLimitOffered);
            var limit = _offeredSizeChoices.Find(IsOffered);
            if (fitLimit != null)
            {
                choices.Add(string.Format(Strings.MaterialTextureSizeFitLimit, fitLimit.Name));
            }
            if (limit != null)
            {
                choices.Add(string.Format(Strings.MaterialTextureSizeLimitFormat, limit.Name));
            }
            // Null when nothing fits; otherwise the suggestions are joined with the separator
            // string.
            return choices.Count > 0 ? string.Join(Strings.MaterialTextureSizeSuggestedAny, choices) : null;
        }

        /// <summary>
        /// The limits of the size choice currently shown in the dropdown.
        /// </summary>
        public TextureSizeLimits TextureSizes
        {
            get { return ChosenSizeChoice.Limits; }
        }

        private TextureSizeChoice ChosenSizeChoice
        {
            // The dropdown index can be -1, so it is clamped to 0; before the first refresh, the
            // keep-sizes choice stands in.
            get { return _offeredSizeChoices.Count > 0 ? _offeredSizeChoices[Math.Max(0, _maxTextureSizeField.index)] : _keepSizesChoice; }
        }
    }
}
