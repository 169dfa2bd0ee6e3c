#region Using directives

using System;
using System.Collections;
using System.Runtime.InteropServices;
using Eco.Subscription;
using Eco.UmlRt;

#endregion

namespace Eco.ObjectRepresentation
{
	/// <summary>
	/// List of variables.
	/// </summary>
	[ComVisible(true)]
	[Guid("63F859AF-56F4-46DC-9151-E23D88AC561D")]
	public interface IExternalVariableList
	{
		/// <summary>
		/// Provides indexed acccess to the list.
		/// </summary>
		int Count { get; }

		/// <summary>
		/// Provides indexed acccess to the list.
		/// </summary>
		IExternalVariable this[int index] { get; }

		/// <summary>
		/// Provides acccess to a variable by a get method.
		/// </summary>
		IExternalVariable this[string name] { get; }

		/// <summary>
		/// Subscribes to changes in the list content.
		/// </summary>
		/// <param name="subscriber">The subscriber.</param>
		void Subscribe(ISubscriber subscriber);

		/// <summary>
		/// Returns an IEnumerator that enumerates over the externalvariables in the collection.
		/// </summary>
		IEnumerator GetEnumerator();
	}
}
