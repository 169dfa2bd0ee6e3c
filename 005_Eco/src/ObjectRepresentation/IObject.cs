#region Using directives

using System;
using System.Runtime.InteropServices;

#endregion

namespace Eco.ObjectRepresentation
{
	/// <summary>
	/// This interface defines a standard object.
	/// </summary>
	[Guid("15387121-F239-47CB-9F49-B806A3403B58")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IObject : IObjectContainer, IFeatured, IEcoObject
	{
        /// <summary>
        /// Loads the object's content if it is not already loaded.
        /// </summary>
        void EnsureFetched();

		/// <summary>
		/// True if the object has been deleted.
		/// This info is kept until the object is removed from memory.
		/// </summary>
		bool Deleted
		{
			get;
		}

		/// <summary>
		/// True if the object can be deleted.
		/// This property is only valid for objects in a domain model, that is, objects with a UML class.
		/// </summary>
		bool IsDeletable
		{
			get;
		}

		/// <summary>
		/// Gives the reason why IsDeletable is false.
		/// </summary>
		INonDeletableReason NonDeletableReason
		{
			get;
		}

		/// <summary>
		/// Deletes the object.
		/// </summary>
		void Delete();

        /// <summary>
        /// Return IObjectInstance of this object" assert value.
        /// Same as IElement.AsObject
        /// </summary>
        IObjectInstance ObjectInstance
        {
            get;
        }

		/// <summary>
		/// String representation of the object. Is Overridable.
		/// </summary>
		string DefaultStringRepresentation
		{
			get;
		}


	}
}
