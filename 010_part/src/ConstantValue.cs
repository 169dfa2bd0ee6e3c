/*
 * Holds one tagged constant: an integer kind code, a boxed value whose runtime type must match
 * that code, and an optional declared TypeReference. The typed As* properties read the value by
 * converting from whatever type is stored. They write it either by converting into the current
 * kind or, when ReplaceOnAssign is set, by replacing the kind outright. Comparisons pick a working
 * kind with CommonKind, and arithmetic uses the destination's kind; both operands then go through
 * that kind's As* getters, so these operations share one set of conversion rules. Unsupported
 * combinations raise EvaluationException with "Type Mismatch".
 */
using System;

namespace CoreModel;

public partial class ConstantValue
{
	private const string TypeMismatchMessage = "Type Mismatch";

	/// <summary>
	/// Boxed payload. Its runtime type must be the one SetVarType gives the current kind: byte for
	/// 4, int for 7, long for 9, 15 and 203, ulong for 10 and 16, string for 13 and 201,
	/// ConstantValue[] for 202, BitSetBuilder for 204. Getters unbox with exact casts, and a
	/// mismatched box throws InvalidCastException.
	/// </summary>
	private object data;

	/// <summary>
	/// Kind code that decides how data is read and written; 0 means no value. The typed setters and
	/// the Value setter write this field directly, while the Kind property goes through SetVarType,
	/// which also resets data.
	/// </summary>
	private int kind;

	/// <summary>
	/// When true, each typed setter replaces both kind and data with its own type instead of
	/// converting into the existing kind.
	/// </summary>
	private bool replaceOnAssign;

	private bool isFrozen;

	/// <summary>
	/// Declared type, set by the constructors, DeclaredType and CopyFrom. The Value setter checks
	/// it to treat arrays and enums specially.
	/// </summary>
	private TypeReference typeInfo;

	public object Value
	{
		get
		{
			// Returns the payload as stored, so a kind 203 value comes back as a boxed long.
			return data;
		}
		set
		{
			// The kind is inferred from the assigned object and written to the field directly, so
			// data is not reset by SetVarType.
			data = value;
			// For an array-typed declaration, the kind is left unchanged and data takes the
			// assigned object as it is.
			if (typeInfo != null && typeInfo.IsArray)
			{
				return;
			}
			// For an enum-typed declaration the value ends up as a long under kind 203; for
			// example, a member whose underlying value is 3 is stored as 3L.
			if (typeInfo != null && typeInfo.IsEnum && data != null)
			{
				TypeReference savedType = typeInfo;
				this.Kind = 203;
				typeInfo = savedType;
				// Changing the kind resets data, so the value assigned is converted.
				AsInt64 = Convert.ToInt64(value);
				return;
			}
			if (data == null)
			{
				kind = 0;
				return;
			}
			// The TypeCode of the boxed value chooses the kind: a boxed int gives 7 and a string
			// gives 13. Decimal, DateTime, object and any other unlisted type code throw
			// EvaluationException.
			switch (Type.GetTypeCode(value.GetType()))
			{
			case TypeCode.Boolean:
				kind = 1;
				return;
			case TypeCode.Byte:
				kind = 4;
				return;
			case TypeCode.Char:
				kind = 2;
				return;
			case TypeCode.Double:
				kind = 12;
				return;
			case TypeCode.Int16:
				kind = 5;
				return;
			case TypeCode.Int32:
				kind = 7;
				return;
			case TypeCode.Int64:
				kind = 9;
				return;
			case TypeCode.SByte:
				kind = 3;
				return;
			case TypeCode.Single:
				kind = 11;
				return;
			case TypeCode.String:
				kind = 13;
				return;
			case TypeCode.UInt16:
				kind = 6;
				return;
			case TypeCode.UInt32:
				kind = 8;
				return;
			case TypeCode.UInt64:
				kind = 10;
				return;
			default:
				throw new EvaluationException("Unknown object type: " + value.GetType());
			}
		}
	}

	public bool IsFrozen
	{
		get
		{
			return isFrozen;
		}
		set
		{
			isFrozen = value;
		}
	}

	/// <summary>
	/// Builds a value of the given declared type and pushes the source's value into it through the
	/// typed setter that matches the source kind. The new object has ReplaceOnAssign false, so that
	/// setter converts into the kind the type chose. For example, a kind 7 source holding 5, cloned
	/// to a type whose code is 12, becomes the double 5.0. A pairing the setter refuses throws. A
	/// source kind not listed, such as 204, yields null.
	/// </summary>
	public static ConstantValue CloneAs(ConstantValue source, TypeReference type)
	{
		ConstantValue copy = new ConstantValue(type);
		switch (source.Kind)
		{
		case 201:
			copy.AsAnsiString = source.AsAnsiString;
			break;
		case 4:
			copy.AsByte = source.AsByte;
			break;
		case 3:
			copy.AsSByte = source.AsSByte;
			break;
		case 6:
			copy.AsUInt16 = source.AsUInt16;
			break;
		case 5:
			copy.AsInt16 = source.AsInt16;
			break;
		case 8:
			copy.AsUInt32 = source.AsUInt32;
			break;
		case 7:
			copy.AsInt32 = source.AsInt32;
			break;
		// Kinds 10 and 16 both store ulong, so they share a branch; 9, 15 and 203 likewise share
		// the long branch.
		case 10:
		case 16:
			copy.AsUInt64 = source.AsUInt64;
			break;
		case 9:
		case 15:
		case 203:
			copy.AsInt64 = source.AsInt64;
			break;
		case 11:
			copy.AsSingle = source.AsSingle;
			break;
		case 12:
			copy.AsDouble = source.AsDouble;
			break;
		case 13:
			copy.AsString = source.AsString;
			break;
		case 2:
			copy.AsChar = source.AsChar;
			break;
		case 1:
			copy.AsBoolean = source.AsBoolean;
			break;
		case 202:
			copy.AsArray = source.AsArray;
			break;
		// A source with no value leaves the copy at the default its type gave it.
		case 0:
			break;
		default:
			return null;
		}
		return copy;
	}

	/// <summary>
	/// Starts from an empty value with kind 0 and no type, then fills it through CopyFrom. Arrays
	/// are therefore duplicated element by element, and strings and BitSetBuilder values are
	/// recreated. ReplaceOnAssign and IsFrozen are not carried over.
	/// </summary>
	public ConstantValue Duplicate()
	{
		ConstantValue copy = new ConstantValue();
		copy.CopyFrom(this);
		return copy;
	}

	public ConstantValue(TypeReference type)
	{
		// Kind and a default payload both come from the type; see AssignType.
		AssignType(type);
	}

	public ConstantValue(TypeReference type, bool value)
	{
		// AssignType runs first so that kind reflects the type. The Boolean assignment then
		// succeeds only when that kind is 1, since ReplaceOnAssign is still false.
		AssignType(type);
		AsBoolean = value;
	}

	public ConstantValue(TypeReference type, int value)
	{
		AssignType(type);
		// The int is converted into the type's kind by the AsInt32 setter: 5 becomes 5L for kind 9
		// or 5.0 for kind 12. A kind it cannot hold, such as 13, throws.
		AsInt32 = value;
	}

	/// <summary>
	/// Leaves kind 0 with null data and no declared type, the starting point Duplicate fills
	/// through CopyFrom.
	/// </summary>
	public ConstantValue()
	{
	}

	/// <summary>
	/// Records the type and derives the kind from it: 0 for no type, 202 for arrays, and otherwise
	/// the type's own TypeCode. The change goes through the Kind setter, so data resets to the new
	/// kind's default unless the kind is unchanged, in which case the old value stays.
	/// </summary>
	private void AssignType(TypeReference type)
	{
		typeInfo = type;
		if (typeInfo == null)
		{
			this.Kind = 0;
		}
		else if (typeInfo.IsArray)
		{
			this.Kind = 202;
		}
		else
		{
			this.Kind = typeInfo.TypeCode;
		}
	}

	public TypeReference DeclaredType
	{
		get
		{
			return typeInfo;
		}
		set
		{
			// Setting a declared type re-derives the kind and may reset the stored value.
			AssignType(value);
		}
	}

	public bool ReplaceOnAssign
	{
		get
		{
			return replaceOnAssign;
		}
		set
		{
			replaceOnAssign = value;
		}
	}

	public bool IsIntegral
	{
		get
		{
			// These three flags classify only the current kind code through Helpers; the stored
			// value is not consulted.
			return Helpers.IsIntegerKind(kind);
		}
	}

	public bool IsSigned
	{
		get
		{
			return Helpers.IsSignedKind(kind);
		}
	}

	public bool IsFloatingPoint
	{
		get
		{
			return Helpers.IsFloatKind(kind);
		}
	}

	public int Kind
	{
		get
		{
			return kind;
		}
		set
		{
			// Writing a different kind resets data to that kind's default, writing the same kind
			// keeps the value, and unknown codes throw.
			SetVarType(value);
		}
	}

