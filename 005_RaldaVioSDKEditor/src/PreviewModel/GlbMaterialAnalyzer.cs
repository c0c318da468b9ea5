/*
 * Analyzes a model hierarchy in the editor and builds a GlbModelReport that predicts how its
 * renderers and materials will come through a GLB export. Analyze walks every renderer under the
 * root and drops those without a source mesh or rejected by the renderer filter. For each kept
 * renderer it adds mesh counts to the report and analyzes each distinct material once, caching the
 * result per material. The per-material pass sorts the shader into a support level, infers the
 * alpha mode, and attaches warning notes. It also gathers two texture sets: every texture a
 * material holds, and the smaller set the export is expected to use.
 */
namespace RaldaVio.SDK.Editor.PreviewModel
{
    internal class GlbMaterialAnalyzer
    {
        /// <summary>
        /// Exact shader names, compared with ordinal equality, whose materials GetSupport classes
        /// as Native.
        /// </summary>
        readonly string[] _nativeShaderNames = { "VERTEXLIT_CUTOUT", "VERTEXLIT", "UNLIT_CUTOUT", "UNLIT", "PARALLAX", "PARALLAX_CUTOUT", "LEGACY_CUTOUT", "DIFFUSE_FAST", "Transparent/Diffuse", "Diffuse" };

        /// <summary>
        /// Ordinal shader-name prefixes that also mark a shader as Native, so any shader name
        /// starting with one of these matches.
        /// </summary>
        readonly string[] _nativeShaderPrefixes = { "Mobile/", "Legacy Shaders/", "Particles/" };

        /// <summary>
        /// Checked in order, and the first property the material declares is taken as the main
        /// texture. It counts even if the slot holds no texture.
        /// </summary>
        readonly string[] _mainTexturePropertyNames = { "_BaseMap", "_MainTex", "_TEX", "_Texture" };

        /// <summary>
        /// The first declared one supplies the main color for the white-diffuse check. Declaring
        /// any of them is enough for a Guessed support level.
        /// </summary>
        readonly string[] _mainColorPropertyNames = { "_BaseColor", "_Color" };

        readonly string[] _alphaCutoffPropertyNames = { "_Cutoff", "_AlphaCutoff", "_CUTOFF" };

        /// <summary>
        /// Upper bound for either main texture side before a memory note is added. For example,
        /// 4096x1024 triggers the note and 2048x2048 does not.
        /// </summary>
        const int MAX_TEXTURE_SIZE = 2048;

        /// <summary>
        /// Matches Unity's AlphaTest queue. A material with exactly this queue is treated as Mask,
        /// which is why AddNotes' ranges for Opaque materials start above it.
        /// </summary>
        const int ALPHA_TEST_RENDER_QUEUE = 2450;

        const int TRANSPARENT_RENDER_QUEUE = 3000;

        const float DEFAULT_ALPHA_CUTOFF = 0.5f;

        /// <summary>
        /// Decides which renderers belong to the export. Renderers it rejects are counted as
        /// skipped and contribute nothing else.
        /// </summary>
        readonly GlbRendererFilter _rendererFilter = new GlbRendererFilter();

