/*
 * Holds a namespace's global methods, variables and constants so they can be looked up like the
 * static members of one sealed, static type. Each entry is added per document and can be removed
 * by document. Lookups first compare an integer key with the name's hash and then compare the
 * normalized names. They scan from the end, so the most recently added match is found first.
 * FindMethod picks the overload whose generic count, parameter types and return type agree with a
 * parsed method header.
 */
using System;
using System.Collections.Generic;

namespace ParseTree
{
  public class GlobalType: TypeReference
  {
    private string namespaceName;
    private CodeCompletion.CodeCompletionProvider provider;

    /// <summary>
    /// These hold the methods (md), constants (mc) and variables (mb) of the namespace; duplicates
    /// are allowed.
    /// </summary>
    private List<CodeCompletion.IMethod> md;
    private List<CoreModel.IConstant> mc;
    private List<IPropertyElement> mb;

    public GlobalType(string aPriraraNamespace, CodeCompletion.CodeCompletionProvider aProvider)
      : base(null, aProvider)
    {
      namespaceName = aPriraraNamespace;
      provider = aProvider;
      SetNames(namespaceName + ".__GLOBAL", namespaceName + ".__GLOBAL");

      md = new List<CodeCompletion.IMethod>();
      mc = new List<CoreModel.IConstant>();
      mb = new List<IPropertyElement>();
    }

    /// <summary>
    /// The array lists methods first, then variables, then constants, and both of the last two are
    /// marked as fields. For example, 2 methods, 1 variable and 3 constants give 6 entries: the
    /// variable at index 2 and the constants at 3 to 5.
    /// </summary>
    public override void GetMembers(ref CoreModel.MemberEntry[] aMembers)
    {
      aMembers = new CoreModel.MemberEntry[md.Count + mc.Count + mb.Count];

      int i0 = 0;
      for (int i = 0; i < md.Count; i++)
        aMembers[i0 + i] = new CoreModel.MemberEntry(md[i].Name, System.Reflection.MemberTypes.Method, CoreModel.AccessLevel.Public, true, md[i]);

      i0 = i0 + md.Count;
      for (int i = 0; i < mb.Count; i++)
        aMembers[i0 + i] = new CoreModel.MemberEntry(mb[i].Name, System.Reflection.MemberTypes.Field, CoreModel.AccessLevel.Public, true, mb[i]);

      i0 = i0 + mb.Count;
      for (int i = 0; i < mc.Count; i++)
        aMembers[i0 + i] = new CoreModel.MemberEntry(mc[i].RawName, System.Reflection.MemberTypes.Field, CoreModel.AccessLevel.Public, true, mc[i]);
    }

    public void RemoveDocument(CodeDocument d)
    {
      int i;
      // Each loop walks backwards so RemoveAt does not shift elements that are still to be
      // checked.
      for (i = md.Count - 1; i >= 0; i--)
        if (md[i].Document == d)
          md.RemoveAt(i);

      for (i = mb.Count - 1; i >= 0; i--)
        if (mb[i].Document == d)
          mb.RemoveAt(i);

      for (i = mc.Count - 1; i >= 0; i--)
        if (mc[i].Document == d)
          mc.RemoveAt(i);
    }

    public void AddMethod(CodeCompletion.IMethod aMethod)
    {
      // Entries with a null or empty name are silently dropped.
      if (string.IsNullOrEmpty(aMethod.Name))
        return;

      md.Add(aMethod);
    }

    public void AddConstant(CoreModel.IConstant aConst)
    {
      if (string.IsNullOrEmpty(aConst.RawName))
        return;

      mc.Add(aConst);
    }

    public void AddVariable(IPropertyElement prop)
    {
      if (string.IsNullOrEmpty(prop.Name))
        return;

      mb.Add(prop);
    }

