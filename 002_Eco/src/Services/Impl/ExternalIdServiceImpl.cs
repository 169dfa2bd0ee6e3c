using System;
using System.Globalization;
using Eco.Cache;
using Eco.DataRepresentation;
using Eco.Framework;
using Eco.Handles;
using Eco.ObjectRepresentation;
using Eco.UmlRt;

namespace Eco.Services.Impl
{
	/// <summary>
	/// ExternalIdService for Eco.Services.Impl namespace. Maps internal class ids into handles.
	/// </summary>
	public class ExternalIdServiceImpl: ExternalIdServiceBase
	{
		/// <summary>
		/// Constructs ExternalIdService
		/// </summary>
		public ExternalIdServiceImpl(IEcoTypeSystem typeSystem) : base(typeSystem) {}

		/// <summary>
		/// Returns external id for an object
		/// </summary>
		/// <param name="obj">Mapped object</param>
		/// <param name="loc">Object locator. Can be passed to avoid looking up in the cache.</param>
		/// <param name="id">Object id. Can be passed to avoid looking up in the cache.</param>
		/// <returns>External id.</returns>
		protected override string GetExternalClassId(IObject obj, Locator loc, ObjectId id)
		{
			// The external id is the object's ClassId written in invariant-culture digits, for
			// example 7 becomes "7". GetTopSortedIndex reads it back the same way.
			return id.ClassId.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Finds a TopSortedIndex given external class id
		/// </summary>
		/// <param name="externalClassId">External class id</param>
		/// <returns>TopSortedIndex</returns>
		protected override int GetTopSortedIndex(String externalClassId)
		{
			// Text that is not an integer makes this throw FormatException or OverflowException.
			// Only numbers from 0 to AllClasses.Count - 1 are accepted.
			int classId = int.Parse(externalClassId);

			if (classId < 0 || classId >= TypeSystem.AllClasses.Count)
				throw new ArgumentException(HandlesStringRes.sInvalidClassId(externalClassId));

			return classId;
		}

	}
}
