using System;
using System.Globalization;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// A non-negative whole number of any size for LicenseSigner's RSA arithmetic, kept in a
/// System.Numerics.BigInteger. Bytes are read and written big-endian and unsigned.
/// </summary>
[Serializable]
internal sealed class BigNumber
{
    private const string Digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

    private readonly BigInteger value;

    private BigNumber(BigInteger value)
    {
        this.value = value;
    }

    public BigNumber(ulong value)
    {
        this.value = new BigInteger(value);
    }

    public BigNumber(byte[] bigEndian)
    {
        byte[] little = new byte[bigEndian.Length + 1];
        for (int i = 0; i < bigEndian.Length; i++)
        {
            little[i] = bigEndian[bigEndian.Length - 1 - i];
        }
        value = new BigInteger(little);
    }

    /// <summary>
    /// Reads digits 0-9, A-Z in the given radix (2 to 36), ignoring case.
    /// </summary>
    public BigNumber(string text, int radix)
    {
        BigInteger result = BigInteger.Zero;
        foreach (char c in text.ToUpper(CultureInfo.InvariantCulture))
        {
            int digit = Digits.IndexOf(c);
            if (digit < 0 || digit >= radix)
            {
                throw new FormatException(text);
            }
            result = result * radix + digit;
        }
        value = result;
    }

    public static BigNumber a(ulong value)
    {
        return new BigNumber(value);
    }

    /// <summary>
    /// A random prime of exactly the given number of bits; confidence sets the Miller-Rabin rounds
    /// (at least 20 are made).
    /// </summary>
    public static BigNumber a(int bits, int confidence, RandomNumberGenerator random)
    {
        int rounds = Math.Max(confidence, 20);
        byte[] bytes = new byte[(bits + 7) / 8];
        while (true)
        {
            random.GetBytes(bytes);
            int extra = bytes.Length * 8 - bits;
            bytes[0] &= (byte)(0xFF >> extra);
            bytes[0] |= (byte)(0x80 >> extra);
            bytes[bytes.Length - 1] |= 1;
            BigInteger candidate = new BigNumber(bytes).value;
            BigInteger limit = BigInteger.One << bits;
            for (; candidate < limit; candidate += 2)
            {
                if (IsProbablePrime(candidate, rounds, random))
                {
                    return new BigNumber(candidate);
                }
            }
        }
    }

    private static bool IsProbablePrime(BigInteger n, int rounds, RandomNumberGenerator random)
    {
        if (n < 4)
        {
            return n == 2 || n == 3;
        }
        if (n.IsEven)
        {
            return false;
        }
        BigInteger d = n - 1;
        int s = 0;
        while (d.IsEven)
        {
            d >>= 1;
            s++;
        }
        byte[] bytes = new byte[n.ToByteArray().Length + 1];
        for (int round = 0; round < rounds; round++)
        {
            random.GetBytes(bytes);
            bytes[bytes.Length - 1] = 0;
            BigInteger witness = new BigInteger(bytes) % (n - 3) + 2;
            BigInteger x = BigInteger.ModPow(witness, d, n);
            if (x.IsOne || x == n - 1)
            {
                continue;
            }
            bool composite = true;
            for (int i = 1; i < s && composite; i++)
            {
                x = BigInteger.ModPow(x, 2, n);
                if (x == n - 1)
                {
                    composite = false;
                }
            }
            if (composite)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>Equality; two nulls are equal.</summary>
    public static bool a(BigNumber x, BigNumber y)
    {
        if ((object)x == null || (object)y == null)
        {
            return (object)x == (object)y;
        }
        return x.value == y.value;
    }

    /// <summary>Difference x - y.</summary>
    public static BigNumber b(BigNumber x, BigNumber y)
    {
        return new BigNumber(x.value - y.value);
    }

    /// <summary>Product.</summary>
    public static BigNumber c(BigNumber x, BigNumber y)
    {
        return new BigNumber(x.value * y.value);
    }

    /// <summary>True when x is less than y.</summary>
    public static bool d(BigNumber x, BigNumber y)
    {
        return x.value < y.value;
    }

    public static bool operator ==(BigNumber x, BigNumber y)
    {
        return a(x, y);
    }

    public static bool operator !=(BigNumber x, BigNumber y)
    {
        return !a(x, y);
    }

    public static bool operator >=(BigNumber x, BigNumber y)
    {
        return x.value >= y.value;
    }

    public static bool operator <=(BigNumber x, BigNumber y)
    {
        return x.value <= y.value;
    }

    public override bool Equals(object obj)
    {
        BigNumber other = obj as BigNumber;
        return (object)other != null && other.value == value;
    }

    public override int GetHashCode()
    {
        return value.GetHashCode();
    }

    /// <summary>this to the power exponent, modulo modulus.</summary>
    public BigNumber btx(BigNumber exponent, BigNumber modulus)
    {
        return new BigNumber(BigInteger.ModPow(value, exponent.value, modulus.value));
    }

    /// <summary>
    /// The inverse of this modulo modulus; throws when there is none.
    /// </summary>
    public BigNumber buc(BigNumber modulus)
    {
        BigInteger r0 = modulus.value, r1 = value % modulus.value;
        BigInteger t0 = BigInteger.Zero, t1 = BigInteger.One;
        while (!r1.IsZero)
        {
            BigInteger q = r0 / r1;
            BigInteger r = r0 - q * r1;
            r0 = r1;
            r1 = r;
            BigInteger t = t0 - q * t1;
            t0 = t1;
            t1 = t;
        }
        if (!r0.IsOne)
        {
            throw new ArithmeticException();
        }
        if (t0.Sign < 0)
        {
            t0 += modulus.value;
        }
        return new BigNumber(t0);
    }

    /// <summary>Number of significant bits.</summary>
    public int buf()
    {
        int bits = 0;
        for (BigInteger v = value; !v.IsZero; v >>= 1)
        {
            bits++;
        }
        return bits;
    }

    /// <summary>Big-endian bytes without leading zeros.</summary>
    public byte[] bui()
    {
        byte[] little = value.ToByteArray();
        int length = little.Length;
        while (length > 1 && little[length - 1] == 0)
        {
            length--;
        }
        byte[] big = new byte[length];
        for (int i = 0; i < length; i++)
        {
            big[i] = little[length - 1 - i];
        }
        return big;
    }

    /// <summary>Digits 0-9, A-Z in the given radix.</summary>
    public string ToString(int radix)
    {
        if (value.IsZero)
        {
            return "0";
        }
        StringBuilder text = new StringBuilder();
        for (BigInteger v = value; !v.IsZero; v /= radix)
        {
            text.Insert(0, Digits[(int)(v % radix)]);
        }
        return text.ToString();
    }

    public override string ToString()
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }
}
