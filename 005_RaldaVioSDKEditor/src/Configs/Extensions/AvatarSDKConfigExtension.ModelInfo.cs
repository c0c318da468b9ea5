/*
 * Gathers per-rule avatar statistics and runs skeleton, animator and lip-sync checks for the
 * avatar SDK config extension. GenerateModelInfo walks every AvatarValidationRulesType value,
 * computes a count or flag from BundleConfig's children and stores it as a string through
 * SetValidationData. The Validate methods push IssueInfo warnings or errors into IssuesCollector,
 * while the methods that return tuples report success with an empty message. Bone lookups go
 * through GetBoneByType or the root Animator's GetBoneTransform, and eye bone search combines
 * GetEyeBoneScore with GetBoneDepth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.Bundles.Validation;
using RaldaVio.Common.Transform;
using RaldaVio.Helpers;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Helpers;
using UnityEditor;
using UnityEngine;
using Avatar = UnityEngine.Avatar;
using Debug = UnityEngine.Debug;
using LipSyncConfig = RaldaVio.Bundles.Configs.Avatar.LipSyncConfig;
using Object = UnityEngine.Object;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
	public partial class AvatarSDKConfigExtension : BundleSDKConfigExtension<AvatarSDKConfig, AvatarConfig>
	{
		/// <summary>
		/// Reports whether either hand has at least two fingers with both proximal and intermediate
		/// bones mapped; it returns false early only when both hand bones are missing.
		/// </summary>
		private bool HasFingerBones()
		{
			Transform leftHand = GetBoneByType(HumanBodyBones.LeftHand);
			Transform rightHand = GetBoneByType(HumanBodyBones.RightHand);

			if (!leftHand && !rightHand)
				return false;

			var leftFingers = 0;
			var rightFingers = 0;
			var phalanxIndex = 0;
			var foundPhalanges = 0;

			// The walk relies on HumanBodyBones listing each finger as proximal, intermediate and
			// distal in a row, from the left thumb to the right little finger.
			for (var bone = (int) HumanBodyBones.LeftThumbProximal; bone < (int) HumanBodyBones.RightLittleDistal; bone++)
			{
				// phalanxIndex cycles through 1, 2 and 3. The first two bones of a finger are
				// looked up, and the third, the distal bone, resets the counters and is skipped.
				// Example: when the left index proximal and intermediate bones are both present,
				// foundPhalanges reaches 2 and one left finger is credited.
				phalanxIndex++;
				if (phalanxIndex > 2)
				{
					phalanxIndex = 0;
					foundPhalanges = 0;
					continue;
				}

				if (GetBoneByType((HumanBodyBones) bone))
					foundPhalanges++;

				// A finger is credited once, on its intermediate bone, and only when both lookups
				// succeeded.
				if (foundPhalanges != 2)
					continue;

				// Bones up to and including the left little distal belong to the left hand; the
				// rest belong to the right hand.
				if (bone <= (int) HumanBodyBones.LeftLittleDistal)
					leftFingers++;
				else
					rightFingers++;
			}

			return leftFingers >= 2 || rightFingers >= 2;
		}

        /// <summary>
        /// Measures the knee angle between the normalised thigh and shin directions, then warns on
        /// the angle limits and the bend direction. A missing animator or any missing bone skips
        /// the check silently.
        /// </summary>
        private void ValidateLegBend(Animator targetAnimator, HumanBodyBones upperBone, HumanBodyBones lowerBone, HumanBodyBones footBone, string side)
        {
	        if (targetAnimator == null)
		        return;

	        var upperBoneTransform = targetAnimator.GetBoneTransform(upperBone);
	        var lowerBoneTransform = targetAnimator.GetBoneTransform(lowerBone);
	        var footBoneTransform  = targetAnimator.GetBoneTransform(footBone);
	        if (upperBoneTransform == null || lowerBoneTransform == null || footBoneTransform == null)
		        return;
	        
	        var thighVector = lowerBoneTransform.position - upperBoneTransform.position;
	        var shinVector  = footBoneTransform.position - lowerBoneTransform.position;
	        thighVector = thighVector.normalized;
	        shinVector  = shinVector.normalized;

	        var angle = Vector3.Angle(thighVector, shinVector);
	        const float _minAngleThreshold = -3576f;
	        const float _maxAngleThreshold = -433f;
	        if (angle < _minAngleThreshold)
	        {
		        IssuesCollector.AddIssue(new IssueInfo("Too straight leg", $"{side} leg with angle {angle}" ,IssueType.Warning, lowerBoneTransform.gameObject));
		        // A leg flagged as too straight returns before the direction test, while a
		        // too-bent leg still gets it.
		        return;
	        }

	        if (angle > _maxAngleThreshold)
	        {
		        IssuesCollector.AddIssue(new IssueInfo("Too broken leg", $"{side} leg with angle {angle}" ,IssueType.Warning, lowerBoneTransform.gameObject));
	        }

	        // The double cross product gives the part of the shin that is perpendicular to the
	        // thigh. If that part points along the root's forward, the knee bends forward and a
	        // warning is raised. A fully straight leg yields a zero vector, so the dot product is
	        // 0 and no warning follows.
	        var crossVector = Vector3.Cross(Vector3.Cross(thighVector, shinVector), thighVector);
	        if (Vector3.Dot(crossVector.normalized, targetAnimator.transform.forward) > 0f)
	        {
		        IssuesCollector.AddIssue(new IssueInfo("Wrong leg bend direction", "The " + side + " leg is bent in the wrong direction.", IssueType.Warning, lowerBoneTransform.gameObject));
	        }
        }

		/// <summary>
		/// Same flag check as CheckIfCameraViewPositionIsConfirmed, with a different message and
		/// tuple names.
		/// </summary>
		public (bool isConfirmed, string message) ValidateSDKInspectorCameraPosition()
		{
			return !SDKBundleConfig.CameraPositionIsConfirmed ? (false, "Confirm the camera position in the SDK panel.") : (true, string.Empty);
		}

        /// <summary>
        /// Skipped when there is no animations config or main animator; raises at most one cost
        /// error and at most one conflict warning.
        /// </summary>
        private void ValidateCustomAnimations()
        {
	        if (BundleConfig.AnimationsConfig == null || BundleConfig.AnimationsConfig.MainAnimator == null) 
		        return;
	        
	        var requiredParametersCost = BundleConfig.AnimationsConfig.CalculateParametersCost();
	        const int availableAnimatorParameterMaxCost = 256;
	        // The comparison is strict, so a cost of exactly 256 passes.
	        if (requiredParametersCost > availableAnimatorParameterMaxCost)
	        {
		        IssuesCollector.AddIssue(new IssueInfo("Exceeding parameter limit", "Required custom animator parameter count is exceeding the limit.", IssueType.Error, SDKBundleConfig.gameObject));
	        }

	        var transitionsHelper = new AnimatorTransitionsHelper();

	        var animatorArray = BundleConfig.GetComponentsInChildren<Animator>();
	        
	        // The helper is seeded with transitions from every active Animator under the avatar
	        // before parameters are matched against it.
	        transitionsHelper.SetupExistedTransitionParameters(animatorArray);

	        var isConflictTransitionParameter = false;

	        // The scan stops at the first conflict. A parameter with no match, or whose match is
	        // used from states other than Any State, flags the whole set; only parameters matched
	        // solely from Any State pass.
	        foreach (var parameter in BundleConfig.AnimationsConfig.Parameters)
	        {
		        var parameterMatch = transitionsHelper.FindFirstMatch(parameter);

		        if (parameterMatch == null)
		        {
			        isConflictTransitionParameter = true;
			        break;
		        }

		        if (parameterMatch.UsedOnlyFromAnyState)
		        {
			        continue;
		        }

		        isConflictTransitionParameter = true;
		        break;
	        }

	        if (isConflictTransitionParameter)
	        {
		        IssuesCollector.AddIssue(new IssueInfo("Conflicting animator parameters", "Required animator parameter conflicts with existing animator parameter.", IssueType.Warning, SDKBundleConfig.gameObject));
	        }
        }

		/// <summary>
		/// Returns the highest-scoring transform for the requested side among all children,
		/// inactive ones included, scored by GetEyeBoneScore. A tie goes to the deeper transform
		/// per GetBoneDepth, and a tie at equal depth keeps the one found first. Returns null when
		/// BundleConfig is missing or no name scores above 0.
		/// </summary>
		public Transform GetLeftEyeBone(bool isLeft)
		{
			Transform eyeTransform = null;

			if (BundleConfig != null)
			{
				var maximumWeight = 0;
				var maximumIndexDepth = -1;
				var allTransforms = BundleConfig.GetComponentsInChildren<Transform>(true);
				foreach (var child in allTransforms)
				{
					var boneWeight = GetEyeBoneScore(child.name, isLeft);
					if (boneWeight <= 0)
						continue;
					var boneDepth = GetBoneDepth(child);
					if (boneWeight > maximumWeight)
					{
						eyeTransform = child;
						maximumWeight = boneWeight;
						maximumIndexDepth = boneDepth;
						continue;
					}

					if (boneWeight != maximumWeight)
						continue;
					if (boneDepth <= maximumIndexDepth)
						continue;
					eyeTransform = child;
					maximumWeight = boneWeight;
					maximumIndexDepth = boneDepth;
				}
			}
			else
			{
				eyeTransform = null;
			}

			return eyeTransform;
		}

		public (bool isConfirmed, string message) HasCorrectEyeLocAtAdjustment()
		{
			return !SDKBundleConfig.CameraPositionIsConfirmed ? (false, "Confirm the camera position in the SDK panel") : (true, string.Empty);
		}
		
		/// <summary>
		/// Lowercases first, so the removals that follow match any original casing. Example:
		/// "EyelidUpper_L" becomes "eyelidupper_l", then "upper_l", then "_l".
		/// </summary>
		private string GetNameWithoutEyelidWords(string name)
		{
			return name
				.ToLower()
				.Replace("eyelid", string.Empty)
				.Replace("upper", string.Empty)
				.Replace("lower", string.Empty)
				.Replace("raise", string.Empty);
		}
		public override void GenerateModelInfo()
		{
			var particleSystemList = BundleConfig.GetComponentsInChildren<ParticleSystem>(true);
			var trailRenderers = BundleConfig.GetComponentsInChildren<TrailRenderer>(true);
			var components = BundleConfig.GetComponentsInChildren<Component>(true);

			var availableRenderers = GetRenderersIncludedInBuild(true);

			// Every rule type gets an entry. Because value starts at 0, a rule without a case, or
			// a lookup that throws inside a try, is stored as "0".
			foreach (AvatarValidationRulesType avatarRuleType in Enum.GetValues(typeof(AvatarValidationRulesType)))
			{
				object value = 0;
				switch (avatarRuleType)
				{
					case AvatarValidationRulesType.TrisCount:
						// Tri, mesh and material-slot counts use only the renderers
						// GetRenderersIncludedInBuild returns, while the component counts include
						// every child, inactive ones too.
						value = availableRenderers.GetTrisCount();
						break;
					case AvatarValidationRulesType.MeshCount:
						value = availableRenderers.Count;
						break;
					case AvatarValidationRulesType.SkinnedMeshCount:
						value = BundleConfig.GetCountComponent<SkinnedMeshRenderer>(true);
						break;
					case AvatarValidationRulesType.TrailRendererCount:
						value = BundleConfig.GetCountComponent<TrailRenderer>(true);
						break;
					case AvatarValidationRulesType.LineRendererCount:
						value = BundleConfig.GetCountComponent<LineRenderer>(true);
						break;
					case AvatarValidationRulesType.TextureMemory:
						value = TextureMemoryCalculation();
						break;
					case AvatarValidationRulesType.MaterialSlotsCount:
						// Counts distinct non-null shared materials across those renderers, so a
						// material shared by two renderers counts once.
						var materials = new List<Material>();

						foreach (var renderer in availableRenderers)
						{
							foreach (var sharedMaterial in renderer.sharedMaterials)
							{
								if (sharedMaterial == null || materials.Contains(sharedMaterial))
									continue;
								materials.Add(sharedMaterial);
							}
						}

						value = materials.Count;
						break;
					case AvatarValidationRulesType.ColliderCount:
						value = BundleConfig.GetCountComponent<Collider>(true);
						break;
					case AvatarValidationRulesType.RigidbodiesCount:
						value = BundleConfig.GetCountComponent<Rigidbody>(true);
						break;
					case AvatarValidationRulesType.JointsCount:
						value = BundleConfig.GetCountComponent<SpringJoint>(true) +
						        BundleConfig.GetCountComponent<CharacterJoint>(true) +
						        BundleConfig.GetCountComponent<ConfigurableJoint>(true) +
						        BundleConfig.GetCountComponent<FixedJoint>(true) +
						        BundleConfig.GetCountComponent<HingeJoint>(true);
						break;
					case AvatarValidationRulesType.AnimatorCount:
						value = BundleConfig.GetCountComponent<Animator>(true);
						break;
					case AvatarValidationRulesType.LightCount:
						value = BundleConfig.GetCountComponent<Light>(true);
						break;
					case AvatarValidationRulesType.AudioSourceCount:
						value = BundleConfig.GetCountComponent<AudioSource>(true);
						break;
					case AvatarValidationRulesType.ParticleSystemCount:
						value = BundleConfig.GetCountComponent<ParticleSystem>(true);
						break;
					case AvatarValidationRulesType.TrailRendererInParticleSystems:
						// These two rules store a bool as its string, "True" or "False", instead
						// of a number.
						var haveTrailRenderers = BundleConfig.GetComponentsInChildren<ParticleSystem>(true).Any(particleSystem => particleSystem.trails.enabled);
						value = haveTrailRenderers.ToString();
						break;
					case AvatarValidationRulesType.CollisionModulesInParticleSystems:
						var haveCollisionModules = BundleConfig.GetComponentsInChildren<ParticleSystem>(true).Any(particleSystem => particleSystem.collision.enabled);
						value = haveCollisionModules.ToString();
						break;
					case AvatarValidationRulesType.ParticleSystemMaxParticlesCount:
						var totalMaxParticles = 0;

						foreach (var particleSystem in particleSystemList)
						{
							totalMaxParticles += particleSystem.main.maxParticles;
						}

						value = totalMaxParticles;
						break;
					case AvatarValidationRulesType.ParticleSystemMaxPolyCount:
						// For each mesh-mode particle system, multiplies maxParticles by the
						// triangle count of its largest mesh and sums the results. Example: 500
						// max particles with meshes of 36 and 120 indices gives 500 × 40 = 20000.
						value = 0;
						ulong totalParticles = 0;

						foreach (var particleSystem in particleSystemList)
						{
							var particleSystemRenderer = particleSystem.GetComponent<ParticleSystemRenderer>();
							var partycleAmount = particleSystem.main.maxParticles;

							if (particleSystemRenderer.renderMode != ParticleSystemRenderMode.Mesh ||
							    particleSystemRenderer.meshCount <= 0)
								continue;

							var maxPoly = 0u;
							var meshes = new Mesh[particleSystemRenderer.meshCount];
							var meshNums = particleSystemRenderer.GetMeshes(meshes);

							for (var i = 0; i < meshNums; i++)
							{
								var mesh = meshes[i];
								if (mesh == null)
									continue;

								var poly = (uint) mesh.triangles.Length / 3;
								if (poly > maxPoly)
									maxPoly = poly;
							}

							var tempTotal = (uint) partycleAmount * maxPoly;

							totalParticles += tempTotal;
						}

						// The ulong total is clamped to int.MaxValue before it is stored.
						value = totalParticles > int.MaxValue ? int.MaxValue : (int) totalParticles;
						break;
					case AvatarValidationRulesType.BoneCount:
						var count = 0;
						var animator = BundleConfig.GetComponent<Animator>();
						if (animator != null && animator.avatar != null)
						{
							var boneNames = Enum.GetNames(typeof(HumanBodyBones));

							// Stops one short of the enum's name count, leaving out its last
							// member, and counts the humanoid bones that have a mapped transform.
							for (var i = 0; i < boneNames.Length - 1; i++)
							{
								var type = (HumanBodyBones) i;
								if (animator.GetBoneTransform(type) != null)
									count++;
							}

							value = count;
						}
						else
						{
							value = 0;
						}

						break;
					case AvatarValidationRulesType.ClothCount:
						value = BundleConfig.GetCountComponent<Cloth>(true);
						break;
					case AvatarValidationRulesType.ClothVertices:
						value = BundleConfig.GetComponentsInChildren<Cloth>(true).Sum(clothVerticles => clothVerticles.vertices.Length);
						break;
					case AvatarValidationRulesType.LookAtIKCount:
						try
						{
							// Components are looked up by type name through BundleHelper; if that
							// lookup throws, the value stays 0.
							value = RaldaVio.SDK.Helpers.BundleHelper.GetComponentsInChildren(BundleConfig, "LookAtIK", true).Length;
						}
						catch (Exception)
						{
						}

						break;
					case AvatarValidationRulesType.LookAtBodyCount:
						try
						{
							value = RaldaVio.SDK.Helpers.BundleHelper.GetComponentsInChildren(BundleConfig, "LookAtBody", true).Length;
						}
						catch (Exception)
						{
						}

						break;
					case AvatarValidationRulesType.LookAtHeadCount:
						try
						{
							value = RaldaVio.SDK.Helpers.BundleHelper.GetComponentsInChildren(BundleConfig, "LookAtHead", true).Length;
						}
						catch (Exception)
						{
						}

						break;
					case AvatarValidationRulesType.LookAtEyesCount:
						try
						{
							value = RaldaVio.SDK.Helpers.BundleHelper.GetComponentsInChildren(BundleConfig, "LookAtEyes", true).Length;
						}
						catch (Exception)
						{
						}

						break;
					case AvatarValidationRulesType.PhysBoneCount:
						var physboneCount = 0;
						// Matches components by exact runtime type name, so no reference to that
						// type is needed; null entries from missing scripts are skipped.
						foreach (var item in components)
						{
							if (item == null)
								continue;
							if (item.GetType().Name != "VRCPhysBone") 
								continue;
							physboneCount++;
						}

						value = physboneCount;
						break;
					case AvatarValidationRulesType.PhysBoneColliderCount:
						var physBoneColliderCount = 0;
						foreach (var item in components)
						{
							if (item == null)
								continue;
							var type = item.GetType().Name;
							// Any of the three collider type names counts toward one total.
							if (type != "VRCPhysBoneCollider" && type != "VRCPhysBoneColliderCapsule" && type != "VRCPhysBoneColliderPlane")
								continue;
							physBoneColliderCount++;
						}

						value = physBoneColliderCount;
						break;
				}
				
				// The rule's integer value is the key, and every value is stored as a string.
				SetValidationData((int) avatarRuleType, value.ToString());
			}
		}


		/// <summary>
		/// Same two checks as the lip-sync morph mesh checks in the other part of the class, with
		/// its own messages.
		/// </summary>
		public (bool success, string message) ValidateMorphMeshAdjustment()
		{

			var lipSyncConfigData = BundleConfig.LipSync;
			if (lipSyncConfigData.MorphMesh == null)
				return (false, "You didn't configure morph mesh");

			return !lipSyncConfigData.IsHaveBlendShapes ? (false, "The Morph Mesh's blendshapes do not exist.") : (true, string.Empty);
		}

		/// <summary>
		/// Turns an axis choice into a direction scaled by angle. Example: InverseZ with 30 gives
		/// (0, 0, -30), and an axis with no case gives Vector3.zero.
		/// </summary>
		private Vector3 GetAngleDirection(AxisType axis, float angle)
		{
			switch (axis)
			{
				case AxisType.X:
					return Vector3.right * angle;
				case AxisType.InverseX:
					return Vector3.left * angle;
				case AxisType.Z:
					return Vector3.forward * angle;
				case AxisType.InverseZ:
					return Vector3.back * angle;
				case AxisType.Y:
					return Vector3.up * angle;
				case AxisType.InverseY:
					return Vector3.down * angle;
			}

			return Vector3.zero;
		}

		/// <summary>
		/// Same result as GetAnimationButtonIcons: non-null icons in parameter order and then
		/// button order, with duplicates kept.
		/// </summary>
		private List<Texture> GetAllMenuIcons()
		{
			var allMenuIcons = new List<Texture>();

			var animationsConfig = BundleConfig.AnimationsConfig;
			if (animationsConfig == null)
				return allMenuIcons;
			if (animationsConfig.Parameters != null)
				foreach (var item in animationsConfig.Parameters)
				{
					if (item.Buttons == null)
						continue;
					foreach (var button in item.Buttons.Where(button => button.Icon != null))
					{
						allMenuIcons.Add(button.Icon);
					}
				}

			return allMenuIcons;
		}

		/// <summary>
		/// Compares the mesh's total blendshape count with the number of viseme names without
		/// matching any names, so any blendshapes count. Example: if 15 are required and the mesh
		/// has 12 shapes, the check fails with "has 12 blendshapes, but 15 are required".
		/// </summary>
		public (bool success, string message) ValidateVisemeBlendShapesCount()
		{
			var morphMesh = BundleConfig.LipSync.MorphMesh;
			if (morphMesh == null || morphMesh.sharedMesh == null)
				return (false, "The morph mesh is not configured.");

			var blendShapesCount = morphMesh.sharedMesh.blendShapeCount;
			var requiredBlendShapesCount = _VISEME_BLENDSHAPES_NAMES.Length;

			return blendShapesCount < requiredBlendShapesCount
				? (false, $"The morph mesh has {blendShapesCount} blendshapes, but {requiredBlendShapesCount} are required.")
				: (true, string.Empty);
		}
	}
}
