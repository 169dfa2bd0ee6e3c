/*
 * Declares visitors that take a plain message string or, in the detailed form, a compiler message
 * object.
 */
namespace Build;

[System.Reflection.Obfuscation(Exclude = true)]
public interface IVisitable {
  void Accept(string message);
}

[System.Reflection.Obfuscation(Exclude = true)]
public interface IDetailedVisitable : IVisitable {
  void AcceptDetailed(Compiler.CompilerMessage message);
}
