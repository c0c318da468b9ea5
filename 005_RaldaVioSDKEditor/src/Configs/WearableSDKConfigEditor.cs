/*
 * Unity custom inspector for WearableSDKConfig components that draws the wearable's numbered
 * sections: common info, preview picture, subcategory, auto-wearing bone mapping, attributes and
 * tags, followed by bounds, last build size and the build-and-upload button. OnEnable fills the
 * subcategory popup lists, copies the player's stereo rendering path into the bundle config, and
 * runs import checks plus attribute and model detection. DrawGUI reruns that detection after
 * drawing whenever a control changed, the target just became active, or animator settings changed.
 * Validation adds two audio source checks after the base checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

using RaldaVio.Helpers;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Configs.Extensions;
using RaldaVio.Bundles.Wearables;
using RaldaVio.Bundles.Configs;
using RaldaVio.SDK.Configs;

using GUIHelper = RaldaVio.SDK.Editor.Helpers.GUIHelper;

namespace RaldaVio.SDK.Editor.Configs
{
	[CustomEditor(typeof(WearableSDKConfig))]
	public class WearableSDKConfigEditor : BundleSDKConfigEditorBase<WearableSDKConfig, WearableConfig, WearableSDKConfigExtension>
	{
		private Texture2D LastPreviewImage;

		/// <summary>
		/// Open state of the "Activate Auto Wearing" foldout; it lives only in this editor
		/// instance, unlike AutoWearingIsOpen, which is stored on the target.
		/// </summary>
		private bool tooltipToggle;

		/// <summary>
		/// Active state seen at the end of the previous DrawGUI call, so a false-to-true switch
		/// triggers detection once.
		/// </summary>
		private bool LastActiveState = false;
		
		/// <summary>
		/// Parallel lists for IntPopup: entry i of the display names labels entry i of the enum
		/// values.
		/// </summary>
		List<string> _subcategoryDisplayOptions = new List<string>();
		List<int> _subcategoryValueOptions = new List<int>();
		
		public override void ValidateBundleConfig()
		{
			base.ValidateBundleConfig();

			Extension.AudioSourcePlayOnAwakeIsOff();
			Extension.AudioSourceLoopIsOff();
		}

		void SetupSubcategoryOptions()
		{
			// Clearing first keeps the lists from doubling when OnEnable runs again on the same
			// editor.
			_subcategoryDisplayOptions.Clear();
			_subcategoryValueOptions.Clear();
			Array subcats = Enum.GetValues(typeof(WearablesSubcategoryType));
			foreach (WearablesSubcategoryType subcat in subcats)
			{
				_subcategoryDisplayOptions.Add(subcat.GetDisplayName());
				_subcategoryValueOptions.Add((int)subcat);
			}
		}

		public override void DrawGUI()
		{
			// Set by the preview section when a capture is requested; the capture then happens
			// right after it.
			bool doCapturePreviewPicture = false;
			DrawTitlePicture();

			DrawCommonInfosSection(ref Target.AssetName, ref Target.AssetDescription, 1);
			{
				DrawPreviewPictureSection(ref Target.PreviewTexture, ref LastPreviewImage, ref doCapturePreviewPicture, 2);
				if (doCapturePreviewPicture)
					CapturePreviewPictureWithTempCamera(ref Target.PreviewTexture);

				DrawSubcategory();
				DrawAdvanceTab();
				DrawAttributes(5);
				DrawTags(6);

				DisplayBounds();

				DrawLastBuildSize();
				DrawBuildAndUploadButton();

				// Any one of the three conditions is enough; for example, a target toggled from
				// inactive to active with no GUI change still triggers re-detection on that call.
				if (GUI.changed || (!LastActiveState && Target.isActiveAndEnabled) || AnimatorSettingsAreChanged())
					CkeckWearableItem();

				LastActiveState = Target.isActiveAndEnabled;
			}
		}

		void DrawSubcategory()
		{
			BeginSection("Subcategory", 3);
			BundleConfig.Subcategory = (WearablesSubcategoryType)EditorGUILayout.IntPopup("Subcategory", (int)BundleConfig.Subcategory, _subcategoryDisplayOptions.ToArray(), _subcategoryValueOptions.ToArray());
			EndSection();
		}

		void DrawAutoWearing()
		{
			EditorGUILayout.BeginVertical(GUIStyles.Frame);
			GUIHelper.DrawOpenButton("Auto Wearing Settings", ref Target.AutoWearingIsOpen, EditorStyles.boldLabel);

			if (!Target.AutoWearingIsOpen)
			{
				EditorGUILayout.EndVertical();
				return;
			}

			GUILayout.Space(10);
			EditorGUILayout.HelpBox("This section is experimental. Please report to our support if any issue arise", MessageType.Info);

			// Only the first SkinnedMeshRenderer found on the target or its children drives the
			// default mapping.
			SkinnedMeshRenderer renderer = Target.GetComponentInChildren<SkinnedMeshRenderer>();

			if (renderer == null)
			{
				EditorGUILayout.HelpBox(MessagesFormatStrings.AUTOWEAR_NO_SKINNEDMESHRENDERER, MessageType.Warning);
				EditorGUILayout.EndVertical();
				return;
			}

			// Defaults are generated only when no mapping exists yet; an existing mapping is kept
			// across redraws.
			if(BundleConfig.AutoRigConfig == null)
			{
				SetupDefaultAutoRigConfig(renderer);
			}

			// HasBones is written back to the target on every draw, following the mapping's count.
			Target.HasBones = BundleConfig.AutoRigConfig.Count > 0;

			if(Target.HasBones == false)
			{
				EditorGUILayout.HelpBox(MessagesFormatStrings.AUTOWEAR_NO_BONES, MessageType.Warning);
				EditorGUILayout.EndVertical();
				return;
			}

			GUILayout.Space(10);
			EditorGUILayout.HelpBox("Map each bone of the wearable to a body bone.", MessageType.Info);
			GUILayout.Space(10);

			if(GUILayout.Button("Reset to default", new GUILayoutOption[] { GUILayout.Width(120) }))
			{
				SetupDefaultAutoRigConfig(renderer);
			}

			GUILayout.Space(15);
			EditorGUILayout.LabelField("Bone Legend", "Left Hand / Right Hand - 手, Feet - 足, Head - 首, Belly - 腹, Chest -  胸", new GUILayoutOption[] { });
			GUILayout.Space(10);

			for (int i = 0; i < BundleConfig.AutoRigConfig.Count; i++)
			{
				AutoRigBone bone = BundleConfig.AutoRigConfig[i];

				EditorGUILayout.BeginHorizontal();
				// Each row is labelled with the wearable bone's transform name; the entry is
				// replaced only when the chosen body bone differs, keeping the same transform.
				HumanBodyBones selectedBone = (HumanBodyBones)EditorGUILayout.EnumPopup(bone.BoneTransform.name, bone.Bone);
				if(selectedBone != bone.Bone)
				{
					BundleConfig.AutoRigConfig[i] = new AutoRigBone(selectedBone, bone.BoneTransform);
				}		
				EditorGUILayout.EndHorizontal();
				GUILayout.Space(5);
			}

			EditorGUILayout.EndVertical();
		}

		void SetupDefaultAutoRigConfig(SkinnedMeshRenderer renderer)
		{
			BundleConfig.AutoRigConfig = Extension.GetDefaultAutoRigSettings(renderer);
		}

		public override void OnEnable()
		{
			base.OnEnable();

			SetupSubcategoryOptions();

			// Stores the project's current stereo rendering path as an int each time the inspector
			// is enabled.
			BundleConfig.RenderingPath = (int)PlayerSettings.stereoRenderingPath;

			Extension.CheckImportSettings();
			DetectAttributes();
			Extension.DetectModelGeneralInfo();
		}

		void DrawAdvanceTab()
		{
			BeginSection("Auto Wearing",4);
			EditorGUILayout.BeginVertical(GUIStyles.Frame);
			GUIHelper.DrawOpenButton("Activate Auto Wearing", ref tooltipToggle, EditorStyles.boldLabel);
			if (tooltipToggle)
			{
				EditorGUILayout.HelpBox(MessagesFormatStrings.AUTOWEARING_TOOLTIP, MessageType.Info);
			}
			EditorGUILayout.EndVertical();
			DrawAutoWearing();
			EndSection();
		}

		public override void DetectAttributes()
		{
			base.DetectAttributes();

			AttributesContainer container = BundleConfig.Attributes;
			// Without an attributes container, only the base detection runs.
			if (container == null) return;

			container.InitializeContainer(typeof(WearableAttributeType), Extension);
		}

		/// <summary>
		/// Same detection as in OnEnable, minus the import settings check; called from DrawGUI when
		/// changes are detected.
		/// </summary>
		void CkeckWearableItem()
		{
			DetectAttributes();
			Extension.DetectModelGeneralInfo();
		}
	}
}
