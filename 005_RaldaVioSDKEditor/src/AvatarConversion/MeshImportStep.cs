/*
 * Imports each mesh file listed in the package by reading its payload, converting it to a Unity
 * Mesh, and saving it as an asset registered by mesh id. The converted mesh is converted back to a
 * payload and compared with the original within an epsilon; matches are counted, and mismatches
 * become warnings without stopping the import.
 */
using RaldaVio.AvatarTransfer.Contract;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class MeshImportStep : IImportStep
    {
        private const string MESH_ASSET_EXTENSION = ".asset";
        private CompactMeshDefinition ReadPayload(ImportContext context, MeshEntry meshEntry)
        {
            // The using block closes the file on both success and a thrown ImportException.
            using (FileStream stream = File.OpenRead(context.Package.GetAbsolutePath(meshEntry.File)))
            {
                try
                {
                    return _meshReader.Read(stream);
                }
                catch (VersionValidationException ex)
                {
                    // The advice appended to the message depends on whether the file's format is
                    // newer than the reader supports.
                    string remedy = (ex.IsNewerFormat ? aa.ý.生制() : aa.ý.生理());
                    // The trailing period is trimmed from the inner message before the remedy text
                    // is added.
                    throw new ImportException(aa.ý.生政() + meshEntry.Name + aa.ý.生ж() + ex.Message.TrimEnd('.') + aa.ý.生表() + remedy);
                }
            }
        }

        public void Execute(ImportContext context)
        {
            int matchingCount = 0;
            foreach (MeshEntry meshEntry in context.Package.Renderers.Meshes)
            {
                CompactMeshDefinition payload = ReadPayload(context, meshEntry);
                Mesh mesh = _meshConverter.ToMesh(payload);
                // Comparing against a round trip checks that conversion lost nothing beyond
                // MeshPayloadComparer.Epsilon; a null result means the payloads match.
                string difference = _meshComparer.Compare(payload, _meshConverter.ToPayload(mesh), MeshPayloadComparer.Epsilon);
                if (difference == null)
                {
                    matchingCount++;
                }
                else
                {
                    context.Report.AddWarning(aa.ý.生政() + meshEntry.Name + aa.ý.生然() + difference + aa.ý.生다());
                }
                // Mismatched meshes are still saved and registered, so later steps always find
                // every mesh id.
                AssetDatabase.CreateAsset(mesh, context.GetAssetPath(AvatarConversionInfo.MESHES_FOLDER, meshEntry.MeshId + MESH_ASSET_EXTENSION));
                context.Meshes.Add(meshEntry.MeshId, mesh);
            }
            // Reports matching meshes out of the total.
            context.Report.AddLine(string.Format(aa.ý.生Т(), matchingCount, context.Package.Renderers.Meshes.Count));
        }
        public string ProgressText => aa.ý.生є();
        private readonly MeshPayloadReader _meshReader = new MeshPayloadReader();
        private readonly MeshPayloadConverter _meshConverter = new MeshPayloadConverter();
        private readonly MeshPayloadComparer _meshComparer = new MeshPayloadComparer();
    }
}
