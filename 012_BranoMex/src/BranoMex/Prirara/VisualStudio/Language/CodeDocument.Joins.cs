// What 012's language service and file code model read on 009's parsed document (b.CodeDocument)
// under their own names; each forwards to the document's member.
namespace BranoMex.Prirara.VisualStudio.Language
{
    internal static class CodeDocumentJoins
    {
        extension(b.CodeDocument document)
        {
            /// <summary>The project model the document belongs to (Host).</summary>
            public a.CodeCompletionProvider Project { get { return document.Host; } }

            /// <summary>The document's file (FilePath).</summary>
            public string Path { get { return document.FilePath; } }
        }
    }
}
