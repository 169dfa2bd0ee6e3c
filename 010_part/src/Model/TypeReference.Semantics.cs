namespace ڄ
{
    /// <summary>Members of the type model that the semantic hub's files read (CompilerProject, the resolvers, the type elements).</summary>
    public abstract partial class TypeReference
    {
        /// <summary>An enum declared as a set of flags (its values combine with "or"; "in" tests a flag).</summary>
        public virtual bool IsEnumFlags { get { return false; } }

        /// <summary>The metaclass of a class ("class of T"), once one is made for it.</summary>
        public virtual TypeReference MetaClass { get; set; }

        /// <summary>A type read from a referenced assembly (not compiled from source).</summary>
        public virtual bool IsExternal { get { return false; } }

        /// <summary>
        /// The member called upperName that the type declares (and, unless declaredOnly, that its
        /// parents declare); null when there is none. exclude is a member not to count.
        /// </summary>
        public MemberDefinition FindMember(string upperName, MemberDefinition exclude, CodeModel.LookupFlags flags, bool declaredOnly)
        {
            for (TypeReference type = this; type != null; type = declaredOnly ? null : type.ParentType)
                foreach (MemberDefinition member in type.members)
                    if (member != exclude && string.Equals(member.Name, upperName, System.StringComparison.OrdinalIgnoreCase))
                        return member;
            return null;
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
