namespace ParseTree
{
    public sealed partial class CompilationUnit
    {
        /// <summary>The namespaces the unit uses: its interface uses clause, then its implementation one.</summary>
        public NamespaceList Uses
        {
            get
            {
                NamespaceList list = new NamespaceList();
                NamespaceDeclaration main = Namespace;
                if (main == null)
                    return list;
                if (main.InterfaceSection != null && main.InterfaceSection.NameList != null && main.InterfaceSection.NameList.Names != null)
                    foreach (string name in main.InterfaceSection.NameList.Names)
                        list.Add(name);
                if (main.ImplementationSection != null && main.ImplementationSection.NameList != null && main.ImplementationSection.NameList.Names != null)
                    foreach (string name in main.ImplementationSection.NameList.Names)
                        list.Add(name);
                return list;
            }
        }
    }
}
