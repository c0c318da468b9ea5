/*
 * Extension helpers for ValidationMessageType: GetNames returns the enum's names in the reverse of
 * Enum.GetNames order, ignoring the value it is called on, and FromString parses a name and falls
 * back to Invalid when parsing throws.
 */
using RaldaVio.SDK.Validation.Message;
using System;
using System.Linq;

namespace RaldaVio.SDK.Editor.Helpers
{
    public static class ValidationMessageTypeHelper
    {
        public static string[] GetNames(this ValidationMessageType msgType) =>
                    Enum.GetNames(typeof(ValidationMessageType)).Reverse().ToArray();

        public static ValidationMessageType FromString(this ValidationMessageType msgType, string name)
        {
            try
            {
                // Enum.Parse is case-sensitive here and also accepts numeric strings; a null or
                // unknown name throws and ends in Invalid.
                return (ValidationMessageType)Enum.Parse(typeof(ValidationMessageType), name);
            }
            catch (Exception)
            {
                return ValidationMessageType.Invalid;
            }
        }
    }
}
