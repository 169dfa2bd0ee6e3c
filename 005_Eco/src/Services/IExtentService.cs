/*
 * Gives access to the instances of a class, either all of them through AllInstances or only the
 * loaded ones through AllLoadedInstances, lets subscribers be told of objects added to or removed
 * from a class, and unloads a class.
 */
using System.Runtime.InteropServices;
namespace Eco.Services {
	using System;
	using Eco.ObjectImplementation;
	using Eco.ObjectRepresentation;
	using Eco.Subscription;
	using Eco.UmlRt;
	
	[Guid("D56C0231-09A1-4539-92FB-C01CB607B4BB")]
	[ComVisible(true)]
	public interface IExtentService {
		IObjectList AllInstances(IClass c);
		
		/// <summary>
		/// Overloads taking a CLR Type are marked hidden from COM, so COM clients use the IClass or
		/// class-name forms.
		/// </summary>
		[ComVisible(false)]
		IObjectList AllInstances(Type t);
		
		IObjectList AllInstances(string className);
		
		IEcoList<T> AllInstances<T>() where T : class, IEcoObject;
		
		IObjectList AllLoadedInstances(IClass c);
		
		[ComVisible(false)]
		IObjectList AllLoadedInstances(Type t);
		
		IObjectList AllLoadedInstances(string className);
		
		IEcoList<T> AllLoadedInstances<T>() where T : class, IEcoObject;

		void SubscribeToObjectAdded(ISubscriber subscriber, IClass c);
		
		[ComVisible(false)]
		void SubscribeToObjectAdded(ISubscriber subscriber, Type t);
		
		void SubscribeToObjectAdded(ISubscriber subscriber, string className);

		void SubscribeToObjectRemoved(ISubscriber subscriber, IClass c);
		
		[ComVisible(false)]
		void SubscribeToObjectRemoved(ISubscriber subscriber, Type t);
		
		void SubscribeToObjectRemoved(ISubscriber subscriber, string className);

		void Unload(IClass c);
	}
}
