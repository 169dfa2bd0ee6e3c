/*
 * Converts between an object and a string id, and from that id back to an object.
 */
using System.Runtime.InteropServices;
namespace Eco.Services {
	using Eco.ObjectRepresentation;
	
	[ComVisible(true)]
	[Guid("62832CF2-3E97-4AE8-B432-6585C3AD80FC")]
	public interface IExternalIdService {
		string IdForObject(IEcoObject obj);
		IObjectInstance ObjectForId(string id);
	}
}
