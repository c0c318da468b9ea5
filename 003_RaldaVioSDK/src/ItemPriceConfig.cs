/*
 * Keeps per-parameter prices keyed by T, with each price held as a string. PriceParameters has no
 * initializer, so it must be assigned before AddItem is called.
 */
using System.Collections.Generic;

namespace RaldaVio.SDK
{
    [System.Serializable]
    public class ItemPriceConfig<T>
    {
        public List<ItemPriceParameterConfig<T>> PriceParameters;

        public void AddItem(string price, T parameterType)
        {
            PriceParameters.Add(new ItemPriceParameterConfig<T>()
            {
                Price = price,
                ParameterType = parameterType
            });
        }
    }

    [System.Serializable]
    public class ItemPriceParameterConfig<T>
    {
        public T ParameterType;
        public string Price;
    }
}
