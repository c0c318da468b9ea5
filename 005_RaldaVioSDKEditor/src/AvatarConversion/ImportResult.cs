/*
 * Holds the outcome of an avatar import in Unity-serializable fields, built either from a finished
 * import context or from a failure message; the read-only properties expose those fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    [Serializable]
    internal class ImportResult
    {
        public ImportResult(ImportContext context)
        {
            _isCompleted = true;
            _avatarName = context.Package.Manifest.AvatarName;
            _assetFolder = context.AssetFolder;
            _avatar = context.Root;
            _prefab = context.Prefab;
            // AddRange copies the report's current entries, so later changes to the report do not
            // reach this result.
            _warnings.AddRange(context.Report.Warnings);
            _lines.AddRange(context.Report.Lines);
        }

        public ImportResult(string failureMessage)
        {
            // A failure still counts as completed; only IsSuccess separates it from a success, and
            // the other fields stay at their defaults.
            _isCompleted = true;
            _failureMessage = failureMessage;
        }

        public bool IsCompleted => _isCompleted;
        /// <summary>
        /// Success requires completion and a null or empty failure message; the context constructor
        /// never sets one.
        /// </summary>
        public bool IsSuccess => _isCompleted && string.IsNullOrEmpty(_failureMessage);
        public string AvatarName => _avatarName;
        public string AssetFolder => _assetFolder;
        public GameObject Avatar => _avatar;
        public GameObject Prefab => _prefab;
        public IReadOnlyList<string> Warnings => _warnings;
        public IReadOnlyList<string> Lines => _lines;
        public string FailureMessage => _failureMessage;

        [SerializeField] private bool _isCompleted;
        [SerializeField] private string _avatarName;
        [SerializeField] private string _assetFolder;
        [SerializeField] private GameObject _avatar;
        [SerializeField] private GameObject _prefab;
        [SerializeField] private List<string> _warnings = new List<string>();
        [SerializeField] private List<string> _lines = new List<string>();
        [SerializeField] private string _failureMessage;
    }
}