    public CodeCompletion.IMethod FindMethod(CodeDocument document, MethodHeaderNode header)
    {
      CodeCompletion.IMethod method = null;
      MethodList mss = new MethodList();
      GetStaticMethods(CoreModel.TypeFindMethodsMask.Instances, CoreModel.Helpers.ToUpperFast(header.Name.GetString(false)), mss);
      Member m;

      // The header's generic arguments are placed on the document as directives so that parameter
      // types naming them can be resolved while candidates are compared.
      if (header.GenericArgs != null)
      {
        document.Directives = new CompilerDirective[header.GenericArgs.Units.Count];
        for (int i = 0; i < document.Directives.Length; ++i)
          document.Directives[i] = new ProjectGenericDeclaration(provider, i, header.GenericArgs.Units[i].Name.GetString(false));
      }

      for (int i = 0; i < mss.Count; ++i)
      {
        m = mss.GetMember(i);
        // The directives are bound to the first candidate only.
        if (i == 0 && document.Directives != null)
          foreach (ProjectGenericDeclaration directive in document.Directives)
            directive.SetOwnerMethod(m);

        if ((header.GenericArgs != null ? header.GenericArgs.Units.Count : 0) != m.GenericParameterCount)
          continue;

        // A candidate is skipped when the header has parameters and it has none, or the other way
        // round.
        if (header.GenericParams == null != (m.ParameterCount == 0))
          continue;

        if (header.GenericParams != null)
        {
          if (m.ParameterCount != header.GenericParams.GetCount()) continue;

          for (int k = 0; k < m.ParameterCount; k++)
          {
            // One parameter type that fails to match sets m to null, which rejects the candidate.
            if (!OverloadResolver.Compare(provider.ResolveType(null, this, document, header.GenericParams.GetItem(k).TypeSpec), m.GetParameter(k).Type, true)) { m = null; break; }
          }

          if (m == null)
            continue;
        }

        // The return type is compared only when the header or the candidate has one.
        if (header.ReturnType != null || m.Result.Type != null)
        {
          if (!OverloadResolver.Compare(provider.ResolveType(null, this, document, header.ReturnType), m.Result.Type, true))
            continue;
        }

        method = m as CodeCompletion.IMethod;
        break;
      }

      // The directives are cleared on every path, so the document does not keep them after the
      // search.
      document.Directives = null;
      return method;
    }

    #region Get stuff
    public override CoreModel.ConstantSymbol GetConst(CoreModel.TypeFindMethodsMask aKind, string aName)
    {
      int h = CoreModel.Helpers.GetStringHash(aName);

      for (int i = mc.Count - 1; i >= 0; i--)
      {
        CoreModel.IConstant cns = mc[i];
        if (cns.NameHash == h && cns.NormalizedName == aName)
          return new GlobalConstant(cns);
      }
      return null;
    }

    public override CoreModel.ConstantSymbol[] GetConsts(CoreModel.TypeFindMethodsMask aKind)
    {
      // Each constant is handed out as the compiler's symbol standing for it (GlobalConstant).
      return mc.ConvertAll(c => (CoreModel.ConstantSymbol)new GlobalConstant(c)).ToArray();
    }

    public override void GetStaticMethods(CoreModel.TypeFindMethodsMask aKind, string aName, MethodList ls)
    {
      int hash = CoreModel.Helpers.GetStringHash(aName);

      for (int i = md.Count - 1; i >= 0; --i)
      {
        CodeCompletion.IMethod m = md[i];
        if (m.Index == hash && m.NormalizedName == aName)
          ls.Add(m);
      }
    }

    public override CoreModel.FieldSymbol GetStaticVar(CoreModel.TypeFindMethodsMask aKind, string aName)
    {
      int h = CoreModel.Helpers.GetStringHash(aName);

      for (int i = mb.Count - 1; i >= 0; i--)
      {
        IPropertyElement v = mb[i];
        if (v.Index == h && v.NormalizedName == aName)
          return new GlobalVariable(v);
      }
      return null;
    }

    public override bool HasConst(CoreModel.TypeFindMethodsMask aKind, string aName)
    {
      return GetConst(aKind, aName) != null;
    }

    /// <summary>
    /// Like HasStaticMethod, but only overloads with at least one generic parameter count.
    /// </summary>
    public override bool HasStaticGenericMethod(CoreModel.TypeFindMethodsMask aKind, string aName)
    {
      int h = CoreModel.Helpers.GetStringHash(aName);
      for (int i = md.Count - 1; i >= 0; i--)
      {
        CodeCompletion.IMethod m = md[i];
        if (m.Index == h && m.NormalizedName == aName
          && m.GenericParameterCount > 0)
          return true;
      }
      return false;
    }

    public override bool HasStaticMethod(CoreModel.TypeFindMethodsMask aKind, string aName)
    {
      int h = CoreModel.Helpers.GetStringHash(aName);

      for (int i = md.Count - 1; i >= 0; i--)
      {
        CodeCompletion.IMethod m = md[i];
        if (m.Index == h && m.NormalizedName == aName)
          return true;
      }
      return false;
    }

    public override bool HasStaticVar(CoreModel.TypeFindMethodsMask aKind, string aName)
    {
      return GetStaticVar(aKind, aName) != null;
    }
    #endregion

    #region Properties

    public override string FullName { get { return namespaceName + ".__Global"; } }
    public override TypeReference ParentType { get { return provider.RootContainer; } }
    public override bool IsRestricted { get { return true; } }
    public override bool IsPublic { get { return true; } }
    public override bool IsSealed { get { return true; } }

    public override CoreModel.TypeKind Kind { get { return CoreModel.TypeKind.Regular; } }
    public override bool IsStatic { get { return true; } }

    /// <summary>A unit's global type is a type of its own, not one declared in a method.</summary>
    public override bool HasMethodScope { get { return false; } }

    #endregion
  }
}
