using Tokens;

namespace CoreModel
{
    /// <summary>
    /// The engine as the parsers read it (context.Unit.Tokenizer / context.Source.Tokenizer): the
    /// current token's text, key and soft-keyword kind, look-ahead, and the places the parsers
    /// copy into their nodes. Each parser file names these its own way; the names below are the
    /// ones they call.
    /// </summary>
    public partial class Engine
    {
        // The defined symbols from each offset on where {$DEFINE} or {$UNDEF} changed them.
        private readonly System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string[]>> definesAt =
            new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, string[]>>();

        private void RecordDefines(int offset)
        {
            // Reading ahead (Peek, SavePosition) passes directives again; only a later place is kept.
            if (definesAt.Count > 0 && definesAt[definesAt.Count - 1].Key >= offset && offset > 0)
                return;
            definesAt.Add(new System.Collections.Generic.KeyValuePair<int, string[]>(offset, defines.ToArray()));
        }

        /// <summary>
        /// Whether the symbol was defined at that offset of the source already read (a
        /// [Conditional] attribute's symbol at the call, CODE_ANALYSIS at a declaration).
        /// </summary>
        public bool IsDefined(int offset, string name)
        {
            if (name == null)
                return false;
            string[] current = null;
            foreach (System.Collections.Generic.KeyValuePair<int, string[]> entry in definesAt)
            {
                if (entry.Key > offset)
                    break;
                current = entry.Value;
            }
            return current != null && System.Array.IndexOf(current, name.ToUpperInvariant()) >= 0;
        }

        // Line, column and offset just after the token before the current one.
        private int[] previousEnd = new int[] { 1, 1, 0 };
        private bool peeking;

        /// <summary>Set where the project keeps XML documentation (CompilerProject.IsCaseSensitive, the UseXmlDoc setting); keys stay upper case.</summary>
        public bool CaseSensitive { get; set; }
        public bool ReportErrors { get; set; }
        public bool StopOnFirstError { get; set; }
        /// <summary>Delphi-compatible mode: "=" may stand for ":=" in initializers, "of object" is accepted.</summary>
        public bool DelphiCompatible { get; set; }
        /// <summary>Set by the parser while it tracks identifiers (off inside method bodies).</summary>
        public bool IsTracking { get; set; }
        /// <summary>Set by the parser once the final "end" of a body has been read.</summary>
        public bool AtEnd { get; set; }

        public string SourceText { get { return Source; } set { Source = value; } }

        /// <summary>The token's text, an identifier's without its escaping "&amp;".</summary>
        public string Text
        {
            get
            {
                string text = scanner.TokenText;
                return scanner.Token == TokenKind.Identifier && text.StartsWith("&") ? text.Substring(1) : text;
            }
        }

        /// <summary>The name a loop, with, on or index variable is registered under: its lookup key, which ResolveCandidate compares with UpperText.</summary>
        public string TokenName { get { return Key; } }
        public string Identifier { get { return Text; } }

        /// <summary>The token's lookup key: the text in upper case.</summary>
        public string Key { get { return Text.ToUpperInvariant(); } }
        public string TokenUpper { get { return Key; } }
        public string UpperText { get { return Key; } }
        public string IdentifierKey { get { return Key; } }

        /// <summary>
        /// The token's keyword kind: a soft keyword's keyword kind, otherwise the token's own kind.
        /// </summary>
        public TokenKind SoftToken { get { return scanner.SpecialToken != TokenKind.Invalid ? scanner.SpecialToken : scanner.Token; } }
        public TokenKind KeywordToken { get { return SoftToken; } }
        public TokenKind ContextToken { get { return SoftToken; } }
        public TokenKind Keyword { get { return SoftToken; } }
        public TokenKind CurrentKeyword { get { return SoftToken; } }

        /// <summary>The offset in the source of the current token.</summary>
        public uint Offset { get { return (uint)scanner.StartOffset; } }
        public int Position { get { return scanner.StartOffset; } }
        public uint PreviousLine { get { return (uint)previousEnd[0]; } }
        public uint PreviousColumn { get { return (uint)previousEnd[1]; } }
        public uint PreviousOffset { get { return (uint)previousEnd[2]; } }

        public bool AllowsEqualAssign() { return DelphiCompatible; }
        public bool AllowsEqualsAssignment() { return DelphiCompatible; }
        public bool IsDelphiCompatible() { return DelphiCompatible; }

        public void SaveState() { SavePosition(); }
        public void RestoreState() { RestorePosition(); }

        /// <summary>The keyword kind (SoftToken) of the token after the current one.</summary>
        public TokenKind Peek()
        {
            return PeekKinds(1)[0];
        }

