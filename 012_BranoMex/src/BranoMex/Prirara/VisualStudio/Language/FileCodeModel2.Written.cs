namespace BranoMex.Prirara.VisualStudio.Language
{
  /// <summary>The source file a node was parsed from.</summary>
  public class SourceFile
  {
    public SourceFile(string fileName) { FileName = fileName; }

    public string FileName { get; private set; }
  }

  /// <summary>A node's source location: the file of the unit that holds it (null when the unit has none).</summary>
  public class SourceLocation
  {
    public SourceLocation(SourceFile fileName) { FileName = fileName; }

    public SourceFile FileName { get; private set; }
  }

  internal static class SyntaxNodeLocations
  {
    extension(global::ParseTree.MethodDeclaration node)
    {
      /// <summary>The location of the method: its compilation unit's file.</summary>
      public SourceLocation Location
      {
        get
        {
          global::ParseTree.SyntaxNode root = node;
          while (root.Parent != null)
            root = root.Parent;
          global::ParseTree.CompilationUnit unit = root as global::ParseTree.CompilationUnit;
          string fileName = unit != null ? unit.FileName : null;
          return new SourceLocation(fileName != null ? new SourceFile(fileName) : null);
        }
      }
    }
  }
}
