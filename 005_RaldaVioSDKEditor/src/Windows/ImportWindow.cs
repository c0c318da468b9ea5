/*
 * Editor window that queues files dragged in from outside the project under one of three
 * categories, lists them with size and category, and copies them into a folder the user picks
 * under Assets. OnEnable builds three ImportView drop targets; their OnDroppedFiles events feed
 * LoadFiles, and their OnMouseOver events set a hover flag. Each OnGUI call draws one of three
 * layouts: the drop targets during an outside drag with the pointer over the window, the queued
 * file list with an Import button, or a notification panel. LoadFiles and the delete path add to
 * and remove from ImportItems and _files at the same index. ImportFiles and OnDestroy clear both
 * lists.
 */
using RaldaVio.Bundles;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Editor.Windows.Import;
using RaldaVio.Common.SizeConvert;
using RaldaVio.SDK.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using System.IO;
using RaldaVio.SDK.Editor.Css;
using RaldaVio.SDK.Editor.Helpers;

namespace RaldaVio.SDK.Editor.Windows
{
    public class ImportWindow : SDKWindow
    {
        /// <summary>
        /// Static, so it is shared by every instance of the window; entry i describes the same file
        /// as _files[i], which is why a row delete removes index i from both.
        /// </summary>
        public static List<ImportItem> ImportItems;

        /// <summary>
        /// Full paths already queued, used by LoadFiles to skip duplicates; created lazily on the
        /// first drop.
        /// </summary>
        private List<string> _files;

        private Texture2D _notificationBG;
        private Texture2D _toggleNormalBg;
        private Texture2D _toggleFocusedBg;

        private GUIStyle _notificationMsgStyle;
        private GUIStyle _deleteBtnStyle;
        private GUIStyle _toggleStyle;
        private GUIStyle _openAgainLabelStyle;

        private ImportView _avatarImportView;
        private ImportView _buildingItemImportView;
        private ImportView _dorranixWorldImportView;

        /// <summary>
        /// Recomputed on each Repaint event from whether the pointer lies inside the main vertical
        /// area; the next frame uses it to choose between the drop targets and the notification
        /// panel.
        /// </summary>
        private bool _isMouseEnterToMainView;
        /// <summary>
        /// All three views report through one handler, so this holds whichever view reported last;
        /// OnGUI reads it to log the CAN_DROP message when a drag ends over the window but off
        /// every target.
        /// </summary>
        private bool _isMouseOverAnyImportView;

        private Vector2 _scrollViewPos;

        /// <summary>
        /// Returns null rather than an empty list when nothing is dragged, and builds a new list
        /// from DragAndDrop.paths on every access.
        /// </summary>
        public List<string> GetDraggedFiles
        {
            get
            {
                if (DragAndDrop.paths == null || DragAndDrop.paths.Length == 0)
                    return null;

                return DragAndDrop.paths.ToList();
            }
        }

        public bool IsDraggedFilesEmpty
        {
            get
            {
                return GetDraggedFiles == null || !(GetDraggedFiles.Count > 0);
            }
        }

        /// <summary>
        /// Textures are loaded before the views are built because each ImportView receives the
        /// normal and hover backgrounds.
        /// </summary>
        public override void OnEnable()
        {
            base.OnEnable();

            _notificationBG = (Texture2D)EditorGUIUtility.Load(Css.Default.NOTIFICATION_BG_PATH);
            _toggleNormalBg = (Texture2D)EditorGUIUtility.Load(Css.Default.TOGGLE_NORMAL_BG_PATH);
            _toggleFocusedBg = (Texture2D)EditorGUIUtility.Load(Css.Default.TOGGLE_FOCUSED_BG_PATH);

            var importViewBg = (Texture2D)EditorGUIUtility.Load(Css.Default.IMPORT_VIEW_BG_PATH);
            var importViewHoverBg = (Texture2D)EditorGUIUtility.Load(Css.Default.IMPORT_VIEW_HOVER_BG_PATH);

            _avatarImportView = new ImportView(CategoryType.Avatars, importViewBg, importViewHoverBg);
            _buildingItemImportView = new ImportView(CategoryType.BuildingItems, importViewBg, importViewHoverBg);
            _dorranixWorldImportView = new ImportView(CategoryType.Worlds, importViewBg, importViewHoverBg);

            // Every view forwards to the same handler; the category argument each view passes
            // decides the type of the queued items.
            _avatarImportView.OnDroppedFiles += DroppedFiles;
            _buildingItemImportView.OnDroppedFiles += DroppedFiles;
            _dorranixWorldImportView.OnDroppedFiles += DroppedFiles;

            _avatarImportView.OnMouseOver += ImportViewMouseOver;
            _buildingItemImportView.OnMouseOver += ImportViewMouseOver;
            _dorranixWorldImportView.OnMouseOver += ImportViewMouseOver;

            _isMouseEnterToMainView = false;
            _isMouseOverAnyImportView = false;

            // Set here and reset in OnDestroy, so the flag is true only while a window instance
            // exists.
            WindowGenerator.IsOpenImportWindow = true;
        }

