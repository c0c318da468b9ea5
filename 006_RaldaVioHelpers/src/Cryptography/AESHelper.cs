/*
 * Runs AES file encryption and decryption on the thread pool, with the key and IV coming from the
 * AESCryptoTransform passed in. Each public method starts a Task.Run and returns at once. The
 * result reaches the caller only through onCompleted, as the output path or the decrypted bytes.
 * Any exception inside the task, including one thrown by onCompleted itself, is wrapped and passed
 * to onFailed. Data is buffered whole in memory: input is read fully, pushed through a
 * CryptoStream over a MemoryStream, and the result is written or handed back in one piece.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace RaldaVio.Helpers.Cryptography
{
    public class AESHelper
    {
        /// <summary>
        /// Encrypts the file at filePath into encryptedFilePath, creating or overwriting it, and
        /// reports encryptedFilePath on success; when onFailed is null, failures are silently
        /// dropped.
        /// </summary>
        public void EncryptFile(string encryptedFilePath, string filePath, AESCryptoTransform cryptoTransform, Action<string> onCompleted, Action<Exception> onFailed = null)
        {
            // The task is not returned, so callers cannot await it, and both callbacks run on a
            // thread-pool thread rather than on the caller's thread.
            Task.Run(async () =>
            {
                try
                {
                    var encryptor = cryptoTransform.GetEncryptor;

                    using (var msEncrypt = new MemoryStream())
                    {
                        using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                            {
                                var data = new byte[fs.Length];
                                await fs.ReadAsync(data, 0, data.Length);
                                await csEncrypt.WriteAsync(data, 0, data.Length);
                            }
                        }

                        // The CryptoStream's using block has already ended here, which writes the
                        // final padded block into msEncrypt; reading msEncrypt before that point
                        // would miss the last block. ToArray still works even though disposing the
                        // CryptoStream closed the MemoryStream.
                        using (var fs = new FileStream(encryptedFilePath, FileMode.Create, FileAccess.ReadWrite))
                        {
                            var res = msEncrypt.ToArray();
                            await fs.WriteAsync(res, 0, res.Length);
                        }
                    }

                    onCompleted?.Invoke(encryptedFilePath);
                }
                catch (Exception e)
                {
                    onFailed?.Invoke(new Exception("Error decrypt file.", e));
                }
            }).ConfigureAwait(false);
        }
        /// <summary>
        /// Same as the path overload but encrypts an in-memory byte array, so nothing is read from
        /// disk.
        /// </summary>
        public void EncryptFile(string encryptedFilePath, byte[] file, AESCryptoTransform cryptoTransform, Action<string> onCompleted, Action<Exception> onFailed = null)
        {
            Task.Run(async () =>
            {
                try
                {
                    var encryptor = cryptoTransform.GetEncryptor;

                    using (var msEncrypt = new MemoryStream())
                    {
                        using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            await csEncrypt.WriteAsync(file, 0, file.Length);
                            // Required because ToArray is called inside the CryptoStream's using
                            // block; without it the last block would not yet be in msEncrypt and
                            // the written file would be short.
                            csEncrypt.FlushFinalBlock();


                            using (var fileStream = new FileStream(encryptedFilePath, FileMode.Create, FileAccess.ReadWrite))
                            {
                                var res = msEncrypt.ToArray();
                                await fileStream.WriteAsync(res, 0, res.Length);
                            }
                        }
                    }

                    onCompleted?.Invoke(encryptedFilePath);
                }
                catch (Exception e)
                {
                    onFailed?.Invoke(new Exception("Error decrypt file.", e));
                }
            }).ConfigureAwait(false);
        }
        /// <summary>
        /// Reads the whole encrypted file, decrypts it and writes the plaintext to
        /// decryptedFilePath, creating or overwriting it; reports decryptedFilePath on success.
        /// </summary>
        public void DecryptFile(string filePath, string decryptedFilePath, AESCryptoTransform cryptoTransform, Action<string> onCompleted, Action<Exception> onFailed = null)
        {
            Task.Run(async () =>
            {
                try
                {
                    var decryptor = cryptoTransform.GetDecryptor;

                    using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        var data = new byte[fs.Length];
                        await fs.ReadAsync(data, 0, data.Length);

                        // The buffered ciphertext is wrapped in a MemoryStream so the CryptoStream
                        // can decrypt it in read mode.
                        using (var msDecrypt = new MemoryStream(data))
                        {
                            using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                            {
                                var res = await ReadAllAsync(csDecrypt);

                                using (var fileStream = new FileStream(decryptedFilePath, FileMode.Create, FileAccess.ReadWrite))
                                {
                                    await fileStream.WriteAsync(res, 0, res.Length);
                                }
                            }
                        }
                    }

                    onCompleted?.Invoke(decryptedFilePath);
                }
                catch (Exception e)
                {
                    onFailed?.Invoke(new Exception("Error decrypt file.", e));
                }
            }).ConfigureAwait(false);
        }
        /// <summary>
        /// Byte-array input, file output: the ciphertext comes straight from memory and the
        /// plaintext is written to decryptedFilePath.
        /// </summary>
        public void DecryptFile(byte[] file, string decryptedFilePath, AESCryptoTransform cryptoTransform, Action<string> onCompleted, Action<Exception> onFailed = null)
        {
            Task.Run(async () =>
            {
                try
                {
                    var decryptor = cryptoTransform.GetDecryptor;

                    using (var msDecrypt = new MemoryStream(file))
                    {
                        using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            var res = await ReadAllAsync(csDecrypt);

                            using (var fileStream = new FileStream(decryptedFilePath, FileMode.Create, FileAccess.ReadWrite))
                            {
                                await fileStream.WriteAsync(res, 0, res.Length);
                            }
                        }
                    }

                    onCompleted?.Invoke(decryptedFilePath);
                }
                catch (Exception e)
                {
                    onFailed?.Invoke(new Exception("Error decrypt file.", e));
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// File input, memory output: decrypts filePath and passes the plaintext bytes to
        /// onCompleted without writing any file.
        /// </summary>
        public void DecryptFile(string filePath, AESCryptoTransform cryptoTransform, Action<byte[]> onCompleted, Action<Exception> onFailed = null)
        {
            Task.Run(async () =>
            {
                try
                {
                    var decryptor = cryptoTransform.GetDecryptor;

                    using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        var data = new byte[fs.Length];
                        await fs.ReadAsync(data, 0, data.Length);
                        byte[] res;
                        using (var msDecrypt = new MemoryStream(data))
                        {
                            using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                            {
                                res = await ReadAllAsync(csDecrypt);
                            }
                        }

                        // This call is still inside the outer using, so the encrypted file stays
                        // open for reading while onCompleted runs, and the callback cannot
                        // overwrite filePath.
                        onCompleted?.Invoke(res);
                    }
                }
                catch (Exception e)
                {
                    onFailed?.Invoke(new Exception("Error decrypt file.", e));
                }
            }).ConfigureAwait(false);
        }
        /// <summary>
        /// Memory in, memory out: decrypts the byte array and passes the plaintext to onCompleted;
        /// no file is touched.
        /// </summary>
        public void DecryptFile(byte[] file, AESCryptoTransform cryptoTransform, Action<byte[]> onCompleted, Action<Exception> onFailed = null)
        {
            Task.Run(async () =>
            {
                try
                {
                    var decryptor = cryptoTransform.GetDecryptor;

                    byte[] res;
                    using (var msDecrypt = new MemoryStream(file))
                    {
                        using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            res = await ReadAllAsync(csDecrypt);
                        }
                    }

                    onCompleted?.Invoke(res);
                }
                catch (Exception e)
                {
                    onFailed?.Invoke(new Exception("Error decrypt file.", e));
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Copies the stream to its end into a fresh MemoryStream and returns its contents; for a
        /// decrypting CryptoStream this is where the transform actually runs and where decryption
        /// errors surface.
        /// </summary>
        private static async Task<byte[]> ReadAllAsync(Stream stream)
        {
            using (var ms = new MemoryStream())
            {
                await stream.CopyToAsync(ms);
                return ms.ToArray();
            }
        }
    }
}
