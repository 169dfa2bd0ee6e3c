/*
 * Represents a field symbol as a DTE code variable, taking the FieldSymbol from MemberInfo in
 * Initialize. Constness, attributes, documentation and source positions are read from that symbol.
 * Type, InitExpression and IsConstant are auto-properties that only hold what callers assign.
 * Adding attributes or parameters returns null.
 */
#pragma warning disable 108

namespace DteCodeModel;

internal class CodeVariableElement : MemberElementBase, IIndexedLookup, EnvDTE.CodeVariable, EnvDTE80.CodeVariable2 {
  private CoreModel.FieldSymbol self;
  protected override void Initialize() => self = (CoreModel.FieldSymbol)MemberInfo.Member;
  public EnvDTE.CodeAttribute AddAttribute(string name, string value, object position) => null;
  public EnvDTE.CodeParameter CreateParameter(string name, object type, object position) => null;
  public void RemoveParameter(object element) {
  }

  /// <summary>
  /// GetEntry and Length form the IIndexedLookup that AttributeCollection reads; GetAttributes
  /// passes the element itself as that lookup.
  /// </summary>
  public CoreModel.CustomAttribute GetEntry(int index) => ((CoreModel.MemberDefinition)self).GetScope(index);
  public int Length => ((CoreModel.MemberDefinition)self).AttributeCount;
  public CodeVariableElement(ICodeModelBase codeModel, object element) : base(codeModel, element) {
  }

  public CodeVariableElement(ICodeModelBase codeModel, object element, IMemberElement kind) : base(codeModel, element, kind) {
  }

  public override EnvDTE.vsCMElement Kind => EnvDTE.vsCMElement.vsCMElementVariable;
  public EnvDTE.CodeElements Attributes => GetAttributes();
  private EnvDTE.CodeElements GetAttributes() => new AttributeCollection(this.Model, this, this);
  public EnvDTE.CodeTypeRef Type {get; set;}
  public object Parent => null;
  public object InitExpression {get; set;}
  public bool IsConstant {get; set;}
  public bool IsGeneric => GetIsGeneric();
  private bool GetIsGeneric() => false;
  public EnvDTE80.vsCMConstKind ConstKind {get => GetConstKind(); set => SetConstKind(value);}
  private void SetConstKind(EnvDTE80.vsCMConstKind value) => NotImplemented("VariableElement.SetConstKind");
  private EnvDTE80.vsCMConstKind GetConstKind() {
    // ConstKind follows only the symbol's Constant flag, so it reports either const or none. It
    // does not depend on the stored IsConstant property.
    if (self.Constant) return EnvDTE80.vsCMConstKind.vsCMConstKindConst;
    else return EnvDTE80.vsCMConstKind.vsCMConstKindNone;
  }

  public int NativeId => ((CoreModel.MemberDefinition)self).NativeId;
  protected override EnvDTE.TextPoint GetEndPoint() {
    EnvDTE.TextPoint result = null;
    // Only a field that implements ISourceElement has a syntax node to map; for any other field
    // both the start and end points are null.
    if (self is global::CodeCompletion.ISourceElement) result = ToTextPoint(((global::ParseTree.SyntaxNode)((global::CodeCompletion.ISourceElement)self).Node).GetEndPoint(true));
    return result;
  }

  protected override EnvDTE.TextPoint GetStartPoint() {
    EnvDTE.TextPoint result = null;
    if (self is global::CodeCompletion.ISourceElement) result = ToTextPoint(((global::ParseTree.SyntaxNode)((global::CodeCompletion.ISourceElement)self).Node).GetStartPoint());
    return result;
  }

  protected override string GetName() => MemberInfo.Name;
  protected override void SetName(string value) => NotImplemented("VariableElement.SetName");
  protected override string GetXmlDoc() => global::CodeCompletion.CodeCompletionProvider.GetDocumentation(self);
}
