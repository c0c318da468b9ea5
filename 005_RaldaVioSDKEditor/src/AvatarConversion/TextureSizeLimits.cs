/*
 * Holds a maximum texture size per texture role and works out which limit applies to a given
 * texture. One constructor copies the per-role limits and records each planned texture's role by
 * its ID. The other gives every role the same limit and marks the set as uniform. An exported
 * texture finds its limit through the role stored for its ID, and DescribeReductions builds a
 * readable summary of the roles whose planned textures exceed their limit.
 */
using System.Collections.Generic;
using System.Linq;
using RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion {
    [System.Serializable]
    internal class TextureSizeLimits {
        private readonly Dictionary<TextureRole, int> _limitsByRole = new();
        /// <summary>
        /// Ordinal comparison means IDs must match exactly, including case.
        /// </summary>
        private readonly Dictionary<string, TextureRole> _rolesByTextureId = new(System.StringComparer.Ordinal);
        
        public TextureSizeLimits(IReadOnlyDictionary<TextureRole, int> limitsByRole, IReadOnlyList<PlannedTexture> textures) {
            foreach (var limit in limitsByRole)
                _limitsByRole[limit.Key] = limit.Value;
            
            foreach (var texture in textures) {
                // Textures without an ID get no entry; if an ID repeats, the role of the last
                // texture in the list wins.
                if (texture.TextureId is not null)
                    _rolesByTextureId[texture.TextureId] = texture.Role;
            }
        }
        
        public bool IsUniform { get; }
        /// <summary>
        /// In uniform mode every role holds the same value, so the main-color entry stands for all
        /// of them.
        /// </summary>
        public int UniformLimit => _limitsByRole[TextureRole.MainColor];
        
        public TextureSizeLimits(int uniformLimit) {
            // Every declared role gets an entry, so any GetLimit(role) lookup finds a value.
            foreach (var role in System.Enum.GetValues(typeof(TextureRole)))
                _limitsByRole[(TextureRole)role] = uniformLimit;
            
            IsUniform = true;
        }
        
        public int GetLimit(TextureRole role) {
            return _limitsByRole[role];
        }
        
        public int GetLimit(TextureData exportedTexture) {
            if (IsUniform) {
                return UniformLimit;
            }

            if (exportedTexture.TextureId is not null && _rolesByTextureId.TryGetValue(exportedTexture.TextureId, out var role)) {
                return GetLimit(role);
            }

            // If the role can't be found, the smallest configured limit is used, so the result is
            // no larger than any role's limit.
            return _limitsByRole.Values.Min();
        }

        public string DescribeReductions(IReadOnlyList<PlannedTexture> textures) {
            var reductions = new List<string>();
            foreach (var role in new[] { TextureRole.MainColor, TextureRole.DetailColor, TextureRole.NormalMap, TextureRole.Mask }) {
                var limit = GetLimit(role);
                // A limit of zero or less is left out of the summary.
                if (limit <= 0) {
                    continue;
                }

                // A role is listed when any of its textures has a longer side above the limit,
                // e.g. 4096x2048 against 2048.
                if (textures.Any(texture => texture.Role == role && UnityEngine.Mathf.Max(texture.Width, texture.Height) > limit)) {
                    reductions.Add($"{GetRoleName(role)}: {limit}px");
                }
            }

            if (reductions.Count == 0)
                return null;

            // Example: three entries give "Main Color: 2048px, Normal: 1024px and Mask: 512px".
            return reductions.Count == 1
                ? reductions[0]
                : string.Join(", ", reductions.Take(reductions.Count - 1)) + " and " + reductions[reductions.Count - 1];
        }

        /// <summary>
        /// Any role not named here is reported as "Mask".
        /// </summary>
        private string GetRoleName(TextureRole role) {
            return role switch {
                TextureRole.MainColor => "Main Color",
                TextureRole.DetailColor => "Detail Color",
                TextureRole.NormalMap => "Normal",
                _ => "Mask"
            };
        }
    }
}
