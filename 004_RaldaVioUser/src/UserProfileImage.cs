/*
 * Describes a profile picture and a background, each either an external NFT URL or an uploaded
 * image whose type string, with "image/" removed, picks the file extension. The URL getters return
 * a relative path with a literal {0} placeholder left for the caller to fill.
 */
using System;

namespace RaldaVio.User
{
    [Serializable]
    public class UserProfileImage
    {
        public bool CustomProfileLink;
        public string ProfileLink;

        public string PictureType;
        public bool PictureNFT;
        public string PictureNFTURL;

        public string BackgroundType;
        public bool BackgroundNFT;
        public string BackgroundNFTURL;
        public string BackgroundColor;

        /// <summary>
        /// Case-sensitive substring check; a null type gives false.
        /// </summary>
        public bool IsGifPicture()
            => PictureType?.Contains("gif") ?? false;
        public bool IsGifBackground()
            => BackgroundType?.Contains("gif") ?? false;
        /// <summary>
        /// With PictureNFT set, the NFT URL is returned as is, even if null. Otherwise PictureType
        /// "image/gif" yields "userimage/{0}/userprofileimage.gif", and a null or empty type falls
        /// back to png.
        /// </summary>
        public string GetUrlToProfileImage()
        {
            if (PictureNFT)
                return PictureNFTURL;

            var type = "png";
            if (!string.IsNullOrEmpty(PictureType)) {
                type = PictureType.Replace("image/", string.Empty);
            }

            return $"userimage/{{0}}/userprofileimage.{type}";
        }
        public string GetUrlToProfileBackground()
        {
            if (BackgroundNFT)
                return BackgroundNFTURL;

            var type = "png";
            if (!string.IsNullOrEmpty(BackgroundType)) {
                type = BackgroundType.Replace("image/", string.Empty);
            }

            return $"backgroundprofile/{{0}}/background.{type}";
        }

        public override string ToString()
        {
            return $"{CustomProfileLink}|" +
                $"{ProfileLink}|" +
                $"{PictureType}|" +
                $"{PictureNFT}|" +
                $"{PictureNFTURL}|" +
                $"{BackgroundType}|" +
                $"{BackgroundNFT}|" +
                $"{BackgroundNFTURL}|" +
                $"{BackgroundColor}";
        }
    }
}
