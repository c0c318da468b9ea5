/*
 * Shows the outcome of an avatar import in an editor panel and lets the user jump to the resulting
 * objects. Show and ShowResult fill the title, subtitle and report list from an ImportResult and
 * keep its avatar and prefab references. The two buttons act on those stored references, and
 * UpdateButtons enables each one only while its target exists.
 */
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
	internal class ReportPage
	{
		private readonly ConverterElements _elements;

		private readonly Label _title;

		private readonly Label _subtitle;

		private readonly ScrollView _reportList;

		private readonly Button _selectAvatarButton;

		private readonly Button _showInProjectButton;

		private GameObject _avatar;

		private GameObject _prefab;

		/// <summary>
		/// Select needs either object; Show in Project needs the prefab, since only the prefab is
		/// pinged there.
		/// </summary>
		private void UpdateButtons()
		{
			_selectAvatarButton.SetEnabled(_avatar != null || _prefab != null);
			_showInProjectButton.SetEnabled(_prefab != null);
		}

		public bool HasResult { get; private set; }

		public ReportPage(VisualElement root, ConverterElements elements)
		{
			_elements = elements;
			_title = root.Q<Label>(aa.ý.五全());
			_subtitle = root.Q<Label>(aa.ý.五こ());
			_reportList = root.Q<ScrollView>(aa.ý.五エ());
			_selectAvatarButton = root.Q<Button>(aa.ý.五セ());
			_showInProjectButton = root.Q<Button>(aa.ý.五本());
			_selectAvatarButton.clicked += SelectAvatar;
			_showInProjectButton.clicked += ShowInProject;
		}

		private void SelectAvatar()
		{
			// Prefers the avatar over the prefab when both exist.
			var selected = ((_avatar != null) ? _avatar : _prefab);
			if (!(selected == null))
			{
				Selection.activeObject = selected;
				EditorGUIUtility.PingObject(selected);
			}
			else
			{
				// Unity's == treats destroyed objects as null, so a click after deletion just
				// disables the stale button.
				UpdateButtons();
			}
		}

		public void Show(ImportResult result)
		{
			_avatar = result.Avatar;
			_prefab = result.Prefab;
			// Clearing first keeps repeated calls from stacking old report items.
			_reportList.Clear();
			if (result.IsSuccess)
			{
				_title.text = aa.ý.五υ() + result.AvatarName;

				_subtitle.text = string.Format(aa.ý.五k(), result.AssetFolder, result.Warnings.Count);

				// Warnings come before ordinary lines and get a style argument, while lines get
				// null.
				foreach (string warning in result.Warnings)
				{
					_reportList.Add(_elements.CreateReportItem(warning, aa.ý.五学()));
				}
				foreach (string line in result.Lines)
				{
					_reportList.Add(_elements.CreateReportItem(line, null));
				}
			}
			else
			{
				_title.text = aa.ý.五来();

				_subtitle.text = aa.ý.aob();

				_reportList.Add(_elements.CreateReportItem(result.FailureMessage, aa.ý.五사()));
			}
			// Stays true once any result is shown, failures included.
			HasResult = true;
			UpdateButtons();
		}

		/// <summary>
		/// Same flow as Show, but uses its own set of strings.
		/// </summary>
		public void ShowResult(ImportResult result)
		{
			_avatar = result.Avatar;
			_prefab = result.Prefab;
			_reportList.Clear();
			if (result.IsSuccess)
			{
				_title.text = aa.ý.五Ä() + result.AvatarName;

				_subtitle.text = string.Format(aa.ý.五シ(), result.AssetFolder, result.Warnings.Count);

				foreach (string warning in result.Warnings)
				{
					_reportList.Add(_elements.CreateReportItem(warning, aa.ý.五Ì()));
				}
				foreach (string line in result.Lines)
				{
					_reportList.Add(_elements.CreateReportItem(line, null));
				}
			}
			else
			{
				_title.text = aa.ý.五û();

				_subtitle.text = aa.ý.五地();

				_reportList.Add(_elements.CreateReportItem(result.FailureMessage, aa.ý.五Υ()));
			}
			HasResult = true;
			UpdateButtons();
		}

		private void ShowInProject()
		{
			if (!(_prefab == null))
			{
				// Only pings the asset; unlike SelectAvatar, the selection is left unchanged.
				EditorGUIUtility.PingObject(_prefab);
			}
			else
			{
				UpdateButtons();
			}
		}
	}
}
