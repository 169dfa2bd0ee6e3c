/*
 * Represents an interface type in the DTE code model on top of CodeContainerBase, and passes the
 * secondary flag through to it. Adding events, properties or functions, and listing Parts, all
 * report through NotImplemented. DataTypeKind always reads as the main kind.
 */
#pragma warning disable 108

namespace DteCodeModel;

public class CodeInterfaceElement : CodeContainerBase, EnvDTE.CodeInterface, EnvDTE80.CodeInterface2 {
  public EnvDTE80.CodeEvent AddEvent(string name, string fullDelegateName, bool createPropertyStyleEvent, object position, EnvDTE.vsCMAccess access) {
    NotImplemented("InterfaceElement.AddEvent");
    return default;
  }

  public EnvDTE.CodeProperty AddProperty(string getterName, string putterName, object type, object position, EnvDTE.vsCMAccess access, object location) {
    NotImplemented("InterfaceElement.AddProperty");
    return default;
  }

  public EnvDTE.CodeFunction AddFunction(string name, EnvDTE.vsCMFunction kind, object type, object position, EnvDTE.vsCMAccess access) {
    NotImplemented("InterfaceElement.AddFunction");
    return default;
  }

  public CodeInterfaceElement(ICodeModelBase codeModel, object element, CoreModel.TypeReference scope, bool secondary) : base(codeModel, element, scope, secondary) {
  }

  public override EnvDTE.vsCMElement Kind => EnvDTE.vsCMElement.vsCMElementInterface;
  public EnvDTE.CodeElements Parts => GetParts();
  private EnvDTE.CodeElements GetParts() {
    NotImplemented("InterfaceElement.GetParts");
    return default;
  }

  public EnvDTE80.vsCMDataTypeKind DataTypeKind {get => GetDataTypeKind(); set => SetDataTypeKind(value);}
  private void SetDataTypeKind(EnvDTE80.vsCMDataTypeKind value) => NotImplemented("InterfaceElement.SetDataTypeKind");
  private EnvDTE80.vsCMDataTypeKind GetDataTypeKind() => EnvDTE80.vsCMDataTypeKind.vsCMDataTypeKindMain;

  /// <summary>
  /// A new InterfaceCollection over the type's symbol is built on every call, so callers never
  /// share one cached instance.
  /// </summary>
  protected override EnvDTE.CodeElements GetBases() => new InterfaceCollection(this.Model, this, Symbol);
}
