using System;
using System.Collections.Generic;
using Eco.Ocl.Support;
using Eco.ObjectRepresentation;

namespace Eco.FrameworkImpl.Ocl
{
	/// <summary>
	/// Add an element to List so it will be the last element of the list
	/// 
	/// <code>add(aValue : Object) : List;</code>
	/// <list type="bullet">
	/// <item>
	/// <term>List</term>
	/// <description>The list to add </description>
	/// </item>
	/// <item>
	/// <term>aValue</term>
	/// <description>value to add</description>
	/// </item>
	/// </list>
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpListAdd")]
	public class Ocl_ListAdd : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("add", new IOclType[] { Support.ListType, Support.ObjectType }, OclResultTypeDeduceMethod.TypeOfSource);
			// ModifiesSource marks that the source list itself is changed in place instead of
			// being copied.
			ModifiesSource = true;
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			IElementCollection OwnedList
				= (IElementCollection)Support.GetAsList(__Params.Values[0]);
			IElement OwnedValue = __Params.Values[1].Element;
			// A null value or a null list leaves the list unchanged, and the original list is
			// still returned.
			if ((OwnedValue != null) && (OwnedList != null))
			{
				OwnedList.Add(OwnedValue);
			}
			// The same list instance is returned by reference, so chained adds all act on one
			// list.
			__Params.Result.SetReferenceElement(OwnedList);
		}
	}

	/// <summary>
	/// Remove an element from a List. Only the element indicated is removed, if target element is not found then no operation is done.
	/// 
	/// <code>remove(aValue : Object) : List;</code>
	/// <list type="bullet">
	/// <item>
	/// <term>List</term>
	/// <description>The list from where to remove the value</description>
	/// </item>
	/// <item>
	/// <term>aValue</term>
	/// <description>value to remove</description>
	/// </item>
	/// </list>
	/// </summary>
	[EcoOclOperationResourcedHelp("Eco.Internal.BoldOclConst:OclHelpListRemove")]
	public class Ocl_ListRemove : OclOperationBase
	{
		protected override void Init()
		{
			InternalInit("remove", new IOclType[] { Support.ListType, Support.ObjectType }, OclResultTypeDeduceMethod.TypeOfSource);
			// Only the single matching element is removed, in place.
			ModifiesSource = true;
		}

		public override void Evaluate(IOclOperationParameters __Params)
		{
			IElementCollection OwnedList = (IElementCollection)Support.GetAsList(__Params.Values[0]);
			IElement OwnedValue = __Params.Values[1].Element;
			// A null value or a null list is ignored, and a value not found in the list leaves the
			// list unchanged.
			if ((OwnedValue != null) && (OwnedList != null))
			{
				OwnedList.Remove(OwnedValue);
			}
			__Params.Result.SetReferenceElement(OwnedList);
		}
	}
}
