/// <summary>
/// Factory whose NewInstance returns a fresh BackEnd.AssemblyGenerator on every call.
/// </summary>
internal class AssemblyGeneratorFactory : App.Codegen.CodeGeneratorFactory {
    public override App.Codegen.CodeGenerator NewInstance() {
        return new BackEnd.AssemblyGenerator();
    }
}