        /// <summary>
        /// Returns a fresh report per call. Materials shared across renderers appear once, with
        /// every path that uses them.
        /// </summary>
        public GlbModelReport Analyze(UnityEngine.GameObject root)
        {
            GlbModelReport report = new GlbModelReport { SourceName = root.name };

            // Cache of per-material results, so AnalyzeMaterial and the texture collection run
            // once per distinct material, however many slots reference it.
            System.Collections.Generic.Dictionary<UnityEngine.Material, GlbMaterialInfo> materials = new System.Collections.Generic.Dictionary<UnityEngine.Material, GlbMaterialInfo>();
            System.Collections.Generic.HashSet<UnityEngine.Texture> referencedTextures = new System.Collections.Generic.HashSet<UnityEngine.Texture>();
            System.Collections.Generic.HashSet<UnityEngine.Texture> expectedTextures = new System.Collections.Generic.HashSet<UnityEngine.Texture>();
            // Computed up front from all LOD groups under the root, so each renderer can be looked
            // up in the loop.
            System.Collections.Generic.HashSet<UnityEngine.Renderer> extraLodRenderers = CollectExtraLodRenderers(root);
            // Inactive objects are included, so disabled renderers are still counted, subject to
            // the filter below.
            UnityEngine.Renderer[] renderers = root.GetComponentsInChildren<UnityEngine.Renderer>(includeInactive: true);

            for (int rendererIndex = 0; rendererIndex < renderers.Length; rendererIndex++)
            {
                UnityEngine.Renderer renderer = renderers[rendererIndex];

                // A renderer with no source mesh is counted only as unsupported. It is never
                // passed to the export filter, so it cannot also be counted as skipped.
                if (!RaldaVio.SDK.Editor.Helpers.AvatarFallbackRendererHelper.TryGetSourceMesh(renderer, out UnityEngine.Mesh mesh))
                {
                    report.UnsupportedRendererCount++;
                    continue;
                }

                UnityEngine.Material[] sharedMaterials = renderer.sharedMaterials;

                if (!_rendererFilter.IsExported(renderer, root.transform))
                {
                    report.SkippedRendererCount++;
                    continue;
                }

                string rendererPath = GetRelativePath(renderer.transform, root.transform);

                AddMeshStatistics(report, renderer, mesh);

                // Extra LOD renderers are still exported and counted in the mesh totals; this only
                // tallies how many of them there are.
                if (extraLodRenderers.Contains(renderer))
                    report.ExtraLodRendererCount++;

                // For example, 3 materials on a 2-section mesh produce a warning. The loop below
                // still analyzes all 3 materials.
                if (mesh.subMeshCount != sharedMaterials.Length)
                    report.Warnings.Add(string.Format("{0} has {1} materials but {2} mesh sections; the extra materials were not found for preview.", rendererPath, sharedMaterials.Length, mesh.subMeshCount));

                for (int materialIndex = 0; materialIndex < sharedMaterials.Length; materialIndex++)
                {
                    UnityEngine.Material material = sharedMaterials[materialIndex];

                    if (material == null)
                    {
                        report.Warnings.Add(rendererPath + " has an empty material slot.");
                        continue;
                    }

                    // On first sight of a material its textures go into both sets. The sets
                    // themselves also deduplicate textures shared between different materials.
                    if (!materials.TryGetValue(material, out GlbMaterialInfo info))
                    {
                        info = AnalyzeMaterial(material);
                        materials.Add(material, info);

                        CollectReferencedTextures(material, referencedTextures);
                        CollectExpectedTextures(material, expectedTextures);
                    }

                    // Keeps each path once, so a renderer using the same material in two slots is
                    // listed a single time.
                    if (info.RendererPaths.Contains(rendererPath) == false)
                        info.RendererPaths.Add(rendererPath);
                }
            }

            // Copies the cached results only after every renderer has added its paths.
            report.Materials.AddRange(materials.Values);

            AddTextureStatistics(report, referencedTextures, expectedTextures);

            return report;
        }

        /// <summary>
        /// Updates the renderer, vertex, triangle, skinned and blend shape totals for one exported
        /// renderer.
        /// </summary>
        void AddMeshStatistics(GlbModelReport report, UnityEngine.Renderer renderer, UnityEngine.Mesh mesh)
        {
            report.ExportedRendererCount++;
            report.VertexCount += mesh.vertexCount;

            for (int subMeshIndex = 0; subMeshIndex < mesh.subMeshCount; subMeshIndex++)
            {
                // Only triangle sections count. Line, point and quad sections add nothing to
                // TriangleCount.
                if (mesh.GetTopology(subMeshIndex) != UnityEngine.MeshTopology.Triangles)
                    continue;

                // Integer division of the index count. For example, 36 indices give 12 triangles.
                report.TriangleCount += (int)(mesh.GetIndexCount(subMeshIndex) / 3u);
            }

            if (renderer is UnityEngine.SkinnedMeshRenderer)
                report.SkinnedRendererCount++;

            report.BlendShapeCount += mesh.blendShapeCount;
        }

