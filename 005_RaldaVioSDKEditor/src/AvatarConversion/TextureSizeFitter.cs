/*
 * Picks a maximum size for each texture role so the planned textures fit a megabyte budget. Fit
 * starts every role at the largest imported side and halves one role per pass until the
 * calculator's total fits or no role can shrink. It then doubles roles back while the total still
 * fits. Every budget check builds a fresh TextureSizeLimits from the shared role dictionary, which
 * each step changes in place.
 */
using System.Collections.Generic;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    // Chooses per-role maximum sizes that fit the total budget.
    internal class TextureSizeFitter
    {
        /// <summary>
        /// Limits are halved only while above 256, so a starting side that is not a power of two
        /// can end below it (300 becomes 150).
        /// </summary>
        private const int SMALLEST_LIMIT = 256;
        private const int MASK_STEPS_BELOW_MAIN = 2;
        private const int NORMAL_MAP_STEPS_BELOW_MAIN = 1;
        private const int DETAIL_COLOR_STEPS_BELOW_MAIN = 1;

        /// <summary>
        /// Order in which secondary roles are checked for reduction before MainColor is touched.
        /// </summary>
        private readonly TextureRole[] _rolesReducedBeforeMain =
        {
            TextureRole.Mask,
            TextureRole.NormalMap,
            TextureRole.DetailColor
        };

        /// <summary>
        /// MainColor comes first, so each raising sweep offers it spare budget before the other
        /// roles.
        /// </summary>
        private readonly TextureRole[] _rolesRaisedFirst =
        {
            TextureRole.MainColor,
            TextureRole.DetailColor,
            TextureRole.NormalMap,
            TextureRole.Mask
        };

        private readonly TextureMemoryCalculator _calculator = new TextureMemoryCalculator();

        private void RaiseWhileFitting(
            Dictionary<TextureRole, int> limitsByRole,
            IReadOnlyList<PlannedTexture> textures,
            int limitMegabytes,
            int largestSide)
        {
            // Only doublings that fit are kept, so limits that are still over budget are left as
            // they are.
            if (!Fits(limitsByRole, textures, limitMegabytes))
            {
                return;
            }

            bool roleRaised;

            // Sweeps repeat until a full pass raises no role.
            do
            {
                roleRaised = false;

                for (int i = 0; i < _rolesRaisedFirst.Length; i++)
                {
                    TextureRole role = _rolesRaisedFirst[i];

                    // Caps each role at the starting side, so doubling a halved 3000 gives back
                    // 3000 and goes no higher.
                    if (limitsByRole[role] >= largestSide)
                    {
                        continue;
                    }

                    limitsByRole[role] = limitsByRole[role] * 2;

                    if (!Fits(limitsByRole, textures, limitMegabytes))
                    {
                        // Undo a doubling that broke the budget; later roles in the sweep still
                        // get their try.
                        limitsByRole[role] = limitsByRole[role] / 2;
                        continue;
                    }

                    roleRaised = true;
                }
            }
            while (roleRaised);
        }

        // Returns the maximum sizes selected for the provided textures.
        public TextureSizeLimits Fit(IReadOnlyList<PlannedTexture> textures, int limitMegabytes)
        {
            int largestSide = _calculator.GetLargestImportedSide(textures);

            var limitsByRole = new Dictionary<TextureRole, int>
            {
                { TextureRole.Mask, largestSide },
                { TextureRole.NormalMap, largestSide },
                { TextureRole.DetailColor, largestSide },
                { TextureRole.MainColor, largestSide }
            };

            // Halves one role per pass; if no role can shrink, the loop stops and the limits stay
            // over budget.
            while (!Fits(limitsByRole, textures, limitMegabytes))
            {
                if (!TryFindRoleToReduce(limitsByRole, out TextureRole roleToReduce))
                {
                    break;
                }

                limitsByRole[roleToReduce] = limitsByRole[roleToReduce] / 2;
            }

            // Halving overshoots, so raising regains leftover budget.
            RaiseWhileFitting(limitsByRole, textures, limitMegabytes, largestSide);

            return new TextureSizeLimits(limitsByRole, textures);
        }

        // Checks whether the provided limits fit the budget.
        private bool Fits(
            Dictionary<TextureRole, int> limitsByRole,
            IReadOnlyList<PlannedTexture> textures,
            int limitMegabytes)
        {
            var limits = new TextureSizeLimits(limitsByRole, textures);
            float totalMegabytes = _calculator.GetMegabytes(
                textures,
                limits);

            // A total exactly equal to the budget counts as fitting.
            return totalMegabytes <= limitMegabytes;
        }

        // Chooses the next role to reduce.
        private bool TryFindRoleToReduce(
            Dictionary<TextureRole, int> limitsByRole,
            out TextureRole roleToReduce)
        {
            for (int i = 0; i < _rolesReducedBeforeMain.Length; i++)
            {
                TextureRole role = _rolesReducedBeforeMain[i];
                int stepsBelowMain = GetStepsBelowMain(role);
                // Scales the role back to MainColor's scale: a Mask at 1024 shifted by 2 equals
                // 4096.
                int sideEquivalentToMain =
                    limitsByRole[role] << stepsBelowMain;

                // Skip roles already at or below their offset from MainColor. With all at 4096,
                // Mask halves to 1024, then NormalMap and DetailColor halve to 2048, and only then
                // MainColor.
                if (sideEquivalentToMain <= limitsByRole[TextureRole.MainColor])
                {
                    continue;
                }

                if (limitsByRole[role] <= SMALLEST_LIMIT)
                {
                    continue;
                }

                roleToReduce = role;
                return true;
            }

            // Reached only when every secondary role is at its offset or at the floor.
            if (limitsByRole[TextureRole.MainColor] > SMALLEST_LIMIT)
            {
                roleToReduce = TextureRole.MainColor;
                return true;
            }

            // MainColor is at the floor, so any secondary role above 256 is halved, ignoring
            // offsets.
            for (int i = 0; i < _rolesReducedBeforeMain.Length; i++)
            {
                TextureRole role = _rolesReducedBeforeMain[i];

                if (limitsByRole[role] <= SMALLEST_LIMIT)
                {
                    continue;
                }

                roleToReduce = role;
                return true;
            }

            // The out value is unused here; false means every role is at or below 256.
            roleToReduce = TextureRole.MainColor;
            return false;
        }

        // Mask stays furthest below Main; Normal and Detail stay one step below Main.
        private int GetStepsBelowMain(TextureRole role)
        {
            if (role == TextureRole.Mask)
            {
                return MASK_STEPS_BELOW_MAIN;
            }

            if (role == TextureRole.NormalMap)
            {
                return NORMAL_MAP_STEPS_BELOW_MAIN;
            }

            if (role == TextureRole.DetailColor)
            {
                return DETAIL_COLOR_STEPS_BELOW_MAIN;
            }

            // Any other role defaults to one step below MainColor.
            return 1;
        }
    }
}
