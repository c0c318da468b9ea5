/*
 * Empty virtual hooks for subclasses to override; each default does nothing.
 */
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs.BuildingInteraction
{
    public class BuildingInteractionEditorBase
    {
        /// <summary>
        /// The base ignores the config, so an override must keep it itself.
        /// </summary>
        public virtual void OnInit(RaldaVio.Bundles.Configs.BuildingInteraction.BuildingInteractionConfigBase interactionConfig){ }
        public virtual void OnEditorGUI(){ }
        public virtual void OnSceneEditorGUI(){ }
    }
}
