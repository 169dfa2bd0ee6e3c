// What 012's ProjectInfo reads on 009's code model under its own names.
namespace BranoMex.Prirara.VisualStudio.Utilities
{
    internal static class ProjectInfoJoins
    {
        /// <summary>
        /// The type's declaration node number index: a type written in parts has one per part
        /// (SourceClass.Declarations), any other source type its one Node; null past the last.
        /// </summary>
        public static b.SyntaxNode get_SourceNodes(this a.SourceTypeBase type, int index)
        {
            a.SourceClass parts = type as a.SourceClass;
            if (parts != null && parts.Declarations.Count > 0)
                return index < parts.Declarations.Count ? parts.Declarations[index] : null;
            return index == 0 ? type.Node : null;
        }
    }
}
