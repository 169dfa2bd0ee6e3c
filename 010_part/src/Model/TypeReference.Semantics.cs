namespace ڄ
{
    using System.Collections.Generic;

    /// <summary>Members of the type model that the semantic hub's files read (CompilerProject, the resolvers, the type elements).</summary>
    public abstract partial class TypeReference : SourceLocation
    {
        /// <summary>An enum declared as a set of flags (its values combine with "or"; "in" tests a flag).</summary>
        public virtual bool IsEnumFlags { get { return false; } }

        private readonly SourcePosition position = new SourcePosition();
        private bool isStaticType;
        private bool? isExported;

        /// <summary>Where the type is declared (empty for a type read from an assembly).</summary>
        public SourcePosition Position { get { return position; } }

        /// <summary>The source file (a Session) the type is declared in; null for a type read from an assembly.</summary>
        public object Session { get; set; }

        /// <summary>The attributes declared on the type (the list GetScope/AddCustomAttribute read and fill; AspectBinding may set a new one).</summary>
        public AttributeList CustomAttributes { get { return customAttributes; } set { customAttributes = value ?? new AttributeList(); } }

        /// <summary>The metaclass of a class ("class of T"), once one is made for it.</summary>
        public virtual TypeReference MetaClass { get; set; }

        /// <summary>A type read from a referenced assembly (not compiled from source).</summary>
        public virtual bool IsExternal { get { return false; } }

        /// <summary>
        /// The generic nested types called name (upper-case, without the `n arity suffix); null
        /// when there is none.
        /// </summary>
        public TypeReference[] GetGenericNestedClass(TypeFindMethodsMask relation, string name)
        {
            List<TypeReference> found = null;
            foreach (TypeReference type in NestedTypes)
            {
                string typeName = type.Name;
                int tick = typeName == null ? -1 : typeName.IndexOf('`');
                if (tick > 0 && string.Equals(typeName.Substring(0, tick), name, System.StringComparison.OrdinalIgnoreCase))
                {
                    if (found == null) found = new List<TypeReference>();
                    found.Add(type);
                }
            }
            return found == null ? null : found.ToArray();
        }

        /// <summary>
        /// Adds the abstract methods of the type and its parents that no descendant on the way
        /// implements (a non-abstract method of the same name and signature further down).
        /// </summary>
        public void GetAbstractMethods(MethodList methods)
        {
            MethodList implemented = new MethodList();
            for (TypeReference type = this; type != null; type = type.ParentType)
                foreach (MemberDefinition member in type.members)
                {
                    MethodSymbol method = member as MethodSymbol;
                    if (method == null || FindSame(implemented, method)) continue;
                    if (method.IsAbstract) { if (!FindSame(methods, method)) methods.Add(method); }
                    else implemented.Add(method);
                }
        }

        private static bool FindSame(MethodList list, MethodSymbol method)
        {
            for (int i = 0; i < list.Count; i++)
                if (string.Equals(list.GetItem(i).Name, method.Name, System.StringComparison.OrdinalIgnoreCase) && list.GetItem(i).HasSameSignature(method))
                    return true;
            return false;
        }
    }
}
