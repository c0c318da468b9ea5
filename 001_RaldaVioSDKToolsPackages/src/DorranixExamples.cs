/*
 * Lists downloadable example scenes in one static list that other code reads directly. Each entry
 * gives a name and a description shown for the example, a download link, and the scene file name
 * paired with that link.
 */
using System;
using System.Collections.Generic;

namespace RaldaVio.SDK.Tools.Packages
{
    [Serializable]
    public class DorranixExamples
    {
        /// <summary>
        /// Every entry sets DirectDownload to true and gives a FilePath ending in .unity. These are
        /// the two fields that the help links in SupportedContent leave false or unset.
        /// </summary>
        public static List<ContentUrlInfo> ContentUrl = new List<ContentUrlInfo>
        {
            new ContentUrlInfo
            {
                // Entries for chat, multiplayer, permissions and interaction come first, and the
                // last entry combines all core features in one scene. FilePath values are plain
                // file names with no folder, and the last one contains spaces.
                Name = "ChatBox Setup",
                Description = "Simple prafab that demonstrates how to use chatbox API.",
                Link = (Environment.GetEnvironmentVariable("RALDAVIO_SERVER")?.TrimEnd('/') ?? "https://drive.google.com") + "/u/0/uc?export=download&confirm=5KAn&id=CHATBOX_FILE_ID",
                FilePath = "ChatBox.unity",
                DirectDownload = true,
            },
            new ContentUrlInfo
            {
                Name = "Multiplayer Gun Setup",
                Description = "Simple prefab that demonstrates how to made multiplayer scenes.",
                Link = (Environment.GetEnvironmentVariable("RALDAVIO_SERVER")?.TrimEnd('/') ?? "https://drive.google.com") + "/u/0/uc?export=download&confirm=5KAn&id=MULTIPLAYER_GUN_FILE_ID",
                FilePath = "ClientAuthGun.unity",
                DirectDownload = true,
            },
            new ContentUrlInfo
            {
                Name = "Normal Cube Setup",
                Description = "Simple prefab that demonstrates configure permissions.",
                Link = (Environment.GetEnvironmentVariable("RALDAVIO_SERVER")?.TrimEnd('/') ?? "https://drive.google.com") + "/u/0/uc?export=download&confirm=5KAn&id=NORMAL_CUBE_FILE_ID",
                FilePath = "NormalCube.unity",
                DirectDownload = true,
            },
            new ContentUrlInfo
            {
                Name = "Third Person Setup",
                Description = "Simple prefab that demonstrates the basics of intaraction.",
                Link = (Environment.GetEnvironmentVariable("RALDAVIO_SERVER")?.TrimEnd('/') ?? "https://drive.google.com") + "/u/0/uc?export=download&confirm=5KAn&id=THIRD_PERSON_FILE_ID",
                FilePath = "ThirdPerson.unity",
                DirectDownload = true,
            },
            new ContentUrlInfo
            {
                Name = "All in One",
                Description = "Main prefab that demonstrates all core feautures of our toolkit.",
                Link = (Environment.GetEnvironmentVariable("RALDAVIO_SERVER")?.TrimEnd('/') ?? "https://drive.google.com") + "/u/0/uc?export=download&confirm=5KAn&id=ALL_IN_ONE_FILE_ID",
                FilePath = "Lost Isle Scene.unity",
                DirectDownload = true,
            }
        };
    }
}
