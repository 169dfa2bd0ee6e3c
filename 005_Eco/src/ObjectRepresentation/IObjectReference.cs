#region Using directives

using System;
using System.Runtime.InteropServices;

#endregion

namespace Eco.ObjectRepresentation
{
	/// <summary>
    /// This interface defines the standard iObject, which is used in when acessing properties.
	/// </summary>
	[ComVisible(true)]
	[Guid("A1CB2A38-D638-4A5C-963E-E496839F4488")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IObjectReference : IObject
	{
		/// <summary>
		/// Unlike IObject, this adds a setter, so a reference can be pointed at another instance.
		/// </summary>
		new IObjectInstance ObjectInstance
        {
            get;
            set;
        }
	}
}
