namespace CodeModel
{
    using ڄ;

    /// <summary>
    /// The variable a statement declares (a with item, an except handler's variable, a loop
    /// variable) as an ExpressionWrapper reads it: the value it stands for (a with item's
    /// expression), whether it may be assigned and how its value is produced.
    /// </summary>
    public partial class ArgumentItem
    {
        public ExpressionNode Value { get; set; }
        public bool IsReadOnly { get; set; }
        public MethodKind MethodKind { get; set; }
    }
}
