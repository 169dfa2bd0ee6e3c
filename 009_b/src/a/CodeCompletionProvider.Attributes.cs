namespace a
{
  using System.Collections.Generic;
  using b;
  using ڄ;

  public partial class CodeCompletionProvider
  {
    /// <summary>The attribute a method element's HasAttributeValue looks for among its attributes; none by default.</summary>
    public CustomAttributeInfo TargetAttribute { get; set; }

    /// <summary>
    /// Adds the attributes written in the sections to result: each by the full name of the type
    /// its name stands for in the document (the name, else the name with "Attribute"), or by the
    /// name as written when no type is found, with its arguments.
    /// </summary>
    internal void ResolveAttributes(CodeDocument document, AttributeSectionCollection sections, AttributeSet result)
    {
      if (sections == null || result == null)
        return;
      foreach (AttributeSection section in sections)
      {
        foreach (object item in section)
        {
          AttributeNode attribute = item as AttributeNode;
          if (attribute == null || attribute.Name == null)
            continue;
          string name = attribute.Name.GetString(false);
          TypeReference type = FindType(null, null, document, name) ?? FindType(null, null, document, name + "Attribute");
          List<Argument> arguments = new List<Argument>();
          if (attribute.Arguments != null && attribute.Arguments.Items != null)
            foreach (Argument argument in attribute.Arguments.Items)
              arguments.Add(argument);
          string fullName = type != null ? type.FullName : name;
          string assembly = type != null ? type.Module : "";
          CustomAttributeInfo info = new CustomAttributeInfo(fullName, type != null ? fullName : name, assembly, arguments.ToArray());
          if (!result.Contains(info))
            result.Add(info);
        }
      }
    }
  }
}
