namespace CoreModel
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

        // The statement parsers' view of a node's place (node.Range): start and end with their
        // offsets in the source, and the place of the token that splits the node's head from its
        // body (Engine.SetMiddle: the "of" of a case, the "." or ";" after a body's "end").
        public int StartLine { get { return Line; } set { Line = value; } }
        public int StartOffset;
        public int EndOffset;
        public int MiddleLine;
        public int MiddleColumn;

        /// <summary>Takes the start (file, line, column, offset) of other.</summary>
        public void CopyStartFrom(SourcePosition other)
        {
            File = other.File;
            Line = other.Line;
            Column = other.Column;
            StartOffset = other.StartOffset;
        }

        /// <summary>Takes the end of other.</summary>
        public void CopyEndFrom(SourcePosition other)
        {
            EndLine = other.EndLine;
            EndColumn = other.EndColumn;
            EndOffset = other.EndOffset;
        }

        // FrontEnd/ExpressionParser.cs's names: Assign copies a whole place (Assign), CopyStartFrom its start (CopyStartFrom).

        /// <summary>Takes the start of a node's, type's or member's place (ResolutionRules.cs).</summary>
        public void AssignStart(SourceLocation location)
        {
            SourcePosition place = new SourcePosition();
            place.Assign(location);
            CopyStartFrom(place);
        }

        /// <summary>Takes a node's, type's or member's place (Assign).</summary>
        public void CopyFrom(SourceLocation location) { Assign(location); }

        /// <summary>Takes the end of a node's, type's or member's place (AssignEnd).</summary>
        public void CopyEndFrom(SourceLocation location) { AssignEnd(location); }

        /// <summary>Widens the place to end where location ends (AssignEnd).</summary>
        public void ExtendTo(SourceLocation location) { AssignEnd(location); }

        /// <summary>Takes the end of a node's, type's or member's place.</summary>
        public void AssignEnd(SourceLocation location)
        {
            SourcePosition place = new SourcePosition();
            place.Assign(location);
            CopyEndFrom(place);
        }
    }
}
