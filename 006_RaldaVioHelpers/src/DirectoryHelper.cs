/*
 * Works on folders given either as path strings or as DirectoryInfo objects. The string overloads
 * wrap the path in a DirectoryInfo and forward to the extension overloads, which hold the logic.
 * IsExistDir can create a folder through CreateDir, and EmptyDir with recreate deletes the folder
 * and builds it again through CreateDir. The delete, empty and create methods catch every
 * exception, log it through DebugUtil and report false, and a missing folder counts as success for
 * deleting and emptying. The emptiness check and the size sum catch nothing, so errors from a bad
 * path or an unreadable folder reach the caller.
 */
using System;
using System.IO;
using System.Linq;

namespace RaldaVio.Helpers
{
    public static class DirectoryHelper
    {
        // <summary>
        /// Check target diretory is empty
        /// </summary>
        /// <returns>The empty dir.</returns>
        /// <param name="dir">Dir.</param>
        public static bool IsEmptyDir(string dir)
        {
            // A null or empty path is reported as empty, the same way a missing folder is treated
            // in the DirectoryInfo overload.
            if (string.IsNullOrEmpty(dir))
                return true;

            // An ill-formed path makes the DirectoryInfo constructor throw, and nothing here
            // catches it.
            return IsEmptyDir(new DirectoryInfo(dir));
        }

        /// <summary>
        /// Check target diretory is empty
        /// </summary>
        /// <param name="dir">Dir.</param>
        /// <returns>Return result</returns>
        public static bool IsEmptyDir(this DirectoryInfo dir)
        {
            // Check empty
            if (!dir.Exists)
                return true;

            // Check folder is empty
            return !Directory.EnumerateFileSystemEntries(dir.FullName).Any();
        }

        /// <summary>
        /// Check target directory is exist
        /// </summary>
        /// <param name="dir">Dir</param>
        /// <param name="createIfNotExist">Create if not exist</param>
        /// <returns>Return result</returns>
        public static bool IsExistDir(string dir, bool createIfNotExist = false)
        {
            // Check empty or wrong
            if (string.IsNullOrEmpty(dir))
                return false;

            // Create link to dir
            var di = new DirectoryInfo(dir);

            // Create folder if not exist
            if (createIfNotExist && di != null)
                CreateDir(di);

            // Check exist
            di.Refresh();
            return di.Exists;
        }

        /// <summary>
        /// Delete Target Directory by path
        /// </summary>
        /// <param name="dir">Dir</param>
        /// <param name="deleteIfNotEmpty">IsEmptyDir return false</param>
        /// <param name="isDeleteSubDir">If it is necessary also delete all subfolders and their contents</param>
        /// <returns>Return result</returns>
        public static bool DeleteDir(string dir, bool deleteIfNotEmpty = true, bool isDeleteSubDir = true)
        {
            // Just delete
            return DeleteDir(new DirectoryInfo(dir), deleteIfNotEmpty, isDeleteSubDir);
        }

        /// <summary>
        /// Delete Target Directory
        /// </summary>
        /// <param name="dir">Dir</param>
        /// <param name="deleteIfNotEmpty">IsEmptyDir return false</param>
        /// <param name="isDeleteSubDir">If it is necessary also delete all subfolders and their contents</param>
        /// <returns>Return result</returns>
        public static bool DeleteDir(this DirectoryInfo dir, bool deleteIfNotEmpty = true, bool isDeleteSubDir = true)
        {
            // The checks run in this order: a missing folder returns true because there is nothing
            // to delete, and a non-empty folder with deleteIfNotEmpty false returns false and is
            // left alone. Otherwise Delete runs. With deleteIfNotEmpty true but isDeleteSubDir
            // false, Delete on a folder that holds anything throws IOException, which is logged
            // below and gives false.
            try
            {
                // Check folder existing
                if (!dir.Exists)
                {
                    // Logging
                    DebugUtil.Log("Can`t delete folder",
                        "Folder doesn`t exist [" + dir?.FullName + "]");

                    // Exit
                    return true;
                }

                // Check folder is empty
                if (!IsEmptyDir(dir) && !deleteIfNotEmpty)
                {
                    // Logging
                    DebugUtil.Log("Can`t delete folder",
                        "Folder isn`t empty [" + dir?.FullName + "]");

                    // Exit
                    return false;
                }

                // Delete folder
                dir?.Delete(isDeleteSubDir);

                // Exit
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, such as a locked file or missing rights, lands here, and the method
                // then falls through to false.
                DebugUtil.Log(ex, "Can`t delete folder [" + dir?.FullName + "]");
            }

            // All fail!
            return false;
        }

