/*
 * Sitting interaction settings: validation needs a Collider on the same GameObject, and Clear
 * removes the sitting point object.
 */
using UnityEngine;

namespace RaldaVio.Bundles.Configs.BuildingInteraction
{
    public class SittingInteractionConfig : BuildingInteractionConfigBase
    {
        public const BuildingInteractionType InteractionType = BuildingInteractionType.Sitting;
        [HideInInspector]
        public bool IsVisualise;
        [HideInInspector]
        public Transform SittingTransform;

        public override (bool, string) Validate()
        {
            if (GetComponent<Collider>() == null)
            {
                return (false, "You need to have collider on item with sitting config.");
            }

            return base.Validate();
        }

        /// <summary>
        /// DestroyImmediate removes the object at once rather than at frame end; afterwards
        /// SittingTransform compares equal to null under Unity's equality.
        /// </summary>
        public override void Clear()
        {
            if (SittingTransform != null)
            {
                DestroyImmediate(SittingTransform.gameObject);
            }
        }
    }
}
