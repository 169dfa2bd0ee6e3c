using System;
using System.Text;

namespace CoreModel
{
	// The kind codes, the kind of a type by its name, the name hash and upper-casing of resolved
	// names, and the custom-attribute blob writers the validator uses.
	public sealed partial class Helpers
	{
		public const int UnknownKind = -1;
		public const int VoidKind = 0;
		public const int BooleanKind = 1;
		public const int CharKind = 2;
		public const int Int8Kind = 3;
		public const int UInt8Kind = 4;
		public const int Int16Kind = 5;
		public const int UInt16Kind = 6;
		public const int Int32Kind = 7;
		public const int UInt32Kind = 8;
		public const int Int64Kind = 9;
		public const int UInt64Kind = 10;
		public const int Float32Kind = 11;
		public const int Float64Kind = 12;
		public const int StringKind = 13;
		public const int PointerKind = 15;
		public const int ByRefKind = 16;
		/// <summary>System.Object: a value boxed to it needs no cast, one unboxed from it is unboxed; an attribute argument of it carries its own type.</summary>
		public const int ObjectKind = 18;
		public const int ValueTypeKind = ObjectKind;
		/// <summary>System.Type: a typeof constant (an attribute argument's type, written as its name).</summary>
		public const int AnsiStringKind = 201;
		public const int SerializedBlobKind = 202;
		public const int ArrayKind = 203;
		public const int SerializedSentinelKind = 204;

		private static readonly System.Collections.Generic.Dictionary<string, int> kindsByName = new System.Collections.Generic.Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
		{
			{ "System.Boolean", BooleanKind }, { "System.Char", CharKind }, { "System.SByte", Int8Kind }, { "System.Byte", UInt8Kind },
			{ "System.Int16", Int16Kind }, { "System.UInt16", UInt16Kind }, { "System.Int32", Int32Kind }, { "System.UInt32", UInt32Kind },
			{ "System.Int64", Int64Kind }, { "System.UInt64", UInt64Kind }, { "System.Single", Float32Kind }, { "System.Double", Float64Kind },
			{ "System.String", StringKind }, { "System.Decimal", 14 }, { "System.IntPtr", PointerKind }, { "System.UIntPtr", ByRefKind },
			{ "System.Void", VoidKind }, { "System.Object", ObjectKind }, { "System.Type", AnsiStringKind },
		};

		/// <summary>
		/// The kind code of a built-in scalar type from its full name (a type's TypeCode): the
		/// kinds above, 14 for System.Decimal, 0 for any other type.
		/// </summary>
		public static int GetTypeCode(string fullName)
		{
			int code;
			return fullName != null && kindsByName.TryGetValue(fullName, out code) ? code : UnknownKind;
		}

		/// <summary>The signed integer kinds: SByte, Int16, Int32, Int64 and IntPtr.</summary>
		public static bool IsSignedKind(int kind)
		{
			return kind == Int8Kind || kind == Int16Kind || kind == Int32Kind || kind == Int64Kind || kind == PointerKind;
		}

		/// <summary>The integer and float kinds, and Decimal (14).</summary>
		public static bool IsNumericCode(int code)
		{
			return IsNumericKind(code) || code == 14;
		}

		/// <summary>Upper-case key of a type name as the resolver registers it ("System.Int32" gives "SYSTEM.INT32").</summary>
		public static string NormalizeTypeName(string name)
		{
			return name == null ? null : name.Trim().ToUpperInvariant();
		}

		public static int GetStringHash(string value) { return value.GetHashCode(); }

		/// <summary>
		/// Upper-cases ASCII in place. The scan runs from the end. The first character above 127,
		/// other than 160 (no-break space), abandons the fast path and upper-cases the whole
		/// original string with the invariant culture. Pure ASCII input never touches culture data.
		/// </summary>
		public static string ToUpperFast(string value)
		{
			if (value == null) return null;
			char[] chars = value.ToCharArray(0, value.Length);
			bool nonAscii = false;
			for (int i = chars.Length - 1; i >= 0; i--)
			{
				if (chars[i] >= 'a' && chars[i] <= 'z')
				{
					chars[i] = (char)(chars[i] - 32);
				}
				else if (chars[i] > 127 && chars[i] != 160)
				{
					nonAscii = true;
					break;
				}
			}
			if (nonAscii)
			{
				return value.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			}
			else
				return new string(chars);
		}

		/// <summary>
		/// Both constants must be assignable. They are equal only if both are constant handles with
		/// the same local index, or both are argument loads with the same index.
		/// </summary>
		public static bool AreSameConstant(ExpressionNode first, ExpressionNode second)
		{
			if (!second.IsAssignable || !first.IsAssignable)
				return false;

			if ((first.ValueKind == ValueKind.Local && second.ValueKind == ValueKind.Local && ((ConstantHandle)first).LocalIndex == ((ConstantHandle)second).LocalIndex) ||
			    (first.ValueKind == ValueKind.Argument && second.ValueKind == ValueKind.Argument && ((ArgumentLoad)first).Index == ((ArgumentLoad)second).Index))
				return true;
			return false;
		}

