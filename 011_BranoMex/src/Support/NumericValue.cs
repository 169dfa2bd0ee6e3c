using System;

/// <summary>
/// A number or Boolean the evaluator computes with. Kind holds the evaluator's Type* code
/// (Boolean 1, Char 2, SByte 3, Byte 4, Int16 5, UInt16 6, Int32 7, UInt32 8, Int64 9, UInt64 10,
/// Single 11, Double 12). Each operation computes this op other in this value's kind and stores
/// the result, cut to that kind, in result.
/// </summary>
internal class NumericValue
{
    private const int KindBoolean = 1, KindChar = 2, KindSByte = 3, KindByte = 4, KindInt16 = 5, KindUInt16 = 6,
        KindInt32 = 7, KindUInt32 = 8, KindInt64 = 9, KindUInt64 = 10, KindSingle = 11, KindDouble = 12;

    public int Kind;
    private long signedValue;
    private ulong unsignedValue;
    private double realValue;
    private bool booleanValue;

    public bool BooleanValue
    {
        get { return booleanValue; }
        set { booleanValue = value; }
    }

    private bool IsReal { get { return Kind == KindSingle || Kind == KindDouble; } }
    private bool IsUnsigned { get { return Kind == KindChar || Kind == KindByte || Kind == KindUInt16 || Kind == KindUInt32 || Kind == KindUInt64; } }

    private static int Size(int kind)
    {
        switch (kind) {
            case KindSByte: case KindByte: return 1;
            case KindChar: case KindInt16: case KindUInt16: return 2;
            case KindInt32: case KindUInt32: return 4;
            default: return 8;
        }
    }

    /// <summary>
    /// The kind both operands are computed in: the real one if any, else the wider integer; mixed
    /// signs take the next signed kind that holds both (Int32 with UInt32 gives Int64).
    /// </summary>
    public static int GetSuperType(int first, int second)
    {
        if (first == second)
            return first;
        if (first == KindBoolean)
            return second;
        if (second == KindBoolean)
            return first;
        if (first == KindDouble || second == KindDouble)
            return KindDouble;
        if (first == KindSingle || second == KindSingle)
            return KindSingle;
        var a = new NumericValue { Kind = first };
        var b = new NumericValue { Kind = second };
        if (a.IsUnsigned == b.IsUnsigned)
            return Size(first) >= Size(second) ? first : second;
        NumericValue signedOne = a.IsUnsigned ? b : a;
        NumericValue unsignedOne = a.IsUnsigned ? a : b;
        if (Size(signedOne.Kind) > Size(unsignedOne.Kind))
            return signedOne.Kind;
        switch (Size(unsignedOne.Kind)) {
            case 1: return KindInt16;
            case 2: return KindInt32;
            default: return KindInt64;
        }
    }

    public long AsInt64()
    {
        if (Kind == KindBoolean) return booleanValue ? 1 : 0;
        if (IsReal) return (long)realValue;
        return IsUnsigned ? unchecked((long)unsignedValue) : signedValue;
    }

    public ulong AsUInt64()
    {
        if (Kind == KindBoolean) return booleanValue ? 1UL : 0UL;
        if (IsReal) return (ulong)realValue;
        return IsUnsigned ? unsignedValue : unchecked((ulong)signedValue);
    }

    public double AsDouble()
    {
        if (Kind == KindBoolean) return booleanValue ? 1 : 0;
        if (IsReal) return realValue;
        return IsUnsigned ? (double)unsignedValue : signedValue;
    }

    /// <summary>Takes the value of source, converted to this value's kind.</summary>
    public void Assign(NumericValue source)
    {
        if (Kind == KindBoolean)
            booleanValue = source.AsUInt64() != 0;
        else if (IsReal)
            SetReal(source.AsDouble());
        else if (IsUnsigned)
            SetUnsigned(source.IsReal ? (ulong)source.realValue : source.AsUInt64());
        else
            SetSigned(source.AsInt64());
    }

