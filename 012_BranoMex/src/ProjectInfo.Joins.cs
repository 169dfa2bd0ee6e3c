// What 012's ProjectInfo reads on 009's code model under its own names.
namespace BranoMex.Prirara.VisualStudio.Utilities
{
    internal static class ProjectInfoJoins
    {
        /// <summary>
        /// The type's declaration node number index: a type written in parts has one per part
        /// (SourceClass.Declarations), any other source type its one Node; null past the last.
        /// </summary>
        public static ParseTree.SyntaxNode get_SourceNodes(this CodeCompletion.SourceTypeBase type, int index)
        {
            CodeCompletion.SourceClass parts = type as CodeCompletion.SourceClass;
            if (parts != null && parts.Declarations.Count > 0)
                return index < parts.Declarations.Count ? parts.Declarations[index] : null;
            return index == 0 ? type.Node : null;
        }
    }
}
