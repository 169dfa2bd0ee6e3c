// The names the navigation bar reads on 009's code model, forwarding to the members that hold
// them: the chosen declaration's type, unit and container, a method declaration's header, the
// implementation a declaration is matched with, and whether the caret lies in a listed member.
namespace App.Interop
{
    public static class NavigationBarCodeModelNames
    {
        extension(global::b.SyntaxNode node)
        {
            /// <summary>The type declaration the node lies in (EnclosingContainer), else the node itself.</summary>
            public global::b.SyntaxNode Type { get { return (global::b.SyntaxNode)node.EnclosingContainer() ?? node; } }

            /// <summary>The compilation unit the node belongs to (Root).</summary>
            public global::b.CompilationUnit ParentUnit { get { return node.Root; } }

            /// <summary>The type declaration the node lies in (EnclosingContainer).</summary>
            public global::b.NamedSymbol GetContainer() { return node.EnclosingContainer(); }

            /// <summary>The implementation in the node's unit of the method whose header is given, by its qualified name (FindMemberByName on the implementation section).</summary>
            public global::b.MethodDeclaration FindMember(global::b.MethodHeaderNode header, string name, bool ignoreSignature, global::a.CodeCompletionProvider provider)
            {
                global::b.CompilationUnit unit = node.Root;
                if (unit == null || unit.Namespace == null || unit.Namespace.ImplementationSection == null)
                    return null;
                return unit.Namespace.ImplementationSection.FindMemberByName(header, name, ignoreSignature, provider);
            }
        }

        extension(global::b.MethodNode method)
        {
            /// <summary>The method declaration's header (Header): its parent is the declaration, whose name qualifies the implementation's.</summary>
            public global::b.MethodHeaderNode Namespace { get { return method.Header; } }
        }

        extension(global::b.MethodDeclaration declaration)
        {
            /// <summary>A method implementation is its own implementation.</summary>
            public global::b.MethodDeclaration Implementation { get { return declaration; } }
        }

        extension(global::b.CodeDocument document)
        {
            /// <summary>The caret lies in none of the listed members (MemberIndex -1): the member bar shows gray.</summary>
            public bool MembersGrayed { get { return document.MemberIndex < 0; } }

            /// <summary>The provider the implementation lookup resolves the headers' types with (Host).</summary>
            public global::a.CodeCompletionProvider FGeneralCompilerError { get { return document.Host; } }
        }
    }
}

/// <summary>The navigation bar's name for the declaration a method header belongs to (a type or method declaration's name; b.NamedSymbol's and b.TypeNameNode's own Name win for those).</summary>
public static class NavigationBarNodeNames
{
    extension(b.SyntaxNode node)
    {
        /// <summary>The name of a method declaration (its header's name, LeafName) or of a named declaration; "" for other nodes.</summary>
        public string Name
        {
            get
            {
                b.MethodNode method = node as b.MethodNode;
                if (method != null)
                    return method.Header == null || method.Header.Name == null ? "" : method.Header.Name.LeafName;
                b.NamedSymbol named = node as b.NamedSymbol;
                return named == null ? "" : named.Name;
            }
        }
    }
}
