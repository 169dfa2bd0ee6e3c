/*
 * Implements a collection-valued element over an ElementCollectionContentImpl, sharing that
 * content copy-on-write between a collection and the clones made from it. The cloning constructor
 * takes the source's content through ShareContent, which flags both sides as shared. Any mutator
 * then calls EnsureListPrivate to get its own copy before changing anything. Readers call
 * AutoSubscribe, which attaches the context's current auto-subscriber when the collection is
 * mutable. Mutators check ReadOnly and the element type, change the content, and then call the
 * virtual ElementAdded, MajorChange and OnValueChanged hooks, which do nothing here. Ordering and
 * duplicate rules come from the UML collection kind.
 */
using Eco.Interfaces;
using Eco.UmlRt;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Eco.ObjectRepresentation.Impl
{
  public abstract class ElementCollectionImpl<T> : IElementCollection, IElement, IElementProvider,
                                                   System.Collections.ICollection, System.Collections.IEnumerable,
                                                   ICollectionContentImplProvider<T>
    where T : class, IElement {
    private readonly Eco.UmlRt.ICollectionType m_UmlCollectionType;
    private ElementCollectionContentImpl<T> m_Content;
    private bool m_ContentShared;
    private readonly IElementImplContext m_ElementImplContext;
    protected IElementImplContext ElementImplContext {
      get { return m_ElementImplContext; }
    }

    /// <summary>
    /// A collection that is not mutable cannot change, so there is nothing to subscribe to.
    /// Otherwise the context's subscriber, if there is one, is attached through SubscribeToValue.
    /// </summary>
    protected void AutoSubscribe() {
      if (!Mutable)
        return;
      var subscriber = m_ElementImplContext.CurrentAutoSubscriber;
      if (subscriber != null)
        SubscribeToValue(subscriber);
    }

    public virtual System.Collections.IEnumerator GetEnumerator()
    {
      AutoSubscribe();
      return m_Content.GetEnumerator();
    }

    public void CopyTo(Array array, int index) {
      AutoSubscribe();
      m_Content.CopyTo(array, index);
    }

    /// <summary>
    /// Unshares first, so the returned object belongs to this collection alone.
    /// </summary>
    object System.Collections.ICollection.SyncRoot {
      get {
        EnsureListPrivate();
        return m_Content;
      }
    }

    bool System.Collections.ICollection.IsSynchronized {
      get { return false; }
    }

    /// <summary>
    /// Flags this side as shared as well, so whichever of the two objects changes first takes a
    /// private copy.
    /// </summary>
    ElementCollectionContentImpl<T> ICollectionContentImplProvider<T>.ShareContent() {
      m_ContentShared = true;
      return m_Content;
    }

    /// <summary>
    /// Unlike ShareContent, this leaves the shared flag alone. ElementCollectionContentImpl.IsEqual
    /// uses it to compare against the other collection's bag.
    /// </summary>
    ElementCollectionContentImpl<T> ICollectionContentImplProvider<T>.GetContent() {
      return m_Content;
    }

    public int GetIsEqualHashCode() {
      AutoSubscribe();
      return m_Content.GetIsEqualHashCode();
    }

    /// <summary>
    /// Sequence and OrderedSet are ordered. Any other kind, or a missing collection type, is not.
    /// </summary>
    public bool Ordered {
      get {
        if (UmlCollectionType != null) {
          Eco.UmlRt.CollectionTypeKind kind = UmlCollectionType.Kind;
          return kind == Eco.UmlRt.CollectionTypeKind.Sequence
              || kind == Eco.UmlRt.CollectionTypeKind.OrderedSet;
        }
        return false;
      }
    }

    /// <summary>
    /// OrderedSet and Set reject duplicates. Any other kind, or a missing collection type, allows
    /// them.
    /// </summary>
    public bool NoDuplicates { get {
      if (UmlCollectionType != null) {
        Eco.UmlRt.CollectionTypeKind kind = UmlCollectionType.Kind;
        return kind == Eco.UmlRt.CollectionTypeKind.OrderedSet
            || kind == Eco.UmlRt.CollectionTypeKind.Set;
      }
      return false;
    }}

    /// <summary>
    /// The private copy is a growable list when Mutable is true, and a fixed-size array otherwise.
    /// </summary>
    private void EnsureListPrivate() {
      if (m_ContentShared) {
        m_Content = new ElementCollectionContentImpl<T>(m_Content,
                                                        Mutable,
                                                        ElementImplContext);
        m_ContentShared = false;
      }
    }

    /// <summary>
    /// A null value stands for an empty collection, and anything that is not an ICollection throws.
    /// The new content is adopted only if it differs from the current one under this collection's
    /// ordering. In that case MajorChange and OnValueChanged fire, and the shared flag is cleared
    /// because the new content belongs to this object alone. When the contents are equal, the
    /// current content is kept.
    /// </summary>
    private void SetValue(object value) {
      System.Collections.ICollection coll;
      if (value == null)
        coll = new object[0];
      else
        coll = value as System.Collections.ICollection;
      if (coll == null)
        throw new ArgumentTypeException(typeof (System.Collections.ICollection));

      var newContent = new ElementCollectionContentImpl<T>(
        NoDuplicates, coll, ReadOnly, UmlCollectionType.ElementType,
        ElementImplContext);

      // On the first assignment the new content becomes current, so the comparison below compares
      // it with itself and no change is signalled.
      if (m_Content == null)
        m_Content = newContent;

      if (!m_Content.IsEqual(newContent, Ordered)) {
        m_Content = newContent;
        MajorChange();
        OnValueChanged();
        m_ContentShared = false;
      }
    }

    /// <summary>
    /// A read-only request on a read-only, non-mutable collection returns this same instance, since
    /// it can never change. Every other case builds a constant or variable copy in the subclass.
    /// </summary>
    public IElement CloneValue(bool readOnly)  {
      AutoSubscribe();
      if (readOnly) {
        if (ReadOnly && !Mutable)
          return this;
        else
          return CloneToConstantImpl();
      } else
        return CloneToVariableImpl();
    }

    protected abstract IElement CloneToConstantImpl();
    protected abstract IElement CloneToVariableImpl();

    /// <summary>
    /// Equal only when the other element is a collection with the same collection type and the same
    /// ordered-ness. The contents are then compared by position or as bags.
    /// </summary>
    public bool IsEqual(IElement element)  {
      AutoSubscribe();
      var elementColl = element as IElementCollection;
      if (elementColl == null)
        return false;

      if (elementColl.UmlCollectionType.CollectionKinds.CollectionType !=
              this.UmlCollectionType.CollectionKinds.CollectionType)
        return false;

      Eco.UmlRt.CollectionTypeKind kind = elementColl.UmlCollectionType.Kind;
      bool ordered = kind == Eco.UmlRt.CollectionTypeKind.Sequence
          || kind == Eco.UmlRt.CollectionTypeKind.OrderedSet;
      if (ordered != this.Ordered)
        return false;

      return m_Content.IsEqual(elementColl, Ordered);
    }

    public abstract bool ReadOnly { get; }

    public abstract bool SupportsAddNew { get; }

    /// <summary>
    /// A source whose element type IsA this element type is taken as is. One that only conforms is
    /// first converted through the source collection's classifier. Anything else throws.
    /// </summary>
    public void Assign(IElement element)  {
      if (element == null)
        throw new ArgumentNullException("element");
      if (ReadOnly)
        throw new InvalidOperationException(Eco.Interfaces.
                                            InterfacesStringRes.sElementIsReadOnly);
      var elementColl = element as IElementCollection;
      if (elementColl == null)
        throw new ArgumentTypeException(typeof(IElementCollection));

      if (elementColl.UmlCollectionType.ElementType.IsA(UmlCollectionType.ElementType))
        SetValue(elementColl);
      else if (elementColl.UmlCollectionType.ElementType.ConformsTo(UmlCollectionType.ElementType))
        SetValue(((Eco.UmlRt.IClassifier)elementColl.UmlCollectionType).
                  ConvertAsObject(element.AsObject, UmlCollectionType.ElementType));
      else
        throw new ArgumentNonConformException(element.UmlType.Name,
                                              UmlCollectionType.Name);
    }

    public virtual void SubscribeToValue(Eco.Subscription.ISubscriber subscriber) {
      // do nothing, this is a true constant
    }

    event EventHandler IElement.ValueChanged {
      add { /* nothing special should be done, this is a true constant */ }
      remove { /* nothing special should be done, this is a true constant */ }
    }

    #region work-like-element stuff
    protected virtual void OnValueChanged()
    { }

    protected virtual void ElementAdded(IElement element)
    { }

    protected virtual void MajorChange() { }
    #endregion

    /// <summary>
    /// The UML type and the context are stored before SetValue, which reads both.
    /// </summary>
    protected ElementCollectionImpl(IElementImplContext elementImplContext,
                                    Eco.UmlRt.ICollectionType umlCollectionType,
                                    object value) {
      m_UmlCollectionType = umlCollectionType;
      m_ElementImplContext = elementImplContext;
      SetValue(value);
    }

    /// <summary>
    /// Shares value's content rather than copying it, and both objects copy it on their next
    /// change.
    /// </summary>
    protected ElementCollectionImpl(IElementImplContext elementImplContext,
                                    ElementCollectionImpl<T> value) {
      if (value == null)
        throw new ArgumentNullException("value");
      m_UmlCollectionType = value.UmlCollectionType;
      m_Content = (value as ICollectionContentImplProvider<T>).ShareContent();
      m_ContentShared = true;
      m_ElementImplContext = elementImplContext;
    }

    public virtual ContentType ContentType {
      get { return ContentType.Collection; }
    }

    public IElementCollection GetAsCollection()  {
      AutoSubscribe();
      return this;
    }

    public virtual bool Mutable {
      get { return !ReadOnly; }
    }

    public bool IsProperty {
      get { return false; }
    }

    public IClassifier UmlType {
      get { return m_UmlCollectionType; }
    }

    protected T InternalGetByIndex(int index) {
      return m_Content[index];
    }
    protected virtual IElement GetByIndex(int index) {
      return InternalGetByIndex(index);
    }
    /// <summary>
    /// Builds a new array typed by the element type's object type, or by object when that is null,
    /// and fills it from the last index down. The setter goes through SetValue, so assigning equal
    /// content raises no change.
    /// </summary>
    public object AsObject {
      get {
        AutoSubscribe();
        Type elemType =
            (UmlType as Eco.UmlRt.ICollectionType).ElementType.ObjectType;
        if (elemType == null)
          elemType = typeof (object);
        Array array = Array.CreateInstance(elemType, Count);
        for (int i = Count - 1; i >= 0; i--) {
          object obj = GetByIndex(i).AsObject;
          array.SetValue(obj, i);
        }
        return array;
      }
      set {
        if (value == null)
          throw new ArgumentNullException("value");
        if (ReadOnly)
          throw new InvalidOperationException(Eco.Interfaces.
                                              InterfacesStringRes.sElementIsReadOnly);
        SetValue(value);
      }
    }

    TValue IElement.GetValue<TValue>() {
      throw new NotSupportedException(Eco.Interfaces.InterfacesStringRes.
                                      sUseGetAsCollection);
    }
    /// <summary>
    /// Routes through the AsObject setter, so the same null and read-only checks apply.
    /// </summary>
    void IElement.SetValue<TValue>(TValue value) {
      AsObject = value;
    }

    /// <summary>
    /// Filled from the last index down and then reversed, so the result is in index order. Each
    /// item is cast to TItem, and the list is returned read-only.
    /// </summary>
    IList<TItem> IElement.GetAsIList<TItem>() {
      AutoSubscribe();
      List<TItem> list = new List<TItem>(Count);
      for (int i = Count - 1; i >= 0; i--) {
        TItem tObj = (TItem) GetByIndex(i).AsObject;
        list.Add(tObj);
      }
      list.Reverse();
      return list.AsReadOnly();
    }

    public ICollectionType UmlCollectionType {
      get { return m_UmlCollectionType; }
    }

    /// <summary>
    /// The type check is skipped when the collection has no element type.
    /// </summary>
    private T CheckValue(IElement value) {
      if (value == null)
        throw new ArgumentNullException("value");
      if (UmlCollectionType.ElementType != null
          && !value.UmlType.IsA(UmlCollectionType.ElementType))
        throw new ArgumentNonConformException(value.UmlType.Name,
                                              UmlCollectionType.ElementType.Name);
      return (T)value;
    }
    public void Add(IElement value)
    {
      if (ReadOnly)
        throw new InvalidOperationException(Eco.Interfaces.
                                            InterfacesStringRes.sElementIsReadOnly);

      T elemValue = CheckValue(value);
      InternalAdd(elemValue, true);
    }
    /// <summary>
    /// Count is compared before and after because the content ignores an element already held in a
    /// set. In that case no OnValueChanged is sent.
    /// </summary>
    protected void InternalAdd(T value, bool sendValueChanged) {
      int oldCount = Count;
      EnsureListPrivate();
      m_Content.Add(value);
      ElementAdded(value);
      if (sendValueChanged && Count != oldCount)
        OnValueChanged();
    }

    /// <summary>
    /// An empty collection is left alone and sends no notifications.
    /// </summary>
    protected void InternalClear(bool sendValueChanged) {
      EnsureListPrivate();
      if (Count != 0) {
        m_Content.Clear();
        MajorChange();
        if (sendValueChanged)
          OnValueChanged();
      }
    }
    public void Clear() {
      if (ReadOnly)
        throw new InvalidOperationException(Eco.Interfaces.
                                            InterfacesStringRes.sElementIsReadOnly);
      InternalClear(true);
    }

    public bool Contains(IElement value)
    {
      AutoSubscribe();
      return m_Content.Contains(value as T);
    }

    public int IndexOf(IElement value)
    {
      AutoSubscribe();
      return m_Content.IndexOf(value as T);
    }

    /// <summary>
    /// Notifies even when a set only moved an element it already held.
    /// </summary>
    public void Insert(int index,IElement value)
    {
      if (ReadOnly)
        throw new InvalidOperationException(Eco.Interfaces.
                                            InterfacesStringRes.sElementIsReadOnly);
      EnsureListPrivate();
      var elemValue = CheckValue(value);
      m_Content.Insert(index, elemValue);
      ElementAdded(elemValue);
      OnValueChanged();
    }

    public void Remove(IElement value) {
      if (ReadOnly)
        throw new InvalidOperationException(Eco.Interfaces.
                                            InterfacesStringRes.sElementIsReadOnly);
      var elemValue = CheckValue(value);
      InternalRemove(elemValue, true);
    }
    /// <summary>
    /// Removing an element that is not present leaves Count unchanged and sends no notification.
    /// </summary>
    protected void InternalRemove(T value, bool sendValueChanged) {
      int oldCount = Count;
      EnsureListPrivate();
      m_Content.Remove(value);
      if (sendValueChanged && Count != oldCount)
        OnValueChanged();
    }

    public virtual void InternalRemoveAt(int index, bool sendValueChanged) {
      EnsureListPrivate();
      m_Content.RemoveAt(index);
      if (sendValueChanged)
        OnValueChanged();
    }
    /// <summary>
    /// Guarded by SupportsRemoveAt, which subclasses can override, rather than by ReadOnly
    /// directly.
    /// </summary>
    public void RemoveAt(int index) {
      if (!SupportsRemoveAt)
        throw new InvalidOperationException(Eco.Interfaces.
                                            InterfacesStringRes.sElementIsReadOnly);
      InternalRemoveAt(index, true);
    }
    public virtual void EnsureRange(int fromIndex,int toIndex) {  }

    public IElement this[int index]
    {
      get
      {
        AutoSubscribe();
        return GetByIndex(index);
      }
      // The old element is replaced in place, and the new one goes through ElementAdded and
      // OnValueChanged.
      set
      {
        if (ReadOnly)
          throw new InvalidOperationException(Eco.Interfaces.
                                              InterfacesStringRes.sElementIsReadOnly);
        T elemValue = CheckValue(value);
        EnsureListPrivate();
        m_Content[index] = elemValue;
        ElementAdded((IElement)elemValue);
        OnValueChanged();
      }
    }

    public bool SupportsMove {
      get { return !ReadOnly; }
    }

    /// <summary>
    /// Reordering calls neither MajorChange nor OnValueChanged.
    /// </summary>
    public void Move(int fromPos, int toPos)
    {
      if (ReadOnly)
        throw new InvalidOperationException(Eco.Interfaces.
                                            InterfacesStringRes.sElementIsReadOnly);
      EnsureListPrivate();
      m_Content.Move(fromPos, toPos);
    }

    /// <summary>
    /// Reading Count also auto-subscribes, and that includes its uses inside InternalAdd and
    /// InternalRemove.
    /// </summary>
    public int Count
    {
      get
      {
        AutoSubscribe();
        return m_Content.Count;
      }
    }

    public virtual bool SupportsRemoveAt
    {
      get
      {
        return (!ReadOnly);
      }
    }


    public virtual IElement AddNew()
    {
      throw new NotSupportedException();
    }

    IElement IElementProvider.Element {
      get { return this; }
    }

    public IEcoServiceProvider ServiceProvider {
      get { return ElementImplContext.ServiceProvider; }
    }


  }

  /// <summary>
  /// Always read-only, so Mutable is false and CloneValue(true) returns this instance. Its second
  /// constructor shares the source's content copy-on-write.
  /// </summary>
  internal sealed class ElementCollectionConstantImpl : ElementCollectionImpl<IElement> {
    public ElementCollectionConstantImpl(IElementImplContext elementImplContext,
                                         Eco.UmlRt.ICollectionType umlCollectionType,
                                         System.Object initialValue)
        : base(elementImplContext, umlCollectionType, initialValue) { }

    public ElementCollectionConstantImpl(IElementImplContext elementImplContext,
                                         ElementCollectionImpl<IElement> value)
        : base(elementImplContext, value)
    { }

    public override bool ReadOnly {
      get { return true; }
    }

    public override bool SupportsAddNew {
      get { return false; }
    }

    protected override IElement CloneToConstantImpl() {
      return new ElementCollectionConstantImpl(ElementImplContext, this);
    }

    protected override IElement CloneToVariableImpl() {
      return new ElementCollectionVariableImpl(ElementImplContext, this);
    }
  }
}
