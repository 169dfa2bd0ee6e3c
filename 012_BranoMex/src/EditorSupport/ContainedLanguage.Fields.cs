namespace EditorSupport {
    using SyntaxTree;

    /// <summary>
    /// The fields ContainedLanguageCode.cs reads and writes: the code document behind the page
    /// (afs, the page's background .pas file model) and the position an event handler was found
    /// or created at (afq, which GetMemberNavigationPoint reads back).
    /// </summary>
    public partial class ContainedLanguage {
        private ItemKind afs;
        private TextPosition afq;
    }
}
