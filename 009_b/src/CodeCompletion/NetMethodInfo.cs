/*
 * Wraps one constructor member of a type as a method symbol named "new" that belongs to the given
 * owner type. NetMetaClassTypeDeclaration builds one wrapper per constructor. Parameters are
 * copied lazily from the member, viewed as an IMethod, into SimpleParameter objects. The result is
 * a cached MethodResult of the provider's void type. The modifier flags are read from the member's
 * declaration node, and the other queries return constants.
 */
namespace CodeCompletion {
  using ParseTree;
  using CoreModel;
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using Tokens;

  public class NetMethodInfo : MethodSymbol, ICodeElement, IOutdatable {
    private int index;
    private CodeCompletionProvider provider;
    private TypeReference owner;
    private Member member;
    private object tag;
    private SimpleParameter[] parameters;
    private MethodResult result;

    /// <summary>
    /// MethodResult.IsOutdated is always false, so after the first read the same result object is
    /// returned every time.
    /// </summary>
    public override IParameter Result {
      get {
        if (result != null && result.IsOutdated) result = null;
        if (result == null) result = new MethodResult(provider.VoidType, this);
        return result;
      }
    }
    bool IOutdatable.CheckOutdated() {
      return false;
    }
    public override int ParameterCount {
      get {
        LoadParameters();
        if (parameters == null) return 0; else return parameters.Length;
      }
    }
    /// <summary>
    /// member must implement IMethod, or the cast throws. When the method has no parameters,
    /// parameters stays null, so this list is rebuilt on every call and counts as zero.
    /// </summary>
    private void LoadParameters() {
      if (parameters == null) {
        List<SimpleParameter> list = new List<SimpleParameter>();
        IMethod method = (IMethod)member;
        if (method.ParameterCount > 0) {
          for (int x = 0; x < method.ParameterCount; x++) {
            // Each parameter is read twice from the method, once for its name and once for its
            // type.
            list.Add(new SimpleParameter(this, method.GetParameter(x).Name, method.GetParameter(x).ParameterType));
          }
        }
        if (list.Count > 0) parameters = list.ToArray();
      }
    }
    public NetMethodInfo(Member member, TypeReference owner, CodeCompletionProvider provider) {
      this.member = member;
      this.owner = owner;
      this.provider = provider;
      index = CoreModel.Helpers.GetStringHash(MemberID);
    }
    public override IParameter GetParameter(int parameterIndex) {
      LoadParameters();
      IParameter res = null;
      // With no parameters this returns null for any index. Otherwise an index outside the array
      // throws.
      if (parameters != null) res = parameters[parameterIndex];
      return res;
    }
    public bool HasParamArray() {
      return false;
    }
    public CompilerDirective GetGenericType(int genericIndex) {
      return null;
    }
    public bool IsIterator() {
      return false;
    }
    public bool IsVirtual() {
      return false;
    }
    public bool HasAttribute(string name) {
      return false;
    }
    public bool IsExtension() {
      return false;
    }
    public IAttributeInfo GetAttribute(int attributeIndex) {
      return null;
    }
    /// <summary>
    /// Uses a direct cast: the call throws if member is not an INodeElement or if its node is not a
    /// DisplayNodeBase. A null node leads to a failure in the HasModifier calls.
    /// </summary>
    private DisplayNodeBase Node {
      // The wrapped member's declaration node must be a DisplayNodeBase for the modifier checks below.
      get { return (DisplayNodeBase)((INodeElement)member).Node; }
    }
    internal Member InnerMember {
      get { return member; }
    }
    public AttributeSectionCollection Attributes {
      get { return null; }
    }
    public CodeDocument Document {
      get { return owner.Document as CodeDocument; }
    }
    public ObsoleteAttribute ObsoleteInfo {
      get { return null; }
    }
    public override string Signature {
      get { return null; }
    }
    public object Tag {
      get { return tag; }
      set { tag = value; }
    }
    public CoreModel.MemberKind DeclarationKind {
      get { return CoreModel.MemberKind.None; }
    }
    public override bool IsReadOnly {
      // True when the node carries abstract, virtual or override. For example, an override gives
      // IsReadOnly true, IsOverride true and IsWritable false, while a virtual member is both
      // read-only and writable.
      get { return Node.HasModifier(TokenKind.Abstract) || Node.HasModifier(TokenKind.Virtual) || Node.HasModifier(TokenKind.Override); }
    }
    public override bool IsWritable {
      get { return Node.HasModifier(TokenKind.Virtual); }
    }
    public override bool IsStatic {
      get { return false; }
    }
    public override bool IsPrivate {
      get { return false; }
    }
    public override bool IsPublic {
      // This comes from the node's modifiers, whereas Visibility always reports Public.
      get { return Node.HasModifier(TokenKind.Public); }
    }
    public bool IsOverride {
      get { return Node.HasModifier(TokenKind.Override); }
    }
    public override TypeReference DeclaringType {
      get { return owner; }
    }
    public override AccessLevel Visibility {
      get { return AccessLevel.Public; }
    }
    public int GenericArity {
      get { return 0; }
    }
    public override int Length {
      // The only size information taken from the wrapped member; Line stays 0.
      get { return member.Length; }
    }
    public EditorBrowsableState BrowsableState {
      get { return EditorBrowsableState.Always; }
    }
    public override bool IsAbstract {
      get { return false; }
    }
    public ParseTree.MethodDeclaration Scope {
      get { return null; }
    }
    public int Index {
      get { return index; }
    }
    public override string Name {
      get { return "new"; }
    }
    public string MemberID {
      get { return "NEW"; }
    }
    public override bool IsHidden {
      // Follows IsStatic, which is constant false, so the wrapper is never hidden.
      get { return IsStatic; }
    }
    public Category MemberKind {
      get { return Category.Method; }
    }
    public override bool HasBody {
      get { return false; }
    }
    public TypeReference ExprType {
      get { return Result.ParameterType; }
    }
    public SyntaxNode DeclarationNode {
      get {
        // Only a member declared by a method node has a header to point at; other members have no
        // declaration node.
        MethodNode declaration = member is INodeElement ? ((INodeElement)member).Node as MethodNode : null;
        // For a method node this returns the name inside its header.
        if (declaration == null) return null;
        return declaration.Header.Name;
      }
    }
    public bool IsOutdated {
      get { return ((IOutdatable)this).CheckOutdated(); }
    }
    public string DocID {
      get { return ""; }
    }
    public int Line {
      get { return 0; }
    }
    public bool IsMember {
      get { return true; }
    }

    // ICodeElement's refactoring queries and node view (CodeCompletion.CodeElementRules).
    bool ICodeElement.CanRename() { return CodeElementRules.IsEditable(this); }
    bool ICodeElement.CanDelete() { return CodeElementRules.IsEditable(this); }
    bool ICodeElement.CanMove() { return CodeElementRules.IsEditable(this); }
    bool ICodeElement.CanRenameTo(string name) { return CodeElementRules.CanRenameTo(this, name); }
    bool ICodeElement.CanExtract() { return CodeElementRules.IsEditable(this); }
    ParseTree.NamedSymbol ICodeElement.Owner { get { return CodeElementRules.GetOwner(this); } }
    bool INodeElement.IsValid() { return !((IOutdatable)this).CheckOutdated(); }
    /// <summary>
    /// Exposes the cast node, so the cast rules of the private Node property apply here as well.
    /// </summary>
    ParseTree.SyntaxNode INodeElement.Node { get { return Node; } }
    string INodeElement.SourceText { get { return CodeElementRules.GetSourceText(((INodeElement)this).Node); } }
  }
}
