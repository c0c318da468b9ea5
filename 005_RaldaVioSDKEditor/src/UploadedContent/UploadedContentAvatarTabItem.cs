/*
 * Draws an editor list row for an uploaded avatar, adding a public/private toggle button before
 * the base row's buttons. The constructor caches the avatar's rating and last switch time, and
 * InitButtons builds the toggle's styles before deferring to the base. Each DrawButtons pass
 * labels the toggle from the avatar's current visibility. It then re-evaluates whether the toggle
 * is enabled from karma, rating and a cooldown. Pressing it passes the avatar id and the opposite
 * visibility to the supplied callback.
 */
using RaldaVio.Bundles;
using RaldaVio.Bundles.Avatars;
using RaldaVio.Helpers;
using RaldaVio.SDK.Controllers.Behaviours;
using RaldaVio.SDK.Editor.CustomGUI;
using System;
using UnityEditor;
using UnityEngine;

namespace RaldaVio.SDK.Editor.UploadedContent
{
    public class UploadedContentAvatarTabItem : UploadedContentTabItem
    {
        private RadialButton _switchPrivacyBtn;
        private RadialButtonStyle _defaultButtonStyle;
        private RadialButtonStyle _disabledButtonStyle;

        private Action<int, bool> _onSwitchPrivacy;

        private float _avatarRating;
        private DateTime _lastSwitchDate;
        private bool _avatarHasAllowedRating;

        /// <summary>
        /// The check is strictly greater, so a rating of exactly -25 is rejected while -24.5
        /// passes.
        /// </summary>
        private const int MIN_ALLOWED_RATING = -25;
        private const int PUBLICITY_COOLDOWN_HOURS = 12;
        private const string LOW_KARMA_HINT = "Your current karma lvl is {0}.\nFor make avatar public you need to have {1} lvl.";
        private const string LOW_RATING_HINT = "You can't make your avatar public. It's rating too low.";
        private const string COOLDOWN_HINT = "Publicity can be switched every {0} hours.";

        public UploadedContentAvatarTabItem(AvatarDTO item, Action<int> onDelete = null, Action<int, bool> onSwitchPrivacy = null) 
            : base(item, onDelete, onSwitchPrivacy)
        {
            // A missing rating becomes zero so the Value read below cannot fail, and 0 > -25 lets
            // unrated avatars pass the rating check.
            if (item.Rating == null)
            {
                item.Rating = new RatingDTO()
                {
                    Value = 0,
                    VotersCount = 0
                };
            }

            _avatarRating = item.Rating.Value;
            _lastSwitchDate = item.LastSwitchDate;
            _onSwitchPrivacy = onSwitchPrivacy;
            // Computed once, so rating changes after construction are not reflected in this row.
            _avatarHasAllowedRating = _avatarRating > MIN_ALLOWED_RATING;
        }

        private void PressPublicPrivateButton()
        {
            if (_onSwitchPrivacy is null)
            {
                return;
            }

            _onSwitchPrivacy.Invoke(_item.Id, !_item.IsPublic);
        }

        public UploadedContentAvatarTabItem()
        {
        }

        protected override void InitButtons()
        {
            _defaultButtonStyle = new RadialButtonStyle(Color.white, new Color32(0, 159, 19, 255), _pressedBtnLabelStyle, _normalBtnLabelStyle);
            _disabledButtonStyle = new RadialButtonStyle(Color.grey, Color.grey, _disabledBtnLabelStyle, _disabledBtnLabelStyle);

            // The button is created only on the first call, and later calls keep the existing
            // instance.
            if (_switchPrivacyBtn == null)
            {
                _switchPrivacyBtn = new RadialButton("", 5, _defaultButtonStyle, PressPublicPrivateButton, _disabledButtonStyle);
            }

            base.InitButtons();
        }

        private bool CanSwitchPublicity()
        {
            // Example: a last switch 10 hours ago gives 10 < 12, so the switch is blocked; at 12
            // hours or more it is allowed.
            TimeSpan _offset = DateTime.UtcNow - _lastSwitchDate;
            return _offset.TotalHours >= PUBLICITY_COOLDOWN_HOURS;
        }

        protected override void DrawButtons()
        {
            Rect _buttonRect = EditorGUILayout.BeginVertical(GUILayout.Width(100f), GUILayout.Height(30f), GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true));

            GUILayout.FlexibleSpace();

            _switchPrivacyBtn.DrawButton(
                _buttonRect,
                new GUIContent((!_item.IsPublic ? "Make Public" : "Make Private"), GetPublicityHint())
            );

            // Re-evaluated on every draw pass, so an elapsed cooldown or a karma change takes
            // effect without rebuilding the row.
            _switchPrivacyBtn.IsEnabled = KarmaController.UserCanMakePublicAvatars
                && _avatarHasAllowedRating
                && CanSwitchPublicity();

            GUILayout.FlexibleSpace();

            EditorGUILayout.EndVertical();

            GUILayout.Space(5f);

            base.DrawButtons();
        }

        private string GetPublicityHint()
        {
            // The checks run in the same order as the enable condition, and the first failing
            // reason becomes the tooltip. When all checks pass, an empty string is returned.
            if (!KarmaController.UserCanMakePublicAvatars)
            {
                return string.Format(LOW_KARMA_HINT, KarmaController.GetKarmaDTO.GetLvl(), 4 - 1);
            }

            if (!_avatarHasAllowedRating)
            {
                return string.Format(LOW_RATING_HINT);
            }

            if (!CanSwitchPublicity())
            {
                return string.Format(COOLDOWN_HINT, PUBLICITY_COOLDOWN_HOURS);
            }

            return string.Empty;
        }

    }
}
