/*
 * Message texts for the undo service, filled in with string.Format where they carry placeholders.
 */
namespace UndoConst.Units
{
	public class UndoConst
	{
		/// <summary>
		/// Takes the type name, the method name and the block name, in the order StartUndoBlock
		/// passes them.
		/// </summary>
		public const string sNameInUse = "{0}.{1}: A block named {2} is already defined";
		public const string sInvalidBlockName = "{0} is not a valid block name for this operation";
		public const string sCannotMoveToTop = "{0} Cannot be moved to top";
		public const string sCannotMoveBlock = "Cannot move block";
		public const string sCannotRenameBlock = "Cannot rename block";
		public const string sCannotMergeBlock = "Cannot merge blocks";
		/// <summary>
		/// Base name that GetUniqueBlockName extends with a number for blocks started without a
		/// name.
		/// </summary>
		public const string sUnnamedBlockName = "Unnamed";
		public const string sNoSuchBlock = "There is no block named {0}";
		public const string sNoBlockWithIndex = "There is no block with index {0}";
		public const string sNotACallableOperation  = "Operation not supposed to be called";
		public const string sUnmatchedCallToCommitTransaction = "Unmatched call to CommitTransaction";
		public const string sCannotCommit_SubtransactionRolledBack = "Cannot commit transaction - a sub-transaction was rolled back.";
		public const string sUnmatchedCallToRollbackTransaction = "Unmatched call to RollbackTransaction";

	}
}
