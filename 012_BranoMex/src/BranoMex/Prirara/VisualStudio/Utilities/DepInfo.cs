using System;
using System.Collections.Generic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace BranoMex.Prirara.VisualStudio.Utilities
{
	/// <summary>
	/// The build dependencies of a project (ProjectInfo.AddDependency, handed to the shell by
	/// GetDependencyEnumerator): each dependency object is kept once under its name, in the order
	/// added, and enumerated as IVsDependency.
	/// </summary>
	public class DepInfo : IVsEnumDependencies
	{
		private readonly List<string> names;
		private readonly Dictionary<string, object> items;
		private int position;

		public DepInfo()
		{
			names = new List<string>();
			items = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		}

		private DepInfo(DepInfo source)
		{
			names = new List<string>(source.names);
			items = new Dictionary<string, object>(source.items, StringComparer.OrdinalIgnoreCase);
			position = source.position;
		}

		/// <summary>
		/// A second dependency under a name already listed replaces the first in its place.
		/// </summary>
		public void Add(string name, object dependency)
		{
			if (!items.ContainsKey(name))
				names.Add(name);
			items[name] = dependency;
		}

		public void Clear()
		{
			names.Clear();
			items.Clear();
			position = 0;
		}

		#region IVsEnumDependencies Members

		public int Reset()
		{
			position = 0;
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Hands out up to cElements dependencies; S_FALSE when fewer were left.
		/// </summary>
		public int Next(uint cElements, IVsDependency[] rgpIVsDependency, out uint pcElementsFetched)
		{
			pcElementsFetched = 0;
			while (pcElementsFetched < cElements && position < names.Count)
			{
				rgpIVsDependency[pcElementsFetched] = items[names[position]] as IVsDependency;
				pcElementsFetched++;
				position++;
			}
			return pcElementsFetched == cElements ? VSConstants.S_OK : VSConstants.S_FALSE;
		}

		public int Skip(uint cElements)
		{
			int left = names.Count - position;
			if (cElements > left)
			{
				position = names.Count;
				return VSConstants.S_FALSE;
			}
			position += (int)cElements;
			return VSConstants.S_OK;
		}

		public int Clone(out IVsEnumDependencies ppIVsEnumDependencies)
		{
			ppIVsEnumDependencies = new DepInfo(this);
			return VSConstants.S_OK;
		}

		#endregion
	}
}
