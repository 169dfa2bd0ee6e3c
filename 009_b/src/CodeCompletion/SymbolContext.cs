/*
 * SymbolContext holds the state of one completion request as plain get/set properties that callers
 * fill in and read back: caret position, document, scope, member, expected and target types,
 * prefix, and result collections. No property checks its value or keeps it consistent with
 * another. The syntax nodes around the caret form a ChainLink list that the context reaches
 * through Head, Current and Tail. Each link wraps a node and reads its node type and token kind
 * from it. Two static helpers decide visibility: GetAccessLevel gives the relation from one type
 * to another, and IsTypeAccessible walks a nested type's enclosing types outward, testing each
 * level against that relation.
 */
namespace CodeCompletion
{
    using System.Collections.Generic;
    using ParseTree;
    using Compiler;
    using Tokens;

    /// <summary>
    /// Mutable bag of state for one completion request.
    /// </summary>
    public partial class SymbolContext
    {
        private CompletionMode fKind;
        private SourcePosition fPosition;
        private CodeDocument fDocument;
        private TypeReference fScope;
        private ICodeElement fMember;
        private IndexerDeclaration fDeclaration;
        private bool fIsStatic;
        private SyntaxNode fCurrentNode;
        private SyntaxNode fParentNode;
        /// <summary>
        /// Head, Current and Tail point into the same ChainLink list by convention only; each
        /// setter stores what it is given, so nothing checks that Current lies between Head and
        /// Tail.
        /// </summary>
        private ChainLink fHead;
        private ChainLink fCurrent;
        private ChainLink fTail;
        private List<CoreModel.MethodSymbol> fSymbols;
        private TypeReference fExpectedType;
        private string fPrefix;
        private CustomAttributeCollection fAttributes;
        private BranoMex.Prirara.CodeModel.IDEListItemCollection fListItems;
        private TypeReference fTargetType;
        private CompletionOptions fOptions;
        private CompletionItem fSelectedItem;
        private TypeReference fSelfType;
        private bool fIsResolved;

        /// <summary>
        /// Every field keeps its default (null, false or the enum's zero value) until a property is
        /// set.
        /// </summary>
        public SymbolContext()
        {
        }

        /// <summary>
        /// The copy takes only member, scope and document; every other field starts at its default.
        /// </summary>
        public SymbolContext(SymbolContext other)
        {
            fMember = other.fMember;
            fScope = other.fScope;
            fDocument = other.fDocument;
        }

        /// <summary>
        /// Returns the mask of member access levels that fromType has toward targetType, as
        /// computed by Helpers.GetTypeRelation with its third argument true.
        /// </summary>
        public static TypeFindMethodsMask GetAccessLevel(TypeReference fromType, CodeDocument document, TypeReference targetType)
        {
            // With no originating type, for example at file level, only public members are
            // reachable.
            if (fromType == null)
                return TypeFindMethodsMask.None;
            else
                return CoreModel.Helpers.GetTypeRelation(fromType, targetType, true);
        }

        /// <summary>
        /// For a target two levels deep, A.B.C, the call on C recurses to B and then to A. A has no
        /// enclosing type, so it passes if it is a source type or public. A's NestedAccess is then
        /// tested for B, and B's NestedAccess for C. The first level that fails returns false
        /// through every frame.
        /// </summary>
        public static bool IsTypeAccessible(TypeReference fromType, CodeDocument document, TypeReference targetType)
        {
            // A nested type is reachable only if every enclosing type is reachable and its own
            // nested access level allows it; checked recursively outward.
            TypeReference nestedIn = targetType.NestedIn;

            if (nestedIn != null)
            {
                if (!IsTypeAccessible(fromType, document, nestedIn))
                    return false;
                if (!CoreModel.Helpers.IsAccessible(nestedIn.NestedAccess, GetAccessLevel(fromType, document, targetType)))
                    return false;
                // A nested type that passes both checks is reported accessible whatever its own
                // IsPublic value is.
                return true;
            }

            // Types defined in source are always treated as accessible; metadata types must be
            // public.
            return targetType is SourceTypeBase || targetType.IsPublic;
        }

        public SourcePosition Position
        {
            get { return fPosition; }
            set { fPosition = value; }
        }

        public CodeDocument Document
        {
            get { return fDocument; }
            set { fDocument = value; }
        }

