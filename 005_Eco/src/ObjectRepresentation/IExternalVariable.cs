#region Using directives

using System;
using System.Runtime.InteropServices;
using Eco.Subscription;
using Eco.UmlRt;

#endregion

namespace Eco.ObjectRepresentation
{
	/// <summary>
	/// Interface to a variable provided by the framework or any other external component that should
	/// be made accessable using OCL or static method calls.
	/// It is also used internally by the OCL implementation.
	/// </summary>
	[ComVisible(true)]
	[Guid("C010A476-422A-49F8-A5A3-6A8B31BD2082")]
	public interface IExternalVariable
	{
		/// <summary>
		/// If going to use this variable it must have a declared UML type. The element can then be assigned variables of the type or sub.
		/// If no static type is defined, null is returned.
		/// </summary>
		IClassifier StaticUmlType { get; }

        /// <summary>
        /// Subscribes to the variable 
        /// </summary>
        /// <param name="subscriber">The subscriber to be called when the variable is accessed</param>
        void Subscribe(ISubscriber subscriber);

        /// <summary>
        /// The actual object instance
        /// </summary>
        IElement Element { get; }

		/// <summary>
		/// The actual name of the variable.
		/// </summary>
		string Name { get; }
    }
}
