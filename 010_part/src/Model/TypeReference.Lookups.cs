namespace CoreModel
{
    using System;
    using System.Collections.Generic;

    /// <summary>Which accessor of an event a lookup collects (Unknown: every accessor).</summary>
    public enum EventProcKind
    {
        Unknown,
        Add,
        Remove,
        Raise,
        // DocCommentResolver's name (MethodImplementationFlags.None): every accessor
        None = Unknown,
    }

    /// <summary>
    /// The nested types of a type (ClassSymbol's GetNestedClasses/GetNestedClass read them).
    /// </summary>
    public abstract partial class TypeReference
    {
        private readonly List<TypeReference> nestedTypes = new List<TypeReference>();

        /// <summary>The types declared inside this one.</summary>
        public List<TypeReference> NestedTypes { get { return nestedTypes; } }
    }
}
