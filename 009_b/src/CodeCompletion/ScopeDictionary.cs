namespace CodeCompletion
{
    using System.Collections.Generic;
    using ParseTree;

    /// <summary>The completion provider's open documents, keyed by file path; a path it does not hold gives null (the project's RemoveFile and GetFileInfo read it so).</summary>
    public class ScopeDictionary : Dictionary<string, CodeDocument>
    {
        public new CodeDocument this[string key] { get { CodeDocument document; TryGetValue(key, out document); return document; } set { base[key] = value; } }
    }
}
