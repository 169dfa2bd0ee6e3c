/*
 * Minimal COM-exposed contract through which any model object hands back its IObjectInstance view.
 */
using System.Runtime.InteropServices;

namespace Eco.ObjectRepresentation
{
	[ComVisible(true)]
	[Guid("E252CD7B-A442-44a3-871B-212D20DAB2DC")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IEcoObject
	{
		IObjectInstance AsIObject();
	}
}
