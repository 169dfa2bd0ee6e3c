using System;
using System.Runtime.InteropServices;

namespace BuildNotifier
{
	/// <summary>
	/// List of named items that the host keeps up to date (BuildNotifierCom takes it on).
	/// </summary>
	[ComVisible(true)]
	public interface IItemList
	{
		void AddItem(string name);
		void Refresh();
		void RenameItem(string name);
		void RemoveItem(string name);
	}
}
