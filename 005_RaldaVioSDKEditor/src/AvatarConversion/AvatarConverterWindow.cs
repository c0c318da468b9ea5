#if UNITY_2022_3_OR_NEWER
using System;
using RaldaVio.Helpers;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class AvatarConverterWindow : EditorWindow
    {
        private const string UXML_PATH = "Assets/RaldaVio/Resources/UIToolkit/WindowAvatarConverter.uxml";
        private const string HIDDEN_CLASS = "hidden";
        private const string SELECTED_TAB_CLASS = "tab--selected";

        [SerializeField] private string _selectedExportFolder;
        [SerializeField] private ImportResult _lastResult;
        [SerializeField] private bool _isReportShown;

        public static void ShowWindow()
        {
            bool hadInstance = HasOpenInstances<AvatarConverterWindow>();
            AvatarConverterWindow window = GetWindow<AvatarConverterWindow>(true, "Avatar Converter");
            if (!hadInstance)
            {
                Rect mainWindowPosition = EditorGUIUtility.GetMainWindowPosition();
                Vector2 mainCenter = mainWindowPosition.center;
                window.position = new Rect(mainCenter - window._initialWindowSize / 2f, window._initialWindowSize);
            }

            window.Show();
            window.Focus();
        }

        private readonly Vector2 _initialWindowSize = new Vector2(920, 700);
        private readonly Vector2 _minimumWindowSize = new Vector2(780, 560);
        private readonly ShaderTargetCatalog _catalog = new ShaderTargetCatalog();
        private readonly ExportFolderReader _reader = new ExportFolderReader();
        private readonly AvatarConversionImporter _importer = new AvatarConversionImporter();
        private readonly ImporterLogger _logger = new ImporterLogger();
        private readonly ConverterElements _elements = new ConverterElements();
        private readonly TextureMemoryLimit _textureMemoryLimit = new TextureMemoryLimit();

        private Button[] _tabs;
        private VisualElement[] _pages;
        private SourcePage _sourcePage;
        private MaterialsPage _materialsPage;
        private ImportPage _importPage;
        private ReportPage _reportPage;
        private InfoPanel _infoPanel;
        private Label _statusLabel;
        private ConverterPage _shownPage;
        private ExportPackage _package;
        private MaterialTargetSelection _selection;

        private void CreateGUI()
        {
            titleContent = new GUIContent("Avatar Converter");
            minSize = _minimumWindowSize;
            VisualTreeAsset tree = AssetDatabase.LoadAssetAtPath<VisualTreeAsset>(UXML_PATH);
            if (tree == null)
            {
                _logger.Error("Missing Avatar Converter UI Toolkit layout. Reinstall package version 3.0.0 or newer before opening the converter.");
                return;
            }

            tree.CloneTree(rootVisualElement);
            VisualElement root = rootVisualElement.Q<VisualElement>("Converter-Content");
            _tabs = new[]
            {
                root.Q<Button>("Tab-Source"), root.Q<Button>("Tab-Materials"),
                root.Q<Button>("Tab-Import"), root.Q<Button>("Tab-Report")
            };
            _pages = new[]
            {
                root.Q<VisualElement>("Page-Source"), root.Q<VisualElement>("Page-Materials"),
                root.Q<VisualElement>("Page-Import"), root.Q<VisualElement>("Page-Report")
            };
            _statusLabel = root.Q<Label>("Status");
            _materialsPage = new MaterialsPage(root, _catalog, _elements, _textureMemoryLimit);
            _importPage = new ImportPage(root, _elements, Import);
            _reportPage = new ReportPage(root, _elements);
            ConverterGuide guide = new ConverterGuide(_elements);
            _sourcePage = new SourcePage(root, _reader, _elements, guide, OnPackageChanged);
            _infoPanel = new InfoPanel(root, guide, _sourcePage.OpenExportsFolder);
            for (int index = 0; index < _tabs.Length; index++)
            {
                ConverterPage page = (ConverterPage)index;
                _tabs[index].clicked += () => ShowPage(page);
            }

            bool hadResult = _isReportShown;
            ShowPage(ConverterPage.Source);
            UpdateTabs();
            _statusLabel.text = "Select an exported avatar folder";
            _sourcePage.Initialize(_selectedExportFolder);
            if (_lastResult != null && _lastResult.IsCompleted)
            {
                _reportPage.Show(_lastResult);
                UpdateTabs();
                if (hadResult)
                    ShowLastResult();
            }
        }

        private void OnFocus()
        {
            if (_package == null || !_catalog.HasInstallationChanged())
                return;
            OnPackageChanged(_package);
        }

        private void OnPackageChanged(ExportPackage package)
        {
            _package = package;
            _selectedExportFolder = _sourcePage.SelectedFolder;
            if (package != null)
            {
                _catalog.Refresh();
                IShaderTarget recommended = _catalog.GetRecommended(package.Materials.Materials);
                _selection = new MaterialTargetSelection(
                    _catalog.GetBestAvailable(package.Materials.Materials), _catalog.Fallback, _catalog.EffectTarget, package.GetEffectOnlyMaterialIds());
                _materialsPage.Bind(package, _selection, recommended);
            }

            _statusLabel.text = package != null
                ? $"{package.Manifest.AvatarName} is ready"
                : _selectedExportFolder == null
                    ? "Select an exported avatar folder"
                    : "The selected folder is not a valid avatar export";
            UpdateTabs();
            RefreshShownPage();
        }

        private AvatarImportOptions CreateOptions() =>
            new AvatarImportOptions(_selection, _materialsPage.TextureSizes, _textureMemoryLimit.Megabytes);

        private void Import()
        {
            try
            {
                ImportContext context = _importer.Import(_package, CreateOptions());
                _logger.Info($"Imported {context.Package.Manifest.AvatarName} into {context.AssetFolder}\n{context.Report.ToText()}");
                Selection.activeGameObject = context.Root;
                EditorGUIUtility.PingObject(context.Prefab);
                _lastResult = new ImportResult(context);
            }
            catch (ImportException error)
            {
                _logger.Error(error.Message);
                _lastResult = new ImportResult(error.Message);
            }
            catch (Exception error)
            {
                _logger.Exception(error);
                _lastResult = new ImportResult($"Avatar conversion failed before completion: {error.Message.TrimEnd('.')}. The failed attempt was rolled back.");
            }
            ShowLastResult();
        }

        private void ShowLastResult()
        {
            _reportPage.Show(_lastResult);
            _statusLabel.text = _lastResult.IsSuccess
                ? $"Imported {_lastResult.AvatarName}. Prefab ready: {_lastResult.AssetFolder}/{_lastResult.AvatarName}.prefab"
                : "Avatar conversion did not complete.";
            UpdateTabs();
            ShowPage(ConverterPage.Report);
        }

        [Serializable]
        private enum ConverterPage
        {
            Source,
            Materials,
            Import,
            Report
        }

        private void ShowPage(ConverterPage page)
        {
            _shownPage = page;
            _isReportShown = page == ConverterPage.Report;
            if (page == ConverterPage.Import && _package != null)
                _importPage.Bind(_package, CreateOptions(), _materialsPage.GetTextureMemoryForecast());
            for (int index = 0; index < _pages.Length; index++)
            {
                bool isActive = index == (int)page;
                _pages[index].EnableInClassList(HIDDEN_CLASS, !isActive);
                _tabs[index].EnableInClassList(SELECTED_TAB_CLASS, isActive);
            }
        }

        private void UpdateTabs()
        {
            _tabs[1].SetEnabled(_package != null);
            _tabs[2].SetEnabled(_package != null);
            _tabs[3].SetEnabled(_reportPage.HasResult);
        }

        private void RefreshShownPage()
        {
            if ((_shownPage == ConverterPage.Materials || _shownPage == ConverterPage.Import) && _package == null)
            {
                ShowPage(ConverterPage.Source);
                return;
            }
            if (_shownPage == ConverterPage.Import)
                _importPage.Bind(_package, CreateOptions(), _materialsPage.GetTextureMemoryForecast());
        }
    }
}
#endif
