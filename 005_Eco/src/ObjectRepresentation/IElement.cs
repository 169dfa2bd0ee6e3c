#region Using directives

using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Eco.Subscription;
using Eco.UmlRt;

#endregion

namespace Eco.ObjectRepresentation
{
	/// <summary>
	/// This interface defines the access to an element. An element is a property, list element or a variable.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("213CFEC8-2220-4FFF-A0A0-7ECDDFDBA348")]
	public interface IElement : IElementProvider
	{
        /// <summary>
        /// Creates a new IElement with content equal to this element.
        /// </summary>
        /// <param name="readOnly">Determines if the created element should be read only or not.</param>
        IElement CloneValue(bool readOnly);

        /// <summary>
        /// Tests for element value equality.
        /// </summary>
        /// <param name="element">Element to test content against.</param>
        /// <returns>True if the elements content is considered equal.</returns>
        bool IsEqual(IElement element);

        /// <summary>
        /// Gets the hashcode that corresponds to the ISEqual(IElement element) relation.
        /// </summary>
        /// <returns>The hashcode</returns>
        int GetIsEqualHashCode();

        /// <summary>
        /// Assigns the content of this IElement by the element received as argument.
        /// </summary>
        /// <param name="element">The content to assign to this element.</param>
        void Assign(IElement element);

		/// <summary>
		/// Subscribes to any changes in the element. Tests with *.Value = ... doesn't trigger the subscription.
		/// </summary>
		/// <param name="subscriber">Receives calls when elements value changes.</param>
        void SubscribeToValue(ISubscriber subscriber);
        /// <summary>
        /// Raised when the value changes.
        /// </summary>
        event EventHandler ValueChanged;
        ContentType ContentType { get; }
        IElementCollection GetAsCollection();
		/// <summary>
		/// Mutable and ReadOnly are separate flags, so one does not imply the other.
		/// </summary>
		bool Mutable { get; } 
		bool ReadOnly { get; }
		bool IsProperty { get; }
		IClassifier UmlType { get; }
		object AsObject { get; set; }
		/// <summary>
		/// These are typed views of the same value that AsObject holds.
		/// </summary>
		T GetValue<T>();
		void SetValue<T>(T value);
		IList<T> GetAsIList<T>();
		
		[ComVisible(false)]
		IEcoServiceProvider ServiceProvider { get; }
	}
}
