// The names the completion window (CompletionSet) reads on 009's code model and 010's tokenizer,
// forwarding to the members that hold them: the provider's list at a position and its option to
// offer types of namespaces not in uses, an item's full name and committed text, and the token
// under the caret.
global using ჯ = Parsing.InvalidContextException;
global using ჰ = Parsing.CompletionUnavailableException;
// An override item, whose kind (Method, Property) OnCommit switches on and whose ᆴ() gives the
// member code to insert (ParseTree.MemberHint, CreateOverrideEntries).
global using ჵ = ParseTree.MemberHint;
// The node kind whose non-expression parents end listIdentifier's walk up (ParseTree.ParseNode, as the
// completion provider's DetermineExpectedType walks through them).
global using __nf3234d8d26b06771855663a2 = ParseTree.ParseNode;

namespace App.Interop
{
    public static class CompletionSetCodeModelNames
    {
        extension(global::CodeCompletion.CodeCompletionProvider provider)
        {
            /// <summary>The completion list at the position (GetCompletions).</summary>
            public global::BranoMex.Prirara.CodeModel.IDEListItemCollection ᆯ(global::ParseTree.CodeDocument document, global::ParseTree.SourcePosition position)
            {
                return provider.GetCompletions(document, position);
            }

            /// <summary>Records the chosen item as the scope's most recent (RecordSelection).</summary>
            public void ᆱ(global::BranoMex.Prirara.CodeModel.IDEListItemCollection items, global::ParseTree.CompletionItem item)
            {
                provider.RecordSelection(items, item);
            }

            /// <summary>The scope's most recent chosen name that starts with prefix, or null (GetRecentSelection).</summary>
            public string ᆾ(global::BranoMex.Prirara.CodeModel.IDEListItemCollection items, string prefix)
            {
                return provider.GetRecentSelection(items, prefix);
            }

            /// <summary>The completion context at the position (GetSymbolContext; 009's BuildContext is internal).</summary>
            public global::CodeCompletion.SymbolContext ᅴ(global::ParseTree.CodeDocument document, global::ParseTree.SourcePosition position, bool includeMembers, bool resolveTypes)
            {
                return provider.GetSymbolContext(document, position, includeMembers, resolveTypes);
            }

            /// <summary>The type a name stands for where member, scope and document are (FindType; 009's ᆊ of these is internal).</summary>
            public global::CoreModel.TypeReference ᆊ(global::CoreModel.MethodSymbol member, global::CoreModel.TypeReference scope, global::ParseTree.CodeDocument document, string name)
            {
                return provider.FindType(member, scope, document, name);
            }

            /// <summary>A type's name as it is written at the context, shortened by the uses in force there (FindOriginalText).</summary>
            public string __n3b0b16952f489e41933588ce(global::CodeCompletion.SymbolContext context, global::CoreModel.TypeReference type)
            {
                return provider.FindOriginalText(context, type);
            }

            /// <summary>Types of namespaces not in uses are offered, qualified (AllowUnqualified).</summary>
            public bool ष
            {
                get { return provider.AllowUnqualified; }
                set { provider.AllowUnqualified = value; }
            }
        }

        extension(global::ParseTree.CompletionItem item)
        {
            /// <summary>The dotted name of a type item shown as "Name (Qualifier)" (FullName).</summary>
            public string ᆶ { get { return item.FullName; } }

            /// <summary>The text committed for the item: the text it inserts when chosen (InsertText), else its Name.</summary>
            public string ᆳ()
            {
                return item.InsertText ?? item.Name;
            }
        }

        extension(global::ParseTree.MemberHint hint)
        {
            /// <summary>The override's declaration and the accessors it needs (CreateOverrideEntries).</summary>
            public global::Configuration.ParseOptions[] ᆴ()
            {
                return hint.CreateOverrideEntries();
            }
        }

        extension(global::ParseTree.SyntaxNode node)
        {
            /// <summary>The nearest enclosing node of the type (FindFirstNodeOfType).</summary>
            public global::ParseTree.SyntaxNode ᅲ(System.Type type)
            {
                return node.FindFirstNodeOfType(type);
            }

            /// <summary>The nearest enclosing node of the kind, the node itself included when includeSelf (FindFirstNodeOfType).</summary>
            public global::ParseTree.SyntaxNode ᅲ(global::ParseTree.MessageCode kind, bool includeSelf)
            {
                return node.FindFirstNodeOfType(kind, includeSelf);
            }
        }

        extension(global::ParseTree.ParseNode node)
        {
            /// <summary>The kind of the node's token (Token.Kind).</summary>
            public global::Tokens.TokenKind ᅮ { get { return node.Token.Kind; } }
        }

        extension(global::CoreModel.TypeReference type)
        {
            /// <summary>The type's full name, its namespace included (FullName).</summary>
            public string ᆷ { get { return type.FullName; } }

            /// <summary>The number of the type's generic parameters (GenericParameterCount).</summary>
            public int ᆸ { get { return type.GenericParameterCount; } }

            /// <summary>The type's generic parameter at the index (GetGenericParameter).</summary>
            public global::CoreModel.GenericParameterSymbol ᆹ(int index)
            {
                return type.GetGenericParameter(index);
            }
        }

        extension(global::ParseTree.NamedSymbol symbol)
        {
            /// <summary>The declared type name (TypeName), as an operator's signature names its operand type.</summary>
            public string ᆌ { get { return symbol.TypeName; } }
        }

        extension(global::Editing.LineTokenizer tokenizer)
        {
            /// <summary>The token at the line and column (PositionToToken).</summary>
            public global::BranoMex.Prirara.TokenWrapper.TokenItem ڞ(int line, int column)
            {
                return tokenizer.PositionToToken(line, column);
            }
        }
    }
}
