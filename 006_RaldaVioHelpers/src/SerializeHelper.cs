/*
 * Extension helpers that chain Json.NET, text encoding and Base64. An object becomes a JSON
 * string, then bytes (UTF-8 unless another Encoding is given), then Base64; the reverse path runs
 * Base64, bytes, text, then a typed JSON read. Most methods catch their own exceptions and pass
 * them to Log with the caller name, file and line captured by the Caller* attributes, then return
 * null or default instead of throwing. Those caller values are forwarded explicitly into every
 * nested call, so a log entry names the original call site rather than this class. A null, empty
 * or blank input returns null or default at each step, and that null flows through the rest of the
 * chain.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace RaldaVio.Helpers
{
    public static class SerializeHelper
    {
        /// <summary>
        /// Null or empty input gives null rather than an empty string, so callers must null-check
        /// the result.
        /// </summary>
        public static string ToBase64String(this byte[] data, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if (data == null || data.Length == 0) return null;

                return Convert.ToBase64String(data);
            }
            catch (Exception e)
            {
                e.Log("[SerializeHelper]: Failed get base64 string from data.", true, caller: caller, file: file,
                    sourceLineNumber: sourceLineNumber);
            }

            return null;
        }

        /// <summary>
        /// This does not decode its argument as Base64. It serializes obj to JSON, Base64-encodes
        /// that, then decodes it again, so the result equals the UTF-8 bytes of obj's JSON, the
        /// same as GetBytes(obj). Example: an instance of a [Serializable] class with one public
        /// int field A = 1 gives the bytes of {"A":1}.
        /// </summary>
        public static byte[] FromBase64String(this object obj, bool isCheckSerializable = true, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if (obj == null) return null;

                // The string returned by SerialiseToBase64String binds to the string overload
                // below, whose second parameter is caller rather than isCheckSerializable.
                return FromBase64String(SerialiseToBase64String(obj, null, isCheckSerializable, caller, file, sourceLineNumber), caller, file, sourceLineNumber);
            }
            catch (Exception e)
            {
                e.Log($"[{nameof(SerializeHelper)}]: Failed get bytes from base 64 string from type[{obj?.GetType()}]", true, caller: caller, file: file,
                    sourceLineNumber: sourceLineNumber);
            }

            return null;
        }

        public static byte[] FromBase64String(this string value, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(value)) return null;

                // Malformed Base64 makes Convert throw; that is logged and null is returned.
                return Convert.FromBase64String(value);
            }
            catch (Exception e)
            {
                e.Log("[SerializeHelper]: Failed get bytes from base64 string.", true, caller: caller, file: file,
                    sourceLineNumber: sourceLineNumber);
            }

            return null;
        }

        /// <summary>
        /// The three public string overloads differ only in which of TypeNameHandling (default
        /// None) and ReferenceLoopHandling (default Error) they let the caller change; all of them
        /// route into the private overload below.
        /// </summary>
        public static T DeserializeObject<T>(this string value, int maxDepth = 7, bool isCheckSerializable = true, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            return DeserializeObject<T>(value, maxDepth, isCheckSerializable, TypeNameHandling.None, ReferenceLoopHandling.Error, caller, file, sourceLineNumber);
        }

        public static T DeserializeObject<T>(this string value, bool ignoreReferenceLoops, int maxDepth = 7, bool isCheckSerializable = true, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            return DeserializeObject<T>(value, maxDepth, isCheckSerializable, TypeNameHandling.None, ignoreReferenceLoops ? ReferenceLoopHandling.Ignore : ReferenceLoopHandling.Error, caller, file, sourceLineNumber);
        }

        public static T DeserializeObject<T>(this string value, TypeNameHandling typeNameHandling, bool isCheckSerializable, int maxDepth = 7, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            return DeserializeObject<T>(value, maxDepth, isCheckSerializable, typeNameHandling, ReferenceLoopHandling.Error, caller, file, sourceLineNumber);
        }

        /// <summary>
        /// Returns default(T) for blank input, for a type failing the [Serializable] check and for
        /// any caught exception; for a class T that is null and for int it is 0, so a failed read
        /// of 0 looks the same as a real 0.
        /// </summary>
        private static T DeserializeObject<T>(string value, int maxDepth, bool isCheckSerializable, TypeNameHandling typeNameHandling, ReferenceLoopHandling referenceLoopHandling, string caller, string file, int sourceLineNumber)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(value)) return default;
                
                // Types not marked [Serializable], such as a plain class, fail this check; the
                // throw is caught below, logged, and default is returned.
                if (isCheckSerializable && !typeof(T).IsSerializable)
                {
                    throw new Exception($"[{nameof(SerializeHelper)}]: Type[{typeof(T)}] of obj is not serializable. Mark this type as [Serializable] or disable isCheckSerializable = false");
                }
#pragma warning disable CA2326
                // Missing members and JSON nulls are ignored, so absent or null properties keep
                // whatever T's constructor or initializers set, and MaxDepth limits how deeply
                // nested the input may be.
                return JsonConvert.DeserializeObject<T>(value, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    Error = (sender, args) =>
                    {
                        args.ErrorContext.Error.Log($"[{nameof(SerializeHelper)}]: Failed deserialize value from type[{typeof(T)}]", true, caller: caller, file: file,
                            sourceLineNumber: sourceLineNumber);
                        // Setting Handled tells Json.NET to skip the failing member and continue,
                        // so a payload with one bad field returns an object with that field left
                        // unset rather than reaching the catch below.
                        args.ErrorContext.Handled = true;
                    },
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                    TypeNameHandling = typeNameHandling,
                    ReferenceLoopHandling = referenceLoopHandling,
                    MaxDepth = maxDepth
                });
#pragma warning restore CA2326
            }
            catch (Exception e)
            {
                e.Log("[SerializeHelper]: Failed deserialize data.", true, caller: caller, file: file,
                    sourceLineNumber: sourceLineNumber);
            }

            return default;
        }
        /// <summary>
        /// Decodes the bytes to text (UTF-8 when encoding is null) and deserializes that. Its
        /// maxDepth default is 5, lower than the string overloads' 7, so JSON nested six levels
        /// deep fits the limit when passed as a string but exceeds it when passed as bytes.
        /// </summary>
        public static T DeserializeObject<T>(this byte[] value, Encoding encoding = null, int maxDepth = 5, bool isCheckSerializable = true, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if (value == null || value.Length == 0) return default;

                return DeserializeObject<T>(GetString(value, encoding, caller, file, sourceLineNumber), maxDepth,
                    isCheckSerializable, caller, file, sourceLineNumber);
            }
            catch (Exception e)
            {
                e.Log($"[{nameof(SerializeHelper)}]: Failed deserialize data[] from type[{typeof(T)}]", true, caller: caller, file: file,
                    sourceLineNumber: sourceLineNumber);
            }

            return default;
        }
        /// <summary>
        /// Base64 text to decoded text: Base64 to bytes, then bytes to a string in encoding (UTF-8
        /// by default); this gives the same result as SerialiseFromBase64String.
        /// </summary>
        public static string DeserializeFromBase64String(this string value, Encoding encoding = null, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(value)) return null;

                return GetString(FromBase64String(value, caller, file, sourceLineNumber), encoding, caller, file, sourceLineNumber);
            }
            catch (Exception e)
            {
                e.Log("[SerializeHelper]: Failed deserialize data from base64 string."
                    , true, caller: caller, file: file, sourceLineNumber: sourceLineNumber);
            }

            return null;
        }

        /// <summary>
        /// Base64 to text to T, the inverse of SerialiseToBase64String(object) when both use the
        /// same encoding; maxDepth again defaults to 5.
        /// </summary>
        public static T DeserializeFromBase64String<T>(this string value, Encoding encoding = null, int maxDepth = 5, bool isCheckSerializable = true, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(value)) return default;

                return DeserializeObject<T>(DeserializeFromBase64String(value, encoding, caller, file, sourceLineNumber), maxDepth, isCheckSerializable,
                    caller: caller, file: file, sourceLineNumber: sourceLineNumber);
            }
            catch (Exception e)
            {
                e.Log($"[{nameof(SerializeHelper)}]: Failed deserialize data from base64 string from type[{typeof(T)}]", true, caller: caller, file: file,
                    sourceLineNumber: sourceLineNumber);
            }

            return default;
        }

        /// <summary>
        /// Null members are left out of the JSON, so when the output is read back they take
        /// whatever value T's constructor or initializers give them.
        /// </summary>
        public static string SerializeObject(this object value, bool isCheckSerializable = true, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if (value == null) return null;

                if (isCheckSerializable && !value.GetType().IsSerializable)
                {
                    throw new Exception($"[{nameof(SerializeHelper)}]: Type[{value?.GetType()}] of obj is not serializable. Mark this type as [Serializable] or disable isCheckSerializable = false");
                }

                return JsonConvert.SerializeObject(value, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
            }
            catch (Exception e)
            {
                e.Log($"[{nameof(SerializeHelper)}]: Failed serialize data from type[{value?.GetType()}]", true, caller: caller, file: file,
                    sourceLineNumber: sourceLineNumber);
            }

            return null;
        }

        /// <summary>
        /// Object to JSON, to bytes in encoding (UTF-8 by default), to Base64. Extension calls bind
        /// by static type: on a variable typed string the string overload below runs and encodes
        /// the raw text, so "abc" gives the Base64 of abc, while the same string typed as object
        /// goes through JSON and gives the Base64 of "abc" with its quotes.
        /// </summary>
        public static string SerialiseToBase64String(this object value, Encoding encoding = null, bool isCheckSerializable = true, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if (value == null) return null;

                return ToBase64String(GetBytes(value, encoding, isCheckSerializable, caller, file, sourceLineNumber), caller, file, sourceLineNumber);
            }
            catch (Exception e)
            {
                e.Log($"[{nameof(SerializeHelper)}]: Failed serialize data to base64 string from type[{value?.GetType()}]", true, caller: caller, file: file,
                    sourceLineNumber: sourceLineNumber);
            }

            return null;
        }

        /// <summary>
        /// Encodes the text itself, without JSON; whitespace-only text returns null rather than its
        /// Base64.
        /// </summary>
        public static string SerialiseToBase64String(this string value, Encoding encoding = null, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(value)) return null;

                return ToBase64String(GetBytes(value, encoding, caller, file, sourceLineNumber), caller, file, sourceLineNumber);
            }
            catch (Exception e)
            {
                e.Log("[SerializeHelper]: Failed serialize data to base64 string."
                    , true, caller: caller, file: file, sourceLineNumber: sourceLineNumber);
            }

            return null;
        }

        public static string SerialiseFromBase64String(this string value, Encoding encoding = null, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {

                if (string.IsNullOrWhiteSpace(value)) return null;

                return GetString(FromBase64String(value, caller, file, sourceLineNumber), encoding, caller, file, sourceLineNumber);
            }
            catch (Exception e)
            {
                e.Log("[SerializeHelper]: Failed serialize data from base64 string."
                    , true, caller: caller, file: file, sourceLineNumber: sourceLineNumber);
            }

            return null;
        }

        /// <summary>
        /// Keeps the first substring characters and appends three trimChar: "abcdefghij" with 8
        /// gives "abcdefgh***". A value exactly substring long also gets the suffix ("abcdefgh"
        /// becomes "abcdefgh***"); only shorter values, and null or whitespace, come back
        /// unchanged.
        /// </summary>
        public static string TrimString(string value, int substring = 8, char trimChar = '*')
        {
            if (string.IsNullOrWhiteSpace(value)) return value;

            if (value.Length < substring) return value;

            string debugMessage = value.Substring(0, substring);
            debugMessage += new string(trimChar, 3);
            return debugMessage;
        }

        /// <summary>
        /// A string counts as valid when the Guid constructor accepts it; any exception from the
        /// constructor, such as a format error, becomes false.
        /// </summary>
        public static bool IsValidGuid(string guid)
        {
            if (string.IsNullOrWhiteSpace(guid)) return false;


            try
            {
                new Guid(guid);
            }
            catch
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Null or empty bytes give null; with no encoding the bytes are read as UTF-8, and invalid
        /// sequences come out as replacement characters rather than as an exception.
        /// </summary>
        public static string GetString(this byte[] value, Encoding encoding = null, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if (value == null || value.Length == 0) return null;

                if (encoding == null) encoding = Encoding.UTF8;

                return encoding.GetString(value);
            }
            catch (Exception e)
            {
                e.Log($"[{nameof(SerializeHelper)}]: Failed get string[{value?.Length}]!", true, caller: caller, file: file,
                    sourceLineNumber: sourceLineNumber);
            }

            return null;
        }
        /// <summary>
        /// Serializes value to JSON first, subject to the [Serializable] check, and then encodes
        /// that text, so a string passed as object comes out JSON-quoted, unlike with the string
        /// overload below.
        /// </summary>
        public static byte[] GetBytes(this object value, Encoding encoding = null, bool isCheckSerializable = true, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if (value == null) return null;

                return GetBytes(SerializeObject(value, isCheckSerializable, caller, file, sourceLineNumber), encoding, caller, file, sourceLineNumber);
            }
            catch (Exception e)
            {
                e.Log($"[{nameof(SerializeHelper)}]: Failed get bytes[{value?.GetType()}]!", true, caller: caller, file: file,
                    sourceLineNumber: sourceLineNumber);
            }

            return null;
        }
        public static byte[] GetBytes(this string value, Encoding encoding = null, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                // Whitespace-only strings return null, so " " produces no bytes rather than one
                // space byte.
                if (string.IsNullOrWhiteSpace(value)) return null;

                if (encoding == null) encoding = Encoding.UTF8;

                return encoding.GetBytes(value);
            }
            catch (Exception e)
            {
                e.Log($"[{nameof(SerializeHelper)}]: Failed get bytes[{value?.Length}]!", true, caller: caller, file: file,
                    sourceLineNumber: sourceLineNumber);
            }

            return null;
        }

        /// <summary>
        /// Returns uppercase hex for the first min(length, bytes.Length) bytes, two characters
        /// each, high nibble first: {0x1F, 0xA0} gives "1F" with length 1 and "1FA0" with length 5.
        /// Null or empty bytes, or a non-positive length, give an empty string, not null.
        /// </summary>
        public static string FromBytesToHex(byte[] bytes, int length)
        {
            if (bytes == null || bytes.Length == 0 || length <= 0)
                return string.Empty;

            int byteCount = Math.Min(length, bytes.Length);
            char[] result = new char[byteCount * 2];

            for (int i = 0; i < byteCount; i++)
            {
                byte b = bytes[i];
                result[i * 2] = "0123456789ABCDEF"[b >> 4];
                result[i * 2 + 1] = "0123456789ABCDEF"[b & 0xF];
            }

            return new string(result);
        }
    }
}
