/*
 * Serializable data holder with three int counters and a long byte total.
 */
using System;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    [Serializable]
    internal class GlbImageStatistics
    {
        public int ImageCount;
        public int JpegCount;
        public int PngCount;
        public long ImageBytes;
    }
}