        void ImportViewMouseOver(bool isOver)
        {
            _isMouseOverAnyImportView = isOver;
        }

        /// <summary>
        /// Asks for a target folder, creates the needed subfolders, copies every queued file,
        /// refreshes the asset database, clears the queue, closes the window and highlights the
        /// target folder.
        /// </summary>
        void ImportFiles()
        {
            var path = EditorUtility.OpenFolderPanel(Css.ValidationMessage.CATEGORY_SELECT_TO_BUILD, Application.dataPath, Css.Default.EMPTY);

            // On cancel the queue is left intact, so the user can press Import again.
            if (string.IsNullOrEmpty(path)) //If cancelling
            {
                Debug.LogWarning(Css.ValidationMessage.PROJECT_SELECT_PATH_WARNING_MESSAGE);
                return;
            }

            // Both paths are absolute; with dataPath "/P/Assets", choosing "/P/Assets/Models"
            // passes and "/P/Other" is rejected.
            if (!path.Contains(Application.dataPath)) //selects a folder out of Assets folder
            {
                Debug.LogWarning(Css.ValidationMessage.SELECT_PATH_WARNING_MESSAGE);
                return;
            }

            // Directories are created in a separate pass before copying so that every destination
            // folder exists when File.Copy runs; CreateDirectory also creates missing parent
            // folders.
            foreach (var item in ImportItems)
            {
                if (item.IsHaveRelativePath)
                {
                    var dirPath = path + Css.Default.SLASH_SIGN + item.RelativePath;

                    if (!Directory.Exists(dirPath))
                    {
                        Directory.CreateDirectory(dirPath);
                    }
                }
            }

            foreach (var item in ImportItems)
            {
                // File.Copy is called without overwrite, so an existing destination throws; this
                // stops the loop before the clearing steps run.
                File.Copy(item.FullName, item.GetDestFileName(path));
            }

            // Refresh makes Unity import the copied files so the folder can be loaded by
            // LoadMainAssetAtPath below.
            AssetDatabase.Refresh();

            _files.Clear();
            ImportItems.Clear();

            CloseWindow();

            EditorUtility.FocusProjectWindow();
            // Turns the absolute path into a project path: "/P/Assets/Models" minus dataPath gives
            // "/Models", which is prefixed with the ASSETS constant before pinging.
            EditorGUIUtility.PingObject(AssetDatabase.LoadMainAssetAtPath(Css.Default.ASSETS + path.Replace(Application.dataPath, Css.Default.EMPTY)));
        }

        /// <summary>
        /// Only the first dragged path is checked; a drag that starts with the ASSETS prefix is an
        /// in-project asset and is refused.
        /// </summary>
        public bool IsCanAddFiles
        {
            get
            {
                if (IsDraggedFilesEmpty)
                    return false;

                return !GetDraggedFiles[0].StartsWith(Css.Default.ASSETS);
            }
        }

        /// <summary>
        /// Styles are rebuilt on every call, then one of three layouts is drawn inside a full-size
        /// vertical area whose rect decides the hover state at the end.
        /// </summary>
        public override void OnGUI()
        {
            //load styles
            LoadStyles();

            //draw content background
            var mainView = EditorGUILayout.BeginVertical(Css.Styles.Background, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));

