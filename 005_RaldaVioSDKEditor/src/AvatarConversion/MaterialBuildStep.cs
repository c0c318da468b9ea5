/*
 * Creates and saves a Unity material asset for every package material, using the factory chosen by
 * the import options, and registers each one in the context by material id. Factories that also
 * implement IMaterialFinisher collect their materials and finish them in one batch after all
 * assets exist. The step then reports per-target counts and any conversion warnings.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class MaterialBuildStep : IImportStep
    {
        private const string MATERIAL_FILE_EXTENSION = ".mat";
        private readonly MaterialConversionWarnings _warnings = new MaterialConversionWarnings();
        public string ProgressText => aa.ý.生还();
        public void Execute(ImportContext context)
        {
            MaterialTargetSelection materialTargets = context.Options.MaterialTargets;
            List<MaterialData> materials = context.Package.Materials.Materials;
            Dictionary<string, int> countsByTarget = new Dictionary<string, int>();
            Dictionary<IMaterialFinisher, List<Material>> materialsByFinisher = new Dictionary<IMaterialFinisher, List<Material>>();
            foreach (MaterialData materialData in materials)
            {
                // The effective target is used only to count materials by display name for the
                // summary line.
                IShaderTarget effectiveTarget = materialTargets.GetEffectiveTarget(materialData);
                IMaterialFactory factory = materialTargets.GetFactory(materialData);
                Material material = factory.Create(materialData, context.Textures, context.GetMaterialPreparation(materialData.MaterialId));
                // CreateAsset must run before Finish so that finishers receive saved assets.
                AssetDatabase.CreateAsset(material, context.GetAssetPath(AvatarConversionInfo.MATERIALS_FOLDER, materialData.MaterialId + MATERIAL_FILE_EXTENSION));
                // Dictionary.Add throws if two package materials share a MaterialId.
                context.Materials.Add(materialData.MaterialId, material);
                if (factory is IMaterialFinisher materialFinisher)
                {
                    AddMaterial(materialsByFinisher, materialFinisher, material);
                }
                // When the name is missing, TryGetValue leaves count at 0, so the first material
                // of a target stores 1.
                countsByTarget.TryGetValue(effectiveTarget.DisplayName, out var count);
                countsByTarget[effectiveTarget.DisplayName] = count + 1;
            }
            // Each entry is formatted from its count and target name, then the entries are joined
            // into one summary.
            string targetSummary = string.Join(aa.ý.せタ(), countsByTarget.Select((KeyValuePair<string, int> entry) => string.Format(aa.ý.生P(), entry.Value, entry.Key)));
            context.Report.AddLine(string.Format(aa.ý.生Î(), context.Materials.Count, targetSummary));
            // Each finisher runs once with every material it created, in the dictionary's
            // enumeration order.
            foreach (KeyValuePair<IMaterialFinisher, List<Material>> finisherMaterials in materialsByFinisher)
            {
                finisherMaterials.Key.Finish(finisherMaterials.Value, context.Report);
            }
            // Warnings are built from the whole material list and selection, not from the created
            // assets.
            _warnings.Create(materials, materialTargets).ForEach(context.Report.AddWarning);
        }
        private void AddMaterial(Dictionary<IMaterialFinisher, List<Material>> materialsByFinisher, IMaterialFinisher finisher, Material material)
        {
            if (!materialsByFinisher.TryGetValue(finisher, out var finisherMaterials))
            {
                finisherMaterials = new List<Material>();
                materialsByFinisher.Add(finisher, finisherMaterials);
            }
            finisherMaterials.Add(material);
        }
    }
}
