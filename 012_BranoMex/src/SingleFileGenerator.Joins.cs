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