        /// <summary>
        /// Adds every non-null texture assigned to any texture property of the material, whether or
        /// not the export would use it.
        /// </summary>
        void CollectReferencedTextures(UnityEngine.Material material, System.Collections.Generic.HashSet<UnityEngine.Texture> textures)
        {
            string[] propertyNames = material.GetTexturePropertyNames();

            for (int propertyIndex = 0; propertyIndex < propertyNames.Length; propertyIndex++)
                AddTexture(material, propertyNames[propertyIndex], textures);
        }

        /// <summary>
        /// Adds only the textures the export is expected to carry. The main texture and occlusion
        /// map are always considered, the normal map only with a normal keyword, and the emission
        /// map only when emission counts as exported. The metallic and specular gloss maps are
        /// skipped for unlit exports and for materials lacking metallic-roughness properties.
        /// </summary>
        void CollectExpectedTextures(UnityEngine.Material material, System.Collections.Generic.HashSet<UnityEngine.Texture> textures)
        {
            string mainTextureProperty = System.Linq.Enumerable.FirstOrDefault(_mainTexturePropertyNames, material.HasProperty);

            if (mainTextureProperty != null)
                AddTexture(material, mainTextureProperty, textures);

            if (material.IsKeywordEnabled("_NORMALMAP") || material.IsKeywordEnabled("_BUMPMAP"))
                AddTexture(material, "_BumpMap", textures);

            AddTexture(material, "_OcclusionMap", textures);

            if (IsEmissionExported(material))
                AddTexture(material, "_EmissionMap", textures);

            // A null shader yields an empty name here, which is never treated as unlit.
            if (IsExportedAsUnlit(material.shader != null ? material.shader.name : string.Empty))
                return;

            if (!HasMetallicRoughnessProperties(material))
                return;

            AddTexture(material, "_MetallicGlossMap", textures);
            AddTexture(material, "_SpecGlossMap", textures);
        }

        /// <summary>
        /// Silently ignores properties the material does not declare and slots that are empty.
        /// </summary>
        void AddTexture(UnityEngine.Material material, string propertyName, System.Collections.Generic.HashSet<UnityEngine.Texture> textures)
        {
            if (!material.HasProperty(propertyName))
                return;

            UnityEngine.Texture texture = material.GetTexture(propertyName);

            if (texture != null)
                textures.Add(texture);
        }

        /// <summary>
        /// The referenced count covers all assigned textures. Pixel totals and the largest-texture
        /// description come only from the expected set.
        /// </summary>
        void AddTextureStatistics(GlbModelReport report, System.Collections.Generic.HashSet<UnityEngine.Texture> referencedTextures, System.Collections.Generic.HashSet<UnityEngine.Texture> expectedTextures)
        {
            report.ReferencedTextureCount = referencedTextures.Count;
            report.ExpectedTextureCount = expectedTextures.Count;
            // Each width times height is computed as a long, so large textures and their sum
            // cannot overflow int.
            report.ExpectedTexturePixels = System.Linq.Enumerable.Sum(expectedTextures, texture => (long)texture.width * (long)texture.height);

            // Picks a texture with the largest pixel area. With no expected textures the
            // description is left unset.
            UnityEngine.Texture largestTexture = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OrderByDescending(expectedTextures, texture => (long)texture.width * (long)texture.height));

            if (largestTexture != null)
                report.LargestExpectedTextureDescription = string.Format("{0} ({1}x{2})", largestTexture.name, largestTexture.width, largestTexture.height);
        }

