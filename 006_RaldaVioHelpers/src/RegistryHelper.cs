/*
 * Copies, moves, deletes and probes Windows registry keys through Microsoft.Win32.RegistryKey.
 * Copying recurses through values and subkeys, and moves and renames are a copy followed by
 * deleting the source tree. Parent and hive keys are rebuilt from a key's full Name string, whose
 * first backslash segment names the hive. Many helpers close the key they are given, so a caller
 * must not use that key afterwards.
 */
using System;
using System.Linq;
using Microsoft.Win32;
#nullable enable
namespace RaldaVio.Helpers
{
    public static class RegistryHelper
    {
        /// <summary>
        /// Renames a subkey of the passed in registry key since 
        /// the Framework totally forgot to include such a handy feature.
        /// </summary>
        public static void RenameSubKey(RegistryKey? parentKey,
            string subKeyName, string newSubKeyName)
        {
            // The copy runs before the delete, so the source tree is removed only once its
            // contents exist under the new name; parentKey is closed afterwards.
            CopySubKey(parentKey, subKeyName, newSubKeyName);
            parentKey?.DeleteSubKeyTree(subKeyName);
            parentKey?.Close();
        }

        /// <summary>
        /// Copy a registry key.  
        /// </summary>
        public static void CopySubKey(RegistryKey? parentKey,
                                      string subKeyToCopy, string subKeyToPaste)
        {
            // CreateSubKey opens the destination if it already exists, so values with the same
            // names are overwritten and any extra values it had are kept.
            RegistryKey destinationKey = parentKey.CreateSubKey(subKeyToPaste);
            RegistryKey sourceKey = parentKey.OpenSubKey(subKeyToCopy);
            CopyKey(sourceKey, destinationKey);
            sourceKey?.Close();
            destinationKey?.Close();
        }
        
        /// <summary>
        /// Move a registry key.
        /// </summary>
        public static void MoveKey(RegistryKey? sourceKey, RegistryKey destinationKey)
        {
            CopyKey(sourceKey, destinationKey);
            if (sourceKey != null)
            {
                // DeleteKey finds the source's parent by its full name rather than deleting
                // through sourceKey itself.
                DeleteKey(sourceKey);
            }
            
            sourceKey?.Close();
            destinationKey?.Close();
        }
        
        /// <summary>
        /// Copy a registry key.  The destinationKey must be writeable.
        /// </summary>
        public static void CopyKey(RegistryKey? sourceKey, RegistryKey destinationKey)
        {
            //copy values
            foreach(string valueName in sourceKey.GetValueNames())
            {
                // Each value is written back with its original kind, so a DWORD stays a DWORD
                // rather than being stored as a string.
                object objValue = sourceKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                RegistryValueKind valKind = sourceKey.GetValueKind(valueName);
                destinationKey.SetValue(valueName, objValue, valKind);
            }

            //copy children keys
            foreach(string sourceSubKeyName in sourceKey.GetSubKeyNames())
            {
                // Depth-first recursion: each source subkey is mirrored under the destination
                // before the next sibling is handled.
                RegistryKey sourceSubKey = sourceKey.OpenSubKey(sourceSubKeyName, false);
                RegistryKey destSubKey = destinationKey.CreateSubKey(sourceSubKeyName, true);
                CopyKey(sourceSubKey, destSubKey);
                sourceSubKey?.Close();
                destSubKey?.Close();
            }
        }
        
        public static bool IsExistKey(string key, RegistryHive hKey = RegistryHive.CurrentUser)
        {
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }
            
            // Starts at CurrentUser, so any hive value not listed in the switch falls back to it.
            RegistryKey registry = Registry.CurrentUser;
            switch (hKey)
            {
                case RegistryHive.ClassesRoot:
                    registry = Registry.ClassesRoot;
                    break;
                case RegistryHive.LocalMachine:
                    registry = Registry.LocalMachine;
                    break;
                case RegistryHive.Users:
                    registry = Registry.Users;
                    break;
                case RegistryHive.PerformanceData:
                    registry = Registry.PerformanceData;
                    break;
                case RegistryHive.CurrentConfig:
                    registry = Registry.CurrentConfig;
                    break;
            }

            return registry.IsExistSubKey(key);
        }

