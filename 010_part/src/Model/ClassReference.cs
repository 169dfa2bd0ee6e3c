namespace CoreModel
{
    /// <summary>
    /// A class named as a value (ValueKind.ClassReference): a type name before a member access, or
    /// Self inside a static member. A member access on it looks in ReferencedType's class members.
    /// </summary>
    public class ClassReference : ExpressionNode
    {
        private readonly SymbolOwner owner;
        private readonly TypeReference referencedType;

        /// <param name="owner">The type or method the reference was made in; null when it is not known.</param>
        public ClassReference(SymbolOwner owner, TypeReference referencedType)
        {
            this.owner = owner;
            this.referencedType = referencedType;
        }

        public SymbolOwner Owner { get { return owner; } }

        /// <summary>The class the value names.</summary>
        public TypeReference ReferencedType { get { return referencedType; } }

        public override ValueKind ValueKind { get { return ValueKind.ClassReference; } }
    }
}
