/*
 * Turns a layer mask into a layer index by counting right shifts.
 */
using UnityEngine;

namespace RaldaVio.Helpers
{
    public static class LayerHelper
    {
        /// <summary>
        /// Convert layer mask to a flat number
        /// </summary>
        /// <returns>ex. if layerMask = 1000 (100 Binar) flat value will be 2</returns>
        public static int ConvertLayerMaskToLayer(this LayerMask layerMask)
        {
            int layerNumber = 0;
            int layer = layerMask.value;
            // Returns the position of the highest set bit: value 8 (binary 1000) shifts to 4, 2
            // and 1, giving 3. Values 0 and 1, and negative values, give 0.
            while (layer > 1)
            {
                layer = layer >> 1;
                layerNumber++;
            }
            return layerNumber;
        }
    }
}
