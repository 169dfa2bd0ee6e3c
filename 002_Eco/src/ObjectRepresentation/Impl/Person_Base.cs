/*
 * Wraps an element held in a tuple so it can serve as a tuple part while still acting as the
 * element itself. TuplePartImpl_ElementCollection forwards reads such as Contains, IndexOf, the
 * indexer getter, Count and enumeration to the wrapped collection. It exposes that collection
 * read-only: the Supports flags report false and each mutating member throws
 * NotImplementedException. TuplePartImpl_Object forwards every IObject member to the wrapped
 * object. Both classes hand the wrapped value to TuplePartImpl through GetValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eco.ObjectRepresentation.Impl;
using Eco.UmlRt;
using Eco.ObjectRepresentation;
using Eco.Handles;
using Eco.Framework.Impl;
using Eco.DataRepresentation;

namespace Eco.ObjectRepresentation.Impl
{
    #region TuplePartImpl_ElementCollection
    public class TuplePartImpl_ElementCollection : TuplePartImpl, IElementCollection
    {
        #region Members

        /// <summary>
        /// Set once in the constructor; every forwarding member reads it.
        /// </summary>
        private readonly IElementCollection m_Collection;

        #endregion


        #region Methods

        /// <summary>
        /// Returns the wrapped collection itself, not a copy.
        /// </summary>
        protected override IElement GetValue()
        {
            return m_Collection;
        }

        /// <summary>
        /// The structural feature, owner and read-only flag go to TuplePartImpl, while the value is
        /// kept here.
        /// </summary>
        public TuplePartImpl_ElementCollection(IElementCollection value, Eco.UmlRt.IStructuralFeature structuralFeature, TupleImpl owner, bool isReadOnly) :
            base(structuralFeature, owner, isReadOnly)
        {
            m_Collection = value;
        }

        public void Add(IElement value)
        {
            throw new NotImplementedException();
        }
        public void Clear()
        {
            throw new NotImplementedException();
        }
        public bool Contains(IElement value)
        {
            return m_Collection.Contains(value);
        }

        /// <summary>
        /// False, in step with AddNew throwing.
        /// </summary>
        public bool SupportsAddNew
        {
            get
            {
                return false;
            }
        }
        public bool SupportsRemoveAt
        {
            get
            {
                return false;
            }
        }
        public IElement AddNew()
        {
            throw new NotImplementedException();
        }

        public int IndexOf(IElement value)
        {
            return m_Collection.IndexOf(value);
        }

        public void Insert(int index, IElement value)
        {
            throw new NotImplementedException();
        }

        public bool SupportsMove
        {
            get
            {
                return false;
            }
        }

        public void Move(int fromPos, int toPos)
        {
            throw new NotImplementedException();
        }

        public void Remove(IElement value)
        {
            throw new NotImplementedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Passes the range straight to the wrapped collection.
        /// </summary>
        public void EnsureRange(int fromIndex, int toIndex)
        {
            m_Collection.EnsureRange(fromIndex, toIndex);
        }

        #endregion

        #region IIndexGetterAndSetter Members

        /// <summary>
        /// Reads go to the wrapped collection, and assignment throws.
        /// </summary>
        public IElement this[int index]
        {
            get
            {
                return m_Collection[index];
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        #endregion

        #region IElementCollection Members

        public ICollectionType UmlCollectionType
        {
            get
            {
                return m_Collection.UmlCollectionType;
            }
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// The ICollection members cast the wrapped collection to the non-generic interface, so it
        /// must implement System.Collections.ICollection or the cast throws.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            ((System.Collections.ICollection)m_Collection).CopyTo(array, index);
        }

        public int Count
        {
            get
            {
                return ((System.Collections.ICollection)m_Collection).Count;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return ((System.Collections.ICollection)m_Collection).IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get
            {
                return ((System.Collections.ICollection)m_Collection).SyncRoot;
            }
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Implemented explicitly; it hands back the wrapped collection's own enumerator.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)m_Collection).GetEnumerator();
        }

        #endregion
    }
    #endregion

    #region TuplePartImpl_Object
    public class TuplePartImpl_Object : TuplePartImpl, IObject
    {
        #region Members

        /// <summary>
        /// The wrapped object, set once in the constructor.
        /// </summary>
        private readonly IObject m_Object;

        #endregion


        #region Methods

        protected override IElement GetValue()
        {
            return m_Object;
        }

        public TuplePartImpl_Object(IObject value, Eco.UmlRt.IStructuralFeature structuralFeature, TupleImpl owner, bool isReadOnly) :
            base(structuralFeature, owner, isReadOnly)
        {
            m_Object = value;
        }

        #endregion

        #region IFeatured Members

        /// <summary>
        /// Properties come through IFeatured, while Clear, Count, UmlClass and GetAsList below cast
        /// to IObjectContainer.
        /// </summary>
        public IPropertyCollection Properties
        {
            get
            {
                return ((IFeatured)m_Object).Properties;
            }
        }

        #endregion

        #region IObjectContainer Members

        /// <summary>
        /// Clear acts on the wrapped object itself.
        /// </summary>
        public void Clear()
        {
            ((IObjectContainer)m_Object).Clear();
        }

        public int Count
        {
            get
            {
                return ((IObjectContainer)m_Object).Count;
            }
        }


        public Eco.UmlRt.IClass UmlClass
        {
            get
            {
                return ((IObjectContainer)m_Object).UmlClass;
            }
        }

        public IObjectList GetAsList()
        {
            return ((IObjectContainer)m_Object).GetAsList();
        }

        #endregion

        #region IEcoObject Members

        public bool Deleted
        {
            get
            {
                return m_Object.Deleted;
            }
        }

        public bool IsDeletable
        {
            get
            {
                return m_Object.IsDeletable;
            }
        }

        public INonDeletableReason NonDeletableReason
        {
            get
            {
                return m_Object.NonDeletableReason;
            }
        }

        /// <summary>
        /// Forwards to the wrapped object, so deleting through the tuple part deletes the actual
        /// object.
        /// </summary>
        public void Delete()
        {
            m_Object.Delete();
        }

        public void EnsureFetched()
        {
            m_Object.EnsureFetched();
        }

        /// <summary>
        /// Returns the wrapped object's instance, which AsIObject below also returns.
        /// </summary>
        public IObjectInstance ObjectInstance
        {
            get
            {
                return m_Object.ObjectInstance;
            }
        }

        public string DefaultStringRepresentation
        {
            get
            {
                return m_Object.DefaultStringRepresentation;
            }
        }
        #endregion

        #region IElement Members

        /// <summary>
        /// Explicit implementation that returns ObjectInstance, so callers reaching the part
        /// through IEcoObject get the wrapped object's instance, not the part.
        /// </summary>
        IObjectInstance IEcoObject.AsIObject()
        {
            return ObjectInstance;
        }

        #endregion

    }
    #endregion

}
