namespace SyntaxTree
{
    /// <summary>
    /// The class body node that EditorSupport.BlockPositions reads a section's insertion positions from: 009's
    /// ParseTree.TypeBodyNode (BufferUtil's TypeBodyNode), which converts to it.
    /// </summary>
    public partial class TypeBody
    {
        public TypeBody(ParseTree.TypeBodyNode body)
        {
            Body = body;
        }

        public ParseTree.TypeBodyNode Body { get; private set; }

        public static implicit operator TypeBody(ParseTree.TypeBodyNode body)
        {
            return body == null ? null : new TypeBody(body);
        }
    }
}
