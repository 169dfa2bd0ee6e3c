/*
 * Represents a property symbol as a DTE code property, plus the collection that exposes its index
 * parameters. CodePropertyElement takes its IProperty from MemberInfo in Initialize. From it the
 * element derives the read/write kind, default status, attributes, documentation and source
 * positions. Type, Getter and Setter are stored auto-properties, and the add and remove members do
 * nothing. Parameters come from a ParameterCollection2 created once per element. It wraps each
 * parameter symbol in a ParameterElement registered in Model, so later lookups return the same
 * wrapper.
 */
#pragma warning disable 108

using CodeElements = CodeElementCollection;
using CodeElement = CodeElementItem;
namespace DteCodeModel;

internal class CodePropertyElement : MemberElementBase, IIndexedLookup, EnvDTE.CodeProperty, EnvDTE80.CodeProperty2 {
  private ParameterCollection2 parameterCollection;
  private CoreModel.IProperty self;
  protected override void Initialize() => self = (CoreModel.IProperty)MemberInfo.Member;
  public EnvDTE.CodeAttribute AddAttribute(string name, string value, object position) {
    return default;
  }

  public EnvDTE.CodeParameter AddParameter(string name, object type, object position) {
    return default;
  }

  public void RemoveParameter(object element) {
  }

  public CoreModel.CustomAttribute GetEntry(int index) => ((CoreModel.MemberDefinition)self).GetScope(index);
  public int Length => ((CoreModel.MemberDefinition)self).AttributeCount;
  public CodePropertyElement(ICodeModelBase codeModel, object element) : base(codeModel, element) {
  }

  public CodePropertyElement(ICodeModelBase codeModel, object element, IMemberElement kind) : base(codeModel, element, kind) {
  }

  public override bool IsExternal => ((CoreModel.MemberDefinition)self).DeclaringType.IsExternal;
  public EnvDTE.CodeElements Attributes => GetAttributes();
  private EnvDTE.CodeElements GetAttributes() => new AttributeCollection(this.Model, this, this);
  public EnvDTE.vsCMFunction FunctionKind => EnvDTE.vsCMFunction.vsCMFunctionFunction;
  public EnvDTE.CodeTypeRef Type {get; set;}
  public EnvDTE.CodeFunction Getter {get; set;}
  public EnvDTE.CodeFunction Setter {get; set;}
  public EnvDTE.CodeClass CPParent => (EnvDTE.CodeClass)Parent;
  /// <summary>
  /// Both DTE interfaces declare a Parent of type CodeClass, so these explicit implementations
  /// route to CPParent. CPParent casts the base Parent and throws if the parent is not a class
  /// element.
  /// </summary>
  EnvDTE.CodeClass EnvDTE.CodeProperty.Parent => CPParent;
  EnvDTE.CodeClass EnvDTE80.CodeProperty2.Parent => CPParent;
  public EnvDTE80.vsCMPropertyKind ReadWrite => GetReadWrite();
  private EnvDTE80.vsCMPropertyKind GetReadWrite() {
    // When a getter exists, the setter decides between read-write and read-only. With no getter
    // the result is write-only whatever the setter is, so a property with neither accessor also
    // reads as write-only.
    if (self.Getter != null) if (self.Setter != null) return EnvDTE80.vsCMPropertyKind.vsCMPropertyKindReadWrite; else return EnvDTE80.vsCMPropertyKind.vsCMPropertyKindReadOnly;
    else return EnvDTE80.vsCMPropertyKind.vsCMPropertyKindWriteOnly;
  }

  public EnvDTE.CodeElement Parent2 => (EnvDTE.CodeElement)Parent;
  public EnvDTE.CodeElements Parameters => GetParameters();
  private EnvDTE.CodeElements GetParameters() {
    if (this.parameterCollection == null) this.parameterCollection = new ParameterCollection2(this.Model, this, self);
    return this.parameterCollection;
  }

  public EnvDTE80.vsCMOverrideKind OverrideKind {get => GetOverrideKind(); set => SetOverrideKind(value);}
  private void SetOverrideKind(EnvDTE80.vsCMOverrideKind value) => NotImplemented("PropertyElement.SetOverrideKind");
  private EnvDTE80.vsCMOverrideKind GetOverrideKind() {
    // The default of vsCMOverrideKind is its zero value, and that is what every property returns.
    EnvDTE80.vsCMOverrideKind result = default; ;
    return result;
  }

  public bool IsGeneric => GetIsGeneric();
  private bool GetIsGeneric() => false;
  public bool IsDefault {get => GetIsDefault(); set => SetIsDefault(value);}
  private void SetIsDefault(bool value) => NotImplemented("PropertyElement.SetIsDefault");
  /// <summary>
  /// A property counts as the default one when its name equals the declaring type's default
  /// property name. The comparison is ordinal and case-sensitive, so Item and item do not match.
  /// </summary>
  private bool GetIsDefault() => ((CoreModel.MemberDefinition)this.self).DeclaringType.GetDefaultPropertyName() == ((CoreModel.MemberDefinition)this.self).Name;
  public override EnvDTE.vsCMElement Kind => EnvDTE.vsCMElement.vsCMElementProperty;
  public int NativeId => ((CoreModel.MemberDefinition)self).NativeId;
  protected override EnvDTE.TextPoint GetEndPoint() {
    EnvDTE.TextPoint result = null;
    if (this.self is global::CodeCompletion.ISourceElement) result = ToTextPoint(((global::ParseTree.SyntaxNode)((global::CodeCompletion.ISourceElement)this.self).Node).GetEndPoint(true));
    return result;
  }

  protected override EnvDTE.TextPoint GetStartPoint() {
    EnvDTE.TextPoint result = null;
    if (this.self is global::CodeCompletion.ISourceElement) result = ToTextPoint(((global::ParseTree.SyntaxNode)((global::CodeCompletion.ISourceElement)this.self).Node).GetStartPoint());
    return result;
  }

  protected override string GetName() => MemberInfo.Name;
  protected override void SetName(string value) => NotImplemented("PropertyElement.SetName");
  protected override string GetXmlDoc() => global::CodeCompletion.CodeCompletionProvider.GetDocumentation(this.self);
}

public class ParameterCollection2 : CodeElements {
  private CoreModel.IProperty property;
  public ParameterCollection2(ICodeModelBase codeModel, object parent, CoreModel.IProperty property) : base(codeModel, parent) => this.property = property;
  protected override EnvDTE.CodeElement GetItem(int index) {
    EnvDTE.CodeElement result;
    // The index is passed straight to GetParameter. Count bounds it through ParameterCount.
    CoreModel.ParameterSymbol parameter = ((CoreModel.IParameterizedMember)this.property).GetParameter(index);
    result = Model.Find<EnvDTE.CodeElement>(parameter);
    if (result == null) {
      // The new element's parent is the collection's parent, which is the property element that
      // GetParameters passed in. The element is keyed by its parameter symbol in Model.Elements,
      // so Model.Find returns it on later calls.
      result = new ParameterElement(this.Model, this.Parent, parameter);
      Model.Elements[parameter] = (CodeElement)result;
    }

    return result;
  }

  public override int Count => ((CoreModel.IParameterizedMember)this.property).ParameterCount;
}
