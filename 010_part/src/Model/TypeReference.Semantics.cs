namespace CoreModel
{
    /// <summary>Members of the type model that the semantic hub's files read (CompilerProject, the resolvers, the type elements).</summary>
    public abstract partial class TypeReference : SourceLocation
    {
        private bool isStaticType;
        private bool? isExported;

        /// <summary>
        /// The source file (a Session) the type is declared in: set, or else the source element a
        /// parsed type was made with (the parser passes its unit); null for a type read from an assembly.
        /// </summary>
        public object Session { get { return session ?? (RoslynSymbol as Core.IBuildInfo); } set { session = value; } }

        private object session;

        private bool? isClass;

        /// <summary>Whether the type is a class: IsClassDefinition unless set (a metaclass's class is marked so).</summary>
        public bool IsClass { get { return isClass ?? IsClassDefinition; } set { isClass = value; } }
    }
}