        /// <summary>Whether the token after the current one is of one of the given kinds.</summary>
        public bool Peek(params TokenKind[] kinds)
        {
            return System.Array.IndexOf(kinds, Peek()) >= 0;
        }

        public TokenKind PeekToken() { return Peek(); }
        public bool PeekTokenIn(params TokenKind[] kinds) { return Peek(kinds); }

        // What RestorePosition puts back: the scanner, the open conditions, the previous token's end
        // and the defined symbols (a directive read ahead must not stay in force).
        private object[] CaptureState()
        {
            return new object[] { scanner.SaveState(), conditions.ToArray(), previousEnd, defines.ToArray() };
        }

        private TokenKind[] PeekKinds(int count)
        {
            object state = CaptureState();
            object keep = saved;
            TokenKind[] kinds = new TokenKind[count];
            peeking = true;
            try
            {
                for (int i = 0; i < count; i++)
                {
                    Next();
                    kinds[i] = SoftToken;
                }
            }
            finally
            {
                peeking = false;
                saved = state;
                RestorePosition();
                saved = keep;
            }
            return kinds;
        }

        /// <summary>Sets the place to the start of the current token.</summary>
        public void MarkStart(SourcePosition position)
        {
            position.File = scanner.FileName;
            position.Line = scanner.StartLine;
            position.Column = scanner.StartColumn;
            position.StartOffset = scanner.StartOffset;
        }

        public void SetStart(SourcePosition position) { MarkStart(position); }
        public void FillPosition(SourcePosition position) { MarkStart(position); }
        public void FillStartPosition(SourcePosition position) { MarkStart(position); }
        public void MarkLocation(SourcePosition position) { MarkStart(position); }
        public void StoreLocation(SourcePosition position) { MarkStart(position); }

        /// <summary>Ends the span at the end of the last token read (the one before the current).</summary>
        public void MarkEnd(SourcePosition position)
        {
            position.EndLine = previousEnd[0];
            position.EndColumn = previousEnd[1];
            position.EndOffset = previousEnd[2];
        }

        public void SetEnd(SourcePosition position) { MarkEnd(position); }

        /// <summary>Marks the current token as the place that splits the node's head from its body.</summary>
        public void SetMiddle(SourcePosition position)
        {
            position.MiddleLine = scanner.StartLine;
            position.MiddleColumn = scanner.StartColumn;
        }

        /// <summary>The place of the current token, as a new position.</summary>
        public SourcePosition GetCursor()
        {
            SourcePosition position = new SourcePosition();
            MarkStart(position);
            return position;
        }

        public SourcePosition GetPosition() { return GetCursor(); }

        /// <summary>The place the current token covers, start and end.</summary>
        public SourcePosition TokenRange
        {
            get
            {
                SourcePosition position = GetCursor();
                position.EndLine = scanner.EndLine;
                position.EndColumn = scanner.EndColumn;
                position.EndOffset = scanner.EndOffset;
                return position;
            }
        }

        /// <summary>Sets a node's position (an expression's or a statement's) to the current token.</summary>
        public void ApplyPosition(SourceLocation node)
        {
            if (node is SourcePosition)
                MarkStart((SourcePosition)node);
            else if (node is ExpressionNode)
                MarkStart(((ExpressionNode)node).Position);
            else if (node is CodeModel.ElementBase2)
                MarkStart(((CodeModel.ElementBase2)node).Position);
        }
    
        private readonly System.Collections.Generic.List<string> comments = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Comments are read as tokens and kept (in source order) until a parser takes them for the
        /// statement they precede; off by default, so the parsers see no comments.
        /// </summary>
        public bool KeepComments { get { return scanner.ReturnComments; } set { scanner.ReturnComments = value; } }

        /// <summary>The comments read since the last call (empty unless KeepComments is on).</summary>
        public System.Collections.Generic.List<string> TakeComments()
        {
            System.Collections.Generic.List<string> taken = new System.Collections.Generic.List<string>(comments);
            comments.Clear();
            return taken;
        }

        // The names FrontEnd/ExpressionParser.cs reads the engine under (scope.Session.Tokenizer.X).
        // An identifier's key (Key); any other token's text as written (a string or number literal).
        public string KeyOrText { get { return Token == TokenKind.Identifier ? Key : Text; } }

        /// <summary>Sets a place (a node's position, or the node itself) to the current token.</summary>
        public void MarkStart(SourceLocation place)
        {
            if (place is SourcePosition)
                MarkStart((SourcePosition)place);
            else
                ApplyPosition(place);
        }
}
}
