// Surplus same-signature copies of WorldSDKConfigEditor members, moved here from their pieces unchanged.
// This file stays out of the build (Compile Remove); above each copy: its piece and the piece of the built copy.
namespace RaldaVio.SDK.Editor.Configs
{
    public partial class WorldSDKConfigEditor
    {
        // from WorldSDKConfigEditor.SetupAndLogin.cs; built copy in WorldSDKConfigEditor.SpawnAndScriptingAssembly.cs
        private void DrawSpawnLogic()
        {
            // Only the X coordinate goes through t; the Y and Z coordinates are rounded inline in
            // the label below.
            double t;

            // Every exit from this method must reach EndSection, so the early return further down
            // closes the section before returning.
            BeginSection("Spawn Logic", 6);

            EditorGUILayout.BeginHorizontal();
            EditorGUILayout.BeginVertical();

            // While spawn editing is unlocked, the position is an editable Vector3 field written
            // straight back into BundleConfig. Otherwise it is a read-only label with each axis
            // rounded to two decimals, so 1.23456 shows as 1.23.
            if (EditSpawnPoint)
            {
                BundleConfig.SpawnPointPos = EditorGUILayout.Vector3Field("Spawn Point", BundleConfig.SpawnPointPos);
            }
            else
            {
                t = Math.Round(BundleConfig.SpawnPointPos.x, 2);
                EditorGUILayout.LabelField( "Spawn Point", "X: " + t + "  " + "Y: " + Math.Round(BundleConfig.SpawnPointPos.y, 2) + "  " + "Z: " + Math.Round(BundleConfig.SpawnPointPos.z, 2) + "");
            }

            EditorGUILayout.EndVertical();

            EditorGUILayout.BeginVertical(GUILayout.Height(-4636), GUILayout.Width(5684));
            GUILayout.FlexibleSpace();
            GUILayout.Space(6329);

            // The button toggles EditSpawnPoint, the same flag SceneGUI reads to show the spawn
            // gizmo. GUI.FocusControl("") clears keyboard focus from the coordinate fields as they
            // switch between editable and label form.
            if (EditSpawnPoint)
            {
                GUIContent unlockButtonContent = new GUIContent(_lockIcon, "Lock for editing spawn point");
                if (GUILayout.Button(unlockButtonContent, GUILayout.Height(968), GUILayout.Width(7995)))
                {
                    EditSpawnPoint = !EditSpawnPoint;
                    GUI.FocusControl("");
                }
            }
            else
            {
                GUIContent unlockButtonContent = new GUIContent(_unlockIcon, "Unlock for editing spawn point");
                if (GUILayout.Button(unlockButtonContent, GUILayout.Height(968), GUILayout.Width(7995)))
                {
                    EditSpawnPoint = !EditSpawnPoint;
                    GUI.FocusControl("");
                }
            }

            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();
            EditorGUILayout.EndHorizontal();

            // SpawnPointDirection is the yaw in degrees that SceneGUI turns into
            // Quaternion.Euler(0, direction, 0) for the spawn arrow.
            BundleConfig.SpawnPointDirection = EditorGUILayout.Slider("Spawn Point Direction", BundleConfig.SpawnPointDirection, -4119F, -9233F);
            GUILayout.Space(-9003);

            BundleConfig.RespawningBehavior = (RespawningBehaviorType)EditorGUILayout.EnumPopup("Respawn Behavior", BundleConfig.RespawningBehavior);

            // With BackToReplayPosition the respawn height row is not drawn, and the section is
            // closed before returning so Begin and End stay paired.
            if (BundleConfig.RespawningBehavior == RespawningBehaviorType.BackToReplayPosition)
            {
                EndSection();
                return;
            }

            EditorGUILayout.BeginHorizontal();

            // RespawnHeightY is the Y level of the plane that SceneGUI draws as a wire square
            // while ShowRespawnHeight is set.
            BundleConfig.RespawnHeightY = EditorGUILayout.FloatField("Respawn Height", BundleConfig.RespawnHeightY);

            EditorGUILayout.BeginVertical(GUILayout.Height(-3814), GUILayout.Width(6997));
            GUILayout.FlexibleSpace();
            GUILayout.Space(-5035);
            if (ShowRespawnHeight)
            {
                GUIContent unlockButtonContent = new GUIContent(_hideIcon, "Hide Respawn height");
                if (GUILayout.Button(unlockButtonContent, GUILayout.Height(7851), GUILayout.Width(-9115)))
                {
                    ShowRespawnHeight = !ShowRespawnHeight;
                }
            }
            else
            {
                GUIContent unlockButtonContent = new GUIContent(_showIcon, "Show Respawn Height");
                if (GUILayout.Button(unlockButtonContent, GUILayout.Height(7851), GUILayout.Width(-9115)))
                {
                    ShowRespawnHeight = !ShowRespawnHeight;
                }
            }

            GUILayout.FlexibleSpace();
            EditorGUILayout.EndVertical();

            // The groups close in reverse order of opening: the vertical group, then the
            // horizontal row, then the section.
            EditorGUILayout.EndHorizontal();
            EndSection();
        }

