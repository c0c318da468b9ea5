/*
 * Shows an editor window that previews a copy of an avatar with a fallback renderer attached and
 * lets the user switch that copy between LOD 0 and LOD 1. Open stores the two objects and calls
 * RebuildPreview, which clones the avatar, turns off its scripts, attaches the fallback, builds a
 * LOD group and hands the clone to a PreviewRenderUtility. OnGUI then draws the mode toolbar,
 * routes mouse input into orbit and zoom state, and on repaint fits the camera to the cached
 * bounds and draws a supersampled render. The utility, preview clone and LOD group are shared
 * state that CleanupPreview clears together.
 */
using UnityEditor;
using UnityEngine;
using RaldaVio.SDK.Editor.Helpers;

namespace RaldaVio.SDK.Editor.Windows
{
    /// <summary>
    /// Provides a small editor-only preview that compares the original avatar (LOD 0)
    /// against the generated fallback output (LOD 1).
    /// </summary>
    public class AvatarFallbackComparisonWindow : EditorWindow
    {
        /// <summary>
        /// The numeric values double as LODGroup indices: Original is 0 and Fallback is 1, which
        /// ApplyComparisonMode passes straight to ForceLOD.
        /// </summary>
        private enum ComparisonMode
        {
            Original,
            Fallback
        }

        private const float CAMERA_FIELD_OF_VIEW = 30f;
        private const float FALLBACK_LOD_VALUE = 0.4f;
        private const float CULLED_LOD_VALUE = 0.01f;
        /// <summary>
        /// Render-target scale per axis: a 300x400 preview area is rendered at 600x800 and then
        /// scaled down when drawn.
        /// </summary>
        private const float PREVIEW_SUPERSAMPLING = 2f;
        private const float ORBIT_SPEED = 0.5f;
        private const float MAX_VERTICAL_ORBIT = 85f;
        private const float ZOOM_STEP = 1.1f;
        private const float MIN_ZOOM = 0.2f;
        private const float MAX_ZOOM = 5f;
        private const int ORBIT_CONTROL_HINT = 1184963500;
        private static readonly string[] COMPARISON_OPTIONS = new[] { aa.ý.位π(), aa.ý.位道() };

        private PreviewRenderUtility _previewUtility;
        private GameObject _sourceAvatar;
        private GameObject _fallbackPrefab;
        private GameObject _previewAvatar;
        private LODGroup _lodGroup;
        private Bounds _avatarBounds;
        private ComparisonMode _comparisonMode;
        private Vector2 _orbitAngles;
        private float _zoom = 1.0f;
        private string _previewError = string.Empty;

        private void OnEnable()
        {
            SetupPreviewUtility();
        }

        private void OnDisable()
        {
            CleanupPreview();
        }

        /// <summary>
        /// Shows the comparison window for a selected avatar and fallback prefab.
        /// </summary>
        public static void Open(GameObject avatarRoot, GameObject fallbackPrefab)
        {
            // Passing true opens it as a utility window, and an existing instance is reused rather
            // than a second one being created.
            AvatarFallbackComparisonWindow window = GetWindow<AvatarFallbackComparisonWindow>(true);
            window.titleContent = new GUIContent(aa.ý.位Є());
            window.minSize = new Vector2(320f, 420f);
            window.SetAvatars(avatarRoot, fallbackPrefab);
            window.Show();
        }

        /// <summary>
        /// Resets mode, orbit and zoom before rebuilding, so each newly opened pair starts on LOD
        /// 0, facing the front at the default distance.
        /// </summary>
        private void SetAvatars(GameObject avatarRoot, GameObject fallbackPrefab)
        {
            _sourceAvatar = avatarRoot;
            _fallbackPrefab = fallbackPrefab;
            _comparisonMode = ComparisonMode.Original;
            _orbitAngles = Vector2.zero;
            _zoom = 1.0f;
            RebuildPreview();
        }

        private void SetupPreviewUtility()
        {
            // Returning early makes repeated calls harmless, which RebuildPreview relies on after
            // CleanupPreview has cleared the field.
            if (_previewUtility != null)
            {
                return;
            }

            _previewUtility = new PreviewRenderUtility();
            _previewUtility.cameraFieldOfView = CAMERA_FIELD_OF_VIEW;
            _previewUtility.ambientColor = new Color(0.35f, 0.35f, 0.35f, 1f);
            _previewUtility.camera.clearFlags = CameraClearFlags.SolidColor;
            _previewUtility.camera.backgroundColor = new Color(0.18f, 0.18f, 0.18f, 1f);
            // The code sets exactly two lights, a stronger key light and a weaker fill light from
            // a different direction.
            _previewUtility.lights[0].intensity = 1.1f;
            _previewUtility.lights[0].transform.rotation = Quaternion.Euler(35f, 35f, 0f);
            _previewUtility.lights[1].intensity = 0.7f;
            _previewUtility.lights[1].transform.rotation = Quaternion.Euler(340f, 218f, 177f);
        }

