/*
 * Exports a GameObject to GLB and then builds and writes a model report. The constructor hands
 * shared processor and configurator instances to an inner GlbPreviewModelExporter. TryExport
 * analyzes materials first, runs the inner export, and then copies each instance's results into
 * the report. The metadata collector holds the T-pose processor and the skeleton normalizer, and
 * the asset extras writer holds the collector, so these objects share one set of instances. A
 * failed analysis or export returns false, while a failed report step is only logged.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    internal class OptimizedGlbPreviewModelExporter : IPreviewModelExporter
    {
        private readonly GlbAvatarMetadataCollector _metadataCollector;
        private readonly GlbMaterialAnalyzer _materialAnalyzer = new GlbMaterialAnalyzer();
        private readonly GlbMaterialConverter _materialConverter = new GlbMaterialConverter();
        private readonly GlbTPoseProcessor _tPoseProcessor = new GlbTPoseProcessor();
        private readonly GlbMeshCombiner _meshCombiner = new GlbMeshCombiner();
        private readonly GlbMeshSimplifier _meshSimplifier = new GlbMeshSimplifier();
        private readonly GlbSkeletonNormalizer _skeletonNormalizer = new GlbSkeletonNormalizer();
        private readonly GlbTextureExportLimiter _textureExportLimiter = new GlbTextureExportLimiter();
        private readonly GlbFileInspector _fileInspector = new GlbFileInspector();
        private readonly GlbReportWriter _reportWriter = new GlbReportWriter();
        private readonly IPreviewModelExporter _exporter;
        private readonly bool _isMeshSimplificationEnabled;

        public OptimizedGlbPreviewModelExporter(bool isMeshSimplificationEnabled = false)
        {
            _isMeshSimplificationEnabled = isMeshSimplificationEnabled;
            _metadataCollector = new GlbAvatarMetadataCollector(_tPoseProcessor, _skeletonNormalizer);

            // The processor list is built in this order: material conversion, T-pose, mesh
            // combining, optional simplification, skeleton normalization, and metadata collection
            // last.
            var processors = new List<IExportCopyProcessor>
            {
                _materialConverter,
                _tPoseProcessor,
                _meshCombiner
            };

            // The simplifier is listed only when enabled, which is why the report's MeshSimplify
            // is left null when it is off.
            if (isMeshSimplificationEnabled)
            {
                processors.Add(_meshSimplifier);
            }

            processors.Add(_skeletonNormalizer);
            processors.Add(_metadataCollector);

            // The texture limiter's TextureExports feed the report later, and the extras writer is
            // bound to the same metadata collector used as a processor.
            var configurators = new IExportContextConfigurator[]
            {
                _textureExportLimiter,
                new GlbAssetExtrasWriter(_metadataCollector)
            };

            _exporter = new GlbPreviewModelExporter(processors, configurators);
        }

        public bool TryExport(
            UnityEngine.GameObject source,
            string outputFolder,
            string fileName,
            out string exportedFilePath)
        {
            // Set first so that the early returns for a null source or a failed analysis leave the
            // output path null.
            exportedFilePath = null;

            if (source == null)
            {
                Debug.LogError(
                    "Sahne üzerinde bir GameObject seçilmedi."
                );
                return false;
            }

            GlbModelReport report;

            // Material analysis runs on the source before any export, and an exception here
            // returns false before anything is exported.
            try
            {
                report = _materialAnalyzer.Analyze(source);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                return false;
            }

            // If the inner export fails, false is returned and the analyzed report is discarded.
            if (!_exporter.TryExport(
                source,
                outputFolder,
                fileName,
                out exportedFilePath))
            {
                return false;
            }

            // Results are read from the same instances passed to the inner exporter, so they are
            // gathered only after a successful export.
            report.Conversions.AddRange(_materialConverter.Conversions);
            report.TextureExports.AddRange(_textureExportLimiter.TextureExports);
            report.MeshCombine = _meshCombiner.Result;
            report.MeshSimplify = _isMeshSimplificationEnabled
                ? _meshSimplifier.Result
                : null;
            report.AvatarMetadata = _metadataCollector.Metadata;
            report.TPose = _tPoseProcessor.Result;
            report.SkeletonNormalize = _skeletonNormalizer.Result;

            // The report steps are best effort: an exception is logged and TryExport still returns
            // true with the exported path.
            try
            {
                report.ImageStatistics =
                    _fileInspector.ReadImageStatistics(exportedFilePath);

                _reportWriter.Write(report, exportedFilePath);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }

            return true;
        }
    }
}
