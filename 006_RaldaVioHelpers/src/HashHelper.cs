/*
 * Computes hashes of strings, byte arrays, streams and certificates, by default with SHA-256, and
 * renders them as uppercase hex with two characters per byte. String and certificate input is
 * turned into bytes through SerializeHelper and hashed by the byte-array GetHash; stream input
 * goes to the stream GetHash. The async methods run the same synchronous code on a pool thread
 * through Task.Run. Blank or empty input generally yields null, while a caught exception yields
 * string.Empty or an empty array. Every call that reaches hashing disposes the algorithm it used,
 * including one passed in by the caller.
 */
using System;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace RaldaVio.Helpers
{
    public static class HashHelper
    {
        public static string GetHashString(string inputString, HashAlgorithm algorithm = null, Encoding encoding = null,
            [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // Blank input returns null before any hashing, while a failure below returns
            // string.Empty. Each byte becomes two uppercase hex digits, so a 32-byte SHA-256
            // digest gives 64 characters and byte 0x0A becomes 0A.
            try
            {
                // Exit
                if (string.IsNullOrWhiteSpace(inputString))
                    return null;

                // To String
                StringBuilder sb = new StringBuilder();

                // Recreate string from bytes
                var result = GetHash(inputString, algorithm, encoding);
                int cntResult = result.Length;
                for (int i = 0; i < cntResult; i++)
                    sb.Append(result[i].ToString("X2"));

                // Exit
                return sb.ToString();
            }
            catch (Exception ex)
            {
                DebugUtil.Log(ex, $"[{nameof(HashHelper)}]: Failed get hash from string!", true, false,
                    caller, file, sourceLineNumber);
            }

            return string.Empty;
        }

        public static string GetHashString(byte[] buffer, HashAlgorithm algorithm = null,
            [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // Same shape as the string overload: a null or empty array gives null, and a failure
            // gives string.Empty.
            try
            {
                // Exit
                if (buffer == null || buffer.Length == 0)
                    return null;

                // To String
                StringBuilder sb = new StringBuilder();

                // Recreate string from bytes
                var result = GetHash(buffer, algorithm);
                int cntResult = result.Length;
                for (int i = 0; i < cntResult; i++)
                    sb.Append(result[i].ToString("X2"));

                // Exit
                return sb.ToString();
            }
            catch (Exception ex)
            {
                DebugUtil.Log(ex, $"[{nameof(HashHelper)}]: Failed get hash from string!", true, false,
                    caller, file, sourceLineNumber);
            }

            return string.Empty;
        }

        public static string GetHashString(Stream buffer, HashAlgorithm algorithm = null,
            [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // Reading Length needs a seekable stream; a non-seekable one throws
            // NotSupportedException, which is logged and gives string.Empty. The hash covers only
            // the bytes from the stream's current position to its end.
            try
            {
                // Exit
                if (buffer == null || buffer.Length <= 0)
                    return null;

                // To String
                StringBuilder sb = new StringBuilder();

                // Recreate string from bytes
                var result = GetHash(buffer, algorithm);
                int cntResult = result.Length;
                for (int i = 0; i < cntResult; i++)
                    sb.Append(result[i].ToString("X2"));

                // Exit
                return sb.ToString();
            }
            catch (Exception ex)
            {
                DebugUtil.Log(ex, $"[{nameof(HashHelper)}]: Failed get hash from string!", true, false,
                    caller, file, sourceLineNumber);
            }

            return string.Empty;
        }

        public static byte[] GetHash(string inputString, HashAlgorithm algorithm = null, Encoding encoding = null,
            [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // The text is turned into bytes by SerializeHelper with the given encoding and hashed
            // by the byte-array overload, whose null result for empty bytes passes straight
            // through.
            try
            {
                // Get
                return GetHash(SerializeHelper.GetBytes(inputString, encoding), algorithm);
            }
            catch (Exception ex)
            {
                DebugUtil.Log(ex, $"[{nameof(HashHelper)}]: Failed get hash string!", true, false,
                    caller, file, sourceLineNumber);
            }

            return new byte[0];
        }

        public static byte[] GetHash(byte[] buffer, HashAlgorithm algorithm = null,
            [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // A null algorithm is replaced with a new SHA256 instance. The using block disposes
            // whichever algorithm was used, so an instance passed in by the caller cannot be
            // reused after this call.
            try
            {
                // Exit
                if (buffer == null || buffer.Length == 0)
                    return null;

                // Check algorithm
                if (algorithm == null)
                    algorithm = SHA256.Create();

                // Get Hash
                using (algorithm)
                {
                    return algorithm.ComputeHash(buffer);
                }
            }
            catch (Exception ex)
            {
                DebugUtil.Log(ex, $"[{nameof(HashHelper)}]: Failed get hash[] string!", true, false,
                    caller, file, sourceLineNumber);
            }

            return new byte[0];
        }

        public static byte[] GetHash(Stream buffer, HashAlgorithm algorithm = null,
            [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // ComputeHash reads the stream to its end and leaves its position there, so hashing
            // the same stream again needs the position reset first.
            try
            {
                // Exit
                if (buffer == null || buffer.Length <= 0)
                    return null;

                // Check algorithm
                if (algorithm == null)
                    algorithm = SHA256.Create();

                // Get Hash
                using (algorithm)
                {
                    return algorithm.ComputeHash(buffer);
                }
            }
            catch (Exception ex)
            {
                DebugUtil.Log(ex, $"[{nameof(HashHelper)}]: Failed get hash[] string!", true, false,
                    caller, file, sourceLineNumber);
            }

            return new byte[0];
        }

        public static async Task<string> GetHashStringAsync(string inputString, HashAlgorithm algorithm = null, Encoding encoding = null,
            [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // Unlike GetHashString, there is no blank-input check here: if the hash comes back
            // null, result.Length throws, which is logged and returns string.Empty.
            return await Task.Run(async () =>
            {
                try
                {
                    // To String
                    StringBuilder sb = new StringBuilder();

                    // Recreate string from bytes
                    var result = await GetHashAsync(inputString, algorithm, encoding);
                    int cntResult = result.Length;
                    for (int i = 0; i < cntResult; i++)
                        sb.Append(result[i].ToString("X2"));

                    // Exit
                    return sb.ToString();
                }
                catch (Exception ex)
                {
                    DebugUtil.Log(ex, $"[{nameof(HashHelper)}]: Failed get hash async from string!", true, false,
                        caller, file, sourceLineNumber);
                }

                return string.Empty;
            }).ConfigureAwait(false);
        }

        public static async Task<byte[]> GetHashAsync(Stream buffer, HashAlgorithm algorithm = null,
            [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // The synchronous GetHash already catches its own errors, so this catch only sees
            // failures outside it; the array and string wrappers below work the same way.
            return await Task.Run(() =>
            {
                try
                {
                    // Get
                    return GetHash(buffer, algorithm);
                }
                catch (Exception ex)
                {
                    DebugUtil.Log(ex, $"[{nameof(HashHelper)}]: Failed get hash[] async string!", true, false,
                        caller, file, sourceLineNumber);
                }

                return new byte[0];
            }).ConfigureAwait(false);
        }

        public static async Task<byte[]> GetHashAsync(byte[] buffer, HashAlgorithm algorithm = null,
            [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            return await Task.Run(() =>
            {
                try
                {
                    // Get
                    return GetHash(buffer, algorithm);
                }
                catch (Exception ex)
                {
                    DebugUtil.Log(ex, $"[{nameof(HashHelper)}]: Failed get hash[] async string!", true, false,
                        caller, file, sourceLineNumber);
                }

                return new byte[0];
            }).ConfigureAwait(false);
        }

        public static async Task<byte[]> GetHashAsync(string inputString, HashAlgorithm algorithm = null, Encoding encoding = null,
            [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            return await Task.Run(() =>
            {
                try
                {
                    // Get
                    return GetHash(inputString, algorithm, encoding);
                }
                catch (Exception ex)
                {
                    DebugUtil.Log(ex, $"[{nameof(HashHelper)}]: Failed get hash async string!", true, false,
                        caller, file, sourceLineNumber);
                }

                return new byte[0];
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Set simple hash into byte[16]
        /// </summary>
        public static byte[] HashTo16Bytes(this string value)
        {
            // Takes the first 32 hex characters of the SHA-256 string, which are the first 16
            // digest bytes, and parses each pair as base 16, so "3F" becomes 63. A blank value
            // makes GetHashString return null, and Substring then throws.
            string hash = HashHelper.GetHashString(value);
            byte[] result = Enumerable.Range(0, 16).Select(i => Convert.ToByte(hash.Substring(i * 2, 2), 16)).ToArray();
            return result;
        }

        public static string GetHashString(this X509Certificate2 cert, HashAlgorithm algorithm = null, Encoding encoding = null,
            [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // The hashed text is Thumbprint, Issuer and Subject joined with no separator. A null
            // certificate throws inside the try, so it is logged and null is returned.
            try
            {
                // Error
                if (cert == null)
                    throw new Exception($"[{nameof(HashHelper)}]: Certificate is null!");

                // Make string
                return GetHashString(cert.Thumbprint + cert.Issuer + cert.Subject, algorithm, encoding);
            }
            catch (Exception ex)
            {
                DebugUtil.Log(ex, $"Failed get hash from certificate!", true, false,
                    caller, file, sourceLineNumber);
            }

            return null;
        }
    }
}
