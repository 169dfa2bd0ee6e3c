/*
 * Presents a delegate type symbol as a DTE code-model delegate. Queries are answered from the
 * symbol and its INVOKE method, and the editing members report through NotImplemented. The return
 * type and the parameters both come from the first instance method found under the name INVOKE.
 * The parameter collection is built once and then cached. BaseClass wraps the symbol's ParentType
 * as a code class, or returns null when there is no parent type.
 */
#pragma warning disable 108

namespace DteCodeModel;
using BranoMex.Prirara.VisualStudio.CodeModel;

public class CodeDelegateElement : CodeTypeElement, EnvDTE.CodeDelegate, EnvDTE80.CodeDelegate2 {
  public void RemoveParameter(object element) => NotImplemented("DelegateElement.RemoveParameter");
  public EnvDTE.CodeParameter AddParameter(string name, object type, object position) {
    NotImplemented("DelegateElement.AddParameter");
    return default;
  }

  public CodeDelegateElement(ICodeModelBase codeModel, object element, CoreModel.TypeReference scope) : base(codeModel, element, scope) {
  }

  public override EnvDTE.vsCMElement Kind => EnvDTE.vsCMElement.vsCMElementDelegate;
  public bool IsGeneric => GetIsGeneric();
  private bool GetIsGeneric() => Symbol.GenericParameterCount > 0;
  public EnvDTE.CodeTypeRef Type {get => GetType(); set => SetType(value);}
  private void SetType(EnvDTE.CodeTypeRef value) => NotImplemented("DelegateElement.SetType");
  private EnvDTE.CodeTypeRef GetType() => new TypeReferenceElement(Model, this, ((CoreModel.IParameterizedMember)FindInvokeMethod()).Result.Type);
  private CoreModel.MethodSymbol FindInvokeMethod() {
    CoreModel.MethodSymbol result;
    CoreModel.MethodList temp = new CoreModel.MethodList();
    this.Symbol.GetMethods(CoreModel.TypeFindMethodsMask.Instances, "INVOKE", temp);
    // GetAt(0) takes the first match, so this depends on GetMethods having added at least one
    // INVOKE method to temp.
    result = temp.GetAt(0);
    return result;
  }

  public string get_Prototype(int index) => GetPrototype(index);
  /// <summary>
  /// Strips the namespace and its dot from the full name. For example, namespace A.B with full name
  /// A.B.Handler gives "delegate Handler". An empty namespace keeps the whole name. The index
  /// argument is not used.
  /// </summary>
  private string GetPrototype(int index) => "delegate " + this.Symbol.FullName.Substring(this.Symbol.Namespace.Length == 0 ? 0 : this.Symbol.Namespace.Length + 1);
  public EnvDTE.CodeElements Parameters {get => GetParameters();}
  private ParameterCollection parameters;
  private EnvDTE.CodeElements GetParameters() {
    if (parameters == null) parameters = new ParameterCollection(this.Model, this, FindInvokeMethod());
    return parameters;
  }

  public EnvDTE.CodeClass BaseClass => GetBaseClass();
  private EnvDTE.CodeClass GetBaseClass() {
    EnvDTE.CodeClass result = default; ;
    EnvDTE.CodeElement temp;
    CoreModel.TypeReference base_type = this.Symbol.ParentType;
    if (base_type != null) {
      temp = CodeTypeElement.CreateElementFor(base_type, Model, false, null);
      result = (EnvDTE.CodeClass)temp;
    }

    return result;
  }
}
