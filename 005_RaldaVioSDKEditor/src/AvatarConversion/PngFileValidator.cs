/*
 * Checks a PNG file before it is decoded by reading its first 24 bytes, which span the signature
 * and the IHDR chunk's type, width and height. A short file, a wrong signature or a missing IHDR
 * type throws ImportException. A width or height outside 1 to MAX_DIMENSION also throws.
 */
using System.IO;
using System.Text;

namespace RaldaVio.SDK.Editor.AvatarConversion
{
    /// <summary>
    /// Checks that a PNG file starts with the PNG signature and contains a non-zero IHDR size before texture decode.
    /// </summary>
    internal class PngFileValidator
    {
        private const int HEADER_LENGTH = 24;
        private const int MAX_DIMENSION = 16384;
        private const string HEADER_CHUNK_TYPE = "IHDR";

        private static readonly byte[] _pngSignature = new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 };

        public void Validate(string absolutePath, string textureName)
        {
            // Read only the signature and the IHDR chunk from disk.
            byte[] header = new byte[HEADER_LENGTH];
            int read;
            using (FileStream stream = File.OpenRead(absolutePath))
            {
                read = stream.Read(header, 0, HEADER_LENGTH);
            }

            // A file shorter than 24 bytes fails here, before any signature byte is compared.
            bool hasSignature = read == HEADER_LENGTH;
            for (int i = 0; hasSignature && i < _pngSignature.Length; i++)
            {
                hasSignature = header[i] == _pngSignature[i];
            }

            // In the PNG layout, bytes 8 to 11 hold the first chunk's length and bytes 12 to 15
            // hold its type, which must be IHDR.
            if (!hasSignature || Encoding.ASCII.GetString(header, 12, 4) != HEADER_CHUNK_TYPE)
            {
                throw new ImportException("The FIXBYTE1 texture file is not a valid PNG: " + textureName + ".");
            }

            int width = ReadBigEndianInt(header, 16);
            int height = ReadBigEndianInt(header, 20);
            if (width <= 0 || height <= 0 || width > MAX_DIMENSION || height > MAX_DIMENSION)
            {
                throw new ImportException(string.Format(
                    "The texture {0} has an invalid size of {1}x{2}. The largest allowed size is {3}.",
                    textureName,
                    width,
                    height,
                    MAX_DIMENSION));
            }
        }

        public PngFileValidator()
        {
        }

        private int ReadBigEndianInt(byte[] bytes, int offset)
        {
            // Combines four bytes most significant first, so 00 00 04 00 gives 1024. A first byte
            // of 128 or more makes the result negative, which Validate rejects through its width
            // and height check.
            return (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
        }
    }
}