	public string AsAnsiString
	{
		get
		{
			// Kind 201 also holds a string, but only this property reads or writes it; AsString's
			// getter and CopyFrom both reject kind 201.
			if (kind != 201)
			{
				throw new EvaluationException("Type Mismatch");
			}
			return (string)this.data;
		}
		set
		{
			if (ReplaceOnAssign)
			{
				kind = 201;
				data = value;
			}
			else if (kind != 201)
			{
				throw new EvaluationException("Type Mismatch");
			}
			else
			{
				data = value;
			}
		}
	}

	public ConstantValue[] AsArray
	{
		get
		{
			if (kind != 202)
			{
				throw new EvaluationException("Type Mismatch");
			}
			// Returns the stored array itself, so callers that edit its elements change this
			// value.
			return (ConstantValue[])this.data;
		}
		set
		{
			// Unlike the scalar setters, the replace path here also copies the elements.
			if (ReplaceOnAssign)
			{
				kind = 202;
			}
			else if (kind != 202)
			{
				throw new EvaluationException("Type Mismatch");
			}
			// Stores fresh duplicates of every element, so later changes to the caller's elements
			// do not reach this value. Each element must be non-null, since each one is
			// duplicated.
			ConstantValue[] items = new ConstantValue[value.Length];
			for (int i = 0; i < items.Length; i++)
			{
				items[i] = value[i].Duplicate();
			}
			data = items;
		}
	}

	public bool AsBoolean
	{
		get
		{
			// Reading and writing both need kind 1 unless ReplaceOnAssign is set. The numeric
			// getters elsewhere read a Boolean as 1 or 0.
			if (kind != 1)
			{
				throw new EvaluationException("Type Mismatch");
			}
			return (bool)this.data;
		}
		set
		{
			if (ReplaceOnAssign)
			{
				kind = 1;
				data = value;
			}
			else if (kind != 1)
			{
				throw new EvaluationException("Type Mismatch");
			}
			else
			{
				data = value;
			}
		}
	}

	public byte AsByte
	{
		get
		{
			// Each case unboxes data as the exact type stored for its kind, then narrows with an
			// ordinary cast, which in the default unchecked context wraps instead of throwing.
			// Kind 7 holding 300 reads as 44, and kind 3 holding -1 reads as 255. Char, floating,
			// string and other kinds throw.
			int current = kind;
			byte result;
			switch (current)
			{
			default:
				// Kind 203 is read here rather than with 9 and 15, but it yields the same
				// long-based result.
				if (current != 203)
				{
					throw new EvaluationException("Type Mismatch");
				}
				result = (byte)(long)this.data;
				break;
			case 9:
			case 15:
				result = (byte)(long)this.data;
				break;
			case 10:
			case 16:
				result = (byte)(ulong)this.data;
				break;
			case 7:
				result = (byte)(int)this.data;
				break;
			case 8:
				result = (byte)(uint)this.data;
				break;
			case 5:
				result = (byte)(short)this.data;
				break;
			case 6:
				result = (byte)(ushort)this.data;
				break;
			case 3:
				result = (byte)(sbyte)this.data;
				break;
			case 1:
				result = ((!(bool)this.data) ? ((byte)0) : ((byte)1));
				break;
			case 4:
				result = (byte)this.data;
				break;
			}
			return result;
		}
		set
		{
			// Without ReplaceOnAssign, the byte is widened or cast into whatever type the current
			// kind stores; for example, 200 written into kind 3 is stored as -56. Boolean, char
			// and string kinds throw.
			if (ReplaceOnAssign)
			{
				kind = 4;
				data = value;
				return;
			}
			switch (kind)
			{
			case 9:
			case 15:
			case 203:
				data = (long)value;
				break;
			case 10:
			case 16:
				data = (ulong)value;
				break;
			case 7:
				data = (int)value;
				break;
			case 8:
				data = (uint)value;
				break;
			case 5:
				data = (short)value;
				break;
			case 6:
				data = (ushort)value;
				break;
			case 3:
				data = (sbyte)value;
				break;
			case 4:
				data = value;
				break;
			case 11:
				data = (float)value;
				break;
			case 12:
				data = (double)value;
				break;
			default:
				throw new EvaluationException("Type Mismatch");
			}
		}
	}

	public sbyte AsSByte
	{
		get
		{
			// Same scheme as AsByte: kind 4 holding 200 reads as -56, and kind 7 holding 300 reads
			// as 44.
			int current = kind;
			sbyte result;
			switch (current)
			{
			default:
				if (current != 203)
				{
					throw new EvaluationException("Type Mismatch");
				}
				result = (sbyte)(long)this.data;
				break;
			case 9:
			case 15:
				result = (sbyte)(long)this.data;
				break;
			case 10:
			case 16:
				result = (sbyte)(ulong)this.data;
				break;
			case 7:
				result = (sbyte)(int)this.data;
				break;
			case 8:
				result = (sbyte)(uint)this.data;
				break;
			case 5:
				result = (sbyte)(short)this.data;
				break;
			case 6:
				result = (sbyte)(ushort)this.data;
				break;
			case 3:
				result = (sbyte)this.data;
				break;
			case 4:
				result = (sbyte)(byte)this.data;
				break;
			case 1:
				result = (sbyte)(((bool)this.data) ? 1 : 0);
				break;
			}
			return result;
		}
		set
		{
			// Negative values sign-extend into wider signed kinds but wrap in unsigned ones, so -1
			// is stored as 65535 in kind 6 and as -1L in kind 9.
			if (ReplaceOnAssign)
			{
				kind = 3;
				data = value;
				return;
			}
			switch (kind)
			{
			case 9:
			case 15:
			case 203:
				data = (long)value;
				break;
			case 10:
			case 16:
				data = (ulong)value;
				break;
			case 7:
				data = (int)value;
				break;
			case 8:
				data = (uint)value;
				break;
			case 5:
				data = (short)value;
				break;
			case 6:
				data = (ushort)value;
				break;
			case 3:
				data = value;
				break;
			case 4:
				data = (byte)value;
				break;
			case 11:
				data = (float)value;
				break;
			case 12:
				data = (double)value;
				break;
			default:
				throw new EvaluationException("Type Mismatch");
			}
		}
	}

	public ushort AsUInt16
	{
		get
		{
			// Negative sources wrap: kind 3 holding -1 reads as 65535, and kind 7 holding 70000
			// reads as 4464.
			int current = kind;
			ushort result;
			switch (current)
			{
			default:
				if (current != 203)
				{
					throw new EvaluationException("Type Mismatch");
				}
				result = (ushort)(long)this.data;
				break;
			case 9:
			case 15:
				result = (ushort)(long)this.data;
				break;
			case 10:
			case 16:
				result = (ushort)(ulong)this.data;
				break;
			case 7:
				result = (ushort)(int)this.data;
				break;
			case 8:
				result = (ushort)(uint)this.data;
				break;
			case 5:
				result = (ushort)(short)this.data;
				break;
			case 6:
				result = (ushort)this.data;
				break;
			case 3:
				result = (ushort)(sbyte)this.data;
				break;
			case 4:
				result = (byte)this.data;
				break;
			case 1:
				result = (ushort)(((bool)this.data) ? 1 : 0);
				break;
			}
			return result;
		}
		set
		{
			// A value above 32767 wraps when written into kind 5; for example, 40000 is stored as
			// -25536.
			if (ReplaceOnAssign)
			{
				kind = 6;
				data = value;
				return;
			}
			switch (kind)
			{
			case 9:
			case 15:
			case 203:
				data = (long)value;
				break;
			case 10:
			case 16:
				data = (ulong)value;
				break;
			case 7:
				data = (int)value;
				break;
			case 8:
				data = (uint)value;
				break;
			case 5:
				data = (short)value;
				break;
			case 6:
				data = value;
				break;
			case 3:
				data = (sbyte)value;
				break;
			case 4:
				data = (byte)value;
				break;
			case 11:
				data = (float)value;
				break;
			case 12:
				data = (double)value;
				break;
			default:
				throw new EvaluationException("Type Mismatch");
			}
		}
	}

	public short AsInt16
	{
		get
		{
			// Kind 6 holding 40000 reads as -25536, while kinds 3 and 4 widen without loss.
			int current = kind;
			short result;
			switch (current)
			{
			default:
				if (current != 203)
				{
					throw new EvaluationException("Type Mismatch");
				}
				result = (short)(long)this.data;
				break;
			case 9:
			case 15:
				result = (short)(long)this.data;
				break;
			case 10:
			case 16:
				result = (short)(ulong)this.data;
				break;
			case 7:
				result = (short)(int)this.data;
				break;
			case 8:
				result = (short)(uint)this.data;
				break;
			case 5:
				result = (short)this.data;
				break;
			case 6:
				result = (short)(ushort)this.data;
				break;
			case 3:
				result = (sbyte)this.data;
				break;
			case 4:
				result = (byte)this.data;
				break;
			case 1:
				result = (short)(((bool)this.data) ? 1 : 0);
				break;
			}
			return result;
		}
		set
		{
			// A negative short wraps in unsigned kinds; for example, -2 written into kind 4 is
			// stored as 254.
			if (ReplaceOnAssign)
			{
				kind = 5;
				data = value;
				return;
			}
			switch (kind)
			{
			case 9:
			case 15:
			case 203:
				data = (long)value;
				break;
			case 10:
			case 16:
				data = (ulong)value;
				break;
			case 7:
				data = (int)value;
				break;
			case 8:
				data = (uint)value;
				break;
			case 5:
				data = value;
				break;
			case 6:
				data = (ushort)value;
				break;
			case 3:
				data = (sbyte)value;
				break;
			case 4:
				data = (byte)value;
				break;
			case 11:
				data = (float)value;
				break;
			case 12:
				data = (double)value;
				break;
			default:
				throw new EvaluationException("Type Mismatch");
			}
		}
	}

