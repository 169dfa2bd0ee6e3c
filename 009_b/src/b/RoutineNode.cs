namespace b
{
    /// <summary>
    /// A method in the parse tree, declared (MethodNode) or implemented (MethodDeclaration): its
    /// header and the documentation comments written before it.
    /// </summary>
    public interface RoutineNode
    {
        MethodHeaderNode Header { get; }

        string GetDocumentation();
    }

    /// <summary>
    /// A method with a body (MethodImplementation, MethodDeclaration): a body that ends in an
    /// "ensure" block stores the block on it.
    /// </summary>
    public interface IMethodBody
    {
        EnsureBlock EnsureSection { get; set; }
    }
}
