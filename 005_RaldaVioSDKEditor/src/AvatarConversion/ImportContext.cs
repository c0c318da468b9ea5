/*
 * Holds the state that import steps share: the package, options, target asset folder, report, and
 * tables that map ordinal-compared ids or paths to the Unity objects created so far. Root and
 * Prefab are settable and start null, and HierarchyBuildStep sets Root. A step can rely only on
 * what earlier steps have stored here.
 */
using System;
using System.Collections.Generic;
using RaldaVio.AvatarTransfer.Contract;
using UnityEngine;
using Object = UnityEngine.Object;
using Transform = UnityEngine.Transform;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class ImportContext
    {
        private readonly Dictionary<string, MaterialPreparation> _materialPreparations =
            new Dictionary<string, MaterialPreparation>(StringComparer.Ordinal);

        public ExportPackage Package { get; }
        public AvatarImportOptions Options { get; }
        public string AssetFolder { get; }
        public GameObject Root { get; set; }
        public GameObject Prefab { get; set; }
        public ImportReport Report { get; } = new ImportReport();

        public Dictionary<string, Texture2D> Textures { get; } =
            new Dictionary<string, Texture2D>(StringComparer.Ordinal);

        public Dictionary<string, Material> Materials { get; } =
            new Dictionary<string, Material>(StringComparer.Ordinal);

        public Dictionary<string, Mesh> Meshes { get; } =
            new Dictionary<string, Mesh>(StringComparer.Ordinal);

        public Dictionary<string, Transform> Transforms { get; } =
            new Dictionary<string, Transform>(StringComparer.Ordinal);

        public Dictionary<string, AudioClip> AudioClips { get; } =
            new Dictionary<string, AudioClip>(StringComparer.Ordinal);

        public ImportContext(ExportPackage package, AvatarImportOptions options, string assetFolder)
        {
            Package = package;
            Options = options;
            AssetFolder = assetFolder;
        }

        public string GetAssetPath(string subFolder, string fileName)
        {
            // Joins the parts with '/', so folder Assets/Av, subfolder Meshes and file a.asset
            // give Assets/Av/Meshes/a.asset.
            return AssetFolder + '/' + subFolder + '/' + fileName;
        }

        public MaterialPreparation GetMaterialPreparation(string materialId)
        {
            // A preparation is created on first request and cached, so later calls with the same
            // id return the same instance.
            if (!_materialPreparations.TryGetValue(materialId, out var preparation))
            {
                preparation = new MaterialPreparation();
                _materialPreparations.Add(materialId, preparation);
            }

            return preparation;
        }
    }
}
