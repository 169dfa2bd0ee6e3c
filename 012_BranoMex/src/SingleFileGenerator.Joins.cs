// The single-file generator's and buffer command's names for what 009's parse tree holds
// (SingleFileGenerator, BufferCommand).
public static class SingleFileGeneratorJoins
{
    extension(b.CompilationUnit unit)
    {
        /// <summary>The unit's top node: the unit itself, whose children are its namespace declaration.</summary>
        public b.SyntaxNode TopNode { get { return unit; } }

        /// <summary>The first node of a kind below the unit (FindDescendantOfKind).</summary>
        public b.SyntaxNode FindDescendant(b.MessageCode kind) { return unit.FindDescendantOfKind(kind); }
    }

    extension(b.Scope declaration)
    {
        /// <summary>The written names of the declaration's ancestors, lower-cased (null when it names none).</summary>
        public System.Collections.Generic.List<string> BaseClasses
        {
            get
            {
                if (declaration.Ancestors == null)
                    return null;
                System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
                foreach (b.IReturnReference ancestor in declaration.Ancestors)
                    names.Add(ancestor.GetString(false).ToLower());
                return names;
            }
        }
    }

    extension(a.CodeCompletionProvider provider)
    {
        /// <summary>The provider's document table service: the provider itself (RenameDocument).</summary>
        public a.CodeCompletionProvider CodeDomService { get { return provider; } }

        /// <summary>Moves a renamed file's document to its new path (RenameDocument).</summary>
        public void FileRenamed(string oldPath, string newPath) { provider.RenameDocument(oldPath, newPath); }
    }

    extension(b.SyntaxNode node)
    {
        /// <summary>The node starting on a line, or the one spanning it (FindNodeLeft).</summary>
        public b.SyntaxNode FindNodeAtLine(int line, bool includeHidden) { return node.FindNodeLeft(line, includeHidden); }
    }

    extension(b.ItemsCollection messages)
    {
        /// <summary>How many of the messages are errors.</summary>
        public int ErrorCount()
        {
            int count = 0;
            foreach (b.CompilerMessage message in messages)
                if (message.Severity == b.MessageSeverity.Error)
                    count++;
            return count;
        }
    }
}
