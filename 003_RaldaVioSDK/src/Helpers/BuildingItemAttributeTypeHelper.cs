/*
 * Turns an enum value into a trait string by joining its first two underscore-separated words,
 * each capitalized, around a fixed separator.
 */
using RaldaVio.Bundles;

namespace RaldaVio.SDK.Helpers
{
    public static class BuildingItemAttributeTypeHelper
    {
        public static string ConvertToTrait(this BuildingItemAttributeType value)
        {
            // A value such as ONE_TWO_THREE lowercases and splits into "one", "two", "three",
            // giving "One", the separator, then "Two"; later words are dropped, and values without
            // an underscore come back unchanged.
            switch (value.ToString().ToLower().Split('_'))
            {
                case { } attributes when attributes.Length >= 2:
                {
                    var firstWord = char.ToUpper(attributes[0][0]) + attributes[0].Substring(1);
                    var secondWord =  char.ToUpper(attributes[1][0]) + attributes[1].Substring(1);
                    return firstWord + ab.ý.Ε() + secondWord;
                }
                default:
                    return value.ToString();
            }
        }
    }
}
