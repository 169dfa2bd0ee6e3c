namespace BranoMex.Prirara.VisualStudio.CodeModel
{
    /// <summary>What ClassElement reads of a type's declaration nodes (ContainerNode = b.NamedSymbol, MarkerItem = b.Scope) and of a source type (TypeNode = a.SourceClass).</summary>
    public static class ClassElementJoins
    {
        extension(b.NamedSymbol node)
        {
            /// <summary>The attribute sections written before the declaration (Attributes).</summary>
            public b.AttributeSectionCollection AttributeNodes { get { return node.Attributes; } }
        }

        extension(b.Scope node)
        {
            /// <summary>The keyword that opens the definition ("class", "record", "interface"): text inserted before it lands among the type's modifiers.</summary>
            public b.SyntaxNode Entity
            {
                get
                {
                    for (int i = 0; i < node.ChildCount; i++)
                        if (node[i] is b.KeywordNode && !(node[i] is b.VisibilityNode))
                            return node[i];
                    return null;
                }
            }

            /// <summary>The modifier keyword of that kind written before the definition's keyword; null when none is.</summary>
            public b.SyntaxNode PrecedingToken(Tokens.TokenKind kind)
            {
                b.ModifierNode modifiers = node.Modifiers;
                if (modifiers != null)
                    for (int i = 0; i < modifiers.ChildCount; i++)
                        if (modifiers[i] != null && modifiers[i].Token != null && modifiers[i].Token.Kind == kind)
                            return modifiers[i];
                return null;
            }
        }

        extension(a.SourceClass type)
        {
            /// <summary>Every declaration of the type, one per part (Declarations).</summary>
            public System.Collections.Generic.List<b.NamedSymbol> Parts { get { return type.Declarations; } }
        }
    }
}
