/*
 * Holds three helpers. PriraraEnumProperty is a string-keyed dictionary of span lists whose
 * indexer creates a missing list on read. PriraraProperty is a span between two text positions
 * that tests containment and sorts by start. FileDocData is a designer document tied to a file
 * path and a hierarchy; it creates buffer editors and raises its DataChanged event with each one
 * it creates.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Microsoft.VisualStudio.Shell.Interop;
using BranoMex.Prirara.VisualStudio.Utilities;
using BuildNotifier;
using SyntaxTree;

namespace BranoMex.Prirara.VisualStudio.Language
{
	public class PriraraEnumProperty : Dictionary<string, List<PriraraProperty>>
	{
		public PriraraEnumProperty()
		{
		}

		public PriraraEnumProperty(int capacity)
			: base(capacity)
		{
		}

		public PriraraEnumProperty(IEqualityComparer<string> comparer)
			: base(comparer)
		{
		}

		public PriraraEnumProperty(int capacity, IEqualityComparer<string> comparer)
			: base(capacity, comparer)
		{
		}

		public PriraraEnumProperty(IDictionary<string, List<PriraraProperty>> dictionary)
			: base(dictionary)
		{
		}

		public PriraraEnumProperty(IDictionary<string, List<PriraraProperty>> dictionary, IEqualityComparer<string> comparer)
			: base(dictionary, comparer)
		{
		}

		protected PriraraEnumProperty(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Reading a missing key inserts an empty list, so a read alone adds the key and raises
		/// Count.
		/// </summary>
		private List<PriraraProperty> GetItem(String index)
		{ List<PriraraProperty> result; if (!TryGetValue(index, out result)) { result = new List<PriraraProperty>(); base[index] = result; } return result; }
		private void SetItem(String index, List<PriraraProperty> value) { base[index] = value; }
		/// <summary>
		/// Relies on that indexer: the first Add("x", p) creates the list for "x" holding p, and a
		/// second Add appends to it.
		/// </summary>
		public void Add(String s, PriraraProperty op) { this[s].Add(op); }

		/// <summary>
		/// Hides the base indexer, so the create-on-read rule only holds through a
		/// PriraraEnumProperty reference; through a Dictionary reference, a missing key throws
		/// KeyNotFoundException. The setter replaces any existing list.
		/// </summary>
		public new List<PriraraProperty> this[string index]
		{
			get { return GetItem(index); }
			set { SetItem(index, value); }
		}
	}

	public struct PriraraProperty : IComparable
	{
		private TextPosition mStart;
		private TextPosition mEnd;

		private void SetEnd(TextPosition value)
		{
			if (mEnd == value)
				return;
			mEnd = value;
		}

		private void SetStart(TextPosition value)
		{
			if (mStart == value)
				return;
			mStart = value;
		}

		public PriraraProperty(TextPosition start, TextPosition end)
		{
			mStart = start;
			mEnd = end;
		}

		/// <summary>
		/// Both ends are inclusive: a position equal to Start or to End counts as inside.
		/// </summary>
		public bool Contains(TextPosition position)
		{
			return position >= mStart && position <= mEnd;
		}

		public int CompareTo(object obj)
		{
			// Anything that is not an PriraraProperty, null included, compares as smaller (-1).
			// End is never compared, so spans with the same Start compare equal.
			int result = -1;
			if (obj is PriraraProperty)
			{
				PriraraProperty other = (PriraraProperty)obj;
				if (mStart < other.Start)
					result = -1;
				else if (mStart > other.Start)
					result = 1;
				else
					result = 0;
			}
			return result;
		}

		public TextPosition Start
		{
			get { return mStart; }
			set { SetStart(value); }
		}

		public TextPosition End
		{
			get { return mEnd; }
			set { SetEnd(value); }
		}
	}

	[ComVisible(false)]
	public class FileDocData : DocumentCommonDesigner
	{
		private string filePath;
		private IVsHierarchy designerHierarchy;
		/// <summary>
		/// Backing delegate of DataChanged; CreateBufferUtil raises it.
		/// </summary>
		private CodeModelInitializedEventHandler codeModelInitialized;

		public FileDocData(string filePath, IVsHierarchy designerHierarchy)
		{
			this.filePath = filePath;
			this.designerHierarchy = designerHierarchy;
		}

		/// <summary>
		/// Each call builds a new BufferUtil over a new DocumentHolder for the current path and
		/// hierarchy. It raises DataChanged with that editor synchronously before returning it;
		/// with no subscribers, nothing is raised.
		/// </summary>
		public CodeEditorBase CreateBufferUtil()
		{
			BufferUtil updater = new BufferUtil(new DocumentHolder(this.filePath, designerHierarchy));
			if (this.codeModelInitialized != null)
			{
				codeModelInitialized(this, new CodeModelInitializedEventArgs(updater));
			}
			return updater;
		}

		public string FilePath
		{
			get { return filePath; }
			set { filePath = value; }
		}
		public IVsHierarchy DesignerHierarchy
		{
			get { return designerHierarchy; }
			set { designerHierarchy = value; }
		}

		public event CodeModelInitializedEventHandler DataChanged
		{
			add { codeModelInitialized += value; }
			remove { codeModelInitialized -= value; }
		}

		// As the code model's build source (ParseTree.IBuildSource): the builder is the buffer editor,
		// Changed is DataChanged.
		ParseTree.IUnitBuilder ParseTree.IBuildSource.GetBuilder()
		{
			return CreateBufferUtil();
		}

		event ParseTree.ItemEventHandler ParseTree.IBuildSource.Changed
		{
			add { DataChanged += value; }
			remove { DataChanged -= value; }
		}
	}
}
