namespace SyntaxTree
{
    /// <summary>
    /// The class body node that EditorSupport.BlockPositions reads a section's insertion positions from: 009's
    /// b.TypeBodyNode (BufferUtil's TypeBodyNode), which converts to it.
    /// </summary>
    public partial class Ⴟ
    {
        public Ⴟ(b.TypeBodyNode body)
        {
            Body = body;
        }

        public b.TypeBodyNode Body { get; private set; }

        public static implicit operator Ⴟ(b.TypeBodyNode body)
        {
            return body == null ? null : new Ⴟ(body);
        }
    }
}
