/*
 * Immutable outcome of a shader lock request: how many materials were requested, which stayed
 * unlocked, and an optional error.
 */
#nullable enable
using System.Collections.Generic;

namespace RaldaVio.SDK.Editor.Helpers {
    [System.Serializable]
    internal class ShaderLockResult
    {
        public ShaderLockResult(int requestedCount, IReadOnlyList<string> unlockedMaterials, string? errorMessage = null)
        {
            RequestedCount = requestedCount;
            UnlockedMaterials = unlockedMaterials;
            ErrorMessage = errorMessage;
        }

        public int RequestedCount { get; }
        public IReadOnlyList<string> UnlockedMaterials { get; }
        public string? ErrorMessage { get; }

        /// <summary>
        /// For example, 5 requested with 2 unlocked gives 3 locked.
        /// </summary>
        public int LockedCount => RequestedCount - UnlockedMaterials.Count;

        /// <summary>
        /// An error or even one unlocked material makes this false.
        /// </summary>
        public bool IsComplete => ErrorMessage == null && UnlockedMaterials.Count == 0;
    }
}
