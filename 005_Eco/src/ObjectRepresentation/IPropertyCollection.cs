#region Using directives

using System;
using System.Runtime.InteropServices;
using Eco.Subscription;
using Eco.UmlRt;
#endregion

namespace Eco.ObjectRepresentation
{
	/// <summary>
	/// Gives access to the properties of one object by index, by feature, by name or by loopback
	/// index.
	/// </summary>
	[ComVisible(true)]
	[Guid("28A0231B-BF20-4948-BCE3-00AC5744A75B")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IPropertyCollection
	{
		/// <summary>
		/// Represents the number of properties in the collection.
		/// </summary>
		int Count
		{
			// The number of properties.
			get;
		}

		/// <summary>
		/// Collection access by an index. See <see cref="IProperty"/>
		/// </summary>
		IProperty this[int index] { get; }

		/// <summary>
		/// Collection access by a structural feature
		/// </summary>
		/// <param name="feature">The structural feature (attribute or role) to get the property for.</param>
		IProperty this[ IStructuralFeature feature ]
		{
			// Looks up a property by its attribute or role definition.
			get;
		}

		/// <summary>
		/// Collection access by a name.
		/// </summary>
		/// <param name="name">The name of the property.</param>
		IProperty this[string name]
		{
			// Looks up a property by its model name.
			get;
		}

		/// <summary>
		/// Returns the property that is referenced by the LoopbackIndex of the argument. If 0, then the first property is returned. 
		/// </summary>
		/// <param name="loopbackIndex">The loopback for the property.</param>
		IProperty GetByLoopbackIndex( int loopbackIndex );

		/// <summary>
		/// The subscriber is notified when any property in the collection changes.
		/// </summary>
		void SubscribeToPropertyChanged( ISubscriber subscriber );
	}
}
