/*
 * Serializable record of one T-pose step: whether it applied, the failure reason, the hips height
 * change and correction notes.
 */
using System;
using System.Collections.Generic;

namespace RaldaVio.SDK.Editor.PreviewModel
{
    [Serializable]
    internal class GlbTPoseResult
    {
        public bool IsApplied;
        public string FailureIssue;
        public float HipsHeightChange;
        public List<string> Corrections = new List<string>();
    }
}
