namespace EditorSupport {
    using SyntaxTree;

    /// <summary>
    /// The fields BlockPositions.cs reads and writes: the block's visibility keyword (sourceBlock),
    /// its four positions (start, inner, end, outer) and the position the caret reported with them.
    /// </summary>
    public partial class BlockPositions {
        private AccessLevel sourceBlock;
        private TextPosition startPosition;
        private TextPosition innerPosition;
        private TextPosition endPosition;
        private TextPosition outerPosition;
        private TextPosition savedPosition;

        // BufferUtil's names (it holds a class body's block positions as its insertion points):
        // a section still to be written is IsMissing (Pending), the line whose indent the
        // inserted code follows its Anchor (SavedPosition), and where another missing section
        // goes beside this one its Position (SavedPosition, before the section's header).

        public bool IsMissing {
            get { return pending; }
        }

        public TextPosition Anchor {
            get { return savedPosition; }
        }

        public TextPosition Position {
            get { return savedPosition; }
        }
    }
}
