/*
 * Maps an export mode to an exporter. Both optimized modes get the optimized exporter and differ
 * only in mesh simplification, and any other mode gets a plain GlbPreviewModelExporter.
 */
namespace RaldaVio.SDK.Editor.PreviewModel
{
    internal class PreviewModelExporterFactory
    {
        public IPreviewModelExporter Create(
            PreviewModelExportMode mode)
        {
            return mode switch
            {
                PreviewModelExportMode.OptimizedWithMeshSimplification =>
                    new OptimizedGlbPreviewModelExporter(true),
                PreviewModelExportMode.Optimized =>
                    new OptimizedGlbPreviewModelExporter(false),
                _ => new GlbPreviewModelExporter()
            };
        }

        /// <summary>
        /// Gives the same mapping as Create, with the two optimized cases listed in the reverse
        /// order, so either method yields equal results.
        /// </summary>
        public IPreviewModelExporter CreateExporter(
            PreviewModelExportMode mode)
        {
            return mode switch
            {
                PreviewModelExportMode.Optimized =>
                    new OptimizedGlbPreviewModelExporter(false),
                PreviewModelExportMode.OptimizedWithMeshSimplification =>
                    new OptimizedGlbPreviewModelExporter(true),
                _ => new GlbPreviewModelExporter()
            };
        }
    }
}
