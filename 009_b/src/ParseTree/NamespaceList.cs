namespace ParseTree
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The namespaces a unit uses (CompilationUnit.Uses, SymbolContext.Uses), in source order:
    /// what a name is looked up in and whether a qualified name's namespace is in use.
    /// </summary>
    public class NamespaceList : List<string>
    {
        public NamespaceList()
        {
        }

        public NamespaceList(IEnumerable<string> names) : base(names)
        {
        }

        /// <summary>Whether the list holds name, compared with or without regard to case.</summary>
        public bool Contains(bool ignoreCase, string name)
        {
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            foreach (string item in this)
                if (string.Equals(item, name, comparison))
                    return true;
            return false;
        }
    }
}
