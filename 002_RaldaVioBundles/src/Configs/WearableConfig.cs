/*
 * Scene component for a wearable, holding its rendering path, subcategory and the
 * bone-to-transform list used for auto-rigging, with the category fixed to wearables.
 */
using RaldaVio.Bundles.Wearables;
using System.Collections.Generic;
using UnityEngine;

namespace RaldaVio.Bundles.Configs
{
    [HelpURL("https://docs.example/documentation/sdk/wearables/your-first-wearable")]
    public class WearableConfig : BundleObjectConfig
    {
        [HideInInspector]
        public int RenderingPath;
        [HideInInspector]
        public WearablesSubcategoryType Subcategory;
        [HideInInspector]
        public List<AutoRigBone> AutoRigConfig;

        public override CategoryType Category { get => CategoryType.Wearables; }
    }
}
