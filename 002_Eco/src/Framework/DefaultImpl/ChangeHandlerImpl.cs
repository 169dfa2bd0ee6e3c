/*
 * Keeps a list of pending change records that describe database changes (member changed, object
 * created, object deleted, link conflict, everything changed) and applies each one to a cache
 * according to the action set on it. The Add methods append records under a lock, and GetChanges
 * returns a snapshot. ApplyAll loads the database values that member changes need in batched
 * fetches, then calls Apply on each record; a record removes itself from the list once its action
 * succeeds. A sync version marker and a list of versions to ignore are kept beside the records,
 * and advancing the marker prunes that list. The whole state round-trips through a binary stream:
 * records are rebuilt by their kind tag, and cache locators are stored as object ids and resolved
 * back on read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Eco.DataRepresentation;
using Eco.ObjectRepresentation;
using Eco.Persistence;
using Eco.Services;
using Eco.UmlRt;
using Eco.Cache;
using Eco.Interfaces;

namespace Eco.Framework.DefaultImpl
{
    /// <summary>
    /// Tracks changes reported by the persistence layer that are not yet applied to the cache.
    /// </summary>
	public sealed class ChangeHandlerImpl : EcoSpacePartWithTypeSystem, IChangeHandler
	{
		/// <summary>
		/// Cache whose locators, values and persistence states the records read and rewrite; it
		/// must be assigned before activation, or EnsurePropertySet fails.
		/// </summary>
		private ICache m_Cache;
		private IObjectRepresentationProvider m_ObjRepProv;
		private IPersistenceMapper m_PersistenceMapper;
		/// <summary>
		/// Pending records; created in DoActivate and set to null on deactivation. Add, GetChanges
		/// and Remove all lock on this instance while touching it.
		/// </summary>
		private List<IChange> m_List;
		/// <summary>
		/// Version up to which changes are known; reset to SyncVersion.None on every activation.
		/// </summary>
		private SyncVersion m_ChangesCurrentTo;
		/// <summary>
		/// Versions to skip; the ChangesCurrentTo setter drops entries that are not newer than the
		/// new marker.
		/// </summary>
		private List<SyncVersion> m_IgnoreVersions;

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="ChangeHandlerImpl"/> class.
		/// </summary>
		/// <param name="typeSystem">The type system.</param>
		public ChangeHandlerImpl(IEcoTypeSystem typeSystem)
			: base(typeSystem)
		{
		}
		#endregion

		#region Activation & Serialization
		/// <summary>
		/// Checks the two required properties, then starts with empty lists, so any earlier records
		/// and ignored versions are discarded.
		/// </summary>
		protected override void DoActivate()
		{
			EnsurePropertySet(this.Cache, "Cache");
            EnsurePropertySet(ObjectRepresentationProvider, "ObjectRepresentationProvider");
            m_List = new List<IChange>();
			m_ChangesCurrentTo = SyncVersion.None;
			m_IgnoreVersions = new List<SyncVersion>();
		}

		protected override void DoDeactivate()
		{
			m_List = null;
			m_IgnoreVersions = null;
		}

		/// <summary>
		/// Writes 16 GUID bytes and then a 4-byte version, so each SyncVersion takes 20 bytes;
		/// ReadSyncVersion must read them in the same order.
		/// </summary>
		private void Write(SyncVersion sv, System.IO.BinaryWriter writer)
		{
			writer.Write(sv.Guid.ToByteArray());
			writer.Write(sv.Version);
		}

		private SyncVersion ReadSyncVersion(System.IO.BinaryReader reader)
		{
			Guid guid = new Guid(reader.ReadBytes(16));
			int version = reader.ReadInt32();
			return new SyncVersion(version, guid);
		}

		/// <summary>
		/// Layout: current-to version, ignore count, each ignored version, change count, then for
		/// each change its kind as Int32 followed by its own body. DoDeserialize reads exactly this
		/// sequence, so both must change together.
		/// </summary>
		protected override void DoSerialize(System.IO.Stream target, EcoSpaceSerializationConfig config)
		{
			System.IO.BinaryWriter writer = new System.IO.BinaryWriter(target);
			Write(m_ChangesCurrentTo, writer);
			writer.Write(m_IgnoreVersions.Count);
			foreach (SyncVersion sv in m_IgnoreVersions)
			{
				Write(sv, writer);
			}
			writer.Write(m_List.Count);
			foreach (Change change in m_List)
			{
				writer.Write((Int32)change.Kind);
				// Each record writes the base fields (action, applied) first and then its own
				// fields.
				change.Serialize(target);
			}
		}

		protected override void DoDeserialize(System.IO.Stream source)
		{
			// Resets state and re-checks Cache and ObjectRepresentationProvider before filling
			// from the stream, because the record readers resolve stored ids through the cache.
			DoActivate();
			System.IO.BinaryReader reader = new System.IO.BinaryReader(source);
			m_ChangesCurrentTo = ReadSyncVersion(reader);
			int nVersions = reader.ReadInt32();
			for (int i = 0; i < nVersions; i++)
			{
				m_IgnoreVersions.Add(ReadSyncVersion(reader));
			}
			int n = reader.ReadInt32();
			for (int i = 0; i < n; i++)
			{
				// The kind tag selects which stream constructor reads the rest of the record; each
				// constructor consumes exactly the bytes its Serialize wrote.
				ChangeKind kind = (ChangeKind)reader.ReadInt32();
				Change item = null;
				switch (kind)
				{
					case ChangeKind.All: item = new AllChange(source, this); break;
					case ChangeKind.LinkConflict: item = new LinkConflict(source, this); break;
					case ChangeKind.MemberChanged: item = new MemberChange(source, this); break;
					case ChangeKind.ObjectCreated: item = new ObjectCreatedChange(source, this); break;
					case ChangeKind.ObjectDeleted: item = new ObjectDeletedChange(source, this); break;
				}
				m_List.Add(item);
			}
		}
		#endregion

		#region IChangeHandler Members

		public Cache.ICache Cache
		{
			get { return m_Cache; }
            set { m_Cache = value; }
		}

        public IObjectRepresentationProvider ObjectRepresentationProvider
        {
            get
            {
                return m_ObjRepProv;
            }
            set
            {
                m_ObjRepProv = value;
            }
        }

		/// <summary>
		/// Not checked on activation, but FetchNewDbValues calls it whenever a record needs its
		/// database value.
		/// </summary>
		public IPersistenceMapper PersistenceMapper
		{
			get { return m_PersistenceMapper; }
			set { m_PersistenceMapper = value; }
		}

		/// <summary>
		/// The new record starts with action Undecided, so it stays in the list until a caller sets
		/// Action and applies it.
		/// </summary>
		public void AddMemberChanged(Cache.Locator locator, IStructuralFeature feature)
		{
			lock (this)
			{
				m_List.Add(new MemberChange(locator, feature, this));
			}
		}

		/// <summary>
		/// Takes an ObjectId rather than a locator; the record resolves it into the cache only when
		/// applied.
		/// </summary>
		public void AddObjectCreated(Eco.DataRepresentation.ObjectId obj)
		{
			lock (this)
			{
				m_List.Add(new ObjectCreatedChange(obj, this));
			}
		}

		public void AddObjectDeleted(Cache.Locator locator)
		{
			lock (this)
			{
				m_List.Add(new ObjectDeletedChange(locator, this));
			}
		}

		/// <summary>
		/// newValue is the object that the database now links to locator through end.
		/// </summary>
		public void AddLinkConflict(Cache.Locator locator, IAssociationEnd end, Cache.Locator newValue)
		{
			lock (this)
			{
				m_List.Add(new LinkConflict(locator, end, newValue, this));
			}
		}

		public void AddAllChanged()
		{
			lock (this)
			{
				m_List.Add(new AllChange(this));
			}
		}

		/// <summary>
		/// Delayed-fetch features are fetched one object at a time, asking only for that feature's
		/// index. All other objects are gathered into the dictionary, which acts as a set so an
		/// object with several changed members is fetched once, and they are read in one call.
		/// Example: changes on A.x, A.y and B.z with z delayed give one fetch of B for z and one
		/// fetch of [A].
		/// </summary>
		private void FetchNewDbValues(IChange[] changes)
		{
			// batch the fetches for efficiency in case there are many changes.
			Dictionary<ObjectId, ObjectId> objs = new Dictionary<ObjectId, ObjectId>();
			foreach (IChange c in changes)
			{
				MemberChange mc = c as MemberChange;
				if (mc != null && mc.NeedsDbValue)
				{
					ObjectId obj = Cache.GetIdByLocator(mc.Locator);
					if (!mc.StructuralFeature.IsDelayedFetch)
					{
						objs[obj] = obj;
					}
					else
					{
						Eco.DataRepresentation.Datablock datablock;
						PersistenceMapper.Fetch(new ObjectIdList(obj), out datablock, new int[] { mc.StructuralFeature.IndexInAllStructuralFeatures }, FetchStrategy.FetchObjects);
						// Once the value is assigned, NeedsDbValue is false, so the loop after the
						// batch fetch skips this record.
						mc.SetDbValue(datablock);
					}
				}
			}
			if (objs.Keys.Count > 0)
			{
				ObjectIdList remaining = new ObjectIdList(objs.Keys);
				Eco.DataRepresentation.Datablock datablock;
				// The batch passes an empty member index array; each record then picks its member
				// by index out of the returned datablock.
				PersistenceMapper.Fetch(remaining, out datablock, new int[0], FetchStrategy.FetchObjects);
				// Every record still needing a value reads from the same datablock and looks up
				// its own object id there.
				foreach (IChange c in changes)
				{
					MemberChange mc = c as MemberChange;
					if (mc != null && mc.NeedsDbValue) mc.SetDbValue(datablock);
				}
			}
		}

		/// <summary>
		/// Works on a snapshot so that records can remove themselves while the loop runs.
		/// Exceptions from Apply are caught, so later records still run; a record that throws, for
		/// example Verify on an unmodified member, never removes itself and stays pending.
		/// </summary>
		public void ApplyAll()
		{
			IChange[] changes = GetChanges();
			if (changes.Length == 0) return;
			FetchNewDbValues(changes);
			foreach (IChange change in changes)
			{
				try { change.Apply(); }
				catch { }
			}
		}

		public IChange[] GetChanges()
		{
			lock (this)
			{
				// Copying under the lock gives callers an array that Remove and the Add methods
				// cannot change underneath them.
				IChange[] array = new IChange[m_List.Count];
				m_List.CopyTo(array);
				return array;
			}
		}

		/// <summary>
		/// Called by a record's own Apply after its action succeeds.
		/// </summary>
		private void Remove(Change change)
		{
			lock (this)
			{
				m_List.Remove(change);
			}
		}

		public SyncVersion ChangesCurrentTo
		{
			get { return m_ChangesCurrentTo; }
			set
			{
				// Keep only the versions that are strictly newer than the new value.
				m_ChangesCurrentTo = value;
				// Compares only the Version numbers, not the GUIDs. Example: ignored versions 3, 5
				// and 7 with a new value of 5 leave only 7.
				List<SyncVersion> temp = m_IgnoreVersions;
				m_IgnoreVersions = new List<SyncVersion>();
				foreach (SyncVersion v in temp)
					if (v.Version > value.Version) m_IgnoreVersions.Add(v);
			}
		}

		public SyncVersion[] IgnoreVersions
		{
			get
			{
				// Returns a copy, so changing the array does not affect the stored list.
				SyncVersion[] ret = new SyncVersion[m_IgnoreVersions.Count];
				m_IgnoreVersions.CopyTo(ret);
				return ret;
			}
		}

		/// <summary>
		/// Appends without checking for duplicates or comparing against ChangesCurrentTo; older
		/// entries are removed only when the setter next runs.
		/// </summary>
		public void IgnoreVersion(SyncVersion version)
		{
			m_IgnoreVersions.Add(version);
		}
		#endregion

		#region Change classes
		/// <summary>
		/// Base of all records; it holds the chosen action, the applied flag and the owning handler
		/// whose cache it edits. Each Apply reads Action and, on success, removes the record from
		/// the handler and sets m_applied, so a second call does nothing.
		/// </summary>
		private abstract class Change : IChange
		{
			private ChangeActionKind m_action = ChangeActionKind.Undecided;
			protected ChangeHandlerImpl m_handler;
			protected bool m_applied;

			public abstract ChangeKind Kind { get; }

			public ChangeActionKind Action
			{
				get { return m_action; }
				set { m_action = value; }
			}

			public abstract IElement ChangedElement { get; }
            public abstract IClass ChangedElementType { get; }
            public bool Applied {
                get { return m_applied;  }
            }
			public abstract void Apply();

			public abstract bool IsDirectConflict { get; }


			public Change(ChangeHandlerImpl handler)
			{
				m_handler = handler;
			}
			/// <summary>
			/// Writes the action as Int32 and then the applied flag; the stream constructor reads
			/// them back in that order, and subclasses append their own fields after calling this.
			/// </summary>
			public virtual void Serialize(System.IO.Stream target)
			{
				System.IO.BinaryWriter writer = new System.IO.BinaryWriter(target);
				writer.Write((int)m_action);
				writer.Write(m_applied);
			}
			protected Change(System.IO.Stream source, ChangeHandlerImpl handler)
			{
				m_handler = handler;
				System.IO.BinaryReader reader = new System.IO.BinaryReader(source);
				m_action = (ChangeActionKind)reader.ReadInt32();
				m_applied = reader.ReadBoolean();
			}
		}

		/// <summary>
		/// A database-side change to one member of one object. The database value is loaded lazily
		/// through the handler and is then copied into the cache or compared with it, depending on
		/// the action.
		/// </summary>
		private sealed class MemberChange : Change
		{
			private Locator m_locator;
			private IStructuralFeature m_feature;
			/// <summary>
			/// Database value of the member, or null when the database reports the object deleted;
			/// meaningful only once m_dbValueAssigned is true.
			/// </summary>
			private object m_dbValue;
			private bool m_dbValueAssigned;

			public Cache.Locator Locator
			{
				get { return m_locator; }
			}

			public IStructuralFeature StructuralFeature
			{
				get { return m_feature; }
			}

			public override ChangeKind Kind
			{
				get { return ChangeKind.MemberChanged; }
			}

			public override IElement ChangedElement
			{
                get {
                    // Resolves the object through the provider on every call, so the result
                    // follows the current cache contents.
                    return ((IFeatured)m_handler.ObjectRepresentationProvider.IObjectForLocator(m_locator)).Properties[m_feature];
                }
			}

            public override IClass ChangedElementType {
                get {
                    return ((IObjectContainer)m_handler.ObjectRepresentationProvider.IObjectForLocator(m_locator)).UmlClass;
                }
            }

			public override void Apply()
			{
				if (!m_applied)
				{
					bool applied = false;
					switch (Action)
					{
						case ChangeActionKind.Discard:
							applied = true;
							break;
						// Keep only marks the local member Modified and leaves its value as it is.
						case ChangeActionKind.Keep:
							m_handler.Cache.SetMemberPersistenceState(m_locator, m_feature, PersistenceState.Modified);
							applied = true;
							break;
						// Reread copies the database value into both current and fetched values
						// and marks the member Current, except for features not stored in the
						// object, which are only marked Modified.
						case ChangeActionKind.Reread:
							SingleAssociationEnd sae = DbValue as SingleAssociationEnd;
							if (!m_feature.IsStoredInObject)
							{
								m_handler.Cache.SetMemberPersistenceState(m_locator, m_feature, PersistenceState.Modified);
							}
							else if (sae != null)
							{
								Locator newValue = null;
								// A null id in the database end becomes a null link; an order
								// number of -1 means none is given, so the cached order is left
								// unchanged.
								if (sae.Id != null) newValue = m_handler.Cache.GetEnsuredLocatorById(sae.Id);
								m_handler.Cache.SetCurrentAndFetchedValue(m_locator, m_feature, newValue);
								if (sae.OrderNo != -1) m_handler.Cache.SetCurrentOrderNo(m_locator, m_feature, sae.OrderNo);
								m_handler.Cache.SetMemberPersistenceState(m_locator, m_feature, PersistenceState.Current);
							}
							else
							{
								m_handler.Cache.SetCurrentAndFetchedValue(m_locator, m_feature, DbValue);
								m_handler.Cache.SetMemberPersistenceState(m_locator, m_feature, PersistenceState.Current);
							}
							applied = true;
							break;
						// Verify requires a locally Modified member and throws otherwise; it
						// replaces only the fetched value, so the local current value and Modified
						// state stay.
						case ChangeActionKind.Verify:
							if (m_handler.Cache.GetMemberPersistenceState(m_locator, m_feature) != PersistenceState.Modified) throw new InvalidOperationException(InterfacesStringRes.sKeepOnlyValidForModifiedMembers);
							sae = DbValue as SingleAssociationEnd;
							if (sae != null)
							{
								Locator newValue = null;
								if (sae.Id != null) newValue = m_handler.Cache.GetEnsuredLocatorById(sae.Id);
								m_handler.Cache.SetFetchedValue(m_locator, m_feature, newValue);
							}
							else
								m_handler.Cache.SetFetchedValue(m_locator, m_feature, DbValue);
							applied = true;
							break;
						// Ignore removes the record only if the cache's last fetched value already
						// matches the database value; otherwise the record stays pending.
						case ChangeActionKind.Ignore:
							if (StructuralFeature.FeatureType == FeatureType.Attribute)
								applied = Object.Equals(m_handler.Cache.GetFetchedValue(m_locator, m_feature), DbValue);
							else if (StructuralFeature.Multiplicity.IsSingle)
							{
								Locator fetchedValue = m_handler.Cache.GetFetchedValue(m_locator, m_feature) as Locator;
								ObjectId fetchedValueId = null;
								if (fetchedValue != null) fetchedValueId = m_handler.Cache.GetIdByLocator(fetchedValue);
								SingleAssociationEnd dbEnd = DbValue as SingleAssociationEnd;
								// Ids match when both are null or equal; when the database gives
								// an order number, the fetched order number must match it too.
								applied = fetchedValueId == dbEnd.Id || (fetchedValueId != null && fetchedValueId.Equals(dbEnd.Id));
								if (dbEnd.OrderNo != -1 && applied)
								{
									int fetchedOrderNo = m_handler.Cache.GetFetchedOrderNo(m_locator, m_feature);
									applied = fetchedOrderNo == dbEnd.OrderNo;
								}
							}
							else
							{
								// Either a direct or an indirect multi end supplies the database
								// id list; if either list is missing, the record stays pending.
								IList fetchedValue = m_handler.Cache.GetFetchedValue(m_locator, m_feature) as IList;
								ObjectIdList dbValue = null;
								if (DbValue is IndirectMultiAssociationEnd) dbValue = (DbValue as IndirectMultiAssociationEnd).List1;
								else if (DbValue is MultiAssociationEnd) dbValue = (DbValue as MultiAssociationEnd).List;
								if (fetchedValue != null && dbValue != null)
								{
									if (fetchedValue.Count == dbValue.Count)
									{
										applied = true;
										// Example: fetched [A, B] and database [B, A] match for an
										// unordered end but not for an ordered one, where
										// positions are compared.
										if ((StructuralFeature as IAssociationEnd).Ordering == OrderingKind.Ordered)
										{
											for (int i = 0; i < fetchedValue.Count; i++)
												if (!dbValue[i].Equals(fetchedValue[i]))
													applied = false;
										}
										else
										{
											foreach (ObjectId id in fetchedValue)
											{
												if (!dbValue.Contains(id))
													applied = false;
											}
										}
									}
								}
							}
							break;
						// Undecided never applies, so the record remains until an action is
						// chosen.
						case ChangeActionKind.Undecided:
							break;
					}
					if (applied)
					{
						m_handler.Remove(this);
						m_applied = true;
					}
				}
			}

			/// <summary>
			/// True only while no value is loaded and the action is one that reads it; Keep,
			/// Discard and Undecided never cause a fetch.
			/// </summary>
			public bool NeedsDbValue
			{
				get { return !DbValueAssigned && (Action == ChangeActionKind.Ignore || Action == ChangeActionKind.Reread || Action == ChangeActionKind.Verify); }
			}

			public override bool IsDirectConflict
			{
				get { return m_handler.Cache.GetMemberPersistenceState(m_locator, m_feature) == PersistenceState.Modified; }
			}

			public MemberChange(Locator locator, IStructuralFeature feature, ChangeHandlerImpl handler)
				: base(handler)
			{
				m_locator = locator;
				m_feature = feature;
			}

			/// <summary>
			/// Fetches for this record alone when the value is not loaded yet; if the action does
			/// not need the value, the fetch skips the record and null is returned.
			/// </summary>
			public object DbValue
			{
				get
				{
					if (!DbValueAssigned)
						m_handler.FetchNewDbValues(new IChange[] { this });
					return m_dbValue;
				}
			}
			
			public bool DbValueAssigned
			{
				get { return m_dbValueAssigned; }
			}

			/// <summary>
			/// Looks up this object's contents in the datablock by id and takes the member at the
			/// feature's index among all structural features.
			/// </summary>
			public void SetDbValue(Eco.DataRepresentation.Datablock datablock)
			{
				ObjectId id = m_handler.Cache.GetIdByLocator(Locator);
				ObjectContents contents = datablock.GetObjectContents(id);
				if (contents.ExistenceState == Eco.DataRepresentation.ExistenceState.Deleted)
					m_dbValue = null;
				else m_dbValue = contents.GetMember(StructuralFeature.IndexInAllStructuralFeatures);
				m_dbValueAssigned = true;
			}

			/// <summary>
			/// After the base fields: feature index, object id, the assigned flag and, if assigned,
			/// the value. Attributes are written through SerializationSupport with their AllowNull
			/// setting; association values go through the formatter.
			/// </summary>
			public override void Serialize(System.IO.Stream target)
			{
				base.Serialize(target);
				System.IO.BinaryWriter writer = new System.IO.BinaryWriter(target);
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bfm = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				writer.Write(m_feature.IndexInAllStructuralFeatures);
				bfm.Serialize(target, m_handler.Cache.GetIdByLocator(m_locator));
				writer.Write(m_dbValueAssigned);
				if (m_dbValueAssigned)
				{
					IAttribute attr = m_feature as IAttribute;
					if (attr != null)
						Support.SerializationSupport.Write(target, m_dbValue, attr.AllowNull);
					else
						bfm.Serialize(target, m_dbValue);
				}
			}

			/// <summary>
			/// Reads in Serialize's order. The feature is found by index in the class of the
			/// resolved object, so that class must have the same feature layout as when the record
			/// was written.
			/// </summary>
			public MemberChange(System.IO.Stream source, ChangeHandlerImpl handler) :
				base(source, handler)
			{
				System.IO.BinaryReader reader = new System.IO.BinaryReader(source);
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bfm = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				int index = reader.ReadInt32();
				ObjectId id = bfm.Deserialize(source) as ObjectId;
				m_locator = m_handler.Cache.GetEnsuredLocatorById(id);
				m_feature = m_handler.Cache.GetUmlClass(m_locator).AllStructuralFeatures[index];
				m_dbValueAssigned = reader.ReadBoolean();
				if (m_dbValueAssigned)
				{
					IAttribute attr = m_feature as IAttribute;
					if (attr != null)
						m_dbValue = Support.SerializationSupport.Read(source, attr.Type_.ObjectType, attr.AllowNull);
					else
						m_dbValue = bfm.Deserialize(source);
				}
			}
		}

		/// <summary>
		/// An object created in the database, kept as an id because it may not have a locator in
		/// the cache yet.
		/// </summary>
		private sealed class ObjectCreatedChange : Change
		{
			private ObjectId m_id;

			public override ChangeKind Kind
			{
				get { return ChangeKind.ObjectCreated; }
			}

			public override IElement ChangedElement
			{
				get { return null; }
			}

            public override IClass ChangedElementType {
                get {
                    // The class is found from the id's ClassId in the type system, so no cache
                    // entry is needed.
                    return m_handler.TypeSystem.AllClasses[m_id.ClassId];
                }
            }

			/// <summary>
			/// Keep, Reread and Verify all just make sure the object has a locator; Ignore and
			/// Undecided leave the record pending.
			/// </summary>
			public override void Apply()
			{
				if (!m_applied)
				{
					bool applied = false;
					switch (Action)
					{
						case ChangeActionKind.Discard:
							applied = true;
							break;
						case ChangeActionKind.Keep:
						case ChangeActionKind.Reread:
						case ChangeActionKind.Verify:
							// any object created on server, should now also be created on client, so just ensure existence:
							m_handler.Cache.GetEnsuredLocatorById(m_id);
							applied = true;
							break;
						case ChangeActionKind.Ignore:
						case ChangeActionKind.Undecided:
							break;
					}
					if (applied)
					{
						m_handler.Remove(this);
						m_applied = true;
					}
				}
			}

			public override bool IsDirectConflict
			{
				// A new database object cannot clash with local edits, so this is never a direct
				// conflict.
				get { return false; }
			}

			public ObjectCreatedChange(ObjectId id, ChangeHandlerImpl handler) :
				base(handler)
			{
				m_id = id;
			}

			public override void Serialize(System.IO.Stream target)
			{
				base.Serialize(target);
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bfm = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				bfm.Serialize(target, m_id);
			}

			public ObjectCreatedChange(System.IO.Stream source, ChangeHandlerImpl handler) :
				base(source, handler)
			{
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bfm = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				m_id = bfm.Deserialize(source) as ObjectId;
			}
		}

		/// <summary>
		/// An object deleted in the database, referenced by its cache locator.
		/// </summary>
		private sealed class ObjectDeletedChange : Change
		{
			private Locator m_locator;

			public override ChangeKind Kind
			{
				get { return ChangeKind.ObjectDeleted; }
			}

			public override IElement ChangedElement
			{
				get { return m_handler.ObjectRepresentationProvider.IObjectForLocator(m_locator); }
			}

            public override IClass ChangedElementType {
                get {
                    return ((IObjectContainer)m_handler.ObjectRepresentationProvider.IObjectForLocator(m_locator)).UmlClass;
                }
            }

			public override void Apply()
			{
				if (!m_applied)
				{
					bool applied = false;
					switch (Action)
					{
						case ChangeActionKind.Discard:
							applied = true;
							break;
						case ChangeActionKind.Keep:
						case ChangeActionKind.Reread:
							// clear all links without conflicts
							IClass klass = m_handler.Cache.GetUmlClass(m_locator);
							IStructuralFeatureCollection sfs = klass.AllStructuralFeatures;
							for (int index = 0; index < sfs.Count; index++)
							{
								IStructuralFeature sf = sfs[index];
								if (sf.FeatureType == FeatureType.AssociationEnd)
								{
									if (sf.IsStoredInObject)
									{
										if (m_handler.Cache.GetMemberPersistenceState(m_locator, sf) != PersistenceState.Modified)
										{
											m_handler.Cache.SetCurrentAndFetchedValue(m_locator, sf, null);
											m_handler.Cache.SetMemberPersistenceState(m_locator, sf, PersistenceState.Current);
										}
									}
								}
							}
							m_handler.Cache.SetExistenceState(m_locator, Eco.Cache.ExistenceState.Deleted);
							m_handler.Cache.SetPersistenceState(m_locator, PersistenceState.Current);
							applied = true;
							break;
						case ChangeActionKind.Verify:
							// Verify accepts the deletion only if the object is already deleted
							// locally, then marks it Current; otherwise it throws and the record
							// stays.
							if (m_handler.Cache.GetExistenceState(m_locator) != Eco.Cache.ExistenceState.Deleted) throw new InvalidOperationException(InterfacesStringRes.sKeepOnlyValidForDeletedObjects);
							m_handler.Cache.SetPersistenceState(m_locator, PersistenceState.Current);
							applied = true;
							break;
						case ChangeActionKind.Ignore:
						case ChangeActionKind.Undecided:
							break;
					}
					if (applied)
					{
						m_handler.Remove(this);
						m_applied = true;
					}
				}
			}

			public override bool IsDirectConflict
			{
				// A conflict exists when the object itself has unsaved local changes.
				get { return m_handler.Cache.GetPersistenceState(m_locator) == PersistenceState.Modified; }
			}

			public ObjectDeletedChange(Locator locator, ChangeHandlerImpl handler) :
				base(handler)
			{
				m_locator = locator;
			}

			public override void Serialize(System.IO.Stream target)
			{
				base.Serialize(target);
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bfm = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				bfm.Serialize(target, m_handler.Cache.GetIdByLocator(m_locator));
			}

			public ObjectDeletedChange(System.IO.Stream source, ChangeHandlerImpl handler)
				: base(source, handler)
			{
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bfm = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				ObjectId id = bfm.Deserialize(source) as ObjectId;
				// The locator is created if the cache does not hold one for the id yet.
				m_locator = m_handler.Cache.GetEnsuredLocatorById(id);
			}
		}

		/// <summary>
		/// The database now links m_locator through m_end to m_newValue; the record reconciles that
		/// link with the cache.
		/// </summary>
		private sealed class LinkConflict : Change
		{
			private Locator m_locator;
			private IAssociationEnd m_end;
			private Locator m_newValue;

			public override ChangeKind Kind
			{
				get { return ChangeKind.LinkConflict; }
			}

			public override IElement ChangedElement
			{
                get {
                    return ((IFeatured)m_handler.ObjectRepresentationProvider.IObjectForLocator(m_locator)).Properties[m_end];
                }
			}

            public override IClass ChangedElementType
            {
                get {
                    return ((IObjectContainer)m_handler.ObjectRepresentationProvider.IObjectForLocator(m_locator)).UmlClass;
                }
            }

			public override void Apply()
			{
				if (!m_applied)
				{
					bool applied = false;
					IStructuralFeature oppEnd = m_end.OppositeEnd;
					switch (Action)
					{
						case ChangeActionKind.Discard:
							applied = true;
							break;
						case ChangeActionKind.Keep:
						case ChangeActionKind.Reread:
							// When the opposite end is single, m_newValue can hold only one object
							// on it, so the object it currently holds loses its m_end link and is
							// marked Modified. Example: the database links A to B while in the
							// cache B points to C; C's link is cleared and A now links to B.
							if (m_end.OppositeEnd.Multiplicity.IsSingle)
							{
								Locator curr = m_handler.Cache.GetCurrentValue(m_newValue, oppEnd) as Locator;
								if (curr != null)
								{
									m_handler.Cache.SetCurrentAndFetchedValue(curr, m_end, null);
									m_handler.Cache.SetMemberPersistenceState(curr, m_end, PersistenceState.Modified);
								}
							}
							m_handler.Cache.SetCurrentAndFetchedValue(m_locator, m_end, m_newValue);
							m_handler.Cache.SetMemberPersistenceState(m_locator, m_end, PersistenceState.Current);
							if (m_end.OppositeEnd.Multiplicity.IsSingle) m_handler.Cache.SetMemberPersistenceState(m_newValue, oppEnd, PersistenceState.Current);
							applied = true;
							break;
						case ChangeActionKind.Verify:
							// Verify requires a direct conflict; it records m_newValue as the
							// fetched value but clears the current link and keeps the member
							// Modified.
							if (!IsDirectConflict) throw new InvalidOperationException(InterfacesStringRes.sKeepOnlyValidForModifiedMembers);
							m_handler.Cache.SetFetchedValue(m_locator, m_end, m_newValue);
							m_handler.Cache.SetCurrentValue(m_locator, m_end, null);
							m_handler.Cache.SetMemberPersistenceState(m_locator, m_end, PersistenceState.Modified);
							m_handler.Cache.SetMemberPersistenceState(m_newValue, oppEnd, PersistenceState.Current);
							applied = true;
							break;
						case ChangeActionKind.Ignore:
						case ChangeActionKind.Undecided:
							break;
					}
					if (applied)
					{
						m_handler.Remove(this);
						m_applied = true;
					}
				}
			}

			public override bool IsDirectConflict
			{
				get
				{
					// Only possible for a single opposite end: true when the object m_newValue
					// currently holds there has its own m_end modified locally.
					if (!m_end.OppositeEnd.Multiplicity.IsSingle) return false;
					IStructuralFeature oppEnd = m_end.OppositeEnd;
					Locator curr = m_handler.Cache.GetCurrentValue(m_newValue, oppEnd) as Locator;
					return curr != null && m_handler.Cache.GetMemberPersistenceState(curr, m_end) == PersistenceState.Modified;
				}
			}

			public LinkConflict(Locator locator, IAssociationEnd end, Cache.Locator newValue, ChangeHandlerImpl handler)
				: base(handler)
			{
				m_locator = locator;
				m_end = end;
				m_newValue = newValue;
			}

			public override void Serialize(System.IO.Stream target)
			{
				base.Serialize(target);
				System.IO.BinaryWriter writer = new System.IO.BinaryWriter(target);
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bfm = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				// Writes the end's index, then the ids of m_locator and of m_newValue.
				writer.Write(m_end.IndexInAllStructuralFeatures);
				bfm.Serialize(target, m_handler.Cache.GetIdByLocator(m_locator));
				bfm.Serialize(target, m_handler.Cache.GetIdByLocator(m_newValue));
			}

			public LinkConflict(System.IO.Stream source, ChangeHandlerImpl handler)
				: base(source, handler)
			{
				System.IO.BinaryReader reader = new System.IO.BinaryReader(source);
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bfm = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				int index = reader.ReadInt32();
				// Both ids are read in Serialize's order before resolving; the end is then found
				// by index in the class of m_locator.
				ObjectId id = bfm.Deserialize(source) as ObjectId;
				ObjectId id2 = bfm.Deserialize(source) as ObjectId;
				m_locator = m_handler.Cache.GetEnsuredLocatorById(id);
				m_newValue = m_handler.Cache.GetEnsuredLocatorById(id2);
				m_end = m_handler.Cache.GetUmlClass(m_locator).AllStructuralFeatures[index] as IAssociationEnd;
			}
		}

		/// <summary>
		/// A record meaning everything may have changed; it points to no element and no type.
		/// </summary>
		private sealed class AllChange : Change
		{
			public override ChangeKind Kind
			{
				get { return ChangeKind.All; }
			}

			public override IElement ChangedElement
			{
				get { return null; }
			}

			public override IClass ChangedElementType
			{
				get { return null; }
			}

			/// <summary>
			/// Only Discard removes this record; every other action leaves it pending.
			/// </summary>
			public override void Apply()
			{
				if (!m_applied)
				{
					bool applied = false;
					switch (Action)
					{
						case ChangeActionKind.Discard:
							applied = true;
							break;
						case ChangeActionKind.Keep:
						case ChangeActionKind.Reread:
						case ChangeActionKind.Verify:
							// At this point, these actions have no meaning, since no applicable changes should be applied.
							break;
						case ChangeActionKind.Ignore:
							// nothing to do, really...
						case ChangeActionKind.Undecided:
							break;
					}
					if (applied)
					{
						m_handler.Remove(this);
						m_applied = true;
					}
				}
			}

			public override bool IsDirectConflict
			{
				get { return false; }
			}

			public AllChange(ChangeHandlerImpl handler)
				: base(handler)
			{
			}

			/// <summary>
			/// Holds only the base fields, so nothing beyond the action and applied flag is read.
			/// </summary>
			public AllChange(System.IO.Stream source, ChangeHandlerImpl handler)
				: base(source, handler)
			{
			}
		}
		#endregion
    }
}
