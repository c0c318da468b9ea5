/*
 * Turns the Common material data's emission settings into a ResolvedEmission, which holds a linear
 * emission color and an optional texture with its scale and offset. Each public method runs the
 * same steps. It scales the emission color by EmissionStrength through the shared _colorScaler. It
 * tints that color toward the main color only when no pre-composited map is given. It returns null
 * when no color is left, and otherwise picks the texture. A caller-supplied combined map takes
 * priority over the material's own map reference, which is looked up by texture ID in the textures
 * dictionary.
 */
using System.Collections.Generic;
using RaldaVio.AvatarTransfer.Contract;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// 発光のベース色とマップ解決を束ねる。
    /// どの材質に乗せる発光かは呼出側が決め、ここでは Common 形式の解決とコンポジット結果の引渡しのみ行う。
    /// </summary>
    internal class EmissionResolver
    {
        /// <summary>
        /// One scaler instance is reused by every resolve call. It serves both the float overload
        /// of Scale (strength) and the Color overload (tint).
        /// </summary>
        private readonly ColorScaler _colorScaler = new ColorScaler();


        /// <summary>
        /// Common 材質に発光を載せる。
        /// コンポジットが無ければマップ参照をそのままベース材質へ（無ければ素の色のみ）。
        /// </summary>
        /// <param name="common">元情報の Common 部分。</param>
        /// <param name="textures">テクスチャ ID → テクスチャの一覧。</param>
        /// <param name="combinedEmissionMap">事前にコンポジットした発光マップ。無ければ null。</param>
        /// <returns>発光の解決結果。発光が無ければ null。</returns>
        public ResolvedEmission Resolve(CommonMaterialData common, IReadOnlyDictionary<string, Texture2D> textures, Texture2D combinedEmissionMap)
        {
            // This is the base emission: the contract color converted to a Unity Color, then
            // scaled by EmissionStrength. It happens on every path, including when a combined map
            // is supplied.
            var color = _colorScaler.Scale(ContractConverter.ToColor(common.EmissionColor), common.EmissionStrength);
            // When a combined map is present, the tint step is skipped and the color stays as the
            // strength-scaled emission color.
            if (combinedEmissionMap == null)
            {
                // Color.Lerp clamps EmissionBaseColorBlend to 0..1, so 0 gives white and 1 gives
                // the main color converted to linear space. Example: a blend of 0.5 with a linear
                // main color of (0.2, 0.4, 1.0) gives (0.6, 0.7, 1.0).
                var mainColor = Color.Lerp(Color.white, ContractConverter.ToColor(common.MainColor).linear, common.EmissionBaseColorBlend);
                // The strength-scaled emission color is then combined with this tint through the
                // Color overload of Scale.
                color = _colorScaler.Scale(color, mainColor);
            }
            // maxColorComponent looks only at r, g and b. So whenever all three channels are zero
            // or below, null is returned, whatever the alpha.
            if (color.maxColorComponent <= 0f)
                return null;
            // Alpha is forced to 1 only after the check, so a transparent emission color with
            // visible RGB still counts as emitting.
            color.a = 1f;

            var emissionMap = common.EmissionMap;
            // A combined map takes precedence over the material's own map and is used with
            // identity tiling: scale (1, 1), offset (0, 0).
            if (combinedEmissionMap != null)
                return new ResolvedEmission(color, combinedEmissionMap, Vector2.one, Vector2.zero);
            // The material's map is used only if its TextureId is present in textures. A reference
            // to an unknown ID falls through to the color-only result instead of failing. The
            // map's own scale and offset are carried over.
            if (emissionMap != null && textures.TryGetValue(emissionMap.TextureId, out var texture))
                return new ResolvedEmission(color, texture, ContractConverter.ToVector2(emissionMap.Scale), ContractConverter.ToVector2(emissionMap.Offset));

            // This is color-only emission: no texture, with identity tiling.
            return new ResolvedEmission(color, null, Vector2.one, Vector2.zero);
        }


        /// <summary>
        /// Common 材質に発光を載せる。
        /// コンポジットが無ければマップ参照をそのままベース材質へ（無ければ素の色のみ）。
        /// </summary>
        /// <param name="common">元情報の Common 部分。</param>
        /// <param name="textures">テクスチャ ID → テクスチャの一覧。</param>
        /// <param name="combinedEmissionMap">事前にコンポジットした発光マップ。無ければ null。</param>
        /// <returns>発光の解決結果。発光が無ければ null。</returns>
        public ResolvedEmission ResolveVariant1(CommonMaterialData common, IReadOnlyDictionary<string, Texture2D> textures, Texture2D combinedEmissionMap)
        {
            // Same steps, branches and results as Resolve: strength scaling, a tint only without a
            // combined map, null when r, g and b are all zero or below, then combined map, own
            // map, or color only.
            var color = _colorScaler.Scale(ContractConverter.ToColor(common.EmissionColor), common.EmissionStrength);
            if (combinedEmissionMap == null)
            {
                var mainColor = Color.Lerp(Color.white, ContractConverter.ToColor(common.MainColor).linear, common.EmissionBaseColorBlend);
                color = _colorScaler.Scale(color, mainColor);
            }
            if (color.maxColorComponent <= 0f)
                return null;
            color.a = 1f;

            var emissionMap = common.EmissionMap;
            if (combinedEmissionMap != null)
                return new ResolvedEmission(color, combinedEmissionMap, Vector2.one, Vector2.zero);
            if (emissionMap != null && textures.TryGetValue(emissionMap.TextureId, out var texture))
                return new ResolvedEmission(color, texture, ContractConverter.ToVector2(emissionMap.Scale), ContractConverter.ToVector2(emissionMap.Offset));

            return new ResolvedEmission(color, null, Vector2.one, Vector2.zero);
        }


        /// <summary>
        /// Common 材質に発光を載せる。
        /// コンポジットが無ければマップ参照をそのままベース材質へ（無ければ素の色のみ）。
        /// </summary>
        /// <param name="common">元情報の Common 部分。</param>
        /// <param name="textures">テクスチャ ID → テクスチャの一覧。</param>
        /// <param name="combinedEmissionMap">事前にコンポジットした発光マップ。無ければ null。</param>
        /// <returns>発光の解決結果。発光が無ければ null。</returns>
        public ResolvedEmission ResolveVariant2(CommonMaterialData common, IReadOnlyDictionary<string, Texture2D> textures, Texture2D combinedEmissionMap)
        {
            // Same steps and results as Resolve for every input, including the null return and the
            // order in which textures are chosen.
            var color = _colorScaler.Scale(ContractConverter.ToColor(common.EmissionColor), common.EmissionStrength);
            if (combinedEmissionMap == null)
            {
                var mainColor = Color.Lerp(Color.white, ContractConverter.ToColor(common.MainColor).linear, common.EmissionBaseColorBlend);
                color = _colorScaler.Scale(color, mainColor);
            }
            if (color.maxColorComponent <= 0f)
                return null;
            color.a = 1f;

            var emissionMap = common.EmissionMap;
            if (combinedEmissionMap != null)
                return new ResolvedEmission(color, combinedEmissionMap, Vector2.one, Vector2.zero);
            if (emissionMap != null && textures.TryGetValue(emissionMap.TextureId, out var texture))
                return new ResolvedEmission(color, texture, ContractConverter.ToVector2(emissionMap.Scale), ContractConverter.ToVector2(emissionMap.Offset));

            return new ResolvedEmission(color, null, Vector2.one, Vector2.zero);
        }


        /// <summary>
        /// Common 材質に発光を載せる。
        /// コンポジットが無ければマップ参照をそのままベース材質へ（無ければ素の色のみ）。
        /// </summary>
        /// <param name="common">元情報の Common 部分。</param>
        /// <param name="textures">テクスチャ ID → テクスチャの一覧。</param>
        /// <param name="combinedEmissionMap">事前にコンポジットした発光マップ。無ければ null。</param>
        /// <returns>発光の解決結果。発光が無ければ null。</returns>
        public ResolvedEmission ResolveVariant3(CommonMaterialData common, IReadOnlyDictionary<string, Texture2D> textures, Texture2D combinedEmissionMap)
        {
            // Same steps and results as Resolve for every input, including the null return and the
            // order in which textures are chosen.
            var color = _colorScaler.Scale(ContractConverter.ToColor(common.EmissionColor), common.EmissionStrength);
            if (combinedEmissionMap == null)
            {
                var mainColor = Color.Lerp(Color.white, ContractConverter.ToColor(common.MainColor).linear, common.EmissionBaseColorBlend);
                color = _colorScaler.Scale(color, mainColor);
            }
            if (color.maxColorComponent <= 0f)
                return null;
            color.a = 1f;

            var emissionMap = common.EmissionMap;
            if (combinedEmissionMap != null)
                return new ResolvedEmission(color, combinedEmissionMap, Vector2.one, Vector2.zero);
            if (emissionMap != null && textures.TryGetValue(emissionMap.TextureId, out var texture))
                return new ResolvedEmission(color, texture, ContractConverter.ToVector2(emissionMap.Scale), ContractConverter.ToVector2(emissionMap.Offset));

            return new ResolvedEmission(color, null, Vector2.one, Vector2.zero);
        }


        /// <summary>
        /// Common 材質に発光を載せる。
        /// コンポジットが無ければマップ参照をそのままベース材質へ（無ければ素の色のみ）。
        /// </summary>
        /// <param name="common">元情報の Common 部分。</param>
        /// <param name="textures">テクスチャ ID → テクスチャの一覧。</param>
        /// <param name="combinedEmissionMap">事前にコンポジットした発光マップ。無ければ null。</param>
        /// <returns>発光の解決結果。発光が無ければ null。</returns>
        public ResolvedEmission ResolveVariant4(CommonMaterialData common, IReadOnlyDictionary<string, Texture2D> textures, Texture2D combinedEmissionMap)
        {
            // Same steps and results as Resolve for every input, including the null return and the
            // order in which textures are chosen.
            var color = _colorScaler.Scale(ContractConverter.ToColor(common.EmissionColor), common.EmissionStrength);
            if (combinedEmissionMap == null)
            {
                var mainColor = Color.Lerp(Color.white, ContractConverter.ToColor(common.MainColor).linear, common.EmissionBaseColorBlend);
                color = _colorScaler.Scale(color, mainColor);
            }
            if (color.maxColorComponent <= 0f)
                return null;
            color.a = 1f;

            var emissionMap = common.EmissionMap;
            if (combinedEmissionMap != null)
                return new ResolvedEmission(color, combinedEmissionMap, Vector2.one, Vector2.zero);
            if (emissionMap != null && textures.TryGetValue(emissionMap.TextureId, out var texture))
                return new ResolvedEmission(color, texture, ContractConverter.ToVector2(emissionMap.Scale), ContractConverter.ToVector2(emissionMap.Offset));

            return new ResolvedEmission(color, null, Vector2.one, Vector2.zero);
        }
    }
}
