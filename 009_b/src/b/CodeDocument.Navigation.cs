namespace SyntaxTree
{
    /// <summary>
    /// An entry of the editor's navigation bar (012's PriraraNavigationBar and CodeWindowManager):
    /// a type or member declaration of the document, shown by its text with its kind's image.
    /// </summary>
    public class NavigationEntry
    {
        public NavigationEntry(ParseTree.SyntaxNode node, string text)
        {
            Node = node;
            Text = text;
        }

        public ParseTree.SyntaxNode Node { get; private set; }

        public string Text { get; private set; }

        /// <summary>The declaration's kind (the entry's image in the bar).</summary>
        public ParseTree.MessageCode NodeType
        {
            get { return Node.NodeType; }
        }
    }
}

namespace ParseTree
{
    using System.Collections.Generic;
    using SyntaxTree;

    /// <summary>
    /// The document's navigation bar: its types (class, record and interface declarations, nested
    /// ones too) and the members declared in the selected one, with the entries the caret is in.
    /// </summary>
    public partial class CodeDocument
    {
        private readonly List<NavigationEntry> typesList = new List<NavigationEntry>();
        private readonly List<NavigationEntry> membersList = new List<NavigationEntry>();
        private bool needsDropdownRefresh = true;

        public List<NavigationEntry> FTypesList { get { return typesList; } }

        public List<NavigationEntry> FMembersList { get { return membersList; } }

        /// <summary>The type entries (FTypesList), as the code window manager reads them.</summary>
        public System.Collections.IList TypeModels { get { return typesList; } }

        /// <summary>The type entry the caret is in; -1 for none.</summary>
        public int TypeIndex { get; private set; } = -1;

        /// <summary>The member entry the caret is in; -1 for none.</summary>
        public int MemberIndex { get; private set; } = -1;

        /// <summary>The entries are from an earlier parse (SetUnit sets it) or none were built yet: CreateDropdownData builds them again.</summary>
        public bool NeedsDropdownRefresh
        {
            get { return needsDropdownRefresh; }
            set { needsDropdownRefresh = value; }
        }

        /// <summary>Lists the document's types; the member list waits for a type to be chosen.</summary>
        public void CreateDropdownData()
        {
            typesList.Clear();
            membersList.Clear();
            TypeIndex = -1;
            MemberIndex = -1;
            if (Root != null)
                CollectTypes(Root);
            needsDropdownRefresh = false;
        }

        private void CollectTypes(SyntaxNode node)
        {
            foreach (SyntaxNode child in node.Children)
            {
                if (child == null)
                    continue;
                Scope type = child as Scope;
                if (type != null)
                    typesList.Add(new NavigationEntry(type, type.FullName ?? type.Name));
                CollectTypes(child);
            }
        }

        /// <summary>
        /// Selects the innermost type and then the member the caret is in. A caret in a method of
        /// the implementation section selects the method's declaration and the type declaring it.
        /// </summary>
        public void UpdateDropdowns(SourcePosition caret)
        {
            int typeIndex = -1;
            for (int i = 0; i < typesList.Count; i++)
            {
                if (Contains(typesList[i].Node, caret) && (typeIndex < 0 || Contains(typesList[typeIndex].Node, typesList[i].Node.GetStartPoint())))
                    typeIndex = i;
            }
            MethodDeclaration method = null;
            if (typeIndex < 0 && Root != null)
            {
                method = Root.FindNodeAt(caret.Line, caret.Column)?.GetOutermostMethod();
                if (method != null)
                    typeIndex = typesList.FindIndex(entry => entry.Node == method.FindName());
            }
            if (typeIndex != TypeIndex || membersList.Count == 0)
            {
                TypeIndex = typeIndex;
                membersList.Clear();
                if (typeIndex >= 0)
                    InitializeMemberFromType(typesList[typeIndex].Node);
            }
            MemberIndex = -1;
            for (int i = 0; i < membersList.Count; i++)
            {
                MethodNode declaration = membersList[i].Node as MethodNode;
                if (Contains(membersList[i].Node, caret) || (method != null && declaration != null && Root.FindImplementation(declaration, Host) == method))
                    MemberIndex = i;
            }
        }

        /// <summary>Lists the members the type declares itself (not those of types nested in it).</summary>
        public void InitializeMemberFromType(SyntaxNode type)
        {
            membersList.Clear();
            if (type != null)
                CollectMembers(type);
        }

        /// <summary>The type chosen in the bar: its members are listed and no member is selected.</summary>
        public void SelectType(SyntaxNode type)
        {
            TypeIndex = typesList.FindIndex(entry => entry.Node == type);
            InitializeMemberFromType(type);
            MemberIndex = -1;
        }

        private void CollectMembers(SyntaxNode node)
        {
            foreach (SyntaxNode child in node.Children)
            {
                if (child == null || child is Scope)
                    continue;
                DisplayNodeBase member = child as DisplayNodeBase;
                if (member != null)
                    membersList.Add(new NavigationEntry(member, member.DisplayText));
                else
                    CollectMembers(child);
            }
        }

        private static bool Contains(SyntaxNode node, SourcePosition position)
        {
            return node.GetStartPoint() <= position && position <= node.GetEndPoint();
        }
    }
}
