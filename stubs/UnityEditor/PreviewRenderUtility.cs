// Stand-in for UnityEditor.PreviewRenderUtility: a hidden camera and two lights render into a texture of the
// preview's size; there is no renderer, so the picture is the camera's background colour.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEditor
{
    public class PreviewRenderUtility
    {
        readonly List<GameObject> objects = new List<GameObject>();
        RenderTexture target;

        public Camera camera { get; }
        public Light[] lights { get; }
        public Color ambientColor { get; set; }
        public float cameraFieldOfView { get => camera.fieldOfView; set => camera.fieldOfView = value; }

        public PreviewRenderUtility()
        {
            camera = Hidden("Preview Camera").AddComponent<Camera>();
            lights = new[] { Hidden("Preview Light 0").AddComponent<Light>(), Hidden("Preview Light 1").AddComponent<Light>() };
        }

        GameObject Hidden(string name)
        {
            var go = new GameObject(name) { hideFlags = HideFlags.HideAndDontSave };
            objects.Add(go);
            return go;
        }

        /// <summary>
        /// AddSingleGO ignores its object in this stub, while Unity's adds it to the preview scene
        /// so that the preview camera renders it.
        /// </summary>
        public void AddSingleGO(GameObject go) { }
        public void BeginPreview(Rect r, GUIStyle previewBackground) => camera.targetTexture = target = new RenderTexture((int)r.width, (int)r.height, 16);
        public void Render(bool allowScriptableRenderPipeline = false, bool updatefov = true) => camera.Render();
        public Texture EndPreview() => target;
        public void Cleanup()
        {
            foreach (var go in objects) Object.DestroyImmediate(go);
            objects.Clear();
        }
    }
}
