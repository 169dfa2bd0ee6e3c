/*
 * Caches attribute values inside an object's contents array, using one slot for the current value
 * and one in the shared old-values array for the fetched value. Incoming values are type-checked.
 * Current-value writes first save the old value through PreChange and then raise a change
 * notification, while fetched-value writes go only to the old slot. Serialization writes the flags
 * byte and, unless the state is Invalid, the current value and any old value; deserialization
 * reads them back in the same order. ArrayAttributeCachePolicy clones arrays on the way in and
 * out.
 */
using System;
using Eco.Cache;
using Eco.DataRepresentation;
using Eco.Handles;
using Eco.ObjectRepresentation;
using Eco.ObjectRepresentation.Impl;
using Eco.UmlRt;
using System.IO;
using Eco.Support;

namespace Eco.Framework.Impl
{
    public class AttributeCachePolicy : MemberCachePolicy
    {
        private readonly IAttribute m_Attribute;
        /// <summary>
        /// Stripping Nullable matters because a boxed int? is a boxed int, so GetType never returns
        /// the nullable type.
        /// </summary>
        private readonly Type m_BaseType;

        #region Overrides
        public override IStructuralFeature StructuralFeature
        {
            get
            {
                return m_Attribute;
            }
        }
        public AttributeCachePolicy(ClassCachePolicy owner, IAttribute attribute, int memberContentIndex, int flagIndex) 
            : base(owner, attribute, memberContentIndex, flagIndex)
        {
            m_Attribute = attribute;
            m_BaseType = TypeSupport.StripNullable(m_Attribute.Type_.ObjectType);
        }
        /// <summary>
        /// Only an exact runtime type match passes, and null always passes. For an attribute of
        /// type int? the base type is int, so a boxed int is accepted while a boxed long or a
        /// subclass of the declared type is rejected.
        /// </summary>
        protected void ValidateDatatype(object value)
        {
            if (value == null || value.GetType() == m_BaseType)
                return;

            throw new ArgumentException(HandlesStringRes.sIncompatibleAssignment(
                m_Attribute.Owner.Name,
                m_Attribute.Name,
                value.GetType().ToString(),
                m_Attribute.Type_.ObjectType.ToString()));
        }
        public override void Initialize(object[] objectContents)
        {
            // Seeds the slot with the model's initial value; the flags are set separately by
            // InitState.
            SetContents(objectContents, m_Attribute.InitialValueAsObject);
        }

        /// <summary>
        /// Writes only the current slot, leaving flags and the old value untouched, so a Modified
        /// member keeps its state. The value is stored when the member is Invalid or differs by
        /// object.Equals. A change notification follows only if the member was not Invalid and the
        /// value really differed, so filling an Invalid member raises nothing.
        /// </summary>
        public override void SetCurrentAndFetchedValue(object value, CacheLocator owningLocator)
        {
            // this is crucial for copyFrom to work... otherwice the dirtiness of the Attribute is distroyed.
            bool noChange = (OwningCache.GetMemberPersistenceState(owningLocator, m_Attribute) == PersistenceState.Invalid) ? true : (value == null) ? (this.GetContents(owningLocator) == null) : value.Equals(this.GetContents(owningLocator));  
            if (
                (OwningCache.GetMemberPersistenceState(
                    owningLocator, m_Attribute) == PersistenceState.Invalid) ||
                !object.Equals(value, GetContents(owningLocator)))
            {
                ValidateDatatype(value);
                SetContents(owningLocator, value);
                if (!noChange)
                    ValueChanged(owningLocator);
            }
        }

        public override void SetCurrentValue(CacheLocator owningLocator, object value)
        {
            ValidateDatatype(value);
            // PreChange saves the value about to be replaced only if no old value is held yet, so
            // after several edits the old slot still holds the first value.
            PreChange(owningLocator);
            SetContents(owningLocator, value);
            ValueChanged(owningLocator);
        }
        public override object GetCurrentValue(CacheLocator owningLocator)
        {
            return GetContents(owningLocator);
        }
        /// <summary>
        /// Stores into the old slot and sets HasOldValue; the current value is not touched.
        /// </summary>
        public override void SetFetchedValue(CacheLocator owningObject, object value)
        {
            ValidateDatatype(value);
            object[] objectContents = GetObjectContents(owningObject);
            SetOldMemberContent(objectContents, value);
        }
        public override object GetFetchedValue(CacheLocator owningObject)
        {
            return GetOldMemberContent(GetObjectContents(owningObject));
        }
        #endregion

        
        #region Serialization / Deserialization / MemberContentSerialization
        #region Serialization