            // An outside drag is in progress, so the three category drop targets or the
            // notification panel are shown centred.
            if (IsCanAddFiles)
            {
                EditorGUILayout.BeginVertical();
                GUILayout.FlexibleSpace();
                EditorGUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();

                // The value comes from the previous Repaint, so the targets appear one frame after
                // the pointer enters.
                if (_isMouseEnterToMainView)
                {
                    EditorGUILayout.BeginVertical();

                    EditorGUILayout.BeginHorizontal();
                    _avatarImportView.DrawImportView();
                    GUILayout.Space(20);
                    _buildingItemImportView.DrawImportView();
                    EditorGUILayout.EndHorizontal();

                    GUILayout.Space(20);

                    EditorGUILayout.BeginHorizontal();
                    _dorranixWorldImportView.DrawImportView();
                    EditorGUILayout.EndHorizontal();

                    EditorGUILayout.EndVertical();
                }
                else
                {
                    var openSize = GUILayout.Width(256);
                    var openWithContentBGSize = GUILayout.Height(128);

                    // BeginHorizontal returns the group rect, and the background texture is drawn
                    // into it behind the centred label.
                    GUI.DrawTexture(EditorGUILayout.BeginHorizontal(openSize, openWithContentBGSize), _notificationBG, ScaleMode.ScaleToFit);

                    GUIHelper.CenterLabel(Css.Default.REALOAD_LINK_MEG, _notificationMsgStyle);

                    EditorGUILayout.EndHorizontal();
                }

                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();
                GUILayout.FlexibleSpace();
                EditorGUILayout.EndVertical();
            }
            else if (ImportItems != null && ImportItems.Count > 0)
            {
                // Header column widths of 200 and 80 match the widths used by DrawFileItem so the
                // rows line up.
                EditorGUILayout.BeginHorizontal();
                GUILayout.Space(4);

                EditorGUILayout.BeginVertical(Css.Styles.Background);
                GUILayout.Label(Css.Default.IMPORT_FILES, GUILayout.Width(200));
                EditorGUILayout.EndVertical();

                EditorGUILayout.BeginVertical(Css.Styles.Background);
                GUILayout.Label(Css.Default.SIZE, GUILayout.Width(80));
                EditorGUILayout.EndVertical();

                EditorGUILayout.BeginVertical(Css.Styles.Background);
                GUILayout.Label(Css.Default.TYPE);
                EditorGUILayout.EndVertical();

                EditorGUILayout.EndHorizontal();

                _scrollViewPos = EditorGUILayout.BeginScrollView(_scrollViewPos, GUILayout.ExpandHeight(true));
                // After a delete the loop breaks, because RemoveAt shifts later indexes; the
                // remaining rows are drawn on the next frame.
                for (int i = 0; i < ImportItems.Count; i++)
                {
                    var file = DrawFileItem(ImportItems[i]);

                    if (file != null)
                        ImportItems[i] = file;
                    else
                    {
                        ImportItems.RemoveAt(i);
                        _files.RemoveAt(i);
                        break;
                    }
                }
                EditorGUILayout.EndScrollView();

                GUILayout.FlexibleSpace();
                EditorGUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();

                if (GUILayout.Button(Css.Default.IMPORT, GUILayout.Width(150)))
                {
                    ImportFiles();
                }

                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();
            }
            else
            {
                EditorGUILayout.BeginVertical();
                GUILayout.FlexibleSpace();
                EditorGUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();

                var openSize = GUILayout.Width(256);
                var openWithContentBGSize = GUILayout.Height(128);

                GUI.DrawTexture(EditorGUILayout.BeginHorizontal(openSize, openWithContentBGSize), _notificationBG, ScaleMode.ScaleToFit);

                GUIHelper.CenterLabel(Css.Default.REALOAD_LINK_MEG, _notificationMsgStyle);

                EditorGUILayout.EndHorizontal();

                GUILayout.FlexibleSpace();
                EditorGUILayout.EndHorizontal();
                GUILayout.FlexibleSpace();
                EditorGUILayout.EndVertical();
            }

            EditorGUILayout.BeginHorizontal();
            {
                // The toggle writes straight to DataController.IsShowImportView on every GUI call.
                DataController.IsShowImportView = EditorGUILayout.Toggle(Css.Default.EMPTY, DataController.IsShowImportView, _toggleStyle, GUILayout.Height(16), GUILayout.Width(16));

                EditorGUILayout.LabelField(Css.Default.OPEN_AGAIN, _openAgainLabelStyle, GUILayout.Width(100));
            }
            EditorGUILayout.EndHorizontal();

            EditorGUILayout.EndVertical();

            // Layout rects are only valid during Repaint, so the hover flag changes only on that
            // event type.
            if (Event.current.type == EventType.Repaint && mainView.Contains(Event.current.mousePosition))
            {
                _isMouseEnterToMainView = true;
            }
            else if (Event.current.type == EventType.Repaint)
            {
                _isMouseEnterToMainView = false;
            }

            // A drag ending inside the window but outside every drop target only logs a message;
            // nothing is queued.
            if (Event.current.type == EventType.DragExited && mainView.Contains(Event.current.mousePosition) && _isMouseOverAnyImportView == false)
            {
                Debug.Log(Css.ValidationMessage.CAN_DROP_MSG);
            }
        }

        /// <summary>
        /// Returns false for directories; File.GetAttributes throws if the path does not exist.
        /// </summary>
        private bool IsFile(string path)
        {
            FileAttributes attr = File.GetAttributes(path);
            if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
                return false;
            else
                return true;
        }

        void DroppedFiles(CategoryType bundleType)
        {
            LoadFiles(bundleType);
        }

