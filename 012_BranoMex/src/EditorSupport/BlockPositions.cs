/*
 * Keeps four text positions of one access-level section inside a type body, start, inner, end and
 * outer, and moves their line numbers as the editor inserts or edits text. The constructor asks
 * the type body node for each position, and the Shift methods then adjust them by deltas. A
 * pending flag marks lines still to be added on the first edit: that edit adds one line, or two
 * when the section is terminated, and clears the flag. The chained private shifts move a position
 * together with those that follow it.
 */
namespace EditorSupport {
    using AccessLevel = global::SyntaxTree.AccessLevel;
    using TextPosition = global::SyntaxTree.TextPosition;

    public partial class BlockPositions {
        private bool terminated;
        /// <summary>
        /// Written by every Section call in the constructor, so only the value from SectionOuter
        /// remains, together with its savedPosition.
        /// </summary>
        private bool pending;

        /// <summary>
        /// Moves the start and inner lines by count; ShiftFromOuter also moves outer, while
        /// ShiftFromInner moves only inner.
        /// </summary>
        private void ShiftFromStart(int count) {
            startPosition.Line = startPosition.Line + count;
            ShiftFromInner(count);
        }

        private void ShiftTail(int count) {
        }

        private void ShiftFromOuter(int count) {
            outerPosition.Line = outerPosition.Line + count;
            ShiftFromStart(count);
        }

        private void ShiftFromInner(int count) {
            innerPosition.Line = innerPosition.Line + count;
            ShiftTail(count);
        }

        public BlockPositions(ParseTree.TypeBodyNode caret, AccessLevel token, bool terminated) {
            this.terminated = terminated;
            sourceBlock = token;
            startPosition = caret.SectionStart(token, terminated, out pending, out savedPosition);
            innerPosition = caret.SectionInner(token, terminated, out pending, out savedPosition);
            endPosition = caret.SectionInner(token, terminated, out pending, out savedPosition);
            outerPosition = caret.SectionOuter(token, terminated, out pending, out savedPosition);
        }

        public void ShiftPositions(int column, int delta) {
            if (endPosition.Line >= column)
                endPosition.Line = endPosition.Line + delta;
            if (outerPosition.Line >= column)
                outerPosition.Line = outerPosition.Line + delta;
            if (startPosition.Line >= column)
                startPosition.Line = startPosition.Line + delta;
            if (innerPosition.Line >= column)
                innerPosition.Line = innerPosition.Line + delta;
        }

        /// <summary>
        /// With pending set and terminated true, end moves down two lines before the delta is
        /// applied; in the inner case end is also indented by IndentSize and outer moves by the
        /// same two lines, then only start and inner take the delta.
        /// </summary>
        public void ShiftOnEdit(bool isOuter, int delta) {
            if (isOuter) {
                if (pending) {
                    int length = 1;
                    if (terminated)
                        length++;
                    endPosition.Line = endPosition.Line + length;
                    pending = false;
                }
                ShiftFromOuter(delta);
            } else {
                if (pending) {
                    int length = 1;
                    if (terminated)
                        length++;
                    endPosition.Line = endPosition.Line + length;
                    endPosition.Column = endPosition.Column + EditorOptions.IndentSize;
                    outerPosition.Line = outerPosition.Line + length;
                    pending = false;
                }
                ShiftFromStart(delta);
            }
        }

        /// <summary>
        /// Pending growth moves end, outer and start, and inner too when isInner is false; after
        /// that the inner case moves only inner by delta.
        /// </summary>
        public void ShiftOnInsert(bool isInner, int delta) {
            if (isInner) {
                if (pending) {
                    int length = 1;
                    if (terminated)
                        length++;
                    endPosition.Line = endPosition.Line + length;
                    outerPosition.Line = outerPosition.Line + length;
                    startPosition.Line = startPosition.Line + length;
                    pending = false;
                }
                ShiftFromInner(delta);
            } else {
                if (pending) {
                    int length = 1;
                    if (terminated)
                        length++;
                    endPosition.Line = endPosition.Line + length;
                    outerPosition.Line = outerPosition.Line + length;
                    startPosition.Line = startPosition.Line + length;
                    innerPosition.Line = innerPosition.Line + length;
                    pending = false;
                }
                ShiftTail(delta);
            }
        }

        /// <summary>
        /// Chooses between end and outer.
        /// </summary>
        public TextPosition GetStartPoint(bool useEnd) {
            if (useEnd)
                return EndPosition;
            else
                return OuterPosition;
        }

        /// <summary>
        /// Chooses between start and inner.
        /// </summary>
        public TextPosition GetEndPoint(bool useStart) {
            if (useStart)
                return StartPosition;
            else
                return InnerPosition;
        }

        /// <summary>
        /// Collapses all four positions to one; pending and savedPosition are left as they were.
        /// </summary>
        public void Reset(TextPosition position) {
            startPosition = position;
            endPosition = position;
            outerPosition = position;
            innerPosition = position;
        }

        public TextPosition OuterPosition {
            get { return outerPosition; }
        }

        public TextPosition InnerPosition {
            get { return innerPosition; }
        }

        public bool Terminated {
            get { return terminated; }
        }

        public bool Pending {
            get { return pending; }
            set { pending = value; }
        }

        public TextPosition SavedPosition {
            get { return savedPosition; }
            set { savedPosition = value; }
        }

        public TextPosition EndPosition {
            get { return endPosition; }
        }

        public TextPosition StartPosition {
            get { return startPosition; }
        }
    }
}
