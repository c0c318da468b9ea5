/*
 * Derives an AES key and IV from a passphrase with Rfc2898DeriveBytes and hands out encryptors and
 * decryptors built from them; the same passphrase always yields the same key and IV.
 */
using System.Security.Cryptography;

namespace RaldaVio.Helpers.Cryptography
{
    public class AESCryptoTransform
    {
        private Rijndael _cryptor;
        private byte[] _key;
        private byte[] _iv;

        public AESCryptoTransform(string key)
        {
            _cryptor = Rijndael.Create();
            byte[] salt = { 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0, 0x0 };
            var deriveBytes = new Rfc2898DeriveBytes(key, salt);
            // The 32-byte key is taken first and the IV from the next 16 bytes of the same derived
            // stream, so swapping these two calls changes both values.
            _key = deriveBytes.GetBytes(256 / 8);
            _iv = deriveBytes.GetBytes(128 / 8);

            _cryptor.KeySize = 256;
            _cryptor.BlockSize = 128;
            _cryptor.Key = _key;
            _cryptor.IV = _iv;
        }

        public ICryptoTransform GetDecryptor
        {
            get{
                // Zero padding is not stripped on decryption, so decrypted output keeps trailing
                // zero bytes up to the next 16-byte boundary.
                _cryptor.Padding = PaddingMode.Zeros;
                return _cryptor.CreateDecryptor(_key, _iv);
            }
        }

        public ICryptoTransform GetEncryptor
        {
            get
            {
                _cryptor.Padding = PaddingMode.Zeros;
                return _cryptor.CreateEncryptor(_key, _iv);
            }
        }
    }
}
