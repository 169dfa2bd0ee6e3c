namespace CodeCompletion
{
  using System;
  using System.Collections.Generic;
  using CoreModel;

  /// <summary>
  /// The extension methods a document sees (CodeDocument.GetSymbolTable; the provider keeps one
  /// for the whole project, GlobalScope): static methods whose first parameter is the type they
  /// extend. Names are compared in upper case, as the provider keys them.
  /// </summary>
  public class SymbolTable
  {
    private readonly List<MethodSymbol> extensionMethods = new List<MethodSymbol>();

    public void Add(MethodSymbol method)
    {
      if (!extensionMethods.Contains(method)) extensionMethods.Add(method);
    }

    public void Clear()
    {
      extensionMethods.Clear();
    }

    /// <summary>Adds the extension methods called name, whatever they extend.</summary>
    public void FindExtensionMethods(string name, MethodList result)
    {
      foreach (MethodSymbol method in extensionMethods)
        if (string.Equals(method.Name, name, StringComparison.OrdinalIgnoreCase) && !result.ContainsSignature(method))
          result.Add(method);
    }

    /// <summary>Adds the extension methods called name that extend type.</summary>
    public void FindExtensionMethods(TypeReference type, string name, MethodList result)
    {
      foreach (MethodSymbol method in extensionMethods)
        if (string.Equals(method.Name, name, StringComparison.OrdinalIgnoreCase) && Extends(method, type) && !result.ContainsSignature(method))
          result.Add(method);
    }

    /// <summary>Adds every extension method that extends type.</summary>
    public void FindMembers(TypeReference type, MethodList result)
    {
      foreach (MethodSymbol method in extensionMethods)
        if (Extends(method, type) && !result.ContainsSignature(method))
          result.Add(method);
    }

    private static bool Extends(MethodSymbol method, TypeReference type)
    {
      if (type == null || method.ParameterCount == 0) return false;
      TypeReference extended = method.GetParameter(0).Type;
      return extended != null && extended.IsCompatibleWith(type, null);
    }
  }
}
