namespace a
{
    using System.Collections.Generic;
    using b;

    /// <summary>The completion provider's open documents, keyed by file path.</summary>
    public class ScopeDictionary : Dictionary<string, CodeDocument>
    {
    }
}
