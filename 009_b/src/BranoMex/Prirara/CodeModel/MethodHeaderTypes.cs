namespace BranoMex.Prirara.CodeModel
{
    using ParseTree;

    /// <summary>
    /// A set of method header kinds (ParseTree.MethodKind), held as bits: bit n of the words stands for
    /// the kind numbered n. An indexer's accessor lookup hands one to MethodHeaderNode.Matches.
    /// </summary>
    public sealed class MethodHeaderTypes
    {
        private readonly ulong[] bits;

        public MethodHeaderTypes(ulong[] bits)
        {
            this.bits = bits;
        }

        /// <summary>Whether kind is in the set.</summary>
        public static bool op_In(MethodKind kind, MethodHeaderTypes set)
        {
            int index = (int)kind;
            if (set == null || index < 0 || index / 64 >= set.bits.Length) return false;
            return (set.bits[index / 64] & (1ul << (index % 64))) != 0;
        }
    }
}