        /// <summary>
        /// Each new dragged path is queued under bundleType: a file is added directly, and a folder
        /// is expanded recursively so that each contained file is queued with the dropped folder
        /// path as its third argument. Dropping folder D that holds a.txt and sub/b.txt queues two
        /// items.
        /// </summary>
        private void LoadFiles(CategoryType bundleType)
        {
            // Re-checked because the drop event may arrive for an in-project drag, which is
            // refused here.
            if (IsCanAddFiles == false)
                return;

            if (ImportItems == null)
                ImportItems = new List<ImportItem>();

            if (_files == null)
                _files = new List<string>();
            for (int i = 0; i < GetDraggedFiles.Count; i++)
            {
                var file = GetDraggedFiles[i];
                // A repeated top-level path logs IMPORT_EXIST, while a repeated file found inside
                // a folder is skipped without a message.
                if (!_files.Contains(file))
                {
                    if (IsFile(file))
                    {
                        _files.Add(file);
                        ImportItems.Add(new ImportItem(file, bundleType));
                    }
                    else
                    {
                        foreach (var item in new DirectoryInfo(file).GetFiles(Css.Default.ALL_EXTENSION, SearchOption.AllDirectories))
                        {
                            if (_files.Contains(item.FullName))
                                continue;
                            _files.Add(item.FullName);
                            ImportItems.Add(new ImportItem(item.FullName, bundleType, file));
                        }
                    }

                }
                else
                {
                    Debug.LogWarning(ValidationMessage.IMPORT_EXIST);
                }
            }
        }

        /// <summary>
        /// Called at the start of every OnGUI, so each style is rebuilt each frame from its
        /// Css.Styles base.
        /// </summary>
        void LoadStyles()
        {
            _notificationMsgStyle = new GUIStyle(Css.Styles.TitleStyle);
            _notificationMsgStyle.fontSize = 20;
            _notificationMsgStyle.alignment = TextAnchor.MiddleCenter;

            _deleteBtnStyle = new GUIStyle(Css.Styles.DeleteButton);

            _toggleStyle = new GUIStyle(Css.Styles.Toggle);
            // The on* states apply while the toggle is checked, so checked shows the focused
            // texture and unchecked shows the normal texture in every interaction state.
            _toggleStyle.normal.background = _toggleNormalBg;
            _toggleStyle.onNormal.background = _toggleFocusedBg;
            _toggleStyle.active.background = _toggleNormalBg;
            _toggleStyle.onActive.background = _toggleFocusedBg;
            _toggleStyle.hover.background = _toggleNormalBg;
            _toggleStyle.onHover.background = _toggleFocusedBg;
            _toggleStyle.focused.background = _toggleNormalBg;
            _toggleStyle.onFocused.background = _toggleFocusedBg;

            _openAgainLabelStyle = new GUIStyle(Css.Styles.Label);
            _openAgainLabelStyle.fontSize = 10;
            _openAgainLabelStyle.normal.textColor = Color.white;
            _openAgainLabelStyle.fontStyle = FontStyle.Bold;
            _openAgainLabelStyle.alignment = TextAnchor.MiddleLeft;
            _openAgainLabelStyle.padding = new RectOffset(0, 0, 3, 0);
        }

        /// <summary>
        /// Draws one row and returns the item, or null when its delete button is clicked.
        /// </summary>
        private ImportItem DrawFileItem(ImportItem file)
        {
            EditorGUILayout.BeginHorizontal();

            EditorGUILayout.BeginVertical(Css.Styles.Background);
            GUILayout.Label(new GUIContent(file.Name, file.FullName), GUILayout.Width(200));
            EditorGUILayout.EndVertical();

            EditorGUILayout.BeginVertical(Css.Styles.Background);
            // The label shows the formatted size, and its tooltip shows the exact byte count
            // followed by the BYTE suffix.
            GUILayout.Label(new GUIContent(SizeConverter.FormatSize(file.Length)?.ToString(), file.Length.ToString() + Default.BYTE), GUILayout.Width(80));
            EditorGUILayout.EndVertical();

            EditorGUILayout.BeginVertical(Css.Styles.Background);
            GUILayout.Label(file.BundleType.ToAlias());
            EditorGUILayout.EndVertical();

            EditorGUILayout.BeginVertical(Css.Styles.Background);
            // On delete the open vertical and horizontal groups are closed before the early
            // return, keeping Begin/End calls balanced for the caller's scroll view.
            if (GUILayout.Button(new GUIContent(Css.Default.DELETE_SIGN, Css.Default.DELETE), _deleteBtnStyle, GUILayout.Width(16), GUILayout.Height(14)))
            {
                EditorGUILayout.EndVertical();
                EditorGUILayout.EndHorizontal();
                return null;
            }
            EditorGUILayout.EndVertical();

            EditorGUILayout.EndHorizontal();

            return file;
        }

        /// <summary>
        /// The static list is cleared so items queued in this instance do not appear when the
        /// window is opened again.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (ImportItems != null)
            {
                ImportItems.Clear();
            }

            if (_files != null)
            {
                _files.Clear();
            }

            WindowGenerator.IsOpenImportWindow = false;
        }
    }
}
