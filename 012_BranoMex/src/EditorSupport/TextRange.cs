using SyntaxTree;

namespace EditorSupport {
    /// <summary>
    /// A span of a text buffer from a start position to an end position, laid out as the editor's
    /// TextSpan (DocumentHolder.ToTextSpan/FromTextSpan copy the four numbers). The start is kept in
    /// the carriageReturn fields and the end in the lineFeed fields; StartColumn is also named
    /// StartPos (StartIndex) and EndColumn EndPos; Start and End are also startPoint and endPoint.
    /// </summary>
    public struct TextRange {
        public int carriageReturnLine;
        public int carriageReturnIndex;
        public int lineFeedLine;
        public int lineFeedIndex;

        public TextRange(int startLine, int startColumn, int endLine, int endColumn) {
            carriageReturnLine = startLine;
            carriageReturnIndex = startColumn;
            lineFeedLine = endLine;
            lineFeedIndex = endColumn;
        }

        public TextRange(TextPosition start, TextPosition end)
            : this(start.Line, start.Column, end.Line, end.Column) {
        }

        public int StartLine { get { return carriageReturnLine; } set { carriageReturnLine = value; } }
        public int StartColumn { get { return carriageReturnIndex; } set { carriageReturnIndex = value; } }
        public int EndLine { get { return lineFeedLine; } set { lineFeedLine = value; } }
        public int EndColumn { get { return lineFeedIndex; } set { lineFeedIndex = value; } }
        public int StartPos { get { return carriageReturnIndex; } set { carriageReturnIndex = value; } }
        public int EndPos { get { return lineFeedIndex; } set { lineFeedIndex = value; } }
        public int StartIndex { get { return carriageReturnIndex; } set { carriageReturnIndex = value; } }

        public TextPosition Start {
            get { return new TextPosition(carriageReturnLine, carriageReturnIndex); }
            set { carriageReturnLine = value.Line; carriageReturnIndex = value.Column; }
        }

        public TextPosition End {
            get { return new TextPosition(lineFeedLine, lineFeedIndex); }
            set { lineFeedLine = value.Line; lineFeedIndex = value.Column; }
        }

        public TextPosition startPoint { get { return Start; } set { Start = value; } }
        public TextPosition endPoint { get { return End; } set { End = value; } }
    }
}
