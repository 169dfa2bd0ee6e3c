#region Using directives

using System;
using System.Runtime.InteropServices;
using Eco.Subscription;
using Eco.UmlRt;

#endregion

namespace Eco.ObjectRepresentation
{
	/// <summary>
	/// This interface defines an object.
	/// </summary>
	[Guid("D1BF8CB2-7800-4B04-B12D-225F12F36250")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IObjectInstance : IObject
	{
		/// <summary>
		/// The state machine.
		/// </summary>
		IObjectStateMachine StateMachine
		{
			// The state machine of this object.
			get;
		}

		/// <summary>
		/// Calls an operation.
		/// </summary>
		/// <param name="method">The operation that is to be called.</param>
		/// <param name="parameters">The parameters the that are given for the call.</param>
		object Invoke( IMethod method, object[] parameters );

		/// <summary>
		/// Calls an operation.
		/// </summary>
		/// <param name="methodName">The operation that is to be called.</param>
		/// <param name="parameters">The parameters the that are given for the call.</param>
		object Invoke( string methodName, object[] parameters );

		/// <summary>
		/// Calls an operation.
		/// </summary>
		/// <param name="method">The operation that is to be called.</param>
		/// <param name="parameters">The parameters the that are given for the call.</param>
		object Invoke( IMethod method, IElement[] parameters );

		/// <summary>
		/// Calls an operation that returns an IElement as result. This method also accepts subscribers.
		/// </summary>
		/// <param name="method">The operation that is to be called.</param>
		/// <param name="parameters">The parameters the that are given for the call.</param>
		/// <param name="reevaluateSubscriber">Subscriber for properties accessed thru reevaluate.</param>
		/// <param name="resubscribeSubscriber">Subscriber for properties accessed thru resubscribe.</param>
		object InvokeQuery( IMethod method, IElement[] parameters, ISubscriber reevaluateSubscriber, ISubscriber resubscribeSubscriber);

		/// <summary>
		/// True if the instance is a nullinstance, and should usually not be asserted as reference.
		/// NullInstances are used as a Null type when required; allowing methods to be called on an instance whose reference is null.
		/// </summary>
		bool IsNullInstance { get; }

	}
}
