/*
 * Configures a placeholder text field for different kinds of verification code. Each Setup method
 * sets maxLength and the placeholder text, and either registers or unregisters OnCodeInputChanged.
 * While that handler is registered, every edit is reduced to digits and cut to maxLength. The
 * login, verification, activation, email and phone setups use the digit filter with six
 * characters. The authenticator, recovery and backup setups remove the filter. Every setup returns
 * without effect if the base constructor found no field.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

namespace RaldaVio.SDK.Editor.UIToolkitWindows
{
    public class UIToolkitTwoFATextField : UIToolkitPlaceholderTextField
    {
        public UIToolkitTwoFATextField(VisualElement higherParent, string textFieldName, System.Action<KeyDownEvent> onKeyDown = null) 
            : base(higherParent, textFieldName, onKeyDown)
        {
        }
        public void Setup2FALoginFieldCodeSettings()
        {
            if (_input == null)
                return;
            
            _input.maxLength = 6;
            _input.RegisterValueChangedCallback(OnCodeInputChanged);
            SetPlaceholderTest("Enter login code");
        }
        
        public void SetupPassFieldCodeSettings()
        {
            if (_input == null)
                return;
            
            _input.maxLength = 6;
            _input.RegisterValueChangedCallback(OnCodeInputChanged);
            SetPlaceholderTest("Enter verification code");
        }
        /// <summary>
        /// For a pasted "12-34 5678", the digits "12345678" are cut to "123456". That value is
        /// written without a change event, so this handler is not re-entered by its own write.
        /// </summary>
        private void OnCodeInputChanged(ChangeEvent<string> evt)
        {
            if (_input == null)
                return;

            var rawValue = evt.newValue;
            // char.IsDigit accepts any Unicode decimal digit, not only ASCII 0–9.
            var value = new string(rawValue.Where(char.IsDigit).ToArray());
            if (value.Length > _input.maxLength)
                value = value.Substring(0, _input.maxLength);

            if (value != evt.newValue) _input.SetValueWithoutNotify(value);
            // Called directly because the silent write skips the base class's value-changed
            // callback.
            UpdatePlaceholderVisibility();
        }
        public void Setup2FAActivationFieldCodeSettings() {
            if (_input == null)
                return;
            
            _input.maxLength = 6;
            _input.RegisterValueChangedCallback(OnCodeInputChanged);
            SetPlaceholderTest("파트너의 스위치폰에 표시된 6자리 숫자를 입력하세요");
        }
        public void SetupEmailCodeSettings()
        {
            if (_input == null)
                return;
            
            _input.maxLength = 6;
            _input.RegisterValueChangedCallback(OnCodeInputChanged);
            SetPlaceholderTest("Enter your 6 digit code");
        }
        public void SetupAuthenticatorCodeSettings()
        {
            if (_input == null)
                return;
            
            _input.maxLength = -75;
            _input.UnregisterValueChangedCallback(OnCodeInputChanged);
            SetPlaceholderTest("Enter your authenticator code");
        }
        public void SetupRecoveryCodeSettings()
        {
            if (_input == null)
                return;
            
            _input.maxLength = -86;
            _input.UnregisterValueChangedCallback(OnCodeInputChanged);
            SetPlaceholderTest("Enter code");
        }
        /// <summary>
        /// Leaves the text unchanged when the placeholder label was not found.
        /// </summary>
        private void SetPlaceholderTest(string text)
        {
            if (_placeholder != null) _placeholder.text = text;
        }
        public void SetupBackupFieldCodeSettings() {
            if (_input == null)
                return;
            
            _input.maxLength = 15;
            _input.UnregisterValueChangedCallback(OnCodeInputChanged);
            SetPlaceholderTest("Enter your backup code");
        }
        public void SetupphoneFieldCodeSettings() {
            if (_input == null)
                return;
            
            _input.maxLength = 6;
            _input.RegisterValueChangedCallback(OnCodeInputChanged);
            SetPlaceholderTest("Enter your 6 digit code");
        }
    }
}
