#region Using directives

using System;
using System.Runtime.InteropServices;

#endregion

namespace Eco.ObjectRepresentation
{
	/// <summary>
	/// This interface defines the access to the collection of the properties of an object.
	/// </summary>
	[ComVisible(true)]
	[Guid("31B28078-819A-4BC8-8E7A-EA30B0865F9B")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IFeatured : IElement
	{
		/// <summary>
		/// The properties of this object, reachable by index, by feature or by name.
		/// </summary>
		IPropertyCollection Properties { get; }
	}
}
