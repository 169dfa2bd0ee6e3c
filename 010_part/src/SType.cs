using System;
using System.Collections.Specialized;
using System.Windows.Forms;

/// <summary>
/// Only the parent, types and the two name lists hold state. Every other member answers with null,
/// zero, false or an empty string, and GetSourceItem returns null for any index.
/// </summary>
public sealed class ClassContainer : SourceLocation, ISourceElement, ISourceItemList, DisplayContext {
    private ClassSymbol fParent;
    private TypeSymbol[] fTypes;
    /// <summary>
    /// Both lists are created with the object and have no setter, so they are never null and
    /// callers fill them in place.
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

    public TypeSymbol[] Types {
      get {
          return fTypes;
      }
      set {
          // The array is kept as given, not copied, so later changes the caller makes to it show
          // through Types.
          fTypes = value;
      }
    }

    object ISourceElement.Tag {
      get {
        return null;
      }
      // Assigned values are discarded, so Tag still reads null afterwards.
      set {
      }
    }

    MemberKind ISourceElement.Kind {
      get {
        return MemberKind.None;
      }
    }

    string ISourceElement.Name {
      get {
        return "";
      }
    }

    string ISourceElement.FileName {
      get {
        return "";
      }
    }

    int ISourceElement.Offset {
      get {
        return 0;
      }
    }

    int ISourceItemList.Count {
      get {
        return 0;
      }
    }

    SourceItem ISourceItemList.GetSourceItem( int Index ) {
      return null;
    }

    public bool IsPlaceholder {
      get {
        return false;
      }
    }

    public TypeSymbol BaseType {
      get {
        return null;
      }
    }

    public ItemList Scope {
      get {
        return null;
      }
    }

    string DisplayContext.Description {
      get {
        return null;
      }
    }

    public string Location {
      get {
        return null;
      }
    }

    public TypeSymbol FindType( int Index ) {
      return null;
    }

    public TypeSymbol GetEnclosing() {
      return null;
    }

    public TypeSymbol GetNested( int Index ) {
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

    public Metadata Metadata {
      get {
        return null;
      }
    }
}

public class FieldReference : TypeSymbol
{
    private int fParamNumber;

    public override SymbolKind Kind {
      get {
          return SymbolKind.GenericParameter;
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
    /// This reads the same field as ParamNumber, so setting ParamNumber also changes
    /// GenParameterNo.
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

    public FieldReference(object aScopeRef, OverloadResolver aResolver, int aIndex) : base( aScopeRef, aResolver ) {
      // The position is stored without a range check.
      fParamNumber = aIndex;
    }
}
