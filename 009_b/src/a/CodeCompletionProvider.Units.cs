// A method implemented outside any type the document declares (a routine whose class is not
// found) is a method element of its own; an overload a call is resolved among.
global using ImplementationMember = CodeCompletion.MethodElement;
global using OverloadCandidate = CoreModel.MemberDefinition;
// The bracketed index arguments of a value (an ArrayBounds node: its Params are its Items).
global using ValueParams = ParseTree.ArrayBounds;
// An interface paired with the type that implements it, as one generic context (a composite
// type), and an interface member seen from that context.
global using SymbolCollection = CoreModel.CompositeType;
global using BoundMember = CodeCompletion.InstantiatedMember;
// The generic arguments written after a type name.
global using TypeArgumentList = ParseTree.GenericArgumentsNode;
// A class declaration as the Finish handlers' class completion reads it (its first children are its name).
global using MemberSectionNode = ParseTree.Scope;
// The compiler-only ExportAttribute type (its constructors take a CallingConvention), which the
// code model registers beside the loaded types.
global using EnumTypeSymbol = BackEnd.ExportAttributeType;

namespace CodeCompletion
{
  using System;
  using System.Collections.Generic;
  using ParseTree;
  using CoreModel;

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

    /// <summary>
    /// Looks a member up where an interface or a generic parameter finds its members: on the type,
    /// then through the interfaces it lists (depth first, each once); a generic parameter also
    /// through its constraint's base type. The first Found, Failed or Error ends the search.
    /// </summary>
    internal LookupOutcome CheckSearchLists(SymbolContext context, ref ExpressionNode result, bool isStatic, TypeReference type, string name, ref SyntaxNode node, ParseTree.ArgumentList arguments)
    {
      return CheckSearchLists(context, ref result, isStatic, type, name, ref node, arguments, new List<TypeReference>());
    }

    private LookupOutcome CheckSearchLists(SymbolContext context, ref ExpressionNode result, bool isStatic, TypeReference type, string name, ref SyntaxNode node, ParseTree.ArgumentList arguments, List<TypeReference> visited)
    {
      if (type == null || visited.Contains(type)) return LookupOutcome.NotFound;
      visited.Add(type);
      LookupOutcome outcome = DetectType(context, ref result, isStatic, type, name, ref node, arguments);
      if (outcome != LookupOutcome.NotFound) return outcome;
      TypeReference[] interfaces = type.Interfaces;
      for (int i = 0; interfaces != null && i < interfaces.Length; i++)
      {
        outcome = CheckSearchLists(context, ref result, isStatic, interfaces[i], name, ref node, arguments, visited);
        if (outcome != LookupOutcome.NotFound) return outcome;
      }
      if (type is CompilerDirective && type.ParentType != null)
        return CheckSearchLists(context, ref result, isStatic, type.ParentType, name, ref node, arguments, visited);
      return LookupOutcome.NotFound;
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

  /// <summary>A namespace a name was found to stand for (what hovering a namespace part of a name shows).</summary>
  public class NamespaceScope
  {
    public NamespaceScope(string name)
    {
      Name = name;
    }

    /// <summary>The namespace's upper-case name.</summary>
    public string Name { get; private set; }
  }

  public partial class SymbolContext
  {
    private List<object> fCandidates;

    /// <summary>The namespace the name at the cursor stands for, when it names one.</summary>
    public NamespaceScope ResultNamespace { get; set; }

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

  /// <summary>
  /// The type a nested type declaration sits in, as the pending types are linked to it: the
  /// enclosing declaration's name, and the generic arguments written with it (none: the outer
  /// type is looked up by its name).
  /// </summary>
  public class OuterTypeName
  {
    public OuterTypeName(QualifiedName name, GenericArgumentsNode typeArguments)
    {
      Name = name;
      TypeArguments = typeArguments;
    }

    public QualifiedName Name { get; private set; }
    public GenericArgumentsNode TypeArguments { get; private set; }
  }

  public static class SourceClassProviderNames
  {
    extension(NamedSymbol declaration)
    {
      /// <summary>The member declarations of a class, record or interface (Scope.Members); null for any other declaration.</summary>
      public List<SyntaxNode> Members
      {
        get
        {
          Scope scope = declaration as Scope;
          return scope != null ? scope.Members : null;
        }
      }

      /// <summary>The type the declaration is nested in (the one its "nested in" names, else the enclosing type declaration); null for a top-level type.</summary>
      public OuterTypeName OuterType
      {
        get
        {
          if (declaration.NestedInName != null) return new OuterTypeName(declaration.NestedInName, null);
          NamedSymbol outer = declaration.GetEnclosingSymbol();
          if (outer == null || outer.NameNode == null) return null;
          return new OuterTypeName(outer.NameNode, null);
        }
      }
    }

    extension(GenericArgumentsNode node)
    {
      /// <summary>
      /// A keyword written in place of the type arguments, whose text is then the arity a generic
      /// type is looked up by; the parser reads type arguments only (GenericArgumentNode units),
      /// so a list never has one.
      /// </summary>
      public SyntaxNode Keyword
      {
        get { return null; }
      }
    }

    extension(ArrayBounds node)
    {
      /// <summary>The index arguments (Items).</summary>
      public IList<SyntaxNode> Params
      {
        get { return node.Items; }
      }
    }
  }
}

namespace CoreModel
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
      if (ParseTree.KeywordRegistry.Keywords.ContainsKey(Helpers.ToUpperFast(first))) return "&" + name;
      return name;
    }
  }
}
