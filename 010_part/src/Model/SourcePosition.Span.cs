namespace ڄ
{
    /// <summary>
    /// The end of a place that covers a stretch of source (a declaration with its initializer, a
    /// contract): the parsers' spans (DeclarationParser's SourceSpan, ParseHelpers' SourceRange) are
    /// SourcePositions that Engine.MarkEnd ends. 0 while no end is set. The aspect host reports the
    /// span to plug-ins (IPosition) and takes it back from them (CompilerHost.EmitError) with the
    /// start as StartRow/StartColumn (= Line/Column).
    /// </summary>
    public partial class SourcePosition
    {
        public int EndLine;
        public int EndColumn;

        public int StartRow { get { return Line; } set { Line = value; } }
        public int StartColumn { get { return Column; } set { Column = value; } }
    }
}