	public uint AsUInt32
	{
		get
		{
			uint result;
			// Kind 203 shares the long branch here instead of going through the default test, with
			// the same result. Negative sources wrap, so kind 7 holding -1 reads as 4294967295.
			switch (kind)
			{
			default:
				throw new EvaluationException("Type Mismatch");
			case 10:
			case 16:
				result = (uint)(ulong)this.data;
				break;
			case 9:
			case 15:
			case 203:
				result = (uint)(long)this.data;
				break;
			case 7:
				result = (uint)(int)this.data;
				break;
			case 8:
				result = (uint)this.data;
				break;
			case 5:
				result = (uint)(short)this.data;
				break;
			case 6:
				result = (ushort)this.data;
				break;
			case 3:
				result = (uint)(sbyte)this.data;
				break;
			case 4:
				result = (byte)this.data;
				break;
			case 1:
				result = (((bool)this.data) ? 1u : 0u);
				break;
			}
			return result;
		}
		set
		{
			// Large values wrap in signed kinds; for example, 3000000000 written into kind 7 is
			// stored as -1294967296.
			if (ReplaceOnAssign)
			{
				kind = 8;
				data = value;
				return;
			}
			switch (kind)
			{
			case 9:
			case 15:
			case 203:
				data = (long)value;
				break;
			case 10:
			case 16:
				data = (ulong)value;
				break;
			case 7:
				data = (int)value;
				break;
			case 8:
				data = value;
				break;
			case 5:
				data = (short)value;
				break;
			case 6:
				data = (ushort)value;
				break;
			case 3:
				data = (sbyte)value;
				break;
			case 4:
				data = (byte)value;
				break;
			case 11:
				data = (float)value;
				break;
			case 12:
				data = (double)value;
				break;
			default:
				throw new EvaluationException("Type Mismatch");
			}
		}
	}

	public int AsInt32
	{
		get
		{
			// Besides every integer kind and Boolean, this getter reads a char as its code, so 'A'
			// reads as 65. Kind 8 holding 4294967295 reads as -1.
			int current = kind;
			int result;
			switch (current)
			{
			default:
				if (current != 203)
				{
					throw new EvaluationException("Type Mismatch");
				}
				result = (int)(long)this.data;
				break;
			case 9:
			case 15:
				result = (int)(long)this.data;
				break;
			case 10:
			case 16:
				result = (int)(ulong)this.data;
				break;
			case 7:
				result = (int)this.data;
				break;
			case 8:
				result = (int)(uint)this.data;
				break;
			case 5:
				result = (short)this.data;
				break;
			case 6:
				result = (ushort)this.data;
				break;
			case 3:
				result = (sbyte)this.data;
				break;
			case 4:
				result = (byte)this.data;
				break;
			case 2:
				result = (char)this.data;
				break;
			case 1:
				result = (((bool)this.data) ? 1 : 0);
				break;
			}
			return result;
		}
		set
		{
			// Unlike the other integer setters, this one also writes into kind 2, storing the int
			// as a character code: 66 becomes 'B', and values outside 0 to 65535 wrap.
			if (ReplaceOnAssign)
			{
				kind = 7;
				data = value;
				return;
			}
			switch (kind)
			{
			case 11:
				data = (float)value;
				break;
			case 12:
				data = (double)value;
				break;
			default:
				throw new EvaluationException("Type Mismatch");
			case 9:
			case 15:
			case 203:
				data = (long)value;
				break;
			case 10:
			case 16:
				data = (ulong)value;
				break;
			case 7:
				data = value;
				break;
			case 8:
				data = (uint)value;
				break;
			case 5:
				data = (short)value;
				break;
			case 6:
				data = (ushort)value;
				break;
			case 2:
				data = (char)value;
				break;
			case 3:
				data = (sbyte)value;
				break;
			case 4:
				data = (byte)value;
				break;
			}
		}
	}

	public float AsSingle
	{
		get
		{
			// Reads any integer or floating kind as a float. A double is narrowed with rounding,
			// and 64-bit integers beyond 2^24 can lose low digits. Boolean, char and string throw.
			float result;
			switch (kind)
			{
			default:
				throw new EvaluationException("Type Mismatch");
			case 11:
				result = (float)this.data;
				break;
			case 12:
				result = (float)(double)this.data;
				break;
			case 9:
			case 15:
			case 203:
				result = (long)this.data;
				break;
			case 10:
			case 16:
				result = (ulong)this.data;
				break;
			case 7:
				result = (int)this.data;
				break;
			case 8:
				result = (uint)this.data;
				break;
			case 5:
				result = (short)this.data;
				break;
			case 6:
				result = (ushort)this.data;
				break;
			case 3:
				result = (sbyte)this.data;
				break;
			case 4:
				result = (byte)this.data;
				break;
			}
			return result;
		}
		set
		{
			// Only floating kinds accept a float here, and writing into kind 12 widens it to
			// double. Integer kinds throw rather than truncate.
			if (ReplaceOnAssign)
			{
				kind = 11;
				data = value;
				return;
			}
			switch (kind)
			{
			default:
				throw new EvaluationException("Type Mismatch");
			case 11:
				data = (float)value;
				break;
			case 12:
				data = (double)value;
				break;
			}
		}
	}

	public double AsDouble
	{
		get
		{
			// Reads every integer kind and both floating kinds as a double; Boolean and char are
			// not accepted.
			double result;
			switch (kind)
			{
			default:
				throw new EvaluationException("Type Mismatch");
			case 12:
				result = (double)this.data;
				break;
			case 11:
				result = (float)this.data;
				break;
			case 9:
			case 15:
			case 203:
				result = (long)this.data;
				break;
			case 10:
			case 16:
				result = (ulong)this.data;
				break;
			case 7:
				result = (int)this.data;
				break;
			case 8:
				result = (uint)this.data;
				break;
			case 5:
				result = (short)this.data;
				break;
			case 6:
				result = (ushort)this.data;
				break;
			case 3:
				result = (sbyte)this.data;
				break;
			case 4:
				result = (byte)this.data;
				break;
			}
			return result;
		}
		set
		{
			// Writing into kind 11 narrows the double to the nearest float, and integer kinds
			// throw.
			if (ReplaceOnAssign)
			{
				kind = 12;
				data = value;
				return;
			}
			switch (kind)
			{
			default:
				throw new EvaluationException("Type Mismatch");
			case 11:
				data = (float)value;
				break;
			case 12:
				data = value;
				break;
			}
		}
	}

	public string AsString
	{
		get
		{
			// Kind 0 reads as null, and kind 2 reads as a one-character string, which lets a char
			// take part in string concatenation and comparison. Every other kind, 201 included,
			// throws.
			switch (kind)
			{
			default:
				throw new EvaluationException("Type Mismatch");
			case 0:
				return null;
			case 13:
				return (string)this.data;
			case 2:
				return new string((char)this.data, 1);
			}
		}
		set
		{
			// Without ReplaceOnAssign, only kind 13 accepts a string; numbers are never parsed
			// from or formatted into it.
			if (ReplaceOnAssign)
			{
				kind = 13;
				data = value;
			}
			else if (kind != 13)
			{
				throw new EvaluationException("Type Mismatch");
			}
			data = value;
		}
	}

	public long AsInt64
	{
		get
		{
			// Reads every integer kind plus char and Boolean. Kind 10 or 16 values above
			// long.MaxValue wrap negative, so 18446744073709551615 reads as -1. The char path uses
			// checked conversions that cannot overflow, since a char is at most 65535.
			long result;
			switch (kind)
			{
			default:
				throw new EvaluationException("Type Mismatch");
			case 2:
				result = checked((long)(ulong)(char)this.data);
				break;
			case 9:
			case 15:
			case 203:
				result = (long)this.data;
				break;
			case 10:
			case 16:
				result = (long)(ulong)this.data;
				break;
			case 7:
				result = (int)this.data;
				break;
			case 8:
				result = (uint)this.data;
				break;
			case 5:
				result = (short)this.data;
				break;
			case 6:
				result = (ushort)this.data;
				break;
			case 3:
				result = (sbyte)this.data;
				break;
			case 4:
				result = (byte)this.data;
				break;
			case 1:
				result = (((bool)this.data) ? 1 : 0);
				break;
			}
			return result;
		}
		set
		{
			// Kinds 9, 15 and 203 take the long unchanged, and the Value setter relies on this to
			// store enum values once the kind is 203. Narrower kinds keep only the low bits, so
			// 4294967297 written into kind 7 is stored as 1.
			if (ReplaceOnAssign)
			{
				kind = 9;
				data = value;
				return;
			}
			switch (kind)
			{
			default:
				throw new EvaluationException("Type Mismatch");
			case 11:
				data = (float)value;
				break;
			case 12:
				data = (double)value;
				break;
			case 9:
			case 15:
			case 203:
				data = value;
				break;
			case 10:
			case 16:
				data = (ulong)value;
				break;
			case 7:
				data = (int)value;
				break;
			case 8:
				data = (uint)value;
				break;
			case 5:
				data = (short)value;
				break;
			case 6:
				data = (ushort)value;
				break;
			case 3:
				data = (sbyte)value;
				break;
			case 4:
				data = (byte)value;
				break;
			}
		}
	}

