namespace BranoMex.Prirara.VisualStudio.CodeModel
{
    /// <summary>Where AttributeElement finds the syntax node of an attribute written in source: its declaring type's attribute sections.</summary>
    internal static class AttributeElementJoins
    {
        /// <summary>
        /// The first attribute node, over the declarations of the source type the element's parent names,
        /// whose name is the attribute type's (with or without the "Attribute" suffix, any qualifier);
        /// null for an attribute read from metadata.
        /// </summary>
        public static ParseTree.AttributeNode SourceNode(CodeObject element, CoreModel.CustomAttribute attribute)
        {
            EnvDTE.CodeType owner = element.Parent as EnvDTE.CodeType;
            CoreModel.TypeReference attributeType = attribute.GetAttributeType();
            CodeCompletion.SourceClass source = owner == null || attributeType == null ? null : element.Model.MetadataModel.FindType(CodeHelper.ParseName(owner.FullName)) as CodeCompletion.SourceClass;
            if (source == null)
                return null;
            string typeName = attributeType.Name;
            string shortName = typeName.EndsWith("Attribute") ? typeName.Substring(0, typeName.Length - "Attribute".Length) : typeName;
            foreach (ParseTree.NamedSymbol declaration in source.Declarations)
            {
                if (declaration.Attributes == null)
                    continue;
                foreach (ParseTree.AttributeSection section in declaration.Attributes)
                    for (int i = 0; i < section.ChildCount; i++)
                    {
                        ParseTree.AttributeNode node = section[i] as ParseTree.AttributeNode;
                        if (node == null || node.Name == null)
                            continue;
                        string written = node.Name.GetString(false);
                        written = written.Substring(written.LastIndexOf('.') + 1);
                        if (string.Equals(written, typeName, System.StringComparison.OrdinalIgnoreCase) || string.Equals(written, shortName, System.StringComparison.OrdinalIgnoreCase))
                            return node;
                    }
            }
            return null;
        }
    }
}
