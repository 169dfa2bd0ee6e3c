using System;
using Eco.DataRepresentation;
using Eco.Cache;
using Eco.ObjectRepresentation;
using Eco.UmlRt;
using Eco.Handles;
using Eco.ObjectImplementation;

namespace Eco.Services.Impl
{
	/// <summary>
	/// ExternalIdService for Eco.Services.Impl namespace. Maps class names into handles.
	/// </summary>
	public class ExternalIdServiceImpl_Name : ExternalIdServiceBase
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ExternalIdServiceImpl_Name(IEcoTypeSystem typeSystem): base(typeSystem)
		{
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
			// Uses the short class name, so the lookup depends on class names being unique in
			// AllClasses.
			return obj.UmlClass.Name;
		}

		/// <summary>
		/// Finds a TopSortedIndex given external class id
		/// </summary>
		/// <param name="externalClassId">External class id</param>
		/// <returns>TopSortedIndex</returns>
		protected override int GetTopSortedIndex(string externalClassId)
		{
			// An unknown name gives an ArgumentException and never a negative index.
			IClass c = TypeSystem.AllClasses.GetItemByName(externalClassId);
			if (c == null)
				throw new ArgumentException(HandlesStringRes.sInvalidClassId(externalClassId));
			return c.InternalIndex;
		}
	}
}