		/// <summary>
		/// Writes a length prefix of 1, 2 or 4 bytes, big-endian. Below 127 it is one plain byte.
		/// Below 16383 it is two bytes with the top bit of the first set. Otherwise it is four
		/// bytes with the top two bits of the first set. Example: 300 becomes 0x81 0x2C, since 300
		/// &gt;&gt; 8 = 1, 1 | 128 = 129, and 300 &amp; 255 = 44.
		/// </summary>
		public static void WriteCompressedLength(System.IO.Stream stream, int length)
		{
			byte[] bytes = new byte[4];
			if (length < 127)
			{
				stream.WriteByte((byte)length);
			}
			else if (length < 16383)
			{
				bytes[0] = (byte)((length >> 8) | 128);
				bytes[1] = (byte)(length & 255);
				stream.Write(bytes, 0, 2);
			}
			else
			{
				// In the four-byte form, lengths at or above 2^30 would collide with the 192
				// marker bits, so callers must stay below that.
				bytes[0] = (byte)((length >> 24) | 192);
				bytes[1] = (byte)((length >> 16) & 255);
				bytes[2] = (byte)((length >> 8) & 255);
				bytes[3] = (byte)(length & 255);
				stream.Write(bytes, 0, 4);
			}
		}

		/// <summary>
		/// Serializes a constant for binary metadata. A null type writes the single byte 255 and
		/// nothing else. Numbers go through BitConverter, so they are written in the host's byte
		/// order.
		/// </summary>
		public static void WriteValue(System.IO.Stream stream, TypeReference type, ConstantValue value)
		{
			if (type == null)
			{
				stream.WriteByte((byte)255);
				return;
			}

			byte[] bytes;
			if (type.IsArray)
			{
				bytes = new byte[4];
				// A null array is written as four 255 bytes, which read as a length of -1. This
				// keeps it apart from an empty array, whose length is 0.
				if (value.AsArray == null)
				{
					bytes[0] = 255;
					bytes[1] = 255;
					bytes[2] = 255;
					bytes[3] = 255;
					stream.Write(bytes, 0, 4);
					return;
				}
				bytes = BitConverter.GetBytes(value.AsArray.Length);
				stream.Write(bytes, 0, 4);
				TypeReference elementType = type.SubType;
				// Elements of the value-type kind carry their own type, so each one is preceded by
				// its type code. If the code cannot be written, or its kind is zero, an exception
				// is thrown. The cast to MemoryStream means this path only works on a
				// MemoryStream.
				if (elementType.TypeCode == ValueTypeKind)
				{
					for (int i = 0; i < value.AsArray.Length; i++)
					{
						if (!ValidatorBase.WriteTypeCode((System.IO.MemoryStream)stream, value.AsArray[i].DeclaredType, value.AsArray[i].Kind))
							throw new System.Exception();
						if (value.AsArray[i].Kind == 0)
							throw new System.Exception();
						WriteValue(stream, value.AsArray[i].DeclaredType, value.AsArray[i]);
					}
				}
				else
				{
					for (int i = 0; i < value.AsArray.Length; i++)
					{
						WriteValue(stream, elementType, value.AsArray[i]);
					}
				}
			}
			else if (type.TypeCode == ArrayKind)
			{
				// The array kind here is written as its element type with the same value, with no
				// length prefix.
				WriteValue(stream, type.SubType, value);
			}
			else
			{
				switch (type.TypeCode)
				{
					case VoidKind:
						stream.WriteByte((byte)255);
						break;

					case Int8Kind:
					case UInt8Kind:
						stream.WriteByte(value.AsByte);
						break;

					case Int16Kind:
					case UInt16Kind:
						bytes = BitConverter.GetBytes(value.AsInt16);
						stream.Write(bytes, 0, 2);
						break;

					case Int32Kind:
					case UInt32Kind:
						bytes = BitConverter.GetBytes(value.AsInt32);
						stream.Write(bytes, 0, 4);
						break;

					case Int64Kind:
					case UInt64Kind:
						bytes = BitConverter.GetBytes(value.AsInt64);
						stream.Write(bytes, 0, 8);
						break;

					case CharKind:
						bytes = BitConverter.GetBytes(value.AsChar);
						stream.Write(bytes, 0, 2);
						break;

					case AnsiStringKind:
						bytes = Encoding.UTF8.GetBytes(value.AsAnsiString);
						WriteCompressedLength(stream, bytes.Length);
						stream.Write(bytes, 0, bytes.Length);
						break;

					case StringKind:
						// A null string is the single byte 255. A non-null string is a compressed
						// UTF-8 byte count followed by the bytes, so an empty string writes a
						// single 0 byte.
						if (value.AsString == null)
							stream.WriteByte((byte)255);
						else
						{
							bytes = Encoding.UTF8.GetBytes(value.AsString);
							WriteCompressedLength(stream, bytes.Length);
							stream.Write(bytes, 0, bytes.Length);
						}
						break;

					case Float32Kind:
						bytes = BitConverter.GetBytes(value.AsSingle);
						stream.Write(bytes, 0, 4);
						break;

					case Float64Kind:
						bytes = BitConverter.GetBytes(value.AsDouble);
						stream.Write(bytes, 0, 8);
						break;

					case BooleanKind:
						if (value.AsBoolean)
							stream.WriteByte((byte)1);
						else
							stream.WriteByte((byte)0);
						break;

					// Any kind not listed, such as pointers, has no encoding, and the throw aborts
					// the write.
					default:
						throw new System.Exception();
				}
			}
		}
	}
}
