/*
 * Supplies the OCL evaluator with its built-in types and with helpers that wrap .NET values into
 * evaluation nodes and read them back. The constructor builds each scalar type from the type
 * system's predefined classifiers, then derives the list types from those scalars' collection
 * types. The service properties are assigned afterwards through their setters, and the MakeNew*
 * and CreateNew* helpers go through VariableFactory, so it must be set before those are called.
 * Reading goes through ConvertElement, which asks the stored element's UML type to convert its
 * value to the requested type; a missing value gives a fixed default. Classifiers outside the
 * built-ins get a cached wrapper from GetOclTypeFor.
 */
using System;
using Eco.Exceptions;
using Eco.ObjectRepresentation;
using Eco.Ocl.Support;
using Eco.Services;
using Eco.UmlRt;

namespace Eco.Ocl.Impl
{
  public class OclSupport : IOclOperationSupport
  {
    /// <summary>
    /// Type system given to the constructor; each predefined scalar type below wraps one of its
    /// PredefinedTypes classifiers.
    /// </summary>
    private IEcoTypeSystem m_Model;
    private IOclType m_BooleanType;
    private IOclType m_ByteType;
    private IOclType m_SByteType;
    private IOclType m_Int64Type;
    private IOclType m_Int16Type;
    private IOclType m_UInt16Type;
    private IOclType m_IntegerType;
    private IOclType m_RealType;
    private IOclType m_DecimalType;
    private IOclType m_TimeSpanType;
    private IOclType m_DateTimeType;
    private IOclType m_StringType;
    private IOclType m_OclSortDirection;
    private IOclType m_ListType;
    private IOclType m_ObjectType;
    private IOclType m_TypeType;
    private IOclType m_AnyType;
    private IOclType m_EnumLiteralType;
    /// <summary>
    /// Each list-type field wraps the CollectionType of a scalar's UML type. For example,
    /// NumericListType is the collection of Double, and ConstraintListType is the collection of
    /// Boolean.
    /// </summary>
    private IOclType m_NumericListType;
    private IOclType m_DecimalListType;
    private IOclType m_Int64ListType;
    private IOclType m_IntegerListType;
    private IOclType m_TimeSpanListType;
    private IOclType m_DateTimeListType;
    private IOclType m_StringListType;
    private IOclType m_ConstraintListType;
    private IOclType m_ObjectListType;
    /// <summary>
    /// These service references start null and are filled only through the public setters. Nothing
    /// in this class checks them before use.
    /// </summary>
    private IVariableFactoryService m_VariableFactory;
    private IObjectFactoryService m_ObjectFactory;
    private IExternalIdService m_ExternalIdService;
    private IPersistenceService m_PersistenceService;
    private IUndoService m_UndoService;
    private IOclService m_OclService;
    private IExtentService m_ExtentService;
    private IVersionService m_VersionService;
    private IAutoSubscriptionService m_AutoSubscriptionService;
    private IEcoServiceProvider m_ServiceProvider;

    public bool CanEvaluate => true;

    public IEcoTypeSystem Model
    {
      get => this.m_Model;
      private set => this.m_Model = value;
    }

    public IOclType BooleanType
    {
      get => this.m_BooleanType;
      private set => this.m_BooleanType = value;
    }

    public IOclType ByteType
    {
      get => this.m_ByteType;
      private set => this.m_ByteType = value;
    }

    public IOclType SByteType
    {
      get => this.m_SByteType;
      private set => this.m_SByteType = value;
    }

    public IOclType Int64Type
    {
      get => this.m_Int64Type;
      private set => this.m_Int64Type = value;
    }

    public IOclType Int16Type
    {
      get => this.m_Int16Type;
      private set => this.m_Int16Type = value;
    }

    public IOclType UInt16Type
    {
      get => this.m_UInt16Type;
      private set => this.m_UInt16Type = value;
    }

    public IOclType IntegerType
    {
      get => this.m_IntegerType;
      private set => this.m_IntegerType = value;
    }

    public IOclType RealType
    {
      get => this.m_RealType;
      private set => this.m_RealType = value;
    }

    public IOclType DecimalType
    {
      get => this.m_DecimalType;
      private set => this.m_DecimalType = value;
    }

