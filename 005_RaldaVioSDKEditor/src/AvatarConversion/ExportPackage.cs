/*
 * Holds the loaded sections of an exported avatar package together with the folder it was read
 * from and a list of warnings. It also resolves package-relative paths against that folder and
 * finds materials used only by effect renderers.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class ExportPackage
    {
        public string Folder;
        public ExportManifest Manifest;
        public ExportRigPackage Rig;
        public ExportRendererPackage Renderers;
        public ExportMaterialPackage Materials;
        public ExportAvatarPackage Avatar;
        public ExportPhysicsPackage Physics;
        public ExportEffectsPackage Effects;
        public bool HasAvatarData;
        public bool HasPhysicsData;
        public List<string> Warnings = new List<string>();

        public string GetAbsolutePath(string relativePath)
        {
            // Slash-separated paths become platform paths, so on Windows "a/b.png" resolves to
            // Folder\a\b.png.
            return Path.Combine(Folder, relativePath.Replace('/', Path.DirectorySeparatorChar));
        }
        /// <summary>
        /// Collects materials referenced by trail or line renderers but by no mesh renderer,
        /// leaving out the fallback material; the returned set holds each id once.
        /// </summary>
        public HashSet<string> GetEffectOnlyMaterialIds()
        {
            var meshMaterialIds = new HashSet<string>(Renderers.Renderers.SelectMany(renderer => renderer.MaterialIds));
            return new HashSet<string>((Effects.TrailRenderers.Cast<EffectRendererData>().Concat(Effects.LineRenderers)).SelectMany(renderer => renderer.MaterialIds).Where(materialId =>
                materialId != ContractDocument.FallbackMaterialId && !meshMaterialIds.Contains(materialId)));
        }
    }
}
