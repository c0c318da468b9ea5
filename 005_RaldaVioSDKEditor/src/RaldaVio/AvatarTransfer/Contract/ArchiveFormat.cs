/*
 * Constants fixing the archive framing: header and footer markers, format version 1, and an
 * eight-byte header size.
 */
namespace RaldaVio.AvatarTransfer.Contract
{
    internal static class ArchiveFormat
    {
        public const string HEADER_MAGIC = "SSMB";
        public const string FOOTER_MAGIC = "SSME";
        public const ushort FORMAT_VERSION = 1;
        public const int HEADER_SIZE = 8;
    }
}
