/*
 * Defines what passes between an object space and a persistence mapper: the mapper component,
 * update preconditions and results, fetch conditions, version constants, and DBChange.
 * OptimisticLockingPrecondition carries the versions an update expects, and
 * OptimisticLockingResult returns the objects that conflicted; the update fails exactly when that
 * conflict block is non-empty. DBChange moves between kinds as changes are reported and keeps a
 * growing list of member ids, with -1 standing for embedded content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eco.DataRepresentation;
using SCG = System.Collections.Generic;
using Eco.Globalization;
using Eco.ObjectRepresentation;
using System.ComponentModel;
using Eco.Support;
using Eco.Interfaces;


namespace Eco.Persistence
{
	#region PersistenceMapper

	/// <summary>
	/// The persistencemapper is a component respsonsible for serializing model objects
	/// into backend representation. The persistence mapper is a factory for persistence
	/// mappers responsible for SL environment.
	/// </summary>
	[LocalizableCategory(typeof(PersistenceMapper), "ComponentCategoryPersistence")]
	public abstract class PersistenceMapper : Component, IPersistencemapperProvider
	{
		/// <summary>
		/// Hands out a mapper for a type system; ReturnPersistenceMapper takes one back. Callers
		/// pair each obtained mapper with a return.
		/// </summary>
		public abstract IPersistenceMapper GetPersistenceMapper(Eco.Services.ITypeSystemService typeSystemService);
		public abstract void ReturnPersistenceMapper(IPersistenceMapper persistenceMapper);
	}

	#endregion

	#region UpdateParameters
	/// <summary>
	/// Precondition for update. The precondition may perform a check of concurrent actions and return a result.
	/// Currently the only precondition is optimistic locks.
	/// </summary>
	[Serializable]
	public abstract class UpdatePrecondition
	{
	}


	/// <summary>
	/// The result of a conditional update. Contains a success or an error message.
	/// </summary>
	[Serializable]
	public abstract class UpdateResult
	{
		public abstract bool Failed { get; }
		public abstract string FailureReason { get; }
	}

	[Serializable]
	public sealed class OkResult : UpdateResult
	{
		public override bool Failed
		{
			get { return false; }
		}

		public override string FailureReason
		{
			get { return String.Empty; }
		}
	}

	[Serializable]
	public sealed class OptimisticLockingPrecondition : UpdatePrecondition
	{
		/// <summary>
		/// Created with the precondition and never replaced; callers fill it through the property.
		/// </summary>
		readonly Datablock m_Datablock = new Datablock();

		/// <summary>
		/// The conditions for the update process to succeed. The included
		/// objects and versions are used by the persistence mapper.
		/// </summary>
		public Datablock Datablock
		{
			get { return m_Datablock; }
		}

		/// <summary>
		/// If this datablock is empty, the update process will always
		/// succeed.
		/// </summary>
		public bool HasOptimisticLocks
		{
			get { return Datablock.Count > 0; }
		}
	}

	[Serializable]
	public sealed class OptimisticLockingResult : UpdateResult
	{
		private readonly Datablock m_Conflicts = new Datablock();
		public Datablock Conflicts
		{
			get { return m_Conflicts; }
		}

		public override bool Failed
		{
			// An empty conflict block means success. FailureReason reports the count, for example
			// 3 conflicting objects.
			get { return Conflicts.Count > 0; }
		}

		public override string FailureReason
		{
			get { return InterfacesStringRes.sOptimisticLockingFailed(Conflicts.Count); }
		}
	}
	#endregion

	#region Conditions
	/// <summary>
	/// Version constants.
	/// </summary>
	[Serializable]
	public abstract class VersionConst
	{
		public const int NonVersioned = -1;
		/// <summary>
		/// Equal to int.MaxValue, the largest possible version number.
		/// </summary>
		public const int CurrentVersion = 0x7FFFFFFF;
	}

	[Serializable]
	public sealed class AllInstancesCondition : AbstractCondition
	{
		public AllInstancesCondition(int classId, int version)
			: base(classId, version)
		{
		}

		public AllInstancesCondition(int classId)
			: base(classId)
		{
		}
	}

	[Serializable]
	public sealed class ChangePointCondition : AbstractCondition
	{
		readonly ObjectIdList m_ObjectIds;
		readonly int m_StartVersion;
		readonly int m_EndVersion;
		readonly int[] m_MemberIds;

		public ChangePointCondition(int classId, ObjectIdList objectIds, int startVersion, int endVersion, int[] memberIds)
			: base(classId)
		{
			m_ObjectIds = objectIds;
			m_StartVersion = startVersion;
			m_EndVersion = endVersion;
			m_MemberIds = memberIds;
		}

		public ObjectIdList ObjectIds
		{
			get { return m_ObjectIds; }
		}

		public int StartVersion
		{
			get { return m_StartVersion; }
		}

		public int EndVersion
		{
			get { return m_EndVersion; }
		}

		public int[] MemberIds
		{
			get { return m_MemberIds; }
		}
	}
	#endregion

	#region Changes

	/// <summary>
	/// Encloses data representing a change that has occured to one datablock (Eco-instance).
	/// </summary>
	[Serializable]
	public sealed class DBChange
	{
		/// <summary>
		/// None until the first report. Later calls to MemberChanged, ObjectCreated, ObjectDeleted
		/// or the EmbeddedMembersChanged setter move it on.
		/// </summary>
		public enum ChangeKind
		{
			None,
			EmbeddedMembersChanged,
			MembersChanged,
			ObjectCreated,
			ObjectDeleted,
		}

		readonly ObjectId m_ObjectId;
		int[] m_MemberIds;
		ChangeKind m_Kind = ChangeKind.None;

		public DBChange(ObjectId objectId)
		{
			this.m_ObjectId = objectId;
		}

		public bool EmbeddedMembersChanged
		{
			get
			{
				// True for a pure embedded change, or for a member or creation change whose id
				// list contains -1.
				return Kind == ChangeKind.EmbeddedMembersChanged ||
					(Kind == ChangeKind.MembersChanged || Kind == ChangeKind.ObjectCreated) && MemberIds != null && System.Array.IndexOf(MemberIds, -1, MemberIds.GetLowerBound(0), MemberIds.Length) != -1;
			}
			set
			{
				// The assigned value is ignored, so this can only turn the flag on. On
				// ObjectDeleted it does nothing.
				if (Kind == ChangeKind.None)
					this.m_Kind = ChangeKind.EmbeddedMembersChanged;
				else if (Kind == ChangeKind.MembersChanged
					|| Kind == ChangeKind.ObjectCreated)
					MemberChanged(-1); // -1 encodes embedded content
			}
		}

		/// <summary>
		/// None becomes MembersChanged with an empty list. EmbeddedMembersChanged becomes
		/// MembersChanged with [-1], so the embedded change survives. ObjectCreated keeps its kind
		/// and gains the id, and ObjectDeleted ignores the call. Example: MemberChanged(5) twice,
		/// then EmbeddedMembersChanged = true, leaves [5, -1].
		/// </summary>
		public void MemberChanged(int memberId)
		{
			if (m_Kind == ChangeKind.None)
			{
				m_Kind = ChangeKind.MembersChanged;
				m_MemberIds = new int[0];
			}
			else if (m_Kind == ChangeKind.EmbeddedMembersChanged)
			{
				m_MemberIds = new int[1];
				m_MemberIds[0] = -1;
				m_Kind = ChangeKind.MembersChanged;
			}
			switch (Kind)
			{
				case ChangeKind.ObjectDeleted:
					return;
			}
			// An ObjectCreated change has no list until its first member is reported.
			if (m_MemberIds == null)
				m_MemberIds = new int[0];
			// A duplicate is skipped. Otherwise the array is copied into one a slot longer, so ids
			// stay in first-reported order.
			if (System.Array.IndexOf(m_MemberIds, memberId, m_MemberIds.GetLowerBound(0), m_MemberIds.Length) == -1)
			{
				int[] tmp = m_MemberIds;
				m_MemberIds = new int[tmp.Length + 1];
				tmp.CopyTo(m_MemberIds, 0);
				m_MemberIds[m_MemberIds.Length - 1] = memberId;
			}
		}


		public void ObjectDeleted()
		{
			// Deletion overrides any earlier kind and drops the member list.
			m_Kind = ChangeKind.ObjectDeleted;
			m_MemberIds = null;
		}

		public void ObjectCreated()
		{
			// Any existing member list is kept, and a later MemberChanged appends to it.
			m_Kind = ChangeKind.ObjectCreated;
		}

		/// <summary>
		/// Returns how the change to this Eco-instance has occured.
		/// </summary>
		public ChangeKind Kind
		{
			get { return m_Kind; }
		}

		/// <summary>
		/// If the <see cref="Kind"/> is <see cref="ChangeKind.MembersChanged"/> returns
		/// a list of the changed members.
		/// </summary>
		public int[] MemberIds
		{
			get { return m_MemberIds; }
		}

		/// <summary>
		/// Returns the Eco-Id of the modified instance.
		/// </summary>
		public ObjectId ObjectId
		{
			get { return m_ObjectId; }
		}
	}
	#endregion
}