    public IOclType TimeSpanType
    {
      get => this.m_TimeSpanType;
      private set => this.m_TimeSpanType = value;
    }

    public IOclType DateTimeType
    {
      get => this.m_DateTimeType;
      private set => this.m_DateTimeType = value;
    }

    public IOclType StringType
    {
      get => this.m_StringType;
      private set => this.m_StringType = value;
    }

    public IOclType OclSortDirection
    {
      get => this.m_OclSortDirection;
      private set => this.m_OclSortDirection = value;
    }

    public IOclType ListType
    {
      get => this.m_ListType;
      private set => this.m_ListType = value;
    }

    public IOclType ObjectType
    {
      get => this.m_ObjectType;
      private set => this.m_ObjectType = value;
    }

    public IOclType TypeType
    {
      get => this.m_TypeType;
      private set => this.m_TypeType = value;
    }

    /// <summary>
    /// A variable parameter takes a value of any type.
    /// </summary>
    public IOclType VariableType
    {
      get => this.AnyType;
    }

    public IOclType AnyType
    {
      get => this.m_AnyType;
      private set => this.m_AnyType = value;
    }

    public IOclType EnumLiteralType
    {
      get => this.m_EnumLiteralType;
      private set => this.m_EnumLiteralType = value;
    }

    public IOclType NumericListType
    {
      get => this.m_NumericListType;
      private set => this.m_NumericListType = value;
    }

    public IOclType DecimalListType
    {
      get => this.m_DecimalListType;
      private set => this.m_DecimalListType = value;
    }

    public IOclType Int64ListType
    {
      get => this.m_Int64ListType;
      private set => this.m_Int64ListType = value;
    }

    public IOclType IntegerListType
    {
      get => this.m_IntegerListType;
      private set => this.m_IntegerListType = value;
    }

    public IOclType TimeSpanListType
    {
      get => this.m_TimeSpanListType;
      private set => this.m_TimeSpanListType = value;
    }

    public IOclType DateTimeListType
    {
      get => this.m_DateTimeListType;
      private set => this.m_DateTimeListType = value;
    }

    public IOclType StringListType
    {
      get => this.m_StringListType;
      private set => this.m_StringListType = value;
    }

    public IOclType ConstraintListType
    {
      get => this.m_ConstraintListType;
      private set => this.m_ConstraintListType = value;
    }

    public IOclType ObjectListType
    {
      get => this.m_ObjectListType;
      private set => this.m_ObjectListType = value;
    }

    /// <summary>
    /// Builds every element this class creates, in MakeNew, CreateNewConstant, CreateNewVariable
    /// and CreateNewSimpleVariable.
    /// </summary>
    public IVariableFactoryService VariableFactory
    {
      get => this.m_VariableFactory;
      set => this.m_VariableFactory = value;
    }

    public IObjectFactoryService ObjectFactory
    {
      get => this.m_ObjectFactory;
      set => this.m_ObjectFactory = value;
    }

    public IExternalIdService ExternalIdService
    {
      get => this.m_ExternalIdService;
      set => this.m_ExternalIdService = value;
    }

    public IPersistenceService PersistenceService
    {
      get => this.m_PersistenceService;
      set => this.m_PersistenceService = value;
    }

    public IUndoService UndoService
    {
      get => this.m_UndoService;
      set => this.m_UndoService = value;
    }

    public IOclService OclService
    {
      get => this.m_OclService;
      set => this.m_OclService = value;
    }

    public IExtentService ExtentService
    {
      get => this.m_ExtentService;
      set => this.m_ExtentService = value;
    }

    public IVersionService VersionService
    {
      get => this.m_VersionService;
      set => this.m_VersionService = value;
    }

    public IAutoSubscriptionService AutoSubscriptionService
    {
      get => this.m_AutoSubscriptionService;
      set => this.m_AutoSubscriptionService = value;
    }

    public IEcoServiceProvider ServiceProvider
    {
      get => this.m_ServiceProvider;
      set => this.m_ServiceProvider = value;
    }

