// What the completion window (CompletionSet) reads on 009's code model beyond its members: an
// item's committed text.

namespace App.Interop
{
    public static class CompletionSetCodeModelNames
    {
        extension(global::ParseTree.CompletionItem item)
        {
            /// <summary>The text committed for the item: the text it inserts when chosen (InsertText), else its Name.</summary>
            public string CommitText()
            {
                return item.InsertText ?? item.Name;
            }
        }
    }
}
