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
    }
}
