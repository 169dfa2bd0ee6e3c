#nullable disable

using Eco.ObjectRepresentation;
using Eco.Ocl.Support;
using Eco.Subscription;
using Eco.UmlRt;

namespace Eco.Ocl.Impl {
  /// <summary>
  /// Base node of an expression tree. It holds the node's evaluated value, either an element or,
  /// for type nodes, a classifier, along with the rules for who owns that value.
  /// </summary>
  public class OclNode : IOclValue {

    /// <summary>
    /// Bit flags. 1 is list coercion, 2 is constant, 4 is resubscribe, 8 is temporary dummy value
    /// and 16 is owns value.
    /// </summary>
    private int m_Flags = 0;
    
    private IElement m_Element = null;
    private IClassifier m_ClassifierValue = null;
    private bool m_IsTypeNode = false;

    private int m_Position = 0;

    /// <summary>
    /// Every node starts as the shared Any type until type checking narrows it.
    /// </summary>
    private IOclType m_OclType = OclTypeImpl.AnyType();
    public IOclType OclType {
      get { return m_OclType; }
      set {
        System.Diagnostics.Debug.Assert(value != null);
        m_OclType = value;
      }
    }

    /// <summary>
    /// Turns the node into a type node. The classifier is only referenced and never owned. This is
    /// valid only when the node's type is the Type type.
    /// </summary>
    public void SetReferenceClassifier(IClassifier value) {
      System.Diagnostics.Debug.Assert(m_OclType.IsSameType(OclTypeImpl.TypeType()));
      m_IsTypeNode = true;
      OwnsValue = false;
      m_ClassifierValue = value;
    }

    public IElement Element {
      get {
        // Type nodes carry a classifier instead of an element, so reading the element here counts
        // as an internal error.
        if (m_IsTypeNode) throw new Eco.Exceptions.EcoInternalErrorException("OclNode.get_Element, node is type");
        return m_Element;
      }
    }

    /// <summary>
    /// Call this method after this node has been evaluated. It is a request to this node to take
    /// ownership of its value. If this node supports copy on write (meaning that no new value
    /// is needed to be created) it is supposed to transfer the ownership of its value to the 
    /// node that this node has been given ("node"). 
    /// </summary>
    /// <param name="node"></param>
    public void TransferValue(IOclValue node) {
      // Throws NullReferenceException if node is not an OclNode. After the move this node no
      // longer owns anything, so the value has exactly one owner.
      OclNode NewNode = node as OclNode;
      NewNode.m_IsTypeNode = m_IsTypeNode;
      NewNode.m_Element = m_Element;
      NewNode.m_ClassifierValue = m_ClassifierValue;
      NewNode.OwnsValue = OwnsValue;
      OwnsValue = false;
      m_Element = null;
      m_ClassifierValue = null;
    }

    /// <summary>
    /// The element is owned here, so GetResult hands out a clone rather than this instance.
    /// </summary>
    public void SetOwnedElement(IElement value) {
      m_IsTypeNode = false;
      OwnsValue = true;
      m_Element = value;
    }

    /// <summary>
    /// The element is only referenced here, so ClearReferencedValues may drop it.
    /// </summary>
    public void SetReferenceElement(IElement value) {
      m_IsTypeNode = false;
      OwnsValue = false;
      m_Element = value;
    }

    public bool NeedsListCoercion {
      get { return (m_Flags & 1) != 0; }
      set { if (value) m_Flags |= 1; else m_Flags &= ~1; }
    }

    public bool IsConstant {
      get { return (m_Flags & 2) != 0; }
      set { if (value) m_Flags |= 2; else m_Flags &= ~2; }
    }

    // Only used in Init methods
    public bool Resubscribe {
      get { return (m_Flags & 4) != 0; }
      set { if (value) m_Flags |= 4; else m_Flags &= ~4; }
    }

    // In Add we need to delete the args value temporarily to prevent
    // the collection values getting an extra owner.
    public bool HastemporaryDummyValue {
      get { return (m_Flags & 8) != 0; }
      set { if (value) m_Flags |= 8; else m_Flags &= ~8; }
    }

    // If true, then when this node is evaluated, it returns a value it owns.
    // This value must not be returned to the application, but cloned or disposed.
    public bool OwnsValue {
      get { return (m_Flags & 16) != 0; }
      set { if (value) m_Flags |= 16; else m_Flags &= ~16; }
    }

    /// <summary>
    /// Sets the node's value to a fresh owned variable holding the type's default. Simple types get
    /// the classifier's DefaultContent and object types get null. If there is no UML type, the
    /// value is a null reference.
    /// </summary>
    public void SetDefaultValue(IOclOperationSupport support) {
      m_ClassifierValue = null;
      if (OclType.HasUmlType()) {
        IElement Value = support.CreateNewVariable(OclType);
        if (OclType.IsSimpleType())
          Value.AsObject = ((ISimpleType)OclType.UMLType).DefaultContent;
        else if (OclType.IsObjectType())
          Value.AsObject = null;
        SetOwnedElement(Value);
      }
      else
        SetReferenceElement(null);
    }

    public int Pos {
      get { return m_Position; }
    }

    public bool IsTypeNode {
      get { return m_IsTypeNode; }
    }

    public IClassifier ClassifierValue {
      get {
        if (!m_IsTypeNode) throw new Eco.Exceptions.EcoInternalErrorException("Node is not type node");
        return m_ClassifierValue;
      }
    }

    // Override this method if the node has references to values that must be released after evaluation. E.g. OclOperations have Args. 
    public virtual void ClearReferencedValues() {
      // Owned values are kept and only borrowed references are released.
      if (!OwnsValue) m_Element = null;
    }

    // if the value is owned and a collection then IElement.RemoveDeletedObjets is set to true
    public IElement GetResult() {
      // Type nodes have no element value, so they can never be an evaluation result.
      if (IsTypeNode) 
        throw new Eco.Exceptions.EcoInternalErrorException("Evaluator should never return a type");
      IElement Result = Element;
      // Owned values are cloned so that the caller never receives the node's own instance, which
      // would otherwise gain a second owner.
      if (Result != null && OwnsValue) {
        Result = Result.CloneValue(true);
        // remove objetcs deleted later
        if (Result is IObjectList) 
          ((IObjectList)Result).RemoveDeletedObjects = true;
      }
      return Result;
    }

    public virtual bool IsReadOnly {
      get { return IsConstant; } // can be overrided by subclasses
    }

    public virtual string ModelName {
      get { return ""; } // only overriden by subclasses that have a model representation
    }

    public int Position {
      get { return m_Position; }
      set { m_Position = value; }
    }

    public virtual void AcceptVisitor(OclVisitor V) {
    }

  }
}
