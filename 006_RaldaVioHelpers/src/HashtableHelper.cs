/*
 * Stores values in a Hashtable as serialized strings under string keys, and reads them back by
 * deserializing through SerializeHelper.
 */
using System.Collections;

namespace RaldaVio.Helpers
{
    public static class HashtableHelper
    {
        public static T GetData<T>(this Hashtable hash, string key) where T : class
        {
            if (string.IsNullOrEmpty(key)) return null;
            if (!hash.ContainsKey(key)) return null;
            // The stored value is cast to string, so a non-string entry under this key throws
            // InvalidCastException, which is not caught here.
            if (string.IsNullOrEmpty((string)hash[key])) return null;
            return SerializeHelper.DeserializeObject<T>((string)hash[key]);
        }

        public static bool SetData(this Hashtable hash, string key, object data)
        {
            try
            {
                return SetData(hash, key, SerializeHelper.SerializeObject(data));
            }
            catch (System.Exception ex)
            {
                DebugUtil.Log(ex, "Can`t Set Data into Hash [" + key + "]");
                return false;
            }
        }

        public static bool SetData(this Hashtable hash, string key, string data)
        {
            // Check
            if (string.IsNullOrEmpty(key))
                return false;

            // Add
            try
            {
                // A new key is added first, and the indexer then writes the value either way,
                // replacing any earlier entry. A null table throws inside the try and gives false.
                if (!hash.ContainsKey(key))
                    hash.Add(key, data);
                hash[key] = data;
            }
            catch (System.Exception ex)
            {
                DebugUtil.Log(ex, "Can`t Set Data into Hash [" + key + "]");
                return false;
            }

            // Exit
            return true;
        }
    }
}
