/*
 * Keeps an ordered list of Entry records with enabled and visible flags, packs three Descriptor
 * booleans into one bit field, and pairs option text with a flag in NamedOption. AttributeIndex
 * groups methods carrying the resolver's FExtensionAttributeDef attribute under their UpperName.
 * IndexType or IndexTypes must fill that index before the Collect methods can return anything.
 * Lookups then match either by name or by checking the type of each method's first parameter with
 * IsAssignable.
 */
using System.Collections.Generic;

namespace Configuration
{
	public class EntryCollection
	{
		private List<Entry> inheritChain;

		public EntryCollection()
		{
			inheritChain = new List<Entry>();


		}

		/// <summary>
		/// Appends to the end, so the new entry's index equals the previous Count.
		/// </summary>
		public Entry putInheritChain(bool isEnabled, bool isVisible)
		{

			Entry cts2 = new Entry(isEnabled, isVisible);
			inheritChain.Add(cts2);

			return cts2;
		}


		public void RemoveAt(int index)
		{

			inheritChain.RemoveAt(index);
		}

		private int lenthOfInheritChain()
		{

			return inheritChain.Count;
		}

		private Entry indexOfInheritChain(int index)
		{

			return inheritChain[index];
		}

		/// <summary>
		/// Despite the name, this returns true when the list is empty or every entry is enabled,
		/// and false at the first disabled one; IsAllEnabled relies on this.
		/// </summary>
		private bool isInheritChainEmpty()
		{

			if (inheritChain.Count == 0)
				return true;

			for (int i = 0; i < inheritChain.Count; i++)
				if (inheritChain[i].IsEnabled == false)
					return false;
			return true;
		}



		public int Count
		{
			get
			{
				return inheritChain.Count;
			}

		}

		public bool IsAllEnabled
		{
			get
			{

				return isInheritChainEmpty();
			}

		}

		/// <summary>
		/// Read-only access by list position; an index outside 0..Count-1 throws as List indexing
		/// does.
		/// </summary>
		public Entry this[int index]
	{

			get
			{

				return inheritChain[index];
			}

}

		internal void Clear()
		{
			inheritChain.Clear();
		}

		internal void putInheritChain(Entry item)
		{
			inheritChain.Add(item);
		}
	}

public class Entry
	{
		bool isEnabled;
		bool isVisible;

		CoreModel.SourcePosition categoryCode;


		public Entry(bool isEnabled, bool isVisible)
		{
			this.isEnabled = isEnabled;
			this.isVisible = isVisible;
			// Each Entry gets its own SourcePosition, reachable only through Source.
			categoryCode = new CoreModel.SourcePosition();
		}

		public bool IsEnabled
		{


			get
			{
				return isEnabled;
			}


		}

		public bool IsVisible
		{


			get
			{
				return isVisible;
			}


		}

		public CoreModel.SourcePosition Source
		{
			get
			{
				return categoryCode;
			}
		}
	}

	public class Descriptor
	{
		/// <summary>
		/// The three masks use separate bits, so each property sets or clears its own bit without
		/// touching the others.
		/// </summary>
		private const uint noJmpMark = 1u;
		private const uint noSuspendMark = 2u;
		private const uint suspendibleMask = 4u;

		public int[] slots;



		public int priority;

		public uint marks;

		public NamedOption option;



		/// <summary>
		/// Example: with marks = 0, setting FlagA then suspendible gives 1 | 4 = 5, and clearing
		/// FlagA leaves 4.
		/// </summary>
		public bool FlagA
		{
			get
			{
				return 0u != (marks & noJmpMark);
			}
			set
			{
				if (value)
					marks |= noJmpMark;
				else
					marks &= ~noJmpMark;
			}
		}



		public bool FlagB
		{
			get
			{
				return 0u !=(marks & noSuspendMark);
			}
			set
			{
				if (value  ==  true)
					marks |= noSuspendMark;
				else
					marks &= ~noSuspendMark;
			}
		}



		public bool suspendible
		{
			get
			{
				return 0u != (marks & suspendibleMask);
			}
			set
			{
				if (value)
					marks |= suspendibleMask;
				else
					marks &= ~suspendibleMask;
			}
		}
	}

	public class NamedOption
	{

