/*
 * Static helpers and shared constants for a compression component. They cover a set of numeric
 * constants and read-only lookup tables, a percentage helper, '*'/'?' pattern matching of names,
 * recursive directory creation, replacing one file with another, stripping a drive prefix from
 * stored names, and registering the component class. The tables are static readonly and shared by
 * every caller. ForceDirectories relies on DirectoryExists and calls itself for each missing
 * parent. The other helpers stand alone and need no particular call order.
 */
using Elrevia.Delphi;
using Elrevia.Delphi.Units;
using Elrevia.Vcl.Units;
using System;
using System.Runtime.InteropServices;

namespace Compress.Units
{
	/// <summary>
	/// Sealed holder for static members only; nothing here uses instance state.
	/// </summary>
	public sealed class Compress
	{
		public const ushort constN = 4096;
		/// <summary>
		/// TNIL has the same value as constN, 4096.
		/// </summary>
		public const ushort TNIL = 4096;
		public const byte constF = 60;
		public const byte THRESHOLD = 2;
		public const ushort N_CHAR = 314;
		/// <summary>
		/// These values are linked: constT is 2 * N_CHAR - 1 (2 * 314 - 1 = 627), and constR is
		/// constT - 1.
		/// </summary>
		public const ushort constT = 627;
		public const ushort constR = 626;
		public const ushort MAX_FREQ = 32768;
		public const ushort MaxMatch = 256;
		public const byte DictionaryBits = 13;
		/// <summary>
		/// DictionarySize is 2 raised to DictionaryBits: 2^13 = 8192.
		/// </summary>
		public const ushort DictionarySize = 8192;
		public const byte Hash1 = 4;
		public const ushort Hash2 = 16384;
		public const byte CharMax = 255;
		/// <summary>
		/// WordMax is 2^WordBits - 1, i.e. 65535 for 16 bits.
		/// </summary>
		public const ushort WordMax = 65535;
		public const byte WordBits = 16;
		/// <summary>
		/// SmallintMax and SmallintMin are the bounds of a 16-bit signed integer, the same as
		/// short.MaxValue and short.MinValue.
		/// </summary>
		public const ushort SmallintMax = 32767;
		public const short SmallintMin = -32768;
		public const ushort max_hash_val = 28911;
		/// <summary>
		/// BufferSize has the same value as Hash2, 16384.
		/// </summary>
		public const ushort BufferSize = 16384;
		public const byte Threshold5 = 3;
		public const ushort constNC = 510;
		public const byte CBIT = 9;
		public const byte PBIT = 4;
		public const byte TBIT = 5;
		public const byte constNP = 14;
		public const byte constNT = 19;
		public const byte constNPT = 128;
		public const byte NIL5 = 0;
		public const char CompressNoMoreFlag = '*';
		public const string CompressSkipFlag = "";
		/// <summary>
		/// ConstMaxINT64 equals long.MaxValue.
		/// </summary>
		public const long ConstMaxINT64 = 9223372036854775807L;
		internal static readonly char Slash = '\\';
		/// <summary>
		/// Five three-letter codes, indexed 0 to 4 in the order listed.
		/// </summary>
		internal static readonly string[] CompressionCodes = new string[] { "NON", "RLE", "LZH", "CUS", "LH5" };
		internal static readonly AnsiChar RLEescapechar = (AnsiChar)148;
		/// <summary>
		/// 64 entries whose values never decrease, running from 3 to 8.
		/// </summary>
		internal static readonly AnsiChar[] p_len = new AnsiChar[]
		{
			(AnsiChar)3, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5,
			(AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6,
			(AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6,
			(AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7,
			(AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7,
			(AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7,
			(AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8,
			(AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8
		};

		/// <summary>
		/// 64 entries that strictly increase from 0 to 255; it has the same length as p_len, so an
		/// index valid in one is valid in the other.
		/// </summary>
		internal static readonly AnsiChar[] p_code = new AnsiChar[]
		{
			(AnsiChar)0, (AnsiChar)32, (AnsiChar)48, (AnsiChar)64, (AnsiChar)80, (AnsiChar)88, (AnsiChar)96, (AnsiChar)104,
			(AnsiChar)112, (AnsiChar)120, (AnsiChar)128, (AnsiChar)136, (AnsiChar)144, (AnsiChar)148, (AnsiChar)152, (AnsiChar)156,
			(AnsiChar)160, (AnsiChar)164, (AnsiChar)168, (AnsiChar)172, (AnsiChar)176, (AnsiChar)180, (AnsiChar)184, (AnsiChar)188,
			(AnsiChar)192, (AnsiChar)194, (AnsiChar)196, (AnsiChar)198, (AnsiChar)200, (AnsiChar)202, (AnsiChar)204, (AnsiChar)206,
			(AnsiChar)208, (AnsiChar)210, (AnsiChar)212, (AnsiChar)214, (AnsiChar)216, (AnsiChar)218, (AnsiChar)220, (AnsiChar)222,
			(AnsiChar)224, (AnsiChar)226, (AnsiChar)228, (AnsiChar)230, (AnsiChar)232, (AnsiChar)234, (AnsiChar)236, (AnsiChar)238,
			(AnsiChar)240, (AnsiChar)241, (AnsiChar)242, (AnsiChar)243, (AnsiChar)244, (AnsiChar)245, (AnsiChar)246, (AnsiChar)247,
			(AnsiChar)248, (AnsiChar)249, (AnsiChar)250, (AnsiChar)251, (AnsiChar)252, (AnsiChar)253, (AnsiChar)254, (AnsiChar)255
		};

		/// <summary>
		/// 256 entries whose values never decrease, running from 0 to 63, so any byte value is a
		/// valid index.
		/// </summary>
		internal static readonly AnsiChar[] d_code = new AnsiChar[]
		{
			(AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0,
			(AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0, (AnsiChar)0,
			(AnsiChar)1, (AnsiChar)1, (AnsiChar)1, (AnsiChar)1, (AnsiChar)1, (AnsiChar)1, (AnsiChar)1, (AnsiChar)1, (AnsiChar)1, (AnsiChar)1, (AnsiChar)1, (AnsiChar)1, (AnsiChar)1, (AnsiChar)1, (AnsiChar)1, (AnsiChar)1,
			(AnsiChar)2, (AnsiChar)2, (AnsiChar)2, (AnsiChar)2, (AnsiChar)2, (AnsiChar)2, (AnsiChar)2, (AnsiChar)2, (AnsiChar)2, (AnsiChar)2, (AnsiChar)2, (AnsiChar)2, (AnsiChar)2, (AnsiChar)2, (AnsiChar)2, (AnsiChar)2,
			(AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3,
			(AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5,
			(AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7,
			(AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)9, (AnsiChar)9, (AnsiChar)9, (AnsiChar)9, (AnsiChar)9, (AnsiChar)9, (AnsiChar)9, (AnsiChar)9,
			(AnsiChar)10, (AnsiChar)10, (AnsiChar)10, (AnsiChar)10, (AnsiChar)10, (AnsiChar)10, (AnsiChar)10, (AnsiChar)10, (AnsiChar)11, (AnsiChar)11, (AnsiChar)11, (AnsiChar)11, (AnsiChar)11, (AnsiChar)11, (AnsiChar)11, (AnsiChar)11,
			(AnsiChar)12, (AnsiChar)12, (AnsiChar)12, (AnsiChar)12, (AnsiChar)13, (AnsiChar)13, (AnsiChar)13, (AnsiChar)13, (AnsiChar)14, (AnsiChar)14, (AnsiChar)14, (AnsiChar)14, (AnsiChar)15, (AnsiChar)15, (AnsiChar)15, (AnsiChar)15,
			(AnsiChar)16, (AnsiChar)16, (AnsiChar)16, (AnsiChar)16, (AnsiChar)17, (AnsiChar)17, (AnsiChar)17, (AnsiChar)17, (AnsiChar)18, (AnsiChar)18, (AnsiChar)18, (AnsiChar)18, (AnsiChar)19, (AnsiChar)19, (AnsiChar)19, (AnsiChar)19,
			(AnsiChar)20, (AnsiChar)20, (AnsiChar)20, (AnsiChar)20, (AnsiChar)21, (AnsiChar)21, (AnsiChar)21, (AnsiChar)21, (AnsiChar)22, (AnsiChar)22, (AnsiChar)22, (AnsiChar)22, (AnsiChar)23, (AnsiChar)23, (AnsiChar)23, (AnsiChar)23,
			(AnsiChar)24, (AnsiChar)24, (AnsiChar)25, (AnsiChar)25, (AnsiChar)26, (AnsiChar)26, (AnsiChar)27, (AnsiChar)27, (AnsiChar)28, (AnsiChar)28, (AnsiChar)29, (AnsiChar)29, (AnsiChar)30, (AnsiChar)30, (AnsiChar)31, (AnsiChar)31,
			(AnsiChar)32, (AnsiChar)32, (AnsiChar)33, (AnsiChar)33, (AnsiChar)34, (AnsiChar)34, (AnsiChar)35, (AnsiChar)35, (AnsiChar)36, (AnsiChar)36, (AnsiChar)37, (AnsiChar)37, (AnsiChar)38, (AnsiChar)38, (AnsiChar)39, (AnsiChar)39,
			(AnsiChar)40, (AnsiChar)40, (AnsiChar)41, (AnsiChar)41, (AnsiChar)42, (AnsiChar)42, (AnsiChar)43, (AnsiChar)43, (AnsiChar)44, (AnsiChar)44, (AnsiChar)45, (AnsiChar)45, (AnsiChar)46, (AnsiChar)46, (AnsiChar)47, (AnsiChar)47,
			(AnsiChar)48, (AnsiChar)49, (AnsiChar)50, (AnsiChar)51, (AnsiChar)52, (AnsiChar)53, (AnsiChar)54, (AnsiChar)55, (AnsiChar)56, (AnsiChar)57, (AnsiChar)58, (AnsiChar)59, (AnsiChar)60, (AnsiChar)61, (AnsiChar)62, (AnsiChar)63
		};

		/// <summary>
		/// 256 entries whose values never decrease, running from 3 to 8; it has the same length and
		/// indexing as d_code.
		/// </summary>
		internal static readonly AnsiChar[] d_len = new AnsiChar[]
		{
			(AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3,
			(AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3, (AnsiChar)3,
			(AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4,
			(AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4,
			(AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4, (AnsiChar)4,
			(AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5,
			(AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5,
			(AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5,
			(AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5, (AnsiChar)5,
			(AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6,
			(AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6,
			(AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6, (AnsiChar)6,
			(AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7,
			(AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7,
			(AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7, (AnsiChar)7,
			(AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8, (AnsiChar)8
		};

		/// <summary>
		/// 17 entries, indexed 0 to 16, the same range as the shift table.
		/// </summary>
		internal static readonly ushort[] mask = new ushort[]
		{
			0,
			(ushort)1,
			(ushort)3,
			(ushort)7,
			(ushort)15,
			(ushort)31,
			(ushort)63,
			(ushort)127,
			(ushort)255,
			(ushort)511,
			(ushort)1023,
			(ushort)2047,
			(ushort)4095,
			(ushort)8191,
			(ushort)16383,
			(ushort)4095,
			ushort.MaxValue
		};

		/// <summary>
		/// 17 entries where shift[n] is 16 - n, so shift[0] is 16 and shift[16] is 0.
		/// </summary>
		internal static readonly short[] shift = new short[]
		{
			(short)16,
			(short)15,
			(short)14,
			(short)13,
			(short)12,
			(short)11,
			(short)10,
			(short)9,
			(short)8,
			(short)7,
			(short)6,
			(short)5,
			(short)4,
			(short)3,
			(short)2,
			(short)1,
			(short)0
		};

		/// <summary>
		/// Returns numerator as an integer percentage of denominator, truncated toward zero. A zero
		/// denominator reaches the second branch and throws DivideByZeroException.
		/// </summary>
		internal static int CalcPercentage(long numerator, long denominator)
		{
			// For large denominators the denominator is scaled down instead of the numerator being
			// scaled up. For example, 250000 of 1000000 gives 250000 / 10000 = 25, while 37 of 200
			// gives 3700 / 200 = 18. Because the denominator exceeds 100000 on the first branch,
			// denominator / 100 is at least 1000 and never zero.
			if (denominator > 100000L)
				return (int)(numerator / (denominator / 100L));
			else
				return (int)(100L * numerator / denominator);
		}

		#region WildMatch
		/// <summary>
		/// Compares Source with a pattern in which '?' matches any one character. A '*' ends the
		/// compared prefix, so after it the rest of Source is accepted. Without a '*', the lengths
		/// must be equal. A pattern of exactly "*", or an empty Source with an empty pattern,
		/// returns true without any comparison.
		/// </summary>
		internal static bool WildMatch([In] string Source, [In] string Match)
		{
			const string wildcard = "*";
			const char separatormatchchar = '?';

			bool WildMatch = Match == wildcard
				|| (string.IsNullOrEmpty(Match) && string.IsNullOrEmpty(Source));
			int MatchLength = Match?.Length ?? 0;
			// The position reported by Pos is reduced by one. For Match "ab*", if Pos reports 3,
			// this gives 2, so only "ab" is compared and "abXYZ" matches.
			int WildMatchPosition = Elrevia.Delphi.Units.System.Pos(wildcard, Match) - 1;
			// The wildcard counts only when the reduced position is above zero. A result of 0 or
			// below leaves MatchLength at the full pattern length.
			bool HaveWildMatch = WildMatchPosition > 0;
			if (HaveWildMatch)
				if (WildMatchPosition < MatchLength)
					MatchLength = WildMatchPosition;
			// A Source shorter than the compared prefix cannot match, so the initial result is
			// returned. That result is true only for "*" or for two empty strings.
			if ((Source?.Length ?? 0) < MatchLength)
				return WildMatch;
			// The loop index i is 1-based and runs from 1 to MatchLength, so each access uses i -
			// 1. t2 is one past the end and acts as the stop value. An empty pattern skips the
			// loop and returns the initial result.
			int t1 = 1;
			int t2 = MatchLength;
			int i = t1;
			if (t2 >= i)
			{
				t2++;
				while (true)
				{
					// A result that is already true, such as from a pattern of "*", ends the loop
					// at once.
					if (WildMatch)
						break;
					// A mismatch at any position that is not '?' stops the loop and leaves the
					// result false.
					if ((Match[i - 1] != separatormatchchar)
						&& (Match[i - 1] != Source[i - 1]))
						break;
					// Success is decided only at the last compared position: either a '*'
					// followed, or Source has exactly MatchLength characters. For "abc" against
					// "a?c" all three positions pass and the lengths are both 3, so the result is
					// true. For "abcd" the lengths differ, so the result stays false.
					if (i == MatchLength
						&& (HaveWildMatch
						|| i == (Source?.Length ?? 0)))
						WildMatch = true;
					i++;
					if (i == t2)
						break;
				}
			}
			return WildMatch;
		}
		#endregion

		#region DirectoryExists
		/// <summary>
		/// A -1 result from FileGetAttr is treated as "does not exist". Otherwise the directory
		/// attribute bit decides, so an existing plain file gives false.
		/// </summary>
		internal static bool DirectoryExists([In] string Name)
		{
			int Code = SysUtils.FileGetAttr(Name);
			return Code != -1 && (Windows.FILE_ATTRIBUTE_DIRECTORY & Code) != 0;
		}
		#endregion

		#region ForceDirectories
		/// <summary>
		/// Creates Dir and any missing parents, deepest parent first, because MkDir needs the
		/// parent to exist already. An empty or null Dir does nothing.
		/// </summary>
		internal static void ForceDirectories(string Dir)
		{
			if (!string.IsNullOrEmpty(Dir))
			{
				// One trailing backslash is removed before the existence check, so "C:\a\b\" is
				// handled as "C:\a\b".
				if (Dir[(Dir?.Length ?? 0) - 1].Equals(Slash))
				{
					int t1 = (Dir?.Length ?? 0) - 1;
					if (Dir == null)
						Dir = string.Empty;
					if (t1 > Dir.Length)
						Dir = Dir.PadRight(t1);
					else
						Dir = Dir.Substring(0, t1);
				}
				// Paths shorter than three characters are neither checked nor created, and this
				// ends the recursion. For example, "C:\" becomes "C:" after the trailing slash is
				// stripped, and the call stops there.
				if ((Dir?.Length ?? 0) >= 3 && !DirectoryExists(Dir))
				{
					// The parent path is made first. Any trailing backslash on it is removed by
					// the first step of the recursive call.
					ForceDirectories(SysUtils.ExtractFilePath(Dir));
					Elrevia.Delphi.Units.System.MkDir(Dir);
					{
						// The I/O status after MkDir is read straight away. A nonzero code is
						// raised as EInOutError carrying that code, and this also stops any caller
						// further up the recursion.
						int Code7 = Elrevia.Delphi.Units.System.IOResult();
						if (Code7 != 0)
							throw new EInOutError(Code7);
					}
				}
			}
		}
		#endregion

		#region replaceFile
		/// <summary>
		/// Deletes the current version of oldfile and
		/// then renames newfile to oldfile.
		/// </summary>
		internal static void replaceFile(string oldfile, string newfile)
		{
			// The old name is removed first so that the rename target is free. The return values
			// of both calls are not examined here.
			SysUtils.DeleteFile(oldfile);
			SysUtils.RenameFile(newfile, oldfile);
		}
		#endregion

		#region FixStoredFilename
		/// <summary>
		/// Example: "C:\dir\f.txt" becomes "\dir\f.txt". Strings of two characters or fewer, such
		/// as "C:", are returned unchanged, and so is null.
		/// </summary>
		internal static string FixStoredFilename(string s)
		{
			// remove "x:" from the beginning of stored filenames, if it's there
			if ((s?.Length ?? 0) > 2 && s[1] == ':')
				s = s.Substring(2);
			return s;
		}
		#endregion

		#region Register
		public static void Register()
		{
			// Registers the TCompress class through its metaclass instance under the category name
			// "Compress".
			Classes.RegisterComponents("Compress", new TClass[] { TCompress.Meta.Instance });
		}
		#endregion

		#region class UnitTypeRefs
		/// <summary>
		/// Private nested class with private, uninitialised fields: array buffers, exception-type
		/// fields, and fields of the header, mode, event and thread-safety types.
		/// </summary>
		private sealed class UnitTypeRefs
		{
			/// <summary>
			/// Buffer arrays of the element types used by the lookup tables above. No length is
			/// fixed here.
			/// </summary>
			private AnsiChar[] textbuffer;
			private short[] lsons;
			private short[] rsons;
			private short[] dads;
			private AnsiChar[] samebuf;
			private ushort[] freqs;
			private short[] prnts;
			private short[] sons;
			private AnsiChar[] textbuffer5;
			private AnsiChar[] levelbuffer;
			private AnsiChar[] childcountbuffer;
			private short[] positionbuffer;
			private short[] parentbuffer;
			private short[] prevbuffer;
			private short[] nextbuffer;
			private AnsiChar[] buffer;
			private ushort[] childBuffer;
			private ushort[] chartablebuffer;
			private ushort[] charcodebuffer;
			private AnsiChar[] charlenbuffer;
			private ushort[] positiontablebuffer;
			private ushort[] positioncodebuffer;
			/// <summary>
			/// One field for each exception type, each named after its own type.
			/// </summary>
			private ELZHBadDecodeTable ELZHBadDecodeTable;
			private EUnableToCompress EUnableToCompress;
			private EInsufficientDiskSpace EInsufficientDiskSpace;
			private EUnrecognizedCompressionMethod EUnrecognizedCompressionMethod;
			private EInvalidHeaderArchiveType EInvalidHeaderArchiveType;
			private EInvalidHeader EInvalidHeader;
			private EBadChecksum EBadChecksum;
			private EInvalidKey EInvalidKey;

			/// <summary>
			/// One field for each header, file-info, mode, event and thread-safety type, each named
			/// after its type.
			/// </summary>
			private TCompressArchiveType TCompressArchiveType;
			private TCompressionMethod	TCompressionMethod;
			private TCProcessMode	TCProcessMode;
			private TCompressHeader TCompressHeader;
			private TCompressedFileHeader TCompressedFileHeader;
			private TCompressedFileInfo	TCompressedFileInfo;
			private	TFilenameCheckEvent TFilenameCheckEvent;
			private TCompressEvent TCompressEvent;
			private TExpandEvent TExpandEvent;
			private TRecognizeEvent TRecognizeEvent;
			private TShowProgressEvent TShowProgressEvent;
			private TCompThreadSafety	TCompThreadSafety;
		}
		#endregion
	}
}
