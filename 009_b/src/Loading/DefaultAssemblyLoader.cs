namespace Loading
{
  using System.Collections.Generic;
  using System.Reflection;
  using CoreModel;

  /// <summary>
  /// The loader the completion provider makes when its host gives none (IsDefault): the
  /// compiler's own reader of referenced assemblies (FrontEnd.AssemblyImporter) for the provider's
  /// resolver. Clear forgets every assembly by starting a new importer.
  /// </summary>
  public class DefaultAssemblyLoader : AssemblyLoader
  {
    private readonly OverloadResolver resolver;
    private FrontEnd.AssemblyImporter importer;

    public DefaultAssemblyLoader(OverloadResolver resolver)
    {
      this.resolver = resolver;
      importer = new FrontEnd.AssemblyImporter(resolver);
    }

    /// <summary>Whether the provider made this loader itself (no host loader was given).</summary>
    public bool IsDefault { get; set; }

    public override void Clear()
    {
      importer = new FrontEnd.AssemblyImporter(resolver);
    }

    /// <summary>Loads the assembly at path (not as a friend: only its public types are listed).</summary>
    public override AssemblyName Load(string path, bool onlyExportedTypes, object context)
    {
      return importer.LoadAssembly(path, false, null);
    }

    /// <summary>
    /// Hands each public type of the loaded assemblies (of the namespace when one is given) to add:
    /// its name as written, its upper-case key, no suffix, and its kind.
    /// </summary>
    public override void AddLoadedTypes(CompletionItemAdder add, string @namespace)
    {
      List<string> namespaces = new List<string>();
      if (@namespace != null)
        namespaces.Add(@namespace.ToUpperInvariant());
      else
        importer.AddNamespaces("", 0, namespaces);
      List<TypeReference> types = new List<TypeReference>();
      importer.CollectReferencedTypes(namespaces, types);
      foreach (TypeReference type in types)
      {
        CodeCompletion.CompletionKind kind = type.IsInterface ? CodeCompletion.CompletionKind.Interface : type.IsEnum ? CodeCompletion.CompletionKind.Enumeration : type.IsValueType ? CodeCompletion.CompletionKind.Record : CodeCompletion.CompletionKind.Class;
        add(type.FullName, Helpers.ToUpperFast(type.FullName), "", kind, type, null);
      }
    }

    public override AssemblyName LoadAssembly(string file, bool friend, List<string> friendNames) { return importer.LoadAssembly(file, friend, friendNames); }
    public override AssemblyName LoadAssemblyName(string file, bool friend, Assembly assembly) { return importer.LoadAssemblyName(file, friend, assembly); }
    public override int ReferenceCount { get { return importer.ReferenceCount; } }
    public override AssemblyName GetReference(int index) { return importer.GetReference(index); }
    public override TypeReference ResolveType(string name) { return importer.ResolveType(name); }
    public override bool TypeExists(string name) { return importer.TypeExists(name); }
    public override bool IsKnownType(string name) { return importer.IsKnownType(name); }
    public override TypeReference FindCanonicalUserType(string name) { return importer.FindCanonicalUserType(name); }
    public override TypeReference[] FindListOfAlternatesFor(string name) { return importer.FindListOfAlternatesFor(name); }
    public override void CollectReferencedTypes(IList<string> namespaces, IList<TypeReference> types) { importer.CollectReferencedTypes(namespaces, types); }
    public override bool IsKnownNamespace(string name) { return importer.IsKnownNamespace(name); }
    public override bool AddNamespaces(string name, int index, List<string> list) { return importer.AddNamespaces(name, index, list); }
    public override string GetNamespaceSpelling(string name) { return importer.GetNamespaceSpelling(name); }
  }
}
