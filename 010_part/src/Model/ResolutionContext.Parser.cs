namespace CoreModel
{
    /// <summary>
    /// A scope as the parsers read it: the member being parsed (ContextReference) under their names
    /// CurrentMember, Member and Owner, the scope's flags (Flags) as Modifiers, and what it is
    /// parsing (Kind) as Context.
    /// </summary>
    public partial class ResolutionContext
    {
        public DisplayContext CurrentMember { get { return ContextReference; } }
        public DisplayContext Member { get { return ContextReference; } }
        public DisplayContext Owner { get { return ContextReference; } }
        public ModifierFlags Modifiers { get { return Flags; } set { Flags = value; } }
        public ContextKind Context { get { return Kind; } set { Kind = value; } }
    }
}
