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
            using (FileStream stream = File.OpenRead(context.Package.GetAbsolutePath(meshEntry.File)))
            {
                try
                {
                    return _meshReader.Read(stream);
                }
                catch (VersionValidationException ex)
                {
                    string text = (ex.IsNewerFormat ? aa.ý.生制() : aa.ý.生理());
                    throw new ImportException(aa.ý.生政() + meshEntry.Name + aa.ý.生ж() + ex.Message.TrimEnd('.') + aa.ý.生表() + text);
                }
            }
        }

        public void Execute(ImportContext context)
        {
            int num = 0;
            foreach (MeshEntry mesh in context.Package.Renderers.Meshes)
            {
                CompactMeshDefinition payload = ReadPayload(context, mesh);
                Mesh mesh2 = _meshConverter.ToMesh(payload);
                string difference = _meshComparer.Compare(payload, _meshConverter.ToPayload(mesh2), MeshPayloadComparer.Epsilon);
                if (difference == null)
                {
                    num++;
                }
                else
                {
                    context.Report.AddWarning(aa.ý.生政() + mesh.Name + aa.ý.生然() + difference + aa.ý.生다());
                }
                AssetDatabase.CreateAsset(mesh2, context.GetAssetPath(AvatarConversionInfo.MESHES_FOLDER, mesh.MeshId + MESH_ASSET_EXTENSION));
                context.Meshes.Add(mesh.MeshId, mesh2);
            }
            context.Report.AddLine(string.Format(aa.ý.生Т(), num, context.Package.Renderers.Meshes.Count));
        }
        public string ProgressText => aa.ý.生є();
        private readonly MeshPayloadReader _meshReader = new MeshPayloadReader();
        private readonly MeshPayloadConverter _meshConverter = new MeshPayloadConverter();
        private readonly MeshPayloadComparer _meshComparer = new MeshPayloadComparer();
    }
}
