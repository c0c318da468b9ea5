/*
 * Describes one external file queued for import and works out where its copy should go in the
 * project. The constructors wrap the path in a FileInfo and can record a root folder.
 * GetDestFileName keeps the file's folder layout below that root and adds a numeric suffix when
 * the name is taken. As a side effect, it stores the project-relative result in AssetPath.
 */
using System;
using System.IO;
using RaldaVio.Bundles;
using UnityEngine;

namespace RaldaVio.SDK.Editor.Windows.Import
{
    public class ImportItem
    {
        public FileInfo FI;
        public CategoryType BundleType;
        /// <summary>
        /// Set only by the three-argument constructor; when null, the destination gets no
        /// subfolder.
        /// </summary>
        public DirectoryInfo RootDir;
        /// <summary>
        /// Empty until GetDestFileName runs.
        /// </summary>
        public string AssetPath;
        
        /// <summary>
        /// Drops as many trailing characters as Extension has, e.g. "a.png" gives "a".
        /// </summary>
        public string NameWithoutExtension => FI != null ? Name.Substring(0, Name.Length - Extension.Length) : string.Empty;
        /// <summary>
        /// Replaces the root's full path inside the file's folder path with the root's bare name,
        /// e.g. root /src/pack and file /src/pack/tex/a.png give pack/tex; a file directly in the
        /// root gives just pack.
        /// </summary>
        public string RelativePath => RootDir != null && FI != null ? FI.Directory.FullName.Replace( RootDir.FullName, RootDirName) : string.Empty;
        public override string ToString()
        {
            return "Name: " + Name + " - Extension: " + Extension + 
                   " - NameWithoutExtension: " + NameWithoutExtension + 
                   " - AssetPath: " + AssetPath + " - RootDir: " + RootDir?.ToString() +
                   " - RootDirName: " + RootDirName + " - Directory: " + FI.Directory?.ToString() +
                   " - RelativePath: " + RelativePath;
        }
        public bool IsHaveRelativePath => !string.IsNullOrEmpty(RelativePath);
        public ImportItem(string file, CategoryType bundleType)
        {
            FI = new FileInfo(file);
            BundleType = bundleType;
            RootDir = null;
        }
        
        public string FullName => FI != null ? FI.FullName : string.Empty;
        public string Name => FI != null ? FI.Name : string.Empty;

        public string GetDestFileName(string dir)
        {
            var destFileName = dir + "/" + (IsHaveRelativePath ? RelativePath + "/" : "") + Name;
            
            if (!File.Exists(destFileName))
            {
                // Swapping Application.dataPath for "Assets" yields a project-relative path only
                // when dir lies under the Assets folder.
                AssetPath= destFileName.Replace(Application.dataPath, "Assets");
                return destFileName;
            }

            // Suffixes count up from _1 (a_1.png, a_2.png); once count reaches 1000 the loop stops
            // and keeps the _999 candidate.
            var count = 1;
            destFileName = dir + "/" + (IsHaveRelativePath ? RelativePath + "/" : "") + NameWithoutExtension + "_" + count + Extension;
            
            while (File.Exists(destFileName))
            {
                count++;
                if (count >= 1000)
                {
                    break;
                }
                destFileName = dir + "/" + (IsHaveRelativePath ? RelativePath + "/" : "") + NameWithoutExtension + "_" + count + Extension;
            }
            
            AssetPath= destFileName.Replace(Application.dataPath, "Assets");
            return destFileName;
        }

        public string Extension => FI != null ? FI.Extension : string.Empty;

        public ImportItem(string file, CategoryType bundleType, string rootDir) : this( file, bundleType)
        {
            RootDir = new DirectoryInfo( rootDir);
        }
        
        public string RootDirName => RootDir != null ? RootDir.Name : string.Empty;
        public long Length => FI != null ? FI.Length : 0;
    }
}