        /// <summary>
        /// Returns renderers that appear in LOD 1 or later but not in LOD 0. For example, with LOD0
        /// {A} and LOD1 {A, B}, only B is returned. Null entries and groups with no LODs are
        /// ignored.
        /// </summary>
        System.Collections.Generic.HashSet<UnityEngine.Renderer> CollectExtraLodRenderers(UnityEngine.GameObject root)
        {
            System.Collections.Generic.HashSet<UnityEngine.Renderer> extraRenderers = new System.Collections.Generic.HashSet<UnityEngine.Renderer>();
            UnityEngine.LODGroup[] lodGroups = root.GetComponentsInChildren<UnityEngine.LODGroup>(includeInactive: true);

            for (int groupIndex = 0; groupIndex < lodGroups.Length; groupIndex++)
            {
                UnityEngine.LOD[] lodArray = lodGroups[groupIndex].GetLODs();

                if (lodArray.Length == 0)
                    continue;

                System.Collections.Generic.HashSet<UnityEngine.Renderer> primaryRenderers = new System.Collections.Generic.HashSet<UnityEngine.Renderer>(System.Linq.Enumerable.Where(lodArray[0].renderers, renderer => renderer != null));

                for (int lodIndex = 1; lodIndex < lodArray.Length; lodIndex++)
                {
                    UnityEngine.Renderer[] renderers = lodArray[lodIndex].renderers;

                    for (int rendererIndex = 0; rendererIndex < renderers.Length; rendererIndex++)
                    {
                        UnityEngine.Renderer renderer = renderers[rendererIndex];

                        if (renderer == null || primaryRenderers.Contains(renderer))
                            continue;

                        extraRenderers.Add(renderer);
                    }
                }
            }

            return extraRenderers;
        }

        /// <summary>
        /// Builds a slash-joined name path from just below the root down to the target. For
        /// example, root/Body/Head gives "Body/Head". When the target is the root itself, the
        /// root's own name is returned.
        /// </summary>
        string GetRelativePath(UnityEngine.Transform target, UnityEngine.Transform root)
        {
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            UnityEngine.Transform current = target;

            // If the target is not under the root, the walk stops at the top of the hierarchy
            // instead.
            while (current != null && current != root)
            {
                names.Add(current.name);
                current = current.parent;
            }

            if (names.Count == 0)
                return root.name;

            names.Reverse();

            return string.Join("/", names);
        }

        /// <summary>
        /// True only when the property exists and currently holds a texture.
        /// </summary>
        bool HasTexture(UnityEngine.Material material, string propertyName)
        {
            if (!material.HasProperty(propertyName))
                return false;

            return material.GetTexture(propertyName) != null;
        }

        /// <summary>
        /// Fills the material report in a fixed order. The alpha mode and main texture are set
        /// first, because GetSupport and AddNotes read them from info.
        /// </summary>
        public GlbMaterialInfo AnalyzeMaterial(UnityEngine.Material material)
        {
            GlbMaterialInfo info = new GlbMaterialInfo
            {
                MaterialName = material.name,
                ShaderName = material.shader != null ? material.shader.name : string.Empty,
                AlphaMode = GetAlphaMode(material, out string alphaReason),
                DeclaredAlphaReason = alphaReason,
                IsDoubleSided = material.HasProperty("_Cull") && UnityEngine.Mathf.Approximately(material.GetFloat("_Cull"), (float)UnityEngine.Rendering.CullMode.Off),
                MainTexturePropertyName = System.Linq.Enumerable.FirstOrDefault(_mainTexturePropertyNames, material.HasProperty)
            };

            // Width and height stay at their defaults when no main texture is assigned, so the
            // size note in AddNotes does not fire.
            UnityEngine.Texture mainTexture = info.MainTexturePropertyName != null ? material.GetTexture(info.MainTexturePropertyName) : null;
            if (mainTexture != null)
            {
                info.MainTextureName = mainTexture.name;
                info.MainTextureWidth = mainTexture.width;
                info.MainTextureHeight = mainTexture.height;
            }

            // The cutoff is read only for Mask materials and is otherwise left untouched.
            if (info.AlphaMode == GlbAlphaMode.Mask)
                info.AlphaCutoff = GetAlphaCutoff(material);

            info.Support = GetSupport(material, info);
            AddNotes(info, material, mainTexture);

            return info;
        }

