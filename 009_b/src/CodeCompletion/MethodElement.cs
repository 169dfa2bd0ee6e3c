/*
 * Wraps a parsed routine node from a code document as a method symbol for code completion, reading
 * its name, kind, visibility, parameters, generic parameters, result, attributes and documentation
 * from the node's header and modifiers. Parameters, generic parameters, the result and the
 * implementation are built on first use and cached in fields. The parameter arrays and the result
 * are rebuilt when a cached element reports IsStale. The element's own staleness follows the
 * declaring type when that type is a SourceTypeElement. Type and attribute resolution go through
 * the provider passed to the constructor, and the ICodeElement editing queries are delegated to
 * CodeElementRules.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Runtime.InteropServices;

namespace CodeCompletion
{
  [StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
  public partial class MethodElement : CoreModel.MethodSymbol, ICodeElement, IMethod, ParseTree.IOutdatable, SourceMember, ISourceElement
  {
    public MethodElement(ParseTree.RoutineNode node, CoreModel.TypeReference declaringType, ParseTree.CodeDocument document, CodeCompletionProvider provider)
    {
      this.node = node;
      this.declaringType = declaringType;
      this.provider = provider;
      this.document = document;
      // Name reads node.Header, so node must be assigned before this line. Constructors and
      // finalizers get their fixed names here rather than header text.
      this.nameKey = CoreModel.Helpers.ToUpperFast(this.Name);
      // When the key comes back null, a fixed one-character key replaces it, so GetStringHash and
      // NormalizedName always receive a string.
      if ((nameKey == null))
      {
        this.nameKey = "\0";
      }
      index = CoreModel.Helpers.GetStringHash(nameKey);
    }
    
    /// <summary>
    /// Built by EnsureGenericParameters and left null when the header declares no generic
    /// arguments.
    /// </summary>
    private GenericParameter[] genericParameters;
    /// <summary>
    /// Hash of nameKey computed once in the constructor and exposed as Index.
    /// </summary>
    private int index;
    private CodeCompletionProvider provider;
    private CoreModel.TypeReference declaringType;
    private ParseTree.RoutineNode node;
    private object tag;
    private string nameKey;
    /// <summary>
    /// Built by EnsureParameters; null means no parameters were declared, and callers treat that as
    /// zero.
    /// </summary>
    private ParameterElement[] parameters;
    /// <summary>
    /// Cached by ReturnType and replaced once it reports stale.
    /// </summary>
    private ResultParameter returnType;
    private ParseTree.CodeDocument document;
    /// <summary>
    /// Cached by FindImplementation or set directly through the Scope setter.
    /// </summary>
    private ParseTree.MethodDeclaration implementation;
    
    public override CoreModel.AccessLevel Visibility
    {
      get
      {
        // Only a MethodNode carries a visibility keyword; any other routine node is reported as
        // Public.
        if ((SourceNode is ParseTree.MethodNode))
        {
          return ParseTree.KeywordRegistry.ToVisibility(((ParseTree.MethodNode)(SourceNode)).Visibility);
        }
        else
        {
          return CoreModel.AccessLevel.Public;
        }
      }
    }
    
    public EditorBrowsableState BrowsableState
    {
      get
      {
        // Always is kept when the attribute is missing, has no argument, or its first argument
        // node is not of type Value137.
        EditorBrowsableState result = System.ComponentModel.EditorBrowsableState.Always;
        ParseTree.AttributeNode browsable = ((ParseTree.DisplayNodeBase)(node)).Attributes.FindAttribute("System.ComponentModel.EditorBrowsable");
        if (((browsable != null) 
              && (browsable.Arguments.Items.Count >= 1)))
        {
          ParseTree.ParseNode value = browsable.Arguments.Items[0].Value;
          if (((value.Count > 0) 
                && (value[0].NodeType == ParseTree.MessageCode.Value137)))
          {
            string valueText = value[0].GetString(false).Trim();
            try
            {
              // The trimmed text must be a bare member name for Enum.Parse: "Never" gives
              // EditorBrowsableState.Never, while a qualified "EditorBrowsableState.Never" throws,
              // and the empty catch keeps Always.
              result = ((EditorBrowsableState)(System.Enum.Parse(typeof(EditorBrowsableState), valueText)));
            }
            catch
            {
            }
          }
        }
        return result;
      }
    }
    
    public string ConditionalSymbols
    {
      get
      {
        string result = default(string);
        ParseTree.AttributeSectionCollection attributes = (SourceNode as ParseTree.MethodNode)?.Attributes;
        // Null is returned when the routine is not a MethodNode, has no attribute collection, or
        // FindAllByName gives null.
        ParseTree.AttributeNode[] conditionals = attributes?.FindAllByName("conditional");
        if ((conditionals == null))
        {
          return ((string)(null));
        }
        System.Text.StringBuilder symbols = new StringBuilder();
        foreach (ParseTree.AttributeNode conditional in conditionals)
        {
          if ((conditional.Arguments.Items.Count > 0))
          {
            ParseTree.Argument symbol = conditional.Arguments.Items[0];
            // Each first argument, passed through KeywordRegistry.Unescape, is followed by a bar,
            // so attributes with DEBUG and TRACE yield "DEBUG|TRACE|".
            symbols.AppendFormat("{0}|", ParseTree.KeywordRegistry.Unescape(symbol.Value.GetString(false)));
          }
        }
        // If no attribute had an argument, the result stays null rather than an empty string.
        if ((symbols.Length > 0))
        {
          result = symbols.ToString();
        }
        return result;
      }
    }
    
    public override int ParameterCount
    {
      get
      {
        EnsureParameters();
        // A null array means no parameters were declared, since EnsureParameters never stores an
        // empty one.
        if ((parameters == null))
        {
          return 0;
        }
        else
        {
          return parameters.Length;
        }
      }
    }
    
    public override CoreModel.MethodKind2 Kind
    {
      get
      {
        // Header kinds Value1, Value2 and Value6 match IsConstructor, IsFinalizer and IsOperator;
        // every other kind reads as Normal.
        switch (node.Header.Kind)
        {
          case ParseTree.MethodKind.Value1:
            {
              return CoreModel.MethodKind2.Constructor;
            }
          case ParseTree.MethodKind.Value2:
            {
              return CoreModel.MethodKind2.Finalizer;
            }
          case ParseTree.MethodKind.Value6:
            {
              return CoreModel.MethodKind2.Operator;
            }
          default:
            {
              return CoreModel.MethodKind2.Normal;
            }
        }
      }
    }
    
    public override string Name
    {
      get
      {
        string result = default(string);
        if (IsConstructor())
        {
          result = ".ctor";
        }
        else
        {
          if (IsFinalizer())
          {
            result = ".finalizer";
          }
          else
          {
            // Without a name node in the header, Name is null, and the constructor then falls back
            // to a placeholder key.
            if ((node.Header.Name != null))
            {
              result = node.Header.Name.GetText(false);
            }
          }
        }
        return result;
      }
    }
    
    public override int GenericParameterCount
    {
      get
      {
        int result = 0;
        // Counts GenericArgs items; EnsureGenericParameters loops up to this count and indexes
        // GenericArgs.Items by the same position.
        if ((node.Header.GenericArgs != null))
        {
          result = node.Header.GenericArgs.Items.Count;
        }
        return result;
      }
    }
    
    public int OptionalCount
    {
      get
      {
        int result = 0;
        // Counts groups in GenericParams flagged IsOptional, not names, so one optional group
        // declaring two names adds one.
        if ((node.Header.GenericParams != null))
        {
          int i;
          int last = (node.Header.GenericParams.GetCount() - 1);
          for (i = 0; (i <= last); i++)
          {
            if (node.Header.GenericParams.GetItem(i).IsOptional)
            {
              result++;
            }
          }
        }
        return result;
      }
    }
    
    // The result as IMethod names it.
    CoreModel.ParameterSymbol IMethod.ReturnParameter
    {
      get { return ReturnType; }
    }

    // The result as the compiler's method reads it (the same as ReturnType).
    public override CoreModel.ParameterSymbol Result
    {
      get { return ReturnType; }
    }

    public CoreModel.ParameterSymbol ReturnType
    {
      get
      {
        // A stale cached result is dropped and rebuilt from node.Header.ReturnType. Result,
        // IMethod.ReturnParameter and Target all read through this property.
        if (((returnType != null) 
              && (returnType.IsStale == true)))
        {
          returnType = null;
        }
        if ((returnType == null))
        {
          returnType = new ResultParameter(node.Header.ReturnType, this.Document, this, declaringType, provider);
        }
        return returnType;
      }
    }
    
    public ParseTree.AttributeSectionCollection CustomAttributes
    {
      get
      {
        ParseTree.AttributeSectionCollection result = default(ParseTree.AttributeSectionCollection);
        // Routine nodes other than MethodNode have no attribute collection here, so the result is
        // null.
        if ((node is ParseTree.MethodNode))
        {
          result = ((ParseTree.MethodNode)(node)).Attributes;
        }
        return result;
      }
    }
    
    public bool HasMarkers
    {
      get
      {
        // True only when both the Async and External modifiers are present.
        return (SourceNode.HasModifier(Tokens.TokenKind.Async) && SourceNode.HasModifier(Tokens.TokenKind.External));
      }
    }

    private void EnsureAttributesResolved()
    {
      // Resolution runs at most once; the filled set is kept and not refreshed here.
      if ((resolvedAttributes != null))
      {
        return;
      }
      // For other routine nodes, or a MethodNode without attributes, resolvedAttributes stays
      // null, this check repeats on each call, and HasAttributeValue gives false.
      if (((node is ParseTree.MethodNode) 
            && (((ParseTree.MethodNode)(node)).Attributes != null)))
      {
        resolvedAttributes = new CoreModel.AttributeSet();
        provider.ResolveAttributes(document, ((ParseTree.MethodNode)(node)).Attributes, resolvedAttributes);
      }
    }
    
    private string GetDocSummary()
    {
      string result = node.GetDocumentation();
      // When the declaration carries no documentation, the implementation's documentation is used
      // instead.
      if (string.IsNullOrEmpty(result))
      {
        ParseTree.MethodDeclaration found = FindImplementation();
        if ((found != null))
        {
          result = found.GetDocumentation();
        }
      }
      return result;
    }
    
    private ParseTree.MethodDeclaration FindImplementation()
    {
      ParseTree.MethodDeclaration result = default(ParseTree.MethodDeclaration);
      // Bodyless members, interface members and External methods have no implementation; these
      // return null before the cache is read, so a value set through Scope is not returned for
      // them.
      if ((HasNoBody || declaringType.IsInterface))
      {
        return result;
      }
      if (((node is ParseTree.MethodNode) 
           && (((ParseTree.MethodNode)(node)).HasModifier(Tokens.TokenKind.External) == true)))
      {
        return result;
      }
      if ((implementation != null))
      {
        return implementation;
      }
      // A node that is itself a MethodDeclaration is its own implementation; a MethodNode is
      // looked up through a SourceTypeElement declaring type, and any other declaring type leaves
      // null.
      result = node as ParseTree.MethodDeclaration;
      if (((result == null) 
            && (node is ParseTree.MethodNode)))
      {
        if ((declaringType is SourceTypeElement))
        {
          result = ((SourceTypeElement)(declaringType)).FindImplementation((ParseTree.MethodNode)(node), true);
        }
      }
      // A null result is stored too, but the cache check only accepts non-null, so a failed lookup
      // is repeated on the next call.
      implementation = result;
      return result;
    }
    
    bool ParseTree.IOutdatable.CheckOutdated()
    {
      // Only a source type can become stale; with any other declaring type the element never
      // reports itself stale.
      if ((declaringType is SourceTypeElement))
      {
        return ((SourceTypeElement)(declaringType)).IsStale;
      }
      return false;
    }
    
    private void EnsureParameters()
    {
      int i;
      if ((parameters != null))
      {
        int last = (parameters.Length - 1);
        for (i = 0; (i <= last); i++)
        {
          // One stale parameter discards the whole array so it is rebuilt below.
          if (parameters[i].IsStale)
          {
            parameters = null;
            break;
          }
        }
      }
      if ((parameters == null))
      {
        System.Collections.Generic.List<ParameterElement> list = new System.Collections.Generic.List<ParameterElement>(4);
        if ((node.Header.GenericParams != null))
        {
          int lastGroup = (node.Header.GenericParams.GetCount() - 1);
          for (i = 0; (i <= lastGroup); i++)
          {
            int nameIndex;
            int lastName = (node.Header.GenericParams.GetItem(i).Names.Count - 1);
            for (nameIndex = 0; (nameIndex <= lastName); nameIndex++)
            {
              // Each GenericParams group may declare several names, and one ParameterElement is
              // made per name with nameIndex choosing it: a two-name group followed by a one-name
              // group gives three parameters.
              list.Add(new ParameterElement(node.Header.GenericParams.GetItem(i), this.Document, nameIndex, this, declaringType, provider));
            }
          }
        }
        // An empty list leaves parameters null instead of storing an empty array.
        if ((list.Count > 0))
        {
          parameters = list.ToArray();
        }
      }
    }
    
    private void EnsureGenericParameters()
    {
      bool created;
      int i;
      int last;
      if ((genericParameters != null))
      {
        last = (genericParameters.Length - 1);
        for (i = 0; (i <= last); i++)
        {
          if ((genericParameters[i].IsStale == true))
          {
            genericParameters = null;
            break;
          }
        }
      }
      // created limits constraint attachment to freshly built parameters, so cached ones do not
      // get the same constraints added again.
      created = false;
      if ((genericParameters == null))
      {
        created = true;
        System.Collections.Generic.List<GenericParameter> list = new System.Collections.Generic.List<GenericParameter>();
        last = (GenericParameterCount - 1);
        for (i = 0; (i <= last); i++)
        {
          // Each generic parameter receives its position i, and its name is taken from the
          // GenericArgs item at the same position.
          GenericParameter parameter = new GenericParameter(this, declaringType.ModuleContext, i);
          string parameterName = node.Header.GenericArgs.Items[i];
          ((CoreModel.TypeReference)(parameter)).SetName(parameterName, ((string)(null)));
          list.Add(parameter);
        }
        if ((list.Count > 0))
        {
          genericParameters = list.ToArray();
        }
      }
      if (((created 
              && (node.Header.WhereClause != null)) 
              && (genericParameters != null)))
      {
        System.Collections.Generic.List<ParseTree.ConstraintNode> constraints = node.Header.WhereClause.Constraints;
        foreach (GenericParameter parameter in genericParameters)
        {
          if ((constraints != null))
          {
            foreach (ParseTree.ConstraintNode constraint in constraints)
            {
              // Only type constraints with a type, whose ParameterName matches the parameter's
              // name ignoring case, are resolved for it.
              if (((constraint.IsTypeConstraint == true) 
                    && ((constraint.Type != null) 
                    && (string.Compare(constraint.ParameterName, ((CoreModel.TypeReference)(parameter)).Name, System.StringComparison.InvariantCultureIgnoreCase) == 0))))
              {
                CoreModel.TypeReference resolved = provider.ResolveType(this, declaringType, declaringType.Document as ParseTree.CodeDocument, constraint.Type);
                // A constraint that resolves to the parameter itself is not added.
                if (!object.ReferenceEquals(resolved, parameter))
                {
                  parameter.AddConstraint(resolved);
                }
              }
            }
          }
          // EndUpdate runs on every new parameter, also when the where clause has no constraint
          // list.
          parameter.EndUpdate();
        }
      }
    }
    
    public override CoreModel.ParameterSymbol GetParameter(int parameterIndex)
    {
      EnsureParameters();
      CoreModel.ParameterSymbol result = default(CoreModel.ParameterSymbol);
      if ((parameters != null))
      {
        // No bounds check is made: parameterIndex must be below ParameterCount. With no parameters
        // the result is null.
        result = parameters[parameterIndex];
      }
      return result;
    }
    
    public override CoreModel.GenericParameterSymbol GetGenericParameter(int parameterIndex)
    {
      EnsureGenericParameters();
      CoreModel.CompilerDirective result = null;
      if ((genericParameters != null))
      {
        result = genericParameters[parameterIndex];
      }
      return result;
    }
    
    public CoreModel.CompilerDirective GetGenericParameter(string name)
    {
      CoreModel.CompilerDirective result = default(CoreModel.CompilerDirective);
      // IndexOf gives -1 both for an unknown name and, through the conditional, for a header
      // without generic arguments; either way the result is null.
      int found = ((node.Header.GenericArgs != null) ? node.Header.GenericArgs.IndexOf(name) : -1);
      if ((found != -1))
      {
        EnsureGenericParameters();
        result = genericParameters[found];
      }
      return result;
    }
    
    public bool HasAttributeValue()
    {
      bool result = default(bool);
      // Without a TargetAttribute on the provider, the answer is false and attributes are not
      // resolved.
      if ((provider.TargetAttribute == null))
      {
        return result;
      }
      EnsureAttributesResolved();
      if ((resolvedAttributes != null))
      {
        result = ((resolvedAttributes.Find(provider.TargetAttribute) != null));
      }
      return result;
    }
    
    public bool IsConstructor()
    {
      return (node.Header.Kind == ParseTree.MethodKind.Value1);
    }
    
    public bool IsOperator()
    {
      return (node.Header.Kind == ParseTree.MethodKind.Value6);
    }
    
    public bool IsIterator()
    {
      return SourceNode.HasModifier(Tokens.TokenKind.Iterator);
    }
    
    public bool HasAttribute(string name)
    {
      ParseTree.AttributeSectionCollection attributes = (SourceNode as ParseTree.MethodNode)?.Attributes;
      ParseTree.AttributeNode attribute = attributes?.FindAttribute(name);
      return (attribute != null);
    }
    
    public bool IsFinalizer()
    {
      return (node.Header.Kind == ParseTree.MethodKind.Value2);
    }
    
    public bool IsMissingImplementation()
    {
      // True only for a member that needs a body (not bodyless, not in an interface, not External)
      // but for which no implementation was found.
      if ((FindImplementation() != null))
      {
        return false;
      }
      if ((HasNoBody || declaringType.IsInterface))
      {
        return false;
      }
      if (((node is ParseTree.MethodNode) 
           && (((ParseTree.MethodNode)(node)).HasModifier(Tokens.TokenKind.External) == true)))
      {
        return false;
      }
      return true;
    }
    
    public CoreModel.SignatureInfo GetSignatureInfo(int signatureIndex)
    {
      // Returns the default SignatureInfo for every index.
      CoreModel.SignatureInfo result = default(CoreModel.SignatureInfo);
      return result;
    }
    
    private ParseTree.RoutineNode SourceNode
    {
      get { return node; }
    }
    
    internal ParseTree.RoutineNode Origin
    {
      get { return node; }
    }
    
    public ParseTree.CodeDocument Document
    {
      get { return this.document; }
    }
    
    public System.ObsoleteAttribute ObsoleteInfo
    {
      get { return null; }
    }
    
    public object Tag
    {
      get { return tag; }
      set { tag = value; }
    }
    
    public override bool IsHidden
    {
      get
      {
        // True for overriding, virtual and Empty-modified members and for every member of an
        // interface.
        if (((SourceNode.HasModifier(Tokens.TokenKind.Override) || SourceNode.HasModifier(Tokens.TokenKind.Virtual)) 
              || (SourceNode.HasModifier(Tokens.TokenKind.Empty) || declaringType.IsInterface)))
        {
          return true;
        }
        return false;
      }
    }
    
    public bool IsVirtualSlot
    {
      get { return SourceNode.HasModifier(Tokens.TokenKind.Virtual); }
    }
    
    public bool IsExternal
    {
      get
      {
        bool result;
        if ((SourceNode is ParseTree.MethodNode))
        {
          // A method implementation (ParseTree.MethodDeclaration, also a nested routine) is never external;
          // any other non-method routine node is treated as external.
          result = ((ParseTree.MethodNode)(SourceNode)).IsExternal;
        }
        else if ((SourceNode is ParseTree.MethodDeclaration))
        {
          result = false;
        }
        else
        {
          result = true;
        }
        return result;
      }
    }
    
    public override bool IsSpecialName
    {
      get
      {
        // Matches the fixed names from Name: constructors and finalizers are special, operators
        // are not.
        if ((IsConstructor() || IsFinalizer()))
        {
          return true;
        }
        else
        {
          return false;
        }
      }
    }
    
    public bool IsAbstractMember
    {
      get { return SourceNode.HasModifier(Tokens.TokenKind.Abstract); }
    }
    
    public bool HasNoBody
    {
      get
      {
        // FindImplementation and IsMissingImplementation use this same condition to skip the
        // implementation lookup.
        if ((SourceNode.HasModifier(Tokens.TokenKind.Empty) || declaringType.IsInterface))
        {
          return true;
        }
        else
        {
          return false;
        }
      }
    }
    
    public override CoreModel.TypeReference DeclaringType
    {
      get { return declaringType; }
    }
    
    public bool IsPlaceholder
    {
      get { return false; }
    }
    
    public int Index
    {
      get { return index; }
    }
    
    public string NormalizedName
    {
      get { return nameKey; }
    }
    
    public CoreModel.TypeReference Target
    {
      get { return ReturnType.ResolvedType; }
    }
    
    public bool IsExternalReference
    {
      get { return IsExternal; }
    }
    
    /// <summary>The documentation written before the method's declaration.</summary>
    public string DocText
    {
      // Unlike DocSummary, this never falls back to the implementation's documentation.
      get { return SourceNode == null ? "" : SourceNode.GetDocumentation(); }
    }

    public ParseTree.SyntaxNode DeclarationNode
    {
      get
      {
        // Prefers the header's name node and falls back to the whole header when there is none.
        ParseTree.MethodHeaderNode header = ((node != null) 
                    ? node.Header : default(ParseTree.MethodHeaderNode));
        if ((header.Name != null))
        {
          return header.Name;
        }
        else
        {
          return header;
        }
      }
    }
    
    public bool IsStale
    {
      // Follows the declaring type through CheckOutdated, so the element goes stale with its type.
      get { return ((ParseTree.IOutdatable)(this)).CheckOutdated(); }
    }
    
    public string DocSummary
    {
      get { return GetDocSummary(); }
    }
    
    public CoreModel.Category Category
    {
      get { return CoreModel.Category.Method; }
    }
    
    public int Arity
    {
      // Reported as 0 whatever GenericParameterCount is.
      get { return 0; }
    }
    
    public ParseTree.MethodDeclaration Scope
    {
      // Reading runs the full FindImplementation logic; writing stores straight into the cache,
      // and storing null makes the next read look the implementation up again.
      get { return FindImplementation(); }
      set { implementation = value; }
    }
    
    public bool IsVisible
    {
      get { return true; }
    }

    // ICodeElement's refactoring queries and node view (CodeCompletion.CodeElementRules).
    bool ICodeElement.CanRename() { return CodeElementRules.IsEditable(this); }
    bool ICodeElement.CanDelete() { return CodeElementRules.IsEditable(this); }
    bool ICodeElement.CanMove() { return CodeElementRules.IsEditable(this); }
    bool ICodeElement.CanRenameTo(string name) { return CodeElementRules.CanRenameTo(this, name); }
    bool ICodeElement.CanExtract() { return CodeElementRules.IsEditable(this); }
    ParseTree.NamedSymbol ICodeElement.Owner { get { return CodeElementRules.GetOwner(this); } }
    /// <summary>
    /// Valid exactly while the element is not stale.
    /// </summary>
    bool INodeElement.IsValid() { return !((IOutdatable)this).CheckOutdated(); }
    ParseTree.SyntaxNode INodeElement.Node { get { return SourceNode as ParseTree.SyntaxNode; } }
    string INodeElement.SourceText { get { return CodeElementRules.GetSourceText(((INodeElement)this).Node); } }

    // The same as a source member (what go to definition navigates to: the declaration node).
    bool ISourceElement.IsExternal() { return IsExternal; }
    ParseTree.SyntaxNode ISourceElement.Node { get { return ((INodeElement)this).Node; } }
    string ISourceElement.SourceText { get { return ((INodeElement)this).SourceText; } }
  }
}
