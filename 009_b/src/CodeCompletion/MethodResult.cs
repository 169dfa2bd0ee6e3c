/*
 * Models a method's return value as an unnamed parameter that holds a type and its owning method.
 * The type is shown through a display-name helper, the modifier is None and there is no default
 * value. The result never reports itself as outdated, which lets NetMethodInfo keep a single
 * cached instance.
 */
namespace CodeCompletion {
  using ParseTree;
  using CoreModel;
  using System.ComponentModel;
  using System.Globalization;

  public class MethodResult : ParameterSymbol, IOutdatable, IParameterElement {
    // The declared type as the compiler's parameter reads it.
    public override CoreModel.TypeReference Type { get { return ParameterType; } }

    private TypeReference type;
    private object tag;
    private CoreModel.MethodSymbol owner;

    bool IOutdatable.CheckOutdated() {
      return false;
    }
    /// <summary>
    /// Both arguments are stored without checks. A null type is passed on unchanged to Text and
    /// ToString.
    /// </summary>
    public MethodResult(TypeReference type, CoreModel.MethodSymbol owner) {
      this.type = type;
      this.owner = owner;
    }
    /// <summary>
    /// For a result of type int this prints "result : " followed by the display name that Text
    /// produces.
    /// </summary>
    public override string ToString() {
      return string.Format(CultureInfo.InvariantCulture, "result : {0}", Text);
    }
    public IAttributeInfo GetAttribute(int index) {
      return null;
    }
    public bool IsOut {
      get { return false; }
    }
    public object Tag {
      get { return tag; }
      set { tag = value; }
    }
    public TypeReference ParameterType {
      get { return type; }
    }
    public string Text {
      get { return CoreModel.Helpers.GetDisplayTypeName(ParameterType, true, true); }
    }
    public override ParameterModifier Modifier {
      get { return ParameterModifier.None; }
    }
    public ConstantValue DefaultValue {
      get { return null; }
    }
    public EditorBrowsableState BrowsableState {
      get { return EditorBrowsableState.Always; }
    }
    public CoreModel.MethodSymbol Owner {
      get { return owner; }
    }
    public Category MemberKind {
      get { return Category.Parameter; }
    }
    public SyntaxNode DeclarationNode {
      get { return null; }
    }
    /// <summary>
    /// Always false, because CheckOutdated is constant. NetMethodInfo.Result tests this before it
    /// reuses its cached instance.
    /// </summary>
    public bool IsOutdated {
      get { return ((IOutdatable)this).CheckOutdated(); }
    }
    public string DocID {
      get { return ""; }
    }
    public override string Name {
      get { return ""; }
    }
    /// <summary>
    /// This is virtual and also serves as UpperName, so a subclass that overrides it changes both
    /// values.
    /// </summary>
    public virtual string MemberID {
      get { return ""; }
    }
    public int NameHash {
      get { return 0; }
    }
    public int Line {
      get { return 0; }
    }

    // The upper-case name is MemberID here.
    string IParameterElement.UpperName { get { return MemberID; } }
  }
}
