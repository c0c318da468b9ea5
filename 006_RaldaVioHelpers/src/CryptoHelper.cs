/*
 * Turns strings, bytes or a certificate into key material and uses it to encrypt and decrypt with
 * AES in CBC mode with PKCS7 padding. EntropyTransform derives its key bytes once, in its
 * constructor. Every CryptoHelper method ends up in Encrypt(byte[]) or Decrypt(byte[]), adding
 * serialization, text encoding or base64 conversion around them. Ciphertext carries a fresh IV in
 * front of the encrypted bytes, and decryption reads it back from there. Each method catches and
 * logs its own failures, returns null or default, and forwards the original caller's location so
 * logs point at the outer call site.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace RaldaVio.Helpers
{
    public class EntropyTransform : IEntropyTransform
    {
        /// <summary>
        /// Key bytes derived in the constructor; stays null if the input did not match the chosen
        /// type or derivation failed.
        /// </summary>
        private readonly byte[] _entropy;

        /// <summary>
        /// Selects how the constructor reads its object argument; the encrypted variants are first
        /// decrypted with CryptoHelper.BaseEntropy before hashing.
        /// </summary>
        public enum EntropyType
        {
            String,
            EncryptedString,
            Bytes,
            EncryptedBytes,
            Certificate,
        }
        
        /// <summary>
        /// The object must match the type: a non-blank string for the string types, a non-empty
        /// byte array for the byte types, or an X509Certificate2 for Certificate. Any mismatch
        /// leaves the key unset and only logs an error.
        /// </summary>
        public EntropyTransform(object entropy, EntropyType type = EntropyType.String, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                switch (type)
                {
                    case EntropyType.String:
                    // EncryptedString expects base64 text produced with BaseEntropy; Decrypt
                    // returns null when BaseEntropy is null, so BaseEntropy must be assigned
                    // before such a transform is built.
                    case EntropyType.EncryptedString:
                    {
                        if (entropy is string str && !string.IsNullOrWhiteSpace(str))
                        {
                            if (type == EntropyType.String)
                                _entropy = entropy.ToString().HashTo16Bytes();
                            else if(type == EntropyType.EncryptedString)
                                _entropy = CryptoHelper.DecryptFromBase64String(str, CryptoHelper.BaseEntropy, caller: caller, file: file, sourceLineNumber: sourceLineNumber).HashTo16Bytes();
                        }
                        break;
                    }
                    case EntropyType.Bytes:
                    case EntropyType.EncryptedBytes:
                    {
                        if (entropy is byte[] bytes && bytes != null && bytes.Length > 0)
                        {
                            // Raw bytes are first decoded to text with GetString, then hashed the
                            // same way as strings; the encrypted variant decrypts with BaseEntropy
                            // before decoding.
                            if(type == EntropyType.Bytes)
                                _entropy = bytes.GetString(caller: caller, file: file, sourceLineNumber: sourceLineNumber).HashTo16Bytes();
                            else if(type == EntropyType.EncryptedBytes)
                                _entropy = CryptoHelper.Decrypt(bytes, CryptoHelper.BaseEntropy, caller, file, sourceLineNumber).GetString(caller: caller, file: file, sourceLineNumber: sourceLineNumber).HashTo16Bytes();

                        }

                        break;
                    }
                    case EntropyType.Certificate:
                    {
                        if (entropy is X509Certificate2 certificate2 && certificate2 != null)
                        {
                            // Only the certificate's hash string feeds the key; its private key is
                            // not used.
                            _entropy = certificate2?.GetHashString(caller: caller, file: file, sourceLineNumber: sourceLineNumber).HashTo16Bytes();
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ex?.Log("Failed detect entropy!", true, false, caller, file, sourceLineNumber);
            }
            
            // Runs after the catch too, so a failed derivation is reported again as a validation
            // error naming the requested type and the runtime type of the input.
            if(_entropy == null || _entropy.Length == 0)
                DebugUtil.LogError($"Failed validate entropy value as [{type}] from [{entropy?.GetType()?.Name}]", null, false, caller, file, sourceLineNumber);
        }

        public byte[] GetEntropy()
        {
            return _entropy;
        }
    }
    
    public static class CryptoHelper
    {
        /// <summary>
        /// Shared key used to decrypt the EncryptedString and EncryptedBytes inputs of
        /// EntropyTransform; null until the application assigns it.
        /// </summary>
        public static IEntropyTransform BaseEntropy = null;
        /// <summary>
        /// Serializes the object to text and encrypts that text; a null object returns null without
        /// logging.
        /// </summary>
        public static byte[] Encrypt(object value, IEntropyTransform entropy, Encoding encoding = null, bool isCheckSerializable = true, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if (value == null) return null;
                return Encrypt(value.SerializeObject(isCheckSerializable, caller, file, sourceLineNumber), entropy, encoding, caller, file, sourceLineNumber);
            }
            catch (Exception ex)
            {
                ex?.Log("[CryptoHelper]: Failed encrypt!", true, false, caller, file, sourceLineNumber);
            }
            return null;
        } 
        
        public static byte[] Encrypt(string value, IEntropyTransform entropy, Encoding encoding = null, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                // Blank or whitespace-only text returns null rather than a ciphertext, so an empty
                // string cannot be encrypted and read back.
                if (string.IsNullOrWhiteSpace(value)) return null;
                return Encrypt(value.GetBytes(encoding, caller, file, sourceLineNumber), entropy, caller, file, sourceLineNumber);
            }
            catch (Exception ex)
            {
                ex?.Log("[CryptoHelper]: Failed encrypt!", true, false, caller, file, sourceLineNumber);
            }
            return null;
        }
        
        /// <summary>
        /// Decodes base64 into raw bytes and encrypts those bytes; the result is binary IV plus
        /// ciphertext, not base64.
        /// </summary>
        public static byte[] EncryptFromBase64String(string value, IEntropyTransform entropy, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(value)) return null;
                return Encrypt(value.FromBase64String(caller, file, sourceLineNumber), entropy, caller, file, sourceLineNumber);
            }
            catch (Exception ex)
            {
                ex?.Log("[CryptoHelper]: Failed encrypt!", true, false, caller, file, sourceLineNumber);
            }
            return null;
        }
        
        public static byte[] Encrypt(byte[] value, IEntropyTransform entropy, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                // The entropy bytes become the AES key, so their length must be a valid AES key
                // size (16, 24 or 32 bytes); otherwise setting Key throws, and the call logs and
                // returns null.
                if (value == null || value.Length < 0 || entropy == null || entropy.GetEntropy()?.Length <= 0) return null;

                byte[] output;
            
                using (Aes aes = Aes.Create())
                {
                    aes.Key = entropy.GetEntropy();
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;
                    // A fresh random IV on every call means encrypting the same value twice gives
                    // different output.
                    aes.GenerateIV();
                    byte[] iv = aes.IV;

                    using (ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, iv))
                    {
                        byte[] encrypted = encryptor.TransformFinalBlock(value, 0, value.Length);
                        // The layout is IV then ciphertext. With the 16-byte AES IV, a 5-byte
                        // input pads to one 16-byte block for 32 bytes in total, and a 16-byte
                        // input gains a full padding block for 48.
                        output = new byte[iv.Length + encrypted.Length];
                        Buffer.BlockCopy(iv, 0, output, 0, iv.Length);
                        Buffer.BlockCopy(encrypted, 0, output, iv.Length, encrypted.Length);
                    }
                }
                return output;
            }
            catch (Exception ex)
            {
                ex?.Log("[CryptoHelper]: Failed encrypt!", true, false, caller, file, sourceLineNumber);
            }

            return null;
        }
        
        /// <summary>
        /// Decrypts base64 text to a string and deserializes it as T; maxDepth and
        /// isCheckSerializable are passed to DeserializeObject unchanged.
        /// </summary>
        public static T DecryptFromBase64String<T>(string value, IEntropyTransform entropy, Encoding encoding = null, int maxDepth = 5, bool isCheckSerializable = true, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(value)) return default;
                return DecryptFromBase64String(value, entropy, encoding, caller, file, sourceLineNumber).DeserializeObject<T>(maxDepth, isCheckSerializable, caller, file, sourceLineNumber);
            }
            catch (Exception ex)
            {
                ex?.Log("[CryptoHelper]: Failed decrypt from base64 string<T>!", true, false, caller, file, sourceLineNumber);
            }
            return default;
        }
        
        /// <summary>
        /// Expects base64 of the IV-prefixed layout that Encrypt(byte[]) produces, so encrypted
        /// bytes must be base64-encoded before they are passed here.
        /// </summary>
        public static string DecryptFromBase64String(string value, IEntropyTransform entropy, Encoding encoding = null, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(value)) return null;
                return DecryptToString(value.FromBase64String(caller, file, sourceLineNumber), entropy, encoding, caller, file, sourceLineNumber);
            }
            catch (Exception ex)
            {
                ex?.Log("[CryptoHelper]: Failed decrypt from base64 string!", true, false, caller, file, sourceLineNumber);
            }
            return null;
        }
        
        public static string DecryptToString(byte[] value, IEntropyTransform entropy, Encoding encoding = null, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if (value == null || value.Length <= 0) return null;
                // The decrypted bytes are decoded with the given encoding, which must match the
                // encoding used when encrypting.
                return Decrypt(value, entropy, caller, file, sourceLineNumber).GetString(encoding, caller, file, sourceLineNumber);
            }
            catch (Exception ex)
            {
                ex?.Log("[CryptoHelper]: Failed decrypt!", true, false, caller, file, sourceLineNumber);
            }
            return null;
        }
        
        public static byte[] Decrypt(byte[] value, IEntropyTransform entropy, [CallerMemberName] string caller = "", [CallerFilePath] string file = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                if (value == null || value.Length < 0 || entropy == null || entropy.GetEntropy()?.Length <= 0) return null;

                using (Aes aes = Aes.Create())
                {
                    aes.Key = entropy.GetEntropy();
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;

                    // Splits the input back into the 16-byte IV and the ciphertext: a 48-byte
                    // input gives a 32-byte ciphertext. An input shorter than 16 bytes makes
                    // BlockCopy throw, which is logged and returns null.
                    byte[] iv = new byte[16];
                    Buffer.BlockCopy(value, 0, iv, 0, iv.Length);
                    byte[] cipherText = new byte[value.Length - iv.Length];
                    Buffer.BlockCopy(value, iv.Length, cipherText, 0, cipherText.Length);

                    aes.IV = iv;
                    using (ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
                    {
                        // A wrong key or damaged data typically fails the padding check with a
                        // CryptographicException, which is logged and turns into null.
                        return decryptor.TransformFinalBlock(cipherText, 0, cipherText.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                ex?.Log("[CryptoHelper]: Failed decrypt!", true, false, caller, file, sourceLineNumber);
            }
            return null;
        }
    }
}
