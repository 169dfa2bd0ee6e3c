namespace ڄ
{
    using System;

    /// <summary>
    /// What the code model's symbol lookups give (GetSymbolAt): a type or a member of one, read by
    /// its name.
    /// </summary>
    public interface Symbol
    {
        string Name { get; }
    }

    public abstract partial class MemberDefinition : Symbol
    {
    }

    public abstract partial class TypeReference : Symbol
    {
    }

    // The candidates list under the names the code model's provider reads it by.
    public partial class MethodList
    {
        /// <summary>The same as GetItem.</summary>
        public MethodSymbol GetMember(int index) { return GetItem(index); }

        /// <summary>The same as GetItem.</summary>
        public MethodSymbol MemberAt(int index) { return GetItem(index); }

        /// <summary>The same as GetItem.</summary>
        public MethodSymbol ItemAt(int index) { return GetItem(index); }
    }
}
