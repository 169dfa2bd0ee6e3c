// The XML documentation files are read on the code model's work queue (ParseTree.Thread: pool threads
// that run with the code model's UI culture).
global using WorkQueue = ParseTree.Thread;
// The culture the code model's work runs under (ParseTree.Thread.UICulture), which the provider sets
// from the thread that makes it.
global using Localization = ParseTree.Thread;

namespace CodeCompletion
{
  using System;
  using System.Collections.Generic;
  using ParseTree;
  using CoreModel;

  // The namespaces the project's own documents declare, beside the ones the assembly loader
  // knows (IsKnownNamespace, AddNamespaceCompletions), and the documentation text the
  // completion lists show for a namespace, a member or a type.
  public partial class CodeCompletionProvider
  {
    // Parallel lists, one entry a namespace: its upper-case key (namespaceKeys) and its name as written (namespaceNames).
    private List<string> namespaceKeys = new List<string>();
    private List<string> namespaceNames = new List<string>();

    /// <summary>
    /// Rebuilds the source namespace lists from the documents' namespaces; "A.B.C" also enters
    /// "A" and "A.B", so a namespace is reached one segment at a time.
    /// </summary>
    internal void RebuildNamespaceIndex()
    {
      namespaceKeys.Clear();
      namespaceNames.Clear();
      foreach (CodeDocument document in childScopes.Values)
      {
        string name = document.Namespace;
        if (string.IsNullOrEmpty(name))
          continue;
        int dot = 0;
        while (dot >= 0)
        {
          dot = name.IndexOf('.', dot + 1);
          string part = dot < 0 ? name : name.Substring(0, dot);
          string key = part.ToUpperInvariant();
          if (!namespaceKeys.Contains(key))
          {
            namespaceKeys.Add(key);
            namespaceNames.Add(part);
          }
        }
      }
    }

    /// <summary>The documentation summary of a namespace (its "N:" entry).</summary>
    internal string GetDocText(string namespaceName)
    {
      BranoMex.Prirara.CodeModel.XmlMemberDoc entry = docCache["N:" + namespaceName];
      return entry != null ? entry.Summary : "";
    }

    /// <summary>The namespaces one segment below a prefix, as completion items (AddNamespaceCompletions).</summary>
    internal void AddNamespaces(string prefix, BranoMex.Prirara.CodeModel.IDEListItemCollection items)
    {
      AddNamespaceCompletions(prefix, items);
    }

    /// <summary>The text a namespace item shows (its documentation summary, GetDocText).</summary>
    internal string GetNamespaceDescription(string namespaceName)
    {
      return GetDocText(namespaceName);
    }

    /// <summary>The text a type item shows (its documentation summary, GetDocSummary).</summary>
    internal string GetTypeDescription(TypeReference type)
    {
      return GetDocSummary(type);
    }

    /// <summary>The text a type parameter's item shows (its documentation summary, as GetDocText gives it in hints).</summary>
    internal string Describe(TypeReference type)
    {
      return GetDocText(type);
    }

    /// <summary>The documentation summary of a method (GetDocSummary).</summary>
    internal string GetDocText(MethodSymbol member)
    {
      return GetDocSummary(member);
    }

    /// <summary>The documentation summary of a type, such as a generic parameter (GetDocSummary).</summary>
    internal string GetDocText(TypeReference type)
    {
      return GetDocSummary(type);
    }
  }
}

namespace CodeCompletion
{
  using ParseTree;

  public static class DocumentNamespaceNames
  {
    extension(CodeDocument document)
    {
      /// <summary>The document's namespace in upper case, the key the namespace lists and the typed reference are compared by.</summary>
      public string UpperNamespace { get { return CoreModel.Helpers.ToUpperFast(document.Namespace); } }
    }
  }
}

namespace CodeCompletion
{
  public partial class CodeCompletionProvider
  {
    /// <summary>Sets the folder of the framework definitions (SetDefinitionFilesPath: the type table is refilled when it changes).</summary>
    private void SetCurrentPath(string path)
    {
      SetDefinitionFilesPath(path);
    }
  }
}

namespace CodeCompletion
{
  public static class LocalizationNames
  {
    extension(ParseTree.Thread)
    {
      /// <summary>The UI culture the queued work runs under (UICulture).</summary>
      public static System.Globalization.CultureInfo Culture
      {
        get { return ParseTree.Thread.UICulture; }
        set { ParseTree.Thread.UICulture = value; }
      }
    }
  }
}