        private void OnGUI()
        {
            if (_sourceAvatar == null)
            {
                EditorGUILayout.HelpBox(aa.ý.位щ(), MessageType.Info);
                return;
            }

            // This covers a failed or not yet run rebuild, and the window after OnDisable has
            // released the utility.
            if (_previewUtility == null || _previewAvatar == null)
{
                EditorGUILayout.HelpBox(aa.ý.位щ(), MessageType.Info);
                return;
}

            DrawComparisonToolbar();

            if (!string.IsNullOrEmpty(_previewError))
            {
                EditorGUILayout.HelpBox(_previewError, MessageType.Warning);
            }

            Rect previewRect = GUILayoutUtility.GetRect(1f, 10000f, 1f, 10000f, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
            // Input is handled on every event type, but rendering below only happens on Repaint,
            // so layout and mouse events skip the render cost.
            HandlePreviewInput(previewRect);

            if (Event.current.type != EventType.Repaint)
            {
                return;
            }

            Rect renderRect = new Rect(0f, 0f, previewRect.width * PREVIEW_SUPERSAMPLING, previewRect.height * PREVIEW_SUPERSAMPLING);
            SetupCamera(renderRect);
            _previewUtility.BeginPreview(renderRect, GUIStyle.none);
            _previewUtility.Render(true, true);
            Texture texture = _previewUtility.EndPreview();
            texture.filterMode = FilterMode.Bilinear;
            GUI.DrawTexture(previewRect, texture, ScaleMode.StretchToFill, false);
        }

        private void DrawComparisonToolbar()
        {
            // With no LOD group the toolbar stays visible but disabled, which happens when the
            // fallback could not be attached.
            using (new EditorGUI.DisabledScope(_lodGroup == null))
            {
                EditorGUI.BeginChangeCheck();
            _comparisonMode = (ComparisonMode)GUILayout.Toolbar((int)_comparisonMode, COMPARISON_OPTIONS, EditorStyles.toolbarButton);
                if (EditorGUI.EndChangeCheck())
                {
                    ApplyComparisonMode();
                }
            }
        }

        private void ApplyComparisonMode()
        {
            if (_lodGroup == null)
            {
                return;
            }

            _lodGroup.ForceLOD((int)_comparisonMode);
            Repaint();
        }

        private void RebuildPreview()
        {
        // Cleanup releases the old utility and clears the clone and LOD group, so
        // SetupPreviewUtility below always builds a fresh utility.
        CleanupPreview();

        if (_sourceAvatar == null)
        {
            return;
    }

           SetupPreviewUtility();

       _previewError = string.Empty;

        _previewAvatar = Instantiate(_sourceAvatar);
            _previewAvatar.name = _sourceAvatar.name + aa.ý.位Χ();
            // Hidden and unsaved, so the clone stays out of the hierarchy and is never written
            // into the scene.
            _previewAvatar.hideFlags = HideFlags.HideAndDontSave;

// Scripts on the clone are disabled so none of their update callbacks run while it only serves as
// a preview.
MonoBehaviour[] components = _previewAvatar.GetComponentsInChildren<MonoBehaviour>(true);
     for (int i = 0; i < components.Length; i++)
       {
   MonoBehaviour component = components[i];
  if (component != null)
       {
    component.enabled = false;
                }
  }

        SkinnedMeshRenderer fallbackRenderer = AvatarFallbackRendererHelper.AttachCustomFallback(_previewAvatar, _fallbackPrefab, _sourceAvatar.name + aa.ý.位作());

       // Without a fallback renderer the clone is still shown as it is, but _lodGroup stays null,
       // so the toolbar is disabled and the warning explains why.
       if (fallbackRenderer == null)
            {
 _previewError = aa.ý.位е();
        _previewUtility.AddSingleGO(_previewAvatar);
         _avatarBounds = CalculateBounds(_previewAvatar);
    return;
  }

AvatarFallbackLodHelper.SetupFallbackLODGroup(_previewAvatar, fallbackRenderer, FALLBACK_LOD_VALUE, CULLED_LOD_VALUE, true);

            // The LOD group is read back from the clone after the helper call, and
            // ApplyComparisonMode ignores a missing one.
            _lodGroup = _previewAvatar.GetComponent<LODGroup>();
            ApplyComparisonMode();

            _previewUtility.AddSingleGO(_previewAvatar);
     _avatarBounds = CalculateBounds(_previewAvatar);
        }

      /// <summary>
      /// Places the camera so the bounds fit on both axes. Example with half FOV 15 degrees (tan
      /// about 0.268), aspect 1.5 and extents (0.5, 1, 0.3): height needs 1/0.268 = 3.73, width
      /// needs 0.5/0.402 = 1.24, then 3.73 + 0.3 = 4.03, and times 1.15 at zoom 1 gives about 4.64.
      /// </summary>
      private void SetupCamera(Rect previewRect)
        {
            Camera previewCamera = _previewUtility.camera;
            float aspectRatio = previewRect.height > 0f ? previewRect.width / previewRect.height : 1f;
            float verticalFov = Mathf.Deg2Rad * CAMERA_FIELD_OF_VIEW * 0.5f;
            // CULLED_LOD_VALUE is reused here as a small floor so a zero aspect or tangent cannot
            // cause a division by zero.
            float horizontalFov = Mathf.Atan(Mathf.Tan(verticalFov) * Mathf.Max(aspectRatio, CULLED_LOD_VALUE));
            float distanceForHeight = _avatarBounds.extents.y / Mathf.Max(Mathf.Tan(verticalFov), CULLED_LOD_VALUE);
            float distanceForWidth = _avatarBounds.extents.x / Mathf.Max(Mathf.Tan(horizontalFov), CULLED_LOD_VALUE);
            float fittedDistance = Mathf.Max(distanceForHeight, distanceForWidth) + _avatarBounds.extents.z;
            fittedDistance = Mathf.Max(fittedDistance * 1.15f * _zoom, 0.1f);
            Vector3 target = _avatarBounds.center;
            Quaternion orbitRotation = Quaternion.Euler(_orbitAngles.y, _orbitAngles.x, 0f);
            // At zero angles the camera sits on the +Z side of the center; yaw comes from the x
            // angle and pitch from the y angle.
            previewCamera.transform.position = target + orbitRotation * Vector3.forward * fittedDistance;
            previewCamera.transform.LookAt(target);
            // The near plane is kept at least 0.01 from the camera, and the margins of two and
            // four extent lengths keep the whole avatar between the planes.
            previewCamera.nearClipPlane = Mathf.Max(CULLED_LOD_VALUE, fittedDistance - _avatarBounds.extents.magnitude * 2f);
            previewCamera.farClipPlane = fittedDistance + _avatarBounds.extents.magnitude * 4f + 1f;
        }

        private void HandlePreviewInput(Rect previewRect)
        {
            // Taking the control ID with hotControl lets a drag that leaves the rect keep orbiting
            // until the left button is released.
            int controlId = GUIUtility.GetControlID(ORBIT_CONTROL_HINT, FocusType.Passive, previewRect);
            Event current = Event.current;
            EditorGUIUtility.AddCursorRect(previewRect, MouseCursor.Orbit, controlId);

            switch (current.GetTypeForControl(controlId))
            {
                case EventType.MouseDown:
                    if (current.button != 0 || !previewRect.Contains(current.mousePosition))
                    {
                        return;
                    }

                    GUIUtility.hotControl = controlId;
                    current.Use();
                    break;
                case EventType.MouseUp:
                    if (GUIUtility.hotControl != controlId || current.button != 0)
                    {
                        return;
                    }

                    GUIUtility.hotControl = 0;
                    current.Use();
                    break;
                case EventType.MouseDrag:
                    if (GUIUtility.hotControl != controlId || current.button != 0)
                    {
                        return;
                    }

                    _orbitAngles.x += current.delta.x * ORBIT_SPEED;
                    // Pitch stops at plus or minus 85 degrees, short of straight above or below,
                    // where LookAt's default up axis would be parallel to the view.
                    _orbitAngles.y = Mathf.Clamp(_orbitAngles.y - current.delta.y * ORBIT_SPEED, -MAX_VERTICAL_ORBIT, MAX_VERTICAL_ORBIT);
                    current.Use();
                    Repaint();
                    break;
                case EventType.ScrollWheel:
                    if (!previewRect.Contains(current.mousePosition))
                    {
                        return;
                    }

                    // Zoom scales the camera distance, so a positive scroll moves it away: delta 3
                    // multiplies by 1.1 cubed, about 1.331, and the result is clamped to 0.2 to 5.
                    _zoom = Mathf.Clamp(_zoom * Mathf.Pow(ZOOM_STEP, current.delta.y), MIN_ZOOM, MAX_ZOOM);
                    current.Use();
                    Repaint();
                    break;
            }
        }

        /// <summary>
        /// Merges the world bounds of every renderer, inactive ones included. If there are none, or
        /// the size is under about 0.01 in length, it returns a unit box at the root so the camera
        /// math still has a nonzero size.
        /// </summary>
        private static Bounds CalculateBounds(GameObject avatarRoot)
        {
            Renderer[] renderers = avatarRoot.GetComponentsInChildren<Renderer>(true);
            if (renderers.Length == 0)
            {
                return new Bounds(avatarRoot.transform.position, Vector3.one);
            }

            Bounds bounds = renderers[0].bounds;
            for (int i = 1; i < renderers.Length; i++)
            {
                bounds.Encapsulate(renderers[i].bounds);
            }

            if (bounds.size.sqrMagnitude < 0.0001f)
            {
                return new Bounds(avatarRoot.transform.position, Vector3.one);
            }

            return bounds;
        }

        /// <summary>
        /// Clears the clone and LOD group references together with the utility, so OnGUI shows the
        /// info box until the next rebuild.
        /// </summary>
        private void CleanupPreview()
        {
            if (_previewUtility != null)
            {
                _previewUtility.Cleanup();
                _previewUtility = null;
            }

            _previewAvatar = null;
            _lodGroup = null;
        }
    }
}
