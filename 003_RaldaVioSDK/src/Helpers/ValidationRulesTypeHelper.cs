/*
 * Turns validation rule enum values into display labels and name lists, treating the text "beard"
 * inside a member name as a word break.
 */
using RaldaVio.Bundles.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RaldaVio.SDK.Helpers
{
    public static class ValidationRulesTypeHelper
    {
        /// <summary>
        /// Lower-cases the name, replaces "beard" with a space and capitalises only the first
        /// letter. For example, HandbeardBones becomes "Hand bones".
        /// </summary>
        public static string ToAlias(this Enum ruleType)
        {
            var res = ruleType.ToString().ToLower().Replace("beard", " ").Remove(0, 1);
            var headingLetter = char.ToUpper(ruleType.ToString()[0]);
            return $"{headingLetter}{res}";
        }

        /// <summary>
        /// Uses the same word break, but capitalises each part and joins the parts with no space
        /// before " count". For example, HandbeardBones gives "HandBones count".
        /// </summary>
        public static string ToAliasCountInfo(this Enum ruleType)
        {
            var str = string.Empty;
   
            var replaced = ruleType.ToString().ToLower().Replace("beard", " ").Split(' ');
            foreach (var item in replaced)
            {
                var part = $"{char.ToUpper(item[0])}{item.Remove(0, 1)}";
                str += part;
            }    
            str += " count";

            return str;
        }

        /// <summary>
        /// Only the value's enum type is used. Enum.GetNames orders names by underlying value, so
        /// the member with the largest value is the one removed.
        /// </summary>
        public static List<string> ToListString(this Enum ruleType)
        {
            var list = Enum.GetNames(ruleType.GetType()).ToList();
            list.RemoveRange(list.Count - 1, 1);

            return list;
        }

        /// <summary>
        /// Every rule enum, and any other enum, maps to int.
        /// </summary>
        public static Type GetRuleValueType(this Enum ruleType)
        {
            if (ruleType.GetType() == typeof(WearableValidationRulesType))
            {
                return typeof(int);
            }
            else if (ruleType.GetType() == typeof(BuildingItemValidationRulesType))
            {
                return typeof(int);
            }
            else if (ruleType.GetType() == typeof(AvatarValidationRulesType))
            {
                return typeof(int);
            }
            else if (ruleType.GetType() == typeof(WorldValidationRulesType))
            {
                return typeof(int);
            }

            return typeof(int);
        }
    }
}