    /// <summary>
    /// Maps each classifier passed to GetOclTypeFor to a single wrapper, so repeated lookups return
    /// the same instance. The built-in types made in the constructor are not entered here, so a
    /// lookup of the Int32 classifier yields a different object than IntegerType.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<Eco.UmlRt.IClassifier, Eco.Ocl.Support.IOclType> m_TypeCache = new System.Collections.Generic.Dictionary<Eco.UmlRt.IClassifier, Eco.Ocl.Support.IOclType>();

    /// <summary>
    /// Only the type system is taken here; the services must be assigned afterwards through the
    /// property setters.
    /// </summary>
    public OclSupport(IEcoTypeSystem TypeSystem)
    {
      this.Model = TypeSystem;
      this.OclService = this.OclService;
      // The type, any, enum-literal, any-object, any-list and object-list types come from static
      // factories on OclTypeImpl rather than from a classifier of the type system.
      this.TypeType = (IOclType) OclTypeImpl.TypeType();
      this.AnyType = (IOclType) OclTypeImpl.AnyType();
      this.RealType = (IOclType) new OclTypeImpl((IClassifier) TypeSystem.PredefinedTypes.Double);
      this.EnumLiteralType = (IOclType) OclTypeImpl.EnumLiteralType();
      this.IntegerType = (IOclType) new OclTypeImpl((IClassifier) TypeSystem.PredefinedTypes.Int32);
      this.StringType = (IOclType) new OclTypeImpl((IClassifier) TypeSystem.PredefinedTypes.String_);
      this.ByteType = (IOclType) new OclTypeImpl((IClassifier) TypeSystem.PredefinedTypes.Byte);
      this.SByteType = (IOclType) new OclTypeImpl((IClassifier) TypeSystem.PredefinedTypes.SByte);
      this.Int64Type = (IOclType) new OclTypeImpl((IClassifier) TypeSystem.PredefinedTypes.Int64);
      this.Int16Type = (IOclType) new OclTypeImpl((IClassifier) TypeSystem.PredefinedTypes.Int16);
      this.UInt16Type = (IOclType) new OclTypeImpl((IClassifier) TypeSystem.PredefinedTypes.UInt16);
      this.BooleanType = (IOclType) new OclTypeImpl((IClassifier) TypeSystem.PredefinedTypes.Boolean);
      this.DecimalType = (IOclType) new OclTypeImpl((IClassifier) TypeSystem.PredefinedTypes.Decimal);
      this.DateTimeType = (IOclType) new OclTypeImpl((IClassifier) TypeSystem.PredefinedTypes.DateTime);
      this.TimeSpanType = (IOclType) new OclTypeImpl((IClassifier) TypeSystem.PredefinedTypes.TimeSpan);
      this.OclSortDirection = (IOclType) new OclTypeImpl((IClassifier) TypeSystem.PredefinedTypes.OclSortDirection);
      this.ObjectType = (IOclType) OclTypeImpl.AnyObjectType();
      this.ListType = (IOclType) OclTypeImpl.AnyListType();
      this.ObjectListType = (IOclType) OclTypeImpl.ObjectListType();
      // These lines read UMLType.CollectionType from scalar types assigned above, so they must
      // stay after those assignments. NumericListType is built on RealType (Double), and
      // ConstraintListType on BooleanType.
      this.NumericListType = (IOclType) new OclTypeImpl((IClassifier) this.RealType.UMLType.CollectionType);
      this.DecimalListType = (IOclType) new OclTypeImpl((IClassifier) this.DecimalType.UMLType.CollectionType);
      this.Int64ListType = (IOclType) new OclTypeImpl((IClassifier) this.Int64Type.UMLType.CollectionType);
      this.IntegerListType = (IOclType) new OclTypeImpl((IClassifier) this.IntegerType.UMLType.CollectionType);
      this.TimeSpanListType = (IOclType) new OclTypeImpl((IClassifier) this.TimeSpanType.UMLType.CollectionType);
      this.DateTimeListType = (IOclType) new OclTypeImpl((IClassifier) this.DateTimeType.UMLType.CollectionType);
      this.StringListType = (IOclType) new OclTypeImpl((IClassifier) this.StringType.UMLType.CollectionType);
      this.ConstraintListType = (IOclType) new OclTypeImpl((IClassifier) this.BooleanType.UMLType.CollectionType);
    }

