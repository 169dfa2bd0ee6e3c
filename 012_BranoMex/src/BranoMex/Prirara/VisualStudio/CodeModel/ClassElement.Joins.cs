namespace BranoMex.Prirara.VisualStudio.CodeModel
{
    /// <summary>What ClassElement reads of a type's declaration nodes (ContainerNode = ParseTree.NamedSymbol, MarkerItem = ParseTree.Scope) and of a source type (TypeNode = CodeCompletion.SourceClass).</summary>
    public static class ClassElementJoins
    {
        extension(ParseTree.NamedSymbol node)
        {
            /// <summary>The attribute sections written before the declaration (Attributes).</summary>
            public ParseTree.AttributeSectionCollection AttributeNodes { get { return node.Attributes; } }
        }

        extension(ParseTree.Scope node)
        {
            /// <summary>The keyword that opens the definition ("class", "record", "interface"): text inserted before it lands among the type's modifiers.</summary>
            public ParseTree.SyntaxNode Entity
            {
                get
                {
                    for (int i = 0; i < node.ChildCount; i++)
                        if (node[i] is ParseTree.KeywordNode && !(node[i] is ParseTree.VisibilityNode))
                            return node[i];
                    return null;
                }
            }

            /// <summary>The modifier keyword of that kind written before the definition's keyword; null when none is.</summary>
            public ParseTree.SyntaxNode PrecedingToken(Tokens.TokenKind kind)
            {
                ParseTree.ModifierNode modifiers = node.Modifiers;
                if (modifiers != null)
                    for (int i = 0; i < modifiers.ChildCount; i++)
                        if (modifiers[i] != null && modifiers[i].Token != null && modifiers[i].Token.Kind == kind)
                            return modifiers[i];
                return null;
            }
        }

        extension(CodeCompletion.SourceClass type)
        {
            /// <summary>Every declaration of the type, one per part (Declarations).</summary>
            public System.Collections.Generic.List<ParseTree.NamedSymbol> Parts { get { return type.Declarations; } }
        }
    }
}