	public ulong AsUInt64
	{
		get
		{
			// Signed sources wrap, so kind 9 holding -1 reads as 18446744073709551615.
			int current = kind;
			ulong result;
			switch (current)
			{
			default:
				if (current != 203)
				{
					throw new EvaluationException("Type Mismatch");
				}
				result = (ulong)(long)this.data;
				break;
			case 9:
			case 15:
				result = (ulong)(long)this.data;
				break;
			case 10:
			case 16:
				result = (ulong)this.data;
				break;
			case 7:
				result = (ulong)(int)this.data;
				break;
			case 8:
				result = (uint)this.data;
				break;
			case 5:
				result = (ulong)(short)this.data;
				break;
			case 6:
				result = (ushort)this.data;
				break;
			case 3:
				result = (ulong)(sbyte)this.data;
				break;
			case 4:
				result = (byte)this.data;
				break;
			case 1:
				result = (((bool)this.data) ? 1uL : 0uL);
				break;
			}
			return result;
		}
		set
		{
			// Unlike AsInt64, this setter refuses floating kinds. Kind 203 reaches the default
			// branch and is stored as a long, so 18446744073709551615 becomes -1L. Codes 13, 14,
			// 17 and 18 throw like any other non-integer kind.
			if (ReplaceOnAssign)
			{
				kind = 10;
				data = value;
				return;
			}
			int current = kind;
			switch (current)
			{
			case 9:
			case 15:
				data = (long)value;
				break;
			case 10:
			case 16:
				data = value;
				break;
			case 7:
				data = (int)value;
				break;
			case 8:
				data = (uint)value;
				break;
			case 5:
				data = (short)value;
				break;
			case 6:
				data = (ushort)value;
				break;
			case 3:
				data = (sbyte)value;
				break;
			case 4:
				data = (byte)value;
				break;
			case 11:
			case 12:
				throw new EvaluationException("Type Mismatch");
			default:
				if (current != 203)
				{
					throw new EvaluationException("Type Mismatch");
				}
				data = (long)value;
				break;
			case 13:
			case 14:
			case 17:
			case 18:
				throw new EvaluationException("Type Mismatch");
			}
		}
	}

	public char AsChar
	{
		get
		{
			// Reading needs kind 2 exactly. Writing also works into kind 13 by storing a
			// one-character string, so 'x' becomes "x".
			if (kind != 2)
			{
				throw new EvaluationException("Type Mismatch");
			}
			return (char)this.data;
		}
		set
		{
			if (ReplaceOnAssign)
			{
				kind = 2;
				data = value;
				return;
			}
			switch (kind)
			{
			default:
				throw new EvaluationException("Type Mismatch");
			case 2:
				data = value;
				break;
			case 13:
				data = new string(value, 1);
				break;
			}
		}
	}

	public BitSetBuilder AsDecimal
	{
		get
		{
			// Kind 204 stores a BitSetBuilder. The getter returns the stored instance itself,
			// while the setter stores a new BitSetBuilder built from the one given.
			if (kind != 204)
			{
				throw new EvaluationException("Type Mismatch");
			}
			return (BitSetBuilder)this.data;
		}
		set
		{
			if (ReplaceOnAssign)
			{
				kind = 204;
				data = new BitSetBuilder(value);
			}
			else if (kind != 204)
			{
				throw new EvaluationException("Type Mismatch");
			}
			else
			{
				data = new BitSetBuilder(value);
			}
		}
	}

	public int GetArrayLength()
	{
		// Requires kind 202, and the count includes any null slots left by Redim.
		if (kind != 202)
		{
			throw new EvaluationException("Type Mismatch");
		}
		return ((ConstantValue[])this.data).Length;
	}

	public void Redim(int newLength)
	{
		if (kind != 202)
		{
			throw new EvaluationException("Type Mismatch");
		}
		// Replaces the array with one of newLength slots and copies the first min(old, new)
		// element references without duplicating them. Growing from 3 to 5 copies 3 elements and
		// leaves slots 3 and 4 null; shrinking to 2 drops the last element. A negative newLength
		// makes the allocation throw OverflowException.
		ConstantValue[] items = new ConstantValue[newLength];
		Array.Copy((Array)this.data, 0, (Array)items, 0, (newLength <= GetArrayLength()) ? newLength : GetArrayLength());
		data = items;
	}

	protected internal void SetVarType(int newKind)
	{
		// Switches to a new kind and resets data to that kind's starting value. That value is zero
		// of the stored numeric type, true for Boolean, a space for char, an empty string for 13
		// and 201, or an empty array for 202. Requesting the current kind returns early and keeps
		// data. Kind 204 is accepted but leaves data untouched, and unlisted codes throw before
		// the kind changes.
		if (kind == newKind)
		{
			return;
		}
		int requested = newKind;
		switch (requested)
		{
		default:
			throw new EvaluationException("Type Mismatch");
		case 0:
			data = null;
			break;
		case 1:
			data = true;
			break;
		case 4:
			data = (byte)0;
			break;
		case 3:
			data = (sbyte)0;
			break;
		case 6:
			data = (ushort)0;
			break;
		case 5:
			data = (short)0;
			break;
		case 8:
			data = 0u;
			break;
		case 7:
			data = 0;
			break;
		case 10:
		case 16:
			data = 0uL;
			break;
		case 9:
		case 15:
		case 203:
			data = 0L;
			break;
		case 11:
			data = 0f;
			break;
		case 12:
			data = 0.0;
			break;
		case 2:
			data = ' ';
			break;
		case 13:
		case 201:
			data = "";
			break;
		case 202:
			data = new ConstantValue[0];
			break;
		case 204:
			break;
		}
		kind = newKind;
	}

	public void AssignValue(ConstantValue source)
	{
		// Writes the source's value into this one through the typed setter for the source kind.
		// Without ReplaceOnAssign it converts into this value's kind; for example, a kind 4 source
		// holding 7 written into a kind 12 target stores 7.0. With ReplaceOnAssign, the target
		// takes the source kind instead. Source kinds 0 and 201 throw. Strings, BitSetBuilder
		// values and arrays are copied, not shared.
		switch (source.Kind)
		{
		case 4:
			AsByte = (byte)source.data;
			break;
		case 3:
			AsSByte = (sbyte)source.data;
			break;
		case 6:
			AsUInt16 = (ushort)source.data;
			break;
		case 5:
			AsInt16 = (short)source.data;
			break;
		case 8:
			AsUInt32 = (uint)source.data;
			break;
		case 7:
			AsInt32 = (int)source.data;
			break;
		case 10:
		case 16:
			AsUInt64 = (ulong)source.data;
			break;
		case 9:
		case 15:
		case 203:
			AsInt64 = (long)source.data;
			break;
		case 11:
			AsSingle = (float)source.data;
			break;
		case 12:
			AsDouble = (double)source.data;
			break;
		case 13:
			AsString = string.Copy((string)source.data);
			break;
		case 2:
			AsChar = (char)source.data;
			break;
		case 204:
			AsDecimal = new BitSetBuilder((BitSetBuilder)source.data);
			break;
		case 1:
			AsBoolean = (bool)source.data;
			break;
		case 202:
			AsArray = source.AsArray;
			break;
		default:
			throw new EvaluationException("Type Mismatch");
		}
	}

	public void CopyFrom(ConstantValue source)
	{
		// A null source clears both the declared type and the value, leaving kind 0.
		if (source == null)
		{
			typeInfo = null;
			this.Kind = 0;
			return;
		}
		// The kind field is set before the switch, so the array branch's Kind assignment is a
		// no-op and AsArray's setter passes its kind check. That setter then duplicates each
		// element. Kinds not listed, 201 among them, throw.
		kind = source.Kind;
		switch (source.Kind)
		{
		case 0:
			data = null;
			break;
		case 4:
			data = (byte)source.data;
			break;
		case 3:
			data = (sbyte)source.data;
			break;
		case 6:
			data = (ushort)source.data;
			break;
		case 5:
			data = (short)source.data;
			break;
		case 8:
			data = (uint)source.data;
			break;
		case 7:
			data = (int)source.data;
			break;
		case 10:
		case 16:
			data = (ulong)source.data;
			break;
		case 9:
		case 15:
		case 203:
			data = (long)source.data;
			break;
		case 11:
			data = (float)source.data;
			break;
		case 12:
			data = (double)source.data;
			break;
		case 13:
			data = string.Copy((string)source.data);
			break;
		case 2:
			data = (char)source.data;
			break;
		case 204:
			data = new BitSetBuilder((BitSetBuilder)source.data);
			break;
		case 1:
			data = (bool)source.data;
			break;
		case 202:
			this.Kind = 202;
			AsArray = source.AsArray;
			break;
		default:
			throw new EvaluationException("Type Mismatch");
		}
		// The declared type is shared by reference with the source, not copied.
		kind = source.kind;
		if (source.typeInfo != null)
		{
			typeInfo = source.typeInfo;
		}
		else
		{
			typeInfo = null;
		}
	}

