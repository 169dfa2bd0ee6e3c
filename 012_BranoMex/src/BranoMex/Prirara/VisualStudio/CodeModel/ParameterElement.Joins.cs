namespace BranoMex.Prirara.VisualStudio.CodeModel
{
    /// <summary>How a parameter is passed, as ParameterElement maps it to a DTE parameter kind.</summary>
    public enum ParameterFlags { None, Const, Var, Out }

    /// <summary>What ParameterElement reads of a parameter declared in source (TreeNode = CodeCompletion.ParameterElement).</summary>
    public static class ParameterElementJoins
    {
        extension(CodeCompletion.ParameterElement parameter)
        {
            /// <summary>The declaration node the parameter was read from (Node): its source range.</summary>
            public ParseTree.SyntaxNode Range { get { return parameter.Node; } }
        }

        extension(CoreModel.ParameterSymbol parameter)
        {
            /// <summary>
            /// How the parameter is passed. A source parameter answers from its declaration's
            /// modifier (const, Kind's var/out); one from metadata from Modifier and IsReadOnly.
            /// </summary>
            public ParameterFlags PassFlags
            {
                get
                {
                    var source = parameter as CodeCompletion.ParameterElement;
                    var declaration = source == null ? null : source.Node as ParseTree.Parameter;
                    if (declaration != null && declaration.Modifier != null && declaration.Modifier.Token.Kind == Tokens.TokenKind.Const) return ParameterFlags.Const;
                    var mode = source != null ? source.Kind : parameter.Modifier;
                    if (mode == CoreModel.ParameterMode.Var) return ParameterFlags.Var;
                    if (mode == CoreModel.ParameterMode.Out) return ParameterFlags.Out;
                    return parameter.IsReadOnly ? ParameterFlags.Const : ParameterFlags.None;
                }
            }
        }

        extension(CoreModel.ICodeNode owner)
        {
            /// <summary>The type declaring the member a parameter belongs to (a code-model member's DeclaringType); null for any other owner.</summary>
            public CoreModel.TypeReference Parent { get { var member = owner as CoreModel.IMemberElement; return member == null ? null : member.DeclaringType; } }
        }
    }
}
