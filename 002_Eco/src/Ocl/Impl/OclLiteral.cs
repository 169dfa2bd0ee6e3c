/*
 * Literal node types for parse trees, each dispatching to its own visitor method; they store
 * parsed constant values in public fields or properties, and only the collection literal has child
 * nodes to release.
 */
using System;
using Eco.ObjectRepresentation;

namespace Eco.Ocl.Impl {
  /// <summary>
  /// Base literal; subclasses override AcceptVisitor so that each reaches a more specific visitor
  /// method.
  /// </summary>
  public class TBoldOclLiteral : OclNode {
    public TBoldOclLiteral() : base() {}
    public override void AcceptVisitor(OclVisitor V) { V.VisitTBoldOclLiteral(this); }
  }


  public class TBoldOClCollectionLiteral : TBoldOclLiteral {
    /// <summary>
    /// When true, RangeStart and RangeStop describe the contents; otherwise Elements holds them.
    /// Either side may stay null.
    /// </summary>
    public bool IsRange = false;
    public TBOCollectionKind CollectionKind;
    public OclNode RangeStart = null;
    public OclNode RangeStop = null;
    public TBoldOclNodeList Elements = null;    

    public TBoldOClCollectionLiteral() : base() { }

    public override void AcceptVisitor(OclVisitor V) { V.VisitTBoldOclCollectionLiteral(this); }

    /// <summary>
    /// Releases this node's referenced value first, then each non-null child, so unowned values
    /// held anywhere below this literal are dropped.
    /// </summary>
    public override void ClearReferencedValues() {
      base.ClearReferencedValues();
      if (Elements != null) {
        Elements.ClearReferencedValues();
      }
      if (RangeStart != null) {
        RangeStart.ClearReferencedValues();
      }
      if (RangeStop != null) {
        RangeStop.ClearReferencedValues();
      }
    }

  }

  public class TBoldOclNumericLiteral : TBoldOclLiteral {
    public double FloatValue = 0;

    public TBoldOclNumericLiteral() : base() { }

    public override void AcceptVisitor(OclVisitor V) { V.VisitTBoldOclNumericLiteral(this); }
  }

  /// <summary>
  /// Derives from the numeric literal, so an integer literal also carries the inherited FloatValue,
  /// which this class never sets itself.
  /// </summary>
  public class TBoldOclIntLiteral : TBoldOclNumericLiteral {
    public int IntValue = 0;

    public TBoldOclIntLiteral() : base() { }

    public override void AcceptVisitor(OclVisitor V) { V.VisitTBoldOclIntLiteral(this); }
  }


  public class TBoldOclStrLiteral : TBoldOclLiteral {
    public string StrValue = string.Empty;

    public TBoldOclStrLiteral() : base() { }

    public override void AcceptVisitor(OclVisitor V) { V.VisitTBoldOclStrLiteral(this); }
  }

  /// <summary>
  /// Shared base for the date and time literals below; it adds no fields of its own.
  /// </summary>
  public class TBoldOclMomentLiteral : TBoldOclLiteral {
    public TBoldOclMomentLiteral() : base() { }

    public override void AcceptVisitor(OclVisitor V) { V.VisitTBoldOclMomentLiteral(this); }

  }

  public class TBoldOclDateLiteral : TBoldOclMomentLiteral {
    private DateTime fDateTimeValue;
    public DateTime DateValue { get { return fDateTimeValue; } set { fDateTimeValue = value; } }

    public TBoldOclDateLiteral() : base() { }

    public override void AcceptVisitor(OclVisitor V) { V.VisitTBoldOclDateLiteral(this); }

  }

  public class TBoldOclTimeLiteral : TBoldOclMomentLiteral {
    private TimeSpan fTimeValue;
    public TimeSpan TimeValue { get { return fTimeValue; } set { fTimeValue = value; } }

    public TBoldOclTimeLiteral() : base() { }

    public override void AcceptVisitor(OclVisitor V) { V.VisitTBoldOclTimeLiteral(this); }

  }

  /// <summary>
  /// Holds an enum literal by name only, unlike the typed variant, which keeps the resolved
  /// enumeration type and literal objects.
  /// </summary>
  public class TBoldOclNamedEnumLiteral : TBoldOclLiteral, Eco.Ocl.Support.IOclNamedEnumLiteral {
    private string fName = string.Empty;
    public string Name { get { return fName; } set { fName = value; } }

    public TBoldOclNamedEnumLiteral() : base() { }

    public override void AcceptVisitor(OclVisitor V) { V.VisitTBoldOclNamedEnumLiteral(this); }

  }

  public class TBoldOclTypedEnumLiteral : TBoldOclLiteral {

    private Eco.UmlRt.IEnumerationType fEnumType = null;
    private Eco.UmlRt.IEnumerationLiteral fEnumValue = null;

    public Eco.UmlRt.IEnumerationType EnumType { get { return fEnumType; } set { fEnumType = value; } }
    public Eco.UmlRt.IEnumerationLiteral EnumValue { get { return fEnumValue; } set { fEnumValue = value; } }
    
    public TBoldOclTypedEnumLiteral() : base() { }

    public override void AcceptVisitor(OclVisitor V) { V.VisitTBoldOclTypedEnumLiteral(this); }


  }

}
