/*
 * For each material where the combined-emission rule finds sources, this decodes those textures
 * and bakes them into one image, writes it as a PNG, and queues it for import. Once the loop ends,
 * all queued textures are imported together. Each result is mapped back by its asset path to that
 * material's preparation. The report gets the number of baked maps and a warning with the number
 * of materials whose source textures have non-default tiling or offset, since the baker samples
 * plain 0–1 UVs and ignores those transforms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEditor;
using UnityEngine;
using RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
	internal class EmissionBakeStep : IImportStep
	{
		public string ProgressText
		{
			get { return "RaldaVio_Loc077"; }
		}
		/// <summary>
		/// Decides per material whether a combined emission map applies; a null result means the
		/// material is skipped.
		/// </summary>
		private readonly CombinedEmissionRule _rule = new CombinedEmissionRule();

		private TextureData CreateImportSettings(string materialId, Texture2D combinedMap, TextureData source)
		{
			TextureData settings = new TextureData();
			settings.TextureId = materialId;
			settings.Width = combinedMap.width;
			settings.Height = combinedMap.height;
			settings.ColorSpace = ColorSpaceType.Srgb;
			settings.WrapModeU = source.WrapModeU;
			settings.WrapModeV = source.WrapModeV;
			settings.FilterMode = source.FilterMode;
			settings.AnisoLevel = source.AnisoLevel;
			return settings;
		}

		/// <summary>
		/// Returns only the folder name, not a full path, creating it under the asset folder on
		/// first use so later calls find it already valid.
		/// </summary>
		private string GetFolder(ImportContext context)
		{
			string folder = "RaldaVio_Loc083";
			if (!AssetDatabase.IsValidFolder(context.AssetFolder + "/" + folder))
			{
				AssetDatabase.CreateFolder(context.AssetFolder, folder);
			}

			return folder;
		}

		public void Execute(ImportContext context)
		{
			SrgbLookupTable srgbTable = new SrgbLookupTable();
			ExportTextureSource source = new ExportTextureSource(context.Package, srgbTable);
			string projectRoot = Path.GetDirectoryName(Application.dataPath);
			EmissionMapBaker baker = new EmissionMapBaker(srgbTable);
			TextureBatchImporter importer = new TextureBatchImporter();
			// Maps each written asset path back to its material id; Add throws if two materials
			// produce the same path, for example by sharing a MaterialId.
			Dictionary<string, string> materialIdsByPath = new Dictionary<string, string>(StringComparer.Ordinal);
			int tiledCount = 0;
			foreach (MaterialData material in context.Package.Materials.Materials)
			{
				CommonMaterialData common = material.Common;
				CombinedEmissionSources sources = _rule.Find(material, context.Options.MaterialTargets.GetFactory(material), source);
				if (sources == null)
				{
					continue;
				}

				// A material counts once here however many of its three textures are tiled or
				// offset.
				if (UsesTilingOrOffset(sources.EmissionMap, common.EmissionMap) || UsesTilingOrOffset(sources.EmissionMask, common.EmissionMask) || UsesTilingOrOffset(sources.MainTexture, common.MainTexture))
				{
					tiledCount++;
				}

				string path = context.GetAssetPath(GetFolder(context), material.MaterialId + ".png");
				Texture2D tex = baker.Bake(common, source.Decode(sources.EmissionMap), source.Decode(sources.EmissionMask), source.Decode(sources.MainTexture));
				try
				{
					// The asset path is project-relative, so it is joined to the project root, the
					// parent of the Assets data folder.
					File.WriteAllBytes(Path.Combine(projectRoot, path), tex.EncodeToPNG());
					importer.Add(path, CreateImportSettings(material.MaterialId, tex, sources.SettingsSource), context.Options.TextureSizes.GetLimit(TextureRole.DetailColor));
				}
				finally
				{
					// The baked texture is only needed to produce the PNG bytes and read its size,
					// so it is destroyed even if writing fails; the imported asset comes from the
					// file.
					UnityEngine.Object.DestroyImmediate(tex);
				}

				materialIdsByPath.Add(path, material.MaterialId);
			}

			// Nothing was baked, so there is no import and no report line.
			if (materialIdsByPath.Count == 0)
			{
				return;
			}

			// Each key is an asset path passed to Add above, which is how it resolves to a
			// material id.
			foreach (KeyValuePair<string, Texture2D> pair in importer.ImportAll())
			{
				context.GetMaterialPreparation(materialIdsByPath[pair.Key]).CombinedEmissionMap = pair.Value;
			}

			context.Report.AddLine(string.Format("RaldaVio_Loc076", materialIdsByPath.Count));
			if (tiledCount > 0)
			{
				context.Report.AddWarning(string.Format("RaldaVio_Loc079", tiledCount));
			}
		}

		/// <summary>
		/// Returns false for an absent texture so unused slots never count. For example, Scale
		/// (2,1) or Offset (0,0.5) returns true.
		/// </summary>
		private bool UsesTilingOrOffset(TextureData textureData, TextureReference reference)
		{
			if (textureData == null)
			{
				return false;
			}

			return reference.Scale.X != 1f || reference.Scale.Y != 1f || reference.Offset.X != 0f || reference.Offset.Y != 0f;
		}
	}
}
