/*
 * Extension methods that turn strings into numbers or enum values without throwing. The
 * value-returning forms yield 0 or the default enum value on any failure, so a bad input and a
 * real zero look the same. The out-parameter forms report success separately.
 */
using System;
using System.Globalization;
#nullable enable
namespace RaldaVio.Helpers
{
    public static class ParseUtil
    {
        /// <summary>
        /// Uses the current culture's number format.
        /// </summary>
        public static int TryParseToInt(this string? res)
        {
            return int.TryParse(res, out int val) ? val : 0;
        }

        public static int TryParseToInt(this string? res, IFormatProvider? provider)
        {
            return int.TryParse(res, NumberStyles.Integer, provider, out int val) ? val : 0;
        }
        
        public static float TryParseToFloat(this string? res)
        {
            return float.TryParse(res, out float val) ? val : 0f;
        }
        
        public static float TryParseToFloat(this string? res, IFormatProvider? provider)
        {
            // These flags equal NumberStyles.Float plus thousands separators, so group separators
            // and exponents such as 1.5e3 are accepted.
            return float.TryParse(res, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, provider, out float val) ? val : 0f;
        }
        
        public static bool TryParseToDecimal(this string? input, out decimal value)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                value = 0;
                return false;
            }

            // Every comma becomes a dot before an invariant-culture parse. So " 1,5 " yields 1.5,
            // while "1,234.5" turns into "1.234.5" and returns false.
            var normalized = input.Trim().Replace(',', '.');
            return decimal.TryParse(normalized, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
        }
        
        public static bool TryParseToFloat(this string? input, out float value)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                value = 0;
                return false;
            }

            var normalized = input.Trim().Replace(',', '.');
            return float.TryParse(normalized, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
        }
        
        public static bool TryParseToDouble(this string? input, out double value)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                value = 0;
                return false;
            }

            var normalized = input.Trim().Replace(',', '.');
            return double.TryParse(normalized, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
        }
        
        public static T TryParseToEnum<T>(this string? res, bool ignoreCase = false) where T : struct
        {
            // Enum.TryParse also accepts numeric strings, and a null or unmatched name gives
            // default(T).
            return Enum.TryParse(res, ignoreCase, out T val) ? val : default(T);
        }
    }
}
