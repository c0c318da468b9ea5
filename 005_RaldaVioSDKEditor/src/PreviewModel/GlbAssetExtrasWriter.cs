/*
 * Hooks the exporter's after-scene-export event and, once the glTF root exists, writes a compact
 * avatar object under a fixed key in the root asset.extras. Its data comes from whatever the
 * collector's Metadata holds when the event fires, so the collector must already have processed
 * the export copy. Humanoid bone names are mapped to the glTF node indices the exporter assigned.
 * The rig is reported as humanoid only when no issue remains after that mapping.
 */
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

using UnityEngine;

using UnityGLTF;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    /// <summary>
    /// Adds compact avatar metadata to the glTF root <c>asset.extras</c>.
    /// </summary>
    internal class GlbAssetExtrasWriter : IExportContextConfigurator
    {
        private const string DORRANIX_EXTRAS_KEY = "dorranixAvatar";
        private const int EXTRAS_FORMAT_VERSION = 0;
        private const string RIG_HUMANOID = "humanoid";
        private const string RIG_NONE = "none";
        private const string REST_POSE_ORIGINAL = "original";
        private const string REST_POSE_T = "T";
        private const int POSITION_DECIMALS = 4;

        private readonly GlbAvatarMetadataCollector _metadataCollector;

        public GlbAssetExtrasWriter(GlbAvatarMetadataCollector metadataCollector)
        {
            _metadataCollector = metadataCollector;
        }

        public void Configure(GLTFSettings settings, ExportContext context)
        {
            context.AfterSceneExport += OnAfterSceneExport;
        }

        private void OnAfterSceneExport(GLTFSceneExporter exporter, GLTF.Schema.GLTFRoot gltfRoot)
        {
            // Reusing an existing JObject keeps extras written by other export steps. Extras of
            // any other type are replaced.
            JObject extras = gltfRoot.Asset.Extras as JObject ?? new JObject();
            extras[DORRANIX_EXTRAS_KEY] = CreateAvatarData(exporter, _metadataCollector.Metadata);
            gltfRoot.Asset.Extras = extras;
        }

        private JObject CreateAvatarData(GLTFSceneExporter exporter, GlbAvatarMetadata metadata)
        {
            // The list is copied so that missing-node issues added during bone mapping do not
            // change the collector's own rig issue list.
            List<string> exportIssues = new List<string>(metadata.Rig.Issues);
            JObject humanoidBones = metadata.Rig.IsHumanoid
                ? CreateHumanoidBones(exporter, metadata.Rig, exportIssues)
                : null;
            // A single issue downgrades the result. For example, a required bone whose node index
            // is -1 adds one issue, and the rig becomes "none" with an issues array.
            bool isHumanoid = exportIssues.Count == 0;

            JObject avatarData = new JObject
            {
                ["version"] = EXTRAS_FORMAT_VERSION,
                ["type"] = "avatar",
                ["rig"] = isHumanoid
                    ? RIG_HUMANOID
                    : RIG_NONE
            };

            if (!isHumanoid)
            {
                avatarData["issues"] = new JArray(exportIssues);
            }

            // "T" is written only for a humanoid result, so a T-posed copy that fails node mapping
            // still reports "original".
            avatarData["restPose"] = metadata.IsTPose && isHumanoid
                ? REST_POSE_T
                : REST_POSE_ORIGINAL;
            avatarData["areBonesNormalized"] = metadata.AreBonesNormalized;

            if (metadata.HasBounds)
            {
                // Height is the Y extent of the bounds in the export copy's scene units.
                avatarData["height"] = Round(metadata.Bounds.size.y);
                avatarData["bounds"] = CreateBounds(metadata.Bounds);
            }

            if (isHumanoid)
            {
                avatarData["humanoid"] = humanoidBones;
            }

            return avatarData;
        }

        private JObject CreateHumanoidBones(
            GLTFSceneExporter exporter,
            GlbRigCheckResult rig,
            List<string> rigIssues)
        {
            JObject bones = new JObject();
            foreach (GlbHumanoidBone humanoidBone in rig.Bones)
            {
                // A negative index means the transform is not an exported node. An optional bone
                // missing this way is skipped silently, while a required one adds an issue and a
                // warning.
                int nodeIndex = exporter.GetTransformIndex(humanoidBone.Transform);
                if (nodeIndex < 0)
                {
                    if (humanoidBone.IsRequired)
                    {
                        string issue = string.Format(
                            "Required humanoid exporter node '{0}' was not found for bone '{1}'.",
                            humanoidBone.Bone,
                            humanoidBone.Transform.name);
                        rigIssues.Add(issue);
                        Debug.LogWarning("Could not find humanoid exporter node: " + issue);
                    }

                    continue;
                }

                string boneName = humanoidBone.Bone.ToString();
                // The first letter of the enum name is lowered, so LeftUpperArm becomes the key
                // leftUpperArm. The value is the glTF node index.
                string camelCaseBoneName = char.ToLowerInvariant(boneName[0]) + boneName.Substring(1);
                bones[camelCaseBoneName] = nodeIndex;
            }

            return bones;
        }

        private JObject CreateBounds(Bounds bounds)
        {
            JObject result = new JObject();
            // X is negated and the ends are swapped so that min stays below max. Unity x in [-0.2,
            // 0.5] is written as boundsMin x -0.5 and boundsMax x 0.2.
            result["boundsMin"] = new JArray(
                Round(-bounds.max.x),
                Round(bounds.min.y),
                Round(bounds.min.z));
            result["boundsMax"] = new JArray(
                Round(-bounds.min.x),
                Round(bounds.max.y),
                Round(bounds.max.z));
            return result;
        }

        private double Round(float value)
        {
            // The value is rounded in double precision to four decimals, so 1.23456 becomes
            // 1.2346.
            return System.Math.Round((double)value, POSITION_DECIMALS);
        }
    }
}
