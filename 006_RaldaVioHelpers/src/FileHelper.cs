/*
 * Reads and writes whole files as byte arrays, either plainly or through Rijndael encryption whose
 * key and IV are derived from a password and a seed. It also builds relative paths and hashes
 * files by streaming them into HashHelper. A file written by EncryptFile can only be read back by
 * DecryptFile with the same password and seed, since both derive the key and IV the same way. The
 * save and load methods let file-system exceptions reach the caller, while the hash methods catch,
 * log and return null.
 */
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.IO;
using System.Text;
using System.Linq;
using System;

namespace RaldaVio.Helpers
{
    public static class FileHelper
    {
        #region Save / Load

        public static bool IsFileExists(string filePath)
        {
            // Check string is null or empty
            if (string.IsNullOrEmpty(filePath))
                return false;

            // Check file exist
            return File.Exists(filePath);
        }

        public static void RemoveFile(string filePath)
        {
            // File.Delete does nothing when the file is missing, but it throws on a null or empty
            // path.
            File.Delete(filePath);
        }

        public static void SaveFile(string filePath, byte[] file, int bufferSize = 4096)
        {
            // Check string is null or empty
            if (string.IsNullOrEmpty(filePath))
                return;

            // FileMode.Create overwrites an existing file from the start, and WriteThrough asks
            // the OS to write through its cache before returning. A null file array makes Write
            // throw.
            using (var SourceStream = new FileStream(filePath,
                FileMode.Create, FileAccess.Write, FileShare.Write, bufferSize, FileOptions.WriteThrough))
            {
                SourceStream.Write(file, 0, file.Length);
            }
        }

        public static byte[] GetFile(string filePath, int bufferSize = 4096)
        {
            byte[] result;
            using (var SourceStream = new FileStream(filePath,
                FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize))
            {
                // The buffer is sized to the whole file, and the cast to int limits the length to
                // the int range.
                result = new byte[SourceStream.Length];
                SourceStream.Read(result, 0, (int)SourceStream.Length);
            }

            return result;
        }

        /// <summary>
        /// Returns a task that the caller can await to wait for the write to finish and to
        /// observe its exceptions.
        /// </summary>
        public static async Task SaveFileAsync(string filePath, byte[] file, int bufferSize = 4096)
        {
            // Check string is null or empty
            if (string.IsNullOrEmpty(filePath))
                return;

            using (var SourceStream = new FileStream(filePath,
                FileMode.Create, FileAccess.Write, FileShare.Write, bufferSize, FileOptions.WriteThrough))
            {
                await SourceStream.WriteAsync(file, 0, file.Length);
            }
        }

        public static async Task<byte[]> GetFileAsync(string filePath, int bufferSize = 4096)
        {
            byte[] result;
            using (var SourceStream = new FileStream(filePath,
                FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize))
            {
                result = new byte[SourceStream.Length];
                await SourceStream.ReadAsync(result, 0, (int)SourceStream.Length);
            }

            return result;
        }

        public static void EncryptFile(string filePath, byte[] file, string password, byte[] seed)
        {
            // The password and seed feed PBKDF2, and the seed must be at least 8 bytes or the
            // constructor throws. The key and IV are the first 32 and next 16 bytes of one derived
            // stream, so DecryptFile must request them in this same order.
            var rfc = new Rfc2898DeriveBytes(password, seed);
            byte[] EncryptKey = rfc.GetBytes(32);
            byte[] EncryptIV = rfc.GetBytes(16);

            // With Rijndael's default 128-bit block, CBC mode and PKCS7 padding, the output is
            // rounded up to the next multiple of 16 bytes and always grows: 20 bytes become 32,
            // and 32 bytes become 48.
            using (Rijndael RijndaelCipher = Rijndael.Create())
            {
                RijndaelCipher.Key = EncryptKey;
                RijndaelCipher.IV = EncryptIV;

                var Encryptor = RijndaelCipher.CreateEncryptor(RijndaelCipher.Key, RijndaelCipher.IV);

                // The CryptoStream is disposed before the file stream, so the final padded block
                // is written before the file closes.
                using (var DestinationStream = new FileStream(filePath,
                    FileMode.Create, FileAccess.Write, FileShare.Write, 4096))
                using (var SourceStream = new CryptoStream(DestinationStream, Encryptor, CryptoStreamMode.Write))
                    SourceStream.Write(file, 0, file.Length);
            }
        }

