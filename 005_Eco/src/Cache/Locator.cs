using Eco.DataRepresentation;
using Eco.Support;

namespace Eco.Cache {
	/// <summary>
	/// Represents a reference to an object in this cache. May also be used in client code.
	/// </summary>
	public abstract class Locator {

		/// <summary>
		/// Returns the ObjectId that is used as key in the cache. Is never <c>null</c>.
		/// </summary>
		public abstract ObjectId Id { get; }

		/// <summary>
		/// Constructor.
		/// </summary>
		protected Locator() {
		}

	}
    
}
