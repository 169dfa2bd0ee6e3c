namespace ۍ {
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
    }
}
