/*
 * Describes one exported texture: its name, slot, size before and after export, alpha removal, and
 * any base color limit reason.
 */
using System;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    [Serializable]
    internal class GlbTextureExport
    {
        public string TextureName;
        public string Slot;
        public int SourceWidth;
        public int SourceHeight;
        public int ExportedWidth;
        public int ExportedHeight;
        public bool IsAlphaRemoved;
        public string BaseColorLimitReason;
    }
}
