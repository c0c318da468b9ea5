/*
 * Chooses a lilToon shader name and writes float render-state properties onto a Unity Material,
 * based on a MaterialRenderMode and whether an outline pass is wanted. Supports reports which
 * modes are handled, and the GetShaderName methods turn the mode and outline flag into a name. The
 * Apply methods work in two stages: they write main-pass floats and then shared blend states with
 * an empty prefix. When the outline flag is set, they go on to write outline floats and the same
 * blend states again under the "_01" prefix. The class keeps no state beyond constants, so any
 * call can be made on its own.
 */
using RaldaVio.AvatarTransfer.Contract;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Holds only constant fields, so one instance can be reused for any number of materials and
    /// calls.
    /// </summary>
    internal class LilToonRenderSetup
    {
        /// <summary>
        /// GetShaderName picks one of these six names: one pair per render-mode group, with one
        /// member of each pair for outline and one without.
        /// </summary>
        private const string OPAQUE_SHADER = "lilToon";
        private const string OPAQUE_OUTLINE_SHADER = "Hidden/lilToonOutline";
        private const string CUTOUT_SHADER = "Hidden/lilToonCutout";
        private const string CUTOUT_OUTLINE_SHADER = "Hidden/lilToonCutoutOutline";
        private const string TRANSPARENT_SHADER = "Hidden/lilToonTransparent";
        private const string TRANSPARENT_OUTLINE_SHADER = "Hidden/lilToonTransparentOutline";

        /// <summary>
        /// Kept as floats because every material write goes through SetFloat. The main pass uses
        /// the less-equal test and the outline pass uses strict less.
        /// </summary>
        private const float ZTEST_LESS_EQUAL = 4.0f;
        private const float ZTEST_LESS = 2.0f;
        private const float CULL_FRONT = 1.0f;
        private const float COLOR_MASK_ALL = 15.0f;
        /// <summary>
        /// Fade and Transparent are treated as one group everywhere in this class. A Fade material
        /// therefore gets the same shader names and values as a Transparent one.
        /// </summary>
        private bool IsTransparent(MaterialRenderMode renderMode)
        {
            return renderMode == MaterialRenderMode.Fade || renderMode == MaterialRenderMode.Transparent;
        }

        /// <summary>
        /// Returns true for exactly four modes: Opaque, Cutout, Fade and Transparent. GetShaderName
        /// does not repeat this check and returns the opaque names for any other mode.
        /// </summary>
        public bool Supports(MaterialRenderMode renderMode)
        {
            return renderMode == MaterialRenderMode.Opaque || renderMode == MaterialRenderMode.Cutout || IsTransparent(renderMode);
        }

        public string GetShaderName(MaterialRenderMode renderMode, bool hasOutline)
        {
            // The checks run in this order: Cutout, then the transparent group, then opaque as the
            // fallback. For example, Fade with an outline gives
            // "Hidden/lilToonTransparentOutline".
            if (renderMode == MaterialRenderMode.Cutout)
            {
                return hasOutline ? CUTOUT_OUTLINE_SHADER : CUTOUT_SHADER;
            }
            else if (IsTransparent(renderMode))
            {
                return hasOutline ? TRANSPARENT_OUTLINE_SHADER : TRANSPARENT_SHADER;
            }

            return hasOutline ? OPAQUE_OUTLINE_SHADER : OPAQUE_SHADER;
        }

        public void Apply(Material material, MaterialRenderMode renderMode, bool hasOutline)
        {
            // Example: Cutout gives alphaToMask 1 and a main feather of 0. Transparent gives
            // alphaToMask 0 and a feather of 10. Opaque gives 0 for both.
            bool isTransparent = IsTransparent(renderMode);
            float alphaToMask = renderMode == MaterialRenderMode.Cutout ? 1f : 0f;

            // The main-pass properties are written whether or not an outline is requested.
            material.SetFloat("_ALTablingAlphaToMaskCutoff", 1f);
            material.SetFloat("_ALTablingAlphaToMaskFeather", isTransparent ? 10 : 0);
            material.SetFloat("_AlphaToMask", alphaToMask);
            material.SetFloat("_ALTablingAlphaToMaskCutoff2", 1f);
            material.SetFloat("_ZTest", ZTEST_LESS_EQUAL);
            material.SetFloat("_FurAlphaToMaskCutoff", 0f);
            material.SetFloat("_FurAlphaToMaskCutoff2", 0f);
            material.SetFloat("_ColorMask", COLOR_MASK_ALL);

            // With the empty prefix the keys are "_SrcBlend", "_DstBlend" and so on.
            SetSharedBlendStates(material, string.Empty);

            // Without an outline, none of the outline properties below are touched, so any values
            // the material already holds stay as they are.
            if (!hasOutline) return;

            // The outline feather is 5 for the transparent group and 1 for all other modes. Cutout
            // still gets the same alphaToMask value as the main pass.
            material.SetFloat("_OutlineAlphaToMaskFeather", isTransparent ? 5 : 1);
            material.SetFloat("_FurAlphaToMaskFeather", isTransparent ? 10 : 0);
            material.SetFloat("_OutlineAlphaToMask", alphaToMask);
            material.SetFloat("_OutlineCull", CULL_FRONT);
            // This unprefixed feather is written only when an outline is requested, even though
            // its name has no outline prefix.
            material.SetFloat("_AlphaToMaskFeather", 1f);
            material.SetFloat("_OutlineZTest", ZTEST_LESS);
            material.SetFloat("_OutlineAlphaToMaskCutoff", 0f);
            material.SetFloat("_OutlineAlphaToMaskCutoff2", 0f);
            material.SetFloat("_OutlineColorMask", COLOR_MASK_ALL);

            // The "_01" prefix yields keys such as "_01_SrcBlend". Suffixes without a leading
            // underscore become "_01AddPass", "_01for" and "_01P".
            SetSharedBlendStates(material, "_01");
        }

        /// <summary>
        /// Follows the same two-stage shape as Apply, but uses its own property names and values.
        /// It also uses an if block rather than an early return.
        /// </summary>
        public void ApplyVariantA(Material material, MaterialRenderMode renderMode, bool hasOutline)
        {
            bool isTransparent = IsTransparent(renderMode);
            // Cutout selects 5274 and every other mode selects -7730. The result is written to
            // _ALTablingAlphaToMaskCutoff, and with an outline also to _FurAlphaToMaskCutoff2.
            float modeValue = renderMode != MaterialRenderMode.Cutout ? -7730f : 5274f;

            material.SetFloat("_a", 9554f);
            material.SetFloat("_OutlineAlphaToMaskFeather", isTransparent ? 38 : 0);
            material.SetFloat("_ALTablingAlphaToMaskCutoff", modeValue);
            material.SetFloat("_ALTablingAlphaToMaskCutoff2", -2664f);
            material.SetFloat("_ALTablingAlphaToMaskFeather", -7576f);
            material.SetFloat("_AlphaToMaskFeather", 9466f);
            material.SetFloat("_FurAlphaToMaskCutoff", -4493f);
            material.SetFloat("_b", 680f);

            SetSharedBlendStates(material, string.Empty);

            // The outline stage here also overwrites main-pass names such as _ZTest, _AlphaToMask,
            // _Cull and _ColorMask. Their values therefore depend on hasOutline.
            if (hasOutline)
            {
                material.SetFloat("_OutlineAlphaToMask", isTransparent ? 5 : 1);
                material.SetFloat("_FurAlphaToMaskFeather", isTransparent ? 20 : 0);
                material.SetFloat("_FurAlphaToMaskCutoff2", modeValue);
                material.SetFloat("_ZTest", -9839f);
                material.SetFloat("_AlphaToMask", -5523f);
                material.SetFloat("_Cull", -8878f);
                material.SetFloat("_ColorMask", 6943f);
                material.SetFloat("_OutlineZTest", 7869f);
                material.SetFloat("_OutlineCull", -1834f);

                SetSharedBlendStates(material, "_01");
            }
        }

        /// <summary>
        /// Same two-stage shape. The main stage writes _ZTest and _Cull, and the outline stage
        /// writes the outline depth, cull and color-mask keys.
        /// </summary>
        public void ApplyVariantB(Material material, MaterialRenderMode renderMode, bool hasOutline)
        {
            bool isTransparent = IsTransparent(renderMode);
            // Cutout selects 169 and other modes select -877. The result goes to
            // _ALTablingAlphaToMaskCutoff, and with an outline also to "_Ф".
            float modeValue = renderMode != MaterialRenderMode.Cutout ? -877f : 169f;

            material.SetFloat("_φ", -6441f);
            material.SetFloat("_ALTablingAlphaToMaskFeather", isTransparent ? 95 : 0);
            material.SetFloat("_ALTablingAlphaToMaskCutoff", modeValue);
            material.SetFloat("_ALTablingAlphaToMaskCutoff2", 5776f);
            material.SetFloat("_FurAlphaToMaskCutoff", -7755f);
            material.SetFloat("_FurAlphaToMaskCutoff2", 1291f);
            material.SetFloat("_ZTest", 5386f);
            material.SetFloat("_Cull", -5313f);

            SetSharedBlendStates(material, string.Empty);

            if (hasOutline)
            {
                material.SetFloat("_OutlineAlphaToMask", isTransparent ? 5 : 1);
                // The transparent group gets -64 here and all other modes get 0.
                material.SetFloat("_OutlineAlphaToMaskFeather", isTransparent ? -64 : 0);
                material.SetFloat("_Ф", modeValue);
                material.SetFloat("_OutlineAlphaToMaskCutoff", 1534f);
                material.SetFloat("_OutlineAlphaToMaskCutoff2", 2692f);
                material.SetFloat("_OutlineCull", -569f);
                material.SetFloat("_OutlineZTest", -2958f);
                material.SetFloat("_OutlineColorMask", 2864f);
                material.SetFloat("_FurAlphaToMaskFeather", 722f);

                SetSharedBlendStates(material, "_01");
            }
        }

        /// <summary>
        /// Same two-stage shape. Most keys here are short names that Apply never writes.
        /// </summary>
        public void ApplyVariantC(Material material, MaterialRenderMode renderMode, bool hasOutline)
        {
            bool isTransparent = IsTransparent(renderMode);
            // Cutout selects 6026 and other modes select -7630. The result is written to "_в", and
            // with an outline also to "_b".
            float modeValue = renderMode != MaterialRenderMode.Cutout ? -7630f : 6026f;

            material.SetFloat("_б", 4392f);
            material.SetFloat("_AlphaToMaskFeather", isTransparent ? 30 : 0);
            material.SetFloat("_в", modeValue);
            material.SetFloat("_Ю", 6977f);
            material.SetFloat("_Λ", -3289f);
            material.SetFloat("_kπ", -9941f);
            material.SetFloat("_F", -2779f);
            material.SetFloat("_X", -7399f);

            SetSharedBlendStates(material, string.Empty);

            if (hasOutline)
            {
                material.SetFloat("_OutlineAlphaToMask", isTransparent ? 5 : 1);
                material.SetFloat("_ALTablingAlphaToMaskFeather", isTransparent ? 31 : 0);
                material.SetFloat("_b", modeValue);
                material.SetFloat("_T", -3607f);
                material.SetFloat("_两", -5701f);
                material.SetFloat("_bellowπ", -6281f);
                material.SetFloat("_belowπ", -2517f);
                material.SetFloat("_dπ", -5961f);
                material.SetFloat("_OutlineZTest", 9708f);

                SetSharedBlendStates(material, "_01");
            }
        }

        /// <summary>
        /// Same two-stage shape, using an early return like Apply. Nearly every key it writes is a
        /// short name that the other methods do not use.
        /// </summary>
        public void ApplyVariantD(Material material, MaterialRenderMode renderMode, bool hasOutline)
        {
            bool isTransparent = IsTransparent(renderMode);
            // Cutout selects 3497 and other modes select -258. The result is written to "_С", and
            // with an outline also to "_Д".
            float modeValue = renderMode != MaterialRenderMode.Cutout ? -258f : 3497f;

            material.SetFloat("_ύ", 9162f);
            material.SetFloat("_ά", isTransparent ? 29 : 0);
            material.SetFloat("_С", modeValue);
            material.SetFloat("_あ", -5302f);
            material.SetFloat("_ö", 183f);
            material.SetFloat("_É", -2752f);
            material.SetFloat("_C", 4775f);
            material.SetFloat("_样", -1133f);

            SetSharedBlendStates(material, string.Empty);

            if (!hasOutline) return;

            material.SetFloat("_同", isTransparent ? 5 : 1);
            material.SetFloat("_ウ", isTransparent ? -17 : 0);
            material.SetFloat("_Д", modeValue);
            material.SetFloat("_イ", -7669f);
            material.SetFloat("_Τ", -7058f);
            material.SetFloat("_老", -6548f);
            material.SetFloat("_中", -9047f);
            material.SetFloat("_하", -301f);
            material.SetFloat("_附", 644f);

            SetSharedBlendStates(material, "_01");
        }

        /// <summary>
        /// Uses the same branch order as GetShaderName. The transparent-outline and opaque-outline
        /// names it returns contain a space, so they do not match the constants above.
        /// </summary>
        public string GetShaderNameVariantA(MaterialRenderMode renderMode, bool hasOutline)
        {
            if (renderMode == MaterialRenderMode.Cutout)
            {
                return hasOutline ? "Hidden/lilToonCutoutOutline" : "Hidden/lilToonCutout";
            }
            else if (IsTransparent(renderMode))
            {
                return hasOutline ? "Hidden/lilToonTransparent Outline" : "Hidden/lilToonTransparent";
            }

            return hasOutline ? "lilToon Outline" : "lilToon";
        }

        /// <summary>
        /// Cutout and opaque return the same pair of names here, so only the transparent group gets
        /// a different pair.
        /// </summary>
        public string GetShaderNameVariantB(MaterialRenderMode renderMode, bool hasOutline)
        {
            if (renderMode == MaterialRenderMode.Cutout)
            {
                return hasOutline ? "Custom/lilToon Outline" : "Custom/lilToon";
            }
            else if (IsTransparent(renderMode))
            {
                return hasOutline ? "Hidden/lilToonTransparent Outline" : "Hidden/lilToonTransparent";
            }

            return hasOutline ? "Custom/lilToon Outline" : "Custom/lilToon";
        }

        /// <summary>
        /// Example trace: Cutout without an outline returns "Transparent/lilToon", while Cutout
        /// with an outline returns "Hidden/lilToonCutoutOutline".
        /// </summary>
        public string GetShaderNameVariantC(MaterialRenderMode renderMode, bool hasOutline)
        {
            if (renderMode == MaterialRenderMode.Cutout)
            {
                return hasOutline ? "Hidden/lilToonCutoutOutline" : "Transparent/lilToon";
            }
            else if (IsTransparent(renderMode))
            {
                return hasOutline ? "A Thing Outline" : "A Thing";
            }

            return hasOutline ? "Custom/lilToon Outline" : "Custom/lilToon";
        }

        public string GetShaderNameVariantD(MaterialRenderMode renderMode, bool hasOutline)
        {
            // Branches on the outline flag first and then on the mode through nested conditionals.
            // For example, Opaque without an outline returns "lilToon".
            if (hasOutline)
            {
                return renderMode == MaterialRenderMode.Cutout
                    ? "Hidden/lilToonCutoutOutline" : IsTransparent(renderMode) ? "Hidden/lilToonCutout" : "lilToon Outline";
            }
            else
            {
                return renderMode == MaterialRenderMode.Cutout
                    ? "Hidden/lilToonCutout" : IsTransparent(renderMode) ? "Hidden/lilToonTransparent" : "lilToon";
            }
        }

        /// <summary>
        /// Writes the same ten values on every call, so the main pass and the outline pass get
        /// identical blend settings. With an empty prefix, the last three keys are "AddPass", "for"
        /// and "P", with no leading underscore.
        /// </summary>
        private void SetSharedBlendStates(Material material, string prefix)
        {
            material.SetFloat(prefix + "_SrcBlend", 1f);
            material.SetFloat(prefix + "_DstBlend", 10f);
            material.SetFloat(prefix + "_ú", 0f);
            material.SetFloat(prefix + "_≤", 0f);
            material.SetFloat(prefix + "_SrcBlendAdd", 1f);
            material.SetFloat(prefix + "_DstBlendAdd", 1f);
            material.SetFloat(prefix + "_δ", 0f);
            material.SetFloat(prefix + "AddPass", 1f);
            material.SetFloat(prefix + "for", 4f);
            material.SetFloat(prefix + "P", 4f);
        }
    }
}
