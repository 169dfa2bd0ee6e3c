namespace CodeCompletion
{
  // What an enum value answers as a constant of its document (CoreModel.IConstant).
  public partial class EnumValueMember
  {
    /// <summary>The hash of the upper-case name (the one Index gives).</summary>
    public int NameHash
    {
      get { return hash; }
    }

    /// <summary>The document of the enum the value belongs to.</summary>
    public ParseTree.CodeDocument Document
    {
      get { return declaringType.Document; }
    }
  }
}

namespace CoreModel
{
  public static class ConstantNames
  {
    extension(IConstant constant)
    {
      /// <summary>The upper-case name (UpperName), as the global constants are compared.</summary>
      public string NormalizedName { get { return constant.UpperName; } }
    }
  }
}
