using System;
using Eco.ObjectRepresentation;

namespace Eco.ObjectImplementation
{

	///<summary>
	/// Part of the interface for objects.
	/// <note role="implement">Implemented by the code to accommodate the
	/// possibility to let objcts access other objects by using ECO properties. There are no design time support for being able to create
	/// such objects.</note>
	/// </summary>
	public interface ILoopBack : IObjectProvider, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Enables access to the objects ECO symbol table.
		/// </summary>
		/// <param name="index">Index of the UML member of the object to access.</param>
 		object get_MemberByIndex(int index);

		/// <summary>
		/// Enables access to the objects ECO symbol table.
		/// </summary>
		/// <param name="index">Index of the UML member of the object to access.</param>
		/// <param name="value">At what value. If it is a multilink, it is the same reference to the same ObjectList every time.</param>
		void set_MemberByIndex(int index, object value);
	}
}
