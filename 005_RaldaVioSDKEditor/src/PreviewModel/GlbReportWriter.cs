/*
 * Builds a plain-text summary of a GlbModelReport and saves it next to the GLB file it describes.
 * Write calls Format, which writes the fixed Scene, Textures and Materials sections and then calls
 * the Append helpers in a set order. Each helper adds its section to the same StringBuilder, so
 * the order of those calls is the order of sections in the output. A helper writes nothing when
 * its part of the report is null or empty. The class keeps no state apart from constants, so one
 * instance can write any number of reports.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    internal class GlbReportWriter
    {
        /// <summary>
        /// Appended to the GLB name without its extension, so "Avatar.glb" produces
        /// "Avatar_report.txt" in the same folder.
        /// </summary>
        private const string REPORT_FILE_SUFFIX = "_report.txt";
        /// <summary>
        /// Most renderer paths listed for one material; any beyond this are shown only as a "+N
        /// more" count.
        /// </summary>
        private const int MAX_LISTED_RENDERERS = 3;
        /// <summary>
        /// Binary megabyte divisor (1,048,576), used for the GLB file size and the image byte
        /// total.
        /// </summary>
        private const double BYTES_IN_MEGABYTE = 1024.0 * 1024.0;

        /// <summary>
        /// Returns the path of the written report. Format runs first and reads the GLB's size from
        /// disk, so the GLB should exist by then or the report shows 0 MB.
        /// </summary>
        public string Write(GlbModelReport report, string glbFilePath)
        {
            var content = Format(report, glbFilePath);
            var reportPath = Path.Combine(Path.GetDirectoryName(glbFilePath), Path.GetFileNameWithoutExtension(glbFilePath) + REPORT_FILE_SUFFIX);
            // WriteAllText replaces any existing report for the same GLB instead of appending to
            // it.
            File.WriteAllText(reportPath, content);
            return reportPath;
        }

        /// <summary>
        /// A null result prints only the one-line skip message. AppendAvatarMetadata passes null
        /// here whenever metadata.IsTPose is false.
        /// </summary>
        private void AppendTPose(StringBuilder builder, GlbTPoseResult tPose)
        {
            if (tPose == null)
            {
                builder.AppendLine("T-Pose correction: skipped for non-humanoid rig");
                return;
            }

            builder.AppendLine("T-Pose correction:");
            foreach (var correction in tPose.Corrections)
            {
                builder.AppendLine("  - " + correction);
            }

            // Changes under 1 mm are left out. A change of -0.25 prints "Lowered hips height by
            // 0.25 m", and a positive change prints "Raised".
            if (Mathf.Abs(tPose.HipsHeightChange) >= 0.001f)
            {
                builder.AppendLine($"  {(tPose.HipsHeightChange > 0f ? "Raised" : "Lowered")} hips height by {Mathf.Abs(tPose.HipsHeightChange):0.###} m to fit T-Pose arm side");
            }
        }

        /// <summary>
        /// A null result writes nothing, not even a blank separator line, so this section follows
        /// the avatar section directly.
        /// </summary>
        private void AppendSkeletonNormalize(StringBuilder builder, GlbSkeletonNormalizeResult skeletonNormalize)
        {
            if (skeletonNormalize == null)
            {
                return;
            }

            if (!skeletonNormalize.IsApplied)
            {
                builder.AppendLine("Skeleton normalize: skipped: " + skeletonNormalize.SkipReason);
                return;
            }

            builder.AppendLine($"Skeleton normalize: collapsed {skeletonNormalize.NormalizedTransformCount} inactive bone scales");
            // Unity's Vector3 inequality is approximate, so scales that only differ from one by
            // rounding noise are not printed.
            if (skeletonNormalize.RootScale != Vector3.one)
            {
                builder.AppendLine($"  Avatar root scale: {skeletonNormalize.RootScale}");
            }
        }

        private string Format(GlbModelReport report, string glbFilePath)
        {
            var builder = new StringBuilder();
            // A missing GLB is reported as 0 MB instead of throwing. A file of 3,145,728 bytes
            // shows as "3 MB".
            var fileLength = File.Exists(glbFilePath) ? new FileInfo(glbFilePath).Length : 0L;

            builder.AppendLine("GLB Preview Report: " + report.SourceName);
            builder.AppendLine($"GLB: {glbFilePath} ({fileLength / BYTES_IN_MEGABYTE:0.##} MB)");
            builder.AppendLine();

            builder.AppendLine("Scene:");
            builder.AppendLine($"  Renderers: {report.ExportedRendererCount} exported / {report.SkinnedRendererCount} skinned");
            builder.AppendLine($"  Skipped renderers: {report.SkippedRendererCount}");
            builder.AppendLine($"  Unsupported renderers: {report.UnsupportedRendererCount}");
            builder.AppendLine($"  Extra LOD renderers excluded: {report.ExtraLodRendererCount}");
            builder.AppendLine($"  Geometry: {report.VertexCount} vertices / {report.TriangleCount} triangles / {report.BlendShapeCount} blendshapes");
            builder.AppendLine();

            builder.AppendLine("Textures:");
            // Pixels are shown in millions with two decimals, so 4,194,304 pixels prints as "4.19
            // megapixels".
            builder.AppendLine($"  Predicted new textures: {report.ExpectedTextureCount} / {report.ExpectedTexturePixels / 1_000_000.0:0.00} megapixels total");
            builder.AppendLine("  Largest potential texture: " + (report.LargestExpectedTextureDescription ?? "(none)"));
            builder.AppendLine($"  Unique textures referenced: {report.ReferencedTextureCount}");
            builder.AppendLine();

            builder.AppendLine("Materials:");
            // CountMaterials walks the material list once for each support level, three passes in
            // all. Support levels not named here are not counted.
            builder.AppendLine($"  Native: {CountMaterials(report, GlbMaterialSupport.Native)} / Guessed: {CountMaterials(report, GlbMaterialSupport.Guessed)} / Unsupported: {CountMaterials(report, GlbMaterialSupport.Unsupported)}");

            // Materials are sorted by the Support enum's underlying value, highest first, then by
            // name, so the listing follows the enum's declared values.
            foreach (var material in report.Materials
                .OrderByDescending(material => material.Support)
                .ThenBy(material => material.MaterialName))
            {
                AppendMaterial(builder, material);
            }

            // The Conversions header appears only when at least one conversion exists.
            if (report.Conversions.Count > 0)
            {
                builder.AppendLine();
                builder.AppendLine("Conversions:");
                foreach (var conversion in report.Conversions.OrderBy(conversion => conversion.MaterialName))
                {
                    AppendConversion(builder, conversion);
                }
            }

            // Optional sections always appear in this order, and each helper decides on its own
            // whether to write anything.
            AppendMeshCombine(builder, report.MeshCombine);
            AppendMeshSimplify(builder, report.MeshSimplify);
            AppendTextureExports(builder, report);
            // The T-pose result goes in with the metadata because it is printed inside the avatar
            // section. When metadata is null, T-pose details never appear.
            AppendAvatarMetadata(builder, report.AvatarMetadata, report.TPose);
            AppendSkeletonNormalize(builder, report.SkeletonNormalize);

            // Warnings always come last, after every optional section.
            if (report.Warnings.Count > 0)
            {
                builder.AppendLine();
                builder.AppendLine("Warnings:");
                foreach (var warning in report.Warnings)
                {
                    builder.AppendLine("  - " + warning);
                }
            }

            return builder.ToString();
        }

        private int CountMaterials(GlbModelReport report, GlbMaterialSupport support)
        {
            return report.Materials.Count(material => material.Support == support);
        }

        private void AppendMaterial(StringBuilder builder, GlbMaterialInfo material)
        {
            builder.AppendLine();
            builder.AppendLine($"{material.Support} {material.MaterialName}: {material.ShaderName}");
            // The cutoff is shown only for Mask mode and the double-sided flag only when set,
            // giving for example "Alpha: Mask, cutoff 0.5, double-sided".
            var cutoff = material.AlphaMode == GlbAlphaMode.Mask ? $", cutoff {material.AlphaCutoff:0.###}" : String.Empty;
            var doubleSided = material.IsDoubleSided ? ", double-sided" : String.Empty;
            builder.AppendLine($"  Alpha: {material.AlphaMode}{cutoff}{doubleSided}");
            // Three cases: the texture name with its size, then the property name followed by
            // "(none)" when only the property is known, then "(none)" alone.
            var mainTexture = material.MainTextureName != null
                ? $"{material.MainTexturePropertyName} {material.MainTextureName} {material.MainTextureWidth}x{material.MainTextureHeight}"
                : material.MainTexturePropertyName != null ? material.MainTexturePropertyName + " (none)" : "(none)";
            builder.AppendLine("  Main texture: " + mainTexture);
            // Five paths "a".."e" give "a, b, c, +2 more". With three or fewer, extraRendererCount
            // is zero or negative and nothing is added. An empty list leaves "Renderers: " with
            // nothing after it.
            var rendererList = string.Join(", ", material.RendererPaths.Take(MAX_LISTED_RENDERERS));
            var extraRendererCount = material.RendererPaths.Count - MAX_LISTED_RENDERERS;
            if (extraRendererCount > 0)
            {
                rendererList += $", +{extraRendererCount} more";
            }

            builder.AppendLine("  Renderers: " + rendererList);
            foreach (var note in material.Notes)
            {
                builder.AppendLine("  - " + note);
            }
        }

        private void AppendConversion(StringBuilder builder, GlbMaterialConversion conversion)
        {
            builder.AppendLine();
            builder.AppendLine($"  {conversion.MaterialName}: {conversion.Action}");
            foreach (var detail in conversion.Details)
            {
                builder.AppendLine("  - " + detail);
            }
        }

        private void AppendMeshCombine(StringBuilder builder, GlbMeshCombineResult meshCombine)
        {
            // A result that combined no renderers is treated the same as a missing one, so no
            // header is written.
            if (meshCombine == null || meshCombine.CombinedRendererCount == 0)
            {
                return;
            }

            builder.AppendLine();
            builder.AppendLine("Mesh combine:");
            builder.AppendLine($"  Combined renderers: {meshCombine.CombinedRendererCount} / SubMeshes: {meshCombine.SubMeshCount} / Bones: {meshCombine.BoneCount}");
            builder.AppendLine($"  Geometry: {meshCombine.VertexCount} vertices / {meshCombine.TriangleCount} triangles");
            builder.AppendLine($"  Baked blendshapes: {meshCombine.BakedBlendShapeCount}");

            if (meshCombine.DisabledLodRendererCount > 0)
            {
                builder.AppendLine($"  Disabled LOD renderers: {meshCombine.DisabledLodRendererCount}");
            }

            if (meshCombine.AreTangentsRemoved)
            {
                builder.AppendLine("  Tangents removed because no combined mesh kept usable tangent data");
            }

            if (meshCombine.RemovedVertexColorRendererCount > 0)
            {
                builder.AppendLine($"  Vertex color removed from: {meshCombine.RemovedVertexColorRendererCount} renderer(s)");
            }
        }

        private void AppendTextureExports(StringBuilder builder, GlbModelReport report)
        {
            // The section is skipped only when both image statistics and per-texture exports are
            // absent. Either one alone is enough to print the header.
            if (report.ImageStatistics == null && report.TextureExports.Count == 0)
            {
                return;
            }

            builder.AppendLine();
            builder.AppendLine("Texture exports:");
            if (report.ImageStatistics != null)
            {
                var image = report.ImageStatistics;
                builder.AppendLine($"  GLB images: {image.ImageCount} / JPEG {image.JpegCount} / PNG {image.PngCount} / {image.ImageBytes / BYTES_IN_MEGABYTE:0.00} MB");
            }

            // Textures are grouped by slot and then sorted by name, so output order does not
            // depend on export order.
            foreach (var texture in report.TextureExports.OrderBy(texture => texture.Slot).ThenBy(texture => texture.TextureName))
            {
                // The arrow form appears only when either dimension changed, for example
                // "2048x2048->1024x1024". Unchanged textures show just their source size.
                var resized = texture.ExportedWidth != texture.SourceWidth || texture.ExportedHeight != texture.SourceHeight
                    ? $"{texture.SourceWidth}x{texture.SourceHeight}->{texture.ExportedWidth}x{texture.ExportedHeight}"
                    : $"{texture.SourceWidth}x{texture.SourceHeight}";
                var note = texture.IsAlphaRemoved ? " (alpha removed)" : string.Empty;
                var limit = texture.BaseColorLimitReason != null ? $", limited by {texture.BaseColorLimitReason}" : string.Empty;
                builder.AppendLine($"  {texture.Slot}: {texture.TextureName} {resized}{note}{limit}");
            }
        }

        private void AppendMeshSimplify(StringBuilder builder, GlbMeshSimplifyResult meshSimplify)
        {
            if (meshSimplify == null)
            {
                return;
            }

            builder.AppendLine();
            builder.AppendLine("Mesh simplification:");
            // When simplification was not applied, only the source and maximum triangle counts are
            // printed, and the vertex and reduction lines are left out.
            if (!meshSimplify.IsApplied)
            {
                builder.AppendLine($"  Skipped: {meshSimplify.SourceTriangleCount} triangles within max {meshSimplify.MaxTriangleCount}");
                return;
            }

            // Reduction is the fraction of triangles removed. For 10,000 -> 2,500 it is 1 - 0.25 =
            // 0.75, which the percent format prints as "75%".
            var reduction = 1f - (float)meshSimplify.ResultTriangleCount / meshSimplify.SourceTriangleCount;
            builder.AppendLine($"  Triangles: {meshSimplify.SourceTriangleCount} -> {meshSimplify.ResultTriangleCount} ({reduction:0.#%} reduced, max {meshSimplify.MaxTriangleCount})");
            builder.AppendLine($"  Vertices: {meshSimplify.SourceVertexCount} -> {meshSimplify.ResultVertexCount}");
            if (meshSimplify.IsReductionLimited)
            {
                // Printed only when IsReductionLimited is set. MaxReduction is shown as its
                // default string form.
                builder.AppendLine($"  Reduction still exceeds {meshSimplify.MaxReduction}");
            }
        }

        private void AppendAvatarMetadata(StringBuilder builder, GlbAvatarMetadata metadata, GlbTPoseResult tPose)
        {
            if (metadata == null)
            {
                return;
            }

            builder.AppendLine();
            builder.AppendLine("Avatar metadata:");
            if (metadata.HasBounds)
            {
                // Bounds size is the full width, height and depth, each rounded to three decimals
                // and labelled in metres.
                var size = metadata.Bounds.size;
                builder.AppendLine($"  Bounds: {size.x:0.###} x {size.y:0.###} x {size.z:0.###} m");
            }

            var rig = metadata.Rig;
            if (rig.IsHumanoid)
            {
                // Shows the total bone count next to how many of those bones are flagged as
                // required. This costs a second pass over the bone list.
                builder.AppendLine($"  Humanoid rig: {rig.Bones.Count} bones ({rig.Bones.Count(bone => bone.IsRequired)} required)");
                AppendTPose(builder, metadata.IsTPose ? tPose : null);
            }
            else
            {
                // An invalid rig lists each recorded issue, and no T-pose line is written for it.
                builder.AppendLine("  Rig: not a valid humanoid setup");
                foreach (var issue in rig.Issues)
                {
                    builder.AppendLine("  - " + issue);
                }
            }
        }
    }
}