        /// <summary>
        /// Returns Mask or Blend from the _Mode property first, then the alpha-test keyword, then
        /// the render queue, and Opaque otherwise. The reason is overwritten before each check, so
        /// it names the check that decided. For example, a material with no _Mode, no keyword and
        /// queue 2450 gets Mask with the reason "renderQueue 2450".
        /// </summary>
        GlbAlphaMode GetAlphaMode(UnityEngine.Material material, out string reason)
        {
            // _Mode is cast to an int, and the name of that enum value is compared below. A value
            // with no matching name matches none of the strings and falls through.
            string blendMode = material.HasProperty("_Mode") ? ((RaldaVio.AvatarTransfer.Contract.MaterialRenderMode)(int)material.GetFloat("_Mode")).ToString() : string.Empty;
            reason = "_Mode " + blendMode;

            if (blendMode == "Cutout")
                return GlbAlphaMode.Mask;

            if (blendMode == "Transparent" || blendMode == "Fade")
                return GlbAlphaMode.Blend;

            string keyword = UnityEngine.Rendering.GraphicsSettings.currentRenderPipeline != null ? "_ALPHATEST_ON" : "_ALPHATEST_ON";

            reason = keyword;
            if (material.IsKeywordEnabled(keyword))
                return GlbAlphaMode.Mask;

            reason = "renderQueue " + material.renderQueue;
            if (material.renderQueue == ALPHA_TEST_RENDER_QUEUE)
                return GlbAlphaMode.Mask;

            return GlbAlphaMode.Opaque;
        }

        /// <summary>
        /// Returns the first declared cutoff property's value, or 0.5 when the material declares
        /// none of them.
        /// </summary>
        float GetAlphaCutoff(UnityEngine.Material material)
        {
            string propertyName = System.Linq.Enumerable.FirstOrDefault(_alphaCutoffPropertyNames, material.HasProperty);

            if (propertyName == null)
                return DEFAULT_ALPHA_CUTOFF;

            return material.GetFloat(propertyName);
        }

        /// <summary>
        /// Notes are appended in a fixed order: unlit export, support level, render queue, diffuse,
        /// texture size, normal map, emission and transparency.
        /// </summary>
        void AddNotes(GlbMaterialInfo info, UnityEngine.Material material, UnityEngine.Texture mainTexture)
        {
            bool unlit = IsExportedAsUnlit(info.ShaderName);

            if (unlit)
                info.Notes.Add("This material has a specific type that is not supported, so it was exported as unlit: MToon, VRMC_materialsMToon, KHR_materials_unlit");

            switch (info.Support)
            {
                case GlbMaterialSupport.Guessed:
                    if (unlit == false)
                    {
                        if (HasMetallicRoughnessProperties(material))
                            info.Notes.Add("This material contains metallic or smoothness properties, so it was exported using the metallic-roughness workflow.");
                        else
                            info.Notes.Add("This material has no metallic or smoothness properties, so default values were used for the metallic-roughness workflow.");
                    }

                    info.Notes.Add("This material uses a specific type that is not supported and may not convert correctly. See the error log below");
                    break;

                case GlbMaterialSupport.Unsupported:
                    info.Notes.Add("This material is not supported. See the error log below");
                    break;
            }

            // Only Opaque materials get queue notes. Queue 3000 or above gets the blend-mode note,
            // 2451 to 2999 gets the other, and 2450 never reaches here because it already yields
            // Mask.
            if (info.AlphaMode == GlbAlphaMode.Opaque)
            {
                if (material.renderQueue >= TRANSPARENT_RENDER_QUEUE)
                    info.Notes.Add(string.Format("This material has a non-standard rendering order ({0}), so the blend mode manipulation may not work properly.", material.renderQueue));
                else if (material.renderQueue > ALPHA_TEST_RENDER_QUEUE)
                    info.Notes.Add(string.Format("This material has a non-standard rendering order ({0}), so the hair accessory comb process may not work well.", material.renderQueue));
            }

            // GetMainColor falls back to white, so a material with neither a main texture nor a
            // color property also gets this note. Alpha is ignored in the white check.
            if (info.Support != GlbMaterialSupport.Unsupported && mainTexture == null && IsWhite(GetMainColor(material)))
                info.Notes.Add("The diffuse is not set appropriately, so the hair accessory comb process may not work well.");

            if (info.MainTextureWidth > MAX_TEXTURE_SIZE || info.MainTextureHeight > MAX_TEXTURE_SIZE)
                info.Notes.Add(string.Format("This uses a {0}x{1} diffuse, which may increase the memory requirements of the client computer (up to {2}x{2} suggested).", info.MainTextureWidth, info.MainTextureHeight, MAX_TEXTURE_SIZE));

            if (HasTexture(material, "_BumpMap") && !material.IsKeywordEnabled("_NORMALMAP") && !material.IsKeywordEnabled("_BUMPMAP"))
                info.Notes.Add("This material has a normal map, but normal mapping is not enabled, so the normal map may not be used.");

            if (HasTexture(material, "_EmissionMap") && !IsEmissionExported(material))
                info.Notes.Add("This material has something similar to self-illumination, but it was not set up for self-illumination, so the process may not work well.");

            if (info.AlphaMode == GlbAlphaMode.Blend)
                info.Notes.Add("The substance has a transparent texture, so hair and accessory comb processing may not work properly.");
        }

