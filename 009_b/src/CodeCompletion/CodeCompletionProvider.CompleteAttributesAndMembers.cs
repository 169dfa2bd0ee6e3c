/*
 * Builds code-completion lists for declaration-level syntax: attributes and their arguments,
 * generic constraints, type parameters, parameters, call arguments, method and property modifiers,
 * property accessors, type expressions and assignments. Each handler reads a SymbolContext whose
 * Current chain link is the construct under the cursor and whose Previous link is the syntax just
 * before it, then adds CompletionItem2 entries to the shared IDEListItemCollection. Many handlers
 * move context.Current to Previous or Outer and call CompleteAt, which hands work to the handler
 * for that link, so Current is shared mutable state and callers see it changed. Throwing
 * CompletionUnavailableException is a separate outcome from returning false. Keyword suggestions
 * are filtered by the modifiers already written.
 */
namespace CodeCompletion
{
  using System;
  using System.Collections.Generic;
  using BranoMex.Prirara.CodeModel;
  using ParseTree;
  using Tokens;
  using CoreModel;
  using TokenType = Tokens.TokenKind;
  using SourcePosition = ParseTree.SourcePosition;

  public partial class CodeCompletionProvider : OverloadResolver
  {
    /// <summary>
    /// Chooses the attribute list by the link before the cursor: nothing after a closing bracket,
    /// an exception after a keyword, and target keywords at the start or after a comma or bracket.
    /// With a previous link it then completes the type name at the cursor. Without one it completes
    /// with an empty prefix.
    /// </summary>
    internal bool CompleteAttribute(SymbolContext context, IDEListItemCollection items)
    {
      // A closing bracket ends the attribute, so nothing is offered after it.
      if (context.Current.Previous != null && context.Current.Previous.Node.NodeType == MessageCode.Bracket
          && context.Current.Previous.Node.Token.Kind == TokenType.CloseBracket)
        return false;

      if (context.Current.Previous != null && context.Current.Previous.Node.NodeType == MessageCode.Keyword)
        throw new Parsing.CompletionUnavailableException("");

      if (context.Current.Previous == null
          || context.Current.Previous.Node.NodeType == MessageCode.Comma
          || context.Current.Previous.Node.NodeType == MessageCode.Bracket)
      {
        items.Add(new CompletionItem2(Operator.Keyword, "assembly", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "global", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "module", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "aspect", ""), false);
      }

      if (context.Current.Previous != null)
      {
        // The type name under the cursor is upper-cased before CollectCompletions matches it
        // against candidates.
        string name = CoreModel.Helpers.ToUpperFast(GetTypeName(context, context.CursorNode));
        return CollectCompletions(context, name, items);
      }

      // Whether "aspect" is added here depends only on bit 128 of the attribute node's Flags.
      if (((int)(context.Current.Node as AttributeNode).Flags & 128) != 128)
        items.Add(new CompletionItem2(Operator.Keyword, "aspect", ""), false);
      return CollectCompletions(context, "", items);
    }

