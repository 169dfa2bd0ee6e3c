#region Using directives

using System;
using System.Runtime.InteropServices;
using Eco.UmlRt;

#endregion

namespace Eco.ObjectRepresentation
{
	/// <summary>
	/// This interface defines what is common to all objects and object properties.
	/// </summary>
	[ComVisible(true)]
	[Guid("F5092A0B-8FA6-4458-832E-3764E2C8B0B7")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IObjectContainer : IElement
    {
		/// <summary>
		/// Empties the collection.
		/// </summary>
		void Clear();

		/// <summary>
		/// Represents the number of tuples in the collection.
		/// </summary>
		int Count
		{
			// The number of objects held.
			get;
		}

		/// <summary>
		/// Returns the class of this object.
		/// </summary>
		IClass UmlClass
		{ 
			// The class of the objects in this container.
			get;
		}

        /// <summary>
        /// Get All objects in the container as an IObjectList.
        /// </summary>
        IObjectList GetAsList();
    }
}
