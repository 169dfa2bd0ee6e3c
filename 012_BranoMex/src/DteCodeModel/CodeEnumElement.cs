/*
 * Represents an enum type in the DTE code model. Everything comes from CodeTypeElement except two
 * members: Kind reports the enum kind, and AddMember goes to NotImplemented.
 */
#pragma warning disable 108

namespace DteCodeModel;

public class CodeEnumElement : CodeTypeElement, EnvDTE.CodeEnum {
  public EnvDTE.CodeVariable AddMember(string name, object value, object position) {
    NotImplemented("EnumElement.AddMember");
    return default;
  }

  public CodeEnumElement(ICodeModelBase codeModel, object element, CoreModel.TypeReference scope) : base(codeModel, element, scope) {
  }

  public override EnvDTE.vsCMElement Kind => EnvDTE.vsCMElement.vsCMElementEnum;
}
