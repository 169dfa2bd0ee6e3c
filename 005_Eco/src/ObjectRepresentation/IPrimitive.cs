#region using directives
using System;
using System.Runtime.InteropServices;
using UmlRt = Eco.UmlRt;
#endregion

namespace Eco.ObjectRepresentation
{
	/// <summary>
	/// IPrimitive defines a primitive value, i.e. non-structured as opposed to a tuple or an object data value that may hold
	/// structured data. IPrimitives are STRING, BOOLEAN, INTEGER and REAL.
	/// </summary>
	[ComVisible(true)]
	[Guid("F3EEF56D-DEAD-4FDE-87F0-5951FE90F68B")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPrimitive : IElement
    {
        /// <summary>
		/// Get the datatype of the primitive
		/// </summary>
		UmlRt.IDataType UmlDataType { get; }
	}
}
