// The names the buffer task provider reads on 009's code model: the document's reparse after an
// edit.

namespace App.Interop
{
    public static class BufferTaskCodeModelNames
    {
        extension(global::ParseTree.CodeDocument document)
        {
            /// <summary>
            /// Set after an edit: the document takes the text of its open buffer (the running
            /// document table's, as the user edits it) and parses it again; a file not open in the
            /// editor is parsed again as last read (ScheduleLoad).
            /// </summary>
            public bool ReparseAfterEdit
            {
                set
                {
                    if (!value)
                        return;
                    BuildNotifier.DocumentHolder open = BuildNotifier.DocumentHolder.Open(document.FilePath);
                    if (open != null)
                        document.Text = open.GetName();
                    else
                        document.ScheduleLoad(1000);
                }
            }
        }
    }
}
