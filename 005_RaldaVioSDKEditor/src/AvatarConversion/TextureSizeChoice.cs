using System;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// One per-category maximum texture size offered while fixing a texture memory warning.
    /// </summary>
    [Serializable]
    internal class TextureSizeChoice
    {
        public string Name { get; }
        public TextureSizeLimits Limits { get; }
        public int Key { get; }

        public TextureSizeChoice(string name, TextureSizeLimits limits, int key)
        {
            Name = name;
            Limits = limits;
            Key = key;
        }
    }
}