    /// <summary>
    /// Replaces the node's value with a new variable element of a suitable type, holding
    /// initialValue; all the MakeNew* wrappers below funnel into this method.
    /// </summary>
    private void MakeNew(IOclValue node, IOclType newType, object initialValue)
    {
      IOclType type;
      // If the node already has a type that conforms to newType, that more specific type is kept
      // instead of being replaced by newType. A node of a type that does not conform is retyped to
      // newType.
      if (node.OclType.ConformsTo(newType))
        type = node.OclType;
      else
        type = newType;
      // A variable is created here rather than a constant, so the element stays writable after its
      // first value is set.
      IElement elemm = this.VariableFactory.CreateVariable(type.UMLType);
      elemm.AsObject = initialValue;
      // The node receives the element as owned, so a later TransferOrClone from this node hands it
      // over rather than cloning it.
      node.SetOwnedElement(elemm);
    }

    /// <summary>
    /// Each wrapper boxes the value and names its target type. Numeric means a double stored as
    /// RealType, and Integer means an int stored as IntegerType.
    /// </summary>
    public void MakeNewNumeric(IOclValue node, double value) => this.MakeNew(node, this.RealType, (object) value);

    public void MakeNewDecimal(IOclValue node, Decimal value) => this.MakeNew(node, this.DecimalType, (object) value);

    public void MakeNewString(IOclValue node, string value) => this.MakeNew(node, this.StringType, (object) value);

    public void MakeNewInteger(IOclValue node, int value) => this.MakeNew(node, this.IntegerType, (object) value);

    public void MakeNewTimeSpan(IOclValue node, System.TimeSpan value) => this.MakeNew(node, this.TimeSpanType, (object) value);

    public void MakeNewDateTime(IOclValue node, System.DateTime value) => this.MakeNew(node, this.DateTimeType, (object) value);

    public void MakeNewInt64(IOclValue node, long value) => this.MakeNew(node, this.Int64Type, (object) value);

    public void MakeNewBoolean(IOclValue node, bool value) => this.MakeNew(node, this.BooleanType, (object) value);

    /// <summary>
    /// Gives dest the same value as source. An owned value is passed on with TransferValue, while a
    /// borrowed one is cloned so that dest owns its own element.
    /// </summary>
    public void TransferOrClone(IOclValue source, IOclValue dest)
    {
      // Type nodes hold a classifier rather than an element, so there is nothing to transfer.
      if (source.IsTypeNode)
        throw new EcoInternalErrorException("Cant't make type writeable");
      if (source.Element == null)
      {
        // A missing source element leaves dest referencing null instead of owning an empty
        // variable.
        dest.SetReferenceElement((IElement) null);
      }
      else
      {
        // Only values the source owns may be handed over; a referenced element is copied instead,
        // so the element it came from is not taken.
        if (source.OwnsValue)
          source.TransferValue(dest);
        else
          dest.SetOwnedElement(source.Element.CloneValue(false));
      }
    }

    /// <summary>
    /// Each GetAs* reader returns a fixed default when the element or its boxed value is null. Here
    /// that default is false; elsewhere it is 0, DateTime.MinValue, TimeSpan.Zero, an empty string
    /// or a decimal zero. Otherwise the element converts its value to the target type, and the cast
    /// then unboxes it, which requires ConvertAsObject to return exactly that boxed type.
    /// </summary>
    public bool GetAsBoolean(IOclValue Node) => Node.Element == null || Node.Element.AsObject == null ? false : (bool) this.ConvertElement(this.BooleanType, Node.Element);

    public int GetAsInteger(IOclValue Node) => Node.Element == null || Node.Element.AsObject == null ? 0 : (int) this.ConvertElement(this.IntegerType, Node.Element);

    /// <summary>
    /// The IElement overloads apply the same null default and conversion to a bare element, for
    /// callers that do not have a node.
    /// </summary>
    public int GetAsInteger(IElement Element) => Element == null || Element.AsObject == null ? 0 : (int) this.ConvertElement(this.IntegerType, Element);

