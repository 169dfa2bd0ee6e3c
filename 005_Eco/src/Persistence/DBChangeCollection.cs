/*
 * Holds pending database changes, at most one per object id, either in a dictionary for lookup or,
 * after Strip, as a plain list of the values. Every lookup, add, count or enumeration goes through
 * EnsuredHashTable, which rebuilds the dictionary from the list. Strip therefore saves memory only
 * while nothing else touches the collection. GetEnsured creates an empty change the first time an
 * id is asked for.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Eco.DataRepresentation;
using Eco.Cache;

namespace Eco.Persistence
{
	/// <summary>
	/// Collection of changes to be made to the database.
	/// </summary>
	[Serializable]
	public sealed class DBChangeCollection: IEnumerable
	{
		private List<DBChange> m_List;

		private Dictionary<ObjectId, DBChange> m_Hashtable;

		private bool m_All;

		/// <summary>
		/// Use to preemptively, based on changetracking, reduce memory consumption during build of changeset.
		/// </summary>
		public void Strip()
		{
			if (m_Hashtable == null)
				return;
			m_List = new List<DBChange>(m_Hashtable.Values);
			m_Hashtable = null;
		}

		private Dictionary<ObjectId, DBChange> EnsuredHashTable
		{
			get
			{
				// Only one of the two stores is live at a time. Rebuilding uses Add, so the list
				// must not hold two changes with the same ObjectId.
				if (m_Hashtable == null)
				{
					m_Hashtable = new Dictionary<ObjectId, DBChange>();
					if (m_List != null)
					{
						foreach (DBChange change in m_List)
							m_Hashtable.Add(change.ObjectId, change);
					}
					m_List = null;
				}
				return m_Hashtable;
			}
		}

		public DBChange this[ObjectId id]
		{
			get
			{
				DBChange result = null;
				EnsuredHashTable.TryGetValue(id, out result);
				return result;
			}
		}

		public DBChange GetEnsured(ObjectId id)
		{
			DBChange change = this[id];

			if (change == null)
			{
				change = new DBChange(id);
				EnsuredHashTable[id] = change;
			}

			return change;
		}

		public void Add(DBChange change)
		{
			if (change == null)
				throw new ArgumentNullException("change");

			// Dictionary.Add throws on an id that is already present; GetEnsured returns the
			// existing entry instead.
			EnsuredHashTable.Add(change.ObjectId, change);
		}

		public IEnumerator GetEnumerator()
		{
			return EnsuredHashTable.Values.GetEnumerator();
		}

		public int Count
		{
			get
			{
				return EnsuredHashTable.Count;
			}
		}

		public bool All
		{
			set
			{
				m_All = value;
			}
			get
			{
				return m_All;
			}
		}
	}
}
