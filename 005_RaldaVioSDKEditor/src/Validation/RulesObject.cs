/*
 * Stores a serializable three-level table of validation rules: bundle category, then rule type
 * kept as an int, then validation message type holding a string value. RulesObject.GetRulesValue
 * walks these levels top-down and returns null as soon as a level is missing. The implicit
 * operators on the leaf turn its text into int, float or bool, and fall back to zero or false when
 * the text is empty or cannot be parsed. The Add methods create their lists lazily and append
 * without checking for duplicates, so the Find-based lookups return the first entry with a
 * matching type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using RaldaVio.Bundles;
using RaldaVio.Helpers;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Validation.Message;

namespace RaldaVio.SDK.Editor.Validation
{
    /// <summary>
    /// Leaf entry that keeps its value as text, so one shape can hold numbers, flags or serialized
    /// configuration.
    /// </summary>
    [Serializable]
    public class RulesValueByMessageType
    {
        public ValidationMessageType Type;
        public string Value;

        /// <summary>
        /// A null field also lands in the catch, because reading Value throws inside the try. For
        /// example, "12" gives 12, while "1.5" or "abc" make Int32.Parse throw and give 0.
        /// </summary>
        public static implicit operator int(RulesValueByMessageType field)
        {
            try
            {
                if (string.IsNullOrEmpty(field.Value))
                    return 0;
                return Int32.Parse(field.Value);
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        public static implicit operator float(RulesValueByMessageType field)
        {
            try
            {
                if (string.IsNullOrEmpty(field.Value))
                    return 0;
                // Parsing uses the invariant culture, so "0.5" reads as one half whatever the
                // machine's locale is.
                return Single.Parse(field.Value, CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                return 0;
            }
        }
        
        public static implicit operator bool(RulesValueByMessageType field)
        {
            try
            {
                if (string.IsNullOrEmpty(field.Value))
                    return false;
                // Boolean.Parse accepts "true" or "false" in any letter case. Text such as "1"
                // throws and falls back to false.
                return Boolean.Parse(field.Value);
            }
            catch (Exception e)
            {
                return false;
            }
        }
        
        /// <summary>
        /// This operator has no try, so a null field throws here instead of giving a default.
        /// </summary>
        public static implicit operator string(RulesValueByMessageType field)
        {
            return field.Value;
        }

    }

    [Serializable]
    public class RulesItemByRuleType
    {
        public int Type;
        public List<RulesValueByMessageType> Items;

        /// <summary>
        /// Returns the first item whose message type matches, or null when the list is missing,
        /// empty or has no match.
        /// </summary>
        public RulesValueByMessageType GetValueByType(ValidationMessageType msgType)
        {
            if (Items == null)
                return null;

            if (Items.Count <= 0)
                return null;

            return Items.Find(x => x.Type == msgType);
        }

        /// <summary>
        /// Converts the stored int into the category's rule enum and asks the helper for that
        /// rule's value type. Categories without a rule enum report Int32.
        /// </summary>
        public Type GetValueType(CategoryType bundleType)
        {
            switch (bundleType)
            {
                case CategoryType.Avatars:
                    return ValidationRulesTypeHelper.GetRuleValueType(GetRulesType<Bundles.Validation.AvatarValidationRulesType>());
                case CategoryType.Worlds:
                    return ValidationRulesTypeHelper.GetRuleValueType(GetRulesType<Bundles.Validation.WorldValidationRulesType>());
                case CategoryType.BuildingItems:
                    return ValidationRulesTypeHelper.GetRuleValueType(GetRulesType<Bundles.Validation.BuildingItemValidationRulesType>());
                case CategoryType.Wearables:
                    return ValidationRulesTypeHelper.GetRuleValueType(GetRulesType<Bundles.Validation.WearableValidationRulesType>());
                case CategoryType.Script:
                case CategoryType.Unknown:
                default:
            return typeof(Int32);
            }
        }

        /// <summary>
        /// Works like GetValueType, but returns the helper's alias, and an empty string for
        /// categories without a rule enum.
        /// </summary>
        public string GetRuleTypeAlias(CategoryType bundleType)
        {
            switch (bundleType)
            {
                case CategoryType.Avatars:
                    return ValidationRulesTypeHelper.ToAlias(GetRulesType<Bundles.Validation.AvatarValidationRulesType>());
                case CategoryType.Worlds:
                    return ValidationRulesTypeHelper.ToAlias(GetRulesType<Bundles.Validation.WorldValidationRulesType>());
                case CategoryType.BuildingItems:
                    return ValidationRulesTypeHelper.ToAlias(GetRulesType<Bundles.Validation.BuildingItemValidationRulesType>());
                case CategoryType.Wearables:
                    return ValidationRulesTypeHelper.ToAlias(GetRulesType<Bundles.Validation.WearableValidationRulesType>());
                case CategoryType.Script:
                case CategoryType.Unknown:
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Enum.ToObject accepts an int that matches no defined member. Passing a T that is not an
        /// enum type throws ArgumentException.
        /// </summary>
        public T GetRulesType<T>()
        {
            return (T)Enum.ToObject(typeof(T), Type);
        }

        /// <summary>
        /// The new entry's Value is null, so the int, float and bool operators read it as 0 or
        /// false until it is set.
        /// </summary>
        public void AddValue(ValidationMessageType msg)
        {
            if (Items != null)
                Items.Add(new RulesValueByMessageType() { Type = msg });
            else
            {
                Items = new List<RulesValueByMessageType>();
                Items.Add(new RulesValueByMessageType() { Type = msg });
            }
        }

        /// <summary>
        /// Removes only the first entry of that message type. Any duplicates stay in the list.
        /// </summary>
        public void RemoveItem(ValidationMessageType msg)
        {
            var found = GetValueByType(msg);
            if (found != null)
                Items.Remove(found);
        }
    }

    [Serializable]
    public class RulesObject
    {
        public List<RulesItemByCategoryType> Rules;
        public int Multiplayer;

        public float EfficientPercent;
        public float BalancedPercent;
        public float UnoptimazedPercent;
        public float HeavyPercent;

        /// <summary>
        /// The message type defaults to DefaultValidation, so callers that omit it read the default
        /// variant of the rule.
        /// </summary>
        public RulesValueByMessageType GetRulesValue(CategoryType bundleType, int ruleType
            , ValidationMessageType msgType = ValidationMessageType.DefaultValidation)
        {
            if (IsEmpty())
                return null;

            var data = GetRulesByBundleType(bundleType);
            if (data == null)
                return null;

            var rule = data.GetRuleItemByRule(ruleType);
            if (rule == null)
                return null;

            return rule.GetValueByType(msgType);
        }
        
        /// <summary>
        /// The leaf text goes through the string operator and is deserialized with type-name
        /// handling. A missing rule and a failed deserialization both return null.
        /// </summary>
        public T GetRulesConfig<T>(CategoryType bundleType, int ruleType) where T:class
        {
            var cf = GetRulesValue(bundleType, ruleType);
            if (cf == null)
                return null;

            try
            {
                return SerializeHelper.DeserializeObject<T>((string)cf, TypeNameHandling.All | TypeNameHandling.Auto, true);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// A second call with the same category appends another entry, which GetRulesByBundleType
        /// never reaches.
        /// </summary>
        public void AddRulesByBundleType(CategoryType bundleType)
        {
            if (Rules == null)
                Rules = new List<RulesItemByCategoryType>();
            Rules.Add(new RulesItemByCategoryType() { Type = bundleType });
        }

        public bool IsEmpty()
        {
            if (Rules == null)
                return true;

            return Rules.Count <= 0;
        }

        public RulesItemByCategoryType GetRulesByBundleType(CategoryType bundleType)
        {
            if (IsEmpty())
                return null;

            return Rules.Find(x => x.Type == bundleType);
        }
    }

    [Serializable]
    public class RulesItemByCategoryType
    {
        public CategoryType Type;
        public List<RulesItemByRuleType> Items;
        public int Multiplayer;

        public float EfficientPercent;
        public float BalancedPercent;
        public float UnoptimazedPercent;
        public float HeavyPercent;

        /// <summary>
        /// The IsEmpty guard ensures that Items is non-null before Find runs.
        /// </summary>
        public RulesItemByRuleType GetRuleItemByRule(int ruleType)
        {
            if (IsEmpty())
                return null;

            return Items.Find(x => x.Type == ruleType);
        }

        /// <summary>
        /// No duplicate check, so a repeated rule type is shadowed by the earlier entry in lookups.
        /// </summary>
        public void AddNewRule(int ruleType)
        {
            if (Items == null)
                Items = new List<RulesItemByRuleType>();
            Items.Add(new RulesItemByRuleType() { Type = ruleType });
        }

        /// <summary>
        /// Gives the same answer as checking GetRuleItemByRule for a non-null result.
        /// </summary>
        public bool IsHaveRuleItem(int ruleType)
        {
            if (IsEmpty())
                return false;

            foreach (var rule in Items)
            {
                if (rule.Type == ruleType)
                    return true;
            }

            return false;
        }

        public bool IsEmpty()
        {
            if (this.Items == null)
                return true;

            if (this.Items.Count <= 0)
                return true;

            return false;
        }

        public void RemoveItem(RulesItemByRuleType item)
        {
            if (Items == null)
                return;
            // List.Remove drops the first element equal to the given item. This class does not
            // override Equals, so that means the same instance.
            Items.Remove(item);
        }
    }
}
