#region Using directives
using System;
using System.Runtime.InteropServices;
using System.Collections;

using Eco.UmlRt;
#endregion

namespace Eco.ObjectRepresentation
{
	///<summary>
	/// This interface defines object lists, which are instrumental in context evaluation,
	/// where multi-valued properties are encountered. 
	/// Also, most association ends are multi-valued and the methods defined here
	/// are used to compose 
	/// queries for retrieving related objects (in a query context) and for 
	/// restrictions on multiassociations.
	///</summary>
	[ComVisible(true)]
	[Guid("E4E39116-2A70-402E-864C-A30BDE903E2C")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IElementCollection : IElement, ICollection
	{
		/// <summary>
		/// A list element may change its value at runtime; check SupportsAddNew, SupportsRemoveAt
		/// and SupportsMove before calling the matching methods.
		/// </summary>
		void Add(IElement value);
		void Clear();
		bool Contains(IElement value);
		bool SupportsAddNew { get; }
		bool SupportsRemoveAt { get; }
		IElement AddNew();
		int IndexOf(IElement value);
		void Insert(int index, IElement value);
		bool SupportsMove { get; }
		void Move(int fromPos, int toPos);
		void Remove(IElement value);
		void RemoveAt(int index);
		/// <summary>
		/// Makes sure that the items from fromIndex to toIndex are available.
		/// </summary>
		void EnsureRange(int fromIndex, int toIndex);
		IElement this[int index] { get; set; }
        ICollectionType UmlCollectionType { get; }
    }
}
