// What 012's language service and file code model read on 009's parsed document (ParseTree.CodeDocument)
// under their own names; each forwards to the document's member. A navigation-bar entry the code
// window manager names TypeModel is the document's SyntaxTree.NavigationEntry.
global using TypeModel = SyntaxTree.NavigationEntry;
namespace BranoMex.Prirara.VisualStudio.Language
{
    internal static class CodeDocumentJoins
    {
        extension(ParseTree.CodeDocument document)
        {
            // Project (= Host) is App.Interop's (Interop.Forwarders.cs).

            /// <summary>The document's file (FilePath).</summary>
            public string Path { get { return document.FilePath; } }

            /// <summary>Whether the document's project model is on (its Host's Enabled): a disabled one is not highlighted.</summary>
            public bool IsEnabled { get { return document.Host != null && document.Host.Enabled; } }

            /// <summary>Parses the document again after delay milliseconds (ScheduleLoad).</summary>
            public void RequestParse(int delay)
            {
                document.ScheduleLoad(delay);
            }
        }

        extension(ParseTree.SyntaxNode node)
        {
            /// <summary>The parse's messages gathered at the node (Notifications; at the root, the whole file's).</summary>
            public ParseTree.ItemsCollection Messages { get { return node.Notifications; } }
        }
    }
}
