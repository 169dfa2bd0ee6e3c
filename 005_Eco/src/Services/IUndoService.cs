/*
 * Undoes and redoes changes grouped in named blocks, either the latest one or one by name, keeps
 * UndoList and RedoList of those blocks, and offers transactions with commit, rollback and a
 * nesting count.
 */
using System.Runtime.InteropServices;
namespace Eco.Services {
	[Guid("5E6B6AEA-FD73-41EA-BA27-85F369F4FA6D")]
	[ComVisible(true)]
	public interface IUndoService {
		string GetUniqueBlockName(string suggestedName);
		
		bool CanUndoBlock(string blockName);

		bool CanRedoBlock(string blockName);
		
		void UndoLatest();
		
		void RedoLatest();
		
		void UndoBlock(string blockName);
		
		void RedoBlock(string blockName);
		
		void StartUndoBlock(string blockName);
		
		void StartUndoBlock();
		
		void ClearAllUndoBlocks();
		
		IUndoBlockList UndoList { get; }
		
		IUndoBlockList RedoList { get; }
		
		void StartTransaction();
		
		void CommitTransaction();
		
		void RollbackTransaction();
		
		bool IsInTransaction {	get; }
		
		int TransactionNesting { get; }
	}
}
