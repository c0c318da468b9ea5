/*
 * A serializable data record for one material: its support level, alpha settings, main texture
 * name and size, and the renderer paths and notes attached to it.
 */
using System.Collections.Generic;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    [System.Serializable]
    internal class GlbMaterialInfo
    {
        public string MaterialName;
        public string ShaderName;

        public GlbMaterialSupport Support;
        public GlbAlphaMode AlphaMode;
        public string DeclaredAlphaReason;
        public float AlphaCutoff;
        public bool IsDoubleSided;

        public string MainTexturePropertyName;
        public string MainTextureName;
        public int MainTextureWidth;
        public int MainTextureHeight;

        /// <summary>
        /// Both lists start empty, not null, so entries can be added at once.
        /// </summary>
        public List<string> RendererPaths = new List<string>();
        public List<string> Notes = new List<string>();
    }
}