        public TypeReference Scope
        {
            get { return fScope; }
            set { fScope = value; }
        }

        public ICodeElement Member
        {
            get { return fMember; }
            set { fMember = value; }
        }

        public IndexerDeclaration Declaration
        {
            get { return fDeclaration; }
            set { fDeclaration = value; }
        }

        public bool IsStatic
        {
            get { return fIsStatic; }
            set { fIsStatic = value; }
        }

        public SyntaxNode CurrentNode
        {
            // Setting CurrentNode to null brings back the fallback to OriginalNode.
            get { return fCurrentNode ?? OriginalNode; }
            set { fCurrentNode = value; }
        }

        public SyntaxNode ParentNode
        {
            get { return fParentNode; }
            set { fParentNode = value; }
        }

        public ChainLink Head
        {
            get { return fHead; }
            set { fHead = value; }
        }

        public ChainLink Current
        {
            get { return fCurrent; }
            set { fCurrent = value; }
        }

        public ChainLink Tail
        {
            get { return fTail; }
            set { fTail = value; }
        }

        /// <summary>
        /// Items is another name for Locals and reads Locals on every access.
        /// </summary>
        public List<object> Items
        {
            get { return Locals; }
        }

        public CompletionMode Kind
        {
            get { return fKind; }
            set { fKind = value; }
        }

        public List<CoreModel.MethodSymbol> Symbols
        {
            get { return fSymbols; }
            set { fSymbols = value; }
        }

        public TypeReference ExpectedType
        {
            get { return fExpectedType; }
            set { fExpectedType = value; }
        }

        public string Prefix
        {
            get { return fPrefix; }
            set { fPrefix = value; }
        }

        public CustomAttributeCollection Attributes
        {
            get { return fAttributes; }
            set { fAttributes = value; }
        }

        public BranoMex.Prirara.CodeModel.IDEListItemCollection ListItems
        {
            get { return fListItems; }
            set { fListItems = value; }
        }

        public TypeReference TargetType
        {
            get { return fTargetType; }
            set { fTargetType = value; }
        }

        public CompletionOptions Options
        {
            get { return fOptions; }
            set { fOptions = value; }
        }

        public CompletionItem SelectedItem
        {
            get { return fSelectedItem; }
            set { fSelectedItem = value; }
        }

        public TypeReference SelfType
        {
            get { return fSelfType; }
            set { fSelfType = value; }
        }

        public bool IsResolved
        {
            get { return fIsResolved; }
            set { fIsResolved = value; }
        }
    }

    /// <summary>
    /// Doubly linked node in the chain of syntax nodes around the caret; links are not kept
    /// consistent automatically.
    /// </summary>
    public partial class ChainLink
    {
        private SyntaxNode fNode;
        private ChainLink fNext;
        private ChainLink fPrevious;

        /// <summary>
        /// Passing previous or next sets only this link's own pointers; the neighbours' Next and
        /// Previous must be assigned separately for the chain to run both ways.
        /// </summary>
        public ChainLink(SyntaxNode node, ChainLink previous = null, ChainLink next = null)
        {
            Node = node;
            fPrevious = previous;
            fNext = next;
        }

        public ChainLink Next
        {
            get { return fNext; }
            set { fNext = value; }
        }

        public ChainLink Previous
        {
            get { return fPrevious; }
            set { fPrevious = value; }
        }

        public SyntaxNode Node
        {
            get { return fNode; }
            set { fNode = value; }
        }

        /// <summary>
        /// NodeType and TokenKind read through Node, so Node must be non-null, and TokenKind also
        /// needs the node's Token.
        /// </summary>
        public MessageCode NodeType
        {
            get { return Node.NodeType; }
        }

        public TokenKind TokenKind
        {
            get { return Node.Token.Kind; }
        }

        public MessageCode PreviousNodeType
        {
            // The first link has no previous node, so the Previous properties fall back to the
            // enum's default value.
            get { return Previous != null ? Previous.Node.NodeType : default(MessageCode); }
        }

        /// <summary>
        /// On the first link this gives default(TokenKind); a previous link whose Node is null
        /// still throws.
        /// </summary>
        public TokenKind PreviousTokenKind
        {
            get { return Previous != null ? Previous.Node.Token.Kind : default(TokenKind); }
        }
    }
}
