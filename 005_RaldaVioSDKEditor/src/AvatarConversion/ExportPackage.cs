using System.Collections.Generic;
using System.IO;
using System.Linq;
using RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class ExportPackage
    {
        public string Folder;
        public Manifest Manifest;
        public RigData Rig;
        public RenderersData Renderers;
        public MaterialsData Materials;
        public AvatarData Avatar;
        public PhysicsData Physics;
        public EffectsData Effects;
        public bool HasAvatarData;
        public bool HasPhysicsData;
        public List<string> Warnings = new List<string>();

        public string GetAbsolutePath(string relativePath)
        {
            return Path.Combine(Folder, relativePath.Replace('/', Path.DirectorySeparatorChar));
        }
        public HashSet<string> GetEffectOnlyMaterialIds()
        {
            var meshMaterialIds = new HashSet<string>(Renderers.Renderers.SelectMany(renderer => renderer.MaterialIds));
            return new HashSet<string>((Effects.TrailRenderers.Cast<EffectRendererData>().Concat(Effects.LineRenderers)).SelectMany(renderer => renderer.MaterialIds).Where(materialId =>
                materialId != ContractDocument.FallbackMaterialId && !meshMaterialIds.Contains(materialId)));
        }
    }
}
