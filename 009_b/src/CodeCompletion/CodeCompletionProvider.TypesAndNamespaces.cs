/*
 * Builds the type and namespace entries of a completion list and keeps a registry of named types
 * that feeds it. AddType and RemoveType change typesByName while holding the monitor on docCache,
 * and GetNamespaceChildren also takes that monitor. CollectCompletions is the main path. It
 * upper-cases the typed reference, reads it relative to the document's namespace when that gives a
 * known namespace, and adds child namespaces through AddNamespaceCompletions. It then adds
 * registered types, loaded assembly types, type-constructor phrases, the expected type, generic
 * parameters in scope and accessible nested types. GetReferenceBefore and GetQualifiedName rebuild
 * dotted names from syntax nodes, and FormatMemberSignature renders a parameter list and result
 * type as text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using CoreModel;

namespace CodeCompletion
{
  public partial class CodeCompletionProvider : OverloadResolver
  {
    /// <summary>
    /// Takes the monitor of docCache, which also guards typesByName here. Each call must be paired
    /// with ExitLock on the same thread, as the try/finally blocks below do. Monitor is re-entrant,
    /// so a thread that already holds it can call this again.
    /// </summary>
    internal void EnterLock() => System.Threading.Monitor.Enter((object) docCache);

    internal void ExitLock() => System.Threading.Monitor.Exit((object) docCache);

    /// <summary>
    /// Removes the registry entry under the given key while holding the lock. A null key removes
    /// nothing, and the finally block still releases the lock on that early return.
    /// </summary>
    internal void RemoveType(string key)
    {
      this.EnterLock();
      try
      {
        if (key == null)
          return;
        this.typesByName.Remove(key);
      }
      finally
      {
        this.ExitLock();
      }
    }

    /// <summary>
    /// Uses the type's FullName as the key, which AddType also uses, so a null type ends as a no-op
    /// removal.
    /// </summary>
    internal void RemoveType(TypeReference type)
    {
      string key;
      if (type != null)
        key = type.FullName;
      else
        key = null;
      this.RemoveType(key);
    }

    /// <summary>
    /// Inserts the type under its FullName or replaces the entry already stored under that name, so
    /// the last type added for a name wins. A null type throws inside the try, and the finally
    /// block still releases the lock.
    /// </summary>
    internal void AddType(TypeReference type)
    {
      this.EnterLock();
      try
      {
        string key = type.FullName;
        if (this.typesByName.ContainsKey(key))
          this.typesByName[key] = type;
        else
          this.typesByName.Add(key, type);
      }
      finally
      {
        this.ExitLock();
      }
    }

    /// <summary>
    /// Walks backwards over siblings to rebuild the dotted text typed before the link node. Each ᄭ
    /// node prepends its token text, each 㽵 node prepends a dot, and the first other code node ends
    /// the walk. Example: sibling nodes ᄭ "A", 㽵 and ᄭ "B" before the cursor give "A.B".
    /// </summary>
    internal string GetReferenceBefore(SymbolContext context, ParseTree.SyntaxNode node)
    {
      string text = "";
      // For a Value137 node the walk starts from its last child, so the children of the group are
      // read rather than the group node itself.
      if (node != null && node.NodeType == ParseTree.MessageCode.Value137 && node.ChildCount > 0)
        node = node[node.ChildCount - 1];
      for (; node != null; node = node.PrevSibling(true))
      {
        // Siblings that start after the current link node are skipped. If the skipping runs out of
        // siblings, the text built so far is returned.
        while (node.GetStartPoint() > context.CurrentLinkNode.GetStartPoint())
        {
          node = node.PrevSibling(true);
          if (node == null)
            break;
        }
        if (node == null)
          break;
        switch (node.NodeType)
        {
          case ParseTree.MessageCode.㽵:
            text = "." + text;
            break;
          case ParseTree.MessageCode.ᄭ:
            text = node.Token.Text + text;
            break;
          default:
            // Nodes that are not code nodes are passed over without ending the walk.
            if (node.IsCodeNode)
              return text;
            break;
        }
      }
      return text;
    }

    /// <summary>
    /// Builds a dotted name from the children of a declaring node. With searchUp it first climbs to
    /// the nearest ancestor of kind Value173, ᄲ, 㽼 or 㽽, and returns "" if there is none. The walk
    /// stops right after the start node is reached, so a start node among the children gives only
    /// the part of the name up to and including it.
    /// </summary>
    internal string GetQualifiedName(SymbolContext context, ParseTree.SyntaxNode node, bool searchUp = true)
    {
      ParseTree.SyntaxNode start = node;
      if (searchUp)
      {
        for (; node != null; node = node.Parent)
        {
          if (node.NodeType == ParseTree.MessageCode.Value173 || node.NodeType == ParseTree.MessageCode.ᄲ || node.NodeType == ParseTree.MessageCode.㽼 || node.NodeType == ParseTree.MessageCode.㽽)
            break;
        }
      }
      if (node == null)
        return "";
      string text = "";
      for (int i = 0; i < node.ChildCount; ++i)
      {
        ParseTree.SyntaxNode child = node[i];
        switch (child.NodeType)
        {
          // Value137 children are flattened one level, and the start node may also be found among
          // their children.
          case ParseTree.MessageCode.Value137:
            for (int k = 0; k < child.ChildCount; ++k)
            {
              switch (child[k].NodeType)
              {
                case ParseTree.MessageCode.ᄭ:
                  text += child[k].Token.Text;
                  break;
                case ParseTree.MessageCode.㽵:
                  text = text + ".";
                  break;
              }
              if (start == child[k])
                return text;
            }
            break;
          case ParseTree.MessageCode.ᄭ:
            text += ((ParseTree.Identifier) child).Token.Text;
            break;
          case ParseTree.MessageCode.㽵:
            text = text + ".";
            break;
          case ParseTree.MessageCode.㽽:
            // A 㽽 child adds a backtick and its generic argument count in invariant digits. For
            // example, "List" followed by one argument gives "List`1", the same form the registry
            // keys and shown names use.
            int count = ((ParseTree.GenericArgumentsNode) child).Units.Count;
            text = text + "`" + count.ToString(NumberFormatInfo.InvariantInfo);
            break;
          // ᄝ children are skipped without ending the name.
          case ParseTree.MessageCode.ᄝ:
            break;
          default:
            if (child.IsCodeNode)
              return text;
            break;
        }
        if (start == child)
          break;
      }
      return text;
    }

    /// <summary>
    /// Names are compared exactly, so callers pass the upper-case form. The assembly loader is
    /// asked first, then the namespaces in namespaceKeys, then the three fixed root names below.
    /// </summary>
    internal bool IsKnownNamespace(string name)
    {
      if (this.assemblyLoader.IsKnownNamespace(name) || this.namespaceKeys.Contains(name))
        return true;
      return (name == "BRANOMEX" || name == "BRANOMEX.PRIRARA" || name == "BRANOMEX.PRIRARA.SYSTEM");
    }

    /// <summary>
    /// Adds one completion item per namespace one level below prefix, gathered from the assembly
    /// loader and from namespaceKeys without duplicates. A trailing dot on prefix is ignored.
    /// </summary>
    internal void AddNamespaceCompletions(string prefix, BranoMex.Prirara.CodeModel.IDEListItemCollection result)
    {
      List<string> names = new List<string>();
      if (prefix.EndsWith(".", StringComparison.Ordinal))
        prefix = prefix.Substring(0, prefix.Length - 1);
      this.assemblyLoader.AddNamespaces(prefix, 0, names);
      int length = prefix.Length;
      // An empty prefix keeps only top-level names (those without a dot), converted to their
      // display spelling, and the fixed root name is added if it is missing.
      if (prefix.Length == 0)
      {
        for (int i = names.Count - 1; i >= 0; --i)
        {
          if (names[i].IndexOf('.') >= 0)
            names.RemoveAt(i);
          else
            names[i] = this.assemblyLoader.GetNamespaceSpelling(names[i]);
        }
        if (!names.Contains("BranoMex"))
          names.Add("BranoMex");
      }
      else
      {
        for (int i = names.Count - 1; i >= 0; --i)
        {
          // Keeps names exactly one level deeper than prefix and turns each into its display
          // spelling without "prefix.". Example: for prefix "SYS" (length 3), "SYS.IO" has its
          // last dot at 3 and becomes "IO". "SYS.IO.X" has its last dot at 6 and is dropped, and
          // "SYS" itself is too short and is dropped.
          if (names[i].LastIndexOf('.') > length || names[i].Length <= length)
            names.RemoveAt(i);
          else
            names[i] = this.assemblyLoader.GetNamespaceSpelling(names[i]).Substring(prefix.Length + 1);
        }
        // For these two parents a fixed child name is added when no source supplied it.
        if (prefix == "BRANOMEX" && !names.Contains("Prirara"))
          names.Add("Prirara");
        else if (prefix == "BranoMex.Prirara" && !names.Contains("System"))
          names.Add("System");
      }
      // From here on prefix carries its trailing dot, or is null for the top level, so the checks
      // below can test StartsWith directly.
      if (prefix.Length > 0)
        prefix += ".";
      else
        prefix = null;
      // namespaceKeys and namespaceNames are read at the same index, so the two lists must stay parallel and equal in
      // length. The match is made on the namespaceKeys entry but the namespaceNames entry is the one shown.
      for (int i = 0; i < this.namespaceKeys.Count; ++i)
      {
        string name = this.namespaceKeys[i];
        if (prefix == null)
        {
          if (name.IndexOf('.') < 0)
          {
            name = this.namespaceNames[i];
            if (!names.Contains(name))
              names.Add(name);
          }
        }
        else if (name.StartsWith(prefix, StringComparison.Ordinal) && name.LastIndexOf('.') <= length && name.Length > length)
        {
          name = this.namespaceNames[i];
          // The namespaceNames entry is cut by the length of the namespaceKeys prefix, which assumes the two spellings have
          // equal length.
          name = name.Substring(prefix.Length);
          if (!names.Contains(name))
            names.Add(name);
        }
      }
      // Each name gets its documentation text from GetDocText and is added with the Value90
      // operator.
      for (int i = 0; i < names.Count; ++i)
        result.Add(new ParseTree.CompletionItem2(ParseTree.Operator.Value90, names[i], this.GetDocText(names[i])), false);
    }

    /// <summary>
    /// Fills result with the namespaces and types that can follow referenceSoFar, and returns
    /// whether result holds any item at all, counting items that were there before the call. The
    /// passed context is changed: ExpectedType is cleared once that type has been listed from the
    /// registry.
    /// </summary>
    internal bool CollectCompletions(SymbolContext context, string referenceSoFar, BranoMex.Prirara.CodeModel.IDEListItemCollection result)
    {
      TypeListMode attributeMode = default(TypeListMode);
      CompletionBuilder builder = new CompletionBuilder();
      builder.aReferenceSoFar = referenceSoFar;
      builder.aContext = context;
      builder.aResult = result;
      builder.owner = this;
      // Inside the attribute-related construct, only types from the same document are offered, and
      // assembly types and keywords are skipped further down.
      if (builder.aContext.ContextNode != null && builder.aContext.ContextNode.IsNodeUnderType(ParseTree.MessageCode.ᄲ))
        attributeMode = TypeListMode.䎡;
      // lStripAttribute is set when the parent node type is Value109; later it lets type names
      // lose their "Attribute" suffix.
      builder.lStripAttribute = builder.aContext.Current != null && builder.aContext.Current.ParentNodeType == ParseTree.MessageCode.Value109;
      builder.aReferenceSoFar = CoreModel.Helpers.ToUpperFast(builder.aReferenceSoFar);
      // lDot holds the length of the full upper-case reference. Registry keys may have a dot only
      // at or before this position.
      builder.lDot = builder.aReferenceSoFar.Length;
      string parentName = null;
      // With nothing typed, the children of the document's own namespace are offered here, and the
      // top-level names are added again by the call after this block.
      if (builder.aReferenceSoFar.Length == 0 && (builder.aContext.Document.UpperNamespace ?? "").Length > 0)
      {
        this.AddNamespaceCompletions(builder.aContext.Document.UpperNamespace, builder.aResult);
      }
      else
      {
        // parentName is the reference without its last segment, or the whole reference if it has
        // no dot. Example: namespace "APP" and reference "UI.F" give parentName "UI". If "APP.UI"
        // is known, the reference becomes "APP.UI.F" and lDot becomes 8.
        if (builder.aReferenceSoFar.IndexOf('.') == -1)
          parentName = builder.aReferenceSoFar;
        else
          parentName = builder.aReferenceSoFar.Substring(0, builder.aReferenceSoFar.LastIndexOf('.'));
        if (this.IsKnownNamespace(builder.aContext.Document.UpperNamespace + "." + parentName))
        {
          builder.aReferenceSoFar = builder.aContext.Document.UpperNamespace + "." + builder.aReferenceSoFar;
          builder.lDot = builder.aReferenceSoFar.Length;
        }
      }
      if (builder.aReferenceSoFar.Length > 0)
        builder.aResult.ScopeString = "Namespace:" + builder.aReferenceSoFar;
      this.AddNamespaceCompletions(builder.aReferenceSoFar, builder.aResult);
      string text;
      TypeReference type;
      ParseTree.CompletionItem item;
      if (this.typesByName != null)
      {
        foreach (KeyValuePair<string, TypeReference> keyValuePair in this.typesByName)
        {
          text = keyValuePair.Key;
          string qualifier = null;
          type = keyValuePair.Value;
          // The registry also holds the types made on the way without a name of their own (array
          // and pointer types under a generated key); they are no entries of the list.
          if (type.IsExternal || type.Name == null)
            continue;
          // Bit 1 of Options drops the scope type itself from the list.
          if (type == builder.aContext.Scope && (1 & (int) builder.aContext.Options) != 0)
            continue;
          if (attributeMode == TypeListMode.䎡 && type.Document != builder.aContext.Document)
            continue;
          if (builder.aReferenceSoFar.Length == 0)
          {
            // Unqualified listing: a type in a namespace the document cannot see without
            // qualification is skipped. When allowUnqualified is set it is kept instead, and a
            // qualifier is shown with it. InImplementation picks which part of the document is
            // checked.
            if (text.LastIndexOf('.') != -1 && !builder.aContext.Document.SeesTypeUnqualified(!builder.aContext.InImplementation, text))
            {
              if (this.allowUnqualified)
                qualifier = "";
              else
                continue;
            }
          }
          else if (!text.StartsWith(builder.aReferenceSoFar, StringComparison.InvariantCulture) || text.LastIndexOf('.') > builder.lDot)
            continue;
          if (!SymbolContext.IsTypeAccessible(builder.aContext.Scope, builder.aContext.Document, type))
            continue;
          // The key is upper case, so the displayed text is taken again from ShownName; from here
          // on it is cut by the same lengths as the key.
          text = ShownName(type);
          if (builder.aReferenceSoFar.Length == 0)
          {
            int dot = text.LastIndexOf('.');
            if (dot != -1)
            {
              if (qualifier != null)
                qualifier = text.Substring(0, dot);
              text = text.Substring(dot + 1);
            }
          }
          else
            text = text.Substring(builder.aReferenceSoFar.Length);
          // A generic name such as "Map`2" is shown as "Map<K,V>" using the shown names of the
          // type's own generic parameters.
          if (text.IndexOf('`') >= 0)
          {
            text = text.Substring(0, text.IndexOf('`')) + "<";
            for (int i = 0; i < type.GenericParameterCount; ++i)
            {
              if (i != 0)
                text += ",";
              text += ShownName((TypeReference) type.GetGenericParameter(i));
            }
            text += ">";
          }
          else if (builder.lStripAttribute && text.EndsWith("Attribute", StringComparison.OrdinalIgnoreCase) && text.Length > 9 && type.IsAttribute)
            text = text.Substring(0, text.Length - 9);
          SourceTypeBase candidate = type as SourceTypeBase;
          // Source types marked outdated are left out of the list.
          if (candidate != null && candidate.IsOutdated)
            continue;
          // The item kind is chosen by the first test that matches, in this order: enum, value
          // type, interface, and anything else.
          if (type.IsEnum)
            item = new ParseTree.TyperefMessage(ParseTree.Operator.Value18, text, this, type);
          else if (type.IsValueType)
            item = new ParseTree.TyperefMessage(ParseTree.Operator.Value108, text, this, type);
          else if (type.IsInterface)
            item = new ParseTree.TyperefMessage(ParseTree.Operator.Value48, text, this, type);
          else
            item = new ParseTree.TyperefMessage(ParseTree.Operator.Value0, text, this, type);
          // Only the first matching item becomes the default. Clearing ExpectedType keeps the
          // block after the registry loop from adding the same type a second time.
          if (builder.aContext.ExpectedType != null && type == builder.aContext.ExpectedType)
          {
            if (builder.aResult.DefaultItem == null)
              builder.aResult.DefaultItem = item;
            builder.aContext.ExpectedType = null;
          }
          // An item offered with a qualifier inserts under its full name but is displayed as "Name
          // (Namespace)".
          if (qualifier != null)
          {
            item.FullName = qualifier + "." + item.Name;
            item.Name = item.Name + " (" + qualifier + ")";
          }
          builder.aResult.Add(item, false);
          item.Symbol = type;
          item.InsertText = ShownName(type);
        }
      }
      // Assembly types and the type-constructor phrases are left out in attribute mode. The
      // phrases are offered only when nothing has been typed yet.
      if (attributeMode == default(TypeListMode))
      {
        this.assemblyLoader.AddLoadedTypes(new CoreModel.CompletionItemAdder(builder.AddCompletionItem), null);
        if ((builder.aReferenceSoFar ?? "").Length == 0)
        {
          builder.aResult.Add(new ParseTree.CompletionItem2(ParseTree.Operator.㻔, "array of", BranoMex.Prirara.Compiler.Properties.Resources.__n0914e813ce02d1bdd74b69e2), false);
          builder.aResult.Add(new ParseTree.CompletionItem2(ParseTree.Operator.㻔, "array[", BranoMex.Prirara.Compiler.Properties.Resources.ᧉ), false);
          builder.aResult.Add(new ParseTree.CompletionItem2(ParseTree.Operator.㻔, "sequence", BranoMex.Prirara.Compiler.Properties.Resources.__n81b4e79f44288b0cdecc9b91), false);
          builder.aResult.Add(new ParseTree.CompletionItem2(ParseTree.Operator.㻔, "parallel", BranoMex.Prirara.Compiler.Properties.Resources.__ndf38b468a83e4ac67206bb8e), false);
          builder.aResult.Add(new ParseTree.CompletionItem2(ParseTree.Operator.㻔, "queryable", BranoMex.Prirara.Compiler.Properties.Resources.__n7fa1233f4f84f10caebaa277), false);
          builder.aResult.Add(new ParseTree.CompletionItem2(ParseTree.Operator.㻔, "nullable", BranoMex.Prirara.Compiler.Properties.Resources.__nbe954ed05e3c139dffdfd868), false);
          builder.aResult.Add(new ParseTree.CompletionItem2(ParseTree.Operator.㻔, "future", BranoMex.Prirara.Compiler.Properties.Resources.ᧈ), false);
          builder.aResult.Add(new ParseTree.CompletionItem2(ParseTree.Operator.㻔, "sequence of", BranoMex.Prirara.Compiler.Properties.Resources.__n81b4e79f44288b0cdecc9b91), false);
          builder.aResult.Add(new ParseTree.CompletionItem2(ParseTree.Operator.㻔, "parallel sequence of", BranoMex.Prirara.Compiler.Properties.Resources.__ndf38b468a83e4ac67206bb8e), false);
          builder.aResult.Add(new ParseTree.CompletionItem2(ParseTree.Operator.㻔, "queryable sequence of", BranoMex.Prirara.Compiler.Properties.Resources.__n7fa1233f4f84f10caebaa277), false);
        }
      }
      // An expected type that the registry loop did not list is added here, formatted for the
      // context, and it becomes the default item if none was chosen.
      if (builder.aContext.ExpectedType != null)
      {
        type = builder.aContext.ExpectedType;
        text = this.FormatContextTypeName(builder.aContext, type);
        if (type.IsEnum)
          item = new ParseTree.TyperefMessage(ParseTree.Operator.Value18, text, this, type);
        else if (type.IsValueType)
          item = new ParseTree.TyperefMessage(ParseTree.Operator.Value108, text, this, type);
        else if (type.IsInterface)
          item = new ParseTree.TyperefMessage(ParseTree.Operator.Value48, text, this, type);
        else
          item = new ParseTree.TyperefMessage(ParseTree.Operator.Value0, text, this, type);
        builder.aResult.Add(item, false);
        item.Symbol = type;
        if (builder.aResult.DefaultItem == null)
          builder.aResult.DefaultItem = item;
      }
      TypeReference current = null;
      // With nothing typed, generic parameters in scope are offered: first those of the scope
      // type, then those of the member. If the member has none, the names are read from the
      // generic argument list of the enclosing Value154 method node, which carry no documentation.
      if (builder.aReferenceSoFar.Length == 0)
      {
        current = builder.aContext.Scope;
        if (builder.aContext.Scope != null && builder.aContext.Scope.GenericParameterCount > 0)
        {
          for (int i = 0; i < builder.aContext.Scope.GenericParameterCount; ++i)
          {
            type = builder.aContext.Scope.GetGenericParameter(i);
            builder.aResult.Add(new ParseTree.TyperefMessage(ParseTree.Operator.ᵾ, ShownName(type), this, type), false);
          }
        }
        if (builder.aContext.Member != null && builder.aContext.Member.GenericParameterCount > 0)
        {
          for (int i = 0; i < builder.aContext.Member.GenericParameterCount; ++i)
          {
            type = builder.aContext.Member.GetGenericParameter(i);
            builder.aResult.Add(new ParseTree.TyperefMessage(ParseTree.Operator.ᵾ, ShownName(type), this, type), false);
          }
        }
        else
        {
          ParseTree.MethodNode method = builder.aContext.ContextNode.FindEnclosing(ParseTree.MessageCode.Value154) as ParseTree.MethodNode;
          ParseTree.MethodHeaderNode header = method == null ? null : method.Header;
          ParseTree.TypeParameterList genericArgs = header == null ? null : header.GenericArgs;
          if (genericArgs != null)
          {
            for (int i = 0; i < genericArgs.Items.Count; ++i)
              builder.aResult.Add(new ParseTree.CompletionItem2(ParseTree.Operator.ᵾ, genericArgs.Items[i], ""), false);
          }
        }
      }
      else
      {
        if (builder.aReferenceSoFar.EndsWith(".", StringComparison.Ordinal))
          builder.aReferenceSoFar = builder.aReferenceSoFar.Substring(0, builder.aReferenceSoFar.Length - 1);
        // With a typed reference, its trailing dot is dropped and the reference is resolved as a
        // type, so that the type's nested types can be listed below.
        current = this.FindType((CoreModel.MethodSymbol) builder.aContext.Member, builder.aContext.Scope, builder.aContext.Document, builder.aReferenceSoFar);
      }
      // The outer loop climbs through the enclosing types (NestedIn), and the inner loop climbs
      // through each one's ParentType chain. A nested type is listed if it is accessible from the
      // scope or is declared directly in the scope.
      TypeReference outer = current;
      while (outer != null)
      {
        current = outer;
        while (current != null)
        {
          TypeReference[] nestedTypes = current.GetNestedClasses();
          if (nestedTypes != null)
          {
            foreach (TypeReference nested in nestedTypes)
            {
              if (CoreModel.Helpers.IsAccessible(nested.NestedAccess, SymbolContext.GetAccessLevel(builder.aContext.Scope, builder.aContext.Document, nested)) || nested.NestedIn == builder.aContext.Scope)
              {
                // A nested type is listed by its own name (its NameWithCase is its full name).
                text = ShownName(nested);
                text = text.Substring(text.LastIndexOf('.') + 1);
                if (text.IndexOf('`') >= 0)
                {
                  text = text.Substring(0, text.IndexOf('`')) + "<";
                  // Only the generic parameters the nested type adds beyond those of current are
                  // shown. Example: a container with 1 parameter and a nested type with 2 in total
                  // shows only parameter index 1.
                  for (int i = 0; i < nested.GenericParameterCount - current.GenericParameterCount; ++i)
                  {
                    if (i != 0)
                      text += ",";
                    text += ShownName((TypeReference) nested.GetGenericParameter(current.GenericParameterCount + i));
                  }
                  text += ">";
                }
                if (nested.IsEnum)
                  builder.aResult.Add(new ParseTree.TyperefMessage(ParseTree.Operator.Value18, text, this, nested), false);
                else if (nested.IsValueType)
                  builder.aResult.Add(new ParseTree.TyperefMessage(ParseTree.Operator.Value108, text, this, nested), false);
                else if (nested.IsInterface)
                  builder.aResult.Add(new ParseTree.TyperefMessage(ParseTree.Operator.Value48, text, this, nested), false);
                else
                  builder.aResult.Add(new ParseTree.TyperefMessage(ParseTree.Operator.Value0, text, this, nested), false);
              }
            }
          }
          current = current.ParentType;
        }
        outer = outer.NestedIn;
      }
      return builder.aResult.Count != 0;
    }

    /// <summary>
    /// Climbs from node through its parents, starting with node itself, so a loop statement node
    /// answers true for itself.
    /// </summary>
    internal bool IsInsideSpecialStatement(ParseTree.SyntaxNode node)
    {
      while (node != null)
      {
        switch (node.NodeType)
        {
          case ParseTree.MessageCode.Value169:
            // The four loop statements count. Reaching either of the two boundary node
            // kinds stops the upward search with false.
            switch (((ParseTree.Statement) node).Keyword)
            {
              case Tokens.TokenKind.For:
              case Tokens.TokenKind.While:
              case Tokens.TokenKind.Repeat:
              case Tokens.TokenKind.Loop:
                return true;
              default:
                break;
            }
            // A Value169 statement with any other keyword does not end the climb.
            break;
          case ParseTree.MessageCode.Value151:
          case ParseTree.MessageCode.Value158:
            return false;
        }
        node = node.Parent;
      }
      return false;
    }

    /// <summary>
    /// Returns the display names one level below prefix, using the same filtering as
    /// AddNamespaceCompletions, while holding the docCache monitor. It adds no fixed root or child
    /// names.
    /// </summary>
    public string[] GetNamespaceChildren(string prefix)
    {
      List<string> names = new List<string>();
      this.EnterLock();
      try
      {
        if (prefix.EndsWith(".", StringComparison.Ordinal))
          prefix = prefix.Substring(0, prefix.Length - 1);
        this.assemblyLoader.AddNamespaces(prefix, 0, names);
        int length = prefix.Length;
        if (length == 0)
        {
          for (int i = names.Count - 1; i >= 0; --i)
          {
            if (names[i].IndexOf('.') >= 0)
              names.RemoveAt(i);
            else
              names[i] = this.assemblyLoader.GetNamespaceSpelling(names[i]);
          }
        }
        else
        {
          for (int i = names.Count - 1; i >= 0; --i)
          {
            if (names[i].LastIndexOf('.') > length || names[i].Length <= length)
              names.RemoveAt(i);
            else
              names[i] = this.assemblyLoader.GetNamespaceSpelling(names[i]).Substring(prefix.Length + 1);
          }
        }
        if (prefix.Length > 0)
          prefix += ".";
        else
          prefix = null;
        for (int i = 0; i < this.namespaceKeys.Count; ++i)
        {
          string name = this.namespaceKeys[i];
          if (prefix == null)
          {
            if (name.IndexOf('.') < 0)
            {
              name = this.namespaceNames[i];
              if (!names.Contains(name))
                names.Add(name);
            }
          }
          else if (name.StartsWith(prefix, StringComparison.InvariantCulture) && name.LastIndexOf('.') <= length && name.Length > length)
          {
            name = this.namespaceNames[i];
            name = name.Substring(prefix.Length);
            if (!names.Contains(name))
              names.Add(name);
          }
        }
        return names.ToArray();
      }
      finally
      {
        this.ExitLock();
      }
    }

    /// <summary>
    /// Returns every registry entry whose upper-case namespace equals the given name exactly.
    /// Deeper namespaces are not included, and unlike CollectCompletions, external and nameless
    /// entries are not filtered out.
    /// </summary>
    public List<TypeReference> GetTypesInNamespace(string namespaceName)
    {
      List<TypeReference> types;
      string text = CoreModel.Helpers.ToUpperFast(namespaceName);
      types = new List<TypeReference>();
      if (this.typesByName != null)
      {
        foreach (KeyValuePair<string, TypeReference> keyValuePair in this.typesByName)
        {
          TypeReference type = keyValuePair.Value;
          if (text == type.NamespaceUp)
            types.Add(type);
        }
      }
      return types;
    }

    /// <summary>
    /// Renders a signature such as "(x, y: Integer; var s: String): Boolean", with the name in
    /// front when includeName is set and the member kind is not _variable. Identifiers that match a
    /// keyword are escaped with "&amp;". The parentheses are left out when there are no parameters,
    /// and the result part is left out when there is no result type.
    /// </summary>
    public string FormatMemberSignature(SymbolContext context, TypeReference type, CoreModel.MethodSymbol member, bool includeName = false)
    {
      StringBuilder builder = new StringBuilder();
      string text;
      if (includeName && member.OwnerKind != CoreModel.MemberKind._variable)
      {
        text = member.Name;
        if (ParseTree.KeywordRegistry.Keywords.ContainsKey(CoreModel.Helpers.ToUpperFast(text)))
          text = "&" + text;
        builder.Append(text);
      }
      if (((CoreModel.MethodSymbol) member).ParameterCount > 0)
      {
        builder.Append('(');
        for (int i = 0; i < ((CoreModel.MethodSymbol) member).ParameterCount; ++i)
        {
          if (i != 0)
            builder.Append("; ");
          CoreModel.ParameterSymbol parameter = ((CoreModel.MethodSymbol) member).GetParameter(i);
          text = parameter.Name;
          if (ParseTree.KeywordRegistry.Keywords.ContainsKey(CoreModel.Helpers.ToUpperFast(text)))
            text = "&" + text;
          // Following parameters with the same type, modifier and params flag are merged into one
          // group that shares a single type, for example "x, y: Integer". i moves past each merged
          // parameter.
          while (i + 1 < ((CoreModel.MethodSymbol) member).ParameterCount && OverloadResolver.Compare(((CoreModel.MethodSymbol) member).GetParameter(i + 1).Type, parameter.Type, true) && ((CoreModel.MethodSymbol) member).GetParameter(i + 1).Modifier == parameter.Modifier && ((CoreModel.MethodSymbol) member).GetParameter(i + 1).IsParams == parameter.IsParams)
          {
            parameter = ((CoreModel.MethodSymbol) member).GetParameter(++i);
            if (ParseTree.KeywordRegistry.Keywords.ContainsKey(parameter.UpperName))
              text += ", &" + parameter.Name;
            else
              text = text + ", " + parameter.Name;
          }
          // params is written only when the modifier is neither Var nor Out.
          switch (parameter.Modifier)
          {
            case CoreModel.ParameterMode.Var:
              builder.Append("var ");
              break;
            case CoreModel.ParameterMode.Out:
              builder.Append("out ");
              break;
            default:
              if (parameter.IsParams)
                builder.Append("params ");
              break;
          }
          builder.Append(text);
          if (parameter.Type != null)
          {
            builder.Append(": ");
            // The parameter type is first instantiated with the generics of type, then formatted
            // for the context. If its first dotted segment is a keyword, the whole type text gets
            // the "&" escape.
            string text1 = this.FormatContextTypeName(context, base.InstantiateGenerics(type, parameter.Type));
            string text2;
            if (text1.IndexOf('.') >= 0)
              text2 = text1.Substring(0, text1.IndexOf('.'));
            else
              text2 = text1;
            if (ParseTree.KeywordRegistry.Keywords.ContainsKey(CoreModel.Helpers.ToUpperFast(text2)))
              text1 = "&" + text1;
            builder.Append(text1);
          }
        }
        builder.Append(')');
      }
      if (((CoreModel.MethodSymbol) member).Result.Type != null)
      {
        builder.Append(": ");
        string text1 = this.FormatContextTypeName(context, base.InstantiateGenerics(type, ((CoreModel.MethodSymbol) member).Result.Type));
        string text2;
        if (text1.IndexOf('.') >= 0)
          text2 = text1.Substring(0, text1.IndexOf('.'));
        else
          text2 = text1;
        if (ParseTree.KeywordRegistry.Keywords.ContainsKey(CoreModel.Helpers.ToUpperFast(text2)))
          text1 = "&" + text1;
        builder.Append(text1);
      }
      return builder.ToString();
    }
  }
}