		public NamedOption()
		{

		}

		public NamedOption(string text, bool enabled)
		{
			this.inDocument = enabled;
			this.name = text;
		}

		string name;


		public string Text
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		bool inDocument;


		public bool Enabled
		{
			get
			{
				return inDocument;
			}
			set
			{
				inDocument = value;
			}
		}	
	}

}
namespace CoreModel
{
	public class AttributeIndex
	{

		OverloadResolver compiler;
		Dictionary<string, List<MethodSymbol>> metaInfos = new Dictionary<string, List<MethodSymbol>>();

		public AttributeIndex(OverloadResolver resolver)
		{
			compiler = resolver;
		}

		/// <summary>
		/// The loop walks backward, so within one name the symbols are stored in reverse MethodList
		/// order. Nothing filters duplicates, so indexing the same type twice stores its symbols
		/// twice.
		/// </summary>
		void saveMetas(MethodList traceMetas)
		{
			for (int i = traceMetas.Count - 1; i >= 0; i--)
			{
				MethodSymbol symbol = traceMetas.GetItem(i);
				string name = symbol.UpperName;

				List<MethodSymbol> list;
				if (metaInfos.ContainsKey(name))

					list = metaInfos[name];
				else
				{
					list = new List<MethodSymbol>();
					metaInfos.Add(name, list);
				}

				list.Add(symbol);
			}
		}

		public void IndexType(TypeReference type)
		{
			MethodList found = new MethodList();

			type.GetMethodsWithAttribute(compiler.FExtensionAttributeDef, found);
			saveMetas(found);
		}

		public void IndexTypes(IList<TypeReference> types)
		{
			// One list gathers methods from every type so that saveMetas runs only once.
			MethodList found = new MethodList();
			for (int i = types.Count - 1; i >= 0; i--)
			{
				TypeReference type = types[i];
				type.GetMethodsWithAttribute(compiler.FExtensionAttributeDef, found);
			}
			saveMetas(found);
		}

		/// <summary>
		/// Shared empty array passed to every IsAssignable call, so no new array is allocated per check.
		/// </summary>
		public static readonly TypeReference[] EmptyTypes = new TypeReference[0];

		/// <summary>
		/// Keys are UpperName values, so only a name in that exact stored form matches. Walking
		/// backward undoes the reversal from saveMetas, so symbols saved in one call come out in
		/// their original MethodList order.
		/// </summary>
		public void CollectByName(string name, MethodList matching)
		{
			if (metaInfos.ContainsKey(name))
			{
				List<MethodSymbol> all = metaInfos[name];
				for (int i = all.Count - 1; i >= 0; i--)
					matching.Add(all[i]);
			}
		}

		public void CollectByNameFromType(TypeReference type, string name, MethodList matching)
		{
			if (metaInfos.ContainsKey(name))
			{
				List<MethodSymbol> all = metaInfos[name];
				for (int i = all.Count - 1; i >= 0; i--)
				{
					MethodSymbol symbol = all[i];

					// Symbols where ParameterCount is zero are skipped, so GetParameter(0) is only read when ParameterCount is nonzero.
					if (symbol.ParameterCount != 0)
					{
						TypeReference owner = symbol.GetParameter(0).Type;

						// A null owner is never passed to IsAssignable; the type check uses an empty
						// type-argument array.
						if (owner != null  &&  compiler.IsAssignable(owner, type, EmptyTypes))
							matching.Add(symbol);
					}
				}
			}
		}

		/// <summary>
		/// Unlike CollectFromName, this scans every name in the index and walks each list forward,
		/// so the output follows stored order.
		/// </summary>
		public void CollectFromType(TypeReference type, MethodList matching)
		{
			foreach (KeyValuePair<string, List<MethodSymbol>> pair in metaInfos)
			{
				List<MethodSymbol> all = pair.Value;
				int count = all.Count;

				for (int i = 0; i < count; i++)
				{

					MethodSymbol symbol = all[i];

					if (symbol.ParameterCount != 0)
					{
						TypeReference owner = symbol.GetParameter(0).Type;

						if (owner != null  &&  compiler.IsAssignable(owner, type, EmptyTypes))
							matching.Add(symbol);

					}
				}
			}
		}
	}
}