    public void SetSigned(long value)
    {
        switch (Kind) {
            case KindSByte: signedValue = unchecked((sbyte)value); break;
            case KindInt16: signedValue = unchecked((short)value); break;
            case KindInt32: signedValue = unchecked((int)value); break;
            default: signedValue = value; break;
        }
    }

    public void SetUnsigned(ulong value)
    {
        switch (Kind) {
            case KindByte: unsignedValue = unchecked((byte)value); break;
            case KindChar: case KindUInt16: unsignedValue = unchecked((ushort)value); break;
            case KindUInt32: unsignedValue = unchecked((uint)value); break;
            default: unsignedValue = value; break;
        }
    }

    public void SetReal(double value)
    {
        realValue = Kind == KindSingle ? (float)value : value;
    }

    private void Store(NumericValue result, long signed, ulong unsigned, double real, bool boolean)
    {
        result.Kind = Kind;
        if (Kind == KindBoolean)
            result.booleanValue = boolean;
        else if (IsReal)
            result.SetReal(real);
        else if (IsUnsigned)
            result.SetUnsigned(unsigned);
        else
            result.SetSigned(signed);
    }

    private void Arithmetic(NumericValue other, NumericValue result, Func<long, long, long> signed, Func<ulong, ulong, ulong> unsigned, Func<double, double, double> real)
    {
        if (Kind == KindBoolean)
            throw new InvalidOperationException();
        if (IsReal)
            Store(result, 0, 0, real(AsDouble(), other.AsDouble()), false);
        else if (IsUnsigned)
            Store(result, 0, unsigned(AsUInt64(), other.AsUInt64()), 0, false);
        else
            Store(result, signed(AsInt64(), other.AsInt64()), 0, 0, false);
    }

    private void Bitwise(NumericValue other, NumericValue result, Func<ulong, ulong, ulong> operation, Func<bool, bool, bool> logical)
    {
        if (IsReal)
            throw new InvalidOperationException();
        ulong bits = operation(AsUInt64(), other.AsUInt64());
        Store(result, unchecked((long)bits), bits, 0, logical(booleanValue, other.AsUInt64() != 0));
    }

    public void Add(NumericValue other, NumericValue result) { Arithmetic(other, result, (a, b) => a + b, (a, b) => a + b, (a, b) => a + b); }
    public void Subtract(NumericValue other, NumericValue result) { Arithmetic(other, result, (a, b) => a - b, (a, b) => a - b, (a, b) => a - b); }
    public void Multiply(NumericValue other, NumericValue result) { Arithmetic(other, result, (a, b) => a * b, (a, b) => a * b, (a, b) => a * b); }
    public void Mod(NumericValue other, NumericValue result) { Arithmetic(other, result, (a, b) => a % b, (a, b) => a % b, (a, b) => a % b); }

    /// <summary>Whole-number division for integer kinds; a zero divisor throws.</summary>
    public void Divide(NumericValue other, NumericValue result)
    {
        if (IsReal)
            Arithmetic(other, result, null, null, (a, b) => a / b);
        else
            Arithmetic(other, result, (a, b) => a / b, (a, b) => a / b, null);
    }

    /// <summary>Always a real quotient, even for two integers.</summary>
    public void RealDivide(NumericValue other, NumericValue result)
    {
        double quotient = AsDouble() / other.AsDouble();
        result.Kind = KindDouble;
        result.SetReal(quotient);
    }

    public void ShiftLeft(NumericValue other, NumericValue result) { Bitwise(other, result, (a, b) => a << (int)b, (a, b) => false); }

    public void ShiftRight(NumericValue other, NumericValue result)
    {
        if (IsUnsigned || Kind == KindBoolean)
            Bitwise(other, result, (a, b) => a >> (int)b, (a, b) => false);
        else
            Store(result, AsInt64() >> (int)other.AsInt64(), 0, 0, false);
    }

    public void And(NumericValue other, NumericValue result) { Bitwise(other, result, (a, b) => a & b, (a, b) => a && b); }
    public void Or(NumericValue other, NumericValue result) { Bitwise(other, result, (a, b) => a | b, (a, b) => a || b); }
    public void Xor(NumericValue other, NumericValue result) { Bitwise(other, result, (a, b) => a ^ b, (a, b) => a ^ b); }

