namespace ڄ
{
    // Where a node or member stands, under the name the resolvers (MemberResolver, MemberResolver2,
    // TypeSynthesizer, ExpressionVerifier) read it: the same object as Position.
    public abstract partial class ExpressionNode
    {
        /// <summary>The same as Position.</summary>
        public SourcePosition Location { get { return Position; } }
    }

    public abstract partial class MemberDefinition
    {
        /// <summary>The same as Position.</summary>
        public SourcePosition Location { get { return Position; } }
    }

    public partial class Engine
    {
        /// <summary>Marks the current token's start in position (the same as MarkLocation).</summary>
        public void SetLocation(SourcePosition position) { MarkStart(position); }
    }
}
