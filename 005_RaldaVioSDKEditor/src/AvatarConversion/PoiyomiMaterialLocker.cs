/*
 * Locks newly created Poiyomi materials through ShaderOptimizerLocker and turns the outcome into
 * report lines. An error message produces one warning that covers the whole batch and stops there.
 * Otherwise the locked count is reported, and any materials left unlocked are listed with the same
 * manual-locking hint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RaldaVio.SDK.Editor.Helpers;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class PoiyomiMaterialLocker
    {
        private const string MANUAL_LOCK_HINT = "Build & Upload locks them before building, or select each one and press Lock at the top of its inspector.";

        private readonly ShaderOptimizerLocker _locker = new();

        public void Lock(IReadOnlyList<Material> materials, ImportReport report)
        {
            ShaderLockResult result = _locker.Lock(materials);

            if (result.ErrorMessage != null)
            {
                report.AddWarning(
                    $"{materials.Count} Poiyomi materials were created but could not be locked automatically " +
                    $"({result.ErrorMessage.TrimEnd('.')}). {MANUAL_LOCK_HINT}"
                );
                return;
            }

            report.AddLine($"Locked {result.LockedCount} of {result.RequestedCount} materials.");

            if (result.UnlockedMaterials.Count > 0)
            {
                report.AddWarning(
                    "These materials still need locking: " + string.Join(", ", result.UnlockedMaterials) + ". " +
                    MANUAL_LOCK_HINT
                );
            }
        }
    }
}
