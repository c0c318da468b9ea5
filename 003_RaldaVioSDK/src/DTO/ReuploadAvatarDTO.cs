/*
 * Carries an avatar re-upload's Id, creator user id and SDK framework version.
 */
using System;
using RaldaVio.Bundles;
using RaldaVio.Common.SDK;

namespace RaldaVio.SDK.DTO
{
    /// <summary>
    /// 아바타 재업로드를 위한 DTO 클래스
    /// </summary>
    [Serializable]
    public class ReuploadAvatarDTO
    {
        public int Id;
        public string CreatorUserId;
        public VersionSDKFramework Version;
    }
}
