/*
 * The SDK's scene settings read by the world checks: the layers a player may stand on and the camera
 * tag a world may not use. The settings asset is not in the project: the layer names are their own
 * names; the tags are those the neighbouring checks use ("MainCamera", "Untagged").
 */
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public class SDKSettings
    {
        public static readonly SDKSettings Instance = new SDKSettings();
        public static string UntaggedTag => "Untagged";

        public string NejonTerrainLayerName => nameof(NejonTerrainLayerName);
        public string NejonWalkableLayerName => nameof(NejonWalkableLayerName);
        public string NejonProhibitedLayerName => nameof(NejonProhibitedLayerName);
        public string CameraForbiddenName => "MainCamera";
    }

    public static class GameObjectLayerExtension
    {
        public static GameObject SetLayerRecursively(this GameObject gameObject, int layer)
        {
            foreach (var transform in gameObject.GetComponentsInChildren<Transform>(true))
                transform.gameObject.layer = layer;
            return gameObject;
        }
    }
}
