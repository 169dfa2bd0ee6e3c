namespace EditorSupport {
    /// <summary>The field SharedProject.cs reads and writes behind Services: the project's model.</summary>
    public partial class SharedProject {
        private global::CodeCompletion.CodeCompletionProvider ags;
    }
}
