/*
 * A COM-visible implementation of IItemList. Each of its four methods returns at once, without
 * reading its argument or changing any state.
 */
using System;
using System.Runtime.InteropServices;

namespace BuildNotifier
{
	[StructLayout(LayoutKind.Auto, Pack = 0, CharSet = CharSet.Auto)]
	[ComVisible(true), Guid("FE8F80D3-0CC8-41d8-BD83-FBA49B877BD5")]
	public class BuildNotifierCom : IItemList
	{
		public BuildNotifierCom()
		{
		}

		public void AddItem(string name)
		{

		}
		public void Refresh()
		{

		}

		public void RenameItem(string name)
		{

		}

		public void RemoveItem(string name)
		{
		}
	}
}