        public static byte[] DecryptFile(string filePath, string password, byte[] seed)
        {
            var rfc = new Rfc2898DeriveBytes(password, seed);
            byte[] DescriptKey = rfc.GetBytes(32);
            byte[] DescriptIV = rfc.GetBytes(16);

            byte[] result;
            using (Rijndael RijndaelCipher = Rijndael.Create())
            {
                RijndaelCipher.Key = DescriptKey;
                RijndaelCipher.IV = DescriptIV;

                ICryptoTransform Decryptor = RijndaelCipher.CreateDecryptor(RijndaelCipher.Key, RijndaelCipher.IV);

                using (var DestinationStream = new FileStream(filePath,
                    FileMode.Open, FileAccess.Read, FileShare.Read, 4096))
                {
                    // The ciphertext length is an upper bound on the plaintext length, so this
                    // buffer is large enough; Resize then trims it to the number of bytes read. A
                    // wrong password or seed usually fails the padding check and throws
                    // CryptographicException.
                    result = new byte[DestinationStream.Length];
                    int readCount = 0, chunk;
                    using (var SourceStream = new CryptoStream(DestinationStream, Decryptor, CryptoStreamMode.Read))
                        while ((chunk = SourceStream.Read(result, readCount, result.Length - readCount)) > 0)
                            readCount += chunk;
                    Array.Resize(ref result, readCount);
                }
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Get path elative to the specified directory.
        /// </summary>
        /// <param name="relativeTo">Origin folder path</param>
        /// <param name="path">Target path</param>
        /// <returns>Result</returns>
        public static string GetRelativePath(string relativeTo, string path)
        {
            var uri = new Uri(relativeTo);
            // MakeRelativeUri treats the last segment of relativeTo as a file unless it ends with
            // a separator. For example, base C:\a\b\ with path C:\a\b\c.txt gives c.txt, while
            // base C:\a\b gives b\c.txt. Escapes are undone and forward slashes become the
            // platform separator.
            string relativePath = Uri.UnescapeDataString(uri.MakeRelativeUri(new Uri(path)).ToString()).Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            // A result with no separator, such as c.txt, is prefixed to become .\c.txt; b\c.txt is
            // returned unchanged.
            if (!relativePath.Contains(Path.DirectorySeparatorChar.ToString())) 
                relativePath = string.Format(".{0}{1}", Path.DirectorySeparatorChar, relativePath);
            return relativePath;
        }

        /// <summary>
        /// Get file hash summ
        /// </summary>
        /// <param name="fi">File info</param>
        public static string GetHashSumm(this FileInfo fi,
            [CallerMemberName] string caller = "",
            [CallerFilePath] string file = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                // Exit
                if (fi == null || !fi.Exists)
                    return null;

                // Get hashsumm
                using (FileStream stream = File.OpenRead(fi.FullName))
                {
                    // The stream overload uses SHA-256 by default, giving 64 hex characters. An
                    // empty file yields null because that overload skips zero-length streams.
                    // Caller details are forwarded so the logs point at the original call site.
                    return HashHelper.GetHashString(stream, null, caller, file, sourceLineNumber);
                }
            }
            catch (Exception ex)
            {
                DebugUtil.Log(ex, $"[{nameof(FileHelper)}]: Failed get hash summ from file!", true, false,
                    caller, file, sourceLineNumber);
            }

            return null;
        }

        /// <summary>
        /// Get file hash summ
        /// </summary>
        /// <param name="filePath">File path</param>
        public static string GetHashSumm(string filePath,
            [CallerMemberName] string caller = "",
            [CallerFilePath] string file = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            // This overload calls the FileInfo overload without passing on its caller details, so
            // failures logged there name this method as the caller.
            try
            {
                // Exit
                if (string.IsNullOrWhiteSpace(filePath))
                    return null;

                // Get
                return GetHashSumm(new FileInfo(filePath));
            }
            catch (Exception ex)
            {
                DebugUtil.Log(ex, $"[{nameof(FileHelper)}]: Failed get hash summ from file!", true, false,
                    caller, file, sourceLineNumber);
            }

            return null;
        }
    }
}
