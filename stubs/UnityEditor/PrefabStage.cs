// Stand-in for UnityEditor.SceneManagement.PrefabStage: the prefab-mode events editors subscribe to. The host
// has no prefab mode, so they are never raised.
using System;
using UnityEngine;

namespace UnityEditor.SceneManagement
{
    public class PrefabStage
    {
        public static event Action<GameObject> prefabSaving;
        public static event Action<PrefabStage> prefabStageClosing;
    }
}