	public bool IsEqual(ConstantValue other)
	{
		bool result;
		// Both operands are read through the getters of their common kind, so mixed kinds compare
		// by value. A kind 4 holding 200 against a kind 3 holding -1 compares as short 200 against
		// -1, which is unequal. Strings compare ordinally with ==, a char equals the one-character
		// string that holds it, and two kind 0 values are equal.
		switch (CommonKind(this.Kind, other.Kind))
		{
		default:
			throw new EvaluationException("Type Mismatch");
		case 4:
			result = this.AsByte == other.AsByte;
			break;
		case 3:
			result = this.AsSByte == other.AsSByte;
			break;
		case 6:
			result = this.AsUInt16 == other.AsUInt16;
			break;
		case 5:
			result = this.AsInt16 == other.AsInt16;
			break;
		case 8:
			result = this.AsUInt32 == other.AsUInt32;
			break;
		case 7:
			result = this.AsInt32 == other.AsInt32;
			break;
		case 10:
		case 16:
			result = this.AsUInt64 == other.AsUInt64;
			break;
		case 9:
		case 15:
		case 203:
			result = this.AsInt64 == other.AsInt64;
			break;
		case 11:
			result = this.AsSingle == other.AsSingle;
			break;
		case 12:
			result = this.AsDouble == other.AsDouble;
			break;
		case 204:
			result = this.AsDecimal == other.AsDecimal;
			break;
		case 2:
			result = this.AsChar == other.AsChar;
			break;
		case 13:
			result = this.AsString == other.AsString;
			break;
		case 1:
			result = this.AsBoolean == other.AsBoolean;
			break;
		case 0:
			result = true;
			break;
		}
		return result;
	}

	public bool IsNotEqual(ConstantValue other)
	{
		// Computes equality as IsEqual does and negates it, with two differences. Strings compare
		// using the invariant culture rather than ordinally, and a pair of kind 0 values has no
		// case here and throws.
		int common = CommonKind(this.Kind, other.Kind);
		bool result;
		switch (common)
		{
		default:
			throw new EvaluationException("Type Mismatch");
		case 4:
			result = this.AsByte == other.AsByte;
			break;
		case 3:
			result = this.AsSByte == other.AsSByte;
			break;
		case 6:
			result = this.AsUInt16 == other.AsUInt16;
			break;
		case 5:
			result = this.AsInt16 == other.AsInt16;
			break;
		case 8:
			result = this.AsUInt32 == other.AsUInt32;
			break;
		case 7:
			result = this.AsInt32 == other.AsInt32;
			break;
		case 10:
		case 16:
			result = this.AsUInt64 == other.AsUInt64;
			break;
		case 9:
		case 15:
		case 203:
			result = this.AsInt64 == other.AsInt64;
			break;
		case 11:
			result = this.AsSingle == other.AsSingle;
			break;
		case 12:
			result = this.AsDouble == other.AsDouble;
			break;
		case 204:
			result = this.AsDecimal == other.AsDecimal;
			break;
		case 2:
			result = this.AsChar == other.AsChar;
			break;
		case 13:
			result = string.Compare(this.AsString, other.AsString, StringComparison.InvariantCulture) == 0;
			break;
		case 1:
			result = this.AsBoolean == other.AsBoolean;
			break;
		}
		return !result;
	}

	public bool IsLessOrEqual(ConstantValue other)
	{
		// Tests the opposite, greater-than, and negates it; kind 204 instead uses BitSetBuilder's
		// <= directly. With a floating NaN operand the greater-than test is false, so this returns
		// true. Boolean and kind 0 pairs throw.
		int common = CommonKind(this.Kind, other.Kind);
		bool result;
		switch (common)
		{
		default:
			throw new EvaluationException("Type Mismatch");
		case 4:
			result = this.AsByte > other.AsByte;
			break;
		case 3:
			result = this.AsSByte > other.AsSByte;
			break;
		case 6:
			result = this.AsUInt16 > other.AsUInt16;
			break;
		case 5:
			result = this.AsInt16 > other.AsInt16;
			break;
		case 8:
			result = this.AsUInt32 > other.AsUInt32;
			break;
		case 7:
			result = this.AsInt32 > other.AsInt32;
			break;
		case 10:
		case 16:
			result = this.AsUInt64 > other.AsUInt64;
			break;
		case 9:
		case 15:
		case 203:
			result = this.AsInt64 > other.AsInt64;
			break;
		case 11:
			result = this.AsSingle > other.AsSingle;
			break;
		case 12:
			result = this.AsDouble > other.AsDouble;
			break;
		case 2:
			result = this.AsChar > other.AsChar;
			break;
		case 13:
			result = string.Compare(this.AsString, other.AsString, StringComparison.InvariantCulture) > 0;
			break;
		case 204:
			return this.AsDecimal <= other.AsDecimal;
		}
		return !result;
	}

	public bool IsGreaterOrEqual(ConstantValue other)
	{
		// Mirror of IsLessOrEqual: it negates less-than, and kind 204 uses BitSetBuilder's >=
		// directly.
		int common = CommonKind(this.Kind, other.Kind);
		bool result;
		switch (common)
		{
		default:
			throw new EvaluationException("Type Mismatch");
		case 4:
			result = this.AsByte < other.AsByte;
			break;
		case 3:
			result = this.AsSByte < other.AsSByte;
			break;
		case 6:
			result = this.AsUInt16 < other.AsUInt16;
			break;
		case 5:
			result = this.AsInt16 < other.AsInt16;
			break;
		case 8:
			result = this.AsUInt32 < other.AsUInt32;
			break;
		case 7:
			result = this.AsInt32 < other.AsInt32;
			break;
		case 10:
		case 16:
			result = this.AsUInt64 < other.AsUInt64;
			break;
		case 9:
		case 15:
		case 203:
			result = this.AsInt64 < other.AsInt64;
			break;
		case 11:
			result = this.AsSingle < other.AsSingle;
			break;
		case 12:
			result = this.AsDouble < other.AsDouble;
			break;
		case 2:
			result = this.AsChar < other.AsChar;
			break;
		case 13:
			result = string.Compare(this.AsString, other.AsString, StringComparison.InvariantCulture) < 0;
			break;
		case 204:
			return this.AsDecimal >= other.AsDecimal;
		}
		return !result;
	}

	public bool IsLess(ConstantValue other)
	{
		// Strict comparison in the common kind. It has no kind 204 case, so BitSetBuilder pairs
		// throw, along with Boolean and kind 0 pairs.
		int common = CommonKind(this.Kind, other.Kind);
		bool result;
		switch (common)
		{
		default:
			throw new EvaluationException("Type Mismatch");
		case 4:
			result = this.AsByte < other.AsByte;
			break;
		case 3:
			result = this.AsSByte < other.AsSByte;
			break;
		case 6:
			result = this.AsUInt16 < other.AsUInt16;
			break;
		case 5:
			result = this.AsInt16 < other.AsInt16;
			break;
		case 8:
			result = this.AsUInt32 < other.AsUInt32;
			break;
		case 7:
			result = this.AsInt32 < other.AsInt32;
			break;
		case 10:
		case 16:
			result = this.AsUInt64 < other.AsUInt64;
			break;
		case 9:
		case 15:
		case 203:
			result = this.AsInt64 < other.AsInt64;
			break;
		case 11:
			result = this.AsSingle < other.AsSingle;
			break;
		case 12:
			result = this.AsDouble < other.AsDouble;
			break;
		case 2:
			result = this.AsChar < other.AsChar;
			break;
		case 13:
			result = string.Compare(this.AsString, other.AsString, StringComparison.InvariantCulture) < 0;
			break;
		}
		return result;
	}

	public bool IsGreater(ConstantValue other)
	{
		// Same cases as IsLess with the operator reversed.
		int common = CommonKind(this.Kind, other.Kind);
		bool result;
		switch (common)
		{
		default:
			throw new EvaluationException("Type Mismatch");
		case 4:
			result = this.AsByte > other.AsByte;
			break;
		case 3:
			result = this.AsSByte > other.AsSByte;
			break;
		case 6:
			result = this.AsUInt16 > other.AsUInt16;
			break;
		case 5:
			result = this.AsInt16 > other.AsInt16;
			break;
		case 8:
			result = this.AsUInt32 > other.AsUInt32;
			break;
		case 7:
			result = this.AsInt32 > other.AsInt32;
			break;
		case 10:
		case 16:
			result = this.AsUInt64 > other.AsUInt64;
			break;
		case 9:
		case 15:
		case 203:
			result = this.AsInt64 > other.AsInt64;
			break;
		case 11:
			result = this.AsSingle > other.AsSingle;
			break;
		case 12:
			result = this.AsDouble > other.AsDouble;
			break;
		case 2:
			result = this.AsChar > other.AsChar;
			break;
		case 13:
			result = string.Compare(this.AsString, other.AsString, StringComparison.InvariantCulture) > 0;
			break;
		}
		return result;
	}

