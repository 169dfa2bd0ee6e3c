namespace CodeCompletion
{
    using System.Collections.Generic;
    using ParseTree;
    using Tokens;

    // The rest of SymbolContext and ChainLink: what the completion provider's methods read and
    // set on a request beside the first file's state, and the other names they give that state.
    // The chain runs from the node at the cursor (Head) outward to the root (Tail): a link's
    // Next is its parent's link, its Previous the inner one.

    public partial class SymbolContext
    {
        private List<object> fLocals;
        private List<CoreModel.MemberDefinition> fOverloads;
        private List<ParseTree.MethodSignature> fSignatures;
        private ChainLink fHoverTarget;
        private SyntaxNode fCursorNode;
        private SyntaxNode fNodeAtOffset;
        private SyntaxNode fCurrentToken;
        private ChainLink fCaret;
        private ChainLink fNameLink;

        /// <summary>The link being looked at (the same as Current).</summary>
        public ChainLink Link
        {
            get { return Current; }
            set { Current = value; }
        }

        /// <summary>The same as Current.</summary>
        public ChainLink CurrentLink
        {
            get { return Current; }
            set { Current = value; }
        }

        /// <summary>The link of the node at the cursor (the same as Head).</summary>
        public ChainLink FirstLink
        {
            get { return Head; }
            set { Head = value; }
        }

        /// <summary>The same as Head.</summary>
        public ChainLink First
        {
            get { return Head; }
        }

        /// <summary>Where local collection starts (the same as Head).</summary>
        public ChainLink Start
        {
            get { return Head; }
        }

        /// <summary>The link of the root (the same as Tail).</summary>
        public ChainLink LastLink
        {
            get { return Tail; }
            set { Tail = value; }
        }

        /// <summary>The same as CurrentNode.</summary>
        public SyntaxNode Node
        {
            get { return CurrentNode; }
            set { CurrentNode = value; }
        }

        /// <summary>The hints collected for a call's parameters (the same list as ParameterHints); null when none are asked for.</summary>
        public CustomAttributeCollection ParameterInfo
        {
            get { return ParameterHints; }
            set { ParameterHints = value; }
        }

        /// <summary>The node the chain starts from, after GetContext skipped the nodes that carry no context.</summary>
        public SyntaxNode ContextNode { get; set; }

        /// <summary>The node the request was made on, before any skipping.</summary>
        public SyntaxNode OriginalNode { get; set; }

        /// <summary>The node at the cursor (the node the request was made on, unless set).</summary>
        public SyntaxNode CursorNode
        {
            get { return fCursorNode ?? OriginalNode; }
            set { fCursorNode = value; }
        }

        /// <summary>The node an expression's evaluation started from.</summary>
        public SyntaxNode StartNode { get; set; }

        /// <summary>The node at the cursor offset itself (the node the request was made on, unless set).</summary>
        public SyntaxNode NodeAtOffset
        {
            get { return fNodeAtOffset ?? OriginalNode; }
            set { fNodeAtOffset = value; }
        }

        /// <summary>The token node at the cursor (the node the request was made on, unless set).</summary>
        public SyntaxNode CurrentToken
        {
            get { return fCurrentToken ?? OriginalNode; }
            set { fCurrentToken = value; }
        }

        /// <summary>The link a hover asks about (the cursor's, Head, unless set): only a lookup starting at its node records what it finds.</summary>
        public ChainLink HoverTarget
        {
            get { return fHoverTarget ?? Head; }
            set { fHoverTarget = value; }
        }

        /// <summary>The link the caret is in (the cursor's, Head, unless set).</summary>
        public ChainLink Caret
        {
            get { return fCaret ?? Head; }
            set { fCaret = value; }
        }

        /// <summary>The link of the name being completed (the cursor's, Head, unless set).</summary>
        public ChainLink NameLink
        {
            get { return fNameLink ?? Head; }
            set { fNameLink = value; }
        }

        /// <summary>What a lookup found for the hovered name (a member, field, property or local) and the type it was found in.</summary>
        public object FoundSymbol { get; set; }
        public CoreModel.TypeReference FoundSymbolOwner { get; set; }

        /// <summary>What the evaluated name stands for (a local, parameter or member).</summary>
        public object ResultContext { get; set; }

        /// <summary>The symbol at the cursor GetSymbolAt gives: what the lookups recorded for the cursor's name (a member found on a type, else the name's local, parameter or member).</summary>
        public CoreModel.Symbol ResolvedSymbol { get { return (FoundSymbol ?? ResultContext) as CoreModel.Symbol; } }

        public CoreModel.TypeReference ResultType { get; set; }
        public CoreModel.TypeReference DeclaredType { get; set; }
        public CoreModel.TypeReference NodeCompletionParentType { get; set; }

        /// <summary>The hints a parameter-hint request collects (GetParameterHints).</summary>
        public CustomAttributeCollection ParameterHints { get; set; }

        /// <summary>The overloads a call resolves among; null when they are not collected.</summary>
        public List<CoreModel.MemberDefinition> Overloads
        {
            get { return fOverloads; }
            set { fOverloads = value; }
        }

        /// <summary>The signatures of the built-in routines offered as hints.</summary>
        public List<ParseTree.MethodSignature> Signatures
        {
            get
            {
                if (fSignatures == null) fSignatures = new List<ParseTree.MethodSignature>();
                return fSignatures;
            }
        }

        /// <summary>The locals in scope while a body is resolved (parameters, locals, a lambda's parameters).</summary>
        public List<object> Locals
        {
            get
            {
                if (fLocals == null) fLocals = new List<object>();
                return fLocals;
            }
        }

        /// <summary>The completion list being filled.</summary>
        public BranoMex.Prirara.CodeModel.IDEListItemCollection CompletionList { get; set; }

        /// <summary>The same as CompletionList.</summary>
        public BranoMex.Prirara.CodeModel.IDEListItemCollection CompletionProposals
        {
            get { return CompletionList; }
            set { CompletionList = value; }
        }

        public bool InImplementation { get; set; }
        public bool IsResolving { get; set; }
        public string ExpectedName { get; set; }

        /// <summary>The document whose unit is looked in (the same as Document).</summary>
        public CodeDocument Unit
        {
            get { return Document; }
            set { Document = value; }
        }

        /// <summary>The provider the request is answered by.</summary>
        public CodeCompletionProvider Provider { get; set; }

        /// <summary>The chain of links, from the node at the cursor outward (the same as Head).</summary>
        public ChainLink Chain
        {
            get { return Head; }
        }

        /// <summary>The document types are looked up from (the same as Document).</summary>
        public CodeDocument Source
        {
            get { return Document; }
        }

        /// <summary>The same as Source.</summary>
        public CodeDocument Module
        {
            get { return Document; }
        }

        /// <summary>Whether the cursor is in the implementation section (the same as InImplementation).</summary>
        public bool IsImplementation
        {
            get { return InImplementation; }
        }

        /// <summary>
        /// Whether the implementation section's uses clause is searched too: it is in the implementation
        /// section (InImplementation).
        /// </summary>
        public bool IncludeImplementationUses
        {
            get { return InImplementation; }
        }
    }

    public partial class ChainLink
    {
        /// <summary>The link of the parent node (the same as Next).</summary>
        public ChainLink Parent
        {
            get { return Next; }
        }

        /// <summary>The same as Next.</summary>
        public ChainLink Outer
        {
            get { return Next; }
        }

        /// <summary>The link of the inner node (the same as Previous).</summary>
        public ChainLink Inner
        {
            get { return Previous; }
        }

        /// <summary>The node's kind (the same as NodeType).</summary>
        public MessageCode Kind
        {
            get { return NodeType; }
        }

        /// <summary>The same as NodeType.</summary>
        public MessageCode NodeKind
        {
            get { return NodeType; }
        }

        /// <summary>The inner node's kind (the same as PreviousNodeType).</summary>
        public MessageCode InnerKind
        {
            get { return PreviousNodeType; }
        }

        /// <summary>The same as PreviousNodeType.</summary>
        public MessageCode PreviousKind
        {
            get { return PreviousNodeType; }
        }

        /// <summary>The inner node's token kind (the same as PreviousTokenKind).</summary>
        public TokenKind InnerToken
        {
            get { return PreviousTokenKind; }
        }

        /// <summary>The same as PreviousTokenKind.</summary>
        public TokenKind PreviousTokenType
        {
            get { return PreviousTokenKind; }
        }

        /// <summary>The parent node's kind; the root has none and gives the enum's default.</summary>
        public MessageCode ParentNodeType
        {
            get { return Next != null ? Next.Node.NodeType : default(MessageCode); }
        }

        /// <summary>The same as ParentNodeType.</summary>
        public MessageCode NextNodeType
        {
            get { return ParentNodeType; }
        }

        /// <summary>The node's token.</summary>
        public BranoMex.Prirara.TokenWrapper.TokenItem Token
        {
            get { return Node.Token; }
        }
    }
}
