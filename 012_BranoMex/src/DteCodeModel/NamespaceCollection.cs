/*
 * Lists the distinct namespaces of the types in a document's code model. One NamespaceElement per
 * namespace is built in the constructor, and names are compared without regard to case, so A.B and
 * a.b share one entry. A null type list gives an empty collection.
 */
#pragma warning disable 108

using CodeElements = CodeElementCollection;
namespace DteCodeModel;

public class NamespaceCollection : CodeElements {
  private global::System.Collections.Generic.Dictionary<string, NamespaceElement> cache;
  public NamespaceCollection(ICodeModelBase codeModel, object element) : base(codeModel, element) {
    cache = new global::System.Collections.Generic.Dictionary<string, NamespaceElement>(global::System.StringComparer.InvariantCultureIgnoreCase);
    global::System.Collections.Generic.List<CoreModel.TypeReference> types = ((DocumentCodeModel)codeModel).DocData.Types;
    if (types != null) foreach (CoreModel.TypeReference type in types) {
        if (!cache.ContainsKey(type.Namespace)) cache.Add(type.Namespace, new NamespaceElement(codeModel, element, type.Namespace, false));
      }
  }

  protected override EnvDTE.CodeElement GetItem(int index) {
    // Each lookup copies the keys into a new array and indexes it in the dictionary's enumeration
    // order. An index outside 0 to Count - 1 throws from the array access.
    global::System.String[] keys = new string[cache.Count];
    cache.Keys.CopyTo(keys, 0);
    return cache[keys[index]];
  }

  public override int Count => cache.Count;
}
