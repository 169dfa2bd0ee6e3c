/*
 * Represents an event member in the DTE code model, over a CoreModel.IEvent taken from MemberInfo
 * in Initialize. Adder and Remover turn the event's add and remove methods into CodeMethodElement
 * wrappers. Each one reuses a wrapper already registered in Model for that method symbol, or else
 * creates one and registers it, so repeated reads return the same element. Attributes are served
 * through the IIndexedLookup members GetEntry and Length, and AttributeCollection receives the
 * element itself as that lookup. Start and end points are mapped from the syntax node only for
 * events backed by source; otherwise they are null.
 */
#pragma warning disable 108

using CodeElement = CodeElementItem;
namespace DteCodeModel;

public class CodeEventElement : MemberElementBase, IIndexedLookup, EnvDTE80.CodeEvent {
  private CoreModel.IEvent eventMember;
  /// <summary>
  /// Every member below reads eventMember, so this must run before any of them is used. The cast
  /// fails for a member that is not an IEvent.
  /// </summary>
  protected override void Initialize() => eventMember = (CoreModel.IEvent)MemberInfo.Member;
  public EnvDTE.CodeAttribute AddAttribute(string name, string value, object position) {
    NotImplemented("EventCodeElement.AddAttribute");
    return default;
  }

  public CoreModel.CustomAttribute GetEntry(int index) => ((CoreModel.MemberDefinition)eventMember).GetScope(index);
  public int Length => ((CoreModel.MemberDefinition)eventMember).AttributeCount;
  public CodeEventElement(ICodeModelBase codeModel, object element) : base(codeModel, element) {
  }

  public CodeEventElement(ICodeModelBase codeModel, object element, IMemberElement kind) : base(codeModel, element, kind) {
  }

  public override bool IsExternal => ((CoreModel.MemberDefinition)eventMember).DeclaringType.IsExternal;
  public EnvDTE.CodeFunction Adder {get => GetAdder(); set => SetAdder(value);}
  private void SetAdder(EnvDTE.CodeFunction value) => NotImplemented("EventCodeElement.SetAdder");
  private EnvDTE.CodeFunction GetAdder() {
    CoreModel.MethodSymbol key = eventMember.AddMethod;
    EnvDTE.CodeFunction result = Model.Find<EnvDTE.CodeFunction>(key);
    if (result == null) {
      result = new CodeMethodElement(Model, this, key);
      // The wrapper is registered under the method symbol so that later Model.Find calls, from
      // here or from elsewhere, return this same element.
      Model.Elements[key] = (CodeElement)result;
    }

    return result;
  }

  public EnvDTE.CodeElements Attributes => GetAttributes();
  private EnvDTE.CodeElements GetAttributes() => new AttributeCollection(Model, this, this);
  public bool IsPropertyStyleEvent => GetIsPropertyStyleEvent();
  /// <summary>
  /// Always false, so every event is reported as a field-style event.
  /// </summary>
  private bool GetIsPropertyStyleEvent() => false;
  public override EnvDTE.vsCMElement Kind => EnvDTE.vsCMElement.vsCMElementEvent;
  public EnvDTE80.vsCMOverrideKind OverrideKind {get => GetOverrideKind(); set => SetOverrideKind(value);}
  private void SetOverrideKind(EnvDTE80.vsCMOverrideKind value) => NotImplemented("EventCodeElement.SetOverrideKind");
  private EnvDTE80.vsCMOverrideKind GetOverrideKind() => EnvDTE80.vsCMOverrideKind.vsCMOverrideKindNone;
  public EnvDTE.CodeFunction Remover {get => GetRemover(); set => SetRemover(value);}
  private void SetRemover(EnvDTE.CodeFunction value) => NotImplemented("EventCodeElement.SetRemover");
  private EnvDTE.CodeFunction GetRemover() {
    CoreModel.MethodSymbol key = eventMember.RemoveMethod;
    EnvDTE.CodeFunction result = Model.Find<EnvDTE.CodeFunction>(key);
    if (result == null) {
      result = new CodeMethodElement(Model, this, key);
      Model.Elements[key] = (CodeElement)result;
    }

    return result;
  }

  public EnvDTE.CodeFunction Thrower {get => GetThrower(); set => SetThrower(value);}
  private void SetThrower(EnvDTE.CodeFunction value) {
  }

  private EnvDTE.CodeFunction GetThrower() => null;
  public EnvDTE.CodeTypeRef Type {get => GetType(); set => SetType(value);}
  private void SetType(EnvDTE.CodeTypeRef value) => NotImplemented("EventCodeElement.SetCodeType");
  /// <summary>
  /// The type is read from MemberInfo.Member, the same object that Initialize stored in
  /// eventMember, viewed here as a MemberDefinition.
  /// </summary>
  private EnvDTE.CodeTypeRef GetType() => new TypeReferenceElement(Model, this, ((CoreModel.MemberDefinition)MemberInfo.Member).MemberType);
  public int NativeId => ((CoreModel.MemberDefinition)eventMember).NativeId;
  protected override EnvDTE.TextPoint GetEndPoint() {
    EnvDTE.TextPoint result = null;
    // Only an event that implements ISourceElement has a syntax node to map; for any other event
    // the result stays null.
    if (eventMember is global::CodeCompletion.ISourceElement) result = ToTextPoint(((global::ParseTree.SyntaxNode)((global::CodeCompletion.ISourceElement)eventMember).Node).GetEndPoint(true));
    return result;
  }

  protected override EnvDTE.TextPoint GetStartPoint() {
    EnvDTE.TextPoint result = null;
    if (eventMember is global::CodeCompletion.ISourceElement) result = ToTextPoint(((global::ParseTree.SyntaxNode)((global::CodeCompletion.ISourceElement)eventMember).Node).GetStartPoint());
    return result;
  }

  protected override string GetName() => MemberInfo.Name;
  protected override string GetXmlDoc() => global::CodeCompletion.CodeCompletionProvider.GetDocumentation(eventMember);
}
