using System;
using RaldaVio.Bundles;
using RaldaVio.Common.Response;
using RaldaVio.SDK.Editor.Helpers;
using RaldaVio.SDK.Editor.Validation;
using RaldaVio.SDK.Managers;
using RaldaVio.SDK.Validation.Message;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Holds the texture memory limit, starting at a default and refreshing it once from the validation rules.
    /// </summary>
    internal class TextureMemoryLimit
    {
        private const int DEFAULT_MEGABYTES = 160;

        public int Megabytes { get; private set; } = DEFAULT_MEGABYTES;

        private bool _isRequested;
        private Action _onChanged;

        /// <summary>
        /// Safe to call on every window redraw; only the first call actually issues the request.
        /// </summary>
        public void Load(Action onChanged)
        {
            _onChanged = onChanged;

            if (_isRequested)
                return;

            _isRequested = true;
            NetworkManager.CreateGetRequest(
                UrlHelper.GetRules,
                OnRulesLoaded);
        }

        private void OnRulesLoaded(ResponseObject response)
        {
            if (response != ResponseStatus.SUCCESS)
                return;

            var rulesValue = response.LoadAs<RulesObject>()?.GetRulesValue(
                CategoryType.UserTab,
                (int)UploadCommunication.box_texture_memory_size,
                ValidationMessageType.ERROR);
            var megabytes = rulesValue == null ? 0 : (int)rulesValue;
            if (megabytes <= 0 || megabytes == Megabytes)
                return;

            Megabytes = megabytes;
            _onChanged?.Invoke();
        }
    }
}
