namespace ParseTree
{
    /// <summary>
    /// A method in the parse tree, declared (MethodNode) or implemented (MethodDeclaration): its
    /// header and the documentation comments written before it.
    /// </summary>
    public interface RoutineNode
    {
        MethodHeaderNode Header { get; }

        /// <summary>Whether a modifier or directive of this kind is written on the method.</summary>
        bool HasModifier(Tokens.TokenKind kind);

        string GetDocumentation();
    }

    /// <summary>
    /// A method with a body (MethodImplementation, MethodDeclaration): a body that ends in an
    /// "ensure" block stores the block on it; its "require" block comes before the body.
    /// </summary>
    public interface IMethodBody
    {
        EnsureBlock EnsureSection { get; set; }
        RequireBlock RequireSection { get; }
    }
}