	public bool BitTest(ConstantValue setValue)
	{
		// Checks whether this value, read as an int through AsInt32, is a member of the
		// BitSetBuilder held by setValue, which must be kind 204. A Boolean reads as 1 and a char
		// as its code, while floating or string values throw.
		if (setValue.Kind != 204)
		{
			throw new EvaluationException("Type Mismatch");
		}
		bool result = false;
		result = setValue.AsDecimal.Contains(this.AsInt32);
		return result;
	}

	public void Not(ConstantValue destination)
	{
		// Complements this value in its own kind and writes the result to destination through the
		// matching setter, which converts it into destination's kind. Destination must be
		// non-null, since no default applies here. Byte 5 becomes 250, and a Boolean is negated
		// logically.
		switch (this.Kind)
		{
		case 4:
			destination.AsByte = (byte)(~(byte)this.data);
			break;
		case 3:
			destination.AsSByte = (sbyte)(~(sbyte)this.data);
			break;
		case 6:
			destination.AsUInt16 = (ushort)(~(ushort)this.data);
			break;
		case 5:
			destination.AsInt16 = (short)(~(short)this.data);
			break;
		case 8:
			destination.AsUInt32 = ~(uint)this.data;
			break;
		case 7:
			destination.AsInt32 = ~(int)this.data;
			break;
		case 10:
		case 16:
			destination.AsUInt64 = ~(ulong)this.data;
			break;
		case 9:
		case 15:
		case 203:
			destination.AsInt64 = ~(long)this.data;
			break;
		case 1:
			destination.AsBoolean = !(bool)this.data;
			break;
		default:
			throw new EvaluationException("Type Mismatch");
		}
	}

	public void Negate(ConstantValue destination)
	{
		// Negates only signed integer and floating kinds; unsigned kinds and 203 throw. Narrow
		// kinds are cast back after negation, so sbyte -128 stays -128 in the default unchecked
		// context.
		switch (this.Kind)
		{
		case 3:
			destination.AsSByte = (sbyte)(-(sbyte)this.data);
			break;
		case 5:
			destination.AsInt16 = (short)(-(short)this.data);
			break;
		case 7:
			destination.AsInt32 = -(int)this.data;
			break;
		case 9:
		case 15:
			destination.AsInt64 = -(long)this.data;
			break;
		case 11:
			destination.AsSingle = -(float)this.data;
			break;
		case 12:
			destination.AsDouble = -(double)this.data;
			break;
		default:
			throw new EvaluationException("Type Mismatch");
		}
	}

	public void Add(ConstantValue other, ConstantValue destination)
	{
		// A null destination means the result overwrites this value.
		if (destination == null)
		{
			destination = this;
		}
		// The destination's kind decides the arithmetic: both operands are read through that
		// kind's getters, so they are converted before adding. Integer kinds add under checked and
		// throw OverflowException; byte 200 + 100 gives 300, which fails the cast back to byte.
		// Floats follow IEEE rules, kind 13 concatenates strings, kind 204 uses BitSetBuilder's +
		// operator, and Boolean throws.
		switch (destination.Kind)
		{
		default:
			throw new EvaluationException("Type Mismatch");
		case 4:
			destination.AsByte = checked((byte)(this.AsByte + other.AsByte));
			break;
		case 3:
			destination.AsSByte = checked((sbyte)(this.AsSByte + other.AsSByte));
			break;
		case 6:
			destination.AsUInt16 = checked((ushort)(this.AsUInt16 + other.AsUInt16));
			break;
		case 5:
			destination.AsInt16 = checked((short)(this.AsInt16 + other.AsInt16));
			break;
		case 8:
			destination.AsUInt32 = checked(this.AsUInt32 + other.AsUInt32);
			break;
		case 7:
			destination.AsInt32 = checked(this.AsInt32 + other.AsInt32);
			break;
		case 10:
		case 16:
			destination.AsUInt64 = checked(this.AsUInt64 + other.AsUInt64);
			break;
		case 9:
		case 15:
		case 203:
			destination.AsInt64 = checked(this.AsInt64 + other.AsInt64);
			break;
		case 11:
			destination.AsSingle = this.AsSingle + other.AsSingle;
			break;
		case 12:
			destination.AsDouble = this.AsDouble + other.AsDouble;
			break;
		case 13:
			destination.AsString = this.AsString + other.AsString;
			break;
		case 204:
			destination.AsDecimal = this.AsDecimal + other.AsDecimal;
			break;
		}
	}

	public void Subtract(ConstantValue other, ConstantValue destination)
	{
		if (destination == null)
		{
			destination = this;
		}
		// Same scheme as Add without a string case. Byte 3 - 5 gives -2 as an int, which the
		// checked cast back to byte rejects with OverflowException.
		switch (destination.Kind)
		{
		default:
			throw new EvaluationException("Type Mismatch");
		case 4:
			destination.AsByte = checked((byte)(this.AsByte - other.AsByte));
			break;
		case 3:
			destination.AsSByte = checked((sbyte)(this.AsSByte - other.AsSByte));
			break;
		case 6:
			destination.AsUInt16 = checked((ushort)(this.AsUInt16 - other.AsUInt16));
			break;
		case 5:
			destination.AsInt16 = checked((short)(this.AsInt16 - other.AsInt16));
			break;
		case 8:
			destination.AsUInt32 = checked(this.AsUInt32 - other.AsUInt32);
			break;
		case 7:
			destination.AsInt32 = checked(this.AsInt32 - other.AsInt32);
			break;
		case 10:
		case 16:
			destination.AsUInt64 = checked(this.AsUInt64 - other.AsUInt64);
			break;
		case 9:
		case 15:
		case 203:
			destination.AsInt64 = checked(this.AsInt64 - other.AsInt64);
			break;
		case 11:
			destination.AsSingle = this.AsSingle - other.AsSingle;
			break;
		case 12:
			destination.AsDouble = this.AsDouble - other.AsDouble;
			break;
		case 204:
			destination.AsDecimal = this.AsDecimal - other.AsDecimal;
			break;
		}
	}

	public void Multiply(ConstantValue other, ConstantValue destination)
	{
		if (destination == null)
		{
			destination = this;
		}
		// Same scheme as Add without a string case; integer products outside the destination
		// kind's range throw OverflowException.
		switch (destination.Kind)
		{
		default:
			throw new EvaluationException("Type Mismatch");
		case 4:
			destination.AsByte = checked((byte)(this.AsByte * other.AsByte));
			break;
		case 3:
			destination.AsSByte = checked((sbyte)(this.AsSByte * other.AsSByte));
			break;
		case 6:
			destination.AsUInt16 = checked((ushort)(this.AsUInt16 * other.AsUInt16));
			break;
		case 5:
			destination.AsInt16 = checked((short)(this.AsInt16 * other.AsInt16));
			break;
		case 8:
			destination.AsUInt32 = checked(this.AsUInt32 * other.AsUInt32);
			break;
		case 7:
			destination.AsInt32 = checked(this.AsInt32 * other.AsInt32);
			break;
		case 10:
		case 16:
			destination.AsUInt64 = checked(this.AsUInt64 * other.AsUInt64);
			break;
		case 9:
		case 15:
		case 203:
			destination.AsInt64 = checked(this.AsInt64 * other.AsInt64);
			break;
		case 11:
			destination.AsSingle = this.AsSingle * other.AsSingle;
			break;
		case 12:
			destination.AsDouble = this.AsDouble * other.AsDouble;
			break;
		case 204:
			destination.AsDecimal = this.AsDecimal * other.AsDecimal;
			break;
		}
	}

	public void IntDivide(ConstantValue other, ConstantValue destination)
	{
		if (destination == null)
		{
			destination = this;
		}
		// Truncating division in the destination's kind, so 7 / 2 in kind 7 gives 3 and -7 / 2
		// gives -3. A zero divisor throws DivideByZeroException for every integer kind, and
		// floating, string and Boolean kinds throw Type Mismatch.
		switch (destination.Kind)
		{
		default:
			throw new EvaluationException("Type Mismatch");
		case 4:
			destination.AsByte = checked((byte)(this.AsByte / other.AsByte));
			break;
		case 3:
			destination.AsSByte = checked((sbyte)(this.AsSByte / other.AsSByte));
			break;
		case 6:
			destination.AsUInt16 = checked((ushort)(this.AsUInt16 / other.AsUInt16));
			break;
		case 5:
			destination.AsInt16 = checked((short)(this.AsInt16 / other.AsInt16));
			break;
		case 8:
			destination.AsUInt32 = this.AsUInt32 / other.AsUInt32;
			break;
		case 7:
			destination.AsInt32 = this.AsInt32 / other.AsInt32;
			break;
		case 10:
		case 16:
			destination.AsUInt64 = this.AsUInt64 / other.AsUInt64;
			break;
		case 9:
		case 15:
		case 203:
			destination.AsInt64 = this.AsInt64 / other.AsInt64;
			break;
		}
	}

