namespace Loading
{
  using System.Collections.Generic;
  using System.Reflection;

  /// <summary>
  /// What the completion provider reads the referenced assemblies through (the type resolver of
  /// the code model, as AssemblyImporter is the compiler's): it loads them, finds their types, knows
  /// the namespaces they declare (keyed in upper case, as the provider keys names) and hands their
  /// types to a completion list. A host may pass its own to the provider's constructor; without
  /// one the provider makes a DefaultAssemblyLoader.
  /// </summary>
  public abstract class AssemblyLoader : CoreModel.TypeResolver
  {
    /// <summary>The same as ResolveType, as the provider's name lookup calls it.</summary>
    public CoreModel.TypeReference LookupType(string upperName)
    {
      return ResolveType(upperName);
    }

    /// <summary>Forgets every loaded assembly and namespace.</summary>
    public abstract void Clear();

    /// <summary>
    /// Loads the assembly at path (only its exported types when onlyExportedTypes is set) and
    /// gives its name; a path that cannot be read throws.
    /// </summary>
    public abstract AssemblyName Load(string path, bool onlyExportedTypes, object context);

    // AddNamespaces (the namespaces below a prefix) and GetNamespaceSpelling (a namespace's spelling) are CoreModel.TypeResolver's.

    /// <summary>Hands every loaded type (or only those of namespace, when given) to add.</summary>
    public abstract void AddLoadedTypes(CoreModel.CompletionItemAdder add, string @namespace);
  }
}

namespace CoreModel
{
  /// <summary>Takes one type name for a completion list (IDEManager's AddCompletionItem).</summary>
  public delegate void CompletionItemAdder(string name, string fullName, string suffix, CodeCompletion.CompletionKind kind, TypeReference type, object data);
}
