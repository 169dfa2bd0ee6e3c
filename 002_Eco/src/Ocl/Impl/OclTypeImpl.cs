/*
 * OCL type descriptors: an instance either wraps a UML classifier or is one of six named sentinel
 * singletons (Any, Type, Any Object, Collection(Any), Collection(Any Object) and Enum Literal)
 * that have no classifier. Sentinels are recognized by reference, while classifier wrappers are
 * created fresh on each call, so two wrappers of one classifier are equal only through IsSameType.
 * Conformance, least-common-type and element/collection derivations combine both kinds, falling
 * back to sentinels when the UML model gives no answer.
 */
using System;
using Eco.Ocl.Support;

namespace Eco.Ocl.Impl {
  public class OclTypeImpl : IInternalTypeAccess, IOclType {
    private static OclTypeImpl C_AnyInstance = null;
    private static OclTypeImpl C_TypeInstance = null;
    private static OclTypeImpl C_ObjectInstance = null;
    private static OclTypeImpl C_AnyListInstance = null;
    private static OclTypeImpl C_ObjectListInstance = null;
    private static OclTypeImpl C_EnumLiteralInstance = null;

    /// <summary>
    /// Null exactly for the sentinel instances built by the string constructor.
    /// </summary>
    private UmlRt.IClassifier fUMLTYpe = null;

    /// <summary>
    /// Throws for sentinels, so callers test HasUmlType first, as LeastCommonType does before
    /// reading it.
    /// </summary>
    public UmlRt.IClassifier UMLType {
      get {
        if (fUMLTYpe != null) {
          return fUMLTYpe;
        }
        else {
          throw new Eco.Exceptions.EcoInternalErrorException("Formal argument lacks UMLType");
        }
      }
    }
    
    private string fName = string.Empty;

    public OclTypeImpl(UmlRt.IClassifier UMLType) {
      if (UMLType == null) {
        throw new ArgumentNullException("UMLType");
      }
      fUMLTYpe = UMLType;
      fName = UMLType.Name;
    }

    /// <summary>
    /// Creates the sentinels once per type; the static accessors below return these same objects,
    /// which is what makes the reference comparisons valid.
    /// </summary>
    static OclTypeImpl() {
      C_AnyInstance = new OclTypeImpl("<Any>");
      C_TypeInstance = new OclTypeImpl("<Type>");
      C_ObjectInstance = new OclTypeImpl("<Any Object>");
      C_AnyListInstance = new OclTypeImpl("Collection(<Any>)");
      C_ObjectListInstance = new OclTypeImpl("Collection(<Any Object>)");
      C_EnumLiteralInstance = new OclTypeImpl("<Enum Literal>");
    }

    public static OclTypeImpl AnyType() {
      OclTypeImpl result = C_AnyInstance;
      return result;
    }

    public static OclTypeImpl EnumLiteralType() {
      OclTypeImpl result = C_EnumLiteralInstance;
      return result;
    }

    public static OclTypeImpl AnyListType() {
      OclTypeImpl result = C_AnyListInstance;
      return result;
    }

    public static OclTypeImpl ObjectListType() {
      OclTypeImpl result = C_ObjectListInstance;
      return result;
    }

    public static OclTypeImpl AnyObjectType() {
      OclTypeImpl result = C_ObjectInstance;
      return result;
    }

    public static OclTypeImpl TypeType() {
      OclTypeImpl result = C_TypeInstance;
      return result;
    }

