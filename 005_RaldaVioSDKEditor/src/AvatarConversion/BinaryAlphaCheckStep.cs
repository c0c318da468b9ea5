/*
 * Marks transparent or fade materials whose main texture alpha is effectively all-or-nothing,
 * recording HasOnlyBinaryAlpha on each material's preparation in the import context. A material
 * qualifies only if its base color alpha is at least 0.99 and its material factory opts into the
 * check. Decoded results are cached by texture id for one Execute call, and a count line goes to
 * the report afterwards.
 */
using System.Collections.Generic;
using RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    internal class BinaryAlphaCheckStep : IImportStep
    {
        private const float OPAQUE_COLOR_ALPHA = 0.99f;
        private const byte TRANSPARENT_ALPHA_LIMIT = 8;
        private const byte OPAQUE_ALPHA_LIMIT = 247;
        private const float MAX_PARTIAL_ALPHA_RATIO = 0.001f;
        private bool IsBinaryAlpha(TextureData textureData, ExportTextureSource textureSource,
            Dictionary<string, bool> isBinaryByTextureId)
        {
            // Decoding is costly, so a texture shared by several materials is decoded once per
            // Execute.
            if (!isBinaryByTextureId.TryGetValue(textureData.TextureId, out var result))
            {
                var decoded = textureSource.Decode(textureData);
                // The ratio GetPartialAlphaRatio reports for limits 8 and 247 may not exceed
                // 0.001. For a 1024×1024 texture, that is about 1048 of its 1,048,576 pixels.
                result = decoded.GetPartialAlphaRatio(TRANSPARENT_ALPHA_LIMIT, OPAQUE_ALPHA_LIMIT) <=
                         MAX_PARTIAL_ALPHA_RATIO;
                isBinaryByTextureId.Add(textureData.TextureId, result);
            }

            return result;
        }
        public string ProgressText => RaldaVio.SDK.Editor.Localization.Texts.BinaryAlphaCheckProgress();

        public void Execute(ImportContext context)
        {
            var textures = new ExportTextureSource(context.Package, new SrgbLookupTable());
            var binaryAlphaCache = new Dictionary<string, bool>(System.StringComparer.Ordinal);
            var binaryAlphaCount = 0;
            foreach (var material in context.Package.Materials.Materials)
            {
                var isAlphaMode = material.RenderMode == MaterialRenderMode.Fade ||
                                  material.RenderMode == MaterialRenderMode.Transparent;
                // A base alpha of 0.995 passes. A base alpha of 0.98 makes the material itself
                // translucent, so it is skipped.
                var isTranslucentBaseColor = material.Common.MainColor.A < OPAQUE_COLOR_ALPHA;
                if (!isAlphaMode || isTranslucentBaseColor)
                    continue;

                if (!context.Options.MaterialTargets.GetFactory(material).UsesBinaryAlphaCheck(material))
                    continue;

                var mainTextureData = textures.Find(material.Common.MainTexture);
                // A missing texture or one without alpha also counts as binary, because only the
                // opaque base color remains.
                if (mainTextureData == null || !mainTextureData.HasAlpha ||
                    IsBinaryAlpha(mainTextureData, textures, binaryAlphaCache))
                {
                    context.GetMaterialPreparation(material.MaterialId).HasOnlyBinaryAlpha = true;
                    binaryAlphaCount++;
                }
            }

            // Nothing is reported when no material qualified.
            if (binaryAlphaCount > 0) context.Report.AddLine(
                    string.Format(RaldaVio.SDK.Editor.Localization.Texts.BinaryAlphaMaterialsFound(), binaryAlphaCount));
        }
    }
}
