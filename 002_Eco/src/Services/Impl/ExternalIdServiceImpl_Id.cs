using System;
using System.Collections.Generic;
using Eco.DataRepresentation;
using Eco.Cache;
using Eco.ObjectRepresentation;
using Eco.UmlRt;
using Eco.Handles;
using Eco.ObjectImplementation;

namespace Eco.Services.Impl
{
	/// <summary>
	/// ExternalIdService for Eco.Services.Impl namespace. Maps UML class Ids into handles.
	/// </summary>
	public class ExternalIdServiceImpl_Id : ExternalIdServiceBase
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ExternalIdServiceImpl_Id(IEcoTypeSystem typeSystem) : base(typeSystem)
		{
			InitIdHash();
		}

		/// <summary>
		/// Maps a model id to an InternalIndex. An id shared by more than one class is stored as
		/// -1.
		/// </summary>
		private Dictionary<string, int> m_ClassIdHash = new Dictionary<string, int>();
		private void InitIdHash()
		{
			foreach (IClass c in TypeSystem.AllClasses)
				if (c.Id != null)
				{
					// If two classes share an id, the id cannot identify either of them, so both
					// map to -1.
					if (m_ClassIdHash.ContainsKey(c.Id))
						m_ClassIdHash[c.Id] = -1;
					else
						m_ClassIdHash[c.Id] = c.InternalIndex;
				}
		}

		/// <summary>
			/// Returns external id for an object
		/// </summary>
		/// <param name="obj">Mapped object</param>
		/// <param name="loc">Object locator. Can be passed to avoid looking up in the cache.</param>
		/// <param name="id">Object id. Can be passed to avoid looking up in the cache.</param>
		/// <returns>External id.</returns>
		protected override string GetExternalClassId(IObject obj, Locator loc, ObjectId id)
		{
			// Classes with no model id cannot be given an external id.
			if (string.IsNullOrEmpty(obj.UmlClass.Id)) throw new InvalidOperationException(HandlesStringRes.sClassHasNoModelId(obj.UmlClass.Name));
			return obj.UmlClass.Id;
		}

		/// <summary>
		/// Finds a TopSortedIndex given external class id
		/// </summary>
		/// <param name="externalClassId">External class id</param>
		/// <returns>TopSortedIndex</returns>
		protected override int GetTopSortedIndex(string externalClassId)
		{
			if (!m_ClassIdHash.ContainsKey(externalClassId))
				throw new ArgumentException(HandlesStringRes.sInvalidClassId(externalClassId));
			// The stored value is -1 when the id is ambiguous, and such an id is rejected.
			int index = m_ClassIdHash[externalClassId];
			if (index == -1)
				throw new ArgumentException(HandlesStringRes.sInvalidClassId(externalClassId));
			return index;
		}

	}
}
