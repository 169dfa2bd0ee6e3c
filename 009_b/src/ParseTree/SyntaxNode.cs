/*
 * Builds and queries a parse tree in which each node holds an optional starting token, a parent
 * link, an ordered child list and a list of compiler messages, and reads tokens from one TokenList
 * cursor shared by the nodes that parse from it. A node built from a reader runs DoParse at once,
 * and the parse helpers here read the current token, append child nodes and advance the cursor.
 * Add and AddAndSync link each child to its parent and copy the child's messages upward at the
 * moment it is added. Sibling navigation, code-only end points and documentation lookup read
 * sibling indices that only SetSiblingIndex assigns, so it has to run after the tree is built. The
 * remaining members climb ancestors, search children by kind, type, name or source position, and
 * rebuild the text as source or XML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using CodeCompletion;
using BranoMex.Prirara.Compiler.Properties;

namespace ParseTree
{
    using TokenKind = Tokens.TokenKind;
    using TokenCategory = Tokens.TokenCategory;

    public abstract partial class SyntaxNode : IEnumerable
    {
        /// <summary>
        /// The token the node starts at, taken from reader.Current by Initialize or passed to the
        /// token constructor. Leaves report their text and positions from it, and InsertChild at
        /// index 0 replaces it with the new first child's token.
        /// </summary>
        private BranoMex.Prirara.TokenWrapper.TokenItem fLocation;
        /// <summary>
        /// Assigned by Add, AddAndSync and InsertChild and cleared by Remove. GetRoot, the
        /// FindFirstNodeOfType overloads and GetNextNode climb this link.
        /// </summary>
        private SyntaxNode fParent;
        /// <summary>
        /// Position among the parent's children. Only SetSiblingIndex writes it, so a freshly added
        /// child keeps 0 until the tree is renumbered, and NextSibling, PrevSibling,
        /// GetEndPoint(true) and GetDocumentation all depend on it.
        /// </summary>
        protected int fSiblingIndex;
        /// <summary>
        /// The token cursor, shared by reference with the nodes built from the same reader. Every
        /// parse helper reads Current and advances this cursor, so nodes consume tokens one after
        /// another in source order.
        /// </summary>
        protected internal TokenList Reader;
        private StringCollection fLocalIdentifiers;
        /// <summary>
        /// Set only by the three-argument AttachNotification. Attaching a ready CompilerMessage, or
        /// copying a child's messages in Add, leaves it unchanged.
        /// </summary>
        private bool fHasNotification;
        /// <summary>
        /// Holds the handlers of the NodeParse event, which Notify invokes.
        /// </summary>
        private EventHandler fNodeParse;

        /// <summary>
        /// The kind of node, supplied by each subclass. Most searches in this class compare against
        /// this value rather than the CLR type.
        /// </summary>
        public abstract MessageCode NodeType { get; }

        public int ChildCount
        {
            // Zero both for a node that never had children (fNodes still null) and for one whose
            // children were all removed.
            get { return (fNodes != null ? fNodes.Count : 0); }
        }

        /// <summary>The number of children (as ChildCount); this[i] reads them.</summary>
        public int Count
        {
            get { return ChildCount; }
        }

        /// <summary>The children in order, read-only; empty for a leaf.</summary>
        public System.Collections.Generic.IList<SyntaxNode> Children
        {
            get
            {
                // The read-only wrapper reflects later changes to the child list. A leaf gets a
                // new empty array on each call.
                return fNodes != null ? (System.Collections.Generic.IList<SyntaxNode>)fNodes.AsReadOnly() : new SyntaxNode[0];
            }
        }

        /// <summary>The messages attached to the node (as Notifications); empty when it parsed cleanly.</summary>
        public ItemsCollection Errors
        {
            get { return Notifications; }
        }

        /// <summary>The node's text as written, without the comments attached to it (GetString(false)).</summary>
        public string GetSourceText()
        {
            return GetString(false);
        }

        /// <summary>The node's text as written (GetString(false)).</summary>
        public string Text
        {
            get { return GetString(false); }
        }

        /// <summary>The nearest enclosing declared symbol (a type declaration): FindFirstNodeOfType(NamedSymbol).</summary>
        public NamedSymbol GetEnclosingSymbol()
        {
            // The type-based search uses IsInstanceOfType, so subclasses of NamedSymbol count too.
            // It starts at the parent, so a NamedSymbol never returns itself.
            return FindFirstNodeOfType(typeof(NamedSymbol)) as NamedSymbol;
        }

        /// <summary>The nearest enclosing node of one of the kinds (FindFirstNodeOfType).</summary>
        public SyntaxNode FindEnclosing(params MessageCode[] kinds)
        {
            return FindFirstNodeOfType(kinds);
        }

        /// <summary>The nearest enclosing type declaration of one of two kinds (FindFirstNodeOfType); null when there is none.</summary>
        public NamedSymbol FindEnclosing(MessageCode kind, MessageCode otherKind)
        {
            // The as-cast also yields null when the nearest node of either kind is not a
            // NamedSymbol.
            return FindFirstNodeOfType(new MessageCode[] { kind, otherKind }) as NamedSymbol;
        }

        /// <summary>The node's text (GetString); with includeAll, the comments attached to it too.</summary>
        public string GetText(bool includeAll = false)
        {
            return GetString(includeAll);
        }

        /// <summary>
        /// Follows the last child at each level down to a leaf and returns that leaf's token.
        /// Contains uses it as the end of the node.
        /// </summary>
        private BranoMex.Prirara.TokenWrapper.TokenItem GetLastToken()
        {
            if (ChildCount > 0)
                return GetLastChild().GetLastToken();
            else
                return fLocation;
        }

        private string GetNormalizedText()
        {
            // IsEqual and the name lookups compare nodes through this form, which is built from
            // the code-only text.
            return Utilities.TextHelper.Normalize(GetString(false));
        }

        protected internal CompilationUnit GetRoot()
        {
            // Climbs parent links to the top. The cast throws InvalidCastException when the
            // topmost node is not a CompilationUnit, for example on a detached subtree.
            SyntaxNode self = this;
            while (self.fParent != null)
                self = self.fParent;
            return (CompilationUnit)self;
        }

        //
        // Virtual methods
        //
        protected virtual bool GetExtendEnd()
        {
            // Default for ExtendsEnd; subclasses override it.
            return false;
        }
        protected virtual string GetBanner()
        {
            // Default for Banner; subclasses override it.
            return "...";
        }
        /// <summary>
        /// Called from the SyntaxNode(TokenList) constructor through Initialize. An override
        /// therefore runs before the derived constructor's body and must not depend on fields that
        /// body assigns.
        /// </summary>
        protected virtual void DoParse()
        {
        }
        protected virtual string XmlParams()
        {
            var s = new StringBuilder();
            // Only childless code nodes get a token attribute. The token text is inserted as it
            // stands.
            if (ChildCount == 0 && IsCodeNode)
                s.AppendFormat(" token=\"{0}\"", fLocation.Text);
            return s.ToString();
        }
        protected virtual string ToXML(int indent = 0)
        {
            // Writes one element named after the node's CLR type, indented two spaces per level,
            // and puts each child's element on its own line between the tags. A node A with one
            // code leaf B holding "x" gives "<A>", then "  <B token="x">", then "  </B>", then
            // "</A>", joined by CRLF.
            StringBuilder s = new StringBuilder();
            var tag = this.GetType().Name;
            for (int i = 0; i < indent; i++)
            {
                s.Append("  ");
            }
            s.AppendFormat("<{0}", tag);
            s.Append(XmlParams());
            s.Append(">\r\n");
            // The enumerator walks fNodes directly, so hidden children such as whitespace and
            // comments appear in the XML as well.
            foreach (SyntaxNode child in this)
            {
                s.Append(child.ToXML(indent + 1));
                s.Append("\r\n");
            }
            for (int i = 0; i < indent; i++)
            {
                s.Append("  ");
            }
            s.AppendFormat("</{0}>", tag);
            return s.ToString();
        }
        protected string GetTrimmedString()
        {
            // ToString includes hidden children, so TrimmedText also contains comment text.
            // GetDocumentation relies on this when it reads doc comments.
            return ToString().Trim();
        }
        protected string JoinNames(string[] names)
        {
            // Joins with dots and no trailing separator: {"a","b","c"} gives "a.b.c", and an empty
            // array gives "".
            StringBuilder s = new StringBuilder();
            for (int i = 0; i < names.Length; i++)
            {
                if (i > 0)
                    s.Append('.');
                s.Append(names[i]);
            }
            return s.ToString();
        }
        protected void Initialize(TokenList reader, bool parse = false)
        {
            // The node starts at whatever token is current when it is created, before DoParse
            // moves the reader.
            fLocation = reader.Current;
            Reader = reader;
            if (parse)
                DoParse();
        }
        protected void SetSiblingIndex(int index)
        {
            fSiblingIndex = index;
            // Renumbers this node and then, recursively, every descendant. A child receives its
            // index in this node's list, so calling it on the root once the tree is built gives
            // every node a correct SiblingIndex.
            for (int i = 0; i < ChildCount; i++)
            {
                this[i].SetSiblingIndex(i);
            }
        }
        protected virtual string[] GetXmlDocNames()
        {
            return new string[0];
        }

        //
        // Internal Methods
        //
        internal void ParseComments()
        {
            // Consumes a run of Comment and DocComment tokens as child nodes. It stops at the first
            // other kind and leaves it unconsumed.
            while (!Reader.AtEnd)
            {
                if (Reader.PeekKind() == TokenKind.Comment)
                    Add(new ListNode(Reader, Reader.Current));
                else if (Reader.PeekKind() == TokenKind.DocComment)
                    Add(new CommentNode(Reader, Reader.Current));
                else
                    break;
                // Add does not move the reader, hence the explicit Next after each comment.
                Reader.Next();
            }
        }
        internal void ParseWhitespace()
        {
            // Takes the current token as whitespace without checking its kind, then advances.
            Add(new WhitespaceNode(Reader, Reader.Current));
            Reader.Next();
        }
        internal AttributeSectionCollection ParseAttributes()
        {
            AttributeSection attribute;
            AttributeSectionCollection result = new AttributeSectionCollection();
            // The loop ends only when the current token stops being an OpenBracket, which depends
            // on the AttributeSection constructor moving Reader past the section. Each section
            // goes both into the tree and into the returned collection.
            while (Reader.PeekKind() == TokenKind.OpenBracket)
            {
                attribute = new AttributeSection(Reader);
                Add(attribute);
                result.Add(attribute);
            }
            return result;
        }
        internal void AddMisplacedAttributes(NodeList attributes)
        {
            if (attributes != null)
            {
                foreach (AttributeSection attribute in attributes)
                {
                    // The error is attached before Add, so Add copies it into this node's messages
                    // along with any the attribute already had. The attribute is kept in the tree
                    // so its text is not lost.
                    attribute.AttachNotification(MessageKind.Error, Resources.AttributeNotAllowed, MessageSeverity.Value0);
                    Add(attribute);
                }
            }
        }
        internal void ParseInactiveRegion()
        {
            // Current must be a DirectiveToken; the cast throws otherwise. After Next, Position -
            // 1 is the directive's own index, so every skipped range below starts at the
            // directive.
            var directive = (DirectiveToken)Reader.Current;
            Reader.Next();
            if (directive.ElseIndex < 0)
            {
                // A negative EndIndex is overwritten with Reader.Count, so the skipped range
                // reaches the end of the token list. Later readers of this directive then see the
                // new value.
                if (directive.EndIndex < 0)
                    directive.EndIndex = Reader.Count;
                Add(new SkippedNode(Reader, Reader.Position - 1, directive.EndIndex));
                // The current token is tested right after the skipped node is built, so that
                // constructor decides where the reader stands. A closing EndIf found there becomes
                // its own DirectiveBlock and is consumed.
                if (!Reader.AtEnd && Reader.Current is DirectiveToken && ((DirectiveToken)Reader.Current).Kind == ElementKind.EndIf)
                {
                    Add(new DirectiveBlock((DirectiveToken)Reader.Current));
                    Reader.Next();
                }
            }
            else
            {
                // With an else index, only the tokens up to the Else are skipped. The Else
                // directive is kept and consumed, so the caller parses the tokens after it as
                // ordinary code.
                Add(new SkippedNode(Reader, Reader.Position - 1, directive.ElseIndex));
                if (Reader.Current is DirectiveToken && ((DirectiveToken)Reader.Current).Kind == ElementKind.Else)
                {
                    Add(new DirectiveBlock((DirectiveToken)Reader.Current));
                    Reader.Next();
                }
            }
        }
        internal void ParseDirective()
        {
            var directive = (DirectiveToken)Reader.Current;
            switch (directive.Kind)
            {
                // The directive is always kept as a block. When directive.Value is not defined on
                // the reader, the region is skipped; otherwise only the directive is passed, and
                // the following tokens parse normally.
                case ElementKind.Value3:
                    Add(new DirectiveBlock(directive));
                    if (!Reader.IsDefined(directive.Value))
                        ParseInactiveRegion();
                    else
                        Reader.Next();
                    return;
                // Same as the case above, with the condition reversed: the region is skipped when
                // the symbol is defined.
                case ElementKind.Value4:
                    Add(new DirectiveBlock(directive));
                    if (Reader.IsDefined(directive.Value))
                        ParseInactiveRegion();
                    else
                        Reader.Next();
                    return;
                // Skips everything up to EndIndex without any symbol test, keeps a closing EndIf
                // as a block when one is current, and advances once more whether or not it found
                // one.
                case ElementKind.Value5:
                    Add(new DirectiveBlock(directive));
                    Reader.Next();
                    Add(new SkippedNode(Reader, Reader.Position - 1, directive.EndIndex));
                    if (Reader.Current is DirectiveToken && ((DirectiveToken)Reader.Current).Kind == ElementKind.EndIf)
                        Add(new DirectiveBlock((DirectiveToken)Reader.Current));
                    Reader.Next();
                    return;
                // An If directive takes the inactive-region path with no symbol test at all.
                case ElementKind.If:
                    Add(new DirectiveBlock(directive));
                    ParseInactiveRegion();
                    return;
                case ElementKind.Define:
                    // The symbol is recorded on the reader, so IsDefined checks on later
                    // directives read through the same reader see it.
                    Reader.Define(directive.Value);
                    Add(new DirectiveBlock(directive));
                    Reader.Next();
                    return;
                default:
                    // Any other directive kind is kept as a block and passed over with no effect
                    // on the following tokens.
                    Add(new DirectiveBlock(directive));
                    Reader.Next();
                    return;
            }
        }
        /// <summary>
        /// Appends the current token to the trailing TokenExpressionNode, starting a new one when the
        /// last child is not an expression. Consecutive tokens therefore group into one expression.
        /// Token categories not listed below add nothing, and the reader is not advanced here.
        /// </summary>
        internal void ParseToken()
        {
            // The test is on NodeType, so any last child whose kind is Expression receives the
            // token, not only a TokenExpressionNode created here.
            if (GetLastChild() == null || GetLastChild().NodeType != MessageCode.Expression)
                Add(new TokenExpressionNode(Reader, Reader.Current));
            switch (Reader.Current.Category)
            {
                case TokenCategory.Value2:
                    GetLastChild().Add(new ListNode(Reader, Reader.Current));
                    break;
                case TokenCategory.Value3:
                    // A QualifiedName is built from the reader rather than from the current token,
                    // so its constructor reads the name from Reader itself.
                    GetLastChild().Add(new QualifiedName(Reader, QualifiedNameMode.Value0));
                    break;
                case TokenCategory.Value1:
                    GetLastChild().Add(new KeywordNode(Reader, Reader.Current));
                    break;
                case TokenCategory.Value5:
                    GetLastChild().Add(new OperatorNode(Reader, Reader.Current));
                    break;
                case TokenCategory.Value6:
                    GetLastChild().Add(new LiteralNode(Reader, Reader.Current));
                    break;
                case TokenCategory.Value4:
                    GetLastChild().Add(new StringNode(Reader, Reader.Current));
                    break;
                case TokenCategory.Value0:
                    GetLastChild().Add(new WhitespaceNode(Reader, Reader.Current));
                    break;
                case TokenCategory.Value7:
                    GetLastChild().Add(new ListNode(Reader, Reader.Current));
                    break;
            }
        }
        internal void ParseUntil(TokenKind stopKind, bool inclusive = true)
        {
            // None (009's kind 8) is used only as a starting value for last: no token read yet.
            // If stopKind is None, the loop returns before parsing anything.
            TokenKind last = TokenKind.None;
            while (!Reader.AtEnd)
            {
                // When inclusive, the stop token is parsed first and the loop returns on the next
                // pass. With stopKind Semicolon and tokens a ; b, the loop parses a, then ;, then
                // returns before b.
                if (stopKind == last)
                    return;

                bool parse = true;
                // When not inclusive, the stop token is not parsed, but last still takes its kind,
                // so the next pass returns and the stop token stays current. With a ; b, only a is
                // parsed, and ; is left for the caller.
                if (!inclusive && stopKind == Reader.PeekKind())
                    parse = false;

                last = Reader.PeekKind();
                if (parse)
                {
                    ParseToken();
                    // The reader is advanced with the node that just received the token.
                    Reader.Next(GetLastChild());
                }
            }
        }
        internal void ParseUntil(TokenKind[] stopKinds, bool inclusive = true)
        {
            TokenKind last = TokenKind.None;
            while (!Reader.AtEnd)
            {
                // Same rules as the single-kind form, with membership in stopKinds replacing the
                // equality test. An empty array never stops the loop before the end of input. Next
                // is called here with a second argument of false.
                if (Array.IndexOf(stopKinds, last) != -1)
                    return;

                bool parse = true;
                if (!inclusive && Array.IndexOf(stopKinds, Reader.PeekKind()) != -1)
                    parse = false;

                last = Reader.PeekKind();
                if (parse)
                {
                    ParseToken();
                    Reader.Next(GetLastChild(), false);
                }
            }
        }
        internal void ParseUntilStatementEnd(bool inclusive = true)
        {
            while (!Reader.AtEnd)
            {
                // Stops before any of the listed kinds without consuming it. With tokens x := 1 ;
                // y, the loop collects x, :=, 1 into one expression and stops at the Semicolon.
                TokenKind kind = Reader.PeekKind();
                bool stop;
                switch (kind)
                {
                    case TokenKind.Else:
                    case TokenKind.End:
                    case TokenKind.For:
                    case TokenKind.If:
                    case TokenKind.Semicolon:
                    case TokenKind.Begin:
                    case TokenKind.Until:
                    case TokenKind.Finally:
                    case TokenKind.Repeat:
                    case TokenKind.Case:
                    case TokenKind.Except:
                    case TokenKind.With:
                    case TokenKind.Locking:
                    case TokenKind.Using:
                    case TokenKind.Value93:
                    case TokenKind.While:
                        stop = true;
                        break;
                    default:
                        stop = false;
                        break;
                }
                if (stop)
                    break;

                ParseToken();
                Reader.Next(GetLastChild());
            }
            // When inclusive, the stopping token is appended too, and Next runs even when the
            // reader is already at its end.
            if (inclusive)
            {
                if (!Reader.AtEnd)
                    ParseToken();
                Reader.Next(GetLastChild());
            }
        }
        // The binary operators: "=" (19, the "=" ReportExpected pairs with IsEqualExpected), the nine
        // other operator symbols 20-28 (which of them each number is the code does not show; as
        // a set they are these) and the operator keywords.
        internal bool IsKeywordKind(TokenKind kind)
        {
            switch (kind)
            {
                case TokenKind.Equal:
                case TokenKind.NotEqual:
                case TokenKind.LessThan:
                case TokenKind.GreaterThan:
                case TokenKind.LessOrEqual:
                case TokenKind.GreaterOrEqual:
                case TokenKind.Plus:
                case TokenKind.Minus:
                case TokenKind.Asterisk:
                case TokenKind.Slash:
                case TokenKind.Value82:
                case TokenKind.Value83:
                case TokenKind.And:
                case TokenKind.Or:
                case TokenKind.Xor:
                case TokenKind.Mod:
                case TokenKind.Div:
                case TokenKind.Shl:
                case TokenKind.Shr:
                case TokenKind.Value154:
                case TokenKind.In:
                    return true;
                default:
                    return false;
            }
        }
        internal SyntaxNode AddAndSync(SyntaxNode child)
        {
            // Unlike Add, this returns the child, tests Count rather than list identity before
            // copying messages, and may move the reader.
            if (fNodes == null)
                fNodes = new List<SyntaxNode>();
            fNodes.Add(child);
            child.fParent = this;
            if (child.Notifications.Count > 0)
            {
                // ItemsCollection.Shared is one list used by every node that has no
                // notifications. It is replaced by a private list before the first write, so
                // entries never leak into other nodes.
                if (fNotifications == ItemsCollection.Shared)
                    fNotifications = new ItemsCollection();
                fNotifications.AddRange(child.Notifications);
            }
            // A child made from a single token (the token constructor sets fUseHeadRange) stands
            // for the current token, so the reader moves past it. AddAndSync(new
            // SemicolonNode(Reader, Reader.Current)) therefore consumes the ";".
            if (child.fUseHeadRange)
                Reader.Next(this);
            return child;
        }
        /// <summary>
        /// The reader under the names the parse nodes use.
        /// </summary>
        protected internal TokenList Parser
        {
            get { return Reader; }
        }
        protected internal TokenList Scanner
        {
            get { return Reader; }
        }
        protected internal TokenList Context
        {
            get { return Reader; }
        }
        /// <summary>
        /// Appends a child without moving the reader and returns it.
        /// </summary>
        protected internal SyntaxNode AddChild(SyntaxNode child)
        {
            // Add returns the child's index, whereas this returns the child itself, so the caller
            // can keep working with it.
            Add(child);
            return child;
        }
        /// <summary>
        /// Appends a child and moves the reader past it when it stands for one token (AddAndSync).
        /// </summary>
        protected internal SyntaxNode Consume(SyntaxNode child)
        {
            return AddAndSync(child);
        }
        protected internal SyntaxNode AddToken(SyntaxNode child)
        {
            return AddAndSync(child);
        }
        protected internal SyntaxNode AddAndAdvance(SyntaxNode child)
        {
            return AddAndSync(child);
        }
        /// <summary>
        /// Appends a child and moves the reader past it when it stands for one token
        /// (AddAndSync): the enum declaration adds its keyword and parenthesis nodes this way and
        /// reads the next token after each.
        /// </summary>
        protected internal SyntaxNode AddNode(SyntaxNode child)
        {
            return AddAndSync(child);
        }
        /// <summary>
        /// Appends the node read next and moves the reader past it when it stands for one token
        /// (AddAndSync).
        /// </summary>
        protected internal SyntaxNode AddNext(SyntaxNode child)
        {
            return AddAndSync(child);
        }
        /// <summary>
        /// The reader under the field names the older parse nodes use.
        /// </summary>
        protected internal TokenList fParser
        {
            // Replacing the reader here affects only this node; children built earlier keep the
            // reference they were given.
            get { return Reader; }
            set { Reader = value; }
        }
        protected internal TokenList parser
        {
            get { return Reader; }
            set { Reader = value; }
        }
        /// <summary>
        /// Two nodes are equal when they are of one kind and their text matches without regard to
        /// case; subclasses compare by their own keys and fall back to this.
        /// </summary>
        public virtual bool IsEqual(SyntaxNode other, CodeCompletion.CodeCompletionProvider provider)
        {
            return other != null && other.NodeType == NodeType
                && string.Equals(other.NormalizedText, NormalizedText, StringComparison.OrdinalIgnoreCase);
        }
        internal bool IsAtSectionEnd()
        {
            bool result;
            // A null current token counts as a section end, so at end of input no terminator is
            // demanded.
            if (Reader.Current == null)
                result = true;
            else
            {
                TokenKind kind = Reader.PeekKind();
                result = (kind == TokenKind.Else | kind == TokenKind.End | kind == TokenKind.Until
                    | kind == TokenKind.Except | kind == TokenKind.Ensure | kind == TokenKind.Finally);
            }
            return result;
        }
        /// <summary>
        /// Returns false at a section end, where no terminator is needed. Otherwise it consumes a
        /// Semicolon terminator, or reports one as missing against the last child (or this node if
        /// there are no children) and returns true either way.
        /// </summary>
        internal bool ExpectTerminator()
        {
            if (IsAtSectionEnd())
                return false;

            if (Reader.PeekKind() == TokenKind.Semicolon)
                AddAndSync(new SemicolonNode(Reader, Reader.Current));
            else if (fNodes != null && fNodes.Count > 0)
                fNodes[fNodes.Count - 1].ReportExpected(TokenKind.Semicolon, MessageSeverity.Value1);
            else
                ReportExpected(TokenKind.Semicolon, MessageSeverity.Value1);
            return true;
        }
        /// <summary>
        /// Takes the comments before the next member off the reader (whitespace between them is
        /// passed over), so the member that follows can keep them as its leading tokens (its
        /// documentation) or the node can attach them (AttachTokens).
        /// </summary>
        internal TokenList TakeCommentTokens()
        {
            TokenList tokens = new TokenList();
            while (!Reader.AtEnd)
            {
                TokenKind kind = Reader.PeekKind();
                if (kind == TokenKind.Comment || kind == TokenKind.DocComment)
                    tokens.Add(Reader.Current);
                else if (kind != TokenKind.Whitespace && kind != TokenKind.NewLine)
                    break;
                Reader.Next();
            }
            return tokens;
        }
        /// <summary>Adds comment tokens taken before a member as this node's comment nodes.</summary>
        internal void AttachTokens(TokenList tokens)
        {
            // Every token becomes a CommentNode, whether it was a Comment or a DocComment. They
            // are added with Add, so the reader is not touched.
            foreach (BranoMex.Prirara.TokenWrapper.TokenItem token in tokens)
                Add(new CommentNode(Reader, token));
        }
        /// <summary>
        /// Reports the current token as one the node does not expect; with skip it is then passed
        /// over and kept in the tree (SkipToken).
        /// </summary>
        internal void ReportUnexpected(bool skip)
        {
            // The error is attached to this node (and through AttachNotification to its parent),
            // not to any child, so its position is this node's.
            AttachNotification(MessageKind.Error, Resources.UnexpectedToken, MessageSeverity.Value1);
            if (skip)
                SkipToken(true);
        }
        /// <summary>
        /// Passes over the current token, which starts nothing the node knows: with addNode it is
        /// kept in the tree as an expression token (ParseToken), so the editor still shows it.
        /// </summary>
        internal void SkipToken(bool addNode)
        {
            // At the end of input nothing is added or consumed. Without addNode the token is still
            // consumed but leaves no trace in the tree.
            if (Reader.AtEnd)
                return;
            if (addNode)
                ParseToken();
            Reader.Next(this);
        }
        /// <summary>
        /// Takes the ";" after a statement when one follows (a statement list's separator); does
        /// nothing otherwise.
        /// </summary>
        internal void SkipSeparator()
        {
            if (Reader.PeekKind() == TokenKind.Semicolon)
                AddAndSync(new SemicolonNode(Reader, Reader.Current));
        }
        internal bool IsAtStatementEnd()
        {
            // The same stop set as ParseUntilStatementEnd, with CloseBracket and CloseParen added,
            // so a statement inside brackets or parentheses also ends at the closing symbol.
            switch (Reader.PeekKind())
            {
                case TokenKind.Else:
                case TokenKind.End:
                case TokenKind.For:
                case TokenKind.If:
                case TokenKind.Semicolon:
                case TokenKind.CloseBracket:
                case TokenKind.CloseParen:
                case TokenKind.Begin:
                case TokenKind.Until:
                case TokenKind.Finally:
                case TokenKind.Repeat:
                case TokenKind.Case:
                case TokenKind.Except:
                case TokenKind.With:
                case TokenKind.Locking:
                case TokenKind.Using:
                case TokenKind.Value93:
                case TokenKind.While:
                    return true;
                default:
                    return false;
            }
        }
        internal bool IsAtMemberStart()
        {
            // Peeks the reader rather than taking a parameter. The set is IsKeywordKind's set
            // without Value154, plus To, Colon and Downto.
            switch (Reader.PeekKind())
            {
                case TokenKind.Equal:
                case TokenKind.NotEqual:
                case TokenKind.LessThan:
                case TokenKind.GreaterThan:
                case TokenKind.LessOrEqual:
                case TokenKind.GreaterOrEqual:
                case TokenKind.Plus:
                case TokenKind.Minus:
                case TokenKind.Asterisk:
                case TokenKind.Slash:
                case TokenKind.Shl:
                case TokenKind.Shr:
                case TokenKind.To:
                case TokenKind.Colon:
                case TokenKind.And:
                case TokenKind.Value82:
                case TokenKind.Div:
                case TokenKind.Downto:
                case TokenKind.In:
                case TokenKind.Value83:
                case TokenKind.Mod:
                case TokenKind.Or:
                case TokenKind.Xor:
                    return true;
                default:
                    return false;
            }
        }
        internal virtual bool IsIncompleteSyntax()
        {
            // Default for nodes that never report incomplete syntax; subclasses override it.
            return false;
        }

        public IEnumerator GetEnumerator()
        {
            // Leaves share one static empty list, so enumerating a leaf allocates no child list.
            if (fNodes == null)
                return EmptyChildren.GetEnumerator();
            else
                return fNodes.GetEnumerator();
        }

        /// <summary>
        /// Stays null until the first Add, AddAndSync or InsertChild. ChildCount, the indexer and
        /// the enumerator all handle the null case.
        /// </summary>
        private List<SyntaxNode> fNodes = null;
        /// <summary>
        /// Starts as the shared empty collection. Add detects a child with messages by identity
        /// with Shared, whereas AddAndSync uses the child's Count.
        /// </summary>
        private ItemsCollection fNotifications = ItemsCollection.Shared;
        /// <summary>
        /// True only for nodes built by the token constructor, or when set through UseHeadRange.
        /// AddAndSync reads it to decide whether adding this child also advances the reader.
        /// </summary>
        private bool fUseHeadRange = false;

        public SyntaxNode()
        {
            // No token and no reader. Members that read Token, positions or Reader need these
            // assigned later, through Token, Parent or the reader properties.
            fLocation = null;
        }
        public SyntaxNode(TokenList reader, BranoMex.Prirara.TokenWrapper.TokenItem token)
        {
            fLocation = token;
            Reader = reader;
            // A node made from one token stands for that token, so AddAndSync advances the reader
            // when it adds this node.
            fUseHeadRange = true;
        }
        public SyntaxNode(TokenList reader)
        {
            // Records the current token and parses immediately; see DoParse for the ordering this
            // imposes on subclasses.
            Initialize(reader, true);
        }

        public bool IsBefore(SourcePosition position)
        {
            // The first leaf token, reached through first children, decides the answer.
            if (GetFirstChild() != null)
                return GetFirstChild().IsBefore(position);
            else
                return fLocation.IsBefore(position.Line, position.Column);
        }
        public bool IsAfter(SourcePosition position)
        {
            // The last leaf token, reached through last children, decides the answer.
            if (GetLastChild() != null)
                return GetLastChild().IsAfter(position);
            else
                return fLocation.IsAfter(position.Line, position.Column);
        }
        public virtual SyntaxNode NextSibling(bool codeOnly = true)
        {
            int index;
            SyntaxNode result = null;
            // A node with no parent has no siblings, so both modes return null.
            if (fParent == null)
                return result;
            index = fSiblingIndex;
            if (codeOnly)
            {
                // With codeOnly, hidden siblings are passed over. Among children [code,
                // whitespace, code], starting at index 0, the whitespace at 1 is skipped and the
                // node at 2 is returned. Past the last child, the result is null.
                if (index >= 0)
                {
                    do
                    {
                        index++;
                        if (index >= fParent.ChildCount)
                            result = null;
                        else
                            result = fParent[index];
                    } while (result != null && !result.IsCodeNode);
                    return result;
                }
            }
            else if (index < fParent.ChildCount - 1)
                result = fParent[index + 1];
            else
                result = null;
            return result;
        }
        /// <summary>The code node before this one among its parent's children (PrevSibling), as completion reads what precedes the caret.</summary>
        public SyntaxNode Previous
        {
            get { return PrevSibling(true); }
        }

        public virtual SyntaxNode PrevSibling(bool codeOnly = true)
        {
            int index;
            SyntaxNode result = null;
            if (fParent == null)
                return result;
            index = fSiblingIndex;
            if (codeOnly)
            {
                // Index 0 has no left neighbour, so the first child gets null in both modes. With
                // codeOnly, the walk leftward skips hidden siblings and stops at index 0.
                if (index >= 1)
                {
                    do
                    {
                        index--;
                        if (index < 0)
                            result = null;
                        else
                            result = fParent[index];
                    } while (result != null && !result.IsCodeNode);
                    return result;
                }
            }
            else if (index > 0)
                result = fParent[index - 1];
            else
                result = null;
            return result;
        }
        public SyntaxNode GetFirstChild()
        {
            // Null for a leaf, which Find, IsBefore and GetStartPoint use to decide whether to
            // recurse.
            if (ChildCount > 0)
                return this[0];
            else
                return null;
        }
        public SyntaxNode GetLastChild()
        {
            // Null for a leaf. ParseToken checks it to decide whether the current token starts a
            // new expression.
            if (ChildCount > 0)
                return this[ChildCount - 1];
            else
                return null;
        }

        public SyntaxNode GetNextNode()
        {
            // Takes the next code sibling or, failing that, asks the parent for its next node, so
            // the walk climbs until some ancestor has a following sibling. It never descends, and
            // it returns null at the last node under the root.
            SyntaxNode result = NextSibling(true);
            if (result == null)
            {
                if (fParent != null)
                    result = fParent.GetNextNode();
                else
                    result = null;
            }
            return result;
        }

        public void AttachNotification(CompilerMessage notification)
        {
            // The message is added to this node and to its immediate parent only. Ancestors
            // further up receive it only if this node is added to its parent after the message was
            // attached, because Add copies messages at that moment.
            if (fNotifications == ItemsCollection.Shared)
                fNotifications = new ItemsCollection();
            fNotifications.Add(notification);
            if (fParent != null)
            {
                if (fParent.Notifications == ItemsCollection.Shared)
                    fParent.fNotifications = new ItemsCollection();
                fParent.Notifications.Add(notification);
            }
        }
        public void AttachNotification(MessageKind kind, string message, MessageSeverity severity)
        {
            // Only this overload sets HasNotification. The message is created with this node as
            // its location.
            fHasNotification = true;
            AttachNotification(new CompilerMessage(kind, message, this, severity));
        }
        public void ReportExpected(TokenKind expected, MessageSeverity severity = MessageSeverity.Value1)
        {
            string message = Resources.UnexpectedToken;
            // Starts at the value that the test below treats as having no specific code. A kind
            // listed in the switch replaces it with a code or swaps in a dedicated resource
            // message. ReportExpected(TokenKind.Semicolon) picks SemiColonExpected and reports
            // that code's short message, while an unlisted kind such as Identifier's neighbours
            // keeps the general unexpected-token text.
            Metadata.OpCode code = (Metadata.OpCode)123;
            switch (expected)
            {
                case TokenKind.Identifier:
                    code = Metadata.OpCode.IdentifierExpected;
                    break;
                case TokenKind.Semicolon:
                    code = Metadata.OpCode.SemiColonExpected;
                    break;
                case TokenKind.Comma:
                    code = Metadata.OpCode.CommaExpected;
                    break;
                case TokenKind.Value12:
                    message = Resources.Token12Expected;
                    break;
                case TokenKind.Colon:
                    code = Metadata.OpCode.ColonExpected;
                    break;
                case TokenKind.OpenParen:
                    code = Metadata.OpCode.OpenRoundExpected;
                    break;
                case TokenKind.CloseParen:
                    code = Metadata.OpCode.CloseRoundExpected;
                    break;
                case TokenKind.OpenBracket:
                    code = (Metadata.OpCode)205;
                    break;
                case TokenKind.CloseBracket:
                    code = Metadata.OpCode.CloseBlockExpected;
                    break;
                case TokenKind.Assign:
                    code = (Metadata.OpCode)54;
                    break;
                case TokenKind.Equal:
                    code = Metadata.OpCode.IsEqualExpected;
                    break;
                case TokenKind.Value21:
                    code = (Metadata.OpCode)146;
                    break;
                case TokenKind.Value39:
                    message = Resources.Token39Expected;
                    break;
                case TokenKind.Value40:
                    message = Resources.Token40Expected;
                    break;
                case TokenKind.Begin:
                    code = Metadata.OpCode.BeginExpected;
                    break;
                case TokenKind.Value169:
                    code = (Metadata.OpCode)226;
                    break;
                case TokenKind.Value76:
                    code = (Metadata.OpCode)160;
                    break;
                case TokenKind.Value83:
                    code = (Metadata.OpCode)159;
                    break;
                case TokenKind.In:
                    code = (Metadata.OpCode)71;
                    break;
                case TokenKind.Value104:
                    code = (Metadata.OpCode)238;
                    break;
                case TokenKind.Value75:
                    code = (Metadata.OpCode)213;
                    break;
                case TokenKind.Of:
                    code = Metadata.OpCode.OfExpected;
                    break;
                case TokenKind.DoubleColon:
                    code = (Metadata.OpCode)93;
                    break;
                case TokenKind.Value157:
                    code = (Metadata.OpCode)222;
                    break;
                case TokenKind.Value100:
                    code = (Metadata.OpCode)225;
                    break;
                case TokenKind.End:
                    code = Metadata.OpCode.EndExpected;
                    break;
                case TokenKind.Do:
                    code = Metadata.OpCode.DoExpected;
                    break;
                case TokenKind.Value80:
                    code = (Metadata.OpCode)51;
                    break;
                case TokenKind.To:
                    code = Metadata.OpCode.ToExpected;
                    break;
                case TokenKind.Then:
                    code = Metadata.OpCode.ThenExpected;
                    break;
            }
            // 123 marks "no specific code". In that case the message stays a resource string,
            // either the general unexpected-token text or a per-token one.
            if (code != (Metadata.OpCode)123)
                message = new global::ErrorMessage(code).ShortMessageToString();
            AttachNotification(MessageKind.Error, message, severity);
        }
        public int Add(SyntaxNode child)
        {
            if (fNodes == null)
                fNodes = new List<SyntaxNode>();
            fNodes.Add(child);
            // The index is computed right after appending, so it equals the old ChildCount.
            // Callers can use it to reach the child through the indexer.
            int index = fNodes.Count - 1;
            child.fParent = this;
            // The child's messages are copied once, at the moment of adding. Messages attached to
            // the child later reach this node only through AttachNotification's one-level push.
            if (child.Notifications != ItemsCollection.Shared)
            {
                if (fNotifications == ItemsCollection.Shared)
                    fNotifications = new ItemsCollection();
                fNotifications.AddRange(child.Notifications);
            }
            return index;
        }

        public void InsertChild(int index, SyntaxNode child)
        {
            if (fNodes == null)
                fNodes = new List<SyntaxNode>();
            // Neither copies the child's messages nor renumbers sibling indices. Inserting at 0
            // also makes the child's token this node's starting token.
            fNodes.Insert(index, child);
            child.fParent = this;
            if (index == 0)
                fLocation = child.Token;
        }

        public void Remove(SyntaxNode child)
        {
            if (fNodes == null)
                return;
            // The child's messages, copied in by Add, stay in this node's list. Sibling indices of
            // the remaining children are not renumbered.
            fNodes.Remove(child);
            child.fParent = null;
        }
        public override string ToString()
        {
            // Includes hidden children such as comments, unlike Text and GetSourceText.
            return GetString(true);
        }

        public SyntaxNode FindChildOfType(Type type)
        {
            foreach (SyntaxNode child in this)
            {
                // Exact CLR type match on direct children only; subclasses of the requested type
                // do not match.
                if (child.GetType() == type)
                    return child;
            }
            return null;
        }
        public virtual SyntaxNode Find(SourcePosition position, bool beforeCaret = false)
        {
            if (this is TokenNode)
            {
                if (beforeCaret)
                {
                    // Only TokenNode instances test their own token. With beforeCaret, the column
                    // is moved one to the left, so a caret just after a token still finds that
                    // token.
                    if (fLocation != null && fLocation.Contains(position.Line, position.Column - 1))
                        return this;
                }
                else if (fLocation != null && fLocation.Contains(position.Line, position.Column))
                    return this;
            }
            // A leaf that does not contain the position is still returned, as the nearest node to
            // it.
            if (ChildCount == 0)
                return this;
            // A single child is searched without any range test.
            if (ChildCount == 1)
                return this[0].Find(position, beforeCaret);
            int low = 0;
            int high = ChildCount - 1;
            int middle;
            SourcePosition target = position;
            if (beforeCaret) target.Column = target.Column - 1;
            // Binary search over the children by start point and end point, where the end includes
            // hidden trailing children. It assumes the children are in source order and treats
            // each end as exclusive.
            while (low <= high)
            {
                middle = (high + low) / 2;
                SourcePosition start = this[middle].GetStartPoint();
                SourcePosition end = this[middle].GetEndPoint(false);
                if (target < start)
                    high = middle - 1;
                else if (target >= end)
                    low = middle + 1;
                else
                    return this[middle].Find(position, beforeCaret);
            }
            // When no child contains the target, high ends at the last child that starts before
            // it, clamped to the valid range. With children at columns 1-3 and 5-7 and a target at
            // 4, the search ends with high 0, so the first child is searched.
            middle = high;
            if (middle >= ChildCount)
                middle = ChildCount - 1;
            if (middle < 0)
                middle = 0;
            return this[middle].Find(position, beforeCaret);
        }
        public SyntaxNode FindChildOfKind(MessageCode kind, bool deep = false)
        {
            // Depth-first in child order. Each child is tested before its own descendants, and
            // with deep a child's whole subtree is searched before the next sibling.
            if (fNodes == null) return null;
            SyntaxNode child;
            for (int i = 0; i < fNodes.Count; i++)
            {
                child = fNodes[i];
                if (child.NodeType == kind)
                    return child;
                if (deep)
                {
                    child = child.FindChildOfKind(kind, true);
                    if (child != null)
                        return child;
                }
            }
            return null;
        }

        public virtual bool Contains(SourcePosition position)
        {
            // A leaf always returns false. For other nodes, the start comes from the first child's
            // token and the end from the last leaf token.
            return ChildCount > 0 && GetFirstChild().Token.StartsBefore(position.Line, position.Column) && GetLastToken().EndsAfter(position.Line, position.Column);
        }
        public virtual SourcePosition GetStartPoint()
        {
            SourcePosition result;
            // Follows first children down to a leaf and returns that token's start.
            if (GetFirstChild() != null)
            {
                result = GetFirstChild().GetStartPoint();
            }
            else
            {
                result = new SourcePosition();
                result.Line = fLocation.StartLine;
                result.Column = fLocation.StartColumn;
            }
            return result;
        }
        public void GetStartPointAsInts(out int line, out int column)
        {
            SourcePosition position = GetStartPoint();
            line = position.Line;
            column = position.Column;
        }
        public virtual SourcePosition GetEndPoint()
        {
            return GetEndPoint(true);
        }
        public virtual SourcePosition GetEndPoint(bool codeOnly)
        {
            SyntaxNode last = GetLastChild();
            if (codeOnly)
                while (last != null && (last.NodeType == MessageCode.Whitespace || last.NodeType == MessageCode.Value117))
                {
                    last = last.PrevSibling(true);
                }
            SourcePosition result;
            if (last != null)
                result = last.GetEndPoint(codeOnly);
            else if (fLocation == null && NodeType == MessageCode.Value115)
            {
                result = new SourcePosition();
                result.Line = 0;
                result.Column = 0;
            }
            else
            {
                result = new SourcePosition();
                result.Line = fLocation.EndLine;
                result.Column = fLocation.EndColumn;
            }
            return result;
        }
        public void GetEndPointAsInts(out int line, out int column, bool codeOnly)
        {
            SourcePosition position = GetEndPoint(codeOnly);
            line = position.Line;
            column = position.Column;
        }
        public int GetEndLine(bool codeOnly = true)
        {
            return GetEndPoint(codeOnly).Line;
        }
        public string CodeGen()
        {
            StringBuilder builder = new StringBuilder();
            CodeGen(0, builder);
            return builder.ToString();
        }
        /// <summary>
        /// Concatenates leaf texts in tree order with no spacing added, hidden children included.
        /// indent is only passed down; this base version indents nothing.
        /// </summary>
        public virtual void CodeGen(int indent, StringBuilder builder)
        {
            if (ChildCount > 0)
            {
                for (int i = 0; i < ChildCount; i++)
                {
                    this[i].CodeGen(indent, builder);
                }
            }
            else if (fLocation != null)
            {
                // A leaf with empty text writes its token kind's name instead, so the token still
                // shows in the output.
                if (fLocation.Text.Length == 0)
                    builder.Append(fLocation.Kind.ToString());
                else
                {
                    // A whitespace leaf whose text is "&" writes nothing.
                    if (NodeType == MessageCode.Whitespace && fLocation.Text == "&")
                        return;
                    builder.Append(fLocation.Text);
                }
            }
        }

        public void AppendTabulation(int indent, StringBuilder builder)
        {
            int width;
            // With tabs, one tab per level. Otherwise IndentSize spaces per level, so indent 2
            // with IndentSize 4 gives eight spaces.
            if (FormatOptions.Instance.UseTabs)
            {
                for (int i = 0; i < indent; i++)
                {
                    builder.Append('\t');
                }
            }
            else
            {
                width = FormatOptions.Instance.IndentSize * indent;
                builder.Append("".PadLeft(width, ' '));
            }
        }

        public virtual string GetString(bool includeHidden)
        {
            if (ChildCount > 0)
            {
                StringBuilder result = new StringBuilder("");
                for (int i = 0; i < ChildCount; i++)
                {
                    // With includeHidden false, non-code children are dropped at every level, not
                    // only at the top.
                    if (includeHidden || this[i].IsCodeNode)
                        result.Append(this[i].GetString(includeHidden));
                }
                return result.ToString();
            }
            else if (fLocation != null)
            {
                if (fLocation.Text.Length == 0)
                    return fLocation.Kind.ToString();
                else
                    return fLocation.Text;
            }
            else
                return base.ToString();
        }
        public MethodDeclaration GetOutermostMethod()
        {
            SyntaxNode node;
            MethodDeclaration result = null;
            // The nearest Value158 node, this node included, starts the walk. Each further
            // Value158 ancestor replaces the result, so the outermost one is returned; the walk
            // ends at the root.
            node = FindFirstNodeOfType(MessageCode.Value158, true);
            if (node != null)
            {
                result = (MethodDeclaration)node;
                while (node != null)
                {
                    node = node.FindFirstNodeOfType(MessageCode.Value158);
                    if (node != null)
                        result = (MethodDeclaration)node;
                }
            }
            return result;
        }

        public void FindAllInstances(string name, ArrayList result)
        {
            // Searches depth-first through non-method children. A Value158 child is tested but
            // never searched inside.
            string normalized = Utilities.TextHelper.Normalize(name);
            foreach (SyntaxNode child in this)
            {
                if (child.NodeType == MessageCode.Value158)
                {
                    MethodDeclaration method = (MethodDeclaration)child;
                    MethodHeaderNode header = method.Header;
                    // A method matches in four cases: a kind other than Value1 whose qualifier
                    // equals the name; any method with no qualifier whose leaf name equals it; a
                    // Value1 method named the name or name plus ".create"; a Value2 method named
                    // the name or name plus ".finalize". With "foo", a non-Value1 method "foo.bar"
                    // matches through its qualifier.
                    if ((header.Kind != MethodKind.Value1 && header.Name.NormalizedQualifier == normalized)
                        || (header.Name.Qualifier.Length == 0 && header.Name.NormalizedLeafName == normalized)
                        || (header.Kind == MethodKind.Value1 && (header.Name.NormalizedText == normalized || header.Name.NormalizedText == normalized + ".create"))
                        || (header.Kind == MethodKind.Value2 && (header.Name.NormalizedText == normalized || header.Name.NormalizedText == normalized + ".finalize")))
                        result.Add(method);
                }
                else
                    child.FindAllInstances(name, result);
            }
        }
        public MethodDeclaration FindMemberByName(MethodHeaderNode header, string name, bool ignoreSignature, CodeCompletionProvider provider)
        {
            string normalized = Utilities.TextHelper.Normalize(name);
            foreach (SyntaxNode child in this)
            {
                MethodDeclaration method;
                if (child.NodeType == MessageCode.Value158)
                {
                    method = (MethodDeclaration)child;
                    // The first method, in depth-first order, whose full normalized name matches
                    // and, unless ignoreSignature, whose header Matches the given one wins. Method
                    // declarations are not searched inside.
                    if (method.Header.Name.NormalizedText == normalized)
                    {
                        if (ignoreSignature)
                            return method;
                        if (method.Header.Matches(header, provider))
                            return method;
                    }
                }
                else
                {
                    method = child.FindMemberByName(header, name, ignoreSignature, provider);
                    if (method != null)
                        return method;
                }
            }
            return null;
        }
        public MethodDeclaration FindMethod(string name, MethodKind kind, ParameterList genericParams, CodeCompletionProvider provider)
        {
            string normalized = Utilities.TextHelper.Normalize(name);
            foreach (SyntaxNode child in this)
            {
                MethodDeclaration method;
                if (child.NodeType == MessageCode.Value158)
                {
                    method = (MethodDeclaration)child;
                    if (method.Header.Name.NormalizedText == normalized)
                    {
                        ParameterList ownParams = method.Header.GenericParams;
                        // MethodKind.Any matches every kind. Without genericParams, only methods
                        // with no generic parameters or an empty resolved key match; with them,
                        // the resolved keys must be equal.
                        if ((kind == MethodKind.Any || method.Header.Kind == kind)
                            && ((genericParams == null && (ownParams == null || ownParams.GetResolvedKey(provider).Length == 0))
                                || (genericParams != null && ownParams != null && genericParams.GetResolvedKey(provider) == ownParams.GetResolvedKey(provider))))
                            return method;
                    }
                }
                else
                {
                    method = child.FindMethod(name, kind, genericParams, provider);
                    if (method != null)
                        return method;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the nearest enclosing class, record or interface declaration (Value112, Value144,
        /// Value166) or TypeDeclaration ancestor. Otherwise it takes
        /// the name of the outermost method and looks it up in the root. For example, "foo.create"
        /// is looked up as "foo", because 7 characters are cut (9 for ".finalize").
        /// </summary>
        public NamedSymbol FindName()
        {
            SyntaxNode node;
            string name = "";
            node = FindFirstNodeOfType(new MessageCode[] { MessageCode.Value112, MessageCode.Value144, MessageCode.Value166, MessageCode.TypeDeclaration });
            if (node != null)
                return (NamedSymbol)node;
            MethodDeclaration method = GetOutermostMethod();
            if (method == null)
                return null;
            // For Value1 and Value2 methods, the full name minus its ".create" or ".finalize"
            // suffix is the type name; a name without either suffix is used whole.
            if (method.Header.Name != null && (method.Header.Kind == MethodKind.Value1 || method.Header.Kind == MethodKind.Value2))
            {
                name = method.Header.Name.NormalizedText;
                if (name.EndsWith(".create", StringComparison.InvariantCulture))
                    name = name.Substring(0, name.Length - 7);
                else if (name.EndsWith(".finalize", StringComparison.InvariantCulture))
                    name = name.Substring(0, name.Length - 9);
            }
            else
            {
                // For other kinds, the qualifier names the type. A method with no qualifier, or
                // with no name, has no enclosing type to find, so the result is null.
                if (method.Header.Name != null)
                    name = method.Header.Name.NormalizedQualifier;
                if (name.Length == 0)
                    return null;
            }
            // The lookup goes through Root, so it throws if the topmost node is not a
            // CompilationUnit.
            return Root.FindSymbol(name);
        }
        public SyntaxNode FindDescendantOfKind(MessageCode kind)
        {
            // Tests all direct children first, then searches each child's subtree in order. A
            // match among the children wins over a deeper one in an earlier subtree.
            foreach (SyntaxNode child in this)
            {
                if (child.NodeType == kind)
                    return child;
            }
            foreach (SyntaxNode child in this)
            {
                SyntaxNode found = child.FindDescendantOfKind(kind);
                if (found != null)
                    return found;
            }
            return null;
        }

        public SyntaxNode FindFirstNodeOfType(MessageCode type, bool includeSelf)
        {
            return FindFirstNodeOfType(new MessageCode[] { type }, includeSelf);
        }
        public SyntaxNode FindFirstNodeOfType(MessageCode[] types, bool includeSelf)
        {
            SyntaxNode node;
            SyntaxNode result = null;

            // Starts at the parent unless includeSelf, so by default the node never matches
            // itself.
            if (includeSelf)
                node = this;
            else
                node = fParent;

            while (node != null)
            {
                // A null kind list matches nothing, so the walk reaches the root and returns null.
                if (types != null)
                {
                    for (int i = 0; i < types.Length; i++)
                    {
                        if (node.NodeType == types[i])
                            return node;
                    }
                }
                node = node.fParent;
            }
            return result;
        }
        public SyntaxNode FindFirstNodeOfType(MessageCode type)
        {
            return FindFirstNodeOfType(new MessageCode[] { type }, false);
        }
        public SyntaxNode FindFirstNodeOfType(Type type)
        {
            return FindFirstNodeOfType(type, false);
        }
        public SyntaxNode FindFirstNodeOfType(Type type, bool includeSelf)
        {
            SyntaxNode node;
            SyntaxNode result = null;

            if (includeSelf)
                node = this;
            else
                node = fParent;

            while (node != null)
            {
                // IsInstanceOfType also accepts subclasses, unlike FindChildOfType's exact
                // comparison.
                if (type.IsInstanceOfType(node))
                    return node;
                node = node.fParent;
            }
            return result;
        }
        public SyntaxNode FindFirstNodeOfType(MessageCode[] types)
        {
            return FindFirstNodeOfType(types, false);
        }
        public bool IsNodeUnderType(MessageCode type)
        {
            // Tests ancestors only, not the node itself.
            return FindFirstNodeOfType(new MessageCode[] { type }) != null;
        }
        public bool IsNodeUnderType(MessageCode[] types)
        {
            return FindFirstNodeOfType(types) != null;
        }
        public bool isFirstOnALine()
        {
            SyntaxNode node;
            bool result = false;
            node = this;
            // Walks this node and its earlier code siblings. If any of their tokens is a
            // Semicolon, the answer is false.
            while (node != null)
            {
                if (node.Token.Kind == TokenKind.Semicolon)
                    return result;
                node = node.PrevSibling(true);
            }
            // A node whose own token is Uses is never counted as first.
            if (fLocation.Kind == TokenKind.Uses)
                return result;
            node = this;
            // Otherwise true only when this node or an ancestor is of kind Value176.
            while (node != null)
            {
                if (node.NodeType == MessageCode.Value176)
                    return true;
                node = node.fParent;
            }
            return result;
        }

        //
        // Look for a Node behind the passed line.
        //
        public SyntaxNode FindNodeLeft(int line)
        {
            return FindNodeLeft(line, false);
        }
        public SyntaxNode FindNodeLeft(int line, bool includeHidden)
        {
            SourcePosition start, end, last;
            SyntaxNode result = null;
            last = GetEndPoint();
            // Tries the given line, then each following line up to this node's last code line, and
            // returns null when no line yields a node.
            while (line <= last.Line)
            {
                foreach (SyntaxNode child in this)
                {
                    // A token child starting on the line makes this node the answer, because the
                    // line begins inside its direct content.
                    if (child is TokenNode)
                    {
                        start = child.GetStartPoint();
                        if (start.Line == line)
                            return this;
                    }
                    else if (child.IsCodeNode || (includeHidden && child.NodeType == MessageCode.Value117))
                    {
                        start = child.GetStartPoint();
                        end = child.GetEndPoint();
                        // A code child, or with includeHidden a Value117 child, that starts on the
                        // line is searched further when it has children, or returned as it is.
                        if (start.Line == line)
                        {
                            if (child.ChildCount > 0)
                                return child.FindNodeLeft(line, includeHidden);
                            return child;
                        }
                        // A child spanning the line from an earlier one is searched inside, except
                        // that a hidden Value117 child is returned whole.
                        if (start.Line < line && end.Line >= line)
                        {
                            if (includeHidden && child.NodeType == MessageCode.Value117)
                                return child;
                            return child.FindNodeLeft(line, includeHidden);
                        }
                    }
                }
                line++;
            }
            return result;
        }

        public string codeGen()
        {
            // Despite the name, this returns the XML dump; CodeGen rebuilds source text.
            return ToXML(0);
        }
        /// <summary>
        /// Because of the Conditional attribute, calls are compiled away unless the ParentList
        /// symbol is defined where they are made.
        /// </summary>
        [System.Diagnostics.Conditional("ParentList")]
        public void AddParentData()
        {
        }

        public void NotifyNodeNeedsParse()
        {
            NotifyWorker worker = new NotifyWorker();
            worker.Node = this;
            // Handlers run later on a thread-pool thread, not on the caller's thread. The worker
            // keeps the node alive until the work item has run.
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(worker.Run));
        }

        public void Notify()
        {
            // Raises this node's handlers first, then recurses into every child, hidden ones
            // included.
            if (fNodeParse != null)
                fNodeParse(this, new EventArgs());
            foreach (SyntaxNode child in this)
            {
                child.Notify();
            }
        }

        public string GetDocumentation()
        {
            StringBuilder result = new StringBuilder();
            // Walks backward over all preceding siblings, hidden ones included.
            SyntaxNode node = PrevSibling(false);
            while (node != null)
            {
                try
                {
                    MessageCode kind = node.NodeType;
                    // Whitespace and Value117 siblings are passed over; the finally block still
                    // steps to the previous sibling.
                    if (kind == MessageCode.Whitespace || kind == MessageCode.Value117)
                        continue;
                    if (kind == MessageCode.Value109)
                    {
                        // A Value109 sibling contributes the doc comments inside it, and the walk
                        // carries on past it.
                        CollectDocumentation(node, result);
                        continue;
                    }
                    if (kind == MessageCode.DocComment)
                    {
                        // Each doc comment's trimmed text loses its first three characters and is
                        // prepended, so comments read backward come out in source order. Two doc
                        // comments A then B are read as B then A and produce the text of A, then
                        // B.
                        result.Insert(0, node.TrimmedText.Substring(3) + "\r\n");
                        continue;
                    }
                    // Any other node contributes its inner doc comments and then ends the walk,
                    // because the break after the finally block runs.
                    CollectDocumentation(node, result);
                }
                finally
                {
                    node = node.PrevSibling(false);
                }
                break;
            }
            return result.ToString();
        }

        public BranoMex.Prirara.TokenWrapper.TokenItem Token
        {
            get { return fLocation; }
            // Replaces the starting token without touching children. Positions of leaves and
            // GetString change with it.
            set { fLocation = value; }
        }
        internal StringCollection LocalIdentifiers
        {
            get { return fLocalIdentifiers; }
            set { fLocalIdentifiers = value; }
        }
        internal string[] XmlDocNames
        {
            get { return GetXmlDocNames(); }
        }
        internal bool UseHeadRange
        {
            get { return fUseHeadRange; }
            set { fUseHeadRange = value; }
        }

        //
        // Parents and Children
        //
        public SyntaxNode Parent
        {
            get { return fParent; }
            // Setting the parent here does not add the node to that parent's children, and Add
            // sets it again anyway.
            set { fParent = value; }
        }
        public bool HasNotification
        {
            get { return fHasNotification; }
            set { fHasNotification = value; }
        }
        public ItemsCollection Notifications
        {
            // May return ItemsCollection.Shared for a node with no messages; the writers in this
            // class replace it with a private list before adding.
            get { return fNotifications; }
        }
        public SyntaxNode this[int index]
        {
            // A leaf returns null for any index. A node with children throws
            // ArgumentOutOfRangeException for an index outside its list.
            get { return fNodes != null ? fNodes[index] : null; }
        }
        public CompilationUnit Root
        {
            get { return GetRoot(); }
        }
        public string TrimmedText
        {
            get { return GetTrimmedString(); }
        }
        public string NormalizedText
        {
            get { return GetNormalizedText(); }
        }
        public virtual bool IsCodeNode
        {
            // True by default. Subclasses that return false are skipped by the code-only text,
            // sibling and search paths.
            get { return true; }
        }
        public int SiblingIndex
        {
            get { return fSiblingIndex; }
        }

        //
        // Virtual properties
        //
        public virtual SyntaxNode LastVisibleNode
        {
            get { return null; }
        }
        public virtual SyntaxNode LastHiddenNode
        {
            get { return null; }
        }
        public virtual SyntaxNode NextVisibleNode
        {
            get { return null; }
        }

        public bool ExtendsEnd
        {
            get { return GetExtendEnd(); }
        }
        public string Banner
        {
            get { return GetBanner(); }
        }
        public virtual bool IsKeywordContainer
        {
            get { return false; }
        }

        public event EventHandler NodeParse
        {
            add
            {
                // Handlers are combined into fNodeParse, which Notify invokes.
                fNodeParse = (EventHandler)Delegate.Combine(fNodeParse, value);
            }
            remove
            {
                fNodeParse = (EventHandler)Delegate.Remove(fNodeParse, value);
            }
        }

        private string CollectDocumentation(SyntaxNode owner, StringBuilder builder)
        {
            string result = null;
            // Walks the owner's children from the last backward, using the same skipping rules as
            // GetDocumentation, and prepends the trimmed text of each doc comment minus its first
            // three characters.
            SyntaxNode node = owner.GetLastChild();
            while (node != null)
            {
                try
                {
                    MessageCode kind = node.NodeType;
                    if (kind == MessageCode.Whitespace || kind == MessageCode.Value117)
                        continue;
                    if (kind == MessageCode.DocComment)
                    {
                        builder.Insert(0, node.TrimmedText.Substring(3).Trim() + "\r\n");
                        continue;
                    }
                    // Any other child is searched inside, and then the walk stops. The method
                    // returns null in every case; its output is only what it writes into builder.
                    CollectDocumentation(node, builder);
                }
                finally
                {
                    node = node.PrevSibling(false);
                }
                break;
            }
            return result;
        }

        private void NotifyFromWorker()
        {
            Notify();
        }

        /// <summary>
        /// Shared by every leaf's enumerator. Since nothing adds to it, all leaves enumerate no
        /// children.
        /// </summary>
        private static ArrayList EmptyChildren = new ArrayList();

        /// <summary>
        /// Carries the node into the thread-pool callback queued by NotifyNodeNeedsParse and calls
        /// Notify from there.
        /// </summary>
        private class NotifyWorker
        {
            internal SyntaxNode Node;

            internal void Run(object state)
            {
                Node.NotifyFromWorker();
            }
        }
    }
}
