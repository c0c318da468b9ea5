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
            Dictionary<string, int> dictionary = new Dictionary<string, int>();
            Dictionary<IMaterialFinisher, List<Material>> dictionary2 = new Dictionary<IMaterialFinisher, List<Material>>();
            foreach (MaterialData item in materials)
            {
                IShaderTarget effectiveTarget = materialTargets.GetEffectiveTarget(item);
                IMaterialFactory factory = materialTargets.GetFactory(item);
                Material material = factory.Create(item, context.Textures, context.GetMaterialPreparation(item.MaterialId));
                AssetDatabase.CreateAsset(material, context.GetAssetPath(AvatarConversionInfo.MATERIALS_FOLDER, item.MaterialId + MATERIAL_FILE_EXTENSION));
                context.Materials.Add(item.MaterialId, material);
                if (factory is IMaterialFinisher materialFinisher)
                {
                    AddMaterial(dictionary2, materialFinisher, material);
                }
                dictionary.TryGetValue(effectiveTarget.DisplayName, out var value);
                dictionary[effectiveTarget.DisplayName] = value + 1;
            }
            string text = string.Join(aa.ý.せタ(), dictionary.Select((KeyValuePair<string, int> entry) => string.Format(aa.ý.生P(), entry.Value, entry.Key)));
            context.Report.AddLine(string.Format(aa.ý.生Î(), context.Materials.Count, text));
            foreach (KeyValuePair<IMaterialFinisher, List<Material>> item2 in dictionary2)
            {
                item2.Key.Finish(item2.Value, context.Report);
            }
            _warnings.Create(materials, materialTargets).ForEach(context.Report.AddWarning);
        }
        private void AddMaterial(Dictionary<IMaterialFinisher, List<Material>> materialsByFinisher, IMaterialFinisher finisher, Material material)
        {
            if (!materialsByFinisher.TryGetValue(finisher, out var value))
            {
                value = new List<Material>();
                materialsByFinisher.Add(finisher, value);
            }
            value.Add(material);
        }
    }
}
