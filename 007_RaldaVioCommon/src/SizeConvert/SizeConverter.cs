/*
 * Readable data sizes: a byte count shown in the largest unit that keeps it at or above 1
 * ("1.5 MB"), and sizes given in megabytes turned back into bytes.
 */
using System;
using System.IO;

namespace RaldaVio.Common.SizeConvert
{
	public class SizeConverterValue
	{
		public long Length { get; }

		public SizeConverterValue(float megabytes)
		{
			Length = (long)(megabytes * 1024 * 1024);
		}

		internal SizeConverterValue(long length)
		{
			Length = length;
		}

		public override string ToString()
		{
			var suffix = SizeSuffixType.Byte;
			double value = Length;
			while (Math.Abs(value) >= 1024 && suffix < SizeSuffixType.PB)
			{
				value /= 1024;
				suffix++;
			}
			return suffix == SizeSuffixType.Byte ? $"{Length} {suffix}" : $"{value:0.##} {suffix}";
		}
	}

	public static class SizeConverter
	{
		public static SizeConverterValue FormatSize(long length) => new SizeConverterValue(length);

		public static SizeConverterValue GetSize(FileInfo fileInfo) => fileInfo != null && fileInfo.Exists ? FormatSize(fileInfo.Length) : null;

		public static string ToString(long length) => FormatSize(length).ToString();
	}
}
