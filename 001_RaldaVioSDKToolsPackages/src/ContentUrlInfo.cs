/*
 * A plain data record whose public fields Unity can serialize through the attribute.
 */
using System;
using UnityEngine;

namespace RaldaVio.SDK.Tools.Packages
{
    [Serializable]
    public class ContentUrlInfo
    {
        public string Name;
        public string Description;
        public string Link;
        public string FilePath;
        public bool DirectDownload;
    }
}
