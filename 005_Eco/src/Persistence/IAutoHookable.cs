namespace Eco.Persistence {
	using System.ComponentModel;

	/// <summary>Objects of classes that implement this interface can automatically connect to 
	/// other objects and components if the client code does not explicitly specify connections 
	/// for the obect.
	/// <para/>For example, objects of the the classes <see cref="EcoDataSource"/>, <see cref="EcoDataSet"/> 
	/// and <see cref="EcoGridBoundDataSet"/> use the automatic hook-up services of 
	/// the class <see cref="EcoComponentHookupImplementation"/> to determine what type system 
	/// each one of these objects should use when retrieving information about persistable classes.
	/// </summary>
	/// <seealso cref="EcoComponentHookupImplementation"/>
	public interface IAutoHookable {
		/// <summary>
		/// If <paramref name="component"/> can be automatically hooked up to this 
		/// object, this method returns true. The method returns false if this 
		/// object does not implement automatic hook-up for instances of the 
		/// type of <paramref name="component"/>.
		/// <para/>The function can also return false in situations where 
		/// this object is not able to connect to the specified component 
		/// using the normal automatic hook-up mechanism, or because this 
		/// object has chosen not to attempt automatic hook-up.
		/// <para/>For example, objects of the classes <see cref="EcoDataSource"/>, 
		/// <see cref="EcoDataSet"/> and <see cref="EcoGridBoundDataSet"/> refuses hook-up 
		/// attempts if they has been programmatically forced to use a specific type system. 
		/// This ensures that the client code retains full control over the design-time connections. 
		/// In this situation, this method returns false.
		/// </summary>
		/// <param name="component">A component which this object may connect to.</param>
		/// <returns>True if this object can automatically hook itself up to the component, false otherwise.</returns>
		/// <seealso cref="EcoDataSource.CanHookup"/>
		/// <seealso cref="AutoHookup"/>
		/// <seealso cref="IsHookedUpTo"/>
		bool CanHookup(Component component);
		
		/// <summary>This method can be used to force this object to automatically hook-up to 
		/// something. In most cases, this method attempts to hook-up to the type system of a 
		/// specified component.
		/// <para/>For example, objects of the classes <see cref="EcoDataSource"/>, 
		/// <see cref="EcoDataSet"/> and <see cref="EcoGridBoundDataSet"/> use the type system and 
		/// the persistence mapper object of a specified component, if the component implements the 
		/// automatic hook-up interface <see cref="ITypeSystemService"/> and/or <see cref="IPersistenceProviderService"/>. 
		/// If the component does not implement these interfaces, the component is ignored.
		/// </summary>
		/// <param name="component">
		/// The component that this object should attempt to use for automatic hook-up. 
		/// If null is specified, this object attempts to hook-up to the default system-wide 
		/// type system if and only if this object has no current connections at all.
		/// </param>
		/// <see cref="EcoDataSource.AutoHookup"/>
		/// <seealso cref="CanHookup"/>
		/// <seealso cref="IsHookedUpTo"/>
		void AutoHookup(Component component);
		
		/// <summary>This method returns true if this object is using the 
		/// specified component for hook-up purposes, as a result of a successful 
		/// call to the method <see cref="AutoHookup"/>. This means that 
		/// the <paramref name="component"/> object is expected to be used by this object (e.g. as a type system). 
		/// </summary>
		/// <param name="component">The component that should be compared to the current connections of this object.</param>
		/// <returns>True if the specified component is the currently used component of this object.</returns>
		/// <see cref="EcoDataSource.IsHookedUpTo"/>
		/// <seealso cref="CanHookup"/>
		/// <seealso cref="AutoHookup"/>
		bool IsHookedUpTo(Component component);
	}
	
}