    /// <summary>
    /// Offers accessible fields and properties of the attribute's type as named arguments, then
    /// steps back to the previous link so its own completions are added to the same list. This
    /// reads Current.Previous.Node without a null check, so a previous link is required.
    /// </summary>
    internal bool CompleteAttributeArguments(SymbolContext context, IDEListItemCollection items)
    {
      SymbolMember[] members = null;
      if (context.Current.Previous.Node.NodeType == MessageCode.Parenthesis
          && context.Current.Previous.Node.Token.Kind == TokenType.CloseParenthesis)
        return false;

      if (context.Current.Previous.Node.NodeType == MessageCode.Parenthesis
          || context.Current.Previous.Node.NodeType == MessageCode.Comma)
      {
        // The name comes from the parent AttributeNode and is upper-cased, so both lookups below
        // compare upper-case names.
        string name = CoreModel.Helpers.ToUpperFast((context.Current.Node.Parent as AttributeNode).Name.GetString(false));
        // Two lookups in order: the written name, then the name with the ATTRIBUTE suffix. For
        // example, "Obsolete" tries "OBSOLETE" and then "OBSOLETEATTRIBUTE".
        TypeReference type = FindType(null, context.Scope, context.Unit, name);
        if (type == null)
          type = FindType(null, context.Scope, context.Unit, name + "ATTRIBUTE");

        if (type != null)
        {
          // Access is computed from the current scope and unit relative to the attribute type.
          // Each member is tested against it, and members that fail are skipped.
          TypeFindMethodsMask access = SymbolContext.GetAccessLevel(context.Scope, context.Unit, type);
          // GetMembers fills the array by reference and may leave it null, which is checked next.
          type.GetMembers(ref members);
          if (members != null)
          {
            for (int i = 0; i < members.Length; i++)
            {
              if (!CoreModel.Helpers.IsAccessible(members[i].Visibility, access))
                continue;

              MemberEntryKind kind = members[i].Kind;
              if (kind == MemberEntryKind.Field || kind == MemberEntryKind.Property)
              {
                // Properties get Operator.Value42. Every other kind that reaches here, meaning
                // fields, gets Operator.Value102.
                Operator itemKind = members[i].Kind != MemberEntryKind.Property ? Operator.Value102 : Operator.Value42;
                items.Add(new CompletionItem2(itemKind, members[i].Name, Describe(members[i].Signature)), false);
              }
            }
          }
        }
      }
      // This runs whether or not a type was found, so the previous link is always completed too.
      context.Current = context.Current.Previous;
      return CompleteAt(context, items);
    }

