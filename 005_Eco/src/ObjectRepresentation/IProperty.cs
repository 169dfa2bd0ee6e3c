#region Using directives

using System;
using System.Runtime.InteropServices;
using Eco.UmlRt;

#endregion

namespace Eco.ObjectRepresentation
{
	///<summary>
	/// This interface defines a property, which is either an attribute, an association end or an operation.
	/// Operations are only appicable in special cases (perspective) and must have no parameters to qualify.
	///</summary>
	[ComVisible(true)]
	[Guid("EB33F3A1-B3C4-4DBE-A8B5-232422E3C216")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IProperty : IElement
    {
		/// <summary>
		/// Get the definition of the property
		/// </summary>
		IStructuralFeature StructuralFeature { get; }

		/// <summary>
		/// In what context this property is evaluated. null if it is evaluated out of context.
		/// </summary>
		IFeatured Owner { get; }
	}
}
