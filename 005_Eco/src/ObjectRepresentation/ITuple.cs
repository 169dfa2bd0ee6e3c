#region Using directives
using System;
using Eco.UmlRt;
#endregion

namespace Eco.ObjectRepresentation
{
	/// <summary>
	/// This interface defines a Tuple. A tuple is a structured value that in its simplest form can be compared to an association class
	/// (logical association class). It is a special form of object not connected to any class nor belonging to an ECO Space (so its object-id may be empty).
	/// </summary>
	public interface ITuple : IFeatured
    {
        /// <summary>
        /// The type that describes the parts of this tuple.
        /// </summary>
        ITupleType UmlTupleType { get; }
    }
}
