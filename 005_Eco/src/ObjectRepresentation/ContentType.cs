/*
 * Kind of value an IElement holds, as reported by its ContentType property, with fixed values 0 to
 * 4.
 */
using System.Runtime.InteropServices;

namespace Eco.ObjectRepresentation
{
	[Guid("ED6167B9-3145-4EBA-8E62-F773B8A3EEA2")]
	public enum ContentType
	{
		Primitive = 0,
		Collection = 1,
		Tuple = 2,
		Object = 3,
		ObjectList = 4
	}
}
