namespace CoreModel
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// A bit set over 64-bit words: the value of a set constant (the ordinal values it holds; + is
    /// union, - difference, * intersection, &lt;= subset and &gt;= superset, as the set operators of
    /// the language), the code generator's bit mask of a set (new BitSetBuilder(words), Set) and the
    /// base of the data-flow state (FlowState joins the Words in place). The word array grows as
    /// bits are set; ordinals are 0 or more.
    /// </summary>
    public partial class BitSetBuilder
    {
        private ulong[] words;

        public BitSetBuilder()
        {
            words = new ulong[0];
        }

        /// <summary>A set with room for wordCount * 64 bits, all clear.</summary>
        public BitSetBuilder(int wordCount)
        {
            words = new ulong[wordCount < 0 ? 0 : wordCount];
        }

        public BitSetBuilder(BitSetBuilder source)
        {
            words = source == null ? new ulong[0] : (ulong[])source.words.Clone();
        }

        /// <summary>The words themselves (bit i of the set is bit i % 64 of word i / 64).</summary>
        public ulong[] Words { get { return words; } }

        public int Count
        {
            get
            {
                int count = 0;
                foreach (ulong word in words)
                    for (ulong w = word; w != 0; w &= w - 1)
                        count++;
                return count;
            }
        }

        public bool Contains(int value)
        {
            return value >= 0 && (value >> 6) < words.Length && (words[value >> 6] & (1UL << (value & 63))) != 0;
        }

        public void Include(int value)
        {
            if (value < 0)
                throw new ArgumentOutOfRangeException("value");
            Grow((value >> 6) + 1);
            words[value >> 6] |= 1UL << (value & 63);
        }

        public void Set(int value)
        {
            Include(value);
        }

        public void Exclude(int value)
        {
            if (value >= 0 && (value >> 6) < words.Length)
                words[value >> 6] &= ~(1UL << (value & 63));
        }

        /// <summary>Adds every bit of other to this set.</summary>
        public void Include(BitSetBuilder other)
        {
            Grow(other.words.Length);
            for (int i = 0; i < other.words.Length; i++)
                words[i] |= other.words[i];
        }

        /// <summary>Makes this set hold exactly the bits of other.</summary>
        public void CopyFrom(BitSetBuilder other)
        {
            words = (ulong[])other.words.Clone();
        }

        public IEnumerable<int> Values
        {
            get
            {
                for (int i = 0; i < words.Length; i++)
                    for (int bit = 0; bit < 64; bit++)
                        if ((words[i] & (1UL << bit)) != 0)
                            yield return i * 64 + bit;
            }
        }

        private void Grow(int wordCount)
        {
            if (words.Length < wordCount)
                Array.Resize(ref words, wordCount);
        }

        private ulong WordAt(int index)
        {
            return index < words.Length ? words[index] : 0UL;
        }

        public static BitSetBuilder operator +(BitSetBuilder left, BitSetBuilder right)
        {
            BitSetBuilder result = new BitSetBuilder(left);
            result.Include(right);
            return result;
        }

        public static BitSetBuilder operator -(BitSetBuilder left, BitSetBuilder right)
        {
            BitSetBuilder result = new BitSetBuilder(left);
            for (int i = 0; i < result.words.Length; i++)
                result.words[i] &= ~right.WordAt(i);
            return result;
        }

        public static BitSetBuilder operator *(BitSetBuilder left, BitSetBuilder right)
        {
            BitSetBuilder result = new BitSetBuilder(left);
            for (int i = 0; i < result.words.Length; i++)
                result.words[i] &= right.WordAt(i);
            return result;
        }

        public static bool operator <=(BitSetBuilder left, BitSetBuilder right)
        {
            for (int i = 0; i < left.words.Length; i++)
                if ((left.words[i] & ~right.WordAt(i)) != 0)
                    return false;
            return true;
        }

        public static bool operator >=(BitSetBuilder left, BitSetBuilder right)
        {
            return right <= left;
        }

        public static bool operator ==(BitSetBuilder left, BitSetBuilder right)
        {
            if (ReferenceEquals(left, right)) return true;
            if ((object)left == null || (object)right == null) return false;
            int length = Math.Max(left.words.Length, right.words.Length);
            for (int i = 0; i < length; i++)
                if (left.WordAt(i) != right.WordAt(i))
                    return false;
            return true;
        }

        public static bool operator !=(BitSetBuilder left, BitSetBuilder right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return this == obj as BitSetBuilder;
        }

        public override int GetHashCode()
        {
            int hash = 0;
            foreach (int item in Values) hash = hash * 31 + item;
            return hash;
        }

        /// <summary>The ordinals held, as "[1,3,5]".</summary>
        public override string ToString()
        {
            StringBuilder text = new StringBuilder("[");
            foreach (int item in Values)
            {
                if (text.Length > 1) text.Append(',');
                text.Append(item);
            }
            return text.Append(']').ToString();
        }
    }
}
