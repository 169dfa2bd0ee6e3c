// The files name the type a parsed document declares SourceClass (the provider's pending and
// nested types), UnitType (a document's items, GetContext), TypeDefinition (End-Of-File's
// constants, the Finish handlers' member list) and SourceTypeElement (MethodElement): one class.
global using UnitType = CodeCompletion.SourceClass;
global using TypeDefinition = CodeCompletion.SourceClass;
global using SourceTypeElement = CodeCompletion.SourceClass;

namespace CodeCompletion
{
  using System;
  using System.Collections.Generic;
  using System.Reflection;
  using ParseTree;
  using CoreModel;

  /// <summary>
  /// A type declared in a parsed document (CodeDocument.CollectTypes makes one per type
  /// declaration node). A type written in parts keeps every part in Declarations; its members are
  /// the code model's elements over the member nodes of all parts (MethodElement, FieldMember,
  /// ParsedProperty, EventSymbol, EnumValueMember, ConstantReference), built on first use and dropped by
  /// ResetMembers. Types nested in it are attached by the provider (AddNestedType).
  /// </summary>
  public partial class SourceClass : SourceTypeBase
  {
    private readonly CodeCompletionProvider provider;
    private readonly CompilationUnit unit;
    private readonly List<NamedSymbol> declarations = new List<NamedSymbol>();
    private readonly List<TypeReference> nestedTypes = new List<TypeReference>();
    private List<object> members;
    private readonly string name;

    public SourceClass(CodeDocument document, NamedSymbol node, CodeCompletionProvider provider) : base(document, provider)
    {
      this.provider = provider;
      unit = document != null ? document.Unit : null;
      declarations.Add(node);
      name = node.FullName;
      // A generic type is known by its name and arity, as FindType looks it up ("List`1").
      if (node.GenericParameters != null && node.GenericParameters.GetNameCount() > 0)
        name = name + "`" + node.GenericParameters.GetNameCount().ToString(System.Globalization.CultureInfo.InvariantCulture);
      string ns = document != null ? document.Namespace : "";
      string fullName = ns.Length == 0 ? name : ns + "." + name;
      SetNames(fullName, Helpers.ToUpperFast(fullName));
    }

    /// <summary>The first declaration of the type.</summary>
    public override NamedSymbol Node
    {
      get { return declarations[0]; }
    }

    /// <summary>The type's own generic parameters as its declaration names them ("Box&lt;T&gt;": T).</summary>
    public override int GenericParameterCount
    {
      get { return Node.GenericParameters != null ? Node.GenericParameters.GetNameCount() : 0; }
    }

    /// <summary>The generic parameter at index, made from the declaration on first use, as MethodElement makes a method's.</summary>
    public override GenericParameterSymbol GetGenericParameter(int index)
    {
      if (base.GenericParameterCount == 0)
        for (int i = 0; i < (Node.GenericParameters != null ? Node.GenericParameters.GetCount() : 0); i++)
          foreach (QualifiedName parameterName in Node.GenericParameters.GetItem(i).Names)
          {
            GenericParameter parameter = new GenericParameter(this, ModuleContext, base.GenericParameterCount);
            ((TypeReference)parameter).SetName(parameterName.GetString(false), null);
            parameter.EndUpdate();
            AddGenericParameter(parameter);
          }
      return base.GetGenericParameter(index);
    }

    /// <summary>Every declaration of the type: a type written in parts has one per part.</summary>
    public List<NamedSymbol> Declarations
    {
      get { return declarations; }
    }

    public override TypeKind Kind
    {
      get { return TypeKind.Regular; }
    }

    public override string FullName
    {
      get { return NameWithCase; }
    }

    public override bool HasMethodScope
    {
      get { return false; }
    }

    public override bool IsEnum
    {
      get { return Node is EnumDeclaration || Node is EnumDeclarationNode; }
    }

    public override bool IsDelegate
    {
      get { return Node is ParsedDelegateType; }
    }

    /// <summary>Whether the declaration is an interface (its body says so).</summary>
    public override bool IsInterface
    {
      get
      {
        Scope scope = Node as Scope;
        return scope != null && scope.TypeBody != null && scope.TypeBody.IsInterface;
      }
      set { }
    }

    /// <summary>Whether the document has been parsed again since the type was read from it.</summary>
    public override bool IsOutdated
    {
      get { return Document == null || !ReferenceEquals(Document.Unit, unit); }
    }

    /// <summary>The same as IsOutdated.</summary>
    public bool IsStale
    {
      get { return IsOutdated; }
    }

    public override string DocText
    {
      get { return Node.GetDocumentation(); }
    }

