/*
 * One interaction entry of a building item: its type, the scene object it acts on and the config
 * component that holds its settings.
 */
using System;
using UnityEngine;

namespace RaldaVio.Bundles.Configs.BuildingInteraction
{
    [Serializable]
    public class BuildingInteractionObject
    {
        public BuildingInteractionType InteractionType;
        public GameObject InteractionObj;
        public BuildingInteractionConfigBase InteractionConfig;

        public BuildingInteractionObject()
        {

        }

        public BuildingInteractionObject(BuildingInteractionType interactionType)
        {
            InteractionType = interactionType;
        }

        public bool IsHaveInteractionObj()
        {
            return InteractionObj != null;
        }

        public bool IsHaveInteractionConfig()
        {
            return InteractionConfig != null;
        }

        /// <summary>
        /// Returns null both when no config is set and when the config is of a type other than T.
        /// </summary>
        public T GetInteractionConfig<T>() where T : BuildingInteractionConfigBase
        {
            if (!IsHaveInteractionConfig())
            {
                return null;
            }
            return InteractionConfig as T;
        }

        /// <summary>
        /// Checks the object first, so a missing object is reported even when the config is also
        /// missing. With an object present, the result is the config's own Validate.
        /// </summary>
        public (bool, string) Validate()
        {
            if (!IsHaveInteractionObj())
            {
                return (false, "Please select interaction object first.");
            }

            if (IsHaveInteractionConfig())
            {
                return InteractionConfig.Validate();
            }

            return (false, "Please edit interaction config first.");
        }
    }
}
