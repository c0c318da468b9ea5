/*
 * Keeps shared lists of help and support links, plus a list for required package info that starts
 * empty, all as static fields that other code reads directly.
 */
using System;
using System.Collections.Generic;

namespace RaldaVio.SDK.Tools.Packages
{
    [Serializable]
    public class SupportedContent
    {
        /// <summary>
        /// Starts empty; nothing in this class adds to it.
        /// </summary>
        public static List<RequiredPackageShortInfo> Packages = new List<RequiredPackageShortInfo>();

        /// <summary>
        /// Each entry gives a display name, a description and a link. DirectDownload is false on
        /// all four and none sets FilePath, unlike the example scene entries.
        /// </summary>
        public static List<ContentUrlInfo> ContentUrl = new List<ContentUrlInfo>
        {
            new ContentUrlInfo
            {
                Name = "RaldaVio Support Center",
                Description = "Official Knowledge base from RaldaVio.",
                Link = "https://support.example",
                DirectDownload = false,
            },
            new ContentUrlInfo
            {
                Name = "Problem Solver",
                Description = "You may be able to solve issues here by yourself.",
                Link = "https://support.example/hc/del/Knowledgebase/Troubleshooting#usdk-problemsolver",
                DirectDownload = false,
            },
            new ContentUrlInfo
            {
                Name = "Tutorials",
                Description = "Watch our video tutorials here.",
                Link = "https://support.example/hc/en-us/Knowledgebase/sdk-tutorials",
                DirectDownload = false,
            },
            new ContentUrlInfo
            {
                Name = "Discord",
                Description = "Talk with us about problems in our discord channel.",
                Link = "https://discord.gg/example-invite",
                DirectDownload = false,
            }
        };
    }
}
