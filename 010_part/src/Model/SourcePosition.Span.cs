namespace ڄ
{
    /// <summary>
    /// The end of a place that covers a stretch of source (a declaration with its initializer, a
    /// contract): the parsers' spans (DeclarationParser's SourceSpan, ParseHelpers' SourceRange) are
    /// SourcePositions that Engine.MarkEnd ends. 0 while no end is set.
    /// </summary>
    public partial class SourcePosition
    {
        public int EndLine;
        public int EndColumn;
    }
}
