/*
 * A synthetic, parameterless method named "GetMetaClass" whose declaring type is the given type.
 * Its result is a parameter typed as that type's meta class. Almost every query returns a
 * constant, so the member is public, non-static, not abstract, has no body and never goes out of
 * date. The ICodeElement refactoring queries are handed to CodeElementRules, and it exposes no
 * syntax node.
 */
namespace CodeCompletion {
  using ParseTree;
  using CoreModel;
  using System;
  using System.ComponentModel;

  public class MetaClassMemberDeclaration : MethodSymbol, ICodeElement, IOutdatable {
    private int index;
    private CodeCompletionProvider provider;
    private TypeReference dummyMetaClass;
    private object tag;

    /// <summary>
    /// A new SimpleParameter is built on every read, and dummyMetaClass.MetaClass is read at that
    /// moment rather than cached.
    /// </summary>
    public override IParameter Result {
      get { return new SimpleParameter(this, "Result", dummyMetaClass.MetaClass); }
    }
    public MetaClassMemberDeclaration(TypeReference dummyMetaClass, CodeCompletionProvider provider) {
      this.dummyMetaClass = dummyMetaClass;
      this.provider = provider;
      // MemberID is a constant, so every instance gets the same index: the hash of "GETMETACLASS".
      index = CoreModel.Helpers.GetStringHash(MemberID);
    }
    /// <summary>
    /// Always false. As a result, IsOutdated is always false and INodeElement.IsValid is always
    /// true for this member.
    /// </summary>
    public bool CheckOutdated() {
      return false;
    }
    /// <summary>
    /// Returns null for any index, which matches a ParameterCount of zero.
    /// </summary>
    public override IParameter GetParameter(int parameterIndex) {
      return null;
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
    public AttributeSectionCollection Attributes {
      get { return null; }
    }
    /// <summary>
    /// Yields null when the declaring type's document is not a CodeDocument.
    /// </summary>
    public CodeDocument Document {
      get { return dummyMetaClass.Document as CodeDocument; }
    }
    public object Tag {
      get { return tag; }
      set { tag = value; }
    }
    public ObsoleteAttribute ObsoleteInfo {
      get { return null; }
    }
    public override string Signature {
      get { return null; }
    }
    public override int ParameterCount {
      get { return 0; }
    }
    public CoreModel.MemberKind DeclarationKind {
      get { return CoreModel.MemberKind.None; }
    }
    public override bool IsReadOnly {
      get { return true; }
    }
    public override bool IsWritable {
      get { return false; }
    }
    public override bool IsStatic {
      get { return false; }
    }
    public override bool IsPrivate {
      get { return false; }
    }
    public override bool IsPublic {
      get { return false; }
    }
    public bool IsOverride {
      get { return false; }
    }
    public override TypeReference DeclaringType {
      get { return dummyMetaClass; }
    }
    public override AccessLevel Visibility {
      get { return AccessLevel.Public; }
    }
    public int GenericArity {
      get { return 0; }
    }
    public override int Length {
      get { return 0; }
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
    /// <summary>
    /// The display name is "GetMetaClass", and MemberID holds its upper-case form, which the
    /// constructor hashes.
    /// </summary>
    public override string Name {
      get { return "GetMetaClass"; }
    }
    public string MemberID {
      get { return "GETMETACLASS"; }
    }
    public override bool IsHidden {
      get { return false; }
    }
    public Category MemberKind {
      get { return Category.Method; }
    }
    public override bool HasBody {
      get { return false; }
    }
    /// <summary>
    /// Each read goes through Result, so it builds a fresh parameter and returns the meta class of
    /// dummyMetaClass.
    /// </summary>
    public TypeReference ExprType {
      get {
        return Result.ParameterType;
      }
    }
    public SyntaxNode DeclarationNode {
      get { return null; }
    }
    public bool IsOutdated {
      get { return false; }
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
    /// <summary>
    /// CheckOutdated always returns false, so this member always reports itself as valid.
    /// </summary>
    bool INodeElement.IsValid() { return !((IOutdatable)this).CheckOutdated(); }
    /// <summary>
    /// There is no syntax node, so SourceText hands null to CodeElementRules.GetSourceText.
    /// </summary>
    ParseTree.SyntaxNode INodeElement.Node { get { return null; } }
    string INodeElement.SourceText { get { return CodeElementRules.GetSourceText(((INodeElement)this).Node); } }
  }
}
