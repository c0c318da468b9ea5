/*
 * Saves a generated mesh as a temporary asset, then tries to export an object hierarchy to FBX
 * through an exporter type found by reflection. The FBX is reimported with readable meshes and no
 * materials, and one mesh is picked from it. If a mesh is found, the result uses it; otherwise the
 * result falls back to the temporary asset. Callers pass the result to CleanupTemporaryMesh
 * afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Helpers
{
	public static class AvatarFallbackFbxExporterHelper
	{
		public class FbxExportResult
		{
			public bool ExportSucceeded;
			public bool UsingFbxMesh;
			public Mesh FinalMesh;

			internal string TemporaryMeshPath;
		}

		public static FbxExportResult ExportAndResolveFallbackMesh(Mesh generatedMesh, GameObject exportRoot, string rendererObjectName, string outputFolder, string outputName)
		{
			// The folder must be project-relative, since AssetDatabase works on such paths; for
			// example, "Assets/Out" and "Avatar" give "Assets/Out/Avatar_TempMesh.asset".
			string temporaryMeshPath = outputFolder + "/" + outputName + "_TempMesh.asset";
			// The mesh is saved before the export, so a fallback asset exists even if the export
			// fails.
			AssetDatabase.CreateAsset(generatedMesh, temporaryMeshPath);

			FbxExportResult result = new FbxExportResult();
			Mesh fbxMesh = ExportAndImportFallbackMesh(exportRoot, rendererObjectName, outputFolder, outputName, out result.ExportSucceeded);
			result.TemporaryMeshPath = temporaryMeshPath;
			result.UsingFbxMesh = fbxMesh != null;
			result.FinalMesh = result.UsingFbxMesh ? fbxMesh : AssetDatabase.LoadAssetAtPath<Mesh>(temporaryMeshPath);
			return result;
		}

		public static void CleanupTemporaryMesh(FbxExportResult result)
		{
			// Deletion is skipped when the fallback is in use, because FinalMesh is then this very
			// asset.
			if (result == null || !result.UsingFbxMesh || string.IsNullOrEmpty(result.TemporaryMeshPath))
				return;

			AssetDatabase.DeleteAsset(result.TemporaryMeshPath);
		}

		public static Type GetModelExporterType()
		{
			System.Reflection.Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			for (int i = 0; i < assemblies.Length; i++)
			{
				// The first loaded assembly that defines the type wins; null means none does.
				Type exporter = assemblies[i].GetType("VRMCreatorTool.ModelExporter");
				if (exporter != null)
					return exporter;
			}

			return null;
		}

		private static Mesh ExportAndImportFallbackMesh(GameObject exportRoot, string rendererObjectName, string outputFolder, string outputName, out bool exportSucceeded)
		{
			string fbxPath = outputFolder + "/" + outputName + ".fbx";
			// Application.dataPath ends in "/Assets", so its parent is the project root; adding
			// "Assets/Out/Avatar.fbx" gives the absolute path the exporter writes to.
			string absolutePath = Path.Combine(Path.GetDirectoryName(Application.dataPath), fbxPath);
			exportSucceeded = ExportFbx(exportRoot, absolutePath);
			if (!exportSucceeded)
				return null;

			// Importing first creates the importer whose settings are changed below;
			// SaveAndReimport applies them.
			AssetDatabase.ImportAsset(fbxPath);
			if (AssetImporter.GetAtPath(fbxPath) is ModelImporter importer)
			{
				importer.isReadable = true;
				importer.generateMeshLods = true;
				importer.materialImportMode = ModelImporterMaterialImportMode.None;
				importer.SaveAndReimport();
			}

			Mesh[] meshes = AssetDatabase.LoadAllAssetsAtPath(fbxPath).OfType<Mesh>().ToArray();
			// An exact match with the renderer object's name is preferred; otherwise the first
			// name containing outputName or "default" is used, and null sends the caller to the
			// fallback.
			return meshes.FirstOrDefault(m => m.name == rendererObjectName) ??
				meshes.FirstOrDefault(m => m.name.Contains(outputName) || m.name.Contains("default"));
		}

		private static bool ExportFbx(GameObject go, string absolutePath)
		{
			try
			{
				Type exporter = GetModelExporterType();
				if (exporter == null)
				{
					Debug.LogError("[SDK][Avatar] Could not export fallback FBX because VRMCreatorTool.ModelExporter was not found.");
					return false;
				}

				// The overload taking Object is tried before the one taking GameObject.
				MethodInfo method =
					exporter.GetMethod("ExportFromGameObject", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(string), typeof(UnityEngine.Object) }, null) ??
					exporter.GetMethod("ExportFromGameObject", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(string), typeof(GameObject) }, null);
				if (method == null)
				{
					Debug.LogError("[SDK][Avatar] Could not export fallback FBX because VRMCreatorTool.ModelExporter.ExportFromGameObject was not found.");
					return false;
				}

				// Success here only means the call did not throw.
				method.Invoke(null, new object[] { absolutePath.Replace('\\', '/'), go });
				return true;
			}
			catch (TargetInvocationException ex)
			{
				// Invoke wraps the exporter's own exceptions, so the inner one is logged.
				Exception inner = ex.InnerException ?? ex;
				Debug.LogError("[SDK][Avatar] Fallback FBX export failed with " + inner.GetType().Name + ": " + inner.Message + "\n" + inner.StackTrace);
				return false;
			}
			catch (Exception ex)
			{
				Debug.LogError("[SDK][Avatar] Fallback FBX export failed with " + ex.GetType().Name + ": " + ex.Message);
				return false;
			}
		}
	}
}
