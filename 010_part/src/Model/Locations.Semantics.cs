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

    public partial class CallNode
    {
        /// <summary>The same as SetMethodName(name, upperName).</summary>
        public void SetName(string name, string upperName) { SetMethodName(name, upperName); }

        /// <summary>The call's result type (the same as ResolvedType).</summary>
        public TypeReference ResultType { get { return ResolvedType; } set { ResolvedType = value; } }
    }

    public partial class ResolutionContext
    {
        /// <summary>The member being resolved (the same as CurrentMember).</summary>
        public DisplayContext CurrentMethod { get { return CurrentMember; } }
    }
}