	public void Divide(ConstantValue other, ConstantValue destination)
	{
		if (destination == null)
		{
			destination = this;
		}
		// Floating kinds use floating division, and every other kind goes to IntDivide; kind 7
		// holding 7 divided by 2 therefore yields 3, not 3.5.
		switch (destination.Kind)
		{
		case 12:
			destination.AsDouble = this.AsDouble / other.AsDouble;
			break;
		case 11:
			destination.AsSingle = this.AsSingle / other.AsSingle;
			break;
		default:
			IntDivide(other, destination);
			break;
		}
	}

	public void Modulo(ConstantValue other, ConstantValue destination)
	{
		if (destination == null)
		{
			destination = this;
		}
		// Remainder in the destination's kind, taking the sign of the dividend, so -7 mod 3 is -1.
		// Unlike IntDivide it also covers floats: 5.5 mod 2 gives 1.5. Integer zero divisors throw
		// DivideByZeroException.
		switch (destination.Kind)
		{
		default:
			throw new EvaluationException("Type Mismatch");
		case 4:
			destination.AsByte = checked((byte)(this.AsByte % other.AsByte));
			break;
		case 3:
			destination.AsSByte = checked((sbyte)(this.AsSByte % other.AsSByte));
			break;
		case 6:
			destination.AsUInt16 = checked((ushort)(this.AsUInt16 % other.AsUInt16));
			break;
		case 5:
			destination.AsInt16 = checked((short)(this.AsInt16 % other.AsInt16));
			break;
		case 8:
			destination.AsUInt32 = this.AsUInt32 % other.AsUInt32;
			break;
		case 7:
			destination.AsInt32 = this.AsInt32 % other.AsInt32;
			break;
		case 10:
		case 16:
			destination.AsUInt64 = this.AsUInt64 % other.AsUInt64;
			break;
		case 9:
		case 15:
		case 203:
			destination.AsInt64 = this.AsInt64 % other.AsInt64;
			break;
		case 11:
			destination.AsSingle = this.AsSingle % other.AsSingle;
			break;
		case 12:
			destination.AsDouble = this.AsDouble % other.AsDouble;
			break;
		}
	}

	public void ShiftLeft(ConstantValue other, ConstantValue destination)
	{
		if (destination == null)
		{
			destination = this;
		}
		// Shifts in the destination's kind, reading the shift count from other through the same
		// getter. The count is masked to 31 for kinds 3 to 8 and to 63 for the 64-bit kinds.
		// Narrow kinds shift as int and then pass a checked cast, so byte 1 shifted by 8 gives 256
		// and throws OverflowException. For 64-bit and uint kinds, a count outside int range
		// throws.
		switch (destination.Kind)
		{
		default:
			throw new EvaluationException("Type Mismatch");
		case 4:
			destination.AsByte = checked((byte)(this.AsByte << other.AsByte));
			break;
		case 3:
			destination.AsSByte = checked((sbyte)(this.AsSByte << other.AsSByte));
			break;
		case 6:
			destination.AsUInt16 = checked((ushort)(this.AsUInt16 << other.AsUInt16));
			break;
		case 5:
			destination.AsInt16 = checked((short)(this.AsInt16 << other.AsInt16));
			break;
		case 8:
			destination.AsUInt32 = this.AsUInt32 << checked((int)other.AsUInt32);
			break;
		case 7:
			destination.AsInt32 = this.AsInt32 << other.AsInt32;
			break;
		case 10:
		case 16:
			destination.AsUInt64 = this.AsUInt64 << checked((int)other.AsUInt64);
			break;
		case 9:
		case 15:
		case 203:
			destination.AsInt64 = this.AsInt64 << checked((int)other.AsInt64);
			break;
		}
	}

	public void ShiftRight(ConstantValue other, ConstantValue destination)
	{
		if (destination == null)
		{
			destination = this;
		}
		// Same count handling as ShiftLeft. Signed kinds shift arithmetically, so sbyte -8 shifted
		// by 1 gives -4, while unsigned kinds fill with zeros.
		switch (destination.Kind)
		{
		default:
			throw new EvaluationException("Type Mismatch");
		case 4:
			destination.AsByte = checked((byte)(this.AsByte >> other.AsByte));
			break;
		case 3:
			destination.AsSByte = checked((sbyte)(this.AsSByte >> other.AsSByte));
			break;
		case 6:
			destination.AsUInt16 = checked((ushort)(this.AsUInt16 >> other.AsUInt16));
			break;
		case 5:
			destination.AsInt16 = checked((short)(this.AsInt16 >> other.AsInt16));
			break;
		case 8:
			destination.AsUInt32 = this.AsUInt32 >> checked((int)other.AsUInt32);
			break;
		case 7:
			destination.AsInt32 = this.AsInt32 >> other.AsInt32;
			break;
		case 10:
		case 16:
			destination.AsUInt64 = this.AsUInt64 >> checked((int)other.AsUInt64);
			break;
		case 9:
		case 15:
		case 203:
			destination.AsInt64 = this.AsInt64 >> checked((int)other.AsInt64);
			break;
		}
	}

	public void Xor(ConstantValue other, ConstantValue destination)
	{
		if (destination == null)
		{
			destination = this;
		}
		// Bitwise exclusive or in the destination's kind, and logical exclusive or for Boolean.
		// Narrow results are cast back unchecked, which loses nothing because both operands
		// already fit the kind.
		switch (destination.Kind)
		{
		default:
			throw new EvaluationException("Type Mismatch");
		case 4:
			destination.AsByte = (byte)(this.AsByte ^ other.AsByte);
			break;
		case 3:
			destination.AsSByte = (sbyte)(this.AsSByte ^ other.AsSByte);
			break;
		case 6:
			destination.AsUInt16 = (ushort)(this.AsUInt16 ^ other.AsUInt16);
			break;
		case 5:
			destination.AsInt16 = (short)(this.AsInt16 ^ other.AsInt16);
			break;
		case 8:
			destination.AsUInt32 = this.AsUInt32 ^ other.AsUInt32;
			break;
		case 7:
			destination.AsInt32 = this.AsInt32 ^ other.AsInt32;
			break;
		case 10:
		case 16:
			destination.AsUInt64 = this.AsUInt64 ^ other.AsUInt64;
			break;
		case 9:
		case 15:
		case 203:
			destination.AsInt64 = this.AsInt64 ^ other.AsInt64;
			break;
		case 1:
			destination.AsBoolean = this.AsBoolean ^ other.AsBoolean;
			break;
		}
	}

	public void And(ConstantValue other, ConstantValue destination)
	{
		if (destination == null)
		{
			destination = this;
		}
		// Bitwise and in the destination's kind. Boolean uses &&, so other is not read when this
		// value is false.
		switch (destination.Kind)
		{
		default:
			throw new EvaluationException("Type Mismatch");
		case 4:
			destination.AsByte = (byte)(this.AsByte & other.AsByte);
			break;
		case 3:
			destination.AsSByte = (sbyte)(this.AsSByte & other.AsSByte);
			break;
		case 6:
			destination.AsUInt16 = (ushort)(this.AsUInt16 & other.AsUInt16);
			break;
		case 5:
			destination.AsInt16 = (short)(this.AsInt16 & other.AsInt16);
			break;
		case 8:
			destination.AsUInt32 = this.AsUInt32 & other.AsUInt32;
			break;
		case 7:
			destination.AsInt32 = this.AsInt32 & other.AsInt32;
			break;
		case 10:
		case 15:
			destination.AsUInt64 = this.AsUInt64 & other.AsUInt64;
			break;
		case 9:
		case 16:
		case 203:
			destination.AsInt64 = this.AsInt64 & other.AsInt64;
			break;
		case 1:
			destination.AsBoolean = this.AsBoolean && other.AsBoolean;
			break;
		}
	}

	public void Or(ConstantValue other, ConstantValue destination)
	{
		if (destination == null)
		{
			destination = this;
		}
		// Bitwise or in the destination's kind. Boolean uses ||, so other is not read when this
		// value is true.
		switch (destination.Kind)
		{
		default:
			throw new EvaluationException("Type Mismatch");
		case 4:
			destination.AsByte = (byte)(this.AsByte | other.AsByte);
			break;
		case 3:
			// Kinds 3 and 5 OR the unsigned bit patterns and cast back: sbyte -1 or 1 becomes 255
			// | 1 = 255, which is stored as -1.
			destination.AsSByte = (sbyte)((byte)this.AsSByte | (byte)other.AsSByte);
			break;
		case 6:
			destination.AsUInt16 = (ushort)(this.AsUInt16 | other.AsUInt16);
			break;
		case 5:
			destination.AsInt16 = (short)((ushort)this.AsInt16 | (ushort)other.AsInt16);
			break;
		case 8:
			destination.AsUInt32 = this.AsUInt32 | other.AsUInt32;
			break;
		case 7:
			destination.AsInt32 = this.AsInt32 | other.AsInt32;
			break;
		case 10:
		case 16:
			destination.AsUInt64 = this.AsUInt64 | other.AsUInt64;
			break;
		case 9:
		case 15:
		case 203:
			destination.AsInt64 = this.AsInt64 | other.AsInt64;
			break;
		case 1:
			destination.AsBoolean = this.AsBoolean || other.AsBoolean;
			break;
		}
	}

