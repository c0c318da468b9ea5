/*
 * Turns an enum value such as EYE_SHAPE into the label Eye Shape. It lowercases the name, splits
 * it on underscores and capitalizes the first two parts. A name without an underscore comes back
 * unchanged.
 */
using System;

namespace RaldaVio.SDK.Helpers
{
    public static class AvatarAttributeTypeHelper
    {
        public static string ConvertToTrait(this AvatarAttributeType value)
        {
            var str = value.ToString().ToLower();
            var strArr = str.Split('_');
            if (strArr.Length < 2)
            {
                return value.ToString();
            }

            var first = char.ToUpper(strArr[0][0]) + strArr[0].Substring(1);
            var second = char.ToUpper(strArr[1][0]) + strArr[1].Substring(1);
            return first + " " + second;
        }
    }
}
