using BranoMex.Prirara.VisualStudio.Language;

/// <summary>
/// The fields SingleFileGenerator.cs reads and writes: the code document it follows
/// (CompilationEnvironment, whose compile results it applies) and the designer's doc data over its
/// file (m_fileDocData).
/// </summary>
public partial class SingleFileGenerator
{
    private global::ParseTree.CodeDocument CompilationEnvironment;
    private FileDocData m_fileDocData;
}
