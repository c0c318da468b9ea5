/*
 * Maps enum values to the text of their Description attributes and back, falling back to the
 * member name when there is no description.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace RaldaVio.Helpers
{
    /// <summary>
    /// Extensions For Enum <see cref="Enum"/>
    /// </summary>
    public static class EnumExtensions
    {
        #region Public methods

        /// <summary>
        /// Enum GetDisplay Name
        /// </summary>
        /// <param name="enumValue">Enum</param>
        public static string GetDisplayName(this Enum enumValue)
        {
            // Finds the member whose name equals the value's text and returns its Description, or
            // the name if it has none. A combined flags value or an undefined number has no member
            // with that name, so its text is returned as is.
            return enumValue.GetType()
            .GetMember(enumValue.ToString())
            .FirstOrDefault()?
            .GetCustomAttribute<DescriptionAttribute>()?
            .Description ?? enumValue.ToString();
        }

        /// <summary>
        /// Convert Description to Enum Object
        /// </summary>
        public static T GetEnumByDescription<T>(string description, bool ignoreCase = false) where T : Enum
        {
            // Public fields are scanned in order and the first with a matching Description wins.
            // If none matches, the text is parsed as a member name, case-sensitively, because
            // ignoreCase is not passed to Enum.Parse.
            try
            {
                // For every attribut
                foreach (var field in typeof(T).GetFields())
                {
                    // Extract Description
                    DescriptionAttribute attribute = Attribute.GetCustomAttribute(field,
                        typeof(DescriptionAttribute)) as DescriptionAttribute;

                    // Compare Description
                    if (attribute != null)
                        if (string.Equals(attribute.Description, description, ignoreCase ?
                            StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
                            return (T)field.GetValue(null);
                }

                // Convert to Enum
                return (T)Enum.Parse(typeof(T), description);
            }
            catch
            {
                // Any failure, including a null or unknown description, gives default(T), the
                // enum's zero value.
                return default;
            }
        }

        #endregion
    }
}
