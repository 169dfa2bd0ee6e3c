// The names the navigation bar reads on 009's code model, forwarding to the members that hold
// them: the chosen declaration's type, unit and container, a method declaration's header, the
// implementation a declaration is matched with, and whether the caret lies in a listed member.
namespace App.Interop
{
    public static class NavigationBarCodeModelNames
    {
        extension(global::ParseTree.SyntaxNode node)
        {
            /// <summary>The type declaration the node lies in (EnclosingContainer), else the node itself.</summary>
            public global::ParseTree.SyntaxNode Type { get { return (global::ParseTree.SyntaxNode)node.EnclosingContainer() ?? node; } }

            /// <summary>The compilation unit the node belongs to (Root).</summary>
            public global::ParseTree.CompilationUnit ParentUnit { get { return node.Root; } }

            /// <summary>The type declaration the node lies in (EnclosingContainer).</summary>
            public global::ParseTree.NamedSymbol GetContainer() { return node.EnclosingContainer(); }

            /// <summary>The implementation in the node's unit of the method whose header is given, by its qualified name (FindMemberByName on the implementation section).</summary>
            public global::ParseTree.MethodDeclaration FindMember(global::ParseTree.MethodHeaderNode header, string name, bool ignoreSignature, global::CodeCompletion.CodeCompletionProvider provider)
            {
                global::ParseTree.CompilationUnit unit = node.Root;
                if (unit == null || unit.Namespace == null || unit.Namespace.ImplementationSection == null)
                    return null;
                return unit.Namespace.ImplementationSection.FindMemberByName(header, name, ignoreSignature, provider);
            }
        }

        extension(global::ParseTree.MethodNode method)
        {
            /// <summary>The method declaration's header (Header): its parent is the declaration, whose name qualifies the implementation's.</summary>
            public global::ParseTree.MethodHeaderNode Namespace { get { return method.Header; } }
        }

        extension(global::ParseTree.MethodDeclaration declaration)
        {
            /// <summary>A method implementation is its own implementation.</summary>
            public global::ParseTree.MethodDeclaration Implementation { get { return declaration; } }
        }

        extension(global::ParseTree.CodeDocument document)
        {
            /// <summary>The caret lies in none of the listed members (MemberIndex -1): the member bar shows gray.</summary>
            public bool MembersGrayed { get { return document.MemberIndex < 0; } }

            /// <summary>The provider the implementation lookup resolves the headers' types with (Host).</summary>
            public global::CodeCompletion.CodeCompletionProvider FGeneralCompilerError { get { return document.Host; } }
        }
    }
}

/// <summary>The navigation bar's name for the declaration a method header belongs to (a type or method declaration's name; ParseTree.NamedSymbol's and ParseTree.TypeNameNode's own Name win for those).</summary>
public static class NavigationBarNodeNames
{
    extension(ParseTree.SyntaxNode node)
    {
        /// <summary>The name of a method declaration (its header's name, LeafName) or of a named declaration; "" for other nodes.</summary>
        public string Name
        {
            get
            {
                ParseTree.MethodNode method = node as ParseTree.MethodNode;
                if (method != null)
                    return method.Header == null || method.Header.Name == null ? "" : method.Header.Name.LeafName;
                ParseTree.NamedSymbol named = node as ParseTree.NamedSymbol;
                return named == null ? "" : named.Name;
            }
        }
    }
}
