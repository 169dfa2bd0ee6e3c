namespace App.Interop
{
    using BranoMex.Prirara.VisualStudio.Utilities;

    /// <summary>
    /// The fields oecompletion.pas.cs reads and writes: the buffer the completion works in (set by
    /// Init), its code document (read from the buffer on first use) and the type declaration the
    /// caret is in.
    /// </summary>
    public partial class CompletionSet
    {
        private BufferUtil BufferUtil2;
        private ItemKind document;
        private ContainerNode currentSymbol;

        /// <summary>
        /// What the list shown holds (resultKind), which decides what committing an item writes: the
        /// overloadable operators (a signature built from the enclosing type), the members and
        /// names at the caret, or the about entries. The build's ResultKind (TheFiles.cs) is
        /// another thing of the same name; this one stands for the completion set's own.
        /// </summary>
        private enum ResultKind
        {
            Members,
            Operators,
            About,
        }
    }
}
