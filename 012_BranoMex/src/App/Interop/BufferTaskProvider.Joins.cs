// The names the buffer task provider reads on 009's code model, forwarding to the members that
// hold them: a node's messages (Notifications, an ItemsCollection of CompilerMessage), a message's
// placement, node and text, where a node starts and ends, and the document's parse state.
global using ᄆ = ParseTree.ItemsCollection;
global using ᄇ = ParseTree.CompilerMessage;

namespace App.Interop
{
    public static class BufferTaskCodeModelNames
    {
        extension(global::ParseTree.SyntaxNode node)
        {
            /// <summary>The messages attached to the node and its children (Notifications).</summary>
            public global::ParseTree.ItemsCollection ᄆ { get { return node.Notifications; } }

            /// <summary>Where the node starts, as a line and a column (StartPoint).</summary>
            public void ᇆ(out int line, out int column) { node.StartPoint(out line, out column); }

            /// <summary>Where the node ends, as a line and a column (EndPoint).</summary>
            public void ᇇ(out int line, out int column, bool codeOnly) { node.EndPoint(out line, out column, codeOnly); }
        }

        extension(global::ParseTree.ItemsCollection messages)
        {
            /// <summary>The message at the index (the indexer).</summary>
            public global::ParseTree.CompilerMessage get_ࢶ(int index) { return messages[index]; }
        }

        extension(global::ParseTree.CompilerMessage message)
        {
            /// <summary>Where the message lies on its node (Severity: 0 its start, 1 its end, 2 both).</summary>
            public global::ParseTree.MessageSeverity ด { get { return message.Severity; } }

            /// <summary>The node the message is about (Element).</summary>
            public global::ParseTree.SyntaxNode __n8e1a61239861ef4a51292357 { get { return message.Element; } }

            /// <summary>The message's text (Message).</summary>
            public string __nef50596ddbdfa232b3812420 { get { return message.Message; } }
        }

        extension(global::ParseTree.CodeDocument document)
        {
            /// <summary>The text has been parsed once (HasCompileResult).</summary>
            public bool ᇅ { get { return document.HasCompileResult; } }

            /// <summary>
            /// Set after an edit: the document takes the text of its open buffer (the running
            /// document table's, as the user edits it) and parses it again; a file not open in the
            /// editor is parsed again as last read (ScheduleLoad).
            /// </summary>
            public bool ᇉ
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

        extension(global::CodeCompletion.CodeCompletionProvider provider)
        {
            /// <summary>The project file's path (ProjectFileName; 009's ᇈ is internal).</summary>
            public string ᇈ { get { return provider.ProjectFileName; } }
        }
    }
}
