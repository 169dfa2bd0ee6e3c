namespace ڄ
{
    /// <summary>
    /// The span a position covers, as the aspect host reports it to plug-ins (IPosition) and takes
    /// it back from them (CompilerHost.EmitError): the start is Line/Column, the end its own pair.
    /// </summary>
    public partial class SourcePosition
    {
        public int EndRow;
        public int EndColumn;

        public int StartRow { get { return Line; } set { Line = value; } }
        public int StartColumn { get { return Column; } set { Column = value; } }
    }
}
