using System.Runtime.InteropServices;
namespace Eco.Services {
	using System;
	using Eco.ObjectRepresentation;
	using Eco.Subscription;
	
	[Guid("3C8B7CC2-B8B5-45BA-B7CE-A0CE7FDD9718")]
	[ComVisible(true)]
	public interface IDirtyListService {
		/// <summary>
		/// Returns every object that holds unsaved changes.
		/// </summary>
		IObjectList AllDirtyObjects();

		/// <summary>
		/// Used to quickly check if objects have been changed during this
		/// session. So we can detect attempts to exit the application so that
		/// we will not loose data.
		/// </summary>
		bool HasDirtyObjects();

		/// <summary>
		/// The subscriber is notified when the set of dirty objects changes.
		/// </summary>
		void Subscribe(ISubscriber subscriber);
		
		event EventHandler DirtyListChanged;
	}
}