	public static void Unsupported(ConstantValue other, ConstantValue destination)
	{
		// Always throws Type Mismatch whatever the arguments; its parameters match those of the
		// two-operand operations such as Add.
		throw new EvaluationException("Type Mismatch");
	}

	public static bool UnsupportedCheck(ConstantValue other)
	{
		// Always throws Type Mismatch; like BitTest, it takes one operand and returns a bool.
		throw new EvaluationException("Type Mismatch");
	}

	/// <summary>
	/// Reports whether the current value fits a target kind code. Matching kinds always fit. A
	/// negative signed source is refused for every target that Helpers.IsIntegerKindCode accepts,
	/// before any range check. Each listed target is then range-checked, and any pairing not listed
	/// fits. For example, kind 7 holding 300 does not fit target 4 because 300 &gt; 255, while 100
	/// does fit.
	/// </summary>
	public bool CanConvertTo(int target)
	{
		if (this.Kind == target)
		{
			return true;
		}
		// Computed once, since each signed source branch tests it before any range check.
		bool integerTarget = Helpers.IsIntegerKindCode(target);
		switch (this.Kind)
		{
		case 9:
		case 15:
		case 203:
			if ((long)data < 0L && integerTarget)
			{
				return false;
			}
			switch (target)
			{
			case 8:
				if ((long)data > uint.MaxValue)
				{
					return false;
				}
				break;
			case 7:
				if ((long)data > int.MaxValue || (long)data < int.MinValue)
				{
					return false;
				}
				break;
			case 6:
				if ((long)data > 65535L)
				{
					return false;
				}
				break;
			case 5:
				if ((long)data > 32767L || (long)data < -32768L)
				{
					return false;
				}
				break;
			case 4:
				if ((long)data > 255L)
				{
					return false;
				}
				break;
			case 3:
				if ((long)data > 127L || (long)data < -128L)
				{
					return false;
				}
				break;
			}
			break;
		case 10:
		case 16:
			// Unsigned 64-bit sources need no sign test and fail only above the target's maximum,
			// so 300 fails target 4 but passes target 6.
			switch (target)
			{
			case 9:
				// The limit is long.MaxValue, so 9223372036854775808 fails target 9.
				if ((ulong)data > 9223372036854775807L)
				{
					return false;
				}
				break;
			case 8:
				if ((ulong)data > uint.MaxValue)
				{
					return false;
				}
				break;
			case 7:
				if ((ulong)data > int.MaxValue)
				{
					return false;
				}
				break;
			case 6:
				if ((ulong)data > 65535L)
				{
					return false;
				}
				break;
			case 5:
				if ((ulong)data > 32767L)
				{
					return false;
				}
				break;
			case 4:
				if ((ulong)data > 255L)
				{
					return false;
				}
				break;
			case 3:
				if ((ulong)data > 127L)
				{
					return false;
				}
				break;
			}
			break;
		case 7:
			if ((int)data < 0 && integerTarget)
			{
				return false;
			}
			// An int source is range-checked only for targets narrower than 7.
			switch (target)
			{
			case 6:
				if ((int)data > 65535)
				{
					return false;
				}
				break;
			case 5:
				if ((int)data > 32767 || (int)data < -32768)
				{
					return false;
				}
				break;
			case 4:
				if ((int)data > 255)
				{
					return false;
				}
				break;
			case 3:
				if ((int)data > 127 || (int)data < -128)
				{
					return false;
				}
				break;
			}
			break;
		case 8:
			// A uint source fails only targets narrower than itself: 70000 fails targets 6 and 5
			// but passes 7.
			switch (target)
			{
			case 7:
				if ((uint)data > 2147483647u)
				{
					return false;
				}
				break;
			case 6:
				if ((uint)data > 65535u)
				{
					return false;
				}
				break;
			case 5:
				if ((uint)data > 32767u)
				{
					return false;
				}
				break;
			case 4:
				if ((uint)data > 255u)
				{
					return false;
				}
				break;
			case 3:
				if ((uint)data > 127u)
				{
					return false;
				}
				break;
			}
			break;
		case 5:
			if ((short)data < 0 && integerTarget)
			{
				return false;
			}
			switch (target)
			{
			case 4:
				if ((short)data > 255)
				{
					return false;
				}
				break;
			case 3:
				if ((short)data > 127 || (short)data < -128)
				{
					return false;
				}
				break;
			}
			break;
		case 6:
			// A ushort source fails 5 above 32767, 4 above 255 and 3 above 127, so 200 fits 5 and
			// 4 but not 3.
			switch (target)
			{
			case 5:
				if ((ushort)data > 32767)
				{
					return false;
				}
				break;
			case 4:
				if ((ushort)data > 255)
				{
					return false;
				}
				break;
			case 3:
				if ((ushort)data > 127)
				{
					return false;
				}
				break;
			}
			break;
		case 3:
			// An sbyte source has only the sign test, so any non-negative value fits.
			if ((sbyte)data < 0 && integerTarget)
			{
				return false;
			}
			break;
		case 4:
			// A byte source fails only target 3, and only above 127, as 200 does.
			if (target == 3 && (byte)data > 127)
			{
				return false;
			}
			break;
		}
		return true;
	}

	public static int CommonKind(int left, int right)
	{
		// Picks the kind in which two operands are compared. Integer pairs take the larger code,
		// relying on codes 3 through 10 growing in width. If either side is one of the signed
		// codes 3, 5, 7 or 9, an unsigned winner moves to the next signed kind: 7 with 8 gives 9,
		// and 3 with 4 gives 5. Floating pairs prefer 12, a string with a char gives 13, and other
		// kinds must match exactly or the call throws.
		if (Helpers.IsIntegerKind(left) && Helpers.IsIntegerKind(right))
		{
			int result = (right <= left) ? left : right;
			bool anySigned = left == 3 || left == 5 || left == 7 || left == 9
				|| right == 3 || right == 5 || right == 7 || right == 9;
			if (!anySigned)
			{
				return result;
			}
			// For example, 10 with 9 maps to 9, so ulong values above long.MaxValue then wrap
			// negative when read through AsInt64.
			switch (result)
			{
			case 4:
				return 5;
			case 6:
				return 7;
			case 8:
				return 9;
			case 10:
			case 16:
			case 203:
				return 9;
			default:
				return result;
			}
		}
		if (Helpers.IsFloatKind(left) && Helpers.IsFloatKind(right))
		{
			return (left == 12 || right == 12) ? 12 : 11;
		}
		if (left == 13 && right == 13)
		{
			return 13;
		}
		if (left == 2 && right == 2)
		{
			return 2;
		}
		if (left == 13 && right == 2)
		{
			return 13;
		}
		if (left == 2 && right == 13)
		{
			return 13;
		}
		if (left == 204 && right == 204)
		{
			return 204;
		}
		if (left == 1 && right == 1)
		{
			return 1;
		}
		if (left == 203 && right == 203)
		{
			return 203;
		}
		if (left == 0 && right == 0)
		{
			return 0;
		}
		throw new EvaluationException("Type Mismatch");
	}

	public static string OperatorSymbol(OperatorKind op)
	{
		// Maps an operator to its printed symbol. Divide and IntDivide share "/", and operators
		// not listed map to an empty string.
		OperatorKind kind = op;
		switch (kind)
		{
		case OperatorKind.Add:
			return "+";
		case OperatorKind.Subtract:
			return "-";
		case OperatorKind.Multiply:
			return "*";
		case OperatorKind.Divide:
		case OperatorKind.IntDivide:
			return "/";
		case OperatorKind.Modulo:
			return "mod";
		case OperatorKind.ShiftLeft:
			return "shl";
		case OperatorKind.ShiftRight:
			return "shr";
		case OperatorKind.And:
			return "and";
		case OperatorKind.Or:
			return "or";
		case OperatorKind.Xor:
			return "xor";
		case OperatorKind.GreaterOrEqual:
			return ">=";
		case OperatorKind.LessOrEqual:
			return "<=";
		case OperatorKind.Greater:
			return ">";
		case OperatorKind.Less:
			return "<";
		case OperatorKind.Equal:
			return "=";
		case OperatorKind.NotEqual:
			return "<>";
		case OperatorKind.Is:
			return "is";
		case OperatorKind.IsNot:
			return "is not";
		case OperatorKind.As:
			return "as";
		case OperatorKind.In:
			return "in";
		default:
			return "";
		}
	}
}
