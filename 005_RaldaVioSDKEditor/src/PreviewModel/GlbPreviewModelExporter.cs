/*
 * Writes a GameObject to a .glb file through UnityGLTF without touching the scene object.
 * TryExport instantiates a copy at the origin and runs each copy processor on it. It then cleans
 * blend shape deltas, builds export settings, lets each context configurator adjust the settings
 * and context, and saves. Everything created along the way is destroyed in a finally block,
 * whether the export succeeds or fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using UnityGLTF;
using UnityGLTF.Plugins;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    internal class GlbPreviewModelExporter : IPreviewModelExporter
    {
        private const string GLB_EXTENSION = ".glb";

        private readonly IExportCopyProcessor[] _copyProcessors;
        
        private readonly IExportContextConfigurator[] _contextConfigurators;

        /// <summary>
        /// The default setup shares one GlbAvatarMetadataCollector between the copy stage and the
        /// asset-extras writer. What it gathers from the copy can then be written when the context
        /// is configured.
        /// </summary>
        public GlbPreviewModelExporter()
            : this(new GlbAvatarMetadataCollector())
        {
        }
        
        private GlbPreviewModelExporter(GlbAvatarMetadataCollector metadataCollector)
            : this(
                new IExportCopyProcessor[] { metadataCollector },
                new IExportContextConfigurator[] { new GlbAssetExtrasWriter(metadataCollector) })
        {
        }
        
        public GlbPreviewModelExporter(
            IEnumerable<IExportCopyProcessor> copyProcessors,
            IEnumerable<IExportContextConfigurator> contextConfigurators)
        {
            // The sequences are copied into arrays, so later changes to the caller's collections
            // do not affect this exporter.
            _copyProcessors = copyProcessors.ToArray();
            _contextConfigurators = contextConfigurators.ToArray();
        }
        
        private GLTFSettings CreateExportSettings()
        {
            GLTFSettings settings = GLTFSettings.GetDefaultSettings();
            // Visibility, disabled objects and animations are set explicitly rather than left to
            // the defaults.
            settings.UseMainCameraVisibility = false;
            settings.ExportDisabledGameObjects = false;
            settings.ExportAnimations = false;

            // The punctual-lights export plugin is switched off, so lights are not written to the
            // file.
            foreach (GLTFExportPlugin plugin in settings.ExportPlugins)
            {
                if (plugin is LightsPunctualExport)
                    plugin.Enabled = false;
            }

            return settings;
        }

        private readonly BlendShapeDeltaCleaner _blendShapeDeltaCleaner = new();
        
        /// <summary>
        /// Returns false with exportedFilePath set to null when the source is null or any step
        /// throws. Exceptions are logged, not rethrown.
        /// </summary>
        public bool TryExport(GameObject source, string outputFolder, string fileName, out string exportedFilePath)
        {
            exportedFilePath = null;

            if (source == null)
            {
                Debug.LogError(aa.ý.Ûс());
                return false;
            }

            GameObject exportCopy = null;
            List<Mesh> blendShapeDeltaMeshes = null;
            List<UnityEngine.Object> createdObjects = new();
            GLTFSettings exportSettings = null;

            try
            {
                exportCopy = CreateExportCopy(source);
                
                // Processors run in array order on the copy, before any settings exist. Meshes
                // they create are added to createdObjects for cleanup.
                foreach (IExportCopyProcessor copyProcessor in _copyProcessors)
                {
                    copyProcessor.Process(exportCopy, createdObjects);
                }
                
                blendShapeDeltaMeshes = _blendShapeDeltaCleaner.Clean(exportCopy);

                exportSettings = CreateExportSettings();
                ExportContext context = new ExportContext(exportSettings);
                
                foreach (IExportContextConfigurator contextConfigurator in _contextConfigurators)
                {
                    // Configurators run after the copy processors, so they can use data those
                    // processors collected.
                    contextConfigurator.Configure(exportSettings, context);
                }

                GLTFSceneExporter sceneExporter = new GLTFSceneExporter(new[] { exportCopy.transform }, context);
                sceneExporter.SaveGLB(outputFolder, fileName);
                // The returned path is built from the folder, file name and .glb extension rather
                // than reported by SaveGLB.
                exportedFilePath = GLTFSceneExporter.GetFileName(outputFolder, fileName, GLB_EXTENSION);

                return true;
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                return false;
            }
            finally
            {
                // Cleanup runs on success and on failure, and each step is skipped when its object
                // was never created.
                if (exportCopy != null)
                    UnityEngine.Object.DestroyImmediate(exportCopy);

                if (blendShapeDeltaMeshes != null)
                {
                    foreach (Mesh blendShapeDeltaMesh in blendShapeDeltaMeshes)
                        UnityEngine.Object.DestroyImmediate(blendShapeDeltaMesh);
                }

                foreach (UnityEngine.Object createdObject in createdObjects)
                {
                    // The null check also skips Unity objects that have already been destroyed.
                    if (createdObject != null)
                        UnityEngine.Object.DestroyImmediate(createdObject);
                }

                if (exportSettings != null)
                    DestroySettings(exportSettings);
            }
        }

        private GameObject CreateExportCopy(GameObject source)
        {
            // The copy is made without a parent, so it carries the source's world scale as its
            // local scale and sits at the origin with no rotation.
            GameObject exportCopy = UnityEngine.Object.Instantiate(source);
            exportCopy.name = source.name;

            Transform transform = exportCopy.transform;
            transform.localScale = source.transform.lossyScale;
            transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);

            return exportCopy;
        }

        /// <summary>
        /// Destroys every plugin instance in the export and import lists, then the settings object
        /// itself.
        /// </summary>
        private void DestroySettings(GLTFSettings settings)
        {
            foreach (UnityGLTF.Plugins.GLTFExportPlugin plugin in settings.ExportPlugins)
            {
                if (plugin != null)
                    UnityEngine.Object.DestroyImmediate(plugin);
            }

            foreach (UnityGLTF.Plugins.GLTFImportPlugin plugin in settings.ImportPlugins)
            {
                if (plugin != null)
                    UnityEngine.Object.DestroyImmediate(plugin);
            }

            UnityEngine.Object.DestroyImmediate(settings);
        }
    }
}
