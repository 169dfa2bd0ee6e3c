/*
 * Holds snapshots of cached objects for undo and redo. An ObjectContent records one object's
 * existence and persistence state and a sparse list of MemberContent entries, indexed by each
 * feature's position in the class's AllStructuralFeatures. A MemberContent holds either an
 * attribute value or, for a link end stored in the object, a DirectSingleLinkContent with the
 * target locator and order number, together with the member's persistence state. Snapshots are
 * filled from an ICache by locator and feature index, or copied member by member from another
 * snapshot.
 */
#region Using directives

using System.Collections.Generic;

using Eco.Cache;
using Eco.UmlRt;



#endregion

namespace Eco.Services.Impl
{
    public sealed class ObjectContent
    {
        /// <summary>
        /// A new snapshot counts as Existing until a caller sets the states from a cache or from
        /// another snapshot.
        /// </summary>
        private ExistenceState m_ExistenceState = ExistenceState.Existing;
        public ExistenceState ExistenceState
        {
            set { m_ExistenceState = value; }
            get { return m_ExistenceState; }
        }

        private PersistenceState m_PersistenceState;
        public PersistenceState PersistenceState
        {
            set { m_PersistenceState = value; }
            get { return m_PersistenceState; }
        }
        private readonly Locator m_Locator;
        private readonly List<MemberContent> m_MemberList = new List<MemberContent>();

        public ObjectContent(Locator Loc)
        {
            m_Locator = Loc;
        }

        /// <summary>
        /// Returns null both for an index past the end and for a slot that was padded but never
        /// filled, so callers read null as a member that was not recorded.
        /// </summary>
        public MemberContent ValueByIndex(int i)
        {
            if (i >= m_MemberList.Count) return null;
            return m_MemberList[i];
        }

        public int MemberCount
        {
            get { return m_MemberList.Count; }
        }

        /// <summary>
        /// Copies both states, and with ApplyValues also every member the source recorded; members
        /// the source lacks keep their old content here. Each copied member takes the source's
        /// content reference and persistence state.
        /// </summary>
        public void ApplyObjectContent(ObjectContent ObjectContents, bool ApplyValues)
        {
            ExistenceState = ObjectContents.ExistenceState;
            PersistenceState = ObjectContents.PersistenceState;
            if (ApplyValues)
            {
                for (int i = 0; i < ObjectContents.MemberCount; i++)
                {
                    MemberContent val = ObjectContents.ValueByIndex(i);
                    if (val != null)
                        GetEnsuredMember(i).AssignContent(val);
                }
            }
        }

        /// <summary>
        /// Refreshes the states, and only the members already recorded here, from the cache's
        /// current values for Loc; no member is added, so the set of recorded members stays as it
        /// was.
        /// </summary>
        public void UpdateObjectContentFrom(ICache Cache, Locator Loc)
        {
            ExistenceState = Cache.GetExistenceState(Loc);
            PersistenceState = Cache.GetPersistenceState(Loc);
            for (int i = 0; i < MemberCount; i++)
            {
                MemberContent val = ValueByIndex(i);
                if (val != null)
                    val.AssignContent(Cache, Loc, i);
            }
        }

        /// <summary>
        /// Grows the list with null slots up to Index and fills that slot on first use. Example:
        /// with 2 members and Index 4, slots 2, 3 and 4 are added as null, then slot 4 gets a new
        /// MemberContent while slots 2 and 3 stay null.
        /// </summary>
        public MemberContent GetEnsuredMember(int Index)
        {
            if (Index >= m_MemberList.Count)
            {
                m_MemberList.Capacity = Index + 1;
                while (Index >= m_MemberList.Count)
                    m_MemberList.Add(null);
            }
            if (m_MemberList[Index] == null)
                m_MemberList[Index] = new MemberContent();
            return m_MemberList[Index];
        }

        public void SetStates(ICache Cache, Locator locator)
        {
            ExistenceState = Cache.GetExistenceState(locator);
            PersistenceState = Cache.GetPersistenceState(locator);
        }
    }

    /// <summary>
    /// Value recorded for a link end stored in the object: the target locator, null for no link,
    /// and the order number, which is -1 when the opposite end is not ordered.
    /// </summary>
    public class DirectSingleLinkContent
    {
        readonly Locator m_Locator;
        int m_Orderno = 0;

        public DirectSingleLinkContent(Locator target, int orderno)
        {
            m_Locator = target;
            m_Orderno = orderno;
        }

        public Locator Locator
        {
            get { return m_Locator; }
        }

        public int OrderNo
        {
            get { return m_Orderno; }
            set { m_Orderno = value; }
        }
    }

    public class MemberContent
	{
	    
        static MemberContent s_NilId;

		public PersistenceState PersistenceState
		{
			get { return m_PersistenceState; }
			set { m_PersistenceState = value; }
		}

		public object Contents
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		/// <summary>
		/// Takes the source's content reference and persistence state as they are.
		/// </summary>
		public void AssignContent(MemberContent Source)
		{
			m_Content = Source.m_Content;
			PersistenceState = Source.PersistenceState;
		}

		/// <summary>
		/// Reads the feature at MemberIndex of the object's class. An attribute takes its current
		/// value, a link end stored in the object becomes a DirectSingleLinkContent, and any other
		/// link end leaves the content unchanged. In each case the member's persistence state comes
		/// from the cache.
		/// </summary>
		public void AssignContent(ICache Cache, Locator Loc, int MemberIndex)
		{
			IClass clz = Cache.GetUmlClass(Loc);
			IStructuralFeature f = clz.AllStructuralFeatures[MemberIndex];
			if (f.FeatureType == FeatureType.Attribute)
				m_Content = Cache.GetCurrentValue(Loc, f);
			else if (f.IsStoredInObject)
				{
					Locator l = Cache.GetCurrentValue(Loc, f) as Locator;
					// Stays -1 unless the opposite end is ordered.
					int orderno = -1;
					if (((IAssociationEnd)f).OppositeEnd.Ordering == OrderingKind.Ordered)// its orderno is stored in the object at the other end.
						orderno = Cache.GetCurrentOrderNo(Loc, f);
					m_Content = new DirectSingleLinkContent(l, orderno);
			    }
			PersistenceState = Cache.GetMemberPersistenceState(Loc, f);
		}

	    /// <summary>
	    /// Builds the shared nil value once: a Current member whose content is a link with no
	    /// target and order number -1, which UndoLinks writes to clear inner links.
	    /// </summary>
	    static MemberContent()
	    {
	        s_NilId = null;
	        s_NilId = new MemberContent();
            s_NilId.PersistenceState = PersistenceState.Current;
            s_NilId.Contents = new DirectSingleLinkContent(null, -1);

	    }

	    public static MemberContent NilIdValue
	    {
	        get { return s_NilId; }
	    }

	    /// <summary>
	    /// A member starts Invalid with no content until it is assigned.
	    /// </summary>
	    PersistenceState m_PersistenceState = PersistenceState.Invalid;
		object m_Content = null;
	}
}
