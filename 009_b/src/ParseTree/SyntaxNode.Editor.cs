namespace ParseTree
{
    using System;

    // The names the Visual Studio integration (012) reads the parse tree by, for what the nodes
    // hold under other names.
    public abstract partial class SyntaxNode
    {
        /// <summary>The parsed file the node belongs to (Root).</summary>
        public CompilationUnit File
        {
            get { return Root; }
        }

        /// <summary>The node's token: where it stands in the source (Token).</summary>
        public BranoMex.Prirara.TokenWrapper.TokenItem Info
        {
            get { return Token; }
        }

        /// <summary>The nearest ancestor of the kind (FindFirstNodeOfType); null when there is none.</summary>
        public SyntaxNode FindParent(MessageCode kind)
        {
            return FindFirstNodeOfType(kind);
        }

        /// <summary>The declaration that contains the node (the node itself when it is one): the nearest named symbol up the parents, the type the editor inserts into; null at unit level.</summary>
        public NamedSymbol GetContainer()
        {
            for (SyntaxNode node = this; node != null; node = node.Parent)
                if (node is NamedSymbol container) return container;
            return null;
        }

        /// <summary>A descendant of the kind (FindDescendantOfKind: direct children first, then deeper); null when there is none.</summary>
        public SyntaxNode FindDescendant(MessageCode kind)
        {
            return FindDescendantOfKind(kind);
        }

        /// <summary>The nearest ancestor of the kind (FindParent), as the editor's keyword states look it up.</summary>
        public SyntaxNode FindAncestor(MessageCode kind)
        {
            return FindFirstNodeOfType(kind);
        }

        /// <summary>The nearest ancestor of the kind, or the node itself when includeSelf is set and it is of that kind.</summary>
        public SyntaxNode FindParent(MessageCode kind, bool includeSelf)
        {
            return FindFirstNodeOfType(kind, includeSelf);
        }

        /// <summary>The nearest ancestor of one of the kinds.</summary>
        public SyntaxNode FindParent(MessageCode[] kinds)
        {
            return FindFirstNodeOfType(kinds);
        }

        /// <summary>The nearest ancestor of one of the kinds, from the node itself when includeSelf is set.</summary>
        public SyntaxNode FindParent(MessageCode[] kinds, bool includeSelf)
        {
            return FindFirstNodeOfType(kinds, includeSelf);
        }

        /// <summary>Whether an ancestor is of one of the kinds (IsNodeUnderType).</summary>
        public bool IsInside(params MessageCode[] kinds)
        {
            return IsNodeUnderType(kinds);
        }

        /// <summary>The child at the index (this[index]).</summary>
        public SyntaxNode GetChild(int index)
        {
            return this[index];
        }

        /// <summary>The first child; null for a node without children.</summary>
        public SyntaxNode FirstChild()
        {
            return ChildCount == 0 ? null : this[0];
        }

        /// <summary>The last child; null for a node without children.</summary>
        public SyntaxNode LastChild()
        {
            return ChildCount == 0 ? null : this[ChildCount - 1];
        }

        /// <summary>The method implementation the node lies in, the node itself when it is one; null outside any.</summary>
        public MethodDeclaration EnclosingMember()
        {
            return FindFirstNodeOfType(typeof(MethodDeclaration), true) as MethodDeclaration;
        }

        /// <summary>Where the node starts, as a line and a column (GetStartPointAsInts).</summary>
        public void GetStartPosition(out int line, out int column)
        {
            GetStartPointAsInts(out line, out column);
        }

        /// <summary>Where the node ends, as a line and a column (GetEndPointAsInts).</summary>
        public void GetEndPosition(out int line, out int column, bool codeOnly)
        {
            GetEndPointAsInts(out line, out column, codeOnly);
        }

        /// <summary>Where the node starts, as a line and a column (GetStartPointAsInts).</summary>
        public void StartPoint(out int line, out int column)
        {
            GetStartPointAsInts(out line, out column);
        }

        /// <summary>Where the node ends, as a line and a column, with or without its trailing comments (GetEndPointAsInts).</summary>
        public void EndPoint(out int line, out int column, bool codeOnly)
        {
            GetEndPointAsInts(out line, out column, codeOnly);
        }
    }

    public sealed partial class CompilationUnit
    {
        /// <summary>The interface section's last type section, after whose last child a new type is inserted; null when the interface declares no types.</summary>
        public TypeSection TypeSection
        {
            get
            {
                NamespaceDeclaration unit = Unit;
                if (unit == null || unit.InterfaceSection == null) return null;
                TypeSection last = null;
                foreach (object child in unit.InterfaceSection)
                    if (child is TypeSection section) last = section;
                return last;
            }
        }

        /// <summary>The node whose children are the unit's top-level declarations (the unit itself: its child is the namespace or unit it declares).</summary>
        public SyntaxNode TopNode
        {
            get { return this; }
        }

        /// <summary>The namespace or unit the file declares (Namespace).</summary>
        public NamespaceDeclaration Unit
        {
            get { return Namespace; }
        }

        /// <summary>The messages of the parse (the root's Notifications, which gather the nodes').</summary>
        public ItemsCollection Messages
        {
            get { return Notifications; }
        }

        /// <summary>The source file's path (FileName).</summary>
        public string Path
        {
            get { return FileName; }
        }

        /// <summary>The node at a line and column (FindNodeAt).</summary>
        public SyntaxNode NodeAt(int line, int column)
        {
            return FindNodeAt(line, column);
        }
    }
}
