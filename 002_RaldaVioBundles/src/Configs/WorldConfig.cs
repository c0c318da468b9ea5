/*
 * Scene component for a world's spawn point, spawn direction, respawn height, respawning behavior
 * and subcategory. RespawnHeightY starts at -100 until set, and the category is fixed to worlds.
 */
using UnityEngine;

namespace RaldaVio.Bundles.Configs
{
    [HelpURL("https://docs.example/documentation/sdk/worlds/basic-set-up")]
    public class WorldConfig : BundleObjectConfig
    {
        [HideInInspector]
        public Vector3 SpawnPointPos;
        [HideInInspector]
        public float SpawnPointDirection;
        [HideInInspector]
        public float RespawnHeightY = -100f;
        [HideInInspector]
        public Worlds.RespawningBehaviorType RespawningBehavior;
        [HideInInspector]
        public Worlds.WorldsSubcategoryType Subcategory;
        public override CategoryType Category { get =>  CategoryType.Worlds; }
    }
}
