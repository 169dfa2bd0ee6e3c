/// <summary>
/// Each request gets a new AssemblyGenerator; no instance is shared.
/// </summary>
public class AssemblyGeneratorFactory : App.Codegen.CodeGeneratorFactory {
    public override App.Codegen.CodeGenerator NewInstance() {
        return new AssemblyGenerator();
    }
}
