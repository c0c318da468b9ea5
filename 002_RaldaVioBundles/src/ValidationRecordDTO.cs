/*
 * Holds one validation rule's result: usage counts, points, a rank and how the result is shown.
 * ValidationId is read through the rule enum of the bundle's category, and the message methods
 * turn the counts into display text.
 */
using RaldaVio.Bundles.Validation;
using System;

namespace RaldaVio.Bundles
{
    [Serializable]
    public class ValidationRecordDTO
    {
        public int ValidationId; //validation rule type enum value
        public int UsedComponents;
        public int MaxComponents;
        public int UsedPoints;
        public int MaxPoints;
        public PerformanceRankType UsageRank;

        public ValidationViewType ViewType;


        public ValidationRecordDTO()
        {
        }

        public ValidationRecordDTO(int id, int usedComponents, int maxComponents, int usedPoints,
                                    int maxPoints, PerformanceRankType rank, ValidationViewType  viewType)
        {
            ValidationId = id;
            UsedComponents = usedComponents;
            MaxComponents = maxComponents;
            UsedPoints = usedPoints;
            MaxPoints = maxPoints;
            UsageRank = rank;
            ViewType = viewType;
        }

        /// <summary>
        /// Returns empty text for any category other than avatars, wearables and building items.
        /// </summary>
        public string GetTitle(CategoryType category)
        {
            string result = string.Empty;
            switch (category)
            {
                case CategoryType.Avatars:
                    result = ToTitle((AvatarValidationRulesType)ValidationId);
                    break;

                case CategoryType.Wearables:
                    result = ToTitle((WearableValidationRulesType)ValidationId);
                    break;

                case CategoryType.BuildingItems:
                    result = ToTitle((BuildingItemValidationRulesType)ValidationId);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Turns an enum name into sentence case, so SOME_RULE becomes "Some rule". An id with no
        /// named member becomes its digits, which pass through unchanged.
        /// </summary>
        private string ToTitle(Enum ruleType)
        {
            string value = ruleType.ToString();
            return char.ToUpper(value[0]) + value.ToLower().Replace("_", " ").Remove(0, 1);
        }

        /// <summary>
        /// The Number view gives "3/5" for 3 used of 5. The Boolean view gives "True" when
        /// UsedComponents is nonzero and "False" at zero. Any other view falls back to the count
        /// form.
        /// </summary>
        public string GetComponentsMessage()
        {
            switch (ViewType)
            {
                case ValidationViewType.Number:
                    return UsedComponents.ToString() + "/" + MaxComponents.ToString();

                case ValidationViewType.Boolean:
                    // If to rule - is pass return true, else false
                    return(UsedComponents != 0).ToString();
                default:
                    break;
            }
            
            return UsedComponents.ToString() + "/" + MaxComponents.ToString();
        }

        public string GetPointsMessage()
        {
            return UsedPoints.ToString() + "/" + MaxPoints.ToString();
        }

        /// <summary>
        /// Compares components only and ignores points, so 5 of 5 passes and 6 of 5 fails.
        /// </summary>
        public bool IsValidated()
        {
            return UsedComponents <= MaxComponents;
        }
    }
}
