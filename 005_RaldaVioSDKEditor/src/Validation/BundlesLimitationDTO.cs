/*
 * Serializable pair holding a bundle count and its maximum.
 */
using UnityEngine;

namespace RaldaVio.SDK.Editor.Validation
{
    [System.Serializable]
    public class BundlesLimitationDTO
    {
        [SerializeField] public int Count;

        [SerializeField] public int MaxCount;
    }
}
