// Stand-ins for the .NET Standard 2.1 members the contract reader and comparer call, which the net48
// reference assemblies lack: Stream.Read(Span<byte>) and BitConverter.SingleToInt32Bits.
using System;
using System.IO;

namespace RaldaVio.AvatarTransfer.Contract
{
    internal static class StreamSpanExtensions
    {
        public static int Read(this Stream stream, Span<byte> buffer)
        {
            var bytes = new byte[buffer.Length];
            var read = stream.Read(bytes, 0, bytes.Length);
            new ReadOnlySpan<byte>(bytes, 0, read).CopyTo(buffer);
            return read;
        }
    }

    internal static class BitConverter
    {
        public static bool IsLittleEndian => System.BitConverter.IsLittleEndian;

        public static int SingleToInt32Bits(float value) => System.BitConverter.ToInt32(System.BitConverter.GetBytes(value), 0);
    }
}
