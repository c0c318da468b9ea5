/*
 * Serializable record naming the emission texture, color and strength properties and a texture
 * rule.
 */
using System;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    [Serializable]
    internal class GlbEmissionInputs
    {
        public string TexturePropertyName;
        public string TextureRule;
        public string ColorPropertyName;
        public string StrengthPropertyName;
    }
}
