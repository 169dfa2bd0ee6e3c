namespace CoreModel
{
    using System.Collections.Generic;

    /// <summary>
    /// What the code model (009: completion, hints, refactoring) reads on a method it holds as a
    /// member of a type. The compiler's methods answer from their own state; the code model's method
    /// elements (parsed or imported) derive from MethodSymbol and answer from their nodes.
    /// </summary>
    public partial class MethodSymbol
    {
        public virtual bool IsPrivate { get { return Visibility == AccessLevel.Private; } }
        public virtual bool IsPublic { get { return Visibility == AccessLevel.Public; } }

        private bool? declaredVirtual, declaredSealed;

        /// <summary>
        /// Declared virtual: it opens a slot the descendants override. Unless set, a compiler
        /// method is virtual when its Flags say virtual, abstract or override (a source method's
        /// directive, an imported method's metadata), as the override checks and the call
        /// emitters read it.
        /// </summary>
        public virtual bool IsVirtual
        {
            get { return declaredVirtual ?? (Flags == MethodFlags.Virtual || Flags == MethodFlags.Abstract || Flags == MethodFlags.Override); }
            set { declaredVirtual = value; }
        }

        /// <summary>Sealed (final: no descendant may override it); unless set, IsFinal.</summary>
        public virtual bool IsSealed
        {
            get { return declaredSealed ?? IsFinal; }
            set { declaredSealed = value; }
        }

        /// <summary>A member a descendant may override (virtual, abstract or itself an override).</summary>
        public virtual bool IsReadOnly { get { return IsVirtual || IsAbstract; } }

        /// <summary>A member that opens a new virtual slot.</summary>
        public virtual bool IsWritable { get { return IsVirtual; } }

        /// <summary>Hides the inherited member of its signature instead of overriding it.</summary>
        public virtual bool IsNewSlot { get; set; }

        /// <summary>Not shown in completion lists (an accessor or other special-name method).</summary>
        public virtual bool IsHidden { get { return IsSpecialName; } }
        public virtual bool HasBody { get; set; }

        /// <summary>The signature text shown for the member; null when it has none of its own.</summary>
        public virtual string Signature { get { return null; } }

        /// <summary>The length of the member's text in its source; 0 for one of no source.</summary>
        public virtual int Length { get { return 0; } }
        /// <summary>What kind of method it is (constructor, finalizer, operator, ...): the same as MethodKind.</summary>
        public virtual MethodKind2 Kind { get { return MethodKind; } }
        public virtual int DirectiveCount { get { return 0; } }

        /// <summary>The lookup key: the upper-case name.</summary>
        public virtual string Key { get { return UpperName; } }

        /// <summary>The upper-case name the accessor prefixes (GET_, SET_) are tested on.</summary>
        public string InternalName { get { return UpperName; } }

        public IList<GenericParameterSymbol> GenericParameters { get { return genericParameters; } }
        public int GenericParamCount { get { return GenericParameterCount; } }
        public GenericParameterSymbol GetGenericParam(int index) { return GetGenericParameter(index); }
    }
}
