/*
 * An enumerable list of undo blocks, addressed by index or name, with TopBlock as a shortcut;
 * blocks can be renamed, removed, merged, moved or brought to the top.
 */
using System.Runtime.InteropServices;
namespace Eco.Services {
	using System;
	using System.Collections;
	
	[Guid("D2EFF866-03E5-4FD8-BA14-A56EA0BB827D")]
	[ComVisible(true)]
	public interface IUndoBlockList : IEnumerable {
		void RenameBlock(string oldName, string newName);
		
		bool RemoveBlock(string blockName);
	
		void MoveToTop(string blockName);
		
		int IndexOf(string blockName);
		
		/// <summary>
		/// CanMergeBlock and CanMoveBlock take the same index pair as MoveBlock, so a caller can
		/// test a move before making it.
		/// </summary>
		bool CanMergeBlock(int curIndex, int newIndex);
		
		bool CanMoveBlock(int curIndex, int newIndex);
		
		void MergeBlocks(string destinationBlockName, string sourceBlockName);
		
		void MoveBlock(int curIndex, int newIndex);
		
		int Count { get; }
		
		IUndoBlock this[int index] { get; }
		
		IUndoBlock this[string name] { get; }
		
		IUndoBlock TopBlock { get; }
	}
}
