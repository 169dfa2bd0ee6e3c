namespace CoreModel
{
    /// <summary>
    /// A type named by an imported signature (a custom modifier) whose assembly is not referenced:
    /// only its full name and the assembly's display name are known. The back end makes a type
    /// reference into that assembly for it.
    /// </summary>
    public class UnresolvedTypeSymbol : TypeReference
    {
        private readonly string module;

        public UnresolvedTypeSymbol(OverloadResolver resolver, string module, string fullName, bool isOpenGeneric)
            : base(null, resolver)
        {
            this.module = module;
            this.IsOpenGeneric = isOpenGeneric;
            SetNames(fullName, Helpers.ToUpperFast(fullName));
        }

        public override TypeKind Kind { get { return TypeKind.Regular; } }
        public override string FullName { get { return NameWithCase; } }
        public override bool HasMethodScope { get { return false; } }

        /// <summary>The display name of the assembly the type is in.</summary>
        public override string Module { get { return module; } }

        /// <summary>An open generic type (named with its arity, as List`1).</summary>
        public bool IsOpenGeneric { get; private set; }
    }
}