    /// <summary>
    /// Example: a Class type checked against Collection(&lt;Any Object&gt;) matches the list
    /// branch. The receiver is not a list, so it is rechecked against the element type &lt;Any
    /// Object&gt;, and IsObjectType returns true. Any list conforms to &lt;Any&gt;, because
    /// &lt;Any&gt; is not a list type.
    /// </summary>
    public bool OclConformsTo(OclTypeImpl OclType) {
      bool result;
      if (object.ReferenceEquals(this, OclType)) {
        result = true;
      } else if (OclType.IsListType()) {
        if (IsListType()) {
          result = ElementType().OclConformsTo(OclType.ElementType());
        }
        else {
          // A single value conforms to a collection type when it conforms to that collection's
          // element type.
          result = OclConformsTo(OclType.ElementType());
        }
      } else if (object.ReferenceEquals(OclType, AnyType())) {
        result = true;
      } else if (object.ReferenceEquals(OclType, AnyObjectType())) {
        result = IsObjectType();
      } else if (object.ReferenceEquals(this, EnumLiteralType())) {
        result = OclType.IsEnumType();
      } else if (OclType.HasUmlType() && HasUmlType()) {
        result = UMLType.ConformsTo(OclType.UMLType);
      }
      else {
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Identical types return the receiver. If either side is Any or lacks a UML type, the result
    /// is Any. Otherwise, whichever side the other conforms to wins, and failing that, the UML
    /// model's least common classifier is used. With two unrelated classes whose model gives no
    /// common classifier, the result is &lt;Any Object&gt;.
    /// </summary>
    public IOclType LeastCommonType(IOclType OclType) {
      IOclType result;
      if (IsSameType(OclType)) {
        result = this;
      } else if (object.ReferenceEquals(this, AnyType()) ||
        OclType.IsSameType(AnyType()) ||
        !HasUmlType() || !OclType.HasUmlType()) {
        result = AnyType();
      } else if (IsListType()) {
        // Mixing a collection with a non-collection has no common type short of Any.
        if (!OclType.IsListType()) {
          result = AnyType();
        } else {
          UmlRt.IClassifier T;
          if (UMLType.ConformsTo(OclType.UMLType)) {
            result = OclType;
          } else if (OclType.UMLType.ConformsTo(this.UMLType)) {
            result = this;
          } else {
            T = UMLType.LeastCommonType(OclType.UMLType);
            if (T != null) {
              result = new OclTypeImpl(T);
            } else if (IsObjectListType() && OclType.IsObjectListType()) {
              result = ObjectListType();
            } else {
              result = AnyListType();
            }
          }
        }
      } else {
        UmlRt.IClassifier T;
        if (UMLType.ConformsTo(OclType.UMLType)) {
          result = OclType;
        } else if (OclType.UMLType.ConformsTo(UMLType)) {
          result = this;
        } else {
          T = UMLType.LeastCommonType(OclType.UMLType);
          if (T != null) {
            result = new OclTypeImpl(T);
          } else if (IsObjectType() && OclType.IsObjectType()) {
            result = AnyObjectType();
          } else {
            result = AnyType();
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Sentinels count as lists only when they are the two collection singletons.
    /// </summary>
    public bool IsListType() {
      bool result;
      if (fUMLTYpe != null) {
        result = fUMLTYpe.ClassifierType == UmlRt.ClassifierType.Collection;
      } else {
        result = object.ReferenceEquals(this, AnyListType()) ||
          object.ReferenceEquals(this, ObjectListType());
      }
      return result;
    }


    public bool IsFeaturedType() {
      bool result = IsTupleType() || IsObjectType();
      return result;
    }

    public bool IsTupleType() {
      bool result = (fUMLTYpe != null) &&
        fUMLTYpe.ClassifierType == UmlRt.ClassifierType.Tuple;
      return result;
    }

    /// <summary>
    /// Returns true if OclType is a basic object type, i.e. no enum, list or primitive object, return false.
    /// </summary>
    public bool IsObjectType() {
      bool result;
      if (fUMLTYpe != null) {
        result = fUMLTYpe.ClassifierType == UmlRt.ClassifierType.Class;
      } else {
        result = object.ReferenceEquals(this, AnyObjectType());
      }
      return result;
    }

    public bool IsObjectListType() {
      bool result = false;
      if (object.ReferenceEquals(this, ObjectListType())) {
        result = true;
      } else if (fUMLTYpe != null) {
        result = (fUMLTYpe.ClassifierType == UmlRt.ClassifierType.Collection
          && ((UmlRt.ICollectionType)fUMLTYpe).ElementType.ClassifierType == UmlRt.ClassifierType.Class);
      }
      return result;
    }

    /// <summary>
    /// Each call with a UML type returns a new wrapper of the classifier's collection type. Only
    /// the Any and Any Object sentinels map to list sentinels; the others throw.
    /// </summary>
    public OclTypeImpl CollectionType() {
      OclTypeImpl result;
      if (fUMLTYpe != null) {
        result = new OclTypeImpl(fUMLTYpe.CollectionType);
      } else if (object.ReferenceEquals(this, AnyObjectType())) {
        result = ObjectListType();
      } else if (object.ReferenceEquals(this, AnyType())) {
        result = AnyListType();
      } else {
        throw new Eco.Exceptions.EcoInternalErrorException("No collection type available");
      }
      return result;
    }

    /// <summary>
    /// The receiver must wrap a collection classifier, because the UML type is cast to a collection
    /// type to reach its kind-specific variants; sentinels throw.
    /// </summary>
    public IOclType BagType() {
      IOclType result;
      if (fUMLTYpe != null) {
        result = new OclTypeImpl(((UmlRt.ICollectionType)fUMLTYpe).CollectionKinds.BagType);
      } else {
        throw new Eco.Exceptions.EcoInternalErrorException("No collection type available");
      }
      return result;
    }

    public IOclType SetType() {
      IOclType result;
      if (fUMLTYpe != null) {
        result = new OclTypeImpl(((UmlRt.ICollectionType)fUMLTYpe).CollectionKinds.SetType);
      } else {
        throw new Eco.Exceptions.EcoInternalErrorException("No collection type available");
      }
      return result;
    }

    public IOclType SequenceType() {
      IOclType result;
      if (fUMLTYpe != null) {
        result = new OclTypeImpl(((UmlRt.ICollectionType)fUMLTYpe).CollectionKinds.SequenceType);
      } else {
        throw new Eco.Exceptions.EcoInternalErrorException("No collection type available");
      }
      return result;
    }

    public IOclType OrderedSetType() {
      IOclType result;
      if (fUMLTYpe != null) {
        result = new OclTypeImpl(((UmlRt.ICollectionType)fUMLTYpe).CollectionKinds.OrderedSetType);
      } else {
        throw new Eco.Exceptions.EcoInternalErrorException("No collection type available");
      }
      return result;
    }

    public bool HasUmlType() {
      bool result = (fUMLTYpe != null);
      return result;
    }


    /// <summary>
    /// Returns the element type if the receiver represents a list type, otherwise raises an exception. 
    /// Note, return Any if receiver is List(Any).
    /// </summary>
    public OclTypeImpl ElementType() {
      OclTypeImpl result;
      // The UML-backed case returns a new wrapper around the collection's element classifier.
      if (fUMLTYpe != null && IsListType()) {
        result = new OclTypeImpl(((UmlRt.ICollectionType)fUMLTYpe).ElementType);
      } else if (object.ReferenceEquals(this, ObjectListType())) {
        result = AnyObjectType();
      } else if (object.ReferenceEquals(this, AnyListType())) {
        result = AnyType();
      } else {
        throw new Eco.Exceptions.EcoInternalErrorException("No element type available");
      }
      return result;
    }

    public bool IsPrimitiveType() {
      bool result = (fUMLTYpe != null) &&
        fUMLTYpe.ClassifierType == UmlRt.ClassifierType.Primitive;
      return result;
    }

    public bool IsEnumType() {
      // && binds tighter than ||, so the Enum Literal sentinel counts as an enum type even though
      // it has no UML type.
      bool result = (fUMLTYpe != null) &&
        fUMLTYpe.ClassifierType == UmlRt.ClassifierType.Enumeration ||
        object.ReferenceEquals(this, EnumLiteralType());
      return result;
    }


    public OclTypeImpl(string Name) : base() {
      fName = Name;
    }

    /// <summary>
    /// Returns the receiver, which lets IOclType.ConformsTo turn any IInternalTypeAccess argument
    /// back into an OclTypeImpl for OclConformsTo.
    /// </summary>
    public OclTypeImpl GetType() {
      OclTypeImpl result = this;
      return result;
    }


    #region IType Members

    IOclType IOclType.CollectionType {
      get { 
        IOclType result = CollectionType();
        return result;
      }
    }

    /// <summary>
    /// Arguments that do not implement IInternalTypeAccess raise ArgumentException instead of
    /// returning false.
    /// </summary>
    bool IOclType.ConformsTo(IOclType OclType) {
      bool result;
      if (OclType is IInternalTypeAccess) {
        IInternalTypeAccess Y = (IInternalTypeAccess)OclType;
        result = OclConformsTo(Y.GetType());
      } else {
        throw new ArgumentException("Argument does not implement IInternalTypeAccess", "OclType");
      }
      return result;
    }

    IOclType IOclType.ElementType {
      get { 
        IOclType result = ElementType();
        return result;
      }
    }

    /// <summary>
    /// True for primitives, for enumerations and for the Enum Literal sentinel;
    /// OclNode.SetDefaultValue relies on it to read DefaultContent from the UML type.
    /// </summary>
    public bool IsSimpleType() {
      bool result = IsPrimitiveType() || IsEnumType();
      return result;
    }

    #endregion
    #region IType Members

    public bool IsSameType(Eco.Ocl.Support.IOclType oclType) {
      bool result;
      if (oclType is OclTypeImpl) {
        OclTypeImpl y = (OclTypeImpl)oclType;
        if (object.ReferenceEquals(this, y)) {
          result = true;
        } else {
          // Separate wrappers are equal when both wrap the same classifier object, while two
          // different sentinels never match.
          result = HasUmlType() &&
            y.HasUmlType() &&
            (y.UMLType == UMLType);
        }
      } else {
        result = false;
      }
      return result;
    }

    /// <summary>
    /// Returns the classifier's name for wrappers, or the sentinel's label, such as "&lt;Any&gt;".
    /// </summary>
    public string Name() {
      string result= fName;
      return result;
    }

    #endregion
  }
}
