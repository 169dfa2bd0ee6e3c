/*
 * RefMemberScope is a pair of flags that choose static members, instance members or both, with
 * factory methods and mutators to set them. ProjectDeclaration gathers lookup context for a point
 * in a syntax tree. It is built from a node, taking the node's end point as its position, the
 * node's root as the compilation unit and the unit options' host as the provider. It then builds
 * the list of namespaces in scope and resolves the type of the node's enclosing symbol. Its
 * remaining public fields start at fixed defaults and are only read or written by callers.
 */
namespace BranoMex.Prirara.CodeModel {
  using System;
  using System.Text;

  [Serializable]
  public class RefMemberScope {
    /// <summary>
    /// Both flags default to false, so an instance made with the plain constructor selects neither
    /// kind of member.
    /// </summary>
    public bool WantStatic = false;
    public bool WantInstance = false;

    public RefMemberScope() {
    }

    public static RefMemberScope Static() {
      RefMemberScope res = new RefMemberScope();
      res.WantStatic = true;
      return res;
    }

    public static RefMemberScope Instance() {
      RefMemberScope res = new RefMemberScope();
      res.WantInstance = true;
      return res;
    }

    public static RefMemberScope Both() {
      RefMemberScope res = new RefMemberScope();
      res.WantStatic = true;
      res.WantInstance = true;
      return res;
    }

    /// <summary>
    /// Unlike the factory methods, these mutators also clear the other flag, so a Both() scope
    /// becomes exclusive.
    /// </summary>
    public void WantStaticOnly() {
      WantStatic = true;
      WantInstance = false;
    }

    public void WantInstanceOnly() {
      WantStatic = false;
      WantInstance = true;
    }

    /// <summary>
    /// Each set flag appends its own tag: Both() gives "Sco:Static:Instance:", and a fresh instance
    /// gives just "Sco:".
    /// </summary>
    public override string ToString() {
        StringBuilder sb = new StringBuilder("Sco:");
        if (WantStatic) sb.Append("Static:");
        if (WantInstance) sb.Append("Instance:");
        return sb.ToString();
    }
  }
}

namespace ParseTree {
  using CodeCompletion;
  using CoreModel;
  using BranoMex.Prirara.CodeModel;
  using System.Collections.Generic;
  using System.Globalization;

  public class ProjectDeclaration {

    public SourcePosition file;
    public CompilationUnit project;
    public CodeCompletionProvider module;
    public TypeReference csym;
    public TypeReference ExpectedType;
    public RefMemberScope scope = RefMemberScope.Both();
    public bool hasGlobalScope = false;
    public bool hasSystemRef = false;
    public bool hasNoSystemRef = true;
    /// <summary>
    /// Filled once by resolveNamespaces in the constructor. Entries from extractNamespace are
    /// lower-cased, but the unit's own namespace name is added as it stands.
    /// </summary>
    public string[] namespaces;
    public bool treatAsExplicit = false;
    public bool isExpression = false;
    public string cstring = "";
    public bool For_Query = false;
    public bool inTypeOf = false;
    public bool In_Attr = false;
    public bool Noself = true;

    /// <summary>
    /// Builds the list in a fixed order: output-name entries, interface-section uses,
    /// implementation-section uses, the unit's namespace name, and finally "system" if no source
    /// named it. The capacity sum only presizes the list, and the list still grows if the count is
    /// short.
    /// </summary>
    private void resolveNamespaces() {
      List<string> nslist = new List<string>();
      bool gotSystem = false;
      int capacity = 1;
      // Both ';' and ',' act as separators, so "A;B,C" gives three entries, each trimmed before
      // extraction.
      string[] asan = module.OutputName.Replace(';', ',').Split(',');
      capacity += asan.Length;
      if ((project.Namespace != null)  && (project.Namespace.LowerName != null))
        capacity++;
      bool gotMapImports = false;
      bool gotAssemNames = false;
      // Implementation-section uses count only when that section contains this declaration's
      // position; interface-section uses count whenever they exist.
      if ((project.Namespace != null) && (project.Namespace.ImplementationSection != null)) {
        gotMapImports = project.Namespace.ImplementationSection.Contains(file) && (project.Namespace.ImplementationSection.Uses != null);
      }
      if (gotMapImports)
        capacity += project.Namespace.ImplementationSection.Uses.Namespaces.Count;
      if ((project.Namespace != null) && (project.Namespace.InterfaceSection != null) && (project.Namespace.InterfaceSection.Uses != null))  {
        gotAssemNames = true;
      }
      if (gotAssemNames)
        capacity += project.Namespace.InterfaceSection.Uses.Namespaces.Count;
      nslist.Capacity = capacity;
      for (int i=0; i <= asan.Length - 1; i++) {
        this.extractNamespace(asan[i].Trim(), ref gotSystem, nslist);
      }
      if (gotAssemNames) {
        foreach (string asan1 in project.Namespace.InterfaceSection.Uses.Namespaces) {
          this.extractNamespace(asan1, ref gotSystem, nslist);
        }
      }
      if (gotMapImports) {
        foreach (string asan1 in project.Namespace.ImplementationSection.Uses.Namespaces) {
          this.extractNamespace(asan1, ref gotSystem, nslist);
        }
      }
      // Added directly rather than through extractNamespace, so it is neither lower-cased nor
      // checked for "system".
      if (project.Namespace != null)
              nslist.Add(project.Namespace.Name);
      // Fallback: "system" is added at the end unless some earlier entry was exactly "system" or
      // "system.*".
      if (!gotSystem) nslist.Add("system");
      namespaces = new string[nslist.Count];
      nslist.CopyTo(namespaces);
    }


    /// <summary>
    /// The order matters here: module must be assigned before resolveNamespaces, because that
    /// method reads module.OutputName. csym stays null when the node has no enclosing symbol.
    /// </summary>
    private ProjectDeclaration(SourcePosition file, SyntaxNode node, CompilationUnit project, bool inAttribute) {
      this.file = file;
      this.project = project;
      this.module = project.UnitOptions.Host;
      this.In_Attr = inAttribute;
      resolveNamespaces();
      NamedSymbol symbol = node.GetEnclosingSymbol();
      if (symbol != null) {
        this.csym = module.FindType(symbol.TypeName);
      }
    }

    /// <summary>
    /// Uses the node's end point as the position and its root as the compilation unit, and always
    /// passes false for the attribute flag.
    /// </summary>
    public ProjectDeclaration(SyntaxNode node)
      : this(node.GetEndPoint(), node, node.Root, false) {
    }

    /// <summary>
    /// Formats the escaped name of ExpectedType, or "&lt;nil&gt;" when it is null.
    /// </summary>
    public override string ToString() {
      return string.Format(CultureInfo.InvariantCulture, "csym: {0}", ExpectedType != null ? Helper.escapeIdentifier(ExpectedType.Name) : "<nil>");
    }

    /// <summary>
    /// Lower-cases the name and strips one trailing '*'. For example, "System.*" sets gotSystem and
    /// adds "system.", while "Foo.Bar*" adds "foo.bar". "system.collections" does not set
    /// gotSystem.
    /// </summary>
    private void extractNamespace(string ns, ref bool gotSystem, List<string> list) {
      ns = ns.ToLowerInvariant();
      if ((ns == "system") || (ns == "system.*"))
        gotSystem = true;
      if (ns.EndsWith("*", System.StringComparison.Ordinal))
        list.Add(ns.Substring(0, ns.Length - 1));
      else
        list.Add(ns);
    }
  }
}
