namespace ParseTree
{
    // The names the Visual Studio integration (012) reads a completion item by.
    public abstract partial class CompletionItem
    {
        private string insertText;

        /// <summary>The text the item inserts (a type's full name, a snippet's or template's "signature|body"); null when it inserts only its name.</summary>
        public string InsertText
        {
            get { return insertText; }
            set { insertText = value; }
        }

        /// <summary>Where a snippet or batch item inserts, or what it stands for (Data): the type or section node the editor begins its insert at.</summary>
        public object Target
        {
            get { return Data; }
            set { Data = value; }
        }

        /// <summary>The completion list opens again after the item is committed (an item followed by further input).</summary>
        public bool Retrigger { get; set; }

        /// <summary>The item's name (Name).</summary>
        public string mName
        {
            get { return Name; }
            set { Name = value; }
        }
    }
}
