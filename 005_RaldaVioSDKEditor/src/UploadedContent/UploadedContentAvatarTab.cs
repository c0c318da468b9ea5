/*
 * Shows uploaded avatars in an editor tab and lets each one be deleted or switched between public
 * and private. SetupTabContent turns the fetched avatar list into tab items that carry the delete
 * and privacy callbacks. A privacy switch sends a request, and a success reply reloads the whole
 * tab.
 */
using System.Collections.Generic;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Avatars;
using RaldaVio.Common.Response;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Managers;
using UnityEngine;
namespace RaldaVio.SDK.Editor.UploadedContent
{
	public class UploadedContentAvatarTab : UploadedContentTab<AvatarDTO>
    {
        public UploadedContentAvatarTab() : base(CategoryType.Avatars)
        {
        }

        private void OnSwitchPrivacy(int id, bool isPublic)
        {
            // The avatar id and the requested visibility are formatted into the privacy URL
            // template, and the reply goes to SwitchPrivacySuccessCompleted.
            NetworkManager.TrySwitchPrivacy(string.Format(UrlHelper.UpdatePrivacyAvatar, id, isPublic), SwitchPrivacySuccessCompleted);
        }

        private void SwitchPrivacySuccessCompleted(ResponseObject response)
        {
            // The reply is cast to a status, and any status other than SUCCESS or ERROR is
            // ignored.
            switch ((ResponseStatus)response)
            {
                case ResponseStatus.SUCCESS:
                    LoadTabContent();
                    break;
                
                case ResponseStatus.ERROR:
                    Debug.LogError("Content not deleted\n" + response?.Error?.GetMessage());
                    break;
            }
        }

        protected override void SetupTabContent(List<AvatarDTO> conent)
        {
            // A null list clears the current items, while a non-null list is appended to _content
            // without clearing it first.
            if (conent is not null)
            {
                foreach (var avatarModel in conent)
                {
                    _content.Add(new UploadedContentAvatarTabItem(avatarModel, OnDeleteItem, OnSwitchPrivacy));
                }
            }
            else
            {
                _content?.Clear();
            }

            // The tab is marked as set and loading ends even for a null list, but the count is
            // refreshed only when _content exists.
            IsSetContent = true;

            if (_content is not null)
            {
                _contentCount = _content.Count;
            }
           
            _isContentLoading = false;
        }

        protected override string GetTabContentUrl()
        {
            // The tab's category is appended to the list URL.
            return UrlHelper.GetFullBundleInfoListByContentType + _tabType;
        }
    }
}