        public override void DoSerialize(CacheLocator locator, System.IO.Stream target, EcoSpaceSerializationConfig config)
        {
            object[] objectContents = GetObjectContents(locator);
            BinaryWriter writer = new BinaryWriter(target);

            byte memberFlags = GetMemberFlags(objectContents);
            // In OnlyDirtyCachedByValue mode, a delayed-fetch member of a persistent cache whose
            // state is Current is written as Invalid, so its value is left out of the stream.
            if (config.CacheMode == EcoSpaceSerializationConfig.CacheSerializationMode.OnlyDirtyCachedByValue &&
                OwningCache.Persistent && GetPersistenceState(objectContents)
                    == PersistenceState.Current && m_Attribute.IsDelayedFetch)
            {
                memberFlags = UpdatePersistenceStateFlags(memberFlags, PersistenceState.Invalid);
            }
            writer.Write(memberFlags);
            // Read back from the possibly rewritten byte, so a value block follows only when the
            // written flags say it does.
            PersistenceState persistenceState 
                = (PersistenceState)(memberFlags & MemberFlags.PersistenceStateMask);

            if (persistenceState != PersistenceState.Invalid)
            {
                SerializationSupport.Write(target, GetContents(objectContents), m_Attribute.AllowNull);
                // The HasOldValue bit in the written byte decides whether a second value follows;
                // DoDeserialize relies on the same bit.
                if (GetHasOldValue(objectContents))
                    SerializationSupport.Write(target, GetOldMemberContent(objectContents), m_Attribute.AllowNull);
            }
        }
        #endregion
        #region DeSerialization and member content deserialization
        public override void DoDeserialize(CacheLocator locator, System.IO.Stream source)
        {
            BinaryReader reader = new BinaryReader(source);
            // The flags are stored first so that GetPersistenceState and GetHasOldValue below see
            // the incoming state and read exactly the values DoSerialize wrote.
            SetMemberFlags(GetObjectContents(locator), (byte)reader.ReadByte());
            object[] objectContents = GetObjectContents(locator);
            if (GetPersistenceState(GetObjectContents(locator)) != PersistenceState.Invalid)
            {
                SetContents(objectContents, SerializationSupport.Read(source, m_Attribute.Type_.ObjectType, m_Attribute.AllowNull));
                if (GetHasOldValue(objectContents))
                    SetOldMemberContent(objectContents, SerializationSupport.Read(source, m_Attribute.Type_.ObjectType, m_Attribute.AllowNull));
            }
        }
        #endregion
        #endregion

        public override void FreeMemberContent(object[] objectContents)
        {
            // Called by SetPersistenceState when the member becomes Invalid; the old slot is kept.
            objectContents[MemberContentIndex] = null;
        }
        public override void SaveOldValue(object[] objectContents)
        {
            // Copies the current reference into the old slot and sets HasOldValue.
            CopyOldMemberContent(objectContents);
        }

        public override void ClearOldValue(object[] objectContents)
        {
            // Clears both the old slot and the HasOldValue flag.
            RemoveOldMemberContent(objectContents);
        }
    }

    /// <summary>
    /// Array attribute policy. It needs to store and return a cloned version of the value, and
    /// ensure that the value in memory is never changed (it is used et as old value in databus of ecospace).
    /// </summary>
    public class ArrayAttributeCachePolicy : AttributeCachePolicy
    {
        public ArrayAttributeCachePolicy(ClassCachePolicy owner, IAttribute attribute, 
                    int memberContentIndex, int flagIndex)
            : base(owner, attribute, memberContentIndex, flagIndex)
        { }
        /// <summary>
        /// Array.Clone is shallow: it returns a new array that holds the same elements.
        /// </summary>
        private object CloneIfNotNull(object value)
        {
            if (value == null) return null; else return ((System.Array)value).Clone();
        }
        public override void SetCurrentValue(CacheLocator owningLocator, object value)
        {
            ValidateDatatype(value);
            PreChange(owningLocator);
            // Storing a clone means later edits to the caller's array do not reach the cache.
            // Because SaveOldValue copies this reference into the old slot, the old value stays
            // unchanged too.
            SetContents(owningLocator, CloneIfNotNull(value));
            ValueChanged(owningLocator);
        }
        public override object GetCurrentValue(CacheLocator owningLocator)
        {
            // Each read returns a new copy, so callers editing the result cannot alter the cached
            // array.
            return CloneIfNotNull(GetContents(owningLocator));
        }
        public override void SetFetchedValue(CacheLocator owningObject, object value)
        {
            ValidateDatatype(value);
            object[] objectContents = GetObjectContents(owningObject);
            SetOldMemberContent(objectContents, CloneIfNotNull(value));
        }
    }
}
