/*
 * Validates and cleans bundle names and descriptions and measures the content of a bundle's object
 * hierarchy. The four regex patterns are public static strings read on every call, so reassigning
 * one changes later validation and cleaning. The extension methods walk the GameObject behind a
 * BundleObjectConfig and collect its renderers, including inactive ones. They then gather the
 * meshes those renderers use and derive triangle, vertex and renderer counts from them. CountLines
 * and LimitLines both treat '\n' as the only line break.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RaldaVio.Bundles.Configs;
using UnityEngine;

namespace RaldaVio.SDK.Helpers
{
    public static class BundleHelper
    {
        public static string BundleNameReplaceRegex = ab.ý.й();
        public static string BundleNameValidateRegex = ab.ý.e();
        public static string BundleDescriptionReplaceRegex = ab.ý.T();
        public static string BundleDescriptionValidateRegex = ab.ý.к();

        public static bool IsBundleNameValid(string name)
        {
            // Success means the pattern matched somewhere in the string, so whole-string rules
            // depend on anchors inside the pattern.
            var regex = new Regex(BundleNameValidateRegex);
            return regex.Match(name).Success;
        }
        
        public static string BundleNameRemoveForbidenCharacters(string name)
        {
            // Every match is replaced by the ab.ý.ケ() string, the same replacement the description
            // cleaner uses.
            return Regex.Replace(name, BundleNameReplaceRegex, ab.ý.ケ());
        }
        
        public static bool IsBundleDescriptionValid(string description)
        {
            var regex = new Regex(BundleDescriptionValidateRegex);
            return regex.Match(description).Success;
        }
        
        public static string BundleDescriptionRemoveForbidenCharacters(string description)
        {
            return Regex.Replace(description, BundleDescriptionReplaceRegex, ab.ý.ケ());
        }

        #region Bundle helper
        public static GameObject GetGameObject(this BundleObjectConfig bundleConfig)
        {
            try
            {
                // The implicit bool conversion of a Unity object is false for null and for
                // destroyed objects, so both give null here.
                return bundleConfig ? bundleConfig.gameObject : null;
            }
            catch (Exception e)
            {
                return null;
            }
        }
        
        public static T AddComponent<T>(this BundleObjectConfig bundleConfig) where T : Component
        {
            return bundleConfig.GetGameObject().AddComponent<T>();
        }
        
        public static T GetComponent<T>(this BundleObjectConfig bundleConfig) where T : Component
        {
            return bundleConfig.GetComponent<T>();
        }

        public static T[] GetComponentsInChildren<T>(this BundleObjectConfig bundleConfig, bool includeInactive = true) where T : Component
        {
            return bundleConfig.GetComponentsInChildren<T>(includeInactive);
        }

        public static Component[] GetComponentsInChildren(this BundleObjectConfig bundleConfig, string type, bool includeInactive = true)
        {
            // Type.GetType resolves names outside the calling assembly and core library only when
            // they are assembly-qualified.
            return bundleConfig.GetComponentsInChildren(Type.GetType(type), includeInactive);
        }

        public static int GetCountComponent<T>(this BundleObjectConfig bundleConfig, bool includeInactive = true) where T : Component
        {
            var components = bundleConfig.GetComponentsInChildren<T>(includeInactive);
            return components.Length;
        }
        #endregion


        #region Mesh helper
        public static int GetTrisCount(this BundleObjectConfig bundleConfig)
        {
            return GetTrisCount(bundleConfig.GetAllRenderers());
        }
        
        public static int GetTrisCount(this IEnumerable<Renderer> renderers)
        {
            var count = 0;
            var meshes = renderers.GetMeshes();
            foreach (var mesh in meshes)
            {
                count += mesh.triangles.Length;
            }

            // The triangle array holds three indices per triangle: meshes with 36 and 6 indices
            // give 42 / 3 = 14.
            return count / 3;
        }
        
        public static int GetMeshCount(this BundleObjectConfig bundleConfig)
        {
            // Counts renderers, not meshes, so a renderer with no mesh attached still adds one.
            return bundleConfig.GetAllRenderers().Count;
        }

        public static int GetVerticesCount(this BundleObjectConfig bundleConfig)
        {
            var count = 0;
            // Returns 0 when no renderer supplies a mesh; otherwise the hierarchy is walked a
            // second time to sum vertices.
            if (!bundleConfig.IsHaveMeshOnBundle())
            {
                return count;
            }
            foreach (var mesh in bundleConfig.GetAllMeshes())
            {
                count += mesh.vertexCount;
            }

            return count;
        }
        
        public static bool IsHaveMeshOnBundle(this BundleObjectConfig bundleConfig)
        {
            var meshes = bundleConfig.GetAllMeshes();
            if (meshes == null)
            {
                return false;
            }
            return meshes.Count > 0;
        }
        
        public static List<Mesh> GetAllMeshes(this BundleObjectConfig bundleConfig)
        {
            return bundleConfig.GetAllRenderers().GetMeshes();
        }
        
        public static List<Renderer> GetAllRenderers(this BundleObjectConfig bundleConfig)
        {
            // Passing true includes inactive children in the result.
            return bundleConfig.gameObject.GetComponentsInChildren<Renderer>(true).ToList();
        }
        
        public static List<Mesh> GetMeshes(this IEnumerable<Renderer> renderers)
        {
            var meshList = new List<Mesh>();
            foreach (var renderer in renderers)
            {
                var meshFilter = renderer.GetComponent<MeshFilter>();
                // Meshes from MeshFilters are added without a duplicate check, so a mesh shared by
                // two filters appears once per filter, while a skinned mesh is added only if not
                // already listed.
                if (meshFilter != null && meshFilter.sharedMesh != null)
                {
                    meshList.Add(meshFilter.sharedMesh);
                }
                var skinnedMeshRenderer = renderer.GetComponent<SkinnedMeshRenderer>();
                if (skinnedMeshRenderer != null && skinnedMeshRenderer.sharedMesh != null && !meshList.Contains(skinnedMeshRenderer.sharedMesh))
                {
                    meshList.Add(skinnedMeshRenderer.sharedMesh);
                }
            }
            return meshList;
        }
        #endregion


        public static int CountLines(string text)
        {
            if (string.IsNullOrEmpty(text))
                return 0;

            // Starts at 1 so text without a break counts as one line: "a\nb" gives 2, and "a\n"
            // also gives 2.
            var lineCount = 1;
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == '\n')
                    lineCount++;
            }
            return lineCount;
        }

        public static string LimitLines(string description, int maxLines)
        {
            // Keeps the first maxLines pieces and rejoins them, so "a\nb\nc" with 2 gives "a\nb";
            // a '\r' before each break stays in place.
            var lines = description.Split('\n').Take(maxLines);

            return string.Join("\n", lines);
        }
    }
}
