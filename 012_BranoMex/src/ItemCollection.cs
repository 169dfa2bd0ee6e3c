/*
 * A typed list of Item built on CollectionBase. Lookups by instance, Name or Id each scan the list
 * from the start and return the first match, or null if there is none. The Contains overloads test
 * those results against null. Add and InsertAt allow duplicates. Remove(Item) calls the item's
 * Refresh before removing it. Remove(uint) throws if the id is not found.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Auto, Pack = 0, CharSet = CharSet.Auto)]
public class ItemCollection : CollectionBase
{
	public int Add(Item item)
	{
		// Returns the index the item was stored at, which is the old Count.
		int inline_result = List.Add(item);
		return inline_result;
	}
	public bool Contains(Item item)
	{
		bool inline_result = (FindItem(item) != null);
		return inline_result;
	}
	public bool Contains(string name)
	{
		bool inline_result = (FindByName(name) != null);
		return inline_result;
	}
	public bool Contains(uint id)
	{
		bool inline_result = (FindById(id) != null);
		return inline_result;
	}
	public void Refresh()
	{
	}

	private void SetItem(int index, Item item)
	{
		List[index] = item;
	}

	public Item FindItem(Item item)
	{
		if (this != null)
		{
			IEnumerator enumerator = GetEnumerator();
			while (enumerator.MoveNext())
			{
				var current = (Item) enumerator.Current;
				if (current == item)
				{
					return current;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Uses string ==, which is ordinal and case-sensitive. With duplicate names, the earliest item
	/// wins.
	/// </summary>
	public Item FindByName(string name)
	{
		if (this != null)
		{
			IEnumerator enumerator = GetEnumerator();
			while (enumerator.MoveNext())
			{
				var item = (Item) enumerator.Current;
				if (item.Name == name)
					return item;
			}
		}
		return null;
	}

	/// <summary>
	/// With duplicate ids, the earliest item wins.
	/// </summary>
	public Item FindById(uint id)
	{
		if (this != null)
		{
			IEnumerator enumerator = GetEnumerator();
			while (enumerator.MoveNext())
			{
				var item = (Item) enumerator.Current;
				if (item.Id == id)
					return item;
			}
		}
		return null;
	}

	public int IndexOf(Item item)
	{
		int result = -1;
		// With Count 0, lastIndex is -1, the loop is skipped and -1 is returned. With Count 3,
		// indices 0, 1 and 2 are checked.
		int lastIndex = this.Count - 1;
		int index = 0;
		if (index <= lastIndex)
		{
			do
			{
				if (this[index] == item)
				{
					result = index;
					break;
				}
				index++;
			}
			while (index != lastIndex + 1);
		}
		return result;
	}

	public void InsertAt(int index, Item item)
	{
		List.Insert(index, item);
	}

	private Item GetItem(int index)
	{
		return (Item) List[index];
	}

	public void Remove(Item item)
	{
		// A null item throws NullReferenceException here before the list is touched.
		item.Refresh();
		List.Remove(item);
	}
	public void Remove(uint id)
	{
		Item item = FindById(id);
		// An unknown id throws, carrying the resource string strUnknownItemID as its message.
		if (item == null)
			throw new Exception(BranoMex.Prirara.VisualStudio.Properties.Resources.strUnknownItemID);

		Remove(item);
	}

	public ItemCollection()
	{
	}

	/// <summary>
	/// IndexerName makes the indexer appear as "Item" to other .NET languages instead of the
	/// default name.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Item")]
	public Item this[int index] { get { return GetItem(index); } set { SetItem(index, value); } }
}