    /// <summary>An unsigned value negates into the signed kind that holds it: -2147483648 is an Int64.</summary>
    public void Negate(NumericValue result)
    {
        if (Kind == KindBoolean)
            throw new InvalidOperationException();
        long negated = unchecked(-AsInt64());
        if (IsUnsigned) {
            result.Kind = GetSuperType(Kind, KindInt32);
            result.SetSigned(negated);
            return;
        }
        Store(result, negated, 0, -AsDouble(), false);
    }

    /// <summary>Logical not for Booleans, the bitwise complement for integers.</summary>
    public void Not(NumericValue result)
    {
        if (IsReal)
            throw new InvalidOperationException();
        Store(result, ~AsInt64(), ~AsUInt64(), 0, !booleanValue);
    }

    private int CompareTo(NumericValue other)
    {
        if (IsReal)
            return AsDouble().CompareTo(other.AsDouble());
        if (IsUnsigned || Kind == KindBoolean)
            return AsUInt64().CompareTo(other.AsUInt64());
        return AsInt64().CompareTo(other.AsInt64());
    }

    public bool IsGreater(NumericValue other) { return CompareTo(other) > 0; }
    public bool IsGreaterOrEqual(NumericValue other) { return CompareTo(other) >= 0; }
    public bool IsLess(NumericValue other) { return CompareTo(other) < 0; }
    public bool IsLessOrEqual(NumericValue other) { return CompareTo(other) <= 0; }
    public bool IsEqual(NumericValue other) { return CompareTo(other) == 0; }
    public bool IsNotEqual(NumericValue other) { return CompareTo(other) != 0; }
}

/// <summary>
/// Turns CLR primitives into NumericValue and back. Anything that is not a Boolean, char or number
/// gives null.
/// </summary>
internal static class NumericConverter
{
    public static NumericValue FromObject(object value)
    {
        if (value == null || value is Enum)
            return null;
        var result = new NumericValue();
        switch (Type.GetTypeCode(value.GetType())) {
            case TypeCode.Boolean:
                result.Kind = 1;
                result.BooleanValue = (bool)value;
                return result;
            case TypeCode.Char: result.Kind = 2; result.SetUnsigned((char)value); return result;
            case TypeCode.SByte: result.Kind = 3; result.SetSigned((sbyte)value); return result;
            case TypeCode.Byte: result.Kind = 4; result.SetUnsigned((byte)value); return result;
            case TypeCode.Int16: result.Kind = 5; result.SetSigned((short)value); return result;
            case TypeCode.UInt16: result.Kind = 6; result.SetUnsigned((ushort)value); return result;
            case TypeCode.Int32: result.Kind = 7; result.SetSigned((int)value); return result;
            case TypeCode.UInt32: result.Kind = 8; result.SetUnsigned((uint)value); return result;
            case TypeCode.Int64: result.Kind = 9; result.SetSigned((long)value); return result;
            case TypeCode.UInt64: result.Kind = 10; result.SetUnsigned((ulong)value); return result;
            case TypeCode.Single: result.Kind = 11; result.SetReal((float)value); return result;
            case TypeCode.Double: result.Kind = 12; result.SetReal((double)value); return result;
            default: return null;
        }
    }

    public static object ToObject(NumericValue value)
    {
        switch (value.Kind) {
            case 1: return value.BooleanValue;
            case 2: return (char)value.AsUInt64();
            case 3: return (sbyte)value.AsInt64();
            case 4: return (byte)value.AsUInt64();
            case 5: return (short)value.AsInt64();
            case 6: return (ushort)value.AsUInt64();
            case 7: return (int)value.AsInt64();
            case 8: return (uint)value.AsUInt64();
            case 9: return value.AsInt64();
            case 10: return value.AsUInt64();
            case 11: return (float)value.AsDouble();
            default: return value.AsDouble();
        }
    }
}
