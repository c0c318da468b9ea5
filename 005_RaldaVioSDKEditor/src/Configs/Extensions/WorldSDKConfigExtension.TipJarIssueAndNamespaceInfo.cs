/*
 * Adds a tip-jar limit check that returns an issue or null, plus a serializable pair holding a
 * script name and its namespace.
 */
using System;
using RaldaVio.Bundles.Configs;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Editor;
using RaldaVio.SDK.Editor.Controllers;
using RaldaVio.SDK.Editor.UI;
using RaldaVio.Common;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Configs.Extensions
{
    public partial class WorldSDKConfigExtension : BundleSDKConfigExtension<WorldSDKConfig, WorldConfig>
    {
        /// <summary>
        /// Returns null when there is no problem. Null inputs give an error, and more used worlds
        /// than Max gives an error reporting both counts. Exactly Max gives an error only when
        /// UsedInSelectedWorld returns false, so Max 3 with three used worlds excluding this one is
        /// an error, while two used worlds gives null.
        /// </summary>
        public static IssueInfo CheckIssue(TipJarUsage tipJarUsage, WorldSDKConfig worldSDKConfig)
        {
            IssueInfo issueInfo = null;

            if (tipJarUsage == null || worldSDKConfig == null)
            {
                issueInfo = new IssueInfo(
                    KeyLib.HowCanWorldNotBeFoundMessageHeader,
                    KeyLib.HowCanWorldNotBeFoundMessage,
                    IssueType.Error);
            }
            else if (tipJarUsage.UsedWorlds.Count > tipJarUsage.Max)
            {
                issueInfo = new IssueInfo(
                    KeyLib.IncorrectTipJarUsageMessageHeader,
                    string.Format(KeyLib.IncorrectTipJarUsageMessage, tipJarUsage.UsedWorlds.Count, tipJarUsage.Max),
                    IssueType.Error);
            }
            else if (tipJarUsage.UsedWorlds.Count == tipJarUsage.Max)
            {
                if (UsedInSelectedWorld(tipJarUsage, worldSDKConfig) == false)
                {
                    issueInfo = new IssueInfo(
                        KeyLib.DidntUseTipJarInCurrentWorldMessageHeader,
                        String.Format(KeyLib.DidntUseTipJarInCurrentWorldMessage, tipJarUsage.UsedWorlds.Count, tipJarUsage.Max),
                        IssueType.Error);
                }
            }

            return issueInfo;
        }

        /// <summary>
        /// Marked Serializable so Unity can serialize its two public string fields.
        /// </summary>
        [System.Serializable]
        public struct ScriptNamespaceInfo
        {
            public string ScriptName;
            public string ScriptNamespace;

            public ScriptNamespaceInfo(string scriptName, string scriptNamespace)
            {
                ScriptName = scriptName;
                ScriptNamespace = scriptNamespace;
            }
        }
    }
}
