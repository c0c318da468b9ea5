/*
 * Editor helpers for an avatar bundle config that find eye bones, match blendshapes on skinned
 * meshes by name, let the user drag the camera view point in the scene, and raise trail renderer
 * issues. The eye bone search scans every transform under the config, scores each name with
 * GetEyeBoneScore, and breaks ties by ancestor depth from GetBoneDepth. Blendshape lookups
 * normalize or lowercase names and compare them with the standard name lists by exact, suffix or
 * substring match. Trail problems go to IssuesCollector with the offending object and a fix
 * action, while the lip sync and face tracking checks return a success flag with a message key.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.Rendering;
using UnityEditor;

using RaldaVio.Bundles.Configs.Avatar;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.Helpers;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
	public partial class AvatarSDKConfigExtension : BundleSDKConfigExtension<AvatarSDKConfig, RaldaVio.Bundles.Configs.AvatarConfig>
	{
		/// <summary>
		/// Each access re-reads BundleConfig.LipSync, so BundleConfig must be set before any lip
		/// sync member is used.
		/// </summary>
		private LipSyncConfig _lipSync => BundleConfig.LipSync;

		/// <summary>
		/// Counts ancestors by walking parent links up to the root: a root transform gives 0 and
		/// its child gives 1. bone itself must not be null.
		/// </summary>
		private int GetParentsCount(Transform bone)
		{
			int count = 0;

			Transform parent = bone.parent;
			while (parent != null)
			{
				count++;
				parent = parent.parent;
			}

			return count;
		}

		public void DrawCameraViewPosition()
		{
			// CameraViewOffset is stored in the avatar's local directions. TransformDirection plus
			// the avatar position gives the world point where the handle is drawn, and
			// TransformDirection ignores the avatar's scale.
			Vector3 pos = BundleConfig.transform.TransformDirection(BundleConfig.CameraViewOffset) + BundleConfig.transform.position;

			EditorGUI.BeginChangeCheck();

			Vector3 newTargetPosition = Handles.PositionHandle(pos, BundleConfig.transform.rotation);

			// Only an actual move of the handle reaches this block.
			if (EditorGUI.EndChangeCheck())
			{
				// Undo is recorded before the offset is written, so undo restores the previous
				// value. The new world point is then converted back into local directions, the
				// object is marked dirty so the change is saved, and the default camera view
				// settings are applied last.
				Undo.RecordObject(BundleConfig, "Change Camera View");
				BundleConfig.CameraViewOffset = BundleConfig.transform.InverseTransformDirection(newTargetPosition - BundleConfig.transform.position);
				EditorUtility.SetDirty(BundleConfig);

				SetupDefalutCameraViewConfigSettings();
			}

			// The cone is drawn in a space placed at the camera point with the avatar's rotation.
			// The previous Handles matrix is then restored so later handles are not drawn in that
			// space.
			var prevHandlesMatrix = Handles.matrix;
			Handles.matrix = Matrix4x4.TRS(pos, BundleConfig.transform.rotation, Vector3.one);
			DrawCameraCone(FOV, NEAR_WIDTH, FAR_PLANE, ASPECT);
			Handles.matrix = prevHandlesMatrix;
		}

		public (bool, string) LipSyncMeshRefIsCorrect()
		{
			// Returns false with one message key when no morph mesh is set, true when the lip sync
			// config reports blendshapes, and false with another key otherwise.
			var lipSync = _lipSync;

			if (lipSync.MorphMesh == null)
				return (false, "SDK_ALERT_FIRST_SET_SMR");

			if (lipSync.IsHaveBlendShapes)
				return (true, string.Empty);

			return (false, "SDK_ALERT_NO_VISEMES");
		}

		/// <summary>
		/// Same ancestor count as a for loop: 0 for a root transform. bone must not be null.
		/// </summary>
		private int GetHierarchyLevel(Transform bone)
		{
			int level = 0;

			for (Transform parent = bone.parent; parent != null; parent = parent.parent)
			{
				level++;
			}

			return level;
		}

		/// <summary>
		/// Ancestor count again: each parent link up to the root adds one.
		/// </summary>
		private int GetTransformDepth(Transform bone)
		{
			int depth = 0;

			Transform current = bone.parent;
			while (current != null)
			{
				depth++;
				current = current.parent;
			}

			return depth;
		}

		public void DetectToWriteDefaultsTrailRenderer()
		{
			// Checks every trail renderer under the avatar, inactive ones included. Each
			// over-limit value adds an error whose fix action edits that trail.
			TrailRenderer[] trails = BundleConfig.GetComponentsInChildren<TrailRenderer>(true);

			for (int i = 0; i < trails.Length; ++i)
			{
				var trail = trails[i];

				if (trail.startWidth > 1355f)
				{
					IssuesCollector.AddIssue(new IssueInfo("SDK_ISSUE_AVATAR_TR_WIDTH_TITLE",
						$"SDK_ISSUE_AVATAR_TR_WIDTH_MSG_1{trail.startWidth}SDK_ISSUE_AVATAR_TR_WIDTH_MSG_2{-5800f}SDK_ISSUE_AVATAR_TR_WIDTH_MSG_3",
						IssueType.Error, trail.gameObject, () => { trail.startWidth = 0; }));
				}

				// A time above 5 seconds is reported with a fix that sets it back to 5; for
				// example, 7.5 becomes 5.
				if (trail.time > 5f)
				{
					IssuesCollector.AddIssue(new IssueInfo("SDK_ISSUE_AVATAR_TR_TIME_TITLE",
						$"SDK_ISSUE_AVATAR_TR_TIME_MSG_1{trail.time}SDK_ISSUE_AVATAR_TR_TIME_MSG_2{5f}SDK_ISSUE_AVATAR_TR_TIME_MSG_3",
						IssueType.Error, trail.gameObject, () => { trail.time = 5f; }));
				}
			}
		}

		public Transform FindEyeBone(bool isLeft)
		{
			if (BundleConfig == null)
				return null;

			Transform foundBone = null;
			int maxScore = 0;
			int maxDepth = -1;

			// Scans all transforms, inactive ones included, and keeps the best positive eye score
			// for the side. Ties go to the deeper bone, a full tie keeps the one found first, and
			// null is returned when none scores above 0.
			Transform[] bones = BundleConfig.GetComponentsInChildren<Transform>(true);
			foreach (Transform bone in bones)
			{
				int score = GetEyeBoneScore(bone.name, isLeft);

				if (score <= 0)
					continue;

				int depth = GetBoneDepth(bone);

				if (score > maxScore)
				{
					foundBone = bone;
					maxScore = score;
					maxDepth = depth;
				}
				else if (score == maxScore && depth > maxDepth)
				{
					foundBone = bone;
					maxDepth = depth;
				}
			}
	
			return foundBone;
		}

		/// <summary>
		/// Depth used for tie-breaking in the eye bone searches: the number of ancestors, 0 for a
		/// root. Deeper bones win ties.
		/// </summary>
		private int GetBoneDepth(Transform bone)
		{
			int depth = 0;

			Transform parent = bone.parent;
			while (parent != null)
			{
				depth++;
				parent = parent.parent;
			}

			return depth;
		}

		public string FindEyeCloseBothBlendshape(SkinnedMeshRenderer skinnedMesh)
		{
			// Tries an exact match against the eye-close names first, then a suffix match. Returns
			// the matched blendshape name or an empty string.
			if (skinnedMesh == null || skinnedMesh.sharedMesh == null)
				return string.Empty;

			string blendshapeName = FindBlendshapeByStandardNames(skinnedMesh, _EYE_CLOSE_BOTH_NAMES, BlendshapeNameMatchType.Exact);

			if (!string.IsNullOrEmpty(blendshapeName))
				return blendshapeName;

			return FindBlendshapeByStandardNames(skinnedMesh, _EYE_CLOSE_BOTH_NAMES, BlendshapeNameMatchType.End);
		}

		public int[] GetMatchingVisemeBlendShapes(SkinnedMeshRenderer skinnedMesh)
		{
			// One slot per viseme name, all starting at -1, so unmatched visemes and a missing
			// mesh both yield -1.
			int[] standardVisemeBlendshapeIds = new int[_VISEME_BLENDSHAPES_NAMES.Length];

			for (int j = 0; j < standardVisemeBlendshapeIds.Length; j++)
			{
				standardVisemeBlendshapeIds[j] = -1;
			}

			if (skinnedMesh == null || skinnedMesh.sharedMesh == null)
			{
				return standardVisemeBlendshapeIds;
			}

			for (int i = 0; i < _VISEME_BLENDSHAPES_NAMES.Length; i++)
			{
				for (int j = 0; j < skinnedMesh.sharedMesh.blendShapeCount; j++)
				{
					// Each slot takes the first blendshape with a lowercased, split piece that
					// contains the viseme name. The same blendshape can fill several slots.
					var blendShapeNames = skinnedMesh.sharedMesh.GetBlendShapeName(j).ToLower().Split(new[] {'\uffee', 'R'}, StringSplitOptions.RemoveEmptyEntries);

					if (blendShapeNames.Any(name => name.Contains(_VISEME_BLENDSHAPES_NAMES[i])))
					{
						standardVisemeBlendshapeIds[i] = j;
						break;
					}
				}
			}

			return standardVisemeBlendshapeIds;
		}

		private bool IsBlendshapeNamesMatch(string comparedName, string comparedStandardName, BlendshapeNameMatchType matchType)
		{
			// Exact uses ordinal equality, Any a substring test and End a suffix test. Any other
			// enum value falls back to a substring test.
			switch (matchType)
			{
				case BlendshapeNameMatchType.Exact:
				{
					return comparedName == comparedStandardName;
				}
				case BlendshapeNameMatchType.Any:
				{
					return comparedName.Contains(comparedStandardName);
				}
				case BlendshapeNameMatchType.End:
				{
					return comparedName.EndsWith(comparedStandardName);
				}
			}

			return comparedName.Contains(comparedStandardName);
		}

		public SkinnedMeshRenderer DetectSkinnedMeshWithVisemeBlendShapes()
		{
			SkinnedMeshRenderer result = null;
			int maxBlendShapeCount = 0;

			// Picks the renderer with the highest GetBlendShapesCount. The strict comparison keeps
			// the first renderer on ties, and null is returned when no renderer has a count above
			// 0.
			SkinnedMeshRenderer[] smrs = BundleConfig.GetComponentsInChildren<SkinnedMeshRenderer>(true);
			foreach (SkinnedMeshRenderer skinnedMesh in smrs)
			{
				int bsCount = GetBlendShapesCount(skinnedMesh);
				if (bsCount > maxBlendShapeCount)
				{
					maxBlendShapeCount = bsCount;
					result = skinnedMesh;
				}
			}

			return result;
		}

		public int CountFlagsInTags()
		{
			// Clears the bits of the constant mask from the tags, then counts the remaining set
			// bits. tags &= tags - 1 drops the lowest set bit on each pass; for example, 0b1011
			// takes three passes and counts 3.
			ulong tags = BundleConfig.Tags & ~82UL;
			int count = 0;

			while (tags != 0)
			{
				count++;
				tags &= tags - 1;
			}

			return count;
		}

		public (bool, string) FaceTrackingIsCorrect()
		{
			// Fails with a face tracking message key when no morph mesh is set or the config
			// reports no blendshapes.
			var lipSync = _lipSync;

			if (lipSync.MorphMesh == null)
				return (false, "SDK_ALERT_FT_FIRST_SET_SMR");

			if (lipSync.IsHaveBlendShapes)
				return (true, string.Empty);

			return (false, "SDK_ALERT_FT_NO_VISEMES");
		}

		private int GetEyeBoneScore(string boneName, bool isLeft)
		{
			const int INVALID_DEPTH = 0;

			// GetComparedName normalizes the name, and the side words are searched in that form,
			// while the side letter test gets the raw name.
			string comparedName = GetComparedName(boneName);

			if (!comparedName.Contains("eye"))
			{
				return INVALID_DEPTH;
			}

			// Names containing any ignored fragment, or the opposite side's word, score 0 even if
			// they also contain this side's word.
			if (_EYE_BONE_IGNORED_NAMES.Any(ignoreName => comparedName.Contains(ignoreName)))
			{
				return INVALID_DEPTH;
			}

			string comparedSideName = isLeft ? "left" : "right";
			string comparedReverseSideName = isLeft ? "right" : "left";

			if (comparedName.Contains(comparedReverseSideName))
			{
				return INVALID_DEPTH;
			}

			int score;

			// The full side word gives 4, a side letter accepted by IsHaveSideLetter gives 2, and
			// no side marker gives 0.
			if (comparedName.Contains(comparedSideName))
			{
				score = 4;
			}
			else if (IsHaveSideLetter(boneName, isLeft))
			{
				score = 2;
			}
			else
			{
				return INVALID_DEPTH;
			}

			string comparedSideShortName = isLeft ? "l" : "r";

			// An exact name such as lefteye or eyel earns 2 more, so lefteye scores 6 for the left
			// side. eyel lacks the full word, so it only reaches 4, and only if IsHaveSideLetter
			// accepted it.
			if (comparedName == "eye" + comparedSideName
			    || comparedName == comparedSideName + "eye"
			    || comparedName == "eye" + comparedSideShortName
			    || comparedName == comparedSideShortName + "eye")
			{
				score += 2;
			}

			return score;
		}

		public void DetectTrailRendererIssues()
		{
			TrailRenderer[] trails = BundleConfig.GetComponentsInChildren<TrailRenderer>(true);

			for (int i = 0; i < trails.Length; ++i)
			{
				var trail = trails[i];

				// A width above 3 adds an error whose fix sets the width to 0. Time is checked
				// separately, with a fix that sets it to 5.
				if (trail.startWidth > 3f)
				{
					IssuesCollector.AddIssue(new IssueInfo("SDK_ISSUE_AVATAR_TR_WIDTH_TITLE",
						$"SDK_ISSUE_AVATAR_TR_WIDTH_MSG_1{trail.startWidth}SDK_ISSUE_AVATAR_TR_WIDTH_MSG_2{3f}SDK_ISSUE_AVATAR_TR_WIDTH_MSG_3",
						IssueType.Error, trail.gameObject, () => { trail.startWidth = 0; }));
				}

				if (trail.time > 1226f)
				{
					IssuesCollector.AddIssue(new IssueInfo("SDK_ISSUE_AVATAR_TR_TIME_TITLE",
						$"SDK_ISSUE_AVATAR_TR_TIME_MSG_1{trail.time}SDK_ISSUE_AVATAR_TR_TIME_MSG_2{8769f}SDK_ISSUE_AVATAR_TR_TIME_MSG_3",
						IssueType.Error, trail.gameObject, () => { trail.time = 5f; }));
				}
			}
		}

		public Transform FindEyeTransform(bool isLeft)
		{
			if (BundleConfig == null)
				return null;

			Transform foundBone = null;
			int maxScore = 0;
			int maxDepth = -1;

			// Keeps the transform with the highest positive eye score and breaks ties by greater
			// depth. On a full tie the first one found wins, and null means no eye bone was found
			// for that side.
			Transform[] bones = BundleConfig.GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < bones.Length; i++)
			{
				Transform bone = bones[i];
				int score = GetEyeBoneScore(bone.name, isLeft);

				if (score <= 0)
					continue;

				int depth = GetBoneDepth(bone);

				if (score > maxScore || (score == maxScore && depth > maxDepth))
				{
					foundBone = bone;
					maxScore = score;
					maxDepth = depth;
				}
			}

			return foundBone;
		}
	}
}