    /// <summary>Adds another part of the type (a partial declaration); its members join on the next lookup.</summary>
    public void AddDeclaration(NamedSymbol declaration)
    {
      if (!declarations.Contains(declaration))
        declarations.Add(declaration);
      members = null;
    }

    public void AddNestedType(TypeReference type)
    {
      nestedTypes.Add(type);
    }

    /// <summary>The nested type of that full name (as the pending type carries it), or null.</summary>
    public TypeReference FindNested(string fullName)
    {
      foreach (TypeReference type in nestedTypes)
        if (string.Equals(type.FullName, fullName, StringComparison.OrdinalIgnoreCase))
          return type;
      return null;
    }

    public override TypeReference[] GetNestedClasses()
    {
      return nestedTypes.ToArray();
    }

    public override TypeReference GetNestedClass(TypeFindMethodsMask aBindingContext, string aName)
    {
      foreach (TypeReference type in nestedTypes)
      {
        SourceClass source = type as SourceClass;
        string simple = source != null ? source.name : type.FullName;
        if (string.Equals(simple, aName, StringComparison.OrdinalIgnoreCase) || string.Equals(type.FullName, aName, StringComparison.OrdinalIgnoreCase))
          return type;
      }
      return null;
    }

    /// <summary>Drops the built members and ancestors: they are made again from the declarations on the next lookup.</summary>
    public void ResetMembers()
    {
      members = null;
      ancestors = null;
    }

    private TypeReference parent;
    private TypeReference[] ancestors;
    private bool resolvingAncestors;

    /// <summary>
    /// Resolves the ancestors written after the class keyword ("class(TBase, IFoo)") in the
    /// type's document: the first one that is no interface is the parent, the others its
    /// interfaces. A name that does not resolve is left out. An enum's parent is System.Enum.
    /// </summary>
    private void EnsureAncestors()
    {
      if (ancestors != null || resolvingAncestors)
        return;
      resolvingAncestors = true;
      try
      {
        List<TypeReference> interfaces = new List<TypeReference>();
        TypeReference found = null;
        foreach (NamedSymbol declaration in declarations)
        {
          Scope scope = declaration as Scope;
          if (scope == null || scope.Ancestors == null)
            continue;
          foreach (IReturnReference ancestor in scope.Ancestors)
          {
            TypeReference type = provider != null ? provider.ResolveType((MethodSymbol)null, null, Document, ancestor) : null;
            if (type == null || ReferenceEquals(type, this))
              continue;
            if (!type.IsInterface && found == null)
              found = type;
            else if (type.IsInterface && !interfaces.Contains(type))
              interfaces.Add(type);
          }
        }
        // An enum derives from System.Enum, as the compiler gives it (its declaration names no ancestor).
        parent = found ?? (IsEnum && provider != null ? provider.FindType("SYSTEM.ENUM") : null);
        ancestors = interfaces.ToArray();
      }
      finally
      {
        resolvingAncestors = false;
      }
    }

    /// <summary>The class the type derives from, as its declaration names it; null when it names none.</summary>
    public override TypeReference ParentType
    {
      get
      {
        EnsureAncestors();
        return parent;
      }
      set { parent = value; }
    }

    /// <summary>The interfaces the declaration names.</summary>
    public override TypeReference[] Interfaces
    {
      get
      {
        EnsureAncestors();
        return ancestors ?? new TypeReference[0];
      }
    }

    private List<object> Members
    {
      get
      {
        if (members == null)
        {
          List<object> list = new List<object>();
          foreach (NamedSymbol declaration in declarations)
            CollectMembers(declaration, list);
          members = list;
        }
        return members;
      }
    }

    /// <summary>Makes the elements of the member nodes below node (nested types and method bodies are not entered).</summary>
    private void CollectMembers(SyntaxNode node, List<object> list)
    {
      foreach (object item in node)
      {
        SyntaxNode child = item as SyntaxNode;
        if (child == null || child is NamedSymbol)
          continue;
        if (child is MethodNode)
          list.Add(new MethodElement((MethodNode)child, this, Document, provider));
        else if (child is FieldNode && !(child is ParseTree.PropertyDeclaration))
        {
          FieldNode field = (FieldNode)child;
          for (int i = 0; i < field.NameCount; i++)
            list.Add(new FieldMember(field, i, this, provider));
        }
        else if (child is PropertyDeclaration)
          list.Add(new ParsedProperty((PropertyDeclaration)child, Document, this, provider));
        else if (child is EventDeclaration)
          list.Add(new EventSymbol((EventDeclaration)child, this, provider));
        else if (child is EnumValueNode)
          list.Add(new EnumValueMember((EnumValueNode)child, this));
        else if (child is ConstDeclaration)
          list.Add(new ConstantReference((ConstDeclaration)child, this, provider, null, Document));
        else
          CollectMembers(child, list);
      }
    }

