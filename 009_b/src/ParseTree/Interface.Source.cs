/*
 * Builds the namespace part of the parse tree and the name nodes it is made of.
 * NamespaceDeclaration reads the opening keyword, an optional qualified name with its semicolon,
 * then an interface section and either an implementation section or a closing 'end' and '.'. It
 * reports what is missing and stops early. QualifiedName reads identifier parts joined by '.' or
 * '::' and derives its prefix, last part and their lower-case forms, caching the lower forms on
 * first use. Identifier, Symbol and SpecialIdentifier are single-token leaves that share
 * UnicodeString's text and start position and differ only in the node type they report.
 */
namespace ParseTree {
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using BranoMex.Prirara.Compiler.Properties;
    using Support;
    using TokenKind = Tokens.TokenKind;

    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] public sealed class NamespaceDeclaration : SyntaxNode {
        /// <summary>
        /// Set only to the semicolon after the name; stays null when that semicolon is missing.
        /// </summary>
        private SyntaxNode fLastVisibleNode;
        /// <summary>
        /// The implementation section's terminator; null when there is no implementation section.
        /// </summary>
        private SyntaxNode fLastHiddenNode;
        private QualifiedName fName;
        private DeclarationSection fInterfaceSection;
        private DeclarationSectionNode fImplementationSection;
        /// <summary>
        /// An empty string means the lowered name has not been computed yet.
        /// </summary>
        private string fLowerName="";

        public NamespaceDeclaration(TokenList parser) {
            Initialize(parser, false);
            DoParse();
        }

        private string GetLowerName() {
            // The value is computed once and then reused. An empty name is recomputed on each
            // call, since it stays "".
            if (fLowerName.Length==0) fLowerName=LexUtilities.Utf8ToLower(NameText);
            return fLowerName;
        }

        private string GetNameText() {
            if (fName!=null) return fName.GetString(false);
            return "";
        }

        protected override void DoParse() {
            // The current token is taken as the keyword without a check. CompilationUnit only
            // builds this node when that token is a namespace or unit keyword.
            AddChild(new KeywordNode(fParser, fParser.Current));
            fParser.Advance(this);
            // "namespace;" without a name leaves fName null, so NameText and LowerName give "".
            if (fParser.CurrentKind() == TokenKind.Semicolon) {
                AddNode(new SemicolonNode(fParser, fParser.Current));
            }
            else {
                if (fParser.CurrentKind() == TokenKind.Identifier) {
                    fName=new QualifiedName(fParser, QualifiedNameMode.Default);
                    AddNode(fName);
                }
                else {
                    // A missing name is reported and ends the parse with both sections left null.
                    ReportExpected(TokenKind.Identifier, MessageSeverity.Value1);
                    return;
                }
                if (fParser.CurrentKind() == TokenKind.Semicolon) {
                    fLastVisibleNode=new SemicolonNode(fParser, fParser.Current);
                    AddNode(fLastVisibleNode);
                }
                else {
                    // A missing semicolon is not reported here; tokens are skipped up to
                    // 'interface'.
                    ParseUntil(TokenKind.Interface, false);
                }
            }
            if (fParser.CurrentKind() == TokenKind.Interface) {
                fInterfaceSection=AddNode(new DeclarationSection(fParser)) as DeclarationSection;
            }
            else {
                // Without an interface section, tokens are skipped up to 'implementation'.
                ParseUntil(TokenKind.Implementation, false);
            }
            // When input runs out, parsing stops without reporting the missing 'end'.
            if (fParser.AtEnd) {
                return;
            }
            if (fParser.CurrentKind() == TokenKind.Implementation) {
                fImplementationSection=AddNode(new DeclarationSectionNode(fParser)) as DeclarationSectionNode;
                // The implementation section reads the closing part itself, so its terminator
                // becomes this node's LastHiddenNode.
                fLastHiddenNode=fImplementationSection.Terminator;
                return;
            }
            // With no implementation section, parsing looks for 'end' followed by '.' and stops
            // there, or at the first missing token.
            while(true) {
                // Both branches below return, so this body runs only once.
                ParseUntil(TokenKind.End, false);
                if (fParser.CurrentKind() == TokenKind.End) {
                    AddNode(new KeywordNode(fParser, fParser.Current));
                }
                else {
                    ReportExpected(TokenKind.End, MessageSeverity.Value1);
                    return;
                }
                if (fParser.CurrentKind() == TokenKind.Dot) {
                    AddNode(new Symbol(fParser, fParser.Current));
                    return;
                }
                else {
                    ReportExpected(TokenKind.Dot, MessageSeverity.Value1);
                    return;
                }
            }
        }

        public override string ToString() {
            StringBuilder text=new StringBuilder();
            // An unnamed namespace gives "namespace " with a trailing space.
            text.Append("namespace ");
            if (fName!=null) text.Append(fName.ToString());
            return text.ToString();
        }

        public override bool IsKeywordContainer {
            get {
                return true;
            }
        }

        public QualifiedName NameNode {
            get {
                return fName;
            }
        }

        public string NameText {
            get {
                return GetNameText();
            }
        }

        public string LowerName {
            get {
                return GetLowerName();
            }
        }

        /// <summary>The namespace's name as written (as NameText).</summary>
        public string Name {
            get {
                return GetNameText();
            }
        }

        /// <summary>The interface section (as InterfaceSection).</summary>
        public DeclarationSection Interface {
            get {
                return fInterfaceSection;
            }
        }

        /// <summary>The implementation section (as ImplementationSection).</summary>
        public DeclarationSectionNode Implementation {
            get {
                return fImplementationSection;
            }
        }

        /// <summary>The implementation section (as ImplementationSection).</summary>
        public DeclarationSectionNode ImplementationBlock {
            get {
                return fImplementationSection;
            }
        }

        public DeclarationSection InterfaceSection {
            get {
                return fInterfaceSection;
            }
        }

        public DeclarationSectionNode ImplementationSection {
            get {
                return fImplementationSection;
            }
        }

        public override MessageCode NodeType {
            get {
                return MessageCode.Value159;
            }
        }

        public override SyntaxNode LastHiddenNode {
            get {
                return fLastHiddenNode;
            }
        }

        public override SyntaxNode LastVisibleNode {
            get {
                return fLastVisibleNode;
            }
        }
    }

    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] public sealed class QualifiedName : SyntaxNode {
        private QualifiedNameMode fMode;
        /// <summary>
        /// An empty string means the lowered prefix has not been computed yet.
        /// </summary>
        protected string fLowerPrefix="";
        protected string fLowerName="";
        /// <summary>
        /// When set and non-empty, CodeGen writes this text in place of the parsed parts.
        /// </summary>
        private string fDisplayText;

        /// <summary>
        /// Only Identifier children count; separators, SpecialIdentifier and other children do not.
        /// </summary>
        private int CountIdentifiers() {
            int count=0;
            foreach (object child in this) {
                if (child is Identifier) count++;
            }
            return count;
        }

        /// <summary>
        /// Appends identifiers and symbols until every identifier but the last has been passed. For
        /// "a.b.c" the walk stops right after b and gives "a.b". A single part gives an empty
        /// prefix.
        /// </summary>
        protected string GetPrefix() {
            StringBuilder text=new StringBuilder("");
            int partCount=CountIdentifiers();
            int index=0;
            int partsSeen=0;
            while (partsSeen<partCount-1 && index<ChildCount) {
                if (this[index].NodeType == MessageCode.Identifier) partsSeen++;
                MessageCode kind=this[index].NodeType;
                if (kind == MessageCode.Symbol || kind == MessageCode.Identifier) text.Append(this[index].ToString());
                index++;
            }
            return text.ToString();
        }

        /// <summary>
        /// Scans back past trailing non-Identifier children; a name with no Identifier gives "".
        /// </summary>
        protected string GetLastIdentifier() {
            int index=ChildCount-1;
            while (index>=0 && !(this[index] is Identifier)) {
                index--;
            }
            if (index>=0) return this[index].ToString();
            return "";
        }

        protected string GetLowerName() {
            // Cached like the prefix: an empty result is recomputed on each call.
            if (fLowerName.Length==0) fLowerName=LexUtilities.Utf8ToLower(LastIdentifier);
            return fLowerName;
        }

        protected string GetLowerPrefix() {
            if (fLowerPrefix.Length==0) fLowerPrefix=LexUtilities.Utf8ToLower(Prefix);
            return fLowerPrefix;
        }

        /// <summary>
        /// The base node takes the current token, the name's first part, as its context before the
        /// parts are read.
        /// </summary>
        public QualifiedName(TokenList parser, QualifiedNameMode mode) : base(parser, parser.Current) {
            fParser=parser;
            fMode=mode;
            DoParse();
            // The parts moved the reader past the name already; adding the name must not move it again.
            UseHeadRange=false;
        }

        /// <summary>
        /// Reads one part, then loops only while the next token is a separator. For "a.b;" it reads
        /// a, '.', and b, then stops with the reader on ';'. A separator followed by a
        /// non-identifier reports that an identifier is expected. Any exception while reading a
        /// part adds a warning and keeps the parts already read.
        /// </summary>
        protected override void DoParse() {
            while (true) {
                try {
                    // A wildcard is accepted only in AllowWildcard mode, and it always ends the
                    // name.
                    if (fMode == QualifiedNameMode.AllowWildcard && fParser.CurrentKind() == TokenKind.Asterisk) {
                        AddChild(new Identifier(fParser, fParser.Current));
                        fParser.Advance(this);
                        return;
                    }
                    if (fParser.CurrentKind() == TokenKind.Value112) {
                        AddChild(new SpecialIdentifier(fParser, fParser.Current));
                        fParser.Advance(this);
                    }
                    else if (fParser.Current.IsKeyword) {
                        AddChild(new Identifier(fParser, fParser.Current));
                        fParser.Advance(this);
                    }
                    else if (fParser.CurrentKind() == TokenKind.EscapedIdentifier || fParser.CurrentKind() == TokenKind.Identifier) {
                        AddNode(new Identifier(fParser, fParser.Current));
                    }
                    else {
                        ReportExpected(TokenKind.Identifier, MessageSeverity.Value1);
                        return;
                    }
                }
                catch {
                    AttachNotification(MessageKind.Warning, Resources.InvalidQualifiedName, MessageSeverity.Value2);
                    return;
                }
                // '::' joins parts only while bit 2 of the reader's flags is clear; otherwise the
                // name ends before it.
                if (fParser.CurrentKind() == TokenKind.DoubleColon && ((int)fParser.Flags & 2) == 0) {
                    AddNode(new Symbol(fParser, fParser.Current));
                }
                else if (fParser.CurrentKind() == TokenKind.Dot) {
                    AddNode(new Symbol(fParser, fParser.Current));
                }
                else {
                    return;
                }
            }
        }

        /// <summary>
        /// Walks the same way as GetPrefix and returns the end of the last child passed. For
        /// "a.b.c" that is the end of b. A single-part name returns the name's start.
        /// </summary>
        public SourcePosition GetPrefixEndPoint([DefaultParameterValue(true)] bool inclusive) {
            int partCount=CountIdentifiers();
            int index=0;
            int partsSeen=0;
            while (partsSeen<partCount-1 && index<ChildCount) {
                if (this[index] is Identifier) partsSeen++;
                index++;
            }
            if (index>0) return this[index-1].GetEndPoint(inclusive);
            return GetStartPoint();
        }

        /// <summary>
        /// Falls back to the name's own start when it has no Identifier child.
        /// </summary>
        public SourcePosition GetLastIdentifierStartPoint() {
            int index=ChildCount-1;
            while (index>=0 && !(this[index] is Identifier)) {
                index--;
            }
            if (index>=0) return this[index].GetStartPoint();
            return GetStartPoint();
        }

        /// <summary>
        /// With includeAll false, only symbols and identifiers are kept; with true, every child
        /// adds its full text.
        /// </summary>
        public override string GetString(bool includeAll) {
            StringBuilder text=new StringBuilder("");
            for (int index=0; index<ChildCount; index++) {
                if (includeAll || this[index].NodeType == MessageCode.Symbol || this[index].NodeType == MessageCode.Identifier) {
                    text.Append(this[index].GetString(includeAll));
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Two qualified names are equal when their LowerText matches, so the comparison ignores
        /// case. Any other node kind is left to the base comparison.
        /// </summary>
        public override bool IsEqual(SyntaxNode other, CodeCompletion.CodeCompletionProvider provider) {
            if (other==null) return false;
            if (other is QualifiedName) {
                return ((QualifiedName)other).LowerText == LowerText;
            }
            return base.IsEqual(other, provider);
        }

        /// <summary>
        /// A '&amp;' is put in front of a text that is a keyword registry key. For example, if
        /// "type" were a key, the DisplayText "type" would be written as "&amp;type". A trailing
        /// comment child also adds a space after DisplayText.
        /// </summary>
        public override void CodeGen(int indent, StringBuilder sb) {
            if (!String.IsNullOrEmpty(fDisplayText)) {
                if (KeywordRegistry.Keywords.ContainsKey(fDisplayText)) sb.Append('&');
                sb.Append(fDisplayText);
                if (GetLastChild() is CommentNode) sb.Append(' ');
            }
            else {
                string text=GetString(true);
                // The parsed text is trimmed only for the keyword check; it is written untrimmed.
                if (KeywordRegistry.Keywords.ContainsKey(text.Trim())) sb.Append('&');
                sb.Append(text);
            }
        }

        public string LastIdentifier {
            get {
                return GetLastIdentifier();
            }
        }

        public string Prefix {
            get {
                return GetPrefix();
            }
        }

        public string LowerPrefix {
            get {
                return GetLowerPrefix();
            }
        }

        public string LowerName {
            get {
                return GetLowerName();
            }
        }

        /// <summary>The whole name in lower case, prefix and last part: what two names compare by.</summary>
        public string LowerText {
            get {
                return GetLowerPrefix()+GetLowerName();
            }
        }

        public string DisplayText {
            get {
                return fDisplayText;
            }
            set {
                fDisplayText=value;
            }
        }

        public override MessageCode NodeType {
            get {
                return MessageCode.Value137;
            }
        }
    }

    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] public sealed class Identifier : UnicodeString {
        public Identifier() {
        }

        public Identifier(TokenList parser, BranoMex.Prirara.TokenWrapper.TokenItem context) : base(parser, context) {
        }

        public Identifier(TokenList parser) : base(parser) {
        }

        // Read from the reader alone (a type parameter, a constraint's name, ...): the identifier is its current token, which it moves past.
        protected override void DoParse() {
            Reader.Next(this);
        }

        public override MessageCode NodeType {
            get {
                return MessageCode.Identifier;
            }
        }
    }

    /// <summary>
    /// Base for single-token leaves: the text and start position come from the node's own token.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] public abstract class UnicodeString : SyntaxNode {
        protected UnicodeString() {
        }

        protected UnicodeString(TokenList parser, BranoMex.Prirara.TokenWrapper.TokenItem context) : base(parser, context) {
        }

        protected UnicodeString(TokenList parser) : base(parser) {
        }

        /// <summary>
        /// The token text alone is the short form. With includeAll, each child's short text is
        /// appended after it.
        /// </summary>
        public override string GetString(bool includeAll) {
            string text=Token.Text;
            if (ChildCount>0 && includeAll) {
                StringBuilder builder=new StringBuilder(text);
                for (int index=0; index<ChildCount; index++) {
                    builder.Append(this[index].GetString(false));
                }
                text=builder.ToString();
            }
            return text;
        }

        public override void CodeGen(int indent, StringBuilder sb) {
            sb.Append(GetString(true));
        }

        /// <summary>
        /// The position comes from the token's start line and column, not from any child.
        /// </summary>
        public override SourcePosition GetStartPoint() {
            SourcePosition position=new SourcePosition();
            position.Line=Token.StartLine;
            position.Column=Token.StartColumn;
            return position;
        }
    }

    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] public sealed class Symbol : UnicodeString {
        public Symbol() {
        }

        public Symbol(TokenList parser, BranoMex.Prirara.TokenWrapper.TokenItem context) : base(parser, context) {
        }

        public Symbol(TokenList parser) : base(parser) {
        }

        public override MessageCode NodeType {
            get {
                return MessageCode.Symbol;
            }
        }
    }

    /// <summary>
    /// Built by QualifiedName for the Value112 token kind. Because it is not an Identifier and
    /// reports its own node type, the part counts, the prefix and GetString(false) all skip it.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] public sealed class SpecialIdentifier : UnicodeString {
        public SpecialIdentifier() {
        }

        public SpecialIdentifier(TokenList parser, BranoMex.Prirara.TokenWrapper.TokenItem context) : base(parser, context) {
        }

        public SpecialIdentifier(TokenList parser) : base(parser) {
        }

        public override MessageCode NodeType {
            get {
                return MessageCode.SpecialIdentifier;
            }
        }
    }
}
