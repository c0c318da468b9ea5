/*
 * Drives the source step of an editor avatar converter: it lists export folders found under a
 * remembered exports folder, lets the user pick one, and shows what was read from it. The exports
 * folder comes from EditorPrefs, falling back to a per-user application data path, and changes
 * whenever the user browses to a new location. Selecting a card reads the folder through the
 * shared reader and fills the details pane with either the package's contents or an error. The
 * package, or null when there is none, is handed to the owner's callback so later steps follow the
 * current selection.
 */
using System;
using System.Globalization;
using System.IO;
using RaldaVio.AvatarTransfer.Contract;
using UnityEditor;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class SourcePage
    {
        private const string EXPORTS_FOLDER_PREFS_KEY = "RaldaVio.AvatarConverter.ExportsFolder";
        private const string DATE_FORMAT = "dd MMM yyyy, HH:mm";

        private readonly ExportFolderReader _reader;
        private readonly ExportFolderScanner _scanner;
        private readonly ConverterElements _elements;
        private readonly ConverterGuide _guide;
        private readonly Action<ExportPackage> _onPackageChanged;
        private readonly Label _folderLabel;
        private readonly ScrollView _exportList;
        private readonly ScrollView _details;
        private readonly ImporterLogger _logger = new ImporterLogger();

        private string _exportsFolder;
        /// <summary>
        /// Set by RefreshList and read by ShowNoSelection, so the list must be rebuilt before the
        /// empty details pane is chosen.
        /// </summary>
        private bool _hasExports;

        public SourcePage(VisualElement root, ExportFolderReader reader, ConverterElements elements, ConverterGuide guide, Action<ExportPackage> onPackageChanged)
        {
            _reader = reader;
            _scanner = new ExportFolderScanner(reader);
            _elements = elements;
            _guide = guide;
            _onPackageChanged = onPackageChanged;
            _folderLabel = root.Q<Label>("source-folder-label");
            _exportList = root.Q<ScrollView>("export-folder-list");
            _details = root.Q<ScrollView>("source-details");
            // The second argument is used only when nothing has been stored under this key yet.
            _exportsFolder = EditorPrefs.GetString("RaldaVio.AvatarConverter.ExportsFolder", GetInboxFolder());
            root.Q<Button>("source-refresh-button").clicked += new Action(RefreshList);
            root.Q<Button>("source-browse-button").clicked += new Action(Browse);
        }

        public string SelectedFolder { get; private set; }

        /// <summary>
        /// Restores a earlier selection only if that folder still exists on disk; otherwise it just
        /// builds the list with nothing selected.
        /// </summary>
        public void Initialize(string selectedFolder)
        {
            if (!string.IsNullOrEmpty(selectedFolder) && Directory.Exists(selectedFolder))
                Select(selectedFolder);
            else
                RefreshList();
        }

        public void OpenExportsFolder()
        {
            // The folder is created first, since it may not exist yet on a fresh setup;
            // CreateDirectory does nothing if it already does.
            Directory.CreateDirectory(_exportsFolder);
            EditorUtility.OpenWithDefaultApp(_exportsFolder);
        }

        private void RefreshList()
        {
            // A selected folder that was deleted on disk is dropped here, so the highlight and
            // details don't point at a missing export.
            var selectionLost = SelectedFolder != null && !Directory.Exists(SelectedFolder);
            if (selectionLost)
                SelectedFolder = null;
            _folderLabel.text = _exportsFolder;
            _exportList.Clear();
            var items = _scanner.Scan(_exportsFolder);
            _hasExports = items.Count > 0;
            if (_hasExports)
                items.ForEach(entry => _exportList.Add(CreateCard(entry)));
            else
                _exportList.Add(_elements.CreateEmptyState("出力したAvatarフォルダはありません。\nVRChatの「Avatar Uploader」で「Export Avatar for Avatar Converter」を押してください。"));

            // When Select calls this, SelectedFolder is already set, so the details pane is left
            // for Select to fill.
            if (SelectedFolder == null)
                ShowNoSelection();

            // The owner is told about the lost package only after the list and details are
            // rebuilt.
            if (selectionLost)
                _onPackageChanged(null);
        }

        private void Browse()
        {
            var path = EditorUtility.OpenFolderPanel("出力フォルダを選ぶ", _exportsFolder, string.Empty);
            if (string.IsNullOrEmpty(path))
                return;

            // If the chosen folder holds a manifest, the user picked one export rather than the
            // folder of exports. For example, choosing Exports/MyAvatar makes Exports the list
            // folder and selects MyAvatar.
            var isFile = File.Exists(Path.Combine(path, ExportFolderContract.MANIFEST_FILE_NAME));
            var previous = _exportsFolder;
            var folder = isFile ? Path.GetDirectoryName(path) : path;
            var changed = !IsSameFolder(folder, previous);
            _exportsFolder = folder;
            EditorPrefs.SetString(EXPORTS_FOLDER_PREFS_KEY, _exportsFolder);
            if (isFile)
                Select(path);
            else if (changed && SelectedFolder != null)
                ClearSelection();
            else
                RefreshList();
        }

        private VisualElement CreateCard(ExportListEntry entry)
        {
            var card = new VisualElement();
            card.AddToClassList("conversion-item");
            // Problem is treated as the sign of an unusable entry; the chip below reads
            // Manifest.Source only when Problem is null.
            if (entry.Problem != null) card.AddToClassList("conversion-problem");
            if (IsSameFolder(entry.Folder, SelectedFolder)) card.AddToClassList("conversion-selected");

            var name = new VisualElement();
            name.AddToClassList("conversion-item-name");
            name.Add(_elements.CreateLabel(entry.DisplayName, "SourcePage-1-2"));
            name.Add(entry.Problem == null ? _elements.CreateChip(GetSourceKindText(entry.Manifest.Source.Kind), "SourcePage-1-1") : _elements.CreateChip("使えません", "SourcePage-2-1"));
            card.Add(name);
            // Entries without a manifest show their problem text in place of the creation time.
            if (entry.Manifest != null)
                card.Add(_elements.CreateLabel(FormatUtc(entry.Manifest.CreatedUtc), "SourcePage-2-2"));
            else
                card.Add(_elements.CreateLabel(entry.Problem, "SourcePage-2-2"));
            card.RegisterCallback<ClickEvent>(delegate { Select(entry.Folder); }, TrickleDown.NoTrickleDown);
            return card;
        }

        private void Select(string folder)
        {
            // Set before RefreshList so the rebuilt card for this folder gets the selected class
            // and the details pane is not reset to the empty prompt.
            SelectedFolder = folder;
            RefreshList();
            ExportPackage package = null;
            try
            {
                EditorUtility.DisplayProgressBar("AvatarConverter", "フォルダを読み取っています", 0.5f);
                package = _reader.Read(folder);
                ShowDetails(package);
            }
            catch (ImportException error) { ShowProblem(error.Message); }
            catch (Exception error) when (error is IOException || error is UnauthorizedAccessException) { ShowProblem("保存場所を読み取れません。" + error.Message.TrimEnd('.') + "。再出力してください。"); }
            catch (Exception error) { package = null; _logger.Exception(error); ShowProblem("出力フォルダを読み取れませんでした。" + error.Message.TrimEnd('.') + "。再出力してください。"); }
            finally { EditorUtility.ClearProgressBar(); }
            // Called on every path, so after a failed read the owner receives null.
            _onPackageChanged(package);
        }

        private void ClearSelection()
        {
            SelectedFolder = null;
            RefreshList();
            _onPackageChanged(null);
        }

        private void ShowNoSelection()
        {
            _details.Clear();
            // With exports present the user only needs to pick one; with none, the guide for
            // getting an export is shown, and it can open the exports folder.
            if (_hasExports)
            {
                _details.Add(_elements.CreateEmptyState("Avatarを選んでください"));
                return;
            }
            _details.Add(_elements.CreateLabel("Avatarの受け取り方", "SourcePage-3-3"));
            _details.Add(_guide.Create(OpenExportsFolder));
        }

        private void ShowDetails(ExportPackage package)
        {
            var manifest = package.Manifest;
            var source = manifest.Source;
            var avatarNote = package.HasAvatarData ? "（Avatarデータあり）" : string.Empty;
            _details.Clear();
            _details.Add(_elements.CreateLabel(manifest.AvatarName, "SourcePage-3-3"));
            _details.Add(_elements.CreateInfoRow("プラットフォーム", "Unity " + source.UnityVersion + "　" + avatarNote));
            _details.Add(_elements.CreateInfoRow("作成日時", FormatUtc(manifest.CreatedUtc)));
            _details.Add(_elements.CreateInfoRow("出力プラグイン", manifest.ExporterVersion));
            _details.Add(_elements.CreateLabel("データ", "SourcePage-5-3"));
            _details.Add(_elements.CreateInfoRow("メッシュ", package.Renderers.Meshes.Count.ToString(CultureInfo.InvariantCulture)));
            _details.Add(_elements.CreateInfoRow("マテリアル", package.Materials.Materials.Count.ToString(CultureInfo.InvariantCulture)));
            _details.Add(_elements.CreateInfoRow("テクスチャ", package.Materials.Textures.Count.ToString(CultureInfo.InvariantCulture)));
            _details.Add(_elements.CreateInfoRow("モーション", package.Rig.Humanoid.Bones.Count.ToString(CultureInfo.InvariantCulture)));
            // The physics count is read only when HasPhysicsData is set; otherwise a fixed text is
            // shown.
            _details.Add(_elements.CreateInfoRow("Physics", package.HasPhysicsData ? package.Physics.PhysBones.Count.ToString(CultureInfo.InvariantCulture) : "なし"));
            _details.Add(_elements.CreateLabel("受け取る前の確認", "SourcePage-5-3"));
            _details.Add(_elements.CreateLabel(manifest.Attestation.StatementText, "SourcePage-2-2"));
            _details.Add(_elements.CreateLabel("確認時間 " + FormatUtc(manifest.Attestation.AttestedUtc) + "（作成日時と同じ場合、作ったPCでは確認していません）", "SourcePage-2-2"));
            // The section heading appears only when the exporter recorded at least one message.
            if (manifest.PreValidationMessages.Count > 0)
            {
                _details.Add(_elements.CreateLabel("出力元の検査", "SourcePage-5-3"));
                manifest.PreValidationMessages.ForEach(message => _details.Add(CreateExportMessage(message)));
            }
        }

        private void ShowProblem(string message)
        {
            _details.Clear();
            _details.Add(_elements.CreateLabel("これは使えません", "SourcePage-3-3"));
            _details.Add(_elements.CreateReportItem(message, "できない"));
        }

        private VisualElement CreateExportMessage(SourceMessage message)
        {
            // The suggested fix is added on its own line only when it has visible text.
            var details = string.IsNullOrWhiteSpace(message.SuggestedFix) ? string.Empty : "\nしかた: " + message.SuggestedFix;
            // Severities other than Error and Warning get a null title.
            var title = message.Severity == MessageSeverity.Error ? "できない" : message.Severity == MessageSeverity.Warning ? "確認" : null;
            return _elements.CreateReportItem(message.Message + details, title);
        }

        private string GetInboxFolder()
        {
            // Default exports location, used when no folder has been stored in EditorPrefs yet.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AvatarConverter", "Exports");
        }

        private string GetSourceKindText(SourcePlatform kind)
        {
            // Any kind other than VRChat is shown with the RaldaVio label.
            return kind == SourcePlatform.VRChat ? "VRChat" : "RaldaVio";
        }

        private bool IsSameFolder(string first, string second)
        {
            // Returns false if either path is null. Paths are resolved to full form, trailing
            // separators are trimmed and case is ignored, so "Exports/" and "exports" match when
            // both resolve against the same base folder.
            return first != null && second != null && string.Equals(Path.GetFullPath(first).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), Path.GetFullPath(second).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
        }

        private string FormatUtc(string utcText)
        {
            // Text with no offset is taken as UTC and then converted to local time; text that
            // fails to parse is shown unchanged rather than hidden.
            if (!DateTime.TryParse(utcText, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var parsed))
                return utcText;
            // On a machine at UTC+9, a stored time of 12:00 is shown as 21:00.
            var local = parsed.ToLocalTime();
            return local.ToString("dd MMM yyyy, HH:mm", CultureInfo.InvariantCulture);
        }
    }
}