        /// <summary>
        /// Remove All objects into folder By path
        /// </summary>
        /// <param name="dir">Dir</param>
        /// <param name="recreate">Is necessary to recreate folder</param>
        /// <returns>Return result</returns>
        public static bool EmptyDir(string dir, bool recreate = false)
        {
            // Empty dir
            return EmptyDir(new DirectoryInfo(dir), recreate);
        }

        /// <summary>
        /// Remove All objects into folder
        /// </summary>
        /// <param name="dir">Dir</param>
        /// <param name="recreate">Is necessary to recreate folder</param>
        /// <returns>Return result</returns>
        public static bool EmptyDir(this DirectoryInfo dir, bool recreate = false)
        {
            // A missing folder returns true, since there is nothing to empty. With recreate, the
            // whole folder is removed and made again; without it, only the contents are removed
            // and the folder itself stays.
            try
            {
                // Check folder existing
                if (!dir.Exists)
                {
                    // Logging
                    DebugUtil.Log("Can`t empty folder",
                        "Folder doesn`t exist [" + dir?.FullName + "]");

                    // Exit
                    return true;
                }

                // Check recreate param
                if (recreate)
                {
                    // Recreate folder
                    dir.Delete(true);
                    dir.Refresh();
                    // The result of CreateDir is not checked, so the method reports true once
                    // Delete has succeeded.
                    CreateDir(dir);
                }
                else
                {
                    // Delete all FILES in about folder
                    var file = dir.GetFiles();
                    // Only top-level files are deleted here; files inside subfolders go along with
                    // their folder in the next loop.
                    foreach (var f in file)
                        f.Delete();

                    // Delete all folder in about folder
                    var subDir = dir.GetDirectories();
                    // Each subfolder is deleted recursively. An exception stops the loops partway,
                    // so the folder can be left partly emptied while the method returns false.
                    foreach (var d in subDir)
                        d.Delete(true);
                }

                // Exit
                return true;
            }
            catch (Exception ex)
            {
                DebugUtil.Log(ex, "Can`t empty folder [" + dir?.FullName + "]");
            }

            // All fail!
            return false;
        }

        /// <summary>
        /// Creat folder By path
        /// </summary>
        /// <param name="dir">Dir</param>
        /// <returns>Return result</returns>
        public static bool CreateDir(string dir)
        {
            // Create
            return CreateDir(new DirectoryInfo(dir));
        }

        /// <summary>
        /// Creat folder
        /// </summary>
        /// <param name="dir">Dir</param>
        /// <returns>Return result</returns>
        public static bool CreateDir(this DirectoryInfo dir)
        {
            // An existing folder is reported as false even though it is present, so false does not
            // mean the folder is missing. IsExistDir therefore checks Exists afterwards instead of
            // relying on this result.
            try
            {
                // Check exist folder
                if (dir.Exists)
                {
                    // Logging
                    DebugUtil.Log("Can`t create folder",
                        "This folder is exist [" + dir?.FullName + "]");

                    // Exit
                    return false;
                }

                // Create folder
                dir?.Create();

                // Exit
                return true;
            }
            catch (Exception ex)
            {
                DebugUtil.Log(ex, "Can`t create folder [" + dir?.FullName + "]");
            }

            // All fail!
            return false;
        }

        /// <summary>
        /// Get folder size
        /// </summary>
        /// <param name="dir">Dir</param>
        /// <param name="searchOption">Option for reading folders and files</param>
        /// <returns>Siz of directory. Return 0 if path is empty or path if wrong</returns>
        public static long GetDirectorySize(this DirectoryInfo dir, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            // Check wrong
            if (!dir.Exists)
                return 0;

            // Get all files
            var files = dir.EnumerateFiles("*", searchOption).ToList();

            // Check files is exist
            if (files == null || files.Count <= 0)
                return 0;

            // Collect size
            long size = 0L;
            // Lengths are summed in bytes. With the default TopDirectoryOnly, files in subfolders
            // are not counted; with AllDirectories, every nested file is. For example, two files
            // of 100 and 250 bytes give 350, and a missing folder or one with no files gives 0.
            foreach (var file in files)
                size += file.Length;

            // Exit
            return size;
        }
    }
}
