/*
 * Serves as the code-completion provider's store of source documents and referenced assemblies,
 * and answers member and constructor lookups over the types they hold. Documents are registered by
 * file path, and their types are collected into a pending list that ResolvePendingTypes attaches
 * to their outer classes. Assemblies are recorded in assemblyReferences under an expanded full
 * path. RebuildAssemblies then discards every non-source entry of GlobalTypes, reloads each
 * referenced assembly (plus mscorlib when none is referenced), and rebuilds the namespace index.
 * Most public methods wrap their work in EnterLock/ExitLock with a finally block, so shared
 * dictionaries are touched only while the lock is held.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using ParseTree;
using CoreModel;
using AssemblyModel;
using Utilities;

namespace CodeCompletion
{
  public partial class CodeCompletionProvider : OverloadResolver
  {
    #region Initialization

    /// <summary>
    /// Empties every index, type table, assembly list and the 㿱 collection, and resets
    /// cirrusReferenced, returning the provider to its state before any document or assembly was
    /// added.
    /// </summary>
    public void Clear()
    {
      EnterLock();
      try
      {
        namespaceKeys.Clear();
        namespaceNames.Clear();
        GlobalTypes.Clear();
        if (pendingTypes != null)
          pendingTypes.Clear();
        assemblyLoader.Clear();
        assemblyReferences.Clear();
        cirrusReferenced = false;
        㿱.Clear();
      }
      finally
      {
        ExitLock();
      }
    }

    #endregion

    #region Members

    /// <summary>
    /// Collects instance members of a type, base types first. Because the base chain is walked
    /// before the type's own entries, a derived member that is not new-slot can find and remove or
    /// replace the matching base entry already in result. With includeInterfaces set, abstract
    /// members are added as they are and the unimplemented interface members are appended at the
    /// end.
    /// </summary>
    public void GetAllMembers(TypeReference type, MethodList result, LookupFlags flags, bool includeInterfaces, bool inheritedOnly = false)
    {
      MemberEntry[] entries = null;
      EnterLock();
      try
      {
        // This early return still runs the finally block, so ExitLock always pairs with
        // EnterLock.
        if (type.IsInterface) return;
        // The recursive call passes includeInterfaces as false, so interface gaps are only
        // reported for the type the caller asked about, not for each base class.
        if (type.ParentType != null)
          GetAllMembers(type.ParentType, result, flags, false, inheritedOnly);
        // External types only expose externally visible entries, while source types in this
        // assembly also expose assembly-visible ones.
        Visibility visibility = type.IsExternal ? Visibility.ExternallyVisible : Visibility.AssemblyVisible;
        type.GetMembers(ref entries);
        int entryCount = entries != null ? entries.Length : 0;
        for (int i = 0; i < entryCount; i++)
        {
          MemberEntry entry = entries[i];
          if (entry.Kind != MemberEntryKind.Member) continue;
          if (!SymbolHelper.IsVisible(entry.Visibility, visibility)) continue;
          Member member = entry.Symbol as Member;
          if (member != null && member.IsAbstract && includeInterfaces)
          {
            result.Add(member);
            continue;
          }
          // Static members and members whose IsReadOnly is false are dropped here. Abstract
          // members already left through the branch above when includeInterfaces is set.
          if (member == null || member.IsStatic || !member.IsReadOnly) continue;
          if (flags == LookupFlags.NonPrivate && member.IsPrivate) continue;
          // For Events and Properties lookups only private members whose names carry the
          // ADD_/REMOVE_ or GET_/SET_ prefix are kept. For example, a private GET_Count passes the
          // Properties filter, but a public GET_Count does not.
          if (flags == LookupFlags.Events)
          {
            string name = member.Name;
            if (!member.IsPrivate) continue;
            if (!name.StartsWith("ADD_", StringComparison.Ordinal) && !name.StartsWith("REMOVE_", StringComparison.Ordinal)) continue;
          }
          else if (flags == LookupFlags.Properties)
          {
            string name = member.Name;
            if (!member.IsPrivate) continue;
            if (!name.StartsWith("GET_", StringComparison.Ordinal) && !name.StartsWith("SET_", StringComparison.Ordinal)) continue;
          }
          if (member.IsNewSlot)
          {
            if (!includeInterfaces)
              result.Add(member);
          }
          else
          {
            // Searches backwards so that the most recently added member with the same name and
            // signature is the one removed or replaced. Setting member to null afterwards stops it
            // from also being appended below.
            for (int j = result.Count - 1; j >= 0; j--)
            {
              Member existing = result.ItemAt(j);
              if (member.Name == existing.Name && SymbolHelper.SameSignature(this, type.ParentType, member, existing, true, false))
              {
                if (member.IsPublic || includeInterfaces)
                  result.RemoveItem(j);
                else if (!inheritedOnly)
                  result.ReplaceItem(j, member);
                member = null;
                break;
              }
            }
            // With inheritedOnly, a type's own members never enter result; they only remove or
            // leave in place the entries inherited from base types.
            if (inheritedOnly) continue;
            if (member != null && !includeInterfaces)
              result.Add(member);
          }
        }

        MethodList abstractMembers = new MethodList();
        if (includeInterfaces)
        {
          TypeReference[] interfaces = type.Interfaces;
          int interfaceCount = interfaces != null ? interfaces.Length : 0;
          for (int i = 0; i < interfaceCount; i++)
          {
            TypeReference interfaceType = interfaces[i];
            // Pairing the interface with the implementing type gives IsMemberImplemented and
            // BoundMember a scope in which both the interface's members and the class's members
            // are visible.
            TypeReference combined = new SymbolCollection(this, new TypeReference[] { interfaceType, type });
            abstractMembers.Clear();
            interfaceType.GetAbstractMethods(abstractMembers);
            for (int j = 0; j < abstractMembers.Count; j++)
            {
              Member member = abstractMembers.ItemAt(j);
              if (IsMemberImplemented(combined, type, interfaceType, member, Visibility.AssemblyVisible, false)) continue;
              if (flags == LookupFlags.NonPrivate && member.IsPrivate) continue;
              if (flags == LookupFlags.Events)
              {
                string name = member.Name;
                if (!member.IsPrivate) continue;
                if (!name.StartsWith("ADD_", StringComparison.Ordinal) && !name.StartsWith("REMOVE_", StringComparison.Ordinal)) continue;
              }
              else if (flags == LookupFlags.Properties)
              {
                string name = member.Name;
                if (!member.IsPrivate) continue;
                if (!name.StartsWith("GET_", StringComparison.Ordinal) && !name.StartsWith("SET_", StringComparison.Ordinal)) continue;
              }
              // Generic interface members are wrapped in BoundMember together with the combined
              // scope, so their type arguments can be bound against it. Non-generic members are
              // added directly.
              if (member.GenericParameters.Count > 0)
                result.Add(new BoundMember(combined, member));
              else
                result.Add(member);
            }
          }
        }
      }
      finally
      {
        ExitLock();
      }
    }

    /// <summary>
    /// Returns the constructors a type inherits from its parent. A parent constructor is removed
    /// when the type declares one with the same signature, except that the type's first
    /// parameterless constructor removes nothing.
    /// </summary>
    public void GetInheritedConstructors(TypeReference type, MethodList result)
    {
      EnterLock();
      try
      {
        if (type.IsInterface) return;
        if (type.ParentType != null)
          type.ParentType.GetConstructors(type.ParentType.IsExternal ? TypeFindMethodsMask.None : TypeFindMethodsMask.SameAssembly, result);
        MethodList ownConstructors = new MethodList();
        type.GetConstructors(TypeFindMethodsMask.All, ownConstructors);
        bool defaultSeen = false;
        for (int i = 0; i < ownConstructors.Count; i++)
        {
          Member constructor = ownConstructors.ItemAt(i);
          // The first parameterless constructor seen only sets defaultSeen. Any later constructor,
          // including another parameterless one, goes on to the signature comparison.
          if (!defaultSeen && constructor.ParameterCount == 0)
            defaultSeen = true;
          else
          {
            if (constructor == null || constructor.IsStatic) continue;
            for (int j = result.Count - 1; j >= 0; j--)
            {
              Member existing = result.ItemAt(j);
              if (SymbolHelper.SameSignature(this, type.ParentType, constructor, existing, true, false))
                result.RemoveItem(j);
            }
          }
        }
      }
      finally
      {
        ExitLock();
      }
    }

    #endregion

    #region Documents

    /// <summary>
    /// Registers a document under its file path, attaches the parsed unit, and queues the types it
    /// declares. If a document with the same path is already registered, the existing entry is
    /// kept, but SetUnit and CollectTypes still run on the document passed in.
    /// </summary>
    public void AddDocument(CodeDocument document, CompilationUnit unit, bool resolvePending = true)
    {
      EnterLock();
      try
      {
        if (!childScopes.ContainsKey(document.FilePath))
          childScopes.Add(document.FilePath, document);
        document.SetUnit(unit);
        if (pendingTypes == null)
          pendingTypes = new List<TypeReference>();
        document.CollectTypes(unit, pendingTypes);
        // Passing false lets a caller add several documents first and resolve nested types once
        // afterwards, when more outer types can be found.
        if (resolvePending)
          ResolvePendingTypes();
        RebuildNamespaceIndex();
      }
      finally
      {
        ExitLock();
      }
    }

    public void RemoveDocument(CodeDocument document)
    {
      EnterLock();
      try
      {
        if (childScopes.ContainsKey(document.FilePath))
        {
          childScopes.Remove(document.FilePath);
          // An entry is removed only when the dictionary still maps the name to this document's
          // own item, so a type with the same full name that belongs to another document stays
          // registered.
          lock (GlobalTypes)
          {
            for (int i = 0; i < document.Items.Count; i++)
            {
              string key = document.Items[i].FullName;
              if (GlobalTypes[key] == document.Items[i])
                GlobalTypes.Remove(key);
            }
          }
        }
      }
      finally
      {
        ExitLock();
      }
    }

    /// <summary>
    /// Moves a document's registration from oldPath to newPath and does nothing when oldPath is
    /// unknown.
    /// </summary>
    public void RenameDocument(string oldPath, string newPath)
    {
      EnterLock();
      try
      {
        CodeDocument document;
        if (childScopes.TryGetValue(oldPath, out document))
        {
          childScopes.Remove(oldPath);
          childScopes.Add(newPath, document);
        }
      }
      finally
      {
        ExitLock();
      }
    }

    /// <summary>
    /// Attaches each pending type to the source class named as its outer type, found through
    /// FindType in the type's own document. When that class already holds a nested type with the
    /// same full name, the pending type's declarations are merged into it; otherwise the pending
    /// type is added as a new nested type. Handled entries are set to null instead of being
    /// removed, and the null entries are skipped on later passes. A full pass is repeated whenever
    /// one handled something, because attaching one type can make another type's outer class
    /// findable. The loop ends after a pass that handles nothing.
    /// </summary>
    public void ResolvePendingTypes()
    {
      bool changed = true;
      if (pendingTypes == null) return;
      while (changed)
      {
        changed = false;
        for (int i = pendingTypes.Count - 1; i >= 0; i--)
        {
          SourceTypeBase pending = pendingTypes[i] as SourceTypeBase;
          if (pending == null) continue;
          NamedSymbol node = pending.Node;
          if (node == null) continue;
          CodeDocument document = pending.Owner as CodeDocument;
          QualifiedName outerName = node.OuterType != null ? node.OuterType.Name : null;
          TypeArgumentList outerArguments = node.OuterType != null ? node.OuterType.TypeArguments : null;
          SourceClass parent = FindType(null, null, document, outerName, outerArguments) as SourceClass;
          if (parent == null) continue;
          SourceClass existing = parent.FindNested(pending.FullName) as SourceClass;
          if (existing != null)
          {
            SourceClass pendingClass = pending as SourceClass;
            if (pendingClass != null && pendingClass.Declarations != null)
            {
              foreach (NamedSymbol declaration in pendingClass.Declarations)
                existing.AddDeclaration(declaration);
            }
          }
          else
          {
            parent.AddNestedType(pending);
            pending.Container = parent;
          }
          pendingTypes[i] = null;
          changed = true;
        }
      }
    }

    public void ExpandNamespaceWildcard(string pattern, List<string> namespaces)
    {
      // Drops the last two characters of the pattern, so "System.*" becomes "System". Settings
      // adds its matches first, then namespaces declared by registered documents are added when
      // they equal "System" or start with "System.". Names already in the list are not added
      // twice.
      pattern = pattern.Substring(0, pattern.Length - 2);
      Settings.AddNamespaces(pattern, namespaces.Count, namespaces);
      string prefix = pattern + ".";
      if (childScopes != null)
      {
        foreach (KeyValuePair<string, CodeDocument> entry in childScopes)
        {
          string ns = entry.Value.Namespace;
          if (ns == null)
            continue;
          if ((ns == pattern || ns.StartsWith(prefix, StringComparison.InvariantCulture)) && !namespaces.Contains(ns))
            namespaces.Add(ns);
        }
      }
    }

    #endregion

    #region LoadDll

    /// <summary>
    /// Turns attribute syntax nodes into CodeMemberAttribute entries on target. The attribute name
    /// is upper-cased and looked up first as written and then with the ATTRIBUTE suffix, so
    /// "Obsolete" is tried as OBSOLETE and then OBSOLETEATTRIBUTE. Attributes whose type is found
    /// under neither name are skipped.
    /// </summary>
    public void AddAssemblyAttributes(CodeDocument document, AttributeSectionCollection sections, CodeAttributeCollection target)
    {
      for (int i = 0; i < sections.Count; i++)
      {
        for (int j = 0; j < sections[i].Count; j++)
        {
          AttributeNode node = sections[i][j] as AttributeNode;
          if (node == null) continue;
          string typeName = CoreModel.Helpers.ToUpperFast(node.Name.LastIdentifier);
          TypeReference attributeType = FindType(null, null, document, typeName);
          if (attributeType == null) attributeType = FindType(null, null, document, typeName + "ATTRIBUTE");
          if (attributeType == null) continue;

          CodeMemberAttribute attribute = new CodeMemberAttribute();
          // The attribute is added to target before its arguments are filled in, so if an argument
          // fails to resolve, the attribute stays in target with that argument left incomplete.
          target.Add(attribute);
          attribute.AttributeType = attributeType;
          attribute.Data = node;
          if (node.Arguments != null)
          {
            for (int k = 0; k < node.Arguments.Items.Count; k++)
            {
              Argument argument = node.Arguments.Items[k];
              if (argument.Name != null)
              {
                CodeAttributeArgument named = attribute.NamedArguments.AddNew();
                // The name is stored both as written and in upper case, matching the upper-case
                // form used for type lookups.
                named.SetName(argument.Name.GetString(false), CoreModel.Helpers.ToUpperFast(argument.Name.GetString(false)));
                named.ValueType = new CodeTypeReference();
                // A failure to resolve the argument's type is ignored, leaving the named argument
                // with an empty CodeTypeReference.
                try
                {
                  (named.ValueType as CodeTypeReference).RefersTo = ResolveTypeReference(null, document, null, argument.Value);
                }
                catch
                {
                }
              }
              else
              {
                // The AddNew call is inside the try as well, so if it throws, no positional entry
                // is recorded for this argument.
                try
                {
                  CodeAttributeValue positional = attribute.PositionalArguments.AddNew();
                  positional.ValueType = new CodeTypeReference();
                  (positional.ValueType as CodeTypeReference).RefersTo = ResolveTypeReference(null, document, null, argument.Value);
                }
                catch
                {
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Rebuilds the global type table from scratch. Only source types survive. Their members are
    /// reset and they are re-registered under UniqueName, and all assembly types are reloaded from
    /// assemblyReferences. rebuildDue is cleared only after the lock is released and the rebuild
    /// has finished.
    /// </summary>
    public void RebuildAssemblies()
    {
      EnterLock();
      try
      {
        if (GlobalTypes != null)
        {
          foreach (KeyValuePair<string, TypeReference> entry in GlobalTypes)
          {
            if (entry.Value is SourceTypeBase)
              keptSourceTypes.Add(entry.Value);
          }
        }
        GlobalTypes.Clear();
        for (int i = 0; i < keptSourceTypes.Count; i++)
        {
          TypeReference type = keptSourceTypes[i];
          SourceClass sourceClass = type as SourceClass;
          if (sourceClass != null)
            sourceClass.ResetMembers();
          GlobalTypes.Add(type.UniqueName, type);
        }
        keptSourceTypes.Clear();
        㿱.Clear();
        assemblyLoader.Clear();

        bool needCorlib = true;
        foreach (string key in assemblyReferences.Keys)
        {
          // Any referenced path ending in a directory separator followed by mscorlib.dll counts as
          // the core library, so the framework copy is not loaded a second time.
          if (key.EndsWith(new string(Path.DirectorySeparatorChar, 1) + "mscorlib.dll", StringComparison.InvariantCultureIgnoreCase))
            needCorlib = false;
          // Each assembly is reloaded with the IsResolved value recorded when it was first loaded,
          // which LoadAssembly sets from its onlyExportedTypes argument.
          assemblyLoader.Load(key, assemblyReferences[key].IsResolved, null);
          if (checkXmlDocOnLoad)
          {
            string file = Path.ChangeExtension(key, ".xml");
            if (File.Exists(file))
              docCache.LoadFile(file);
          }
        }
        if (needCorlib)
        {
          string corlib = ExpandPathVariables("$(Framework)\\mscorlib.dll");
          assemblyLoader.Load(corlib, false, null);
        }
        // The namespace index is rebuilt from the newly loaded types before LoadSystemTypes runs.
        // Any exception thrown by LoadSystemTypes is ignored, so the rebuild still completes.
        RebuildNamespaceIndex();
        try
        {
          LoadSystemTypes();
        }
        catch
        {
        }
        callingConventionType = new EnumTypeSymbol(null, this, base.GlobalScope, FindType("SYSTEM.RUNTIME.INTEROPSERVICES.CALLINGCONVENTION"));
        RegisterType(callingConventionType);
      }
      finally
      {
        ExitLock();
      }
      rebuildDue = false;
    }

    /// <summary>
    /// Replaces the known placeholders first and then any remaining $(NAME) with the value of the
    /// environment variable of that name. A variable that is not set is left in the text. The
    /// result is made absolute with Path.GetFullPath.
    /// </summary>
    public string ExpandPathVariables(string path)
    {
      path = CoreModel.StringHelper.ReplaceIgnoreCase(path, "$(framework)", currentPath);
      if (!String.IsNullOrEmpty(ProjectFileName))
        path = CoreModel.StringHelper.ReplaceIgnoreCase(path, "$(project)", Path.GetDirectoryName(ProjectFileName));
      path = CoreModel.StringHelper.ReplaceIgnoreCase(path, "$(monoframework)", currentUnitName);
      path = CoreModel.StringHelper.ReplaceIgnoreCase(path, "$(mono)", currentFileName);
      path = CoreModel.StringHelper.ReplaceIgnoreCase(path, "{monoframework}", currentUnitName);
      path = CoreModel.StringHelper.ReplaceIgnoreCase(path, "{mono}", currentFileName);

      MatchCollection matches = Regex.Matches(path, @"\$\((?<var>.+?)\)");
      // Matches are replaced from last to first so that each splice leaves the stored Index of the
      // earlier matches valid. For "$(A)\$(B)", B is replaced first, and A's index 0 is
      // unaffected.
      for (int i = matches.Count - 1; i >= 0; i--)
      {
        string variable = matches[i].Groups["var"].Value;
        string value = Environment.GetEnvironmentVariable(variable);
        if (value != null)
          path = path.Remove(matches[i].Index, matches[i].Length).Insert(matches[i].Index, value);
      }

      try
      {
        return Path.GetFullPath(path);
      }
      catch (PathTooLongException)
      {
        // When the full path is too long, it is retried after WindowsShort converts it.
        return Path.GetFullPath(WindowsShort(path));
      }
    }

    /// <summary>
    /// Reads the assembly name from the file (AssemblyName.GetAssemblyName throws if the file is
    /// missing or not an assembly). Returns the first reference key whose loaded assembly has the
    /// same simple name, or null if none matches.
    /// </summary>
    public string FindAssemblyKey(string path)
    {
      EnterLock();
      string result;
      try
      {
        path = ExpandPathVariables(path);
        AssemblyName assemName = AssemblyName.GetAssemblyName(path);
        result = null;

        foreach (string key in assemblyReferences.Keys)
        {
          AssemblyEntry entry = assemblyReferences[key];
          if (entry.Assembly != null && entry.Assembly.Name == assemName.Name)
          {
            result = key;
            break;
          }
        }
      }
      finally
      {
        ExitLock();
      }
      return result;
    }

    public AssemblyName LoadAssembly(string path, bool onlyExportedTypes)
    {
      // The cirrusReferenced flag is set from the raw path, before expansion and before the lock
      // is taken.
      if (path.EndsWith("branomex.prirara.cirrus.dll", StringComparison.InvariantCultureIgnoreCase))
      {
        cirrusReferenced = true;
      }
      EnterLock();
      AssemblyName result;
      try
      {
        path = ExpandPathVariables(path);
        result = null;
        // A path already referenced is not loaded again, and in that case the method returns null.
        if (!assemblyReferences.ContainsKey(path))
        {
          try
          {
            result = assemblyLoader.Load(path, onlyExportedTypes, null);
          }
          catch (Exception)
          {
            result = null;
          }
          // The entry is recorded even when loading failed and result is null. Later calls with
          // the same path then find it and return null without trying again.
          AssemblyEntry entry = new AssemblyEntry(result);
          entry.IsResolved = onlyExportedTypes;
          assemblyReferences[path] = entry;
          if (checkXmlDocOnLoad)
          {
            string file = Path.ChangeExtension(path, ".xml");
            if (File.Exists(file))
            {
              docCache.LoadFile(file);
            }
          }
        }
        // A rebuild is only marked due, and only run, when an assembly was actually loaded.
        if (result != null)
        {
          rebuildDue = true;
          // A rebuild is marked as due by setting the flag. While isLoading is set the rebuild is left to
          // the caller.
          if (!isLoading)
          {
            RebuildAssemblies();
          }
        }
      }
      finally
      {
        ExitLock();
      }
      return result;
    }

    /// <summary>
    /// Forgets a reference by its expanded path and, outside of isLoading, rebuilds right away. The
    /// cirrusReferenced flag is cleared from the raw path, as in LoadAssembly.
    /// </summary>
    public void UnloadAssembly(string path)
    {
      if (path.EndsWith("branomex.prirara.cirrus.dll", StringComparison.InvariantCultureIgnoreCase))
        cirrusReferenced = false;
      EnterLock();
      try
      {
        path = ExpandPathVariables(path);
        if (assemblyReferences.ContainsKey(path))
        {
          assemblyReferences.Remove(path);
          rebuildDue = true;
          if (!isLoading)
            RebuildAssemblies();
        }
      }
      finally
      {
        ExitLock();
      }
    }

    /// <summary>
    /// Paths are expanded before lookup so that they match the expanded keys that LoadAssembly
    /// stores.
    /// </summary>
    public bool IsAssemblyLoaded(string path)
    {
      EnterLock();
      try
      {
        path = ExpandPathVariables(path);
        return assemblyReferences.ContainsKey(path);
      }
      finally
      {
        ExitLock();
      }
    }

    /// <summary>
    /// May return null for a path that is referenced but failed to load, because LoadAssembly
    /// records a null AssemblyName in that case.
    /// </summary>
    public AssemblyName GetAssemblyName(string path)
    {
      EnterLock();
      try
      {
        path = ExpandPathVariables(path);
        if (assemblyReferences.ContainsKey(path))
          return assemblyReferences[path].Assembly;
        else
          return null;
      }
      finally
      {
        ExitLock();
      }
    }
    #endregion

    #region Lookup

    /// <summary>
    /// Converts a dotted identifier path into an underscore-joined search key, or returns null when
    /// the text is not made of identifiers separated by dots.
    /// </summary>
    public string ResolveSearchString(string context, string name)
    {
      string s = name;
      if ((s != null ? s.Length : 0) == 0) return null;
      bool inIdentifier = false;
      for (int i = 0; i < name.Length; i++)
      {
        char c = name[i];
        // Letters, underscore and any character at or above 128 except 160 can start or continue
        // an identifier. A digit is accepted only after such a character, and a dot only right
        // after an identifier, so "1a" and "a..b" are rejected.
        if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '_' || (c >= 128 && c != 160))
          inIdentifier = true;
        else if (c >= '0' && c <= '9' && inIdentifier)
          continue;
        else if (c == '.' && inIdentifier)
          inIdentifier = false;
        else
          return null;
      }
      // A leading "self." is stripped. A name that then has no dot is prefixed with the last
      // segment of context, so "self.Run" with context "Ns.Main" becomes "Main.Run", returned as
      // "Main_Run". Without a context such a name gives null.
      if (name.StartsWith("self.", StringComparison.InvariantCultureIgnoreCase)) name = name.Substring(5);
      if (name.Length == 0) return null;
      if (name.IndexOf('.') == -1)
      {
        if (context == null) return null;
        if (context.IndexOf('.') >= 0) context = context.Substring(context.LastIndexOf('.') + 1);
        name = context + "." + name;
      }
      return name.Replace('.', '_');
    }
    #endregion

    #region Type
    /// <summary>
    /// Finds the syntax node at the position in the document's tree and delegates to the node-based
    /// overload. The Position is set afterwards so that the result records the caller's position.
    /// </summary>
    public SymbolContext GetSymbolContext(CodeDocument document, SourcePosition position, bool includeMembers, bool resolveTypes = true)
    {
      SymbolContext result;

      SyntaxNode node = document.Tree.Find(position, true);
      result = GetSymbolContext(document, node, includeMembers, resolveTypes);
      result.Position = position;
      return result;
    }
    #endregion Type
  }
}
