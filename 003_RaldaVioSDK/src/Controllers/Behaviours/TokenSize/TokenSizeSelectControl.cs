/*
 * Lists the allowed world sizes in a dropdown and turns the chosen entry back into an
 * EthereumWorldType. Init shows each enum name in upper case with underscores as slashes, so a
 * member AB_CD appears as AB/CD. SelectedItem reverses that text and parses it, falling back to
 * POL when the index is out of range or parsing fails, then raises OnSelect.
 */
using System;
using System.Collections.Generic;
using RaldaVio.Bundles.Worlds.Blockchain;
using UnityEngine;
using UnityEngine.UI;

namespace RaldaVio.SDK.Controllers.Behaviours.TokenSize
{
    /// <summary>
    /// Token size select control 
    /// </summary>
    public class TokenSizeSelectControl : MonoBehaviour
    {
        [SerializeField] private Dropdown _tokenWorldSizeTypeList;

        public EthereumWorldType SelectedTokenSize;

        public TokenSizeEvent OnSelect;

        /// <summary>
        /// Init allow token list 
        /// </summary>
        public void Init(List<EthereumWorldType> allTokens)
        {
            _options = new List<Dropdown.OptionData>();
            foreach (EthereumWorldType myDropList in allTokens)
            {
               _options.Add(new Dropdown.OptionData(myDropList.ToString().ToUpper().Replace("_","/")));
            }
            _tokenWorldSizeTypeList.options = _options;
            // Raises the change event for index 0 so listeners get the first entry as if it were
            // picked.
            _tokenWorldSizeTypeList.onValueChanged?.Invoke(0);
        }

        private List<Dropdown.OptionData> _options = new List<Dropdown.OptionData>();
        
        /// <summary>
        /// Select item from list of options
        /// </summary>
        public void SelectedItem(int id)
        {
            try
            {
                var value = _options[id].text.ToUpper().Replace("/", "_");
                if (string.IsNullOrEmpty(value))
                {
                    SelectedTokenSize = EthereumWorldType.POL;
                }
                else
                {
                    // Enum.Parse is case-sensitive here, so a member name with lowercase letters
                    // fails and falls back to POL.
                    SelectedTokenSize = (EthereumWorldType)Enum.Parse(typeof(EthereumWorldType), value);
                }
            }
            catch (Exception)
            {
                SelectedTokenSize = EthereumWorldType.POL;
            }

            OnSelect?.Invoke(SelectedTokenSize);
            Debug.Log("Select token size world : " +SelectedTokenSize.ToString());
        }

        /// <summary>
        /// Enable/Disable 
        /// </summary>
        public void Enable(bool isEnable)
        {
            gameObject.SetActive(isEnable);
        }
    }
}
