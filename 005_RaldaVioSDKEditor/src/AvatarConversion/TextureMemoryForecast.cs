using System;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// A textures-only estimate of the converted avatar's texture memory, set against the limit.
    /// </summary>
    [Serializable]
    internal class TextureMemoryForecast
    {
        public int EstimatedMegabytes { get; }
        public int LimitMegabytes { get; }

        /// <summary>
        /// Non-null when the choice was auto-fitted; names the caps imposed.
        /// </summary>
        public string FittingChoices { get; }

        public TextureMemoryForecast(int estimatedMegabytes, int limitMegabytes, string fittingChoices)
        {
            EstimatedMegabytes = estimatedMegabytes;
            LimitMegabytes = limitMegabytes;
            FittingChoices = fittingChoices;
        }

        public bool IsOverLimit => EstimatedMegabytes > LimitMegabytes;

        /// <summary>
        /// The warning shown while the estimate is over the limit; null otherwise.
        /// </summary>
        public string GetWarning()
        {
            if (!IsOverLimit)
                return null;

            var remedy = FittingChoices == null
                ? IO.Translator.HotTranslation.IMPORT_VALIDATION_MEMORY_BANNER_OVER
                : IO.Translator.HotTranslation.IMPORT_VALIDATION_MEMORY_BANNER_FITTED + FittingChoices
                    + IO.Translator.HotTranslation.IMPORT_VALIDATION_MEMORY_BANNER_FITTED_END;

            return string.Format(IO.Translator.HotTranslation.IMPORT_VALIDATION_MEMORY_BANNER,
                EstimatedMegabytes, LimitMegabytes, remedy);
        }

        /// <summary>
        /// The explanation that precedes the size choices; when over the limit it also names the way out.
        /// </summary>
        public string GetNote()
        {
            if (!IsOverLimit)
                return string.Format(IO.Translator.HotTranslation.IMPORT_VALIDATION_MEMORY_NOTE_UNDER, EstimatedMegabytes, LimitMegabytes);

            var remedy = FittingChoices == null
                ? IO.Translator.HotTranslation.IMPORT_VALIDATION_MEMORY_NOTE_OVER
                : IO.Translator.HotTranslation.IMPORT_VALIDATION_MEMORY_NOTE_FITTED + FittingChoices
                    + IO.Translator.HotTranslation.IMPORT_VALIDATION_MEMORY_NOTE_FITTED_END;

            return string.Format(IO.Translator.HotTranslation.IMPORT_VALIDATION_MEMORY_NOTE,
                EstimatedMegabytes, LimitMegabytes, remedy);
        }
    }
}
