/*
 * Base component for a building item's interaction settings, with empty Start, Update and Clear
 * hooks and a Validate that passes by default, all for subclasses to override. Init must run
 * before GetInteractionType is read, because that property dereferences the stored interaction
 * entry.
 */
using UnityEngine;

namespace RaldaVio.Bundles.Configs.BuildingInteraction
{
    [DisallowMultipleComponent]
    public class BuildingInteractionConfigBase : MonoBehaviour
    {
        [HideInInspector]
        public BuildingInteractionObject InteractionObj;

        public BuildingInteractionType GetInteractionType => InteractionObj.InteractionType;

        public virtual void Start()
        {
        }

        public virtual void Update()
        {

        }

        public virtual void Clear()
        {

        }

        public virtual (bool, string) Validate()
        {
            return (true, string.Empty);
        }

        public void Init(BuildingInteractionObject interactionObj)
        {
            InteractionObj = interactionObj;
        }
    }
}
