/*
 * Serializable list of attributes, addressed either by list index or by trait type.
 */
using System;
using System.Collections.Generic;

namespace RaldaVio.Bundles.Configs
{
    [Serializable]
    public class AttributesContainer
    {
        public List<AttributeDTO> Container;

        /// <summary>
        /// Checks bounds before indexing: a null or empty list, or an id outside 0..Count-1, gives
        /// null, so with three entries id 3 returns null.
        /// </summary>
        public AttributeDTO GetAttributeById(int id)
        {
            if (Container == null || Container.Count <= 0 || id < 0 || Container.Count <= id)
            {
                return null;
            }

            return Container[id];
        }

        public void SetAttributeValyeById(int id, bool value)
        {
            var attribute = GetAttributeById(id);
            if (attribute == null)
            {
                return;
            }
            attribute?.SetValue(value);
        }

        /// <summary>
        /// Container must already exist. The first entry with the same Trait_type takes only the
        /// new Value and keeps its own Display_type; with no match, the given object itself is
        /// appended.
        /// </summary>
        public void AddOrModifyExist(AttributeDTO newAttribute)
        {
            bool isAdded = false;
            foreach (var exist in Container)
            {
                if (exist.Trait_type == newAttribute.Trait_type)
                {
                    exist.Value = newAttribute.Value;
                    isAdded = true;
                    break;
                }
            }

            if (!isAdded)
            {
                Container.Add(newAttribute);
            }
        }
    }
}
