namespace ڄ
{
    using System.Collections.Generic;

    /// <summary>
    /// The value of a set constant: the ordinal values it holds. + is union, - difference,
    /// * intersection, &lt;= subset and &gt;= superset, as the set operators of the language.
    /// </summary>
    public sealed class BitSetBuilder
    {
        private readonly SortedSet<int> items;

        public BitSetBuilder()
        {
            items = new SortedSet<int>();
        }

        public BitSetBuilder(BitSetBuilder source)
        {
            items = source == null ? new SortedSet<int>() : new SortedSet<int>(source.items);
        }

        public int Count { get { return items.Count; } }
        public bool Contains(int value) { return items.Contains(value); }
        public void Include(int value) { items.Add(value); }
        public void Exclude(int value) { items.Remove(value); }
        public IEnumerable<int> Values { get { return items; } }

        public static BitSetBuilder operator +(BitSetBuilder left, BitSetBuilder right)
        {
            BitSetBuilder result = new BitSetBuilder(left);
            result.items.UnionWith(right.items);
            return result;
        }

        public static BitSetBuilder operator -(BitSetBuilder left, BitSetBuilder right)
        {
            BitSetBuilder result = new BitSetBuilder(left);
            result.items.ExceptWith(right.items);
            return result;
        }

        public static BitSetBuilder operator *(BitSetBuilder left, BitSetBuilder right)
        {
            BitSetBuilder result = new BitSetBuilder(left);
            result.items.IntersectWith(right.items);
            return result;
        }

        public static bool operator <=(BitSetBuilder left, BitSetBuilder right)
        {
            return left.items.IsSubsetOf(right.items);
        }

        public static bool operator >=(BitSetBuilder left, BitSetBuilder right)
        {
            return left.items.IsSupersetOf(right.items);
        }

        public static bool operator ==(BitSetBuilder left, BitSetBuilder right)
        {
            if (ReferenceEquals(left, right)) return true;
            if ((object)left == null || (object)right == null) return false;
            return left.items.SetEquals(right.items);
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
            foreach (int item in items) hash = hash * 31 + item;
            return hash;
        }
    }
}
