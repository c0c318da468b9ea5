/*
 * An editor utility window that checks a chosen GameObject for asset bundle building and shows the
 * validation results before the build starts. GetOrCreateWindow sets the static size, opens the
 * window and calls Init, which clones a template into the static Root, finds the named elements
 * and shows a spinning loading logo. InitBuilder then creates an AssetBundleBuilder, and its ready
 * callback calls SetupInfoOnUi, which shows the rank and validation rows, enables or disables the
 * build button and stops the spinner. Build checks again, closes the window and defers
 * BuildAssetBundle to the editor's delayCall.
 */
using RaldaVio.Bundles;
using RaldaVio.SDK.Editor.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor.UIToolkitWindows
{
    public class WindowBuildAndUpload : EditorWindow
    {
		#region Fields

		/// <summary>
		/// Set by GetOrCreateWindow. It is cleared by CloseWindow, and by OnDestroy only when it
		/// still points to the window being destroyed.
		/// </summary>
		public static WindowBuildAndUpload Instance;

		/// <summary>
		/// Static so it can be set before GetWindow creates the window. OnEnable then reads it for
		/// the fixed size, and Init uses it to center the window.
		/// </summary>
		private static Vector2 WindowSize;

		/// <summary>
		/// Holds the rootVisualElement of whichever window last ran OnEnable. Init and the static
		/// SelectVisualTreeAsset both build into it.
		/// </summary>
		public static VisualElement Root;

		#endregion

		#region Field references

		private AssetBundleBuilder _bundleBuilder;
		private GameObject SourceGameObject;
		private VisualTreeAsset TemplateRowItem_Attribute;
		private VisualElement SectionLeft;
		private ScrollView ScrollViewAttributes;
		private VisualElement AttributesContainer;
		/// <summary>
		/// Filled by UpdateAttributesMessagesSection and read by Build_AttributesCount, so it has
		/// to be refreshed before the rows are built.
		/// </summary>
		private List<ValidationRecordDTO> ValidationRecordsList;
		private VisualElement SectionRight;
		private VisualElement ScrollViewCreditCost;
		private VisualElement PerformanceRankIconsHolder;
		private VisualElement PerformanceRankTextHolder;
		private VisualElement PerformanceRankErrorHolder;
		private VisualElement IsPublicHolder;
		private Label PerformanceRankText;
		private CUIToolkitCheckbox IsPublicCheckBox;
		private CUIToolkitButton BuildButton;
		private VisualElement LoadingLogo;
		private VisualElement LoadingLogoRotatingPart;
		/// <summary>
		/// Time of the last spinner step; Update compares editor time against it.
		/// </summary>
		private double RotatingExagonT0;
		private float ExagonAngle;
		/// <summary>
		/// Gates Update, so the logo only rotates between Init and SetupInfoOnUi.
		/// </summary>
		private bool EnableLoadingIcon;

		private CategoryType BundleType;

		/// <summary>
		/// Supplies the window title. The indexer lookup in Init throws for a category that has no
		/// entry here.
		/// </summary>
		private readonly Dictionary<CategoryType, string> CategoryTypeText = new Dictionary<CategoryType, string>
			{
				{ CategoryType.Avatars, "Avatar" },
				{ CategoryType.Wearables, "Wearable" },
				{ CategoryType.BuildingItems, "Building Item" },
				{ CategoryType.Gimmick, "Gimmick" },
				{ CategoryType.Worlds, "World" },
				{ CategoryType.Toolset, "Tool Set" }
			};

		#endregion


		#region Const fields

		private const string VALIDATION_DOC_URL = "https://docs.example/documentation/sdk/validation-system";

		#endregion

		#region Init

		/// <summary>
		/// Order matters: the size must be set before GetWindow, and the category and source must
		/// be stored before Init reads them.
		/// </summary>
		public static WindowBuildAndUpload GetOrCreateWindow(
				CategoryType categoryType,
				GameObject sourceGameObject = null)
		{
			SetWindowSize(categoryType);
			// With utility: true an already open window is reused. Creating a new one runs
			// OnEnable, which assigns Root before Init uses it.
			var window = GetWindow<WindowBuildAndUpload>(utility: true);
			Instance = window;
			window.BundleType = categoryType;
			window.SourceGameObject = sourceGameObject;
			window.Init();
			return window;
		}

		/// <summary>
		/// Closes every loaded instance, including ones not tracked by Instance.
		/// </summary>
		public static void CloseWindow()
		{
			WindowBuildAndUpload[] windows = Resources.FindObjectsOfTypeAll<WindowBuildAndUpload>();
			for (int i = 0; i < windows.Length; i++)
				windows[i].Close();

			Instance = null;
		}

		/// <summary>
		/// Runs after each editor load or domain reload. delayCall waits until loading finishes,
		/// then closes any windows whose static state the reload has reset.
		/// </summary>
		[InitializeOnLoadMethod]
		public static void CleanWindows()
		{
			EditorApplication.delayCall += () =>
				Resources.FindObjectsOfTypeAll<WindowBuildAndUpload>().ToList().ForEach(window => window.Close());
		}

		private void Init()
		{
			// Clearing first keeps a reused window from stacking a second copy of the template.
			Root.Clear();

			SelectVisualTreeAsset(BundleType);

			// Centers the window on the main editor window. For example, a main window at (0,0)
			// sized 1920x1080 has center (960,540), so an 800x800 window is placed at (560,140).
			Rect main = EditorGUIUtility.GetMainWindowPosition();
			Vector2 center = main.center;
			position = new Rect(
					center - (WindowSize / 2),
					WindowSize
			);

			TemplateRowItem_Attribute = AssetDatabase.LoadAssetAtPath<VisualTreeAsset>(
					Consts.ATTRIBUTE_ROW_TEMPLATE_PATH
			);

			// Falls back to the editor selection. This can still leave the source null, in which
			// case InitBuilder logs an error.
			if (SourceGameObject == null)
				SourceGameObject = GetSelectedGameObject();

			Root.Q<Label>("WindowTitle").text = CategoryTypeText[BundleType];

			// The elements are found by nameof, so their names in the template must match these
			// field names.
			SectionLeft = Root.Q(nameof(SectionLeft));
			ScrollViewAttributes = SectionLeft.Q<UnityEngine.UIElements.ScrollView>(nameof(ScrollViewAttributes));
			AttributesContainer = ScrollViewAttributes.Q<VisualElement>(nameof(AttributesContainer));

			// The Toolset template has no right section, so these fields stay null. SetupInfoOnUi
			// guards with the same condition.
			if (BundleType != CategoryType.Toolset)
			{
				SectionRight = Root.Q(nameof(SectionRight));

				new CUIToolkitButton(Root, "DocumentationButton", ShowDocumentation);

				PerformanceRankIconsHolder = SectionRight.Q(nameof(PerformanceRankIconsHolder));
				PerformanceRankTextHolder = SectionRight.Q(nameof(PerformanceRankTextHolder));
				PerformanceRankText = SectionRight.Q<Label>(nameof(PerformanceRankText));

				if (BundleType == CategoryType.Avatars)
				{
					IsPublicHolder = SectionRight.Q(nameof(IsPublicHolder));
					// The public checkbox exists only for avatars and starts unchecked.
					IsPublicCheckBox = new CUIToolkitCheckbox(Root, nameof(IsPublicCheckBox), false, SetIsPublicState);
				}

				PerformanceRankErrorHolder = SectionRight.Q(nameof(PerformanceRankErrorHolder));
			}

			BuildButton = new CUIToolkitButton(Root, nameof(BuildButton), Build);

			// The spinner stays visible until SetupInfoOnUi hides it.
			SetEnableLoadiongIcon(true);
		}

		#endregion

		#region Asset bundle builder

		private void InitAssetBundleBuilder(Action<bool> onAssetBundleBuiulderReady)
		{
			_bundleBuilder = new AssetBundleBuilder();
			_bundleBuilder.Init(
					SourceGameObject,
					onAssetBundleBuiulderReady
			);
		}

		/// <summary>
		/// Writes the checkbox state straight into the builder, so the builder has to exist before
		/// the checkbox is toggled.
		/// </summary>
		private void SetIsPublicState(bool isPublic)
		{
			_bundleBuilder.IsPublic = isPublic;
		}

		#endregion

		#region On Events

		/// <summary>
		/// Public entry point that starts validation. Without a source object it only logs an
		/// error, and the spinner keeps running.
		/// </summary>
		public void InitBuilder()
		{
			if (SourceGameObject == null)
			{
				Debug.LogError(Consts.SOURCE_GAMEOBJECT_MISSING_ERROR);
				return;
			}

			InitAssetBundleBuilder(OnAssetBundleBuilderReady);
		}

		private void OnEnable()
		{
			titleContent = new GUIContent(Consts.BUILD_WINDOW_TITLE);
			// Setting minSize equal to maxSize fixes the window size.
			minSize = WindowSize;
			maxSize = WindowSize;
			Root = rootVisualElement;
		}

		private void OnDestroy()
		{
			if (Instance == this) Instance = null;
		}

		#endregion


		#region UI setup

		/// <summary>
		/// Toggles panels by buildability: the rank icons and text when the object can be built,
		/// the error holder when it cannot.
		/// </summary>
		private void SetupInfoOnUi(bool canBeBuild)
		{
			if (BundleType != CategoryType.Toolset)
			{
				UIToolkitHelper.SetActive(SectionRight, true);

				// panel showing the performance rank icons
				UIToolkitHelper.SetActive(PerformanceRankIconsHolder, canBeBuild);

				// panel showing the performance rank text and error
				UIToolkitHelper.SetActive(PerformanceRankTextHolder, canBeBuild);
				UIToolkitHelper.SetActive(PerformanceRankErrorHolder, !canBeBuild);

				if (canBeBuild)
				{
					PerformanceRankType performanceRank = _bundleBuilder.GetPerformanceRankType();
					// Only the icon for the current rank becomes opaque; the other icons keep the
					// opacity the template gives them.
					GetPerformanceRankVisualElement(SectionRight, performanceRank).style.opacity = 1;
					PerformanceRankText.text = Consts.PERFORMANCE_RANK_TEXT_PREFIX + performanceRank.ToString();
				}

				if (BundleType == CategoryType.Avatars)
					UIToolkitHelper.SetActive(IsPublicHolder, canBeBuild);
			}

			BuildButton.SetDisable(!canBeBuild);

			// Records are refreshed before the rows are rebuilt from them.
			UpdateAttributesMessagesSection();
			Build_AttributesCount();

			SetEnableLoadiongIcon(false);
		}

		private static void SetWindowSize(CategoryType categoryType)
		{
			if (categoryType != CategoryType.Toolset)
				WindowSize = new Vector2(800, 800);
			else
				WindowSize = new Vector2(800, 300);
		}

		/// <summary>
		/// Static, so it relies on OnEnable having already set Root.
		/// </summary>
		private static void SelectVisualTreeAsset(CategoryType categoryType)
		{
			VisualTreeAsset visualTree;
			if (categoryType == CategoryType.Toolset)
			{
				visualTree = AssetDatabase.LoadAssetAtPath<VisualTreeAsset>(
						Consts.TOOLSET_WINDOW_TEMPLATE_PATH
				);
			}
			else
			{
				visualTree = AssetDatabase.LoadAssetAtPath<VisualTreeAsset>(
						Consts.BUILD_WINDOW_TEMPLATE_PATH
				);
			}

			visualTree.CloneTree(Root);
		}

		private VisualElement GetPerformanceRankVisualElement(VisualElement section, PerformanceRankType performanceRank)
		{
			switch (performanceRank)
			{
				case PerformanceRankType.Heavy:       return section.Q("Poor");
				case PerformanceRankType.Unoptimized: return section.Q("Medium");
				case PerformanceRankType.Balanced:    return section.Q("Good");
				case PerformanceRankType.Efficient:   return section.Q("Excellent");
			}

			// Any rank not listed above falls back to the Poor icon.
			return section.Q("Poor");
		}

		#endregion

		#region Build logic

		private GameObject GetSelectedGameObject()
		{
			if (Selection.gameObjects == null)
				return Selection.activeGameObject;

			// When more than one object is selected, an error pop-up is shown and null is
			// returned. Otherwise the active object is returned, which is null if nothing is
			// selected.
			if (Selection.gameObjects.Length > 1)
			{
				WindowPopUpInfo.ShowError(Consts.MULTIPLE_SELECTION_ERROR_TITLE, Consts.MULTIPLE_SELECTION_ERROR_MESSAGE);
				return null;
			}

			return Selection.activeGameObject;
		}

		private void ShowDocumentation() => Application.OpenURL(VALIDATION_DOC_URL);

		private void OnAssetBundleBuilderReady(bool success)
		{
			// On failure SetupInfoOnUi is never called, so the spinner stays visible.
			if (!success)
			{
				WindowPopUpInfo.ShowError(Consts.BUILDER_INIT_ERROR_TITLE, Consts.BUILDER_INIT_ERROR_MESSAGE);
				return;
			}
			bool canBeBuild = _bundleBuilder.CanBeBuild();
			SetupInfoOnUi(canBeBuild);
		}

		private void Build()
		{
			// CanBeBuild is checked again at click time; on failure the UI is redrawn with the
			// build button disabled.
			if (!_bundleBuilder.CanBeBuild())
			{
				SetupInfoOnUi(false);
				return;
			}

			UpdateAttributesMessagesSection();

			// The builder is copied into a local so the deferred lambda keeps it without going
			// through the window that Close destroys.
			var bundleBuilder = _bundleBuilder;
			Close();
			EditorApplication.delayCall += () => bundleBuilder.BuildAssetBundle();
		}

		private void UpdateAttributesMessagesSection()
		{
			ValidationRecordsList = _bundleBuilder.GetValidationRecords();
		}

		/// <summary>
		/// Rebuilds the list from scratch, adding one row per validation record.
		/// </summary>
		private void Build_AttributesCount()
		{
			AttributesContainer.Clear();
			foreach (ValidationRecordDTO record in ValidationRecordsList)
			{
				var _ = new AttributeRow(
					AttributesContainer,
					TemplateRowItem_Attribute,
					validated: record.IsValidated(),
					title: record.GetTitle(BundleType),
					components: record.GetComponentsMessage(),
					credits: record.GetPointsMessage(),
					rank: record.UsageRank
				);
			}
		}

		/// <summary>
		/// Creates one template instance inside the container, then sets the marker color, the icon
		/// and the three labels.
		/// </summary>
		private class AttributeRow
		{
			private readonly Dictionary<PerformanceRankType, Color> AttributeColors;

			public AttributeRow(
					VisualElement rootContainer,
					VisualTreeAsset template,

					bool validated,
					string title,
					string components,
					string credits,
					PerformanceRankType rank = PerformanceRankType.Heavy,
					Action callback = null
			)
			{
				AttributeColors = new Dictionary<PerformanceRankType, Color>
				{
					{ PerformanceRankType.Heavy, UIToolkitHelper.ColorHex(Consts.RANK_COLOR_POOR) },
					{ PerformanceRankType.Unoptimized, UIToolkitHelper.ColorHex(Consts.RANK_COLOR_MEDIUM) },
					{ PerformanceRankType.Balanced, UIToolkitHelper.ColorHex(Consts.RANK_COLOR_GOOD) },
					{ PerformanceRankType.Efficient, UIToolkitHelper.ColorHex(Consts.RANK_COLOR_EXCELLENT) }
				};

				VisualElement row = template.Instantiate();
				rootContainer.Add(row);

				SetVisualElementColor(row, rank, validated);
				SetIcon(row, rank, validated);

				row.Q<Label>("Title").text = title;
				row.Q<Label>("Components").text = components;
				row.Q<Label>("Credits").text = credits;
			}

			private void SetVisualElementColor(VisualElement element, PerformanceRankType rank, bool validated)
			{
				// Validated rows take their rank color and failed rows the error color. Only the
				// left, top and bottom borders are colored.
				Color color = validated ? AttributeColors[rank] : GetErrorColor();

				VisualElement marker = element.Q("Marker");
				marker.style.borderLeftColor = color;
				marker.style.borderTopColor = color;
				marker.style.borderBottomColor = color;
			}

			private Color GetErrorColor()
			{
				return UIToolkitHelper.ColorHex(Consts.ERROR_COLOR);
			}

			private void SetIcon(VisualElement element, PerformanceRankType rank, bool validated)
			{
				// For example, a validated Balanced row loads RANK_ICON_PREFIX + "Balanced" +
				// ICON_EXTENSION from the icons folder under the root path. Rows that failed
				// validation use the Excluded icon instead.
				string iconFile = validated
					? Consts.RANK_ICON_PREFIX + rank.ToString() + Consts.ICON_EXTENSION
					: "Excluded" + Consts.ICON_EXTENSION;

				VisualElement icon = element.Q("Icon");
				Texture2D tex2D = AssetDatabase.LoadAssetAtPath<Texture2D>(
						PathsHelper.GetRootPath() + Consts.ICONS_FOLDER + iconFile
				);
				icon.style.backgroundImage = new StyleBackground(tex2D);
			}
		}

		private enum AttributeType
		{
			Accepted = 0,
			Warning = 1,
			Error = 2,
		}

		#endregion

		#region LoadingLogo behaviour

		private void SetEnableLoadiongIcon(bool enable)
		{
			// Re-queries both logo elements on every call, so it works straight after Init clones
			// the template.
			LoadingLogo = Root.Q("LoadingLogo");
			LoadingLogoRotatingPart = Root.Q("LoadingLogoRotatingPart");
			LoadingLogo.style.display = enable ? DisplayStyle.Flex : DisplayStyle.None;
			EnableLoadingIcon = enable;
		}

		private void Update()
		{
			if (!EnableLoadingIcon)
				return;

			// Every tick longer than 0.1 seconds applies the stored angle and then advances it by
			// 60°, cycling 0, 60, … 300, 0. This gives six steps per turn.
			if ((EditorApplication.timeSinceStartup - RotatingExagonT0) > 0.1f)
			{
				LoadingLogoRotatingPart.transform.rotation = Quaternion.Euler(0, 0, ExagonAngle);
				ExagonAngle = (ExagonAngle + 60f) % 360f;
				RotatingExagonT0 = EditorApplication.timeSinceStartup;
			}
		}

		#endregion
    }
}
