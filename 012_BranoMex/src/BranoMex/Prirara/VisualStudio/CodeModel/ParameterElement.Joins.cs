namespace BranoMex.Prirara.VisualStudio.CodeModel
{
    /// <summary>What ParameterElement reads of a parameter declared in source (TreeNode = a.ParameterElement).</summary>
    public static class ParameterElementJoins
    {
        extension(a.ParameterElement parameter)
        {
            /// <summary>The declaration node the parameter was read from (Node): its source range.</summary>
            public b.SyntaxNode Range { get { return parameter.Node; } }
        }
    }
}
