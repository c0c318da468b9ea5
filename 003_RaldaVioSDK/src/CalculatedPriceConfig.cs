/*
 * Records a priced breakdown whose lines are keyed by an enum type T, next to a total that is
 * stored separately. AddItem appends lines, and ParametersInfo turns them into name, price and
 * value tuples for display.
 */
using System.Collections.Generic;

namespace RaldaVio.SDK
{
    [System.Serializable]
    public class CalculatedPriceConfig<T> : IPriceConfig
    {
        /// <summary>
        /// This list has no initializer, so it must be assigned (for example by deserialization)
        /// before AddItem or ParametersInfo runs.
        /// </summary>
        public List<CalculatedPriceParameter<T>> PriceParameters;
        public int TotalPrice;

        public void AddItem(int price, T parameterType, string value)
        {
            PriceParameters.Add(new CalculatedPriceParameter<T>()
            {
                Price = price,
                ParameterType = parameterType,
                Value = value
            });
        }

        /// <summary>
        /// Returns the stored TotalPrice unchanged. AddItem never adds to it, so adding lines
        /// priced 5 and 10 leaves the total as it was.
        /// </summary>
        public int GetTotalPrice()
        {
            return TotalPrice;
        }

        /// <summary>
        /// Returns Tuple for each parameter info:
        /// Item1 - Name
        /// Item2 - Price
        /// Item3 - Value 
        /// </summary>
        /// <returns></returns>
        public List<System.Tuple<string, int, string>> ParametersInfo()
        {
            List<System.Tuple<string, int, string>> parametersTuples = new List<System.Tuple<string, int, string>>();
            foreach (CalculatedPriceParameter<T> parameters in PriceParameters)
            {
                parametersTuples.Add(new System.Tuple<string, int, string>(parameters.GetName(), parameters.Price, parameters.Value));
            }
            return parametersTuples;
        }
    }

    [System.Serializable]
    public class CalculatedPriceParameter<T>
    {
        public T ParameterType;
        public int Price;
        public string Value;

        public string GetName()
        {
            // T has no enum constraint. A non-enum T makes Enum.GetName throw, and an undefined
            // value gives a null name.
            return System.Enum.GetName(typeof(T), ParameterType);
        }
    }
}
