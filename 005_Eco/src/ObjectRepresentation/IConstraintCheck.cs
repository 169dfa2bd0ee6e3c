#region Using directives

using System;
using System.Runtime.InteropServices;
using Eco.ObjectRepresentation;
using Eco.UmlRt;

#endregion


namespace Eco.ObjectRepresentation
{
	/// <summary>
	/// This interface defines a run-time constraint check. When used with model verification (as opposed to object validation), it is also the component that produces a
	/// verification error report.
	/// </summary>
	[ComVisible(true)]
	[Guid("A2A5B5FA-1558-4C69-9F54-8A2850D0312B")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IConstraintCheck : IElement
	{
		/// <summary>
		/// Returns a LazyRef to the constraint instance being checked.
		/// </summary>
		IConstraint Constraint
		{
			// The constraint being checked.
			get;
		}

		/// <summary>
		/// Returns the subject of the constraint instance being checked, or null for general constraints.
		/// </summary>
		IObjectInstance Subject
		{
			// Null for general constraints that have no subject object.
			get;
		}
	}
}
