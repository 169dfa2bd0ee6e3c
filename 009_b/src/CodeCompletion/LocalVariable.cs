namespace CodeCompletion
{
  using CoreModel;

  /// <summary>
  /// A local that a lambda's parameter declares while the lambda's body is resolved (it stands
  /// in the context's Locals until the check is done): its name, upper-case key and type.
  /// </summary>
  public class LocalVariable : IEntity
  {
    private readonly CodeCompletionProvider provider;
    private readonly SymbolContext context;
    private readonly string name;
    private readonly string upperName;
    private readonly TypeReference type;

    public LocalVariable(CodeCompletionProvider provider, SymbolContext context, string name, TypeReference type)
    {
      this.provider = provider;
      this.context = context;
      this.name = name;
      this.upperName = name == null ? null : name.ToUpperInvariant();
      this.type = type;
    }

    public string Name { get { return name; } }
    public string UpperName { get { return upperName; } }
    public TypeReference Type { get { return type; } }
    public SymbolContext Context { get { return context; } }
    public CodeCompletionProvider Provider { get { return provider; } }

    /// <summary>A local is seen only inside its member.</summary>
    public AccessLevel Visibility { get { return AccessLevel.Private; } }

    /// <summary>The list item cached for the local.</summary>
    public object Tag { get; set; }
  }

  /// <summary>
  /// What a node resolves to, as GetSymbolInfo gives it: the kind of the resolved item (0 when
  /// the node does not resolve).
  /// </summary>
  public struct SymbolInfo
  {
    public ValueKind Kind;
  }
}
