/*
 * Validates a bundle prefab in the editor and reports findings to IssuesCollector, often attaching
 * a fix action. SimulateAnimations builds a temporary root holding a hidden clone of
 * BundleConfig's GameObject. It replays every clip in 0.1 s steps and checks the clone's mesh size
 * and root position against a limit box. The root is destroyed both when there are no clips and at
 * the normal end. The light, audio and nested-config checks scan BundleConfig's hierarchy,
 * including inactive children. CheckAudioSources also rewrites importer and source settings as it
 * goes instead of only reporting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Configs;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Utils;
using RaldaVio.SDK.Helpers;
using UnityEngine;
using Object = UnityEngine.Object;
using RaldaVio.SDK.Editor.Configs.Extensions.SDKConfigExtensions;
using UnityEditor;
namespace RaldaVio.SDK.Editor.Configs.Extensions {
    public partial class BundleSDKConfigExtension<SDKConfigType, BundleConfigType> : ISDKConfigExtension<BundleConfigType>, IConfigExtension  
        where SDKConfigType :  RaldaVio.SDK.Configs.SDKConfigWrapper<BundleConfigType> where BundleConfigType :BundleObjectConfig {
        
        /// <summary>
        /// Walks the shader's properties by index through ShaderUtil and keeps only texture-typed
        /// (TexEnv) ones, reading each texture from the material by property name. Empty slots are
        /// skipped, so the list can be empty, and a texture used in two slots appears twice.
        /// </summary>
        protected List<Texture> GetAllTexturesFromMaterialUsingShaderUtil(Material material) {
            List<Texture> textures = new List<Texture>();
            Shader shader = material.shader;
            for (int i = 0; i < ShaderUtil.GetPropertyCount(shader); i++) {
                if (ShaderUtil.GetPropertyType(shader, i) == ShaderUtil.ShaderPropertyType.TexEnv) {
                    Texture texture = material.GetTexture(ShaderUtil.GetPropertyName(shader, i));
                    if (texture != null) {
                        textures.Add(texture);
                    }
                }
            }

            return textures;
        }
        
        /// <summary>
        /// Merges the bounds of each system that TryGetParticleBounds accepts. The first accepted
        /// box seeds the result because a default Bounds sits at the origin, and Encapsulate would
        /// drag the origin in: a box centred at (5,5,5) of size 1 would otherwise grow to reach
        /// (0,0,0). With no accepted system, including an empty array, a zero-size box at the
        /// origin is returned.
        /// </summary>
        private Bounds GetParticleSystemsBounds(ParticleSystem[] systems) {
            bool isVector3Set = false;
            Bounds bounds = new Bounds();
            ParticleSystem[] particles = systems;
            for (int p = 0; p < particles.Length; p++) {
                ParticleSystem system = particles[p];
                if (TryGetParticleBounds(system, out Bounds particleBounds)) {
                    if (!isVector3Set) {
                        bounds = particleBounds;
                        isVector3Set = true;
                    } else {
                        bounds.Encapsulate(particleBounds);
                    }
                }
            }

            if (!isVector3Set) {
                return new Bounds(Vector3.zero, Vector3.zero);
            }

            return bounds;
        }
        
        public void SimulateAnimations(Vector3 maxBounds) {
            GameObject furnitureInstance = BundleConfig.gameObject;
            // maxBounds is a full size, and the allowed root positions form a box centred on the
            // origin with half that extent per axis. For example, maxBounds (2,4,2) allows x and z
            // in [-1,1] and y in [-2,2].
            Vector3 allowedFurnitureBoundsStart = -maxBounds / 2f;
            Vector3 allowedFurnitureBoundsEnd = maxBounds / 2f;
            // The root sits at the origin with identity rotation and takes the source's world
            // scale, so the clone's root position is measured relative to the origin.
            GameObject root = new GameObject(furnitureInstance.name + ReflectionHelpers.x());
            root.hideFlags = HideFlags.NotEditable;
            root.transform.position = Vector3.zero;
            root.transform.rotation = Quaternion.identity;
            root.transform.localScale = furnitureInstance.transform.lossyScale;
            GameObject furnitureClone = Object.Instantiate(furnitureInstance);
            furnitureClone.name = furnitureInstance.name + ReflectionHelpers.y();
            // HideAndDontSave keeps the clone out of the hierarchy and out of saved scenes while
            // it is posed.
            furnitureClone.hideFlags = HideFlags.HideAndDontSave;
            furnitureClone.transform.SetParent(root.transform, false);
            // Activated so the clone is active even when the source object is not.
            furnitureClone.SetActive(true);
            // A set, so a clip shared by several Animation components or controllers is simulated
            // once.
            HashSet<AnimationClip> allClips = new HashSet<AnimationClip>();
            // Legacy Animation components enumerate their AnimationState entries; states without a
            // clip are skipped.
            foreach (Animation anim in furnitureClone.GetComponentsInChildren<Animation>(true)) {
                foreach (AnimationState state in anim) {
                    if (state.clip != null) {
                        allClips.Add(state.clip);
                    }
                }
            }
            // Animator clips come from the controller's clip list; Animators with no controller
            // contribute nothing.
            foreach (Animator animator in furnitureClone.GetComponentsInChildren<Animator>(true)) {
                if (animator.runtimeAnimatorController != null) {
                    foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips) {
                        allClips.Add(clip);
                    }
                }
            }

            // Nothing to simulate: the temporary root is removed and no issue is reported.
            if (allClips.Count == 0) {
                Object.DestroyImmediate(root);
                return;
            }

            bool wasBroken = false;
            foreach (AnimationClip clip in allClips) {
                // Null and zero-length clips are skipped, since they have no time range to sample.
                if (clip == null || clip.length <= 0f) continue;
                // One sample per 0.1 s from zero. A 1.25 s clip gives steps 12 and samples 0.0,
                // 0.1 … 1.2.
                int steps = Mathf.FloorToInt(clip.length * 10f);
                for (int t = 0; t <= steps; t++) {
                    // Keeps the sample time within the clip length.
                    float time = Mathf.Min(clip.length, t / 10f);

                    // When the first legacy Animation on the clone holds a clip of this name,
                    // Play, setting the time and Sample pose through it. Otherwise
                    // clip.SampleAnimation poses the clone's root directly, which covers Animator
                    // clips.
                    Animation animation = furnitureClone.GetComponentInChildren<Animation>();
                    if (animation != null && animation.GetClip(clip.name) != null) {
                        animation.Play(clip.name);
                        animation[clip.name].time = time;
                        animation.Sample();
                    } else {
                        clip.SampleAnimation(furnitureClone, time);
                    }

                    // Each axis of the posed mesh bounds is compared with the full maxBounds, not
                    // the half extent.
                    Bounds combinedBounds = MeshBoundsHelper.GetCombinedMeshBounds(furnitureClone);
                    var size = combinedBounds.size;
                    if (size.x > maxBounds.x || size.y > maxBounds.y || size.z > maxBounds.z) {
                        // The issue points at SDKBundleConfig's GameObject rather than the clone,
                        // which is destroyed before the method returns.
                        IssuesCollector.AddIssue(new IssueInfo( ReflectionHelpers.ab(), String.Format( ReflectionHelpers.ac(), clip.name, time, size, maxBounds ), IssueType.Error, SDKBundleConfig.gameObject));
                        wasBroken = true;
                        // Leaves this clip at its first failure. wasBroken then stops the outer
                        // loop too, so one call reports at most one issue.
                        break;
                    }

                    // Only the clone root's position is tested, against the half-extent box
                    // computed earlier.
                    Vector3 pos = furnitureClone.transform.position;
                    if (pos.x < allowedFurnitureBoundsStart.x || pos.y < allowedFurnitureBoundsStart.y || pos.z < allowedFurnitureBoundsStart.z ||
                        pos.x > allowedFurnitureBoundsEnd.x || pos.y > allowedFurnitureBoundsEnd.y || pos.z > allowedFurnitureBoundsEnd.z) {
                        IssuesCollector.AddIssue(new IssueInfo(ReflectionHelpers.ad(), String.Format(ReflectionHelpers.ae(),
                            clip.name, time, pos, allowedFurnitureBoundsStart, allowedFurnitureBoundsEnd), IssueType.Error,  
                            SDKBundleConfig.gameObject));
                        wasBroken = true;
                        break;
                    }

                }

                if (wasBroken) break;
            }

            // Destroying the root also destroys the clone parented under it.
            Object.DestroyImmediate(root);
        }
        
        /// <summary>
        /// Returns the root and every descendant, inactive ones included, whose hideFlags are
        /// exactly None or exactly HideInHierarchy. Combined flags fail the equality test and are
        /// left out. A null root yields an empty list.
        /// </summary>
        private List<GameObject> GetGameObjectToCheckRendered(GameObject root) {
            if (root == null) {
                return new List<GameObject>();
            }

            return root.GetComponentsInChildren<Transform>(true)
                .Select(t => t.gameObject)
                .Where(go => go.hideFlags == HideFlags.None || go.hideFlags == HideFlags.HideInHierarchy).
                ToList();
        }



        /// <summary>
        /// Scans until the first texture whose asset has no TextureImporter or has mipmaps off. It
        /// then files one warning for the whole array, whose fix passes all textures to
        /// TryFixMipMapOfTextures. An empty array files nothing.
        /// </summary>
        protected void CheckTexturesForMipMap(Texture[] textures) {
            bool hasTextureWithoutMipMap = false;
            for (int i = 0; i < textures.Length; ++i) {
                TextureImporter ti = AssetImporter.GetAtPath(AssetDatabase.GetAssetPath(textures[i])) as TextureImporter;
                if (ti == null || !ti.mipmapEnabled) {
                    hasTextureWithoutMipMap = true;
                    break;
                }
            }

            if (hasTextureWithoutMipMap) {
                IssuesCollector.AddIssue(new IssueInfo(ReflectionHelpers.al(), ReflectionHelpers.am(), IssueType.Warning, () => this.TryFixMipMapOfTextures(textures)));
            }
        }

        /// <summary>
        /// Each directional light under BundleConfig, inactive ones included, gets its own Error
        /// issue with light.TryToConvertToSpotLight as the fix.
        /// </summary>
        protected void CheckDirectionalLights() {
            
            Light[] lights = BundleConfig.GetComponentsInChildren<Light>(true);
            if (lights.Length == 0) {
                return;
            }

            foreach (Light light in lights) {
                if (light.type == LightType.Directional) {
                    String objectName = light.gameObject.name;
                    IssuesCollector.AddIssue(new IssueInfo(ReflectionHelpers.an(), ReflectionHelpers.ao() + objectName + ReflectionHelpers.ap(), 
                        IssueType.Error, light.gameObject,light.TryToConvertToSpotLight));
                }
            }
        }
        
        /// <summary>
        /// Each AudioSource with playOnAwake off gets its own Warning, with TryToDisplePlayOnAwake
        /// attached as the fix.
        /// </summary>
        public void CheckAudioSourcesAlwaysPlaying() {
            AudioSource[] audioSources = BundleConfig.GetComponentsInChildren<AudioSource>(true);
            if (audioSources.Length == 0) {
                return;
            }

            foreach (AudioSource audioSource in audioSources) {
                if (!audioSource.playOnAwake) {
                    IssuesCollector.AddIssue(new IssueInfo(ReflectionHelpers.aq(), ReflectionHelpers.ar() + audioSource.gameObject.name + ReflectionHelpers.az(), IssueType.Warning,  
                        audioSource.gameObject, audioSource.TryToDisplePlayOnAwake));
                }
            }
        }

        /// <summary>
        /// Same scan as CheckDirectionalLights, but each directional light is filed as a Warning.
        /// </summary>
        protected void CheckWarningDirectionalLights() {
            Light[] lights = BundleConfig.GetComponentsInChildren<Light>(true);
            if (lights.Length == 0) {
                return;
            }

            foreach (Light light in lights) {
                if (light.type == LightType.Directional) {
                    String objectName = light.gameObject.name;
                    IssuesCollector.AddIssue(new IssueInfo(ReflectionHelpers.ba(), ReflectionHelpers.bb() + objectName + ReflectionHelpers.bc(), 
                        IssueType.Warning, light.gameObject,light.TryToConvertToSpotLight));
                }
            }
        }
        


        /// <summary>
        /// GetComponentsInChildren includes BundleConfig itself, so a count of one is the expected
        /// case. Two or more produce one Error with no fix attached.
        /// </summary>
        public void CheckSDKConfigChildren() {
            BundleObjectConfig[] bundleObjectConfigs = BundleConfig.GetComponentsInChildren<BundleObjectConfig>(true);
            if (bundleObjectConfigs.Length <= 1) {
                return;
            }
             
            List<SDKConfig> sdkConfigs = BundleConfig.GetComponentsInChildren<SDKConfig>(true).ToList();
            IssuesCollector.AddIssue(new IssueInfo(ReflectionHelpers.be(),
                ReflectionHelpers.bf(), IssueType.Error));
        }


        /// <summary>
        /// A source with neither clip nor generator gets an Error whose fix destroys it, then is
        /// skipped. Every other source is changed in place: clip preload is forced on in its
        /// importer, spatialBlend is set to 1, minDistance to 1 and maxDistance is capped, with a
        /// log line per change.
        /// </summary>
        protected void CheckAudioSources() {
            AudioSource[] audioSources = BundleConfig.GetComponentsInChildren<AudioSource>(true);
            if (audioSources.Length == 0) {
                return;
            }

            foreach (AudioSource audioSource in audioSources) {
                bool hasClip = audioSource.clip != null;
                if (!hasClip && audioSource.generator == null) {
                    IssuesCollector.AddIssue(new IssueInfo(ReflectionHelpers.bg(), ReflectionHelpers.bh() + audioSource.gameObject.name + ReflectionHelpers.bi(), IssueType.Error,  
                        audioSource.gameObject, audioSource.TryToDestroyAudioSource));
                    continue;
                }

                if (hasClip && !audioSource.clip.preloadAudioData) {
                    AudioImporter importer = AssetImporter.GetAtPath(AssetDatabase.GetAssetPath(audioSource.clip)) as AudioImporter;

                    if (importer != null) {
                        AudioImporterSampleSettings settings = importer.defaultSampleSettings;

                        // Reimports only when the importer's default setting is off, so an asset
                        // is not reimported needlessly.
                        if (!settings.preloadAudioData) {
                            settings.preloadAudioData = true;
                            // AudioImporterSampleSettings is a struct, so the edited copy must be
                            // assigned back before SaveAndReimport.
                            importer.defaultSampleSettings = settings;
                            importer.SaveAndReimport();
                        }
                    }
                }

                // spatialBlend 1 makes the source fully 3D.
                if(audioSource.spatialBlend != 1) {
                    audioSource.spatialBlend =1;
                    Debug.Log(ReflectionHelpers.bl() + audioSource.name + ReflectionHelpers.bm());
                }
                
                if(audioSource.minDistance != 1) {
                    audioSource.minDistance = 1;
                    Debug.Log(ReflectionHelpers.bo() + audioSource.name + ReflectionHelpers.bp());
                }
                
                // Only distances above MAX_AUDIO_DISTANCE are changed; smaller ones stay as set.
                if(audioSource.maxDistance > MAX_AUDIO_DISTANCE) {
                    audioSource.maxDistance = MAX_AUDIO_DISTANCE;
                    Debug.Log(String.Format(ReflectionHelpers.bq(), audioSource.name,MAX_AUDIO_DISTANCE));
                }
            }
        }
        
        /// <summary>
        /// Same rule as CheckSDKConfigChildren: more than one BundleObjectConfig, BundleConfig's
        /// own included, files a single Error.
        /// </summary>
        public void CheckSDKConfigAlways() {
            BundleObjectConfig[] bundleObjectConfigs = BundleConfig.GetComponentsInChildren<BundleObjectConfig>(true);
            if (bundleObjectConfigs.Length <= 1) {
                return;
            }

            List<SDKConfig> sdkConfigs = BundleConfig.GetComponentsInChildren<SDKConfig>(true).ToList();
            IssuesCollector.AddIssue(new IssueInfo(ReflectionHelpers.bs(), ReflectionHelpers.bt(),
                IssueType.Error));
        }
    }
}
