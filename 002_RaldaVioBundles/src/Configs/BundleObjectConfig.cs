/*
 * Abstract base for the category config components, holding the mint flag, SDK framework,
 * attributes and tag bits. Each subclass overrides Category, which has no setter here.
 */
using RaldaVio.Common.SDK;
using UnityEngine;

namespace RaldaVio.Bundles.Configs
{
    [DisallowMultipleComponent]
    public abstract class BundleObjectConfig: MonoBehaviour
    {
        [HideInInspector]
        public bool IsCanMint;
        [HideInInspector]
        public VersionSDKFramework Framework;
        [HideInInspector]
        public AttributesContainer Attributes;
        [HideInInspector]
        public ulong Tags; // For optimize get and set

        public virtual CategoryType Category { get; }
    }
}