    /// <summary>The type's own members, one entry each (null when it has none).</summary>
    public override void GetMembers(ref MemberEntry[] aResult)
    {
      List<MemberEntry> entries = new List<MemberEntry>();
      foreach (object member in Members)
      {
        MethodSymbol method = member as MethodSymbol;
        if (method != null)
        {
          entries.Add(new MemberEntry(method.Name, method.IsConstructor ? MemberTypes.Constructor : MemberTypes.Method, method.Visibility, method.IsStatic, method));
          continue;
        }
        FieldMember field = member as FieldMember;
        if (field != null)
        {
          entries.Add(new MemberEntry(field.RawName, MemberTypes.Field, field.Visibility, field.IsStatic, field));
          continue;
        }
        EnumValueMember value = member as EnumValueMember;
        if (value != null)
        {
          entries.Add(new MemberEntry(value.RawName, MemberTypes.Field, value.Visibility, value.IsStatic, value));
          continue;
        }
        ConstantReference constant = member as ConstantReference;
        if (constant != null)
        {
          entries.Add(new MemberEntry(constant.RawName, MemberTypes.Field, constant.Accessibility, constant.IsStaticMember, constant));
          continue;
        }
        IPropertyElement property = member as IPropertyElement;
        if (property != null)
        {
          entries.Add(new MemberEntry(property.Name, MemberTypes.Property, property.Accessibility, property.IsStatic, property));
          continue;
        }
        EventSymbol evt = member as EventSymbol;
        if (evt != null)
          entries.Add(new MemberEntry(evt.Name, MemberTypes.Event, evt.Accessibility, evt.IsStaticMember, evt));
      }
      aResult = entries.Count == 0 ? null : entries.ToArray();
    }

    public override void GetMethods(TypeFindMethodsMask aBindingContext, string aName, MethodList aResult)
    {
      foreach (object member in Members)
      {
        MethodSymbol method = member as MethodSymbol;
        if (method != null && !method.IsConstructor && string.Equals(method.Name, aName, StringComparison.OrdinalIgnoreCase))
          aResult.Add(method);
      }
      if (ParentType != null)
        ParentType.GetMethods(aBindingContext, aName, aResult);
    }

    public override void GetStaticMethods(TypeFindMethodsMask aBindingContext, string aName, MethodList aResult)
    {
      foreach (object member in Members)
      {
        MethodSymbol method = member as MethodSymbol;
        if (method != null && method.IsStatic && !method.IsConstructor && string.Equals(method.Name, aName, StringComparison.OrdinalIgnoreCase))
          aResult.Add(method);
      }
    }

    public override void GetConstructors(TypeFindMethodsMask aBindingContext, MethodList aResult)
    {
      foreach (object member in Members)
      {
        MethodSymbol method = member as MethodSymbol;
        if (method != null && method.IsConstructor)
          aResult.Add(method);
      }
    }

    public override bool HasMethod(TypeFindMethodsMask aBindingContext, string aName)
    {
      MethodList list = new MethodList();
      GetMethods(aBindingContext, aName, list);
      return list.Count != 0;
    }

    public override bool HasStaticMethod(TypeFindMethodsMask aBindingContext, string aName)
    {
      MethodList list = new MethodList();
      GetStaticMethods(aBindingContext, aName, list);
      return list.Count != 0;
    }

    /// <summary>
    /// The member a method node stands for: a declaration is its own element; an implementation
    /// ("method TFoo.Bar; begin ... end;") is matched to its declaration in the unit first:
    /// strictly by the header, then, when loose is set, by name alone.
    /// </summary>
    public object FindMember(RoutineNode routine, bool loose)
    {
      MethodNode declaration = routine as MethodNode;
      MethodDeclaration implementation = routine as MethodDeclaration;
      if (declaration == null && implementation != null && implementation.Root != null)
        declaration = implementation.Root.FindDeclaration(implementation, provider, true, loose);
      if (declaration == null)
        return null;
      foreach (object member in Members)
      {
        MethodElement method = member as MethodElement;
        if (method != null && ReferenceEquals(method.Origin, declaration))
          return method;
      }
      return null;
    }

    /// <summary>
    /// The implementation of a method declared in the type, searched in the unit of each part:
    /// strictly by the header, then, when loose is set, by name alone.
    /// </summary>
    public MethodDeclaration FindImplementation(MethodNode declaration, bool loose)
    {
      foreach (NamedSymbol part in declarations)
      {
        CompilationUnit root = part.Root;
        if (root == null)
          continue;
        MethodDeclaration result = root.FindImplementation(declaration, provider, true, loose);
        if (result != null)
          return result;
      }
      return null;
    }
  }
}
