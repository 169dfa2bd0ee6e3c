/*
 * Holds completion items for an editor list. The list is normally kept in CompletionItem.CompareTo
 * order so that Add and BinSearch can binary-search the inner list. With checkOverloads set, Add
 * folds a repeat of an existing entry into that entry's Occurrences count instead of storing it
 * again. Sorted only chooses how Add places new items and does not reorder what is already stored,
 * so a list filled while unsorted needs Sort before any binary search. IndexOf, Find and Contains
 * scan linearly by reference, while Find(string) matches names ignoring case.
 */
using System;
using System.Collections;

using BranoMex.Prirara.CodeModel;
using System.Runtime.InteropServices;

namespace BranoMex.Prirara.CodeModel
{
	[Serializable, StructLayout(LayoutKind.Auto,CharSet = CharSet.Auto)]
    public class IDEListItemCollection : CollectionBase
    {
		/// <summary>
		/// Defaults to true, so Add keeps the list ordered unless a caller turns this off.
		/// </summary>
		private bool fSorted = true;
		private bool fNonExclusive;
		private bool fFollowsDot = false;
		private ParseTree.CompletionItem fDefaultItem = null;
		private string fScopeString;

		public IDEListItemCollection()
		{
		}

		#region Public Methods and Properties

		private ParseTree.CompletionItem GetItem(int index) {
			return (ParseTree.CompletionItem)List[index];
		}
		private void SetItem(int index, ParseTree.CompletionItem item) {
			List[index] = item;
		}

		public ParseTree.CompletionItem this[int index]
		{
			get {
				return GetItem(index);
			}
			set {
				SetItem(index, value);
			}
		}

		public bool NonExclusive 
		{
			get {
				return fNonExclusive;
			}
			set {
				if (fNonExclusive == value)
					return;
				fNonExclusive = value;
			}
		}

		public bool Sorted 
		{
			get {
				return fSorted;
			}
			set 
			{
				fSorted=value;
			}
		}

		public bool FollowsDot 
		{
			get 
			{
				return fFollowsDot;
			}
			set 
			{
				fFollowsDot = value;
			}
		}

		public ParseTree.CompletionItem DefaultItem 
		{
			get 
			{
				return fDefaultItem;
			}
			set 
			{
				fDefaultItem = value;
			}
		}

		public string ScopeString 
		{
			get 
			{
				return fScopeString;
			}
			set 
			{
				fScopeString = value;
			}
		}
		public int Add(ParseTree.CompletionItem  item, bool checkOverloads) 
		{
			int index;
			int result = 0;
			
			if (checkOverloads) 
			{
				if(!this.fSorted) 
				{
					throw new Exception("Can't check overloads on a non-sorted list!");
				}
				// BinarySearch compares through CompletionItem.CompareTo: names ignoring case,
				// with a keyword placed before a non-keyword of the same name.
				index = this.InnerList.BinarySearch(item);
				if (index >= 0) 
				{
				if (this[index].IsDuplicateOf(item)) {
						return -1;
				}else if(this[index].Kind != item.Kind) {

					// The names compare equal but the Kinds differ, so the item is stored as a
					// separate entry next to the match through the plain sorted insert.
					this.Add(item, false);
				
				}else {
				
						// The name and Kind both match, so the new item is dropped and the
						// existing entry counts one more occurrence, which its Description then
						// shows.
						this[index].Occurrences=this[index].Occurrences + 1;
						result = index;

				}
			} 
					
				else 
				{
					// A miss returns the complement of the insertion point; e.g. searching "b" in
					// ["a","c"] gives ~1 = -2, and ~(-2) = 1 places it between them.
					result = ~index;
					// A newly stored item starts at zero, so its count tracks only the repeats
					// merged into it later.
					item.Occurrences=0;
					if(fSorted) 
					{
						this.InnerList.Insert(result, item);
					} 
					else 
					{
						result=this.InnerList.Add(item);
					}	
				}
			}
			else {
				if(this.fSorted) 
				{
					index = this.InnerList.BinarySearch(item);

					if (index >= 0) 
					{
						result = index;
					}				
					else 
					{
						result=~index;
					}
					// Unlike the checking path, an item that compares equal is inserted anyway, at
					// the matched position, so duplicates are kept side by side.
					this.InnerList.Insert(result, item);

				} 
				else 
				{
					result=this.InnerList.Add(item);
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the stored item that compares equal to the argument, or null; the result is only
		/// meaningful while the list is in CompareTo order.
		/// </summary>
		public ParseTree.CompletionItem BinSearch(ParseTree.CompletionItem item) 
		{
			ParseTree.CompletionItem  result=null;
			int index = this.InnerList.BinarySearch(item);
			if (index >= 0) 
			{
				result = this[index];

			}
			return result;
		}

		/// <summary>
		/// Each element goes through Add one at a time, so with checkOverloads set, repeats within
		/// the array also merge; a null array adds nothing.
		/// </summary>
		public void AddRange(ParseTree.CompletionItem[] items, bool checkOverloads) {
			if (items != null) 
			{
				int i;
				int last = items.Length - 1;
				for(i = 0; i <= last; i++)
				{
					Add(items[i], checkOverloads);
				}
			}
		}

		public void AddRange(IDEListItemCollection items, bool checkOverloads) {
			if (items != null) 
			{
				int i;
				int last = items.Count - 1;
				for(i = 0; i <= last; i++)
				{
					Add(items[i], checkOverloads);
				}
			}
		}

		/// <summary>
		/// Compares references rather than CompareTo, so a distinct item with the same name gives
		/// -1.
		/// </summary>
		public int IndexOf(ParseTree.CompletionItem  item) {
			int result = -1;
			int last = List.Count - 1;
			int i;
			for(i = 0; i <= last; i++)
			{
				if ((object)this[i] == (object)item) 
				{
					return i;
				}
			}
			return result;
		}

		public void Insert(int index, ParseTree.CompletionItem item) {
			List.Insert(index, item);
		}

		public void Remove(ParseTree.CompletionItem item) {
			List.Remove(item);
		}


		public ParseTree.CompletionItem[] ToArray() {
			return (ParseTree.CompletionItem[])InnerList.ToArray(typeof(ParseTree.CompletionItem));
		}

		public ParseTree.CompletionItem Find(ParseTree.CompletionItem item) 
		{
			if (this != null) 
			{
				foreach (ParseTree.CompletionItem current in this) 
				{
					if ((object)current == (object)item)
						return current;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first match in list order, or null when no name matches.
		/// </summary>
		public ParseTree.CompletionItem Find(string name) 
		{
			ParseTree.CompletionItem result = null;
			if (this != null) {
				foreach (ParseTree.CompletionItem current in this) 
				{
					if (string.Compare(current.Name, name, StringComparison.InvariantCultureIgnoreCase) == 0) 
					{
						result = current;
						break;
					}
				}
			}
			return result;
		}
        public bool Contains(ParseTree.CompletionItem item) 
		{
			return !(Find(item) == null);
		}
		
		/// <summary>
		/// Restores CompareTo order, which BinSearch needs when items were appended while Sorted
		/// was false.
		/// </summary>
		public void Sort() {
			InnerList.Sort();
		}

		#endregion
	}

}
