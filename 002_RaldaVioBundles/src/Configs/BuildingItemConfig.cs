/*
 * Scene component for a building item, holding its rendering path, subcategory, interaction
 * entries and LOD object, all hidden from the default inspector, with the category fixed to
 * building items.
 */
using RaldaVio.Bundles.Configs.BuildingInteraction;
using System.Collections.Generic;
using UnityEngine;

namespace RaldaVio.Bundles.Configs
{
    [HelpURL("https://docs.example/documentation/sdk/building-items/allowed-components")]
    public class BuildingItemConfig : BundleObjectConfig
    {
        [HideInInspector]
        public int RenderingPath;
        [HideInInspector]
        public BuildingItems.BuildingItemsSubcategoryType Subcategory;
        [HideInInspector]
        public List<BuildingInteractionObject> InteractionsObj;
        [HideInInspector]
        public Transform LODObject;
        public override CategoryType Category { get => CategoryType.BuildingItems; }
    }
}
