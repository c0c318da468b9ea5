/*
 * Keeps the list of known shader targets and chooses one for a set of materials by summing each
 * target's suitability scores. The catalog also detects changes in installation state and exposes
 * a separate particle effect target. Alongside it are a helper that reads the first dotted version
 * number from text and two immutable holders for a located shader copy and its install status.
 * Refresh builds the lists, and the constructor calls it, so Fallback and EffectTarget are set
 * before any query runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RaldaVio.AvatarTransfer.Contract;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Holds the known shader targets, detects installation changes, and picks the
    /// best target for a set of materials.
    /// </summary>
    internal class ShaderTargetCatalog
    {
        /// <summary>
        /// List order matters: index 0 becomes Fallback, and when scores tie, GetBest keeps the
        /// earlier entry.
        /// </summary>
        private readonly List<IShaderTarget> _targets = new List<IShaderTarget>();
        /// <summary>
        /// This list holds the scored targets plus EffectTarget, which GetBest never considers.
        /// </summary>
        private readonly List<IShaderTarget> _materialTargets = new List<IShaderTarget>();
        public ShaderTargetCatalog()
        {
            Refresh();
        }

        public IReadOnlyList<IShaderTarget> MaterialTargets => _materialTargets;

        public bool HasInstallationChanged()
        {
            // New target instances are created on every call and compared position by position,
            // using an empty string for an available target and its install message otherwise, so
            // any change in availability or message reports true.
            return !_targets.Select(GetInstallationState)
                .SequenceEqual(CreateTargets().Select(GetInstallationState));
        }

        public IReadOnlyList<IShaderTarget> Targets => _targets;

        private IShaderTarget GetBest(
            IReadOnlyList<MaterialData> materials,
            bool isAvailableOnly)
        {
            IShaderTarget best = Fallback;
            // Because the score starts at -1, the first eligible target wins even with a score of
            // 0, for example when materials is empty. If no target is eligible, Fallback is
            // returned even though it may be unavailable.
            var bestScore = -1;

            foreach (var target in _targets)
            {
                if (isAvailableOnly && !target.IsAvailable)
                    continue;

                var score = 0;
                foreach (var material in materials)
                    score += (int)target.GetSuitability(material);

                // The strict comparison keeps the first of any tied targets: scores of 3, 5 and 5
                // select the second target.
                if (score <= bestScore)
                    continue;

                best = target;
                bestScore = score;
            }

            return best;
        }

        public IShaderTarget GetBestAvailable(
            IReadOnlyList<MaterialData> materials)
        {
            return GetBest(materials, true);
        }

        public void Refresh()
        {
            _targets.Clear();
            _targets.AddRange(CreateTargets());
            Fallback = _targets[0];
            EffectTarget = new UrpParticlesUnlitShaderTarget();
            _materialTargets.Clear();
            _materialTargets.AddRange(_targets);
            // The effect target always comes last, after every scored target.
            _materialTargets.Add(EffectTarget);
        }

        public IShaderTarget GetRecommended(
            IReadOnlyList<MaterialData> materials)
        {
            return GetBest(materials, false);
        }

        private List<IShaderTarget> CreateTargets()
        {
            return new List<IShaderTarget>
            {
                new UrpLitShaderTarget(),
                new UrpSimpleLitShaderTarget(),
                new UrpUnlitShaderTarget(),
                new LilToonShaderTarget(),
                new PoiyomiShaderTarget(),
            };
        }

        public IShaderTarget Fallback { get; private set; }

        public IShaderTarget EffectTarget { get; private set; }

        private string GetInstallationState(IShaderTarget target)
        {
            return target.IsAvailable ? string.Empty : target.InstallInfo.Message;
        }
    }

    internal class ShaderVersionReader
    {
        /// <summary>
        /// Matches two to four dot-separated digit groups that are not touching other digits, so
        /// "v1.2.3" yields "1.2.3", while a bare "12345" has no dot and does not match.
        /// </summary>
        private readonly Regex _versionPattern = new Regex(@"(?<!\d)\d+(?:\.\d+){1,3}(?!\d)");

        public Version Find(string text)
        {
            var match = _versionPattern.Match(text ?? string.Empty);
            // Null text is treated as empty. If no match is found, or the match fails
            // Version.TryParse (for example, a component too large for int), the result is null.
            return match.Success && Version.TryParse(match.Value, out var version) ? version : null;
        }
    }

    [Serializable]
    internal class ShaderCopy
    {
        public ShaderCopy(string location, Version version)
        {
            Location = location;
            Version = version;
        }

        public string Location { get; }

        public bool IsAtLeast(Version minimumVersion)
        {
            // A copy with an unknown version never satisfies a minimum.
            return Version != null && Version >= minimumVersion;
        }
        public string Description => Version == null ? Location + " version unknown" : $"{Location} {Version}";

        public Version Version { get; }
    }

    [Serializable]
    internal class ShaderInstallInfo
    {
        public ShaderInstallInfo(string statusText, string message, string installPageUrl)
        {
            StatusText = statusText;
            Message = message;
            InstallPageUrl = installPageUrl;
        }

        public string StatusText { get; }

        public string Message { get; }

        public string InstallPageUrl { get; }
    }
}