        bool IsWhite(UnityEngine.Color color)
        {
            return UnityEngine.Mathf.Approximately(color.r, 1f) && UnityEngine.Mathf.Approximately(color.g, 1f) && UnityEngine.Mathf.Approximately(color.b, 1f);
        }

        /// <summary>
        /// Native when the shader is listed or prefixed. Guessed when a main texture or main color
        /// property is merely declared. Unsupported otherwise.
        /// </summary>
        GlbMaterialSupport GetSupport(UnityEngine.Material material, GlbMaterialInfo info)
        {
            if (IsNativeShader(info.ShaderName))
                return GlbMaterialSupport.Native;

            if (info.MainTexturePropertyName != null)
                return GlbMaterialSupport.Guessed;

            if (System.Linq.Enumerable.Any(_mainColorPropertyNames, material.HasProperty))
                return GlbMaterialSupport.Guessed;

            return GlbMaterialSupport.Unsupported;
        }

        bool IsNativeShader(string shaderName)
        {
            if (System.Linq.Enumerable.Contains(_nativeShaderNames, shaderName))
                return true;

            return System.Linq.Enumerable.Any(_nativeShaderPrefixes, prefix => shaderName.StartsWith(prefix, System.StringComparison.Ordinal));
        }

        /// <summary>
        /// Matches any shader name containing "mtoon" in any letter case, or exactly "VRM10/Unlit".
        /// </summary>
        bool IsExportedAsUnlit(string shaderName)
        {
            if (shaderName.ToLowerInvariant().Contains("mtoon"))
                return true;

            return shaderName == "VRM10/Unlit";
        }

        /// <summary>
        /// Either emission keyword counts, and so does merely declaring an emission color or factor
        /// property, even with the keywords off.
        /// </summary>
        bool IsEmissionExported(UnityEngine.Material material)
        {
            if (material.IsKeywordEnabled("_EMISSION"))
                return true;

            if (material.IsKeywordEnabled("_EMISSIVE"))
                return true;

            if (material.HasProperty("_EmissionColor"))
                return true;

            if (material.HasProperty("_EmissiveColor"))
                return true;

            return material.HasProperty("_EmissiveFactor");
        }

        /// <summary>
        /// Requires both a metallic property and at least one gloss, smoothness or roughness
        /// property. A metallic property alone returns false.
        /// </summary>
        bool HasMetallicRoughnessProperties(UnityEngine.Material material)
        {
            bool hasMetallic = material.HasProperty("_Metallic") || material.HasProperty("_MetallicFactor") || material.HasProperty("_Metalness");

            if (!hasMetallic)
                return false;

            if (material.HasProperty("_MetallicGlossMap"))
                return true;

            if (material.HasProperty("_Smoothness"))
                return true;

            if (material.HasProperty("_Glossiness"))
                return true;
            
            if (material.HasProperty("_Gloss"))
                return true;
            
            if (material.HasProperty("_Roughness"))
                return true;

            if (material.HasProperty("_GlossMapScale"))
                return true;

            if (material.HasProperty("_SpecGlossMap"))
                return true;

            return material.HasProperty("_RoughnessFactor");
        }

        /// <summary>
        /// Reads the first declared main color property, or returns white when none is declared.
        /// </summary>
        UnityEngine.Color GetMainColor(UnityEngine.Material material)
        {
            string propertyName = System.Linq.Enumerable.FirstOrDefault(_mainColorPropertyNames, material.HasProperty);

            return propertyName != null ? material.GetColor(propertyName) : UnityEngine.Color.white;
        }
    }
}