        public static bool IsExistSubKey(this RegistryKey? root, string? subKey)
        {
            if (string.IsNullOrEmpty(subKey))
            {
                return false;
            }

            // Closes root after the check whatever the result, so this method takes ownership of
            // the key passed in.
            RegistryKey? opened = root?.OpenSubKey(subKey);
            bool result = opened != null;
            opened?.Close();
            root?.Close();
            return result;
        }

        public static bool IsExistValue(this RegistryKey? parentKey, string? key)
        {
            if (string.IsNullOrEmpty(key))
            {
                parentKey?.Close();
                return false;
            }

            // With no values at all the name lookup is skipped, and every exit path closes
            // parentKey.
            if (parentKey.ValueCount <= 0)
            {
                parentKey?.Close();
                return false;
            }
            
            bool result = parentKey.GetValueNames().Contains(key);
            
            parentKey?.Close();
            return result;
        }

        public static void DeleteKey(this RegistryKey? registryKey)
        {
            // Deletes the key's whole tree from its parent. For HKEY_CURRENT_USER\Software\A\B,
            // the parent opened is Software\A under the current-user root, and the tree named B is
            // removed.
            RegistryKey? parent = registryKey?.ParentKey();
            parent?.DeleteSubKeyTree(registryKey?.KeyName());
            parent?.Close();
        }
        
        public static void DeleteSubKey(this RegistryKey? registryKey, string subKey)
        {
            registryKey?.DeleteSubKeyTree(subKey);
            registryKey?.Close();
        }

        public static RegistryKey? SubKey(this RegistryKey? parentKey, string subKey)
        {
            RegistryKey? existing = string.IsNullOrEmpty(subKey) ? null : parentKey?.OpenSubKey(subKey, true);
            if (existing != null)
            {
                // Opens an existing subkey writable, otherwise creates it writable.
                return existing;
            }

            return parentKey?.CreateSubKey(subKey, true);
        }
        
        public static RegistryHive RegHive(this RegistryKey? parentKey)
        {
            // Only the first segment of the full name is read, and an unrecognised prefix is
            // treated as LocalMachine.
            switch (parentKey.Name.Split('\\')[0])
            {
                case "HKEY_CLASSES_ROOT":
                    return RegistryHive.ClassesRoot;
                case "HKEY_CURRENT_USER":
                    return RegistryHive.CurrentUser;
                case "HKEY_LOCAL_MACHINE":
                    return RegistryHive.LocalMachine;
                case "HKEY_USERS":
                    return RegistryHive.Users;
                case "HKEY_PERFORMANCE_DATA":
                    return RegistryHive.PerformanceData;
                case "HKEY_CURRENT_CONFIG":
                    return RegistryHive.CurrentConfig;
                default:
                    return RegistryHive.LocalMachine;
            }
        }
        
        public static RegistryKey? RootKey(this RegistryKey? parentKey)
        {
            switch (parentKey.RegHive())
            {
                case RegistryHive.ClassesRoot:
                    return Registry.ClassesRoot;
                case RegistryHive.CurrentUser:
                    return Registry.CurrentUser;
                case RegistryHive.LocalMachine:
                    return Registry.LocalMachine;
                case RegistryHive.Users:
                    return Registry.Users;
                case RegistryHive.PerformanceData:
                    return Registry.PerformanceData;
                case RegistryHive.CurrentConfig:
                    return Registry.CurrentConfig;
                default:
                    return Registry.LocalMachine;
            }
        }
        
        public static RegistryKey? ParentKey(this RegistryKey? parentKey)
        {
            try
            {
                string[] parts = parentKey.Name.Split('\\');
                string path = string.Empty;
                // Skips the hive segment at index 0 and the last segment, which is the key's own
                // name, keeping the path between them.
                for (int i = 1; i < parts.Length - 1; i++)
                {
                    path += parts[i] + '\\';
                }
                path = path.TrimEnd('\\');

                return parentKey?.RootKey()?.OpenSubKey(path, true);
            }
            catch (Exception e)
            {
                // A failure, such as a null key, is printed to the console and reported as null.
                Console.WriteLine(e);
                return null;
            }
        }
        
        public static string? KeyName(this RegistryKey? parentKey)
        {
            try
            {
                string[] str = parentKey.Name.Split('\\');
                return str[str.Length - 1];
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return null;
            }
        }
    }
}
