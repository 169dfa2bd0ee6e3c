namespace BranoMex.Prirara.VisualStudio.Utilities
{
  /// <summary>The solution's miscellaneous-files state (SettingsHolder.mMiscSolution).</summary>
  public static class MiscFilesSolution
  {
    /// <summary>Marks the solution as having no miscellaneous-files project model of its own.</summary>
    public static void Reset()
    {
      SyntaxTree.SettingsHolder.mMiscSolution = false;
    }
  }

  /// <summary>ProjectInfo's name for the node kind of a class member: a method declaration (ClassMemberNode).</summary>
  internal static class ProjectInfoNodeKinds
  {
    extension(global::ParseTree.MessageCode)
    {
      public static global::ParseTree.MessageCode ClassMember { get { return global::ParseTree.MessageCode.MethodDeclaration; } }
    }

    // A class member's declaration (ClassMemberNode.Declaration) is its method header, whose
    // name node is the header's name.
    extension(global::ParseTree.MethodDeclaration member)
    {
      public global::ParseTree.MethodHeaderNode Declaration { get { return member.Header; } }
    }

    extension(global::ParseTree.MethodHeaderNode header)
    {
      public global::ParseTree.TypeNameNode NameNode { get { return header.Name; } }
    }
  }
}

namespace BranoMex.Prirara.CodeModel
{
  /// <summary>Settings of the code model that a project sets when it opens.</summary>
  public static class CodeModelConstants
  {
    /// <summary>Whether names are matched tightly (set by ProjectInfo when it opens a project).</summary>
    public static bool UseTightNameMatch { get; set; }
  }
}
