namespace CoreModel
{
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// What the compiler asks of the resolver of referenced assemblies (ValidatorBase.Resolver):
    /// loading references, the namespaces and types they declare, and their identities.
    /// FrontEnd.AssemblyImporter answers it over the assemblies' metadata.
    /// </summary>
    public abstract partial class TypeResolver : TypeScope
    {
        /// <summary>The type called name (upper-case full name), as ResolveType finds it.</summary>
        public TypeReference FindType(string name)
        {
            return ResolveType(name);
        }

        /// <summary>
        /// Loads the assembly in file and makes its types known; friend: this project may see its
        /// internal types, whose InternalsVisibleTo names go to friendNames (when given).
        /// </summary>
        public abstract AssemblyName LoadAssembly(string file, bool friend, List<string> friendNames);

        /// <summary>Loads assembly (or, when null, the file) as LoadAssembly does.</summary>
        public abstract AssemblyName LoadAssemblyName(string file, bool friend, Assembly assembly);

        /// <summary>The loaded assemblies, in load order.</summary>
        public abstract int ReferenceCount { get; }
        public abstract AssemblyName GetReference(int index);

        /// <summary>The same as ReferenceCount and GetReference (the aspect host's names).</summary>
        public int AssemblyCount { get { return ReferenceCount; } }
        public AssemblyName GetAssemblyName(int index) { return GetReference(index); }

        /// <summary>Whether a loaded assembly declares a type in namespace name (upper-case) or below it.</summary>
        public abstract bool IsKnownNamespace(string name);

        /// <summary>
        /// Inserts the known namespaces (upper-case keys) that are name or below it (every one for
        /// an empty name) into list at index, leaving out those list holds: a uses clause's
        /// "name.*", the completion list's namespaces under a prefix. True when there was one.
        /// </summary>
        public abstract bool AddNamespaces(string name, int index, List<string> list);

        /// <summary>The namespace name (upper-case) as the assemblies spell it; null when none declares it.</summary>
        public abstract string GetNamespaceSpelling(string name);

        /// <summary>Whether a loaded assembly declares a type of that upper-case full name.</summary>
        public abstract bool TypeExists(string name);

        /// <summary>Whether a type of that name, or a generic type of that name with any arity, is declared.</summary>
        public abstract bool IsKnownType(string name);

        /// <summary>The type of that name this project may use (public, or internal to a friend); null when none.</summary>
        public abstract TypeReference FindCanonicalUserType(string name);

        /// <summary>The usable types called name, with or without generic arity ("NAME", "NAME`1", ...); null when none.</summary>
        public abstract TypeReference[] FindListOfAlternatesFor(string name);

        /// <summary>Adds the usable top-level types of the given namespaces (upper-case) to types.</summary>
        public abstract void CollectReferencedTypes(IList<string> namespaces, IList<TypeReference> types);
    }
}
