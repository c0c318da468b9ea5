/*
 * Gathers one texture's properties and how materials use it, then turns them into a PlannedTexture
 * with a role. It is built either from exported texture data or with a fixed role. Each use is
 * recorded through AddUse. ToPlannedTexture should be called after all uses are added, because the
 * inferred role depends on the flags that the uses build up.
 */
using RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion {
    internal class TextureUsage {
        private readonly string _textureId;
        private readonly int _width;
        private readonly int _height;
        private readonly bool _isNormalMap;
        private readonly bool _isLinear;
        private readonly bool _hasAlpha;
        private readonly bool _hasMipmaps;
        /// <summary>
        /// When set, this role replaces the inferred one.
        /// </summary>
        private readonly TextureRole? _fixedRole;

        /// <summary>
        /// These flags only go from false to true, so once any use sets them they stay set.
        /// </summary>
        private bool _isUsedAsMainTexture;
        private bool _isUsedOutsideMasks;

        /// <summary>
        /// This constructor sets no texture ID and turns mipmaps on.
        /// </summary>
        public TextureUsage(int width, int height, bool hasAlpha, TextureRole role) {
            _width = width;
            _height = height;
            _hasAlpha = hasAlpha;
            _hasMipmaps = true;
            _fixedRole = role;
        }

        public void AddUse(bool isMainTexture, bool isMaskProperty) {
            IsUsed |= true;
            _isUsedAsMainTexture |= isMainTexture;
            // Any single use through a non-mask property marks the texture as used outside masks.
            _isUsedOutsideMasks |= !isMaskProperty;
        }

        /// <summary>
        /// The checks run in priority order. A linear texture used as the main texture becomes
        /// MainColor, because main use is checked before color space. A non-linear texture used
        /// only through mask properties falls through to Mask.
        /// </summary>
        private TextureRole GetRole() {
            if (_fixedRole.HasValue) {
                return _fixedRole.Value;
            }

            if (_isNormalMap) {
                return TextureRole.NormalMap;
            }

            if (_isUsedAsMainTexture) {
                return TextureRole.MainColor;
            }

            if (_isLinear) {
                return TextureRole.Mask;
            }

            if (_isUsedOutsideMasks) {
                return TextureRole.DetailColor;
            }

            return TextureRole.Mask;
        }

        public TextureUsage(TextureData textureData) {
            _textureId = textureData.TextureId;
            _width = textureData.Width;
            _height = textureData.Height;
            _isNormalMap = textureData.IsNormalMap;
            _isLinear = textureData.ColorSpace == ColorSpaceType.Linear;
            _hasAlpha = textureData.HasAlpha;
            _hasMipmaps = textureData.MipmapsEnabled;
        }

        public PlannedTexture ToPlannedTexture() {
            return new PlannedTexture(_textureId, _width, _height, GetRole(), _isNormalMap, _hasAlpha, _hasMipmaps);
        }

        /// <summary>
        /// AddUse sets this; it stays false until the first use.
        /// </summary>
        public bool IsUsed { get; private set; }
    }
}
