/*
 * Stores SDK settings and login data as encrypted binary values under the current user's registry
 * hive, and reads them back as typed values. A write turns the value into UTF-8 text, encrypts it
 * with Windows Data Protection and stores it. A read decrypts the value, decodes the text and
 * parses it into the requested type. Values sit either in one shared key or in a subkey tied to
 * the current Unity project. Reading a value that does not exist first writes a default, so the
 * value is always present after a read.
 */
using Microsoft.Win32;
using RaldaVio.Bundles;
using RaldaVio.Helpers;
using RaldaVio.SDK.Managers;
using RaldaVio.User;
using System;
using System.IO;
using System.Security.Cryptography;

namespace RaldaVio.SDK.Helpers
{
    public static class DataHelper
    {
        /// <summary>
        /// Subkey path under HKEY_CURRENT_USER for settings that all projects share; per-project
        /// values go in a subkey nested beneath it.
        /// </summary>
        public const string REG_KEY_NAME = "SOFTWARE\\RaldaVio Ltd\\RaldaVio SDK";

        public static void SaveAs(SDKRegKeysType regKey, object data, bool uniquePerProject)
        {
            SaveAs(regKey.ToRegKeyName(), data, uniquePerProject);
        }

        /// <summary>
        /// When the value is absent, this writes the key's DefaultValue before reading. For
        /// example, a first read of SHOW_IMPORT_VIEW stores "True", and LoadAs&lt;bool&gt; then
        /// returns true.
        /// </summary>
        private static string LoadByKey(SDKRegKeysType regKey, bool uniquePerProject)
        {
            if (!RegistryHelper.IsExistValue(GetRegKey(uniquePerProject), regKey.ToRegKeyName()))
            {
                SaveAs(regKey, regKey.DefaultValue(), uniquePerProject);
            }

            return LoadByKey(regKey.ToRegKeyName(), uniquePerProject);
        }
        #region Save && Load as type

        /// <summary>
        /// Сохраняет данные в реестр.
        /// </summary>
        public static void SaveAs(string regKey, object data, bool uniquePerProject)
        {
            RegistryKey regK = GetRegKey(uniquePerProject);

            byte[] bytes;
            // These types are stored as their ToString text, which Convert later parses back with
            // int, bool or float Parse; a bool is stored as "True" or "False".
            if (data is int || data is bool || data is float || data is string)
            {
                bytes = System.Text.Encoding.UTF8.GetBytes(data.ToString());
            }
            else
            {
                bytes = System.Text.Encoding.UTF8.GetBytes(SerializeHelper.SerializeObject(data));
            }

            // LocalMachine scope lets any account on this machine decrypt the value, while a value
            // copied from another machine fails to decrypt.
            var value = ProtectedData.Protect(bytes, null, DataProtectionScope.LocalMachine);
            try
            {
                regK.SetValue(regKey, value, RegistryValueKind.Binary);

                regK.Close();
            }
            catch (CryptographicException e)
            {
                if (e == null) { }
                else
                {
                    DebugUtil.Log(e);
                }
            }
        }

        public static T LoadAs<T>(string regKey, bool uniquePerProject, bool isSerializable = false) =>
            Convert<T>(LoadByKey(regKey, uniquePerProject), isSerializable);

        public static T LoadAs<T>(SDKRegKeysType regKey, bool uniquePerProject) =>
            Convert<T>(LoadByKey(regKey, uniquePerProject), regKey.IsSerializable());

        /// <summary>
        /// The name comes from the hash of the project's Assets path, so each project gets its own
        /// subkey.
        /// </summary>
        private static string ProjectSubKeyName =>
            "SOFTWARE\\RaldaVio Ltd\\RaldaVio SDK" + UnityEngine.Application.dataPath.GetHashCode();

        private static string LoadByKey(string regKey, bool uniquePerProject)
        {
            // A missing value is seeded with an encrypted empty string, so this read and later
            // ones return empty text.
            if (!RegistryHelper.IsExistValue(GetRegKey(uniquePerProject), regKey))
            {
                SaveAs(regKey, string.Empty, uniquePerProject);
            }

            RegistryKey regK = GetRegKey(uniquePerProject);
            try
            {
                var protectedData = (byte[])regK?.GetValue(regKey);
                regK.Close();

                var key = ProtectedData.Unprotect(protectedData, null, DataProtectionScope.LocalMachine);
                return System.Text.Encoding.UTF8.GetString(key);
            }
            catch (Exception)
            {
                // Any failure here ends in an empty string, such as a stored value that is not
                // byte[] or one that cannot be decrypted.
                if (!RegistryHelper.IsExistValue(GetRegKey(uniquePerProject), regKey))
                {
                    SaveAs(regKey, string.Empty, uniquePerProject);
                }

                return string.Empty;
            }
        }
        #endregion

        #region Other methods

        /// <summary>
        /// default(T) is boxed for the type tests, so the int, bool and float branches run only
        /// when T is that value type. Reference types have a null default and fall through to the
        /// last branch. A parse failure keeps the default, so an empty stored string read as int
        /// gives 0.
        /// </summary>
        private static T Convert<T>(string value, bool isSerializable = false)
        {
            T res = default;

            try
            {
                if (res is int)
                {
                    res = (T)(object)int.Parse(value);
                }
                else if (res is bool)
                {
                    res = (T)(object)bool.Parse(value);
                }
                else if (res is float)
                {
                    res = (T)(object)float.Parse(value);
                }
                else
                {
                    if (isSerializable)
                    {
                        res = SerializeHelper.DeserializeObject<T>(value);
                    }
                    else
                    {
                        res = (T)(object)value;
                    }
                }
            }
            catch (Exception) { }

            return res;
        }

        /// <summary>
        /// Each call opens a new writable handle, which the caller has to close.
        /// </summary>
        private static RegistryKey GetRegKey(bool uniquePerProject)
        {
            string subKeyName;

            if (uniquePerProject)
            {
                subKeyName = Path.Combine(REG_KEY_NAME, ProjectSubKeyName);
            }
            else
            {
                subKeyName = REG_KEY_NAME;
            }

            // Здесь создается ссылка на подключ «HKEY_CURRENT_USER\SOFTWARE\MyCompany\MyKey»
            // В случае его отсутствия не будет сгенерировано исключение, он просто будет создан  
            return Registry.CurrentUser.CreateSubKey(subKeyName);
        }
        #endregion
    }
}
