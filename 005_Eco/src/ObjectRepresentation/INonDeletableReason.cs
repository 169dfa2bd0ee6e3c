#region Using directives

using System;
using System.Runtime.InteropServices;
using Eco.UmlRt;

#endregion

namespace Eco.ObjectRepresentation
{
	/// <summary>
	/// INonDeletableReason defines a structure containing information about why an object is non-deletable.
	/// </summary>
	[ComVisible(true)]
	[Guid("B4904D19-8DBD-47C9-97A1-96D4528324E8")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface INonDeletableReason
	{
		/// <summary>
		/// The object that the reason concerns.
		/// </summary>
		IObjectInstance Obj
		{
			// The object that blocks the delete.
			get;
		}

		/// <summary>
		/// The association end that the reason concerns.
		/// </summary>
		IAssociationEnd AssociationEnd
		{
			// The association end through which the delete is blocked.
			get;
		}
	}
}
