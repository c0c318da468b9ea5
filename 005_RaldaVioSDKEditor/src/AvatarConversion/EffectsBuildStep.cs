/*
 * Rebuilds trail renderers, line renderers and audio sources on an imported avatar from the
 * effects section of a transfer package. Execute walks the three lists in turn and resolves each
 * entry's path to a Transform through a resolver built on the context's transforms. An entry whose
 * path does not resolve is recorded and skipped, and the step carries on. Each found target gets a
 * new component whose settings are copied from the data, with materials and clips looked up by id
 * in the context's dictionaries. Counts and skipped paths go to the import report at the end.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TrailRendererData = RaldaVio.AvatarTransfer.Contract.TrailRendererData;
using LineRendererData = RaldaVio.AvatarTransfer.Contract.LineRendererData;
using AudioSourceData = RaldaVio.AvatarTransfer.Contract.AudioSourceData;
using RendererData = RaldaVio.AvatarTransfer.Contract.EffectRendererData;
using EffectsData = RaldaVio.AvatarTransfer.Contract.ExportEffectsPackage;
using ContractConverter = RaldaVio.AvatarTransfer.Contract.ContractConverter;
using RolloffModeData = RaldaVio.AvatarTransfer.Contract.AudioRolloffType;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class EffectsBuildStep : IImportStep
    {
        public string ProgressText => "Building effects...";

        public void Execute(ImportContext context)
        {
            EffectsData package = context.Package.Effects;
            var resolver = new ExportedReferenceResolver(context.Transforms);
            // Collects unresolved paths in the order they are met. Duplicates are kept, so a
            // missing path used by two effects is listed and counted twice in the warning.
            var missingObjects = new List<string>();

            // These counters rise only for entries whose target was found, so they can be lower
            // than the list sizes.
            int trailCount = 0;
            int lineCount = 0;
            int audioCount = 0;

            foreach (TrailRendererData trail in package.TrailRenderers)
            {
                var transform = FindOrReport(resolver, trail.Path, missingObjects);
                if (transform == null)
                    continue;

                AddTrail(transform.gameObject, trail, context.Materials);
                trailCount++;
            }

            foreach (LineRendererData line in package.LineRenderers)
            {
                var transform = FindOrReport(resolver, line.Path, missingObjects);
                if (transform == null)
                    continue;

                AddLine(transform.gameObject, line, context.Materials);
                lineCount++;
            }

            foreach (AudioSourceData audioSource in package.AudioSources)
            {
                var transform = FindOrReport(resolver, audioSource.Path, missingObjects);
                if (transform == null)
                    continue;

                AddAudioSource(transform.gameObject, audioSource, context.AudioClips);
                audioCount++;
            }

            // The summary is written only when at least one component was created. For example, 0
            // trails, 2 lines and 0 audio sources still report all three counts.
            if (trailCount + lineCount + audioCount > 0)
            {
                context.Report.AddLine($"Recreated {trailCount} trail renderers, {lineCount} line renderers and {audioCount} audio sources.");
            }

            if (missingObjects.Count > 0)
            {
                // Lists every unresolved path joined by commas. For example, missing paths "A/B"
                // and "C" give "Skipped 2 missing effect targets: A/B, C".
                context.Report.AddWarning($"Skipped {missingObjects.Count} missing effect targets: {string.Join(", ", missingObjects)}");
            }
        }

        /// <summary>
        /// Records the path in missingObjects as a side effect when the lookup returns null, so
        /// each caller needs only a null check to skip the entry.
        /// </summary>
        private Transform FindOrReport(ExportedReferenceResolver references, string path, List<string> missingObjects)
        {
            var result = references.FindTransform(path);
            if (result == null)
                missingObjects.Add(path);

            return result;
        }

        private void AddTrail(GameObject gameObject, TrailRendererData data, IReadOnlyDictionary<string, Material> materials)
        {
            var trailRenderer = gameObject.AddComponent<TrailRenderer>();
            // Shared renderer settings, including materials, are applied first, then the
            // trail-specific fields.
            ApplyRendererData(trailRenderer, data, materials);
            trailRenderer.time = data.Time;
            trailRenderer.minVertexDistance = data.MinVertexDistance;
            trailRenderer.emitting = data.Emitting;
            trailRenderer.widthMultiplier = data.WidthMultiplier;
            trailRenderer.widthCurve = ContractConverter.ToAnimationCurve(data.WidthCurve);
            trailRenderer.colorGradient = ContractConverter.ToGradient(data.ColorGradient);
            trailRenderer.numCornerVertices = data.CornerVertexCount;
            trailRenderer.numCapVertices = data.CapVertexCount;
            // Alignment and TextureMode are cast straight to Unity enums, so the contract's
            // numeric values must line up with LineAlignment and LineTextureMode.
            trailRenderer.alignment = (LineAlignment)data.Alignment;
            trailRenderer.textureMode = (LineTextureMode)data.TextureMode;
            trailRenderer.textureScale = ContractConverter.ToVector2(data.TextureScale);
            trailRenderer.generateLightingData = data.GenerateLightingData;
        }

        private void AddLine(GameObject gameObject, LineRendererData data, IReadOnlyDictionary<string, Material> materials)
        {
            var lineRenderer = gameObject.AddComponent<LineRenderer>();
            ApplyRendererData(lineRenderer, data, materials);
            lineRenderer.useWorldSpace = data.UseWorldSpace;
            lineRenderer.loop = data.Loop;
            // positionCount is set to the list size before SetPositions, so the converted array,
            // kept in the same order, fills the line exactly. An empty list gives a line with no
            // points.
            lineRenderer.positionCount = data.Positions.Count;
            lineRenderer.SetPositions(data.Positions.Select(position => ContractConverter.ToVector3(position)).ToArray());
            lineRenderer.widthMultiplier = data.WidthMultiplier;
            lineRenderer.widthCurve = ContractConverter.ToAnimationCurve(data.WidthCurve);
            lineRenderer.colorGradient = ContractConverter.ToGradient(data.ColorGradient);
            lineRenderer.numCornerVertices = data.CornerVertexCount;
            lineRenderer.numCapVertices = data.CapVertexCount;
            lineRenderer.alignment = (LineAlignment)data.Alignment;
            lineRenderer.textureMode = (LineTextureMode)data.TextureMode;
            lineRenderer.textureScale = ContractConverter.ToVector2(data.TextureScale);
            lineRenderer.generateLightingData = data.GenerateLightingData;
        }

        private void AddAudioSource(GameObject gameObject, AudioSourceData data, IReadOnlyDictionary<string, AudioClip> clips)
        {
            var audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.enabled = data.Enabled;
            // A null ClipId is replaced by an empty string so the lookup never gets a null key. An
            // id that is not in clips leaves the source without a clip instead of failing the
            // step.
            audioSource.clip = clips.TryGetValue(data.ClipId ?? string.Empty, out var clip) ? clip : null;
            audioSource.volume = data.Volume;
            audioSource.pitch = data.Pitch;
            audioSource.loop = data.Loop;
            audioSource.playOnAwake = data.PlayOnAwake;
            audioSource.mute = data.Mute;
            audioSource.priority = data.Priority;
            audioSource.panStereo = data.StereoPan;
            audioSource.spatialBlend = data.SpatialBlend;
            audioSource.reverbZoneMix = data.ReverbZoneMix;
            audioSource.dopplerLevel = data.DopplerLevel;
            audioSource.spread = data.Spread;
            audioSource.minDistance = data.MinDistance;
            audioSource.maxDistance = data.MaxDistance;
            // Cast directly, so the contract's rolloff values must match Unity's AudioRolloffMode
            // numbering.
            audioSource.rolloffMode = (AudioRolloffMode)data.RolloffMode;
            // The custom curve is set only when the mode is Custom and the curve has keys.
            // Otherwise the source keeps its own default rolloff curve.
            if (data.RolloffMode == RolloffModeData.Custom && data.CustomRolloffCurve.Keys.Count > 0)
            {
                audioSource.SetCustomCurve(AudioSourceCurveType.CustomRolloff, ContractConverter.ToAnimationCurve(data.CustomRolloffCurve));
            }
        }

        /// <summary>
        /// Holds the settings common to trail and line renderers: enabled state, shadow casting and
        /// receiving, and the material slots.
        /// </summary>
        private void ApplyRendererData(Renderer renderer, RendererData data, IReadOnlyDictionary<string, Material> materials)
        {
            renderer.enabled = data.Enabled;
            renderer.shadowCastingMode = (UnityEngine.Rendering.ShadowCastingMode)data.CastShadows;
            renderer.receiveShadows = data.ReceiveShadows;
            // Slot order follows MaterialIds, and each null or unknown id becomes a null slot, so
            // the slot count always equals MaterialIds.Count. For example, ids ["m1", "x"] with
            // only m1 known give [m1, null].
            renderer.sharedMaterials = data.MaterialIds.Select(materialId => materials.TryGetValue(materialId ?? string.Empty, out var material) ? material : null).ToArray();
        }
    }
}
