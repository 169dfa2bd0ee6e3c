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
}