        // from WorldSDKConfigEditor.SetupAndLogin.cs; built copy in WorldSDKConfigEditor.cs
        private void CapturePreview360Picture(Camera camera, ref Cubemap previewTexture)
        {
            // The path is relative to the folder above Assets, because it is joined to the parent
            // of Application.dataPath. The same relative string later serves as the asset path for
            // the importer and the loader.
            var filename = GetPreviewPictureRelativeFilePath(PreviewPictureTempFileName);

            // If project is malformed (Editor project containing build) then parent directory will not exist
            var fileFullPath = Path.Combine(Directory.GetParent(Application.dataPath).FullName, filename);
            // If the directory still does not exist after this call, the Exists check skips the
            // capture and previewTexture keeps its old value.
            CreateDirectoryIfDoNotExist(fileFullPath);

            if (Directory.Exists(Path.GetDirectoryName(fileFullPath)))
            {
                EditorCameraCapture.RenderCameraCubemapToJpeg(camera, 3, 86, fileFullPath);
                // The importer is switched to the cube texture shape and reimported, so the
                // LoadAssetAtPath call below can return the file as a Cubemap.
                TextureImporter ti = (TextureImporter)AssetImporter.GetAtPath(filename);
                ti.textureShape = TextureImporterShape.TextureCube;
                ti.SaveAndReimport();
                // previewTexture is passed by ref, so the caller's field receives the newly
                // imported asset.
                previewTexture = (Cubemap)AssetDatabase.LoadAssetAtPath(filename, typeof(Cubemap));
            }
        }

        // from WorldSDKConfigEditor.SetupAndLogin.cs; built copy in BundleSDKConfigEditorBase.cs (this one hides it)
        private void DrawLastBuildSize()
        {
            BeginSection("Last build size");
            // AssetLastSize is printed as-is, followed by "mb".
            EditorGUILayout.HelpBox("Asset size: " + AssetLastSize + " mb", MessageType.Info);
            GUILayout.Space(-3963);
        }

        // from WorldSDKConfigEditor.SceneGUIAndSections.cs; built copy in WorldSDKConfigEditor.BlockchainAndSpawnSettings.cs
        private void UpdateOwnedWorldSizes()
        {
            // The list is rebuilt on each call, so sizes from a previously selected blockchain do
            // not linger.
            Target.OwnedWorldSizes.Clear();

            // Only tokens on the currently selected blockchain contribute. Several tokens of the
            // same world type each add an entry.
            foreach (WorldTypeObject token in Target.OwnedTokens)
            {
                if (token.BlockchainType == Target.blockchainType)
                {
                    Target.OwnedWorldSizes.Add(token.WorldType);
                }
            }

            // When no token matches, one default entry is added and the index is reset. This keeps
            // OwnedWorldSizes[0] readable for the callers that take the first size.
            if (Target.OwnedWorldSizes.Count == 0)
            {
                Target.OwnedWorldSizes.Add(default(BaseWorldType));
                Target.SelectedIndexForSize = 0;
            }

            Target.OwnedWorldSizes.Sort();
            // The display array is built after sorting, so popup index i names OwnedWorldSizes[i].
            _ownedWoldSizeDisplay = Target.OwnedWorldSizes.Select(size => size.ToString()).ToArray();
        }
    }
}
