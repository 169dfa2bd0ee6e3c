namespace App.Interop
{
    /// <summary>The field BufferTaskProvider.cs reads and writes: the code document whose parse the task list follows.</summary>
    public partial class BufferTaskProvider
    {
        private ItemKind document;
    }
}