    public System.DateTime GetAsDateTime(IOclValue Node) => Node.Element == null || Node.Element.AsObject == null ? System.DateTime.MinValue : (System.DateTime) this.ConvertElement(this.DateTimeType, Node.Element);

    public System.TimeSpan GetAsTimeSpan(IOclValue Node) => Node.Element == null || Node.Element.AsObject == null ? System.TimeSpan.Zero : (System.TimeSpan) this.ConvertElement(this.TimeSpanType, Node.Element);

    public System.TimeSpan GetAsTimeSpan(IElement Element) => Element == null || Element.AsObject == null ? System.TimeSpan.Zero : (System.TimeSpan) this.ConvertElement(this.TimeSpanType, Element);

    public double GetAsNumeric(IOclValue Node) => Node.Element == null || Node.Element.AsObject == null ? 0.0 : (double) this.ConvertElement(this.RealType, Node.Element);

    public double GetAsNumeric(IElement Element) => Element == null || Element.AsObject == null ? 0.0 : (double) this.ConvertElement(this.RealType, Element);

    public string GetAsString(IOclValue Node) => Node.Element == null || Node.Element.AsObject == null ? "" : (string) this.ConvertElement(this.StringType, Node.Element);

    public Decimal GetAsDecimal(IOclValue Node) => Node.Element == null || Node.Element.AsObject == null ? new Decimal(0) : (Decimal) this.ConvertElement(this.DecimalType, Node.Element);

    public Decimal GetAsDecimal(IElement Element) => Element == null || Element.AsObject == null ? new Decimal(0) : (Decimal) this.ConvertElement(this.DecimalType, Element);

    /// <summary>
    /// Only type nodes yield a classifier; any value node gives null, even one whose element
    /// describes a type.
    /// </summary>
    public IClassifier GetAsType(IOclValue Node) => Node.IsTypeNode ? Node.ClassifierValue : (IClassifier) null;

    public long GetAsInt64(IOclValue Node) => Node.Element == null || Node.Element.AsObject == null ? 0L : (long) this.ConvertElement(this.Int64Type, Node.Element);

    public long GetAsInt64(IElement Element) => Element == null || Element.AsObject == null ? 0L : (long) this.ConvertElement(this.Int64Type, Element);

    /// <summary>
    /// Returns null both when the node has no element and when its element is not a collection; no
    /// conversion is tried.
    /// </summary>
    public IElementCollection GetAsList(IOclValue Node) => Node.Element as IElementCollection;

    /// <summary>
    /// The value is passed to the factory together with the formal argument's UML type, which
    /// decides the element's type.
    /// </summary>
    public IElement CreateNewConstant(IOclType formalArgument, object value) => this.VariableFactory.CreateConstant(formalArgument.UMLType, value);

    public IElement CreateNewVariable(IOclType FormalArgument) => this.VariableFactory.CreateVariable(FormalArgument.UMLType);

    /// <summary>
    /// Unlike CreateNewVariable, this method seeds the variable with the data type's
    /// DefaultContent, so it never starts with whatever value the factory gives a new variable.
    /// </summary>
    public IElement CreateNewSimpleVariable(ISimpleType DataType)
    {
        IElement elemm = this.VariableFactory.CreateVariable((IClassifier) DataType);
      elemm.AsObject = DataType.DefaultContent;
      return elemm;
    }

    /// <summary>
    /// The conversion is decided by the element's own UML type, not by toType. toType only names
    /// the target classifier.
    /// </summary>
    public object ConvertElement(IOclType toType, IElement element) => element.UmlType.ConvertAsObject(element.AsObject, toType.UMLType);

    /// <summary>
    /// Returns the cached wrapper for the classifier, creating and storing one on the first
    /// request. A null classifier makes the dictionary lookup throw ArgumentNullException.
    /// </summary>
    public IOclType GetOclTypeFor(IClassifier classifier)
    {
      IOclType oclType;
      if (!this.m_TypeCache.TryGetValue(classifier, out oclType))
      {
        oclType = (IOclType) new OclTypeImpl(classifier);
        this.m_TypeCache[classifier] = oclType;
      }
      return oclType;
    }
  }
}
