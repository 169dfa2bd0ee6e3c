// The single-file generator's and buffer command's names for what 009's parse tree holds
// (SingleFileGenerator, BufferCommand).
public static class SingleFileGeneratorJoins
{
    extension(ParseTree.CompilationUnit unit)
    {
        /// <summary>The unit's top node: the unit itself, whose children are its namespace declaration.</summary>
        public ParseTree.SyntaxNode TopNode { get { return unit; } }

        /// <summary>The first node of a kind below the unit (FindDescendantOfKind).</summary>
        public ParseTree.SyntaxNode FindDescendant(ParseTree.MessageCode kind) { return unit.FindDescendantOfKind(kind); }
    }

    extension(ParseTree.Scope declaration)
    {
        /// <summary>The written names of the declaration's ancestors, lower-cased (null when it names none).</summary>
        public System.Collections.Generic.List<string> BaseClasses
        {
            get
            {
                if (declaration.Ancestors == null)
                    return null;
                System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
                foreach (ParseTree.IReturnReference ancestor in declaration.Ancestors)
                    names.Add(ancestor.GetString(false).ToLower());
                return names;
            }
        }
    }

    extension(CodeCompletion.CodeCompletionProvider provider)
    {
        /// <summary>The provider's document table service: the provider itself (RenameDocument).</summary>
        public CodeCompletion.CodeCompletionProvider CodeDomService { get { return provider; } }

        /// <summary>Moves a renamed file's document to its new path (RenameDocument).</summary>
        public void FileRenamed(string oldPath, string newPath) { provider.RenameDocument(oldPath, newPath); }
    }

    extension(ParseTree.SyntaxNode node)
    {
        /// <summary>The node starting on a line, or the one spanning it (FindNodeLeft).</summary>
        public ParseTree.SyntaxNode FindNodeAtLine(int line, bool includeHidden) { return node.FindNodeLeft(line, includeHidden); }
    }

    extension(ParseTree.ItemsCollection messages)
    {
        /// <summary>How many of the messages are errors.</summary>
        public int ErrorCount()
        {
            int count = 0;
            foreach (ParseTree.CompilerMessage message in messages)
                if (message.Severity == ParseTree.MessageSeverity.Error)
                    count++;
            return count;
        }
    }
}
