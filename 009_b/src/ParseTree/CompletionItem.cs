/*
 * Base type for one entry in a completion list, holding a name and Kind, an optional display name,
 * and free-form Info, Data and Tag slots. CompareTo gives the order that IDEListItemCollection
 * relies on for binary search. Occurrences, which that collection raises when it merges repeated
 * entries, feeds into Description. Subclasses supply the core description text and may redefine
 * what counts as a duplicate.
 */
using System;
using System.Runtime.InteropServices;
using BranoMex.Prirara.Compiler.Properties;

namespace ParseTree
{
	using BranoMex.Prirara.CodeModel;

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public abstract partial class CompletionItem : IComparable
	{
		protected string name;
		private string info;
		protected string displayName;
		protected int occurrences = 0;

		private object data;
		private object tag;

		protected Operator kind;

		public CompletionItem() {

		}

		public CompletionItem(Operator kind, string name) {
			this.kind = kind;
			this.name=name;
		}
		/// <summary>
		/// Copies only Kind, Name and DisplayName; Info, Data, Tag, Occurrences and Marked keep
		/// their defaults.
		/// </summary>
		public CompletionItem(CompletionItem item) : this(item.Kind, item.Name) {
			displayName = item.DisplayName;
		}

		/// <summary>
		/// Falls back to Name when DisplayName is null or empty.
		/// </summary>
		public string GetDisplayName()
		{
			string text=displayName;
			int length;
			if (text != null)
				length = text.Length;
			else
			{
				length = 0;
			}
			if (length > 0)
				return displayName;
			else return name;
		}
		#region IDEListItem Members

		public Operator Kind {
			get { return kind; }
			set { kind = value; }
		}
		public string Name {
			get { return name; }
			set { name = value; }
		}
		/// <summary>
		/// The item's text: the code it inserts when that was set (InsertText; a snippet's "signature|body"),
		/// else its Name, as the namespace completion compares items by it.
		/// </summary>
		public string Text {
			get { return insertText ?? name; }
		}
		public string DisplayName {
			get { return displayName; }
			set { displayName = value; }
		}
		protected abstract string IntGetDescription();

		/// <summary>
		/// With a positive count, the subclass text and the count are combined through a resource
		/// format string; otherwise the subclass text is returned unchanged.
		/// </summary>
		protected virtual string GetDescription() 
		{
			if (occurrences > 0) 
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, Resources.__neb9f57b6625e29d91560938d, IntGetDescription(), occurrences);
			else return IntGetDescription();
		}
		public string Description 
		{
    		get { return GetDescription(); }
		}
		public int Occurrences {
			get { return occurrences; }
			set { occurrences = value; }
		}
		#endregion
		public string Info {
			get { return info; }
			set { info = value; }
		}

		public object Data {
			get { return data; }
			set { data = value; }
		}
        private bool marked = false;
        public bool Marked {
			get { return marked; }
			set { marked = value; }
		}
        public object Tag {
			get { return tag; }
			set { tag = value; }
		}

		/// <summary>
		/// Returns false here, so a checked Add in the collection drops an item only if a subclass
		/// overrides this.
		/// </summary>
		public virtual bool IsDuplicateOf(CompletionItem item)
		{
			return false;
		}

		#region IComparable Members

		/// <summary>
		/// Orders by name ignoring case in the invariant culture, and on equal names a keyword
		/// sorts first; e.g. keyword "for" against a method "For" gives -1. An argument that is not
		/// a CompletionItem compares as equal.
		/// </summary>
		public int CompareTo(object obj)
		{
			int result;
			CompletionItem other=obj as CompletionItem;
			if (other != null)
			{
				result = string.Compare(Name, other.Name, StringComparison.InvariantCultureIgnoreCase);
				if (result == 0)
					if ((other.Kind == Operator.Keyword) && (Kind != Operator.Keyword))
						result = 1;
					else if ((other.Kind != Operator.Keyword) && (Kind == Operator.Keyword))
						result = -1;
			}
			else result = 0;
			return result;
		}

		#endregion
	}

}
