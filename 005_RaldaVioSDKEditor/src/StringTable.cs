/*
 * Lazily turns slices of one shared UTF-8 byte buffer into strings and keeps each decoded string
 * for later calls. Each accessor first reads its own slot in Strings. On a miss it calls Decode
 * with that slot number and a fixed byte offset and byte count; Decode converts the slice, stores
 * it in the slot and returns it. Data and Strings are shared static state, and both must be
 * assigned before the first accessor runs. Strings must be long enough for slot 375, and Data long
 * enough for the last slice, which ends at byte 14031. The slices are laid out in order, each
 * starting where the previous one ends.
 */
namespace RaldaVio.SDK.Editor {
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	internal partial class StringTable {
		/// <summary>
		/// Raw UTF-8 bytes for every entry, laid end to end. Offsets and counts in the accessors
		/// are byte positions, not character positions, so a slice holding multibyte characters
		/// decodes to fewer chars than its count. The last accessor reads up to byte 14031, so a
		/// shorter array makes that call throw ArgumentOutOfRangeException from GetString. A null
		/// array makes any uncached call throw ArgumentNullException.
		/// </summary>
		internal static byte[] Data;

		/// <summary>
		/// Cache of decoded results, one slot per accessor, indexed by the number the accessor
		/// passes. A null slot means not yet decoded, and any non-null value is returned as it is.
		/// A slot that is filled before its accessor runs therefore never touches Data. The array
		/// needs at least 376 elements for slots 0 to 375; a shorter or null array makes the lookup
		/// throw before any decoding happens.
		/// </summary>
		internal static string[] Strings;

		/// <summary>
		/// Shared slow path for every accessor. It decodes count bytes starting at offset, writes
		/// the result into slot index and returns it, so the next call for that slot is served from
		/// the cache. Invalid UTF-8 sequences are replaced by the encoding's replacement character
		/// instead of raising an error. If GetString throws, nothing is stored, so the slot stays
		/// null and the next call tries again.
		/// </summary>
		private static string Decode(int index, int offset, int count) {
			string text = System.Text.Encoding.UTF8.GetString(Data, offset, count);
			// Storing before returning is what makes the caching work, because the accessors never
			// write to Strings themselves. Two threads that miss the same slot at the same moment
			// each decode and store, and the later store is the one kept.
			Strings[index] = text;
			return text;
		}

		/// <summary>
		/// Pattern shared by every accessor: the null-coalescing operator returns the cached slot
		/// when it is set and falls through to Decode only on null. The slot read and the index
		/// passed to Decode must match, or the cache would never be hit. Here the slice is 29 bytes
		/// from 0 through 28, and the next entry begins at 29.
		/// </summary>
		public static string String0() {
			return StringTable.Strings[0] ?? StringTable.Decode(0, 0, 29);
		}

		/// <summary>
		/// Starts at 29 = 0 + 29, where String0 ends; its 44 bytes run through byte 72, and String2
		/// begins at 73.
		/// </summary>
		public static string String1() {
			return StringTable.Strings[1] ?? StringTable.Decode(1, 29, 44);
		}

		/// <summary>
		/// 73 + 47 = 120, which is where String3 starts.
		/// </summary>
		public static string String2() {
			return StringTable.Strings[2] ?? StringTable.Decode(2, 73, 47);
		}

		/// <summary>
		/// 120 + 40 = 160, the offset of String4, whose 44 bytes end at 204.
		/// </summary>
		public static string String3() {
			return StringTable.Strings[3] ?? StringTable.Decode(3, 120, 40);
		}

		public static string String4() {
			return StringTable.Strings[4] ?? StringTable.Decode(4, 160, 44);
		}

		/// <summary>
		/// Short entries begin here: 4-byte slices at 204, 208 and 212, then 3 bytes at 216. Each
		/// offset is advanced by the previous count.
		/// </summary>
		public static string String5() {
			return StringTable.Strings[5] ?? StringTable.Decode(5, 204, 4);
		}

		public static string String6() {
			return StringTable.Strings[6] ?? StringTable.Decode(6, 208, 4);
		}

		public static string String7() {
			return StringTable.Strings[7] ?? StringTable.Decode(7, 212, 4);
		}

		public static string String8() {
			return StringTable.Strings[8] ?? StringTable.Decode(8, 216, 3);
		}

		/// <summary>
		/// A run of 2-byte slices from 219 through 238, broken only by String19's single byte at
		/// 239.
		/// </summary>
		public static string String9() {
			return StringTable.Strings[9] ?? StringTable.Decode(9, 219, 2);
		}

		public static string String10() {
			return StringTable.Strings[10] ?? StringTable.Decode(10, 221, 2);
		}

		public static string String11() {
			return StringTable.Strings[11] ?? StringTable.Decode(11, 223, 2);
		}

		public static string String12() {
			return StringTable.Strings[12] ?? StringTable.Decode(12, 225, 2);
		}

		public static string String13() {
			return StringTable.Strings[13] ?? StringTable.Decode(13, 227, 2);
		}

		public static string String14() {
			return StringTable.Strings[14] ?? StringTable.Decode(14, 229, 2);
		}

		public static string String15() {
			return StringTable.Strings[15] ?? StringTable.Decode(15, 231, 2);
		}

		public static string String16() {
			return StringTable.Strings[16] ?? StringTable.Decode(16, 233, 2);
		}

		public static string String17() {
			return StringTable.Strings[17] ?? StringTable.Decode(17, 235, 2);
		}

		public static string String18() {
			return StringTable.Strings[18] ?? StringTable.Decode(18, 237, 2);
		}

		/// <summary>
		/// One byte at 239 decodes to one char when the byte is below 0x80. Any other single byte
		/// is an incomplete UTF-8 sequence and decodes to the replacement character.
		/// </summary>
		public static string String19() {
			return StringTable.Strings[19] ?? StringTable.Decode(19, 239, 1);
		}

		public static string String20() {
			return StringTable.Strings[20] ?? StringTable.Decode(20, 240, 2);
		}

		public static string String21() {
			return StringTable.Strings[21] ?? StringTable.Decode(21, 242, 2);
		}

		public static string String22() {
			return StringTable.Strings[22] ?? StringTable.Decode(22, 244, 2);
		}

		/// <summary>
		/// 3 bytes at 246 end at 249, the offset that both of the next two entries use.
		/// </summary>
		public static string String23() {
			return StringTable.Strings[23] ?? StringTable.Decode(23, 246, 3);
		}

		/// <summary>
		/// Count is 0, so GetString reads no bytes and returns a zero-length string. That result is
		/// non-null, so it is cached and later calls skip Decode. Its offset of 249 is shared with
		/// String25 because it takes up no space in Data.
		/// </summary>
		public static string String24() {
			return StringTable.Strings[24] ?? StringTable.Decode(24, 249, 0);
		}

		/// <summary>
		/// Starts at the same 249 as the zero-length String24 and takes 7 bytes, ending at 256.
		/// </summary>
		public static string String25() {
			return StringTable.Strings[25] ?? StringTable.Decode(25, 249, 7);
		}

		/// <summary>
		/// First of four large slices, of 162, 127, 195 and 120 bytes, taking offsets from 256 to
		/// 860. For example, 256 + 162 = 418 is String27's start.
		/// </summary>
		public static string String26() {
			return StringTable.Strings[26] ?? StringTable.Decode(26, 256, 162);
		}

		public static string String27() {
			return StringTable.Strings[27] ?? StringTable.Decode(27, 418, 127);
		}

		public static string String28() {
			return StringTable.Strings[28] ?? StringTable.Decode(28, 545, 195);
		}

		public static string String29() {
			return StringTable.Strings[29] ?? StringTable.Decode(29, 740, 120);
		}

		/// <summary>
		/// First of eight 44-byte slices at 860, 904 and so on up to 1168. Each offset is the
		/// previous one plus 44, for example 860 + 44 = 904.
		/// </summary>
		public static string String30() {
			return StringTable.Strings[30] ?? StringTable.Decode(30, 860, 44);
		}

		public static string String31() {
			return StringTable.Strings[31] ?? StringTable.Decode(31, 904, 44);
		}

		public static string String32() {
			return StringTable.Strings[32] ?? StringTable.Decode(32, 948, 44);
		}

		public static string String33() {
			return StringTable.Strings[33] ?? StringTable.Decode(33, 992, 44);
		}

		public static string String34() {
			return StringTable.Strings[34] ?? StringTable.Decode(34, 1036, 44);
		}

		public static string String35() {
			return StringTable.Strings[35] ?? StringTable.Decode(35, 1080, 44);
		}

		public static string String36() {
			return StringTable.Strings[36] ?? StringTable.Decode(36, 1124, 44);
		}

		public static string String37() {
			return StringTable.Strings[37] ?? StringTable.Decode(37, 1168, 44);
		}

		/// <summary>
		/// Ends the 44-byte run: 1168 + 44 = 1212. Its 15 bytes end at 1227, where String39 starts.
		/// </summary>
		public static string String38() {
			return StringTable.Strings[38] ?? StringTable.Decode(38, 1212, 15);
		}

		public static string String39() {
			return StringTable.Strings[39] ?? StringTable.Decode(39, 1227, 51);
		}

		public static string String40() {
			return StringTable.Strings[40] ?? StringTable.Decode(40, 1278, 5);
		}

		public static string String41() {
			return StringTable.Strings[41] ?? StringTable.Decode(41, 1283, 59);
		}

		/// <summary>
		/// 2 bytes at 1342 between a 59-byte and a 66-byte slice: 1283 + 59 = 1342 and 1342 + 2 =
		/// 1344.
		/// </summary>
		public static string String42() {
			return StringTable.Strings[42] ?? StringTable.Decode(42, 1342, 2);
		}

		public static string String43() {
			return StringTable.Strings[43] ?? StringTable.Decode(43, 1344, 66);
		}

		public static string String44() {
			return StringTable.Strings[44] ?? StringTable.Decode(44, 1410, 20);
		}

		public static string String45() {
			return StringTable.Strings[45] ?? StringTable.Decode(45, 1430, 14);
		}

		public static string String46() {
			return StringTable.Strings[46] ?? StringTable.Decode(46, 1444, 11);
		}

		public static string String47() {
			return StringTable.Strings[47] ?? StringTable.Decode(47, 1455, 43);
		}

		public static string String48() {
			return StringTable.Strings[48] ?? StringTable.Decode(48, 1498, 7);
		}

		/// <summary>
		/// 78 bytes from 1505 give offset 1583 for String50.
		/// </summary>
		public static string String49() {
			return StringTable.Strings[49] ?? StringTable.Decode(49, 1505, 78);
		}

		public static string String50() {
			return StringTable.Strings[50] ?? StringTable.Decode(50, 1583, 17);
		}

		/// <summary>
		/// Five 44-byte slices from 1600 through 1819 are followed by String56's 48 bytes, so
		/// String57 starts at 1820 + 48 = 1868.
		/// </summary>
		public static string String51() {
			return StringTable.Strings[51] ?? StringTable.Decode(51, 1600, 44);
		}

		public static string String52() {
			return StringTable.Strings[52] ?? StringTable.Decode(52, 1644, 44);
		}

		public static string String53() {
			return StringTable.Strings[53] ?? StringTable.Decode(53, 1688, 44);
		}

		public static string String54() {
			return StringTable.Strings[54] ?? StringTable.Decode(54, 1732, 44);
		}

		public static string String55() {
			return StringTable.Strings[55] ?? StringTable.Decode(55, 1776, 44);
		}

		public static string String56() {
			return StringTable.Strings[56] ?? StringTable.Decode(56, 1820, 48);
		}

		public static string String57() {
			return StringTable.Strings[57] ?? StringTable.Decode(57, 1868, 12);
		}

		/// <summary>
		/// Fifteen 44-byte slices from 1880: 1880 + 15 × 44 = 2540, matching String73's offset.
		/// </summary>
		public static string String58() {
			return StringTable.Strings[58] ?? StringTable.Decode(58, 1880, 44);
		}

		public static string String59() {
			return StringTable.Strings[59] ?? StringTable.Decode(59, 1924, 44);
		}

		public static string String60() {
			return StringTable.Strings[60] ?? StringTable.Decode(60, 1968, 44);
		}

		public static string String61() {
			return StringTable.Strings[61] ?? StringTable.Decode(61, 2012, 44);
		}

		public static string String62() {
			return StringTable.Strings[62] ?? StringTable.Decode(62, 2056, 44);
		}

		public static string String63() {
			return StringTable.Strings[63] ?? StringTable.Decode(63, 2100, 44);
		}

		public static string String64() {
			return StringTable.Strings[64] ?? StringTable.Decode(64, 2144, 44);
		}

		public static string String65() {
			return StringTable.Strings[65] ?? StringTable.Decode(65, 2188, 44);
		}

		public static string String66() {
			return StringTable.Strings[66] ?? StringTable.Decode(66, 2232, 44);
		}

		public static string String67() {
			return StringTable.Strings[67] ?? StringTable.Decode(67, 2276, 44);
		}

		public static string String68() {
			return StringTable.Strings[68] ?? StringTable.Decode(68, 2320, 44);
		}

		public static string String69() {
			return StringTable.Strings[69] ?? StringTable.Decode(69, 2364, 44);
		}

		public static string String70() {
			return StringTable.Strings[70] ?? StringTable.Decode(70, 2408, 44);
		}

		public static string String71() {
			return StringTable.Strings[71] ?? StringTable.Decode(71, 2452, 44);
		}

		public static string String72() {
			return StringTable.Strings[72] ?? StringTable.Decode(72, 2496, 44);
		}

		/// <summary>
		/// 7 bytes at 2540, then 47 at 2547 and 11 at 2594, which lands on 2605.
		/// </summary>
		public static string String73() {
			return StringTable.Strings[73] ?? StringTable.Decode(73, 2540, 7);
		}

		public static string String74() {
			return StringTable.Strings[74] ?? StringTable.Decode(74, 2547, 47);
		}

		public static string String75() {
			return StringTable.Strings[75] ?? StringTable.Decode(75, 2594, 11);
		}

		/// <summary>
		/// Nine 44-byte slices: 2605 + 9 × 44 = 3001, the offset of String85.
		/// </summary>
		public static string String76() {
			return StringTable.Strings[76] ?? StringTable.Decode(76, 2605, 44);
		}

		public static string String77() {
			return StringTable.Strings[77] ?? StringTable.Decode(77, 2649, 44);
		}

		public static string String78() {
			return StringTable.Strings[78] ?? StringTable.Decode(78, 2693, 44);
		}

		public static string String79() {
			return StringTable.Strings[79] ?? StringTable.Decode(79, 2737, 44);
		}

		public static string String80() {
			return StringTable.Strings[80] ?? StringTable.Decode(80, 2781, 44);
		}

		public static string String81() {
			return StringTable.Strings[81] ?? StringTable.Decode(81, 2825, 44);
		}

		public static string String82() {
			return StringTable.Strings[82] ?? StringTable.Decode(82, 2869, 44);
		}

		public static string String83() {
			return StringTable.Strings[83] ?? StringTable.Decode(83, 2913, 44);
		}

		public static string String84() {
			return StringTable.Strings[84] ?? StringTable.Decode(84, 2957, 44);
		}

		public static string String85() {
			return StringTable.Strings[85] ?? StringTable.Decode(85, 3001, 17);
		}

		public static string String86() {
			return StringTable.Strings[86] ?? StringTable.Decode(86, 3018, 64);
		}

		/// <summary>
		/// 103 bytes from 3082 end at 3185. As with every count here, this is a byte length, so the
		/// decoded string can be shorter than 103 chars.
		/// </summary>
		public static string String87() {
			return StringTable.Strings[87] ?? StringTable.Decode(87, 3082, 103);
		}

		public static string String88() {
			return StringTable.Strings[88] ?? StringTable.Decode(88, 3185, 10);
		}

		public static string String89() {
			return StringTable.Strings[89] ?? StringTable.Decode(89, 3195, 15);
		}

		public static string String90() {
			return StringTable.Strings[90] ?? StringTable.Decode(90, 3210, 12);
		}

		public static string String91() {
			return StringTable.Strings[91] ?? StringTable.Decode(91, 3222, 16);
		}

		/// <summary>
		/// 67 bytes ending at 3305, where a run of 25 equal 44-byte slices starts.
		/// </summary>
		public static string String92() {
			return StringTable.Strings[92] ?? StringTable.Decode(92, 3238, 67);
		}

		/// <summary>
		/// First of that run: 3305 + 25 × 44 = 4405, the offset of String118.
		/// </summary>
		public static string String93() {
			return StringTable.Strings[93] ?? StringTable.Decode(93, 3305, 44);
		}

		public static string String94() {
			return StringTable.Strings[94] ?? StringTable.Decode(94, 3349, 44);
		}

		public static string String95() {
			return StringTable.Strings[95] ?? StringTable.Decode(95, 3393, 44);
		}

		public static string String96() {
			return StringTable.Strings[96] ?? StringTable.Decode(96, 3437, 44);
		}

		public static string String97() {
			return StringTable.Strings[97] ?? StringTable.Decode(97, 3481, 44);
		}

		public static string String98() {
			return StringTable.Strings[98] ?? StringTable.Decode(98, 3525, 44);
		}

		public static string String99() {
			return StringTable.Strings[99] ?? StringTable.Decode(99, 3569, 44);
		}

		public static string String100() {
			return StringTable.Strings[100] ?? StringTable.Decode(100, 3613, 44);
		}

		public static string String101() {
			return StringTable.Strings[101] ?? StringTable.Decode(101, 3657, 44);
		}

		public static string String102() {
			return StringTable.Strings[102] ?? StringTable.Decode(102, 3701, 44);
		}

		public static string String103() {
			return StringTable.Strings[103] ?? StringTable.Decode(103, 3745, 44);
		}

		public static string String104() {
			return StringTable.Strings[104] ?? StringTable.Decode(104, 3789, 44);
		}

		public static string String105() {
			return StringTable.Strings[105] ?? StringTable.Decode(105, 3833, 44);
		}

		public static string String106() {
			return StringTable.Strings[106] ?? StringTable.Decode(106, 3877, 44);
		}

		public static string String107() {
			return StringTable.Strings[107] ?? StringTable.Decode(107, 3921, 44);
		}

		public static string String108() {
			return StringTable.Strings[108] ?? StringTable.Decode(108, 3965, 44);
		}

		public static string String109() {
			return StringTable.Strings[109] ?? StringTable.Decode(109, 4009, 44);
		}

		public static string String110() {
			return StringTable.Strings[110] ?? StringTable.Decode(110, 4053, 44);
		}

		public static string String111() {
			return StringTable.Strings[111] ?? StringTable.Decode(111, 4097, 44);
		}

		public static string String112() {
			return StringTable.Strings[112] ?? StringTable.Decode(112, 4141, 44);
		}

		public static string String113() {
			return StringTable.Strings[113] ?? StringTable.Decode(113, 4185, 44);
		}

		public static string String114() {
			return StringTable.Strings[114] ?? StringTable.Decode(114, 4229, 44);
		}

		public static string String115() {
			return StringTable.Strings[115] ?? StringTable.Decode(115, 4273, 44);
		}

		public static string String116() {
			return StringTable.Strings[116] ?? StringTable.Decode(116, 4317, 44);
		}

		public static string String117() {
			return StringTable.Strings[117] ?? StringTable.Decode(117, 4361, 44);
		}

		/// <summary>
		/// 55 bytes, then String119's 9 bytes: 4405 + 55 = 4460 and 4460 + 9 = 4469.
		/// </summary>
		public static string String118() {
			return StringTable.Strings[118] ?? StringTable.Decode(118, 4405, 55);
		}

		public static string String119() {
			return StringTable.Strings[119] ?? StringTable.Decode(119, 4460, 9);
		}

		/// <summary>
		/// Sixteen 44-byte slices up to String135: 4469 + 16 × 44 = 5173.
		/// </summary>
		public static string String120() {
			return StringTable.Strings[120] ?? StringTable.Decode(120, 4469, 44);
		}

		public static string String121() {
			return StringTable.Strings[121] ?? StringTable.Decode(121, 4513, 44);
		}

		public static string String122() {
			return StringTable.Strings[122] ?? StringTable.Decode(122, 4557, 44);
		}

		public static string String123() {
			return StringTable.Strings[123] ?? StringTable.Decode(123, 4601, 44);
		}

		public static string String124() {
			return StringTable.Strings[124] ?? StringTable.Decode(124, 4645, 44);
		}

		public static string String125() {
			return StringTable.Strings[125] ?? StringTable.Decode(125, 4689, 44);
		}

		public static string String126() {
			return StringTable.Strings[126] ?? StringTable.Decode(126, 4733, 44);
		}

		public static string String127() {
			return StringTable.Strings[127] ?? StringTable.Decode(127, 4777, 44);
		}

		public static string String128() {
			return StringTable.Strings[128] ?? StringTable.Decode(128, 4821, 44);
		}

		public static string String129() {
			return StringTable.Strings[129] ?? StringTable.Decode(129, 4865, 44);
		}

		public static string String130() {
			return StringTable.Strings[130] ?? StringTable.Decode(130, 4909, 44);
		}

		public static string String131() {
			return StringTable.Strings[131] ?? StringTable.Decode(131, 4953, 44);
		}

		public static string String132() {
			return StringTable.Strings[132] ?? StringTable.Decode(132, 4997, 44);
		}

		public static string String133() {
			return StringTable.Strings[133] ?? StringTable.Decode(133, 5041, 44);
		}

		public static string String134() {
			return StringTable.Strings[134] ?? StringTable.Decode(134, 5085, 44);
		}

		public static string String135() {
			return StringTable.Strings[135] ?? StringTable.Decode(135, 5129, 44);
		}

		/// <summary>
		/// 5173 + 47 = 5220; the next 11 and 4 bytes bring the offset to 5235.
		/// </summary>
		public static string String136() {
			return StringTable.Strings[136] ?? StringTable.Decode(136, 5173, 47);
		}

		public static string String137() {
			return StringTable.Strings[137] ?? StringTable.Decode(137, 5220, 11);
		}

		public static string String138() {
			return StringTable.Strings[138] ?? StringTable.Decode(138, 5231, 4);
		}

		/// <summary>
		/// 46 bytes, then String140's single byte: 5235 + 46 = 5281 and 5281 + 1 = 5282.
		/// </summary>
		public static string String139() {
			return StringTable.Strings[139] ?? StringTable.Decode(139, 5235, 46);
		}

		public static string String140() {
			return StringTable.Strings[140] ?? StringTable.Decode(140, 5281, 1);
		}

		/// <summary>
		/// Start of the longest run of equal slices, 38 slices of 44 bytes: 5282 + 38 × 44 = 6954,
		/// where String179 begins.
		/// </summary>
		public static string String141() {
			return StringTable.Strings[141] ?? StringTable.Decode(141, 5282, 44);
		}

		public static string String142() {
			return StringTable.Strings[142] ?? StringTable.Decode(142, 5326, 44);
		}

		public static string String143() {
			return StringTable.Strings[143] ?? StringTable.Decode(143, 5370, 44);
		}

		public static string String144() {
			return StringTable.Strings[144] ?? StringTable.Decode(144, 5414, 44);
		}

		public static string String145() {
			return StringTable.Strings[145] ?? StringTable.Decode(145, 5458, 44);
		}

		public static string String146() {
			return StringTable.Strings[146] ?? StringTable.Decode(146, 5502, 44);
		}

		public static string String147() {
			return StringTable.Strings[147] ?? StringTable.Decode(147, 5546, 44);
		}

		public static string String148() {
			return StringTable.Strings[148] ?? StringTable.Decode(148, 5590, 44);
		}

		public static string String149() {
			return StringTable.Strings[149] ?? StringTable.Decode(149, 5634, 44);
		}

		public static string String150() {
			return StringTable.Strings[150] ?? StringTable.Decode(150, 5678, 44);
		}

		public static string String151() {
			return StringTable.Strings[151] ?? StringTable.Decode(151, 5722, 44);
		}

		public static string String152() {
			return StringTable.Strings[152] ?? StringTable.Decode(152, 5766, 44);
		}

		public static string String153() {
			return StringTable.Strings[153] ?? StringTable.Decode(153, 5810, 44);
		}

		public static string String154() {
			return StringTable.Strings[154] ?? StringTable.Decode(154, 5854, 44);
		}

		public static string String155() {
			return StringTable.Strings[155] ?? StringTable.Decode(155, 5898, 44);
		}

		public static string String156() {
			return StringTable.Strings[156] ?? StringTable.Decode(156, 5942, 44);
		}

		public static string String157() {
			return StringTable.Strings[157] ?? StringTable.Decode(157, 5986, 44);
		}

		public static string String158() {
			return StringTable.Strings[158] ?? StringTable.Decode(158, 6030, 44);
		}

		public static string String159() {
			return StringTable.Strings[159] ?? StringTable.Decode(159, 6074, 44);
		}

		public static string String160() {
			return StringTable.Strings[160] ?? StringTable.Decode(160, 6118, 44);
		}

		public static string String161() {
			return StringTable.Strings[161] ?? StringTable.Decode(161, 6162, 44);
		}

		public static string String162() {
			return StringTable.Strings[162] ?? StringTable.Decode(162, 6206, 44);
		}

		public static string String163() {
			return StringTable.Strings[163] ?? StringTable.Decode(163, 6250, 44);
		}

		public static string String164() {
			return StringTable.Strings[164] ?? StringTable.Decode(164, 6294, 44);
		}

		public static string String165() {
			return StringTable.Strings[165] ?? StringTable.Decode(165, 6338, 44);
		}

		public static string String166() {
			return StringTable.Strings[166] ?? StringTable.Decode(166, 6382, 44);
		}

		public static string String167() {
			return StringTable.Strings[167] ?? StringTable.Decode(167, 6426, 44);
		}

		public static string String168() {
			return StringTable.Strings[168] ?? StringTable.Decode(168, 6470, 44);
		}

		public static string String169() {
			return StringTable.Strings[169] ?? StringTable.Decode(169, 6514, 44);
		}

		public static string String170() {
			return StringTable.Strings[170] ?? StringTable.Decode(170, 6558, 44);
		}

		public static string String171() {
			return StringTable.Strings[171] ?? StringTable.Decode(171, 6602, 44);
		}

		public static string String172() {
			return StringTable.Strings[172] ?? StringTable.Decode(172, 6646, 44);
		}

		public static string String173() {
			return StringTable.Strings[173] ?? StringTable.Decode(173, 6690, 44);
		}

		public static string String174() {
			return StringTable.Strings[174] ?? StringTable.Decode(174, 6734, 44);
		}

		public static string String175() {
			return StringTable.Strings[175] ?? StringTable.Decode(175, 6778, 44);
		}

		public static string String176() {
			return StringTable.Strings[176] ?? StringTable.Decode(176, 6822, 44);
		}

		public static string String177() {
			return StringTable.Strings[177] ?? StringTable.Decode(177, 6866, 44);
		}

		public static string String178() {
			return StringTable.Strings[178] ?? StringTable.Decode(178, 6910, 44);
		}

		/// <summary>
		/// 39 bytes briefly break the 44-byte pattern: 6954 + 39 = 6993, and String180 returns to
		/// 44 bytes.
		/// </summary>
		public static string String179() {
			return StringTable.Strings[179] ?? StringTable.Decode(179, 6954, 39);
		}

		public static string String180() {
			return StringTable.Strings[180] ?? StringTable.Decode(180, 6993, 44);
		}

		public static string String181() {
			return StringTable.Strings[181] ?? StringTable.Decode(181, 7037, 5);
		}

		/// <summary>
		/// A cluster of short slices from 7042 through 7227, of 12, 52, 24, 23, 13, 10, 9, 10, 17
		/// and 16 bytes, each chained from the previous offset.
		/// </summary>
		public static string String182() {
			return StringTable.Strings[182] ?? StringTable.Decode(182, 7042, 12);
		}

		public static string String183() {
			return StringTable.Strings[183] ?? StringTable.Decode(183, 7054, 52);
		}

		public static string String184() {
			return StringTable.Strings[184] ?? StringTable.Decode(184, 7106, 24);
		}

		public static string String185() {
			return StringTable.Strings[185] ?? StringTable.Decode(185, 7130, 23);
		}

		public static string String186() {
			return StringTable.Strings[186] ?? StringTable.Decode(186, 7153, 13);
		}

		public static string String187() {
			return StringTable.Strings[187] ?? StringTable.Decode(187, 7166, 10);
		}

		public static string String188() {
			return StringTable.Strings[188] ?? StringTable.Decode(188, 7176, 9);
		}

		public static string String189() {
			return StringTable.Strings[189] ?? StringTable.Decode(189, 7185, 10);
		}

		public static string String190() {
			return StringTable.Strings[190] ?? StringTable.Decode(190, 7195, 17);
		}

		public static string String191() {
			return StringTable.Strings[191] ?? StringTable.Decode(191, 7212, 16);
		}

		/// <summary>
		/// Nineteen 44-byte slices: 7228 + 19 × 44 = 8064, String211's offset.
		/// </summary>
		public static string String192() {
			return StringTable.Strings[192] ?? StringTable.Decode(192, 7228, 44);
		}

		public static string String193() {
			return StringTable.Strings[193] ?? StringTable.Decode(193, 7272, 44);
		}

		public static string String194() {
			return StringTable.Strings[194] ?? StringTable.Decode(194, 7316, 44);
		}

		public static string String195() {
			return StringTable.Strings[195] ?? StringTable.Decode(195, 7360, 44);
		}

		public static string String196() {
			return StringTable.Strings[196] ?? StringTable.Decode(196, 7404, 44);
		}

		public static string String197() {
			return StringTable.Strings[197] ?? StringTable.Decode(197, 7448, 44);
		}

		public static string String198() {
			return StringTable.Strings[198] ?? StringTable.Decode(198, 7492, 44);
		}

		public static string String199() {
			return StringTable.Strings[199] ?? StringTable.Decode(199, 7536, 44);
		}

		public static string String200() {
			return StringTable.Strings[200] ?? StringTable.Decode(200, 7580, 44);
		}

		public static string String201() {
			return StringTable.Strings[201] ?? StringTable.Decode(201, 7624, 44);
		}

		public static string String202() {
			return StringTable.Strings[202] ?? StringTable.Decode(202, 7668, 44);
		}

		public static string String203() {
			return StringTable.Strings[203] ?? StringTable.Decode(203, 7712, 44);
		}

		public static string String204() {
			return StringTable.Strings[204] ?? StringTable.Decode(204, 7756, 44);
		}

		public static string String205() {
			return StringTable.Strings[205] ?? StringTable.Decode(205, 7800, 44);
		}

		public static string String206() {
			return StringTable.Strings[206] ?? StringTable.Decode(206, 7844, 44);
		}

		public static string String207() {
			return StringTable.Strings[207] ?? StringTable.Decode(207, 7888, 44);
		}

		public static string String208() {
			return StringTable.Strings[208] ?? StringTable.Decode(208, 7932, 44);
		}

		public static string String209() {
			return StringTable.Strings[209] ?? StringTable.Decode(209, 7976, 44);
		}

		public static string String210() {
			return StringTable.Strings[210] ?? StringTable.Decode(210, 8020, 44);
		}

		/// <summary>
		/// 80 bytes from 8064 end at 8144; the next slices of 33, 6, 4, 6 and 14 bytes reach 8207.
		/// </summary>
		public static string String211() {
			return StringTable.Strings[211] ?? StringTable.Decode(211, 8064, 80);
		}

		public static string String212() {
			return StringTable.Strings[212] ?? StringTable.Decode(212, 8144, 33);
		}

		public static string String213() {
			return StringTable.Strings[213] ?? StringTable.Decode(213, 8177, 6);
		}

		public static string String214() {
			return StringTable.Strings[214] ?? StringTable.Decode(214, 8183, 4);
		}

		public static string String215() {
			return StringTable.Strings[215] ?? StringTable.Decode(215, 8187, 6);
		}

		public static string String216() {
			return StringTable.Strings[216] ?? StringTable.Decode(216, 8193, 14);
		}

		/// <summary>
		/// 76 bytes at 8207 and 67 at 8283 chain to 8350.
		/// </summary>
		public static string String217() {
			return StringTable.Strings[217] ?? StringTable.Decode(217, 8207, 76);
		}

		public static string String218() {
			return StringTable.Strings[218] ?? StringTable.Decode(218, 8283, 67);
		}

		public static string String219() {
			return StringTable.Strings[219] ?? StringTable.Decode(219, 8350, 12);
		}

		public static string String220() {
			return StringTable.Strings[220] ?? StringTable.Decode(220, 8362, 13);
		}

		public static string String221() {
			return StringTable.Strings[221] ?? StringTable.Decode(221, 8375, 14);
		}

		public static string String222() {
			return StringTable.Strings[222] ?? StringTable.Decode(222, 8389, 9);
		}

		public static string String223() {
			return StringTable.Strings[223] ?? StringTable.Decode(223, 8398, 38);
		}

		public static string String224() {
			return StringTable.Strings[224] ?? StringTable.Decode(224, 8436, 7);
		}

		public static string String225() {
			return StringTable.Strings[225] ?? StringTable.Decode(225, 8443, 8);
		}

		public static string String226() {
			return StringTable.Strings[226] ?? StringTable.Decode(226, 8451, 4);
		}

		public static string String227() {
			return StringTable.Strings[227] ?? StringTable.Decode(227, 8455, 6);
		}

		/// <summary>
		/// 55 bytes from 8461 reach 8516, the start of 21 slices of 44 bytes that end at 9440.
		/// </summary>
		public static string String228() {
			return StringTable.Strings[228] ?? StringTable.Decode(228, 8461, 55);
		}

		public static string String229() {
			return StringTable.Strings[229] ?? StringTable.Decode(229, 8516, 44);
		}

		public static string String230() {
			return StringTable.Strings[230] ?? StringTable.Decode(230, 8560, 44);
		}

		public static string String231() {
			return StringTable.Strings[231] ?? StringTable.Decode(231, 8604, 44);
		}

		public static string String232() {
			return StringTable.Strings[232] ?? StringTable.Decode(232, 8648, 44);
		}

		public static string String233() {
			return StringTable.Strings[233] ?? StringTable.Decode(233, 8692, 44);
		}

		public static string String234() {
			return StringTable.Strings[234] ?? StringTable.Decode(234, 8736, 44);
		}

		public static string String235() {
			return StringTable.Strings[235] ?? StringTable.Decode(235, 8780, 44);
		}

		public static string String236() {
			return StringTable.Strings[236] ?? StringTable.Decode(236, 8824, 44);
		}

		public static string String237() {
			return StringTable.Strings[237] ?? StringTable.Decode(237, 8868, 44);
		}

		public static string String238() {
			return StringTable.Strings[238] ?? StringTable.Decode(238, 8912, 44);
		}

		public static string String239() {
			return StringTable.Strings[239] ?? StringTable.Decode(239, 8956, 44);
		}

		public static string String240() {
			return StringTable.Strings[240] ?? StringTable.Decode(240, 9000, 44);
		}

		public static string String241() {
			return StringTable.Strings[241] ?? StringTable.Decode(241, 9044, 44);
		}

		public static string String242() {
			return StringTable.Strings[242] ?? StringTable.Decode(242, 9088, 44);
		}

		public static string String243() {
			return StringTable.Strings[243] ?? StringTable.Decode(243, 9132, 44);
		}

		public static string String244() {
			return StringTable.Strings[244] ?? StringTable.Decode(244, 9176, 44);
		}

		public static string String245() {
			return StringTable.Strings[245] ?? StringTable.Decode(245, 9220, 44);
		}

		public static string String246() {
			return StringTable.Strings[246] ?? StringTable.Decode(246, 9264, 44);
		}

		public static string String247() {
			return StringTable.Strings[247] ?? StringTable.Decode(247, 9308, 44);
		}

		public static string String248() {
			return StringTable.Strings[248] ?? StringTable.Decode(248, 9352, 44);
		}

		public static string String249() {
			return StringTable.Strings[249] ?? StringTable.Decode(249, 9396, 44);
		}

		/// <summary>
		/// Two 33-byte slices: 9440 + 33 = 9473 and 9473 + 33 = 9506.
		/// </summary>
		public static string String250() {
			return StringTable.Strings[250] ?? StringTable.Decode(250, 9440, 33);
		}

		public static string String251() {
			return StringTable.Strings[251] ?? StringTable.Decode(251, 9473, 33);
		}

		public static string String252() {
			return StringTable.Strings[252] ?? StringTable.Decode(252, 9506, 15);
		}

		public static string String253() {
			return StringTable.Strings[253] ?? StringTable.Decode(253, 9521, 6);
		}

		/// <summary>
		/// Slot numbers and offsets are independent. An offset can only be found by summing every
		/// earlier count, which is why each accessor carries both literals; slot 254 sits at byte
		/// 9527.
		/// </summary>
		public static string String254() {
			return StringTable.Strings[254] ?? StringTable.Decode(254, 9527, 2);
		}

		public static string String255() {
			return StringTable.Strings[255] ?? StringTable.Decode(255, 9529, 19);
		}

		public static string String256() {
			return StringTable.Strings[256] ?? StringTable.Decode(256, 9548, 18);
		}

		public static string String257() {
			return StringTable.Strings[257] ?? StringTable.Decode(257, 9566, 36);
		}

		/// <summary>
		/// Twelve 44-byte slices: 9602 + 12 × 44 = 10130.
		/// </summary>
		public static string String258() {
			return StringTable.Strings[258] ?? StringTable.Decode(258, 9602, 44);
		}

		public static string String259() {
			return StringTable.Strings[259] ?? StringTable.Decode(259, 9646, 44);
		}

		public static string String260() {
			return StringTable.Strings[260] ?? StringTable.Decode(260, 9690, 44);
		}

		public static string String261() {
			return StringTable.Strings[261] ?? StringTable.Decode(261, 9734, 44);
		}

		public static string String262() {
			return StringTable.Strings[262] ?? StringTable.Decode(262, 9778, 44);
		}

		public static string String263() {
			return StringTable.Strings[263] ?? StringTable.Decode(263, 9822, 44);
		}

		public static string String264() {
			return StringTable.Strings[264] ?? StringTable.Decode(264, 9866, 44);
		}

		public static string String265() {
			return StringTable.Strings[265] ?? StringTable.Decode(265, 9910, 44);
		}

		public static string String266() {
			return StringTable.Strings[266] ?? StringTable.Decode(266, 9954, 44);
		}

		public static string String267() {
			return StringTable.Strings[267] ?? StringTable.Decode(267, 9998, 44);
		}

		public static string String268() {
			return StringTable.Strings[268] ?? StringTable.Decode(268, 10042, 44);
		}

		public static string String269() {
			return StringTable.Strings[269] ?? StringTable.Decode(269, 10086, 44);
		}

		public static string String270() {
			return StringTable.Strings[270] ?? StringTable.Decode(270, 10130, 14);
		}

		/// <summary>
		/// 39 bytes from 10144 reach 10183, followed by three 44-byte slices ending at 10315.
		/// </summary>
		public static string String271() {
			return StringTable.Strings[271] ?? StringTable.Decode(271, 10144, 39);
		}

		public static string String272() {
			return StringTable.Strings[272] ?? StringTable.Decode(272, 10183, 44);
		}

		public static string String273() {
			return StringTable.Strings[273] ?? StringTable.Decode(273, 10227, 44);
		}

		public static string String274() {
			return StringTable.Strings[274] ?? StringTable.Decode(274, 10271, 44);
		}

		/// <summary>
		/// 43 bytes, one short of its neighbours, so String276 starts at 10315 + 43 = 10358 and not
		/// at 10359.
		/// </summary>
		public static string String275() {
			return StringTable.Strings[275] ?? StringTable.Decode(275, 10315, 43);
		}

		public static string String276() {
			return StringTable.Strings[276] ?? StringTable.Decode(276, 10358, 44);
		}

		public static string String277() {
			return StringTable.Strings[277] ?? StringTable.Decode(277, 10402, 44);
		}

		public static string String278() {
			return StringTable.Strings[278] ?? StringTable.Decode(278, 10446, 44);
		}

		public static string String279() {
			return StringTable.Strings[279] ?? StringTable.Decode(279, 10490, 44);
		}

		public static string String280() {
			return StringTable.Strings[280] ?? StringTable.Decode(280, 10534, 44);
		}

		public static string String281() {
			return StringTable.Strings[281] ?? StringTable.Decode(281, 10578, 44);
		}

		public static string String282() {
			return StringTable.Strings[282] ?? StringTable.Decode(282, 10622, 44);
		}

		public static string String283() {
			return StringTable.Strings[283] ?? StringTable.Decode(283, 10666, 44);
		}

		public static string String284() {
			return StringTable.Strings[284] ?? StringTable.Decode(284, 10710, 44);
		}

		public static string String285() {
			return StringTable.Strings[285] ?? StringTable.Decode(285, 10754, 44);
		}

		public static string String286() {
			return StringTable.Strings[286] ?? StringTable.Decode(286, 10798, 44);
		}

		public static string String287() {
			return StringTable.Strings[287] ?? StringTable.Decode(287, 10842, 44);
		}

		public static string String288() {
			return StringTable.Strings[288] ?? StringTable.Decode(288, 10886, 44);
		}

		public static string String289() {
			return StringTable.Strings[289] ?? StringTable.Decode(289, 10930, 44);
		}

		/// <summary>
		/// 39 bytes from 10974 to 11013; String276 to String289 covered 14 × 44 = 616 bytes before
		/// it.
		/// </summary>
		public static string String290() {
			return StringTable.Strings[290] ?? StringTable.Decode(290, 10974, 39);
		}

		public static string String291() {
			return StringTable.Strings[291] ?? StringTable.Decode(291, 11013, 44);
		}

		public static string String292() {
			return StringTable.Strings[292] ?? StringTable.Decode(292, 11057, 44);
		}

		public static string String293() {
			return StringTable.Strings[293] ?? StringTable.Decode(293, 11101, 44);
		}

		public static string String294() {
			return StringTable.Strings[294] ?? StringTable.Decode(294, 11145, 44);
		}

		public static string String295() {
			return StringTable.Strings[295] ?? StringTable.Decode(295, 11189, 20);
		}

		/// <summary>
		/// String295's 20 bytes and the 35 here bring the offset from 11189 to 11244.
		/// </summary>
		public static string String296() {
			return StringTable.Strings[296] ?? StringTable.Decode(296, 11209, 35);
		}

		public static string String297() {
			return StringTable.Strings[297] ?? StringTable.Decode(297, 11244, 44);
		}

		public static string String298() {
			return StringTable.Strings[298] ?? StringTable.Decode(298, 11288, 44);
		}

		/// <summary>
		/// 27 bytes reach 11359, then four small slices of 7, 9, 8 and 9 bytes reach 11392.
		/// </summary>
		public static string String299() {
			return StringTable.Strings[299] ?? StringTable.Decode(299, 11332, 27);
		}

		public static string String300() {
			return StringTable.Strings[300] ?? StringTable.Decode(300, 11359, 7);
		}

		public static string String301() {
			return StringTable.Strings[301] ?? StringTable.Decode(301, 11366, 9);
		}

		public static string String302() {
			return StringTable.Strings[302] ?? StringTable.Decode(302, 11375, 8);
		}

		public static string String303() {
			return StringTable.Strings[303] ?? StringTable.Decode(303, 11383, 9);
		}

		public static string String304() {
			return StringTable.Strings[304] ?? StringTable.Decode(304, 11392, 38);
		}

		public static string String305() {
			return StringTable.Strings[305] ?? StringTable.Decode(305, 11430, 51);
		}

		public static string String306() {
			return StringTable.Strings[306] ?? StringTable.Decode(306, 11481, 44);
		}

		public static string String307() {
			return StringTable.Strings[307] ?? StringTable.Decode(307, 11525, 44);
		}

		public static string String308() {
			return StringTable.Strings[308] ?? StringTable.Decode(308, 11569, 6);
		}

		public static string String309() {
			return StringTable.Strings[309] ?? StringTable.Decode(309, 11575, 17);
		}

		public static string String310() {
			return StringTable.Strings[310] ?? StringTable.Decode(310, 11592, 4);
		}

		/// <summary>
		/// Single byte at 11596; after it, 13 slices of 44 bytes run from 11597 through 12168.
		/// </summary>
		public static string String311() {
			return StringTable.Strings[311] ?? StringTable.Decode(311, 11596, 1);
		}

		public static string String312() {
			return StringTable.Strings[312] ?? StringTable.Decode(312, 11597, 44);
		}

		public static string String313() {
			return StringTable.Strings[313] ?? StringTable.Decode(313, 11641, 44);
		}

		public static string String314() {
			return StringTable.Strings[314] ?? StringTable.Decode(314, 11685, 44);
		}

		public static string String315() {
			return StringTable.Strings[315] ?? StringTable.Decode(315, 11729, 44);
		}

		public static string String316() {
			return StringTable.Strings[316] ?? StringTable.Decode(316, 11773, 44);
		}

		public static string String317() {
			return StringTable.Strings[317] ?? StringTable.Decode(317, 11817, 44);
		}

		public static string String318() {
			return StringTable.Strings[318] ?? StringTable.Decode(318, 11861, 44);
		}

		public static string String319() {
			return StringTable.Strings[319] ?? StringTable.Decode(319, 11905, 44);
		}

		public static string String320() {
			return StringTable.Strings[320] ?? StringTable.Decode(320, 11949, 44);
		}

		public static string String321() {
			return StringTable.Strings[321] ?? StringTable.Decode(321, 11993, 44);
		}

		public static string String322() {
			return StringTable.Strings[322] ?? StringTable.Decode(322, 12037, 44);
		}

		public static string String323() {
			return StringTable.Strings[323] ?? StringTable.Decode(323, 12081, 44);
		}

		public static string String324() {
			return StringTable.Strings[324] ?? StringTable.Decode(324, 12125, 44);
		}

		/// <summary>
		/// Another single byte, at 12169, between two runs of 44-byte slices.
		/// </summary>
		public static string String325() {
			return StringTable.Strings[325] ?? StringTable.Decode(325, 12169, 1);
		}

		public static string String326() {
			return StringTable.Strings[326] ?? StringTable.Decode(326, 12170, 44);
		}

		public static string String327() {
			return StringTable.Strings[327] ?? StringTable.Decode(327, 12214, 44);
		}

		/// <summary>
		/// 1 byte at 12258, since 12170 + 2 × 44 = 12258.
		/// </summary>
		public static string String328() {
			return StringTable.Strings[328] ?? StringTable.Decode(328, 12258, 1);
		}

		public static string String329() {
			return StringTable.Strings[329] ?? StringTable.Decode(329, 12259, 44);
		}

		public static string String330() {
			return StringTable.Strings[330] ?? StringTable.Decode(330, 12303, 44);
		}

		public static string String331() {
			return StringTable.Strings[331] ?? StringTable.Decode(331, 12347, 44);
		}

		public static string String332() {
			return StringTable.Strings[332] ?? StringTable.Decode(332, 12391, 44);
		}

		public static string String333() {
			return StringTable.Strings[333] ?? StringTable.Decode(333, 12435, 44);
		}

		public static string String334() {
			return StringTable.Strings[334] ?? StringTable.Decode(334, 12479, 44);
		}

		public static string String335() {
			return StringTable.Strings[335] ?? StringTable.Decode(335, 12523, 44);
		}

		/// <summary>
		/// 2, 1 and 1 bytes at 12567, 12569 and 12570 lead to 12571.
		/// </summary>
		public static string String336() {
			return StringTable.Strings[336] ?? StringTable.Decode(336, 12567, 2);
		}

		public static string String337() {
			return StringTable.Strings[337] ?? StringTable.Decode(337, 12569, 1);
		}

		public static string String338() {
			return StringTable.Strings[338] ?? StringTable.Decode(338, 12570, 1);
		}

		public static string String339() {
			return StringTable.Strings[339] ?? StringTable.Decode(339, 12571, 44);
		}

		public static string String340() {
			return StringTable.Strings[340] ?? StringTable.Decode(340, 12615, 44);
		}

		public static string String341() {
			return StringTable.Strings[341] ?? StringTable.Decode(341, 12659, 44);
		}

		public static string String342() {
			return StringTable.Strings[342] ?? StringTable.Decode(342, 12703, 44);
		}

		public static string String343() {
			return StringTable.Strings[343] ?? StringTable.Decode(343, 12747, 17);
		}

		/// <summary>
		/// 49 bytes from 12764 end at 12813.
		/// </summary>
		public static string String344() {
			return StringTable.Strings[344] ?? StringTable.Decode(344, 12764, 49);
		}

		public static string String345() {
			return StringTable.Strings[345] ?? StringTable.Decode(345, 12813, 2);
		}

		public static string String346() {
			return StringTable.Strings[346] ?? StringTable.Decode(346, 12815, 44);
		}

		public static string String347() {
			return StringTable.Strings[347] ?? StringTable.Decode(347, 12859, 44);
		}

		public static string String348() {
			return StringTable.Strings[348] ?? StringTable.Decode(348, 12903, 44);
		}

		public static string String349() {
			return StringTable.Strings[349] ?? StringTable.Decode(349, 12947, 44);
		}

		/// <summary>
		/// 28, 31, 29 and 35 bytes chain from 12991 to 13114.
		/// </summary>
		public static string String350() {
			return StringTable.Strings[350] ?? StringTable.Decode(350, 12991, 28);
		}

		public static string String351() {
			return StringTable.Strings[351] ?? StringTable.Decode(351, 13019, 31);
		}

		public static string String352() {
			return StringTable.Strings[352] ?? StringTable.Decode(352, 13050, 29);
		}

		public static string String353() {
			return StringTable.Strings[353] ?? StringTable.Decode(353, 13079, 35);
		}

		/// <summary>
		/// Twelve 44-byte slices: 13114 + 12 × 44 = 13642.
		/// </summary>
		public static string String354() {
			return StringTable.Strings[354] ?? StringTable.Decode(354, 13114, 44);
		}

		public static string String355() {
			return StringTable.Strings[355] ?? StringTable.Decode(355, 13158, 44);
		}

		public static string String356() {
			return StringTable.Strings[356] ?? StringTable.Decode(356, 13202, 44);
		}

		public static string String357() {
			return StringTable.Strings[357] ?? StringTable.Decode(357, 13246, 44);
		}

		public static string String358() {
			return StringTable.Strings[358] ?? StringTable.Decode(358, 13290, 44);
		}

		public static string String359() {
			return StringTable.Strings[359] ?? StringTable.Decode(359, 13334, 44);
		}

		public static string String360() {
			return StringTable.Strings[360] ?? StringTable.Decode(360, 13378, 44);
		}

		public static string String361() {
			return StringTable.Strings[361] ?? StringTable.Decode(361, 13422, 44);
		}

		public static string String362() {
			return StringTable.Strings[362] ?? StringTable.Decode(362, 13466, 44);
		}

		public static string String363() {
			return StringTable.Strings[363] ?? StringTable.Decode(363, 13510, 44);
		}

		public static string String364() {
			return StringTable.Strings[364] ?? StringTable.Decode(364, 13554, 44);
		}

		public static string String365() {
			return StringTable.Strings[365] ?? StringTable.Decode(365, 13598, 44);
		}

		public static string String366() {
			return StringTable.Strings[366] ?? StringTable.Decode(366, 13642, 12);
		}

		public static string String367() {
			return StringTable.Strings[367] ?? StringTable.Decode(367, 13654, 10);
		}

		/// <summary>
		/// 50 bytes, then 44, then 53: 13664 to 13714 to 13758 to 13811.
		/// </summary>
		public static string String368() {
			return StringTable.Strings[368] ?? StringTable.Decode(368, 13664, 50);
		}

		public static string String369() {
			return StringTable.Strings[369] ?? StringTable.Decode(369, 13714, 44);
		}

		public static string String370() {
			return StringTable.Strings[370] ?? StringTable.Decode(370, 13758, 53);
		}

		public static string String371() {
			return StringTable.Strings[371] ?? StringTable.Decode(371, 13811, 44);
		}

		public static string String372() {
			return StringTable.Strings[372] ?? StringTable.Decode(372, 13855, 44);
		}

		public static string String373() {
			return StringTable.Strings[373] ?? StringTable.Decode(373, 13899, 44);
		}

		public static string String374() {
			return StringTable.Strings[374] ?? StringTable.Decode(374, 13943, 44);
		}

		/// <summary>
		/// Highest slot and final slice: 13987 + 44 = 14031. Data must therefore hold at least
		/// 14031 bytes, and Strings at least 376 slots. A new entry would need its bytes appended
		/// to Data at 14031, a larger Strings and a new slot number.
		/// </summary>
		public static string String375() {
			return StringTable.Strings[375] ?? StringTable.Decode(375, 13987, 44);
		}
	}
}
