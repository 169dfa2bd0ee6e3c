namespace ڄ
{
    using System;

    /// <summary>Members of methods that Helpers and the semantic hub read.</summary>
    public partial class MethodSymbol
    {
        /// <summary>The name upper-cased, as lookups key it.</summary>
        public string UpperName { get { return Helpers.ToUpperFast(Name); } }

        /// <summary>An accessor or operator method (get_/set_/add_/remove_/raise_/op_ names), not shown under its own name.</summary>
        public bool IsSpecialName { get; set; }

        /// <summary>A method declared abstract: a descendant has to implement it.</summary>
        public bool IsAbstract { get; set; }
    }

    /// <summary>An attribute applied in source: the attribute type, when it is known without its constructor.</summary>
    public partial class AspectDeclaration
    {
        public TypeReference Type { get; set; }
    }
}

namespace CodeModel
{
    /// <summary>What a member lookup by name (TypeReference.FindMember) also searches.</summary>
    [System.Flags]
    public enum LookupFlags
    {
        None = 0,
    }
}
