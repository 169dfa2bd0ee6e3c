#region Using directives

using System;
using System.Runtime.InteropServices;
using Eco.UmlRt;

#endregion

namespace Eco.ObjectRepresentation
{
    /// <summary>
    /// Interface for a variable.
    /// </summary>
    [ComVisible(true)]
	[Guid("1D449EB1-2399-40F1-BEE7-34BF31450B48")]
	[InterfaceType( ComInterfaceType.InterfaceIsIUnknown )]
	public interface IVariable : IElement
    {
		/// <summary>
		/// If going to use this variable it must have a declared UML type. The element can then be assigned variables of the type or sub.
		/// If no static type is defined, null is returned.
		/// </summary>
		IClassifier StaticUmlType
		{
			// The type declared for this variable, or null when none is set.
			get;
		}
	}
}
