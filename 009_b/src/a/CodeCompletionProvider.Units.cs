// A method implemented outside any type the document declares (a routine whose class is not
// found) is a method element of its own; a source type over its declarations, as GetContext and
// CheckCalledCtor read it; an overload a call is resolved among.
global using ImplementationMember = a.MethodElement;
global using ᄬ = a.SourceClass;
global using OverloadCandidate = ڄ.MemberDefinition;

namespace a
{
  using System;
  using System.Collections.Generic;
  using b;
  using ڄ;

  public partial class CodeCompletionProvider
  {
    // The units by upper-case name (a source file's name or a unit a uses clause names): the
    // type that holds the unit's free-standing routines.
    private readonly Dictionary<string, TypeReference> units = new Dictionary<string, TypeReference>(StringComparer.Ordinal);

    /// <summary>
    /// The type of the unit of this name (a file or a used unit), which holds its free-standing
    /// routines; with create, a unit not met yet is made (a GlobalType named after it), else null.
    /// </summary>
    internal TypeReference GetOrAddUnit(string name, bool create)
    {
      if (string.IsNullOrEmpty(name)) return null;
      string key = Helpers.ToUpperFast(name);
      TypeReference unit;
      lock (units)
      {
        if (units.TryGetValue(key, out unit)) return unit;
        if (!create) return null;
        unit = new GlobalType(name, this);
        units.Add(key, unit);
      }
      return unit;
    }

    /// <summary>Prepares a request for evaluation: the locals before the cursor are collected once (EnsureLocalSymbols).</summary>
    internal void ResolveContext(SymbolContext context)
    {
      EnsureLocalSymbols(context);
    }

    /// <summary>The same as ResolveContext.</summary>
    internal void ParseContext(SymbolContext context)
    {
      ResolveContext(context);
    }

    /// <summary>What a node evaluates to (ResolveExpressionType).</summary>
    internal ExpressionNode ResolveSymbol(SymbolContext context, ParseNode node)
    {
      return ResolveExpressionType(context, node);
    }

    /// <summary>A type named in a unit (a namespace): "unit.name", else the name alone.</summary>
    internal TypeReference LookupType(string unitName, string typeName)
    {
      if (string.IsNullOrEmpty(typeName)) return null;
      TypeReference result = null;
      if (!string.IsNullOrEmpty(unitName))
        result = FindType(Helpers.ToUpperFast(unitName + "." + typeName));
      return result ?? FindType(Helpers.ToUpperFast(typeName));
    }
  }

  public partial class SymbolContext
  {
    private List<object> fCandidates;

    /// <summary>The members the call being resolved was matched among (its overload candidates).</summary>
    public List<object> Candidates
    {
      get
      {
        if (fCandidates == null) fCandidates = new List<object>();
        return fCandidates;
      }
    }
  }

  public static class SourceClassProviderNames
  {
    extension(SourceClass type)
    {
      /// <summary>The declarations the type is made of (Declarations: one per part).</summary>
      public List<NamedSymbol> ᇱ
      {
        get { return type.Declarations; }
      }
    }
  }
}

namespace ڄ
{
  public static partial class SymbolHelper
  {
    /// <summary>
    /// A type name as written in a signature: escaped with "&amp;" when its first segment is a
    /// keyword, so it still reads as a name.
    /// </summary>
    public static string FormatTypeName(string name)
    {
      if (string.IsNullOrEmpty(name)) return name;
      int dot = name.IndexOf('.');
      string first = dot >= 0 ? name.Substring(0, dot) : name;
      if (b.KeywordRegistry.Keywords.ContainsKey(Helpers.ToUpperFast(first))) return "&" + name;
      return name;
    }
  }
}
