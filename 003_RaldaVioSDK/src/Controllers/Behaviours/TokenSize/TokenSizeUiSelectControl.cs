/*
 * Fills a Unity UI dropdown with world sizes and turns the chosen entry back into a BaseWorldType.
 * One of the Init methods must run first, because it builds _options, which the selection methods
 * index and which replaces the dropdown's option list. Every Init ends by selecting index 0. The
 * selection methods store the result in SelectedTokenSize and then raise OnSelect, so listeners
 * hear about every selection, including fallbacks.
 */
using System;
using System.Collections.Generic;
using RaldaVio.Bundles.Worlds;
using UnityEngine;
using UnityEngine.UI;

namespace RaldaVio.SDK.Controllers.Behaviours.TokenSize
{
    public class TokenSizeUiSelectControl : MonoBehaviour
    {
        [SerializeField]
        private Dropdown _tokenWorldSizeTypeList;
        /// <summary>
        /// Defaults to Token1 and falls back to it whenever a selection cannot be resolved.
        /// </summary>
        public BaseWorldType SelectedTokenSize = BaseWorldType.Token1;
        /// <summary>
        /// Labels in the order the dropdown shows them; ids passed to the selection methods index
        /// this list.
        /// </summary>
        private List<Dropdown.OptionData> _options = new();

        public void Init(List<BaseWorldType> allTokens)
        {
            // The caller's list is sorted in place by the enum's ordering, so the dropdown lists
            // sizes in ascending enum order whatever order they arrive in.
            allTokens?.Sort();

            _options = new List<Dropdown.OptionData>();
            foreach (var i in allTokens)
            {
                // The label is the upper-cased enum name with "TOKEN" removed, so Token1 becomes
                // "TOKEN1" and then "1".
                _options.Add(new Dropdown.OptionData(i.ToString().ToUpper().Replace("TOKEN", "")));
            }

            // With no sizes supplied, the dropdown still gets one entry, built the same way from
            // the enum value 0.
            if (_options.Count.Equals(0))
            {
                _options.Add(new Dropdown.OptionData(((BaseWorldType)0).ToString().ToUpper().Replace("TOKEN", "")));
            }

            _tokenWorldSizeTypeList.options = _options;
            _tokenWorldSizeTypeList.value = 0;
            // Called directly so that SelectedTokenSize and OnSelect reflect the first entry right
            // after setup.
            SelectedItem(0);
        }

        public void SelectedItemAlternative(int id)
        {
            // Any exception in the lookup or the parse, including an id outside _options, is
            // caught and leaves Token1 as the selection.
            try
            {
                var token = "TOKEN" + _options[id].text.ToUpper();
                if (string.IsNullOrEmpty(token))
                {
                    SelectedTokenSize = BaseWorldType.Token1;
                }
                else
                {
                    SelectedTokenSize = (BaseWorldType)Enum.Parse(typeof(BaseWorldType), token, true);
                }
            }
            catch (Exception e)
            {
                SelectedTokenSize = BaseWorldType.Token1;
            }

            // Raised after every call, whether parsing succeeded or fell back.
            OnSelect?.Invoke(SelectedTokenSize);
        }

        /// <summary>
        /// Same handling as SelectedItemAlternative, and it is the method every Init variant calls.
        /// </summary>
        public void SelectedItem(int id)
        {
            try
            {
                var token = "TOKEN" + _options[id].text.ToUpper();
                if (string.IsNullOrEmpty(token))
                {
                    SelectedTokenSize = BaseWorldType.Token1;
                }
                else
                {
                    SelectedTokenSize = (BaseWorldType)Enum.Parse(typeof(BaseWorldType), token, true);
                }
            }
            catch (Exception e)
            {
                SelectedTokenSize = BaseWorldType.Token1;
            }

            OnSelect?.Invoke(SelectedTokenSize);
        }

        public event Action<BaseWorldType> OnSelect;

        /// <summary>
        /// Locks or unlocks the dropdown while leaving it visible; Enable hides the whole
        /// GameObject instead.
        /// </summary>
        public void SetInteractibleState(bool isInteractible)
        {
            _tokenWorldSizeTypeList.interactable = isInteractible;
        }

        /// <summary>
        /// Enables or disables the main GameObject
        /// </summary>
        public void Enable(bool isEnable)
        {
            gameObject.SetActive(isEnable);
        }

        public void SelectedItemSecondary(int id)
        {
            try
            {
                var token = "TOKEN" + _options[id].text.ToUpper();
                if (string.IsNullOrEmpty(token))
                {
                    SelectedTokenSize = BaseWorldType.Token1;
                }
                else
                {
                    SelectedTokenSize = (BaseWorldType)Enum.Parse(typeof(BaseWorldType), token, true);
                }
            }
            catch (Exception e)
            {
                SelectedTokenSize = BaseWorldType.Token1;
            }

            OnSelect?.Invoke(SelectedTokenSize);
        }

        public void SetInteractibleStateAlternative(bool isInteractible)
        {
            _tokenWorldSizeTypeList.interactable = isInteractible;
        }

        /// <summary>
        /// Same flow as Init; only the text substitutions applied to the labels differ.
        /// </summary>
        public void InitAlternative(List<BaseWorldType> allTokens)
        {
            allTokens?.Sort();

            _options = new List<Dropdown.OptionData>();
            foreach (var i in allTokens)
            {
                _options.Add(new Dropdown.OptionData(i.ToString().ToUpper().Replace("ū", "ÿ")));
            }

            if (_options.Count.Equals(0))
            {
                _options.Add(new Dropdown.OptionData(((BaseWorldType)0).ToString().ToUpper().Replace("TOKEN", "маслины")));
            }

            _tokenWorldSizeTypeList.options = _options;
            _tokenWorldSizeTypeList.value = 0;
            SelectedItem(0);
        }
        /// <summary>
        /// Another variant of Init with its own label substitutions; it also ends with
        /// SelectedItem(0), not with SelectedItemSecondary.
        /// </summary>
        public void InitSecondary(List<BaseWorldType> allTokens)
        {
            allTokens?.Sort();

            _options = new List<Dropdown.OptionData>();
            foreach (var i in allTokens)
            {
                _options.Add(new Dropdown.OptionData(i.ToString().ToUpper().Replace("シ", "ó")));
            }

            if (_options.Count.Equals(0))
            {
                _options.Add(new Dropdown.OptionData(((BaseWorldType)0).ToString().ToUpper().Replace("TOKEN", "ダ")));
            }

            _tokenWorldSizeTypeList.options = _options;
            _tokenWorldSizeTypeList.value = 0;
            SelectedItem(0);
        }
    }
}
