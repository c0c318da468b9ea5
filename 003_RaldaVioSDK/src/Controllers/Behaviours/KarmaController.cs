/*
 * Keeps the user's karma in a static cache after one successful request to the identity service.
 * GetKarmaDTO starts a load on first access and returns a new empty UserKarma until the response
 * arrives. A failed load leaves the cache empty, so the next access tries again.
 */
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Managers;
using RaldaVio.Common.Response;
using UnityEngine;

namespace RaldaVio.SDK.Controllers.Behaviours
{
    public class KarmaController 
    {
        public const int ALLOWED_KARMA_LEVEL = 3;
       
        private static RaldaVio.User.UserKarma _karmaDTO;
        
        public static User.UserKarma GetKarmaDTO
        {
            get
            {
                if(_karmaDTO != null)
                    return _karmaDTO;
                
                LoadKarma();

                return new User.UserKarma();
            }
        }

        public static void LoadKarma()
        {
            // Only a successful load stops further calls; while a request is still pending,
            // another call sends a second request.
            if(_karmaDTO != null)
                return;
            
            NetworkManager.CreateGetRequest(UrlHelper.BaseIdentityAddress + UrlHelper.GetKarma, LoadKarmaCompleted,
                DataController.Token);
        }

        private static void LoadKarmaCompleted(ResponseObject response)
        {
            // Statuses other than SUCCESS and ERROR are ignored and leave the cache unset.
            switch ((ResponseStatus)response)
            {
                case ResponseStatus.SUCCESS:
                    _karmaDTO = response.LoadAs<User.UserKarma>();
                    break;
                case ResponseStatus.ERROR:
                    Debug.LogError("Karma loading failed: " + response?.Error?.GetMessage());
                    break;
            }
        }

        /// <summary>
        /// A level of 3 or more passes; before karma loads, the answer comes from the empty default
        /// object.
        /// </summary>
        public static bool UserCanMakePublicAvatars => GetKarmaDTO.GetLvl() >= ALLOWED_KARMA_LEVEL;
    }
}
