// The property an accessor method belongs to, as TypeReference.GetPropertyForMethod gives it.
global using PropertySymbol = CoreModel.IProperty;

namespace CodeCompletion
{
  using CoreModel;
  using BranoMex.Prirara.CodeModel;

  // The names the provider's callers use for helpers it holds under other names.
  public partial class CodeCompletionProvider
  {
    /// <summary>An indexer's read clause: the fields and indexed properties it can read (addGetter).</summary>
    private void AddReadCompletions(ParseTree.IndexerDeclaration indexer, IDEListItemCollection items) { addGetter(indexer, items); }

    /// <summary>An indexer's write clause: the fields and indexed properties it can write (addSetter).</summary>
    private void AddWriteCompletions(ParseTree.IndexerDeclaration indexer, IDEListItemCollection items) { addSetter(indexer, items); }

    /// <summary>IsImplemented with the members of the given visibility reachable in the type.</summary>
    internal bool IsMemberImplemented(TypeReference context, TypeReference type, TypeReference interfaceType, MethodSymbol member, AccessLevel access, bool searchAll)
    {
      return IsImplemented(context, type, interfaceType, member, GetLookupMask(access), searchAll);
    }

    /// <summary>The lookup that reaches members of a visibility: private ones from the type itself, protected ones from a descendant, assembly ones from the same assembly.</summary>
    private static TypeFindMethodsMask GetLookupMask(AccessLevel access)
    {
      switch (access)
      {
        case AccessLevel.Private: return TypeFindMethodsMask.SameType;
        case AccessLevel.Protected: return TypeFindMethodsMask.Inherited;
        case AccessLevel.AssemblyAndProtected: return TypeFindMethodsMask.Inherited | TypeFindMethodsMask.SameAssembly;
        case AccessLevel.Assembly:
        case AccessLevel.AssemblyOrProtected: return TypeFindMethodsMask.SameAssembly;
        case AccessLevel.Any:
        case AccessLevel.All: return TypeFindMethodsMask.All;
        default: return TypeFindMethodsMask.None;
      }
    }

    /// <summary>A name qualified by its scope's name ("Scope.Name"); the name alone without a scope.</summary>
    internal static string CombineName(string scopeName, string name)
    {
      if (string.IsNullOrEmpty(scopeName)) return name;
      return scopeName + "." + name;
    }

    /// <summary>The type a qualified name names in a member's scope, without generic arguments (the same as ResolveType).</summary>
    public TypeReference FindType(MethodSymbol member, TypeReference scope, ParseTree.CodeDocument document, ParseTree.QualifiedName name)
    {
      return FindType(member, scope, document, name, null);
    }
  }
}

namespace CodeCompletion
{
  /// <summary>Raised when the base aspects' equivalences could not be registered (LoadSystemTypes).</summary>
  public class EBaseAspectLoadFailed : System.Exception
  {
    public EBaseAspectLoadFailed(string message) : base(message)
    {
    }
  }
}
