/*
 * Formats a wearable attribute name as a two-word label, so HAIR_COLOR becomes "Hair Color".
 */
using RaldaVio.User;

namespace RaldaVio.SDK.Helpers
{
    public static class WearableAttributeTypeHelper
    {
        public static string ConvertToTrait(this WearableAttributeType value)
        {
            var splittedValue = value.ToString().ToLower().Split('_');
            // A name without an underscore is returned unchanged, not re-cased, and any parts
            // after the second are dropped.
            if (splittedValue.Length < 2)
                return value.ToString();

            var beginning = $"{char.ToUpper(splittedValue[0][0])}{splittedValue[0].Substring(1)}";
            var beginningAfterUnderline = $"{char.ToUpper(splittedValue[1][0])}{splittedValue[1].Substring(1)}";

            return $"{beginning} {beginningAfterUnderline}";
        }
    }
}
