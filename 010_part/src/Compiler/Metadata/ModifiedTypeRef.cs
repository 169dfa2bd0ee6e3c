namespace Compiler.Metadata
{
    /// <summary>
    /// A type with a custom modifier (ECMA-335 II.7.1.1): ElementType modified by ModifierType, as
    /// OptionalModifier (modopt) and RequiredModifier (modreq) name it. The types are Mono.Cecil's.
    /// </summary>
    public abstract class ModifiedTypeRef
    {
        private readonly Mono.Cecil.TypeReference modifierType;
        private readonly Mono.Cecil.TypeReference elementType;

        protected ModifiedTypeRef(Mono.Cecil.TypeReference modifierType, Mono.Cecil.TypeReference elementType)
        {
            this.modifierType = modifierType;
            this.elementType = elementType;
        }

        /// <summary>The ILAsm keyword of the modifier.</summary>
        protected abstract string ModifierName { get; }

        public Mono.Cecil.TypeReference ModifierType { get { return modifierType; } }

        public Mono.Cecil.TypeReference ElementType { get { return elementType; } }

        /// <summary>As ILAsm writes it, e.g. "System.Int32 modopt(System.Runtime.CompilerServices.IsLong)".</summary>
        public string FullName
        {
            get { return elementType.FullName + " " + ModifierName + "(" + modifierType.FullName + ")"; }
        }

        public override string ToString()
        {
            return FullName;
        }
    }
}