    /// <summary>
    /// Completes a generic constraint. After a Value137 node it offers "has" and "is". After "has"
    /// it offers only "constructor". After another keyword or a Value173 node it offers "class",
    /// "record" and names that match the previous node's expression text.
    /// </summary>
    internal bool CompleteConstraint(SymbolContext context, IDEListItemCollection items)
    {
      if (context.Current.Previous != null && context.Current.Previous.Node.NodeType == MessageCode.Value137)
      {
        items.Add(new CompletionItem2(Operator.Keyword, "has", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "is", ""), false);
        return true;
      }

      if (context.Current.Previous != null
          && (context.Current.Previous.Node.NodeType == MessageCode.Keyword
              || context.Current.Previous.Node.NodeType == MessageCode.Value173))
      {
        if (context.Current.Previous.Node.Token.Kind == TokenType.Has)
        {
          items.Add(new CompletionItem2(Operator.Keyword, "constructor", ""), false);
          return true;
        }
        items.Add(new CompletionItem2(Operator.Keyword, "class", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "record", ""), false);

        // The result of CollectCompletions is ignored; this branch returns true even when nothing
        // matches.
        CollectCompletions(context, GetExpressionText(context, context.Current.Previous.Node, true), items);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Offers type parameters in scope: those of context.Scope, then the generic argument names on
    /// the enclosing method header. Header arguments are plain strings, so they get an empty
    /// description. It returns true even when Scope is null and nothing was added.
    /// </summary>
    internal bool CompleteTypeParameters(SymbolContext context, IDEListItemCollection items)
    {
      if (context.Current.Previous != null && context.Current.Previous.Node.NodeType == MessageCode.Semicolon)
        return false;

      if (context.Scope != null)
      {
        for (int i = 0; i < context.Scope.TypeParameterCount; i++)
          items.Add(new CompletionItem2(Operator.TypeParameter, ShownName((TypeReference)context.Scope.GetTypeParameter(i)),
            Describe(context.Scope.GetTypeParameter(i))), false);

        // The header is read from the Outer link, because the cursor sits inside the header's
        // parameter list rather than on the header itself.
        MethodHeaderNode header = context.Current.Outer.Node as MethodHeaderNode;
        TypeParameterList genericArgs = header != null ? header.GenericArgs : null;
        if (genericArgs != null)
        {
          for (int i = 0; i < header.GenericArgs.Arguments.Count; i++)
            items.Add(new CompletionItem2(Operator.TypeParameter, header.GenericArgs.Arguments[i], ""), false);
        }
      }
      return true;
    }

    /// <summary>
    /// Completes a qualified name. When the previous kind is a qualified name, it defers to
    /// expression completion. A Value129 previous node is handed to its own handler. Anything else
    /// throws.
    /// </summary>
    internal bool CompleteQualifiedName(SymbolContext context, IDEListItemCollection items)
    {
      if (context.Current.Previous != null && context.Current.PreviousKind == MessageCode.QualifiedName)
        return CompleteExpression(context, items);

      if (context.Current.Previous != null
          && (context.Current.Previous.Node.NodeType == MessageCode.QualifiedName
              || context.Current.Previous.Node.NodeType == MessageCode.Value129))
      {
        context.Current = context.Current.Previous;
        return CompleteAt(context, items);
      }
      throw new Parsing.CompletionUnavailableException("");
    }

    /// <summary>
    /// Steps back before adding the keywords, so the four visibility keywords are merged with
    /// whatever CompleteAt adds for the previous link.
    /// </summary>
    internal bool CompleteVisibility(SymbolContext context, IDEListItemCollection items)
    {
      context.Current = context.Current.Previous;
      items.Add(new CompletionItem2(Operator.Keyword, "assembly", ""), false);
      items.Add(new CompletionItem2(Operator.Keyword, "public", ""), false);
      items.Add(new CompletionItem2(Operator.Keyword, "private", ""), false);
      items.Add(new CompletionItem2(Operator.Keyword, "protected", ""), false);
      return CompleteAt(context, items);
    }

    /// <summary>
    /// Unless the previous token closes an attribute, the previous link decides the list.
    /// </summary>
    internal bool CompleteAfterAttribute(SymbolContext context, IDEListItemCollection items)
    {
      if (context.Current.Previous != null && context.Current.Previous.Node.NodeType == MessageCode.Bracket
          && context.Current.Previous.Node.Token.Kind == TokenType.CloseBracket)
        return false;

      context.Current = context.Current.Previous;
      return CompleteAt(context, items);
    }

    /// <summary>
    /// Completes inside a call's argument list in two phases. First the previous link is completed,
    /// with "out" and "var" added when that link is a comma or opening parenthesis. Then the
    /// nearest enclosing Value129 link is found, and CompleteArguments adds parameter information
    /// for it.
    /// </summary>
    internal bool CompleteCallArguments(SymbolContext context, IDEListItemCollection items)
    {
      if (context.Current.Previous != null && context.Current.Previous.Kind == MessageCode.Parenthesis
          && context.Current.PreviousTokenType == TokenType.CloseParenthesis)
        return false;

      // Current moves to the previous link and stays there, so both the CompleteAt call and the
      // outward walk start from it.
      context.Current = context.Current.Previous;
      if (context.Current != null
          && (context.Current.Kind == MessageCode.Comma || context.Current.Kind == MessageCode.Parenthesis))
      {
        items.Add(new CompletionItem2(Operator.Keyword, "out", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "var", ""), false);
      }

      // The return value is not used; only the items this call adds matter.
      CompleteAt(context, items);
      // Walks the Outer links until one is of kind Value129 or the chain runs out. That link's
      // node is passed to CompleteArguments.
      while (true)
      {
        if (context.Current == null)
        {
          break;
        }

        if (context.Current.Kind == MessageCode.Value129)
        {
          break;
        }

        context.Current = context.Current.Outer;
      }

      // CompleteArguments reads its target list from context.CompletionList, so the list is stored
      // there before the call.
      context.CompletionList = items;
      CompleteArguments(context, context.Current.Node as ParseNode);
      return true;
    }

    /// <summary>
    /// Returns false on a semicolon, or when earlier handlers have already added items to the list.
    /// It throws only when the list is still empty.
    /// </summary>
    internal bool CompleteIndexer(SymbolContext context, IDEListItemCollection items)
    {
      if (context.CursorNode != null && context.CursorNode.NodeType == MessageCode.Semicolon)
        return false;
      if (items.Count > 0)
        return false;
      throw new Parsing.CompletionUnavailableException("");
    }

    /// <summary>
    /// A closing bracket gives false. Any other position inside the attribute end throws.
    /// </summary>
    internal bool CompleteAttributeEnd(SymbolContext context, IDEListItemCollection items)
    {
      if (context.Current.Previous != null && context.Current.Previous.Node.NodeType == MessageCode.Bracket
          && context.Current.Previous.Node.Token.Kind == TokenType.CloseBracket)
        return false;
      throw new Parsing.CompletionUnavailableException("");
    }

    /// <summary>
    /// Completes a formal parameter list. After "(" or ";" it offers the parameter modifiers. After
    /// an identifier or Value173 node it completes the previous node's expression. After a Value129
    /// node or a qualified name it hands off to the previous link.
    /// </summary>
    internal bool CompleteParameters(SymbolContext context, IDEListItemCollection items)
    {
      if (context.Current.Previous != null && context.Current.Previous.Node.NodeType == MessageCode.Parenthesis
          && context.Current.Previous.Node.Token.Kind == TokenType.CloseParenthesis)
        return false;

      if (context.Current.Previous != null
          && (context.Current.Previous.Node.NodeType == MessageCode.Parenthesis
              || context.Current.Previous.Node.NodeType == MessageCode.Semicolon))
      {
        items.Add(new CompletionItem2(Operator.Keyword, "var", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "out", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "const", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "params", ""), false);
        // NonExclusive marks the four modifiers as a list that does not stand alone, since a
        // parameter name may be typed instead.
        items.NonExclusive = true;
        return true;
      }

      if (context.Current.Previous != null
          && (context.Current.Previous.Node.NodeType == MessageCode.Identifier
              || context.Current.Previous.Node.NodeType == MessageCode.Value173))
        return CollectCompletions(context, GetExpressionText(context, context.Current.Previous.Node, true), items);

      if (context.Current.Previous != null
          && (context.Current.Previous.Node.NodeType == MessageCode.Value129
              || context.Current.Previous.Node.NodeType == MessageCode.QualifiedName))
      {
        context.Current = context.Current.Previous;
        return CompleteAt(context, items);
      }
      throw new Parsing.CompletionUnavailableException("");
    }

    /// <summary>
    /// Returns false without adding any items.
    /// </summary>
    internal bool CompleteNothing(SymbolContext context, IDEListItemCollection items) => false;

    /// <summary>
    /// Offers each method modifier that is not yet present and is compatible with the ones already
    /// written. For example, on a method already marked "virtual": "locked", "external" and the
    /// virtual/override/abstract group are left out; "final" is offered; "async" is offered unless
    /// the platform is Value1 or Value2. It returns false even after adding items.
    /// </summary>
    internal bool CompleteMethodModifiers(SymbolContext context, IDEListItemCollection items)
    {
      MethodNode method = context.Current.Node as MethodNode;
      // NonExclusive is set before any keyword is added, so it applies even when every modifier is
      // already present and the list stays empty.
      items.NonExclusive = true;

      if (!method.HasModifier(TokenType.Iterator) && !method.HasModifier(TokenType.Abstract) && !method.HasModifier(TokenType.External))
        items.Add(new CompletionItem2(Operator.Keyword, "iterator", ""), false);

      if (!method.HasModifier(TokenType.Unsafe))
        items.Add(new CompletionItem2(Operator.Keyword, "unsafe", ""), false);
      if (!method.HasModifier(TokenType.Reintroduce))
        items.Add(new CompletionItem2(Operator.Keyword, "reintroduce", ""), false);
      if (!method.HasModifier(TokenType.Implements))
        items.Add(new CompletionItem2(Operator.Keyword, "implements", ""), false);

      // "locked" and "async" are also withheld when the project's platform is Value1 or Value2.
      if (!method.HasModifier(TokenType.Locked) && !method.HasModifier(TokenType.Abstract)
          && !method.HasModifier(TokenType.Virtual) && !method.HasModifier(TokenType.Override)
          && method.Project.Platform != TargetPlatform.Value1 && method.Project.Platform != TargetPlatform.Value2)
        items.Add(new CompletionItem2(Operator.Keyword, "locked", ""), false);

      if (!method.HasModifier(TokenType.Virtual) && !method.HasModifier(TokenType.Abstract)
          && !method.HasModifier(TokenType.Override) && !method.HasModifier(TokenType.External)
          && !method.HasModifier(TokenType.Locked))
      {
        items.Add(new CompletionItem2(Operator.Keyword, "virtual", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "override", ""), false);
        items.Add(new CompletionItem2(Operator.Keyword, "abstract", ""), false);
      }

      if (!method.HasModifier(TokenType.Async) && !method.HasModifier(TokenType.Abstract)
          && !method.HasModifier(TokenType.External) && !method.HasModifier(TokenType.Locked)
          && method.Project.Platform != TargetPlatform.Value1 && method.Project.Platform != TargetPlatform.Value2)
        items.Add(new CompletionItem2(Operator.Keyword, "async", ""), false);

      // "final" is offered only when "virtual" or "override" is already present.
      if (!method.HasModifier(TokenType.Final) && !method.HasModifier(TokenType.Abstract) && !method.HasModifier(TokenType.External)
          && (method.HasModifier(TokenType.Virtual) || method.HasModifier(TokenType.Override)))
        items.Add(new CompletionItem2(Operator.Keyword, "final", ""), false);

      if (!method.HasModifier(TokenType.External) && !method.HasModifier(TokenType.Abstract)
          && !method.HasModifier(TokenType.Locked) && !method.HasModifier(TokenType.Virtual)
          && !method.HasModifier(TokenType.Override))
        items.Add(new CompletionItem2(Operator.Keyword, "external", ""), false);

      if (!method.HasModifier(TokenType.Empty) && !method.HasModifier(TokenType.Abstract)
          && !method.HasModifier(TokenType.External) && !method.HasModifier(TokenType.Iterator))
        items.Add(new CompletionItem2(Operator.Keyword, "empty", ""), false);

      return false;
    }

    /// <summary>
    /// Directly after "locked" only "on" is offered. Anywhere else, the previous link (if any)
    /// handles completion.
    /// </summary>
    internal bool CompleteLocked(SymbolContext context, IDEListItemCollection items)
    {
      if (context.Current.PreviousTokenType == TokenType.Locked)
        items.Add(new CompletionItem2(Operator.Keyword, "on", ""), false);
      else
      {
        if (context.Current.Previous != null)
          context.Current = context.Current.Previous;
        return CompleteAt(context, items);
      }
      return false;
    }

    /// <summary>
    /// Completes inside a property or indexer declaration according to the previous syntax node.
    /// The branches are checked in order and the first match wins. Directly after the "property"
    /// keyword it lists overridable properties from the scope. Other positions yield visibility,
    /// "read"/"write", type names, or the declaration's modifier keywords.
    /// </summary>
    internal bool CompleteProperty(SymbolContext context, IDEListItemCollection items)
    {
      if (context.Current.Previous != null)
      {
        SyntaxNode previous = context.Current.Previous.Node;
        if (previous.NodeType == MessageCode.Keyword && previous.Token.Kind == TokenType.Property)
        {
          // Override suggestions are made only for properties without parameters and only when a
          // scope exists; otherwise completion is unavailable.
          if ((context.Current.Node as IndexerDeclaration).HasParameters || context.Scope == null)
            throw new Parsing.CompletionUnavailableException("");

          MethodList members = new MethodList();
          List<PropertyAccessors> properties = new List<PropertyAccessors>();
          // Gathers the scope's members with the Virtual lookup flag. Accessor methods are then
          // paired into properties by name.
          CollectMembers(context.Scope, members, LookupFlags.Virtual, true, false);

          PropertyAccessors property;
          for (int i = 0; i < members.Count; i++)
          {
            Member member = members.GetMember(i);
            // The first four characters are dropped as the accessor prefix, so "GET_COUNT" and
            // "SET_COUNT" both give "COUNT". Each member name must be at least four characters
            // long.
            string name = ((MethodMember)member).Name.Substring(4);
            property = null;
            // A linear search for a group with the same name that also Matches this member. The
            // loop resets property to null on each miss, so it is non-null only after a break.
            for (int j = 0; j < properties.Count; j++)
            {
              property = properties[j];
              if (property.Name == name && property.Matches(member))
                break;
              property = null;
            }

            // A member that matches no group starts a new one; either way it is stored on its group
            // as getter or setter.
            if (property == null)
            {
              property = new PropertyAccessors();
              properties.Add(property);
              property.Name = name;
            }
            // The prefix test is ordinal and exact, so only names starting with upper-case "GET_"
            // become getters. Every other name is stored as a setter.
            if (((MethodMember)member).Name.StartsWith("GET_", StringComparison.InvariantCulture))
              property.Getter = member;
            else
              property.Setter = member;
          }

          // Each group becomes one entry. Final properties get only ";". Read-only and read-write
          // properties get "; override;" appended and differ only in their Operator kind.
          for (int i = 0; i < properties.Count; i++)
          {
            property = properties[i];
            if (property.IsFinal())
              items.Add(new CompletionItem2(Operator.Property, property.Format(this, context) + ";", ""), false);
            else if (property.IsReadOnly())
              items.Add(new CompletionItem2(Operator.ReadOnlyProperty, property.Format(this, context) + "; override;", ""), false);
            else
              items.Add(new CompletionItem2(Operator.Value102, property.Format(this, context) + "; override;", ""), false);
          }
          return true;
        }

        if (previous.NodeType == MessageCode.Value137)
          throw new Parsing.CompletionUnavailableException("");
        if (previous.NodeType == MessageCode.Bracket)
          throw new Parsing.CompletionUnavailableException("");
        if (previous.NodeType == MessageCode.Identifier)
          return CollectCompletions(context, GetTypeName(context, previous), items);

        // After a Value173 node, both visibility and accessor keywords may follow.
        if (previous.NodeType == MessageCode.Value173)
        {
          items.Add(new CompletionItem2(Operator.Keyword, "assembly", ""), false);
          items.Add(new CompletionItem2(Operator.Keyword, "public", ""), false);
          items.Add(new CompletionItem2(Operator.Keyword, "private", ""), false);
          items.Add(new CompletionItem2(Operator.Keyword, "protected", ""), false);
          items.Add(new CompletionItem2(Operator.Keyword, "read", ""), false);
          items.Add(new CompletionItem2(Operator.Keyword, "write", ""), false);
          return true;
        }

        if (previous.NodeType == MessageCode.Expression && previous.PrevSibling(true) != null
            && previous.PrevSibling(true).NodeType == MessageCode.Value173)
        {
          items.Add(new CompletionItem2(Operator.Keyword, "read", ""), false);
          items.Add(new CompletionItem2(Operator.Keyword, "write", ""), false);
          return true;
        }

        ChainLink saved;
        // After a "read" keyword, or a Value129 node whose preceding sibling is the read token, it
        // offers visibility and "write". Only the keyword case goes on to add completions from the
        // previous link and read completions for the declaration; the Value129 case keeps these
        // keywords and continues to the checks below.
        if ((previous.NodeType == MessageCode.Keyword && previous.Token.Kind == TokenType.Read)
            || (previous.NodeType == MessageCode.Value129 && previous.PrevSibling(true) != null
                && previous.PrevSibling(true).Token.Kind == TokenType.Read))
        {
          items.Add(new CompletionItem2(Operator.Keyword, "assembly", ""), false);
          items.Add(new CompletionItem2(Operator.Keyword, "public", ""), false);
          items.Add(new CompletionItem2(Operator.Keyword, "private", ""), false);
          items.Add(new CompletionItem2(Operator.Keyword, "protected", ""), false);
          items.Add(new CompletionItem2(Operator.Keyword, "write", ""), false);
          if (previous.NodeType != MessageCode.Value129)
          {
            // Current is saved and restored around CompleteAt, so AddReadCompletions receives this
            // link's IndexerDeclaration and not whatever the delegate left behind.
            saved = context.Current;
            context.Current = context.Current.Previous;
            CompleteAt(context, items);
            context.Current = saved;
            AddReadCompletions(context.Current.Node as IndexerDeclaration, items);
            return true;
          }
        }

        if (previous.NodeType == MessageCode.Expression)
        {
          items.Add(new CompletionItem2(Operator.Keyword, "write", ""), false);
          return true;
        }

        // After "write", CompleteAt runs on the current link itself. Current is then restored and
        // write completions for the declaration are added.
        if ((previous.NodeType == MessageCode.Keyword && previous.Token.Kind == TokenType.Write)
            || (previous.NodeType == MessageCode.Value129 && previous.PrevSibling(true) != null
                && previous.PrevSibling(true).Token.Kind == TokenType.Write))
        {
          saved = context.Current;
          CompleteAt(context, items);
          context.Current = saved;
          AddWriteCompletions(context.Current.Node as IndexerDeclaration, items);
          return true;
        }

        if (previous.NodeType == MessageCode.QualifiedName
            || (previous.NodeType == MessageCode.Value129 && previous.PrevSibling(true) != null
                && previous.PrevSibling(true).NodeType == MessageCode.QualifiedName))
          return CompleteAt(context, items);

        // After a semicolon or a modifier, it offers the declaration modifiers not yet present.
        // Unlike methods, "locked" here depends only on "locked" and "abstract" being absent, with
        // no platform check, and "notify" and "readonly" are also offered.
        if (previous.NodeType == MessageCode.Semicolon || previous.NodeType == MessageCode.Modifier)
        {
          IndexerDeclaration declaration = context.Current.Node as IndexerDeclaration;
          if (!declaration.HasModifier(TokenType.Reintroduce))
            items.Add(new CompletionItem2(Operator.Keyword, "reintroduce", ""), false);
          if (!declaration.HasModifier(TokenType.Implements))
            items.Add(new CompletionItem2(Operator.Keyword, "implements", ""), false);

          if (!declaration.HasModifier(TokenType.Virtual) && !declaration.HasModifier(TokenType.Abstract)
              && !declaration.HasModifier(TokenType.Override) && !declaration.HasModifier(TokenType.External)
              && !declaration.HasModifier(TokenType.Locked))
          {
            items.Add(new CompletionItem2(Operator.Keyword, "virtual", ""), false);
            items.Add(new CompletionItem2(Operator.Keyword, "override", ""), false);
            items.Add(new CompletionItem2(Operator.Keyword, "abstract", ""), false);
          }

          if (!declaration.HasModifier(TokenType.Notify))
            items.Add(new CompletionItem2(Operator.Keyword, "notify", ""), false);

          if (!declaration.HasModifier(TokenType.Locked) && !declaration.HasModifier(TokenType.Abstract))
            items.Add(new CompletionItem2(Operator.Keyword, "locked", ""), false);

          if (!declaration.HasModifier(TokenType.Final) && !declaration.HasModifier(TokenType.Abstract)
              && !declaration.HasModifier(TokenType.External)
              && (declaration.HasModifier(TokenType.Virtual) || declaration.HasModifier(TokenType.Override)))
            items.Add(new CompletionItem2(Operator.Keyword, "final", ""), false);

          if (!declaration.HasModifier(TokenType.Readonly))
            items.Add(new CompletionItem2(Operator.Keyword, "readonly", ""), false);
        }
      }
      // Also reached after the Value129-after-"read" branch, which returns false with its keywords
      // already added.
      return false;
    }

    /// <summary>
    /// A narrower property handler. After "property", a Value137 node or a bracket it throws. After
    /// an identifier it completes the type name. It offers "read"/"write" after a Value173 node and
    /// "write" after "read".
    /// </summary>
    internal bool CompletePropertyAccessors(SymbolContext context, IDEListItemCollection items)
    {
      if (context.Current.Previous != null)
      {
        SyntaxNode previous = context.Current.Previous.Node;
        if (previous.NodeType == MessageCode.Keyword && previous.Token.Kind == TokenType.Property)
          throw new Parsing.CompletionUnavailableException("");
        if (previous.NodeType == MessageCode.Value137)
          throw new Parsing.CompletionUnavailableException("");
        if (previous.NodeType == MessageCode.Bracket)
          throw new Parsing.CompletionUnavailableException("");
        if (previous.NodeType == MessageCode.Identifier)
          return CollectCompletions(context, GetTypeName(context, previous), items);

        if (previous.NodeType == MessageCode.Value173)
        {
          items.Add(new CompletionItem2(Operator.Keyword, "read", ""), false);
          items.Add(new CompletionItem2(Operator.Keyword, "write", ""), false);
          return true;
        }

        if (previous.NodeType == MessageCode.Keyword && previous.Token.Kind == TokenType.Read)
        {
          items.Add(new CompletionItem2(Operator.Keyword, "write", ""), false);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Completes a type expression. It first handles built-in generic type names and angle brackets
    /// when the node has an empty Errors list. Then it handles a cursor right after a dot.
    /// Otherwise it completes the expression at the cursor.
    /// </summary>
    internal bool CompleteTypeExpression(SymbolContext context, IDEListItemCollection items)
    {
      SyntaxNode node = context.Current.Node;
      // The built-in checks run only when Errors exists and is empty; a null Errors list skips
      // this block.
      if (node.Errors != null && node.Errors.Count == 0)
      {
        if (node.ChildCount != 0 && context.CursorNode != null)
        {
          if (context.CursorNode.NodeType == MessageCode.BuiltinType)
          {
            string name = CoreModel.Helpers.ToUpperFast(context.CursorNode.GetString(false));
            // Compares upper-cased names. ARRAY and SEQUENCE take "of". QUERYABLE and PARALLEL
            // take "of" or "sequence". The method returns false after any built-in type.
            if (name == "ARRAY" || name == "SEQUENCE")
              items.Add(new CompletionItem2(Operator.Keyword, "of", ""), false);
            else if (name == "QUERYABLE" || name == "PARALLEL")
            {
              items.Add(new CompletionItem2(Operator.Keyword, "of", ""), false);
              items.Add(new CompletionItem2(Operator.Keyword, "sequence", ""), false);
            }
            return false;
          }

          if (context.CursorNode.NodeType == MessageCode.AngleBracket)
            return false;
        }
      }

      if (context.CursorNode.NodeType == MessageCode.QualifiedName && context.CursorNode.Token.Kind == TokenType.Dot)
      {
        SourcePosition start = context.CursorNode.GetStartPoint();
        SourcePosition cursor = context.CursorPosition;
        // The cursor must be on the dot's line, one column past it. For example, a dot starting at
        // column 10 needs the cursor at column 11. In that case the text before the dot is
        // completed as a member target.
        if (cursor.Line == start.Line && start.Column + 1 == cursor.Column)
        {
          items.FollowsDot = true;
          SyntaxNode target = context.CursorNode.PrevSibling(true);
          // A parse node in front of the dot is replaced by its first child, so the expression
          // text comes from the leading part of that node.
          if (target is ParseNode && target.ChildCount > 0)
            target = target[0];
          return CollectCompletions(context, GetExpressionText(context, target, false), items);
        }
      }

      // For member access the FollowsDot flag is set without the column check used above.
      if (context.CursorNode.NodeType == MessageCode.MemberAccess)
        items.FollowsDot = true;
      return CollectCompletions(context, GetExpressionText(context, context.CursorNode, true), items);
    }

    /// <summary>
    /// Inside an assignment it throws after a keyword or when the previous node is the assignment's
    /// Target. After an identifier it completes that expression. Otherwise it returns false.
    /// </summary>
    internal bool CompleteAssignment(SymbolContext context, IDEListItemCollection items)
    {
      if (context.Current.Previous != null)
      {
        if (context.Current.Previous.Node.NodeType == MessageCode.Keyword
            || ReferenceEquals(context.Current.Previous.Node, (context.Current.Node as AssignmentNode).Target))
          throw new Parsing.CompletionUnavailableException("");
        if (context.Current.Previous.Node.NodeType == MessageCode.Identifier)
          return CollectCompletions(context, GetExpressionText(context, context.Current.Previous.Node, true), items);
      }
      return false;
    }
  }
}
