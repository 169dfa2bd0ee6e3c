/*
 * Holds a class's parent symbol, a type-reference array and two string collections, and answers
 * the rest of its interface members with fixed empty, null, false or zero values. Owner is a
 * second name for Parent, and UpperNames for References, over the same storage. The explicit
 * DisplayContext members pass their calls on to the public members, so they give the same fixed
 * answers. FieldReference is a TypeReference that reports itself as a generic parameter and
 * carries the index it was constructed with.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using CoreModel;
using CodeModel;

public sealed partial class ClassContainer : SourceLocation, ICodeNode, INamedElement, DisplayContext {
    private ClassSymbol fParent;
    private TypeReference[] fTypes;
    /// <summary>
    /// Both collections are created with the object, so Names and References never return null.
    /// Callers change the returned collections directly.
    /// </summary>
    private StringCollection m_Names       = new StringCollection();
    private StringCollection m_References  = new StringCollection();

    public ClassContainer() {
    }

    public ClassSymbol Parent {
      get {
          return fParent;
      }
      set {
          fParent = value;
      }
    }

    public StringCollection Names
    {
      get { return m_Names; }
    }

    public StringCollection References
    {
      get { return m_References; }
    }

    /// <summary>The upper-case names (the parsers' name for References).</summary>
    public StringCollection UpperNames
    {
      // Returns the very same collection as References, so an entry added through one is seen
      // through the other. Nothing here changes the case of the strings.
      get { return m_References; }
    }

    /// <summary>The class the parameters belong to (the parsers' name for Parent).</summary>
    public ClassSymbol Owner
    {
      // Reads and writes the same fParent as Parent, so setting Owner also changes Parent.
      get { return fParent; }
      set { fParent = value; }
    }

    public TypeReference[] Types {
      get {
          return fTypes;
      }
      set {
          fTypes = value;
      }
    }

    /// <summary>
    /// Reading always gives null, and the setter drops the assigned value.
    /// </summary>
    public object Tag {
      get {
        return null;
      }
      set {
      }
    }

    public MemberKind Kind {
      get {
        return MemberKind.None;
      }
    }

    public string Name {
      get {
        return "";
      }
    }

    public string FileName {
      get {
        return "";
      }
    }

    public int Offset {
      get {
        return 0;
      }
    }

    public int Count {
      get {
        return 0;
      }
    }

    public IAttributeData GetSourceItem( int Index ) {
      return null;
    }

    public bool IsPlaceholder {
      get {
        return false;
      }
    }

    public TypeReference BaseType {
      get {
        return null;
      }
    }

    public ItemList Scope {
      get {
        return null;
      }
    }

    string DisplayContext.ContextName {
      get {
        return null;
      }
    }

    public string Location {
      get {
        return null;
      }
    }

    public TypeReference FindType( int Index ) {
      return null;
    }

    public TypeReference GetEnclosing() {
      return null;
    }

    public TypeReference GetNested( int Index ) {
      return null;
    }

    public bool IsValid {
      get {
        return false;
      }
    }

    public ScopeList Modifiers {
      get {
          return null;
        }
        set {
        }
    }

    public ClassSymbol Metadata {
      get {
        return null;
      }
    }

    // CoreModel.DisplayContext as the resolvers read the current member, answered by the members above.
    bool DisplayContext.IsStatic { get { return false; } }
    bool DisplayContext.IsExternal { get { return IsPlaceholder; } }
    TypeReference DisplayContext.SelfType { get { return BaseType; } }
    ClassSymbol DisplayContext.Scope { get { return Metadata; } }
    bool DisplayContext.IsGenericContext { get { return IsValid; } }
    /// <summary>
    /// Each index is passed on unchanged: GetParameterType(2) calls FindType(2), which returns
    /// null.
    /// </summary>
    TypeReference DisplayContext.GetParameterType( int index ) { return FindType(index); }
    TypeReference DisplayContext.GetResultType() { return GetEnclosing(); }
    TypeReference DisplayContext.GetGenericArgument( int index ) { return GetNested(index); }
    /// <summary>
    /// Answers null directly, with no public member behind it.
    /// </summary>
    TypeReference DisplayContext.GetLocalType( int index ) { return null; }
}

public class FieldReference : TypeReference
{
    /// <summary>
    /// Set from the constructor's index and read by both ParamNumber and GenParameterNo.
    /// </summary>
    private int fParamNumber;

    public override TypeKind Kind {
      get {
          return TypeKind.GenericParameter;
      }
    }

    public override bool HasMethodScope {
      get {
        return false;
      }
    }

    public int ParamNumber {
      get {
          return fParamNumber;
      }
      set {
          fParamNumber = value;
      }
    }

    /// <summary>
    /// Mirrors ParamNumber, so after ParamNumber = 3 this also reports 3.
    /// </summary>
    public override int GenParameterNo {
      get {
          return fParamNumber;
      }
    }

    public override string FullName {
      get {
        return "";
      }
    }

    /// <summary>
    /// Scope and resolver go to the base TypeReference, and aIndex becomes the parameter number.
    /// </summary>
    public FieldReference(object aScopeRef, OverloadResolver aResolver, int aIndex) : base( aScopeRef, aResolver ) {
      fParamNumber = aIndex;
    }
}
