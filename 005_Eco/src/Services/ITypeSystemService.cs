/*
 * Exposes a type system and the static service provider tied to it.
 */
using System.Runtime.InteropServices;
namespace Eco.Services {
	using Eco.ObjectRepresentation;
	using Eco.UmlRt;
	
	[ComVisible(true)]
	[Guid("996CAAAD-1E83-4A72-92A2-602414E0EE51")]
	public interface ITypeSystemService {
		IEcoTypeSystem TypeSystem { get; }
		
		IEcoServiceProvider StaticEcoServices { get; }
	}
}
