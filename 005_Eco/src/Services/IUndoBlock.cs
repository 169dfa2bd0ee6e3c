/*
 * A named undo block that reports whether it holds changes, lists the changed objects and accepts
 * subscribers.
 */
using System.Runtime.InteropServices;
namespace Eco.Services {
	using System;
	using Eco.ObjectRepresentation;
	using Eco.Subscription;
	
	[ComVisible(true)]
	[Guid("C095A4AE-15AD-4202-A549-C7E45C5CC634")]
	public interface IUndoBlock {
		String Name { get; }
		
		Boolean ContainsChanges { get; }
		
		IObjectList GetChangedObjects();
		
		void Subscribe(ISubscriber subscriber);
	}
}
