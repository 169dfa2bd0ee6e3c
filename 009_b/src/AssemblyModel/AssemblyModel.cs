// A referenced assembly as the provider records it (its name, null when it could not be loaded,
// and whether only its exported types were read) is the IDE manager's AssemblyReferenceInfo.
global using AssemblyEntry = BranoMex.Prirara.CodeModel.AssemblyReferenceInfo;

namespace AssemblyModel
{
  using System.Collections.Generic;
  using CoreModel;

  // The attributes a document applies to its assembly, as the completion provider resolves them
  // (AddAssemblyAttributes): each one's type, its parse node and the types of its arguments.

  /// <summary>The resolved assembly attributes of a project.</summary>
  public class CodeAttributeCollection : List<CodeMemberAttribute>
  {
  }

  /// <summary>One applied attribute: its type, the node it was written as, and its arguments.</summary>
  public class CodeMemberAttribute
  {
    private readonly CodeAttributeValueList<CodeAttributeValue> positionalArguments = new CodeAttributeValueList<CodeAttributeValue>();
    private readonly CodeAttributeValueList<CodeAttributeArgument> namedArguments = new CodeAttributeValueList<CodeAttributeArgument>();

    public TypeReference AttributeType { get; set; }
    public ParseTree.AttributeNode Data { get; set; }
    public CodeAttributeValueList<CodeAttributeValue> PositionalArguments { get { return positionalArguments; } }
    public CodeAttributeValueList<CodeAttributeArgument> NamedArguments { get { return namedArguments; } }
  }

  /// <summary>The positional or the named arguments of an attribute; AddNew appends an empty one.</summary>
  public class CodeAttributeValueList<T> : List<T> where T : CodeAttributeValue, new()
  {
    public T AddNew()
    {
      T value = new T();
      Add(value);
      return value;
    }
  }

  /// <summary>A positional argument: the type its value has (a CodeTypeReference).</summary>
  public class CodeAttributeValue
  {
    public object ValueType { get; set; }
  }

  /// <summary>A named argument: a value with the name it is assigned to (and its upper-case key).</summary>
  public class CodeAttributeArgument : CodeAttributeValue
  {
    public string Name { get; private set; }
    public string UpperName { get; private set; }

    public void SetName(string name, string upperName)
    {
      Name = name;
      UpperName = upperName;
    }
  }

  /// <summary>A type as an argument's value names it; RefersTo is the type it resolved to (null when not).</summary>
  public class CodeTypeReference
  {
    public TypeReference RefersTo { get; set; }
  }
}
