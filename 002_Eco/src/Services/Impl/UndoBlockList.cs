/*
 * Keeps the undo blocks of one UndoHandler as an ordered list whose last element is the current or
 * top block, with names unique across the list. Public operations that change the order or
 * contents first call the owner's EnsureNotInTransaction, then delegate to Internal variants that
 * skip that check. Moving and merging are limited by UndoBlock.IsDependentOn: a block may not pass
 * another block that holds a value for the same member. Removal through InternalRemoveAndFree or
 * Clear also lets each block destroy deleted locators in the cache, while InternalRemoveBlock only
 * drops the block from the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Eco.DataRepresentation;
using Eco.Support;
using Eco.UmlRt;

namespace Eco.Services.Impl
{
    /// <summary>
    /// Implements <see cref="IUndoBlockList"/>. 
    /// Note that this is a part of the <see cref="UndoHandler"/> component.
    /// </summary>
    public class UndoBlockList : IUndoBlockList, IEnumerable
    {
        #region Fields
        /// <summary>
        /// Supplies the cache and the transaction check, and through Owner gives UndoBlock the
        /// services it uses.
        /// </summary>
        private readonly UndoHandler m_Owner;
        /// <summary>
        /// Index 0 is the bottom and Count - 1 the top. Clear replaces this instance rather than
        /// emptying it.
        /// </summary>
        private List<UndoBlock> m_List = new List<UndoBlock>();
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary> 
        public UndoBlockList(UndoHandler handler)
        {
            m_Owner = handler;
        }

        /// <summary>
        /// Gets the undo handler that owns this list.
        /// </summary>
        public UndoHandler Owner
        {
            get
            {
                return m_Owner;
            }
        }

        #region Implementation of IUndoBlockList
        /// <summary>
        /// Indexer that allows retrieving an UndoBlock by name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns>Returns the UndoBlock with the specified name.</returns>
        public IUndoBlock this[string name]
        {
            get
            {
                // Returns null for an unknown name instead of throwing.
                return BlocksByName(name);
            }
        }

        /// <summary>
        /// Indexer that allows retrieving an UndoBlock by index.
        /// </summary>
        /// <param name="Index">Specifies the index of the UndoBlock to retrieve.</param>
        /// <returns>Returns the UndoBlock with the specified index.</returns>
        public IUndoBlock this[int Index]
        {
            get
            {
                // Returns null for an index out of range.
                return BlocksbyIndex(Index);
            }
        }
        /// <summary>
        /// Gets the 'top' block. As the list is ordered, this is the last element
        /// of the list.
        /// </summary>
        public IUndoBlock TopBlock
        {
            get
            {
                // Reading TopBlock adds an "Unnamed" block when the list is empty.
                return CurrentBlock;
            }
        }

        /// <summary>
        /// Merges all blocks into one block.
        /// </summary>
        public void MergeAll()
        {
            // Folds from the top down: each block is merged into its predecessor with overwrite
            // true and then dropped without freeing locators, so after Count - 1 steps only the
            // block at index 0 remains. For example, [A, B, C] merges C into B, then B into A. No
            // dependency or transaction check runs here.
            for (int index = Count - 1; index > 0; index--)
            {
                UndoBlock block = BlocksbyIndex(index);
                BlocksbyIndex(index - 1).Merge(block, true);
                InternalRemoveBlock(block.Name);
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Removes and frees the given block if it can be moved to the top of the list.
        /// Raises an exception if there is no block with the given name.
        /// Called by RemoveBlock; this method should not be 
        /// used directly by components using this interface. Returns <c>true</c>,
        /// if the block could be removed.
        /// </summary>
        /// <param name="BlockName">Name of the block to remove.</param>
        public bool InternalRemoveBlock2(string BlockName)
        {
            // AssertedIndexOf throws for an unknown name. The block is removed only when it could
            // move to the top without passing a dependent block; otherwise the list is left
            // unchanged and false is returned.
            int index = AssertedIndexOf(BlockName);
            bool canDestroy = CanMoveToTop(index);
            if (canDestroy) InternalRemoveAndFree(index);
            return canDestroy;
        }

        /// <summary>
        /// Moves a block to a new position. Raises an exception if this cannot be done.
        /// Called by MoveBlock; should not be used directly by components using
        /// this interface.
        /// </summary>
        /// <param name="curIndex">The index of the block to move.</param>
        /// <param name="newIndex">The position to which to moved.</param>
        public void MoveBlock(int curIndex, int newIndex)
        {
            // CanMoveBlock below throws for an invalid curIndex and returns false when a dependent
            // block lies in the way.
            m_Owner.EnsureNotInTransaction();
            if (!CanMoveBlock(curIndex, newIndex))
                throw(new InvalidOperationException("Cannot move block"));

            // Removing first shifts later items down, so inserting at newIndex leaves the block
            // exactly at newIndex. For example, moving [A, B, C] from 0 to 2 gives [B, C, A].
            UndoBlock block = m_List[curIndex];
            m_List.RemoveAt(curIndex);
            m_List.Insert(newIndex, block);
        }

        /// <summary>
        /// Checks if the given locator is present within any of the blocks in the Undohandler.
        /// </summary>
        /// <param name="l">The locator that has to be checked.</param>
        /// <returns>Whether the given locator is present within the Undo handler.</returns>
        public bool Contains(Cache.Locator l)
        {
            // A linear scan across all blocks that returns true at the first block that recorded
            // the locator.
            for (int index = 0; index < Count; index++)
                if (BlocksbyIndex(index).Contains(l)) return true;
            return false;
        }

        /// <summary>
        /// Removes all blocks that are dependent on the block that contains any of the changes in the given locatorList
        /// </summary>
        /// <param name="locatorList">The list of locatros that should be contained inside the blocks that should be removed.</param>
        public void RemoveAllDependentBlocks(ICollection<Cache.Locator> locatorList)
        {


            // Scans from the top down. Each block that recorded one of the locators is carried
            // down to index 0 and then removed with its locators freed.
            for (int i = Count - 1; i >= 0; i--)
            {
                UndoBlock block = BlocksbyIndex(i);
                if (block.ContainsAny(locatorList))
                {
                    // move up all dependent blocks
                    for (int j = i; j >= 1; j--)
                    {
                        // The carried block moves down one step at a time. If it depends on the
                        // block below, it is merged into that lower block without overwrite and
                        // the list shrinks by one, so i is decremented to match; otherwise the two
                        // blocks swap places.
                        UndoBlock block2 = BlocksbyIndex(j);
                        UndoBlock block1 = BlocksbyIndex(j - 1);
                        if (block2.IsDependentOn(block1))
                        {
                            // merge them
                            MergeBlocks(block1.Name, block2.Name);
                            i--;
                        }
                        else MoveBlock(j, j - 1);
                    }
                    // destroy block 0
                    InternalRemoveAndFree(0);
                }
            }
        }

        ///<summary>
        /// Removes the block at the specified index and frees all locators of this block.
        /// </summary>
        public void InternalRemoveAndFree(int index)
        {
            // The block leaves the list before the cache destroys its deleted objects.
            UndoBlock block = m_List[index];
            m_List.RemoveAt(index);
            block.FreeLocators(m_Owner.Cache);
        }

        /// <summary>
        /// Merge two blocks without entering a transaction. First block is destination block, second is source block.
        /// If the source block is before the destination block within the list,
        /// the blocks are NOT exchanged.
        /// </summary>
        /// <param name="destinationBlockName">Destination block name.</param>
        /// <param name="sourceBlockName">Source block name.</param>
        /// <exception cref="InvalidOperationException"></exception>
        public void InternalMergeBlocks(string destinationBlockName, string sourceBlockName)
        {
            // Both names must exist. CanMergeBlock receives the source index as curIndex and the
            // destination index as newIndex, so only the blocks strictly between them are checked
            // against the source.
            UndoBlock destination = AssertedBlocksByName(destinationBlockName);
            UndoBlock source = AssertedBlocksByName(sourceBlockName);
            if (!CanMergeBlock(IndexOf(sourceBlockName), IndexOf(destinationBlockName)))
                throw (new InvalidOperationException("Cannot merge blocks"));

            // Overwrite is true when the source sits below the destination, so in both directions
            // the lower block's values win. For example, destination 3 and source 1 give overwrite
            // true; destination 1 and source 3 give false, and the source only fills empty slots.
            destination.Merge(source, IndexOf(destinationBlockName) > IndexOf(sourceBlockName));
            // The source is removed without freeing its locators; its content now lives in the
            // destination.
            InternalRemoveBlock(sourceBlockName);
        }

        /// <summary>
        /// Moves a block to the top of the list.
        /// </summary>
        /// <param name="blockName">The name of the block that should be moved to the top of the list.</param>
        public void MoveToTop(string blockName)
        {
            m_Owner.EnsureNotInTransaction();
            // Targets the last index. MoveBlock repeats the transaction check and throws if a
            // dependent block is in the way.
            MoveBlock(AssertedIndexOf(blockName), m_List.Count - 1);
        }

        ///<summary>
        /// Removes the block with the given name, without entering a transaction. Throws an exception if there is no such block.
        ///</summary>
        ///<param name="blockName"></param>
        public void InternalRemoveBlock(string blockName)
        {
            // Drops the block without freeing its locators.
            m_List.RemoveAt(AssertedIndexOf(blockName));
        }

        /// <summary>
        /// Renames a block. The name of a block must be unique.
        /// </summary>
        /// <param name="oldName"></param>
        /// <param name="newName"></param>
        /// <exception cref="ArgumentException">If a block with the new name already exists.</exception>
        public void RenameBlock(string oldName, string newName)
        {
            // Renaming a block to its current name also throws, because this lookup finds the
            // block itself. An unknown oldName throws from AssertedBlocksByName after this check.
            if (BlocksByName(newName) != null)
            {
                throw new ArgumentException("Cannot rename block");
            }
            UndoBlock block = AssertedBlocksByName(oldName);
            block.Name = newName;
        }

        /// <summary>
        /// Checks whether a given block can be merged. Can always be called before InternalMergeBlocks.
        /// </summary>
        /// <param name="curIndex">The index of the block to be merged.</param>
        /// <param name="newIndex">The index of the block to which the given block should be merged.</param>
        public bool CanMergeBlock(int curIndex, int newIndex)
        {

            // Unlike CanMoveBlock, the block at newIndex is not checked, since the two are merged
            // rather than passed. For example, curIndex 0 and newIndex 3 check blocks 1 and 2;
            // equal indexes return true without validating either index.
            UndoBlock block;
            if (curIndex < newIndex) {
                block = AssertedBlocksByIndex(curIndex);
                for (int i = curIndex+1; i < newIndex; i++) {
                    if (block.IsDependentOn(BlocksbyIndex(i)))
                        return false;
                }
            }
            else {
                if (curIndex > newIndex) {
                    var insertableBlock = AssertedBlocksByIndex(curIndex);
                    for (int i = curIndex - 1; i > newIndex; i--) {
                       if (insertableBlock.IsDependentOn(BlocksbyIndex(i)))
                           return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns an enumerator of type <see cref="IEnumerator"/> that can be used to iterate over all blocks in the list.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // Enumerates the underlying List<T>, so changing the list during enumeration makes the
            // enumerator throw.
            return m_List.GetEnumerator();
        }

        ///<summary>
        /// Checks whether a given block can be moved to the top of the list.
        ///</summary>
        ///<param name="CurIndex"></param>
        ///<returns></returns>
        public bool CanMoveToTop(int CurIndex)
        {
            // Targets the last index; on an empty list, AssertedBlocksByIndex inside CanMoveBlock
            // throws.
            return CanMoveBlock(CurIndex, m_List.Count - 1);
        }

        /// <summary>
        /// Check for whether there is block with the given name. Returns its index, otherwise raises
        /// an exception.
        ///</summary> 
        /// <param name="blockName">The name of the block for which the validitity and index must be returned.</param>
        /// <returns>The index of the block.</returns>
        /// <exception cref="ArgumentException">If there is no block named <c>blockName</c></exception>
        public int AssertedIndexOf(string blockName)
        {
            // Linear search by name; a result of -1 becomes an ArgumentException.
            int idx = IndexOf(blockName);
            if (idx == -1)
            {
                string message = String.Format(CultureInfo.CurrentCulture, "There is no block named {0}", blockName);
                throw (new ArgumentException(message));
            }
            return idx;
        }

        ///<summary>
        /// Removes and frees the given block if it can be moved to the top of the list.
        /// Raises an exception if there is no block with the given name.
        /// Returns <c>true</c>, if the block could be removed.
        ///</summary>
        ///<param name="blockName">Name of the block to remove.</param>
        ///<returns>whether the block could be removed.</returns>
        public bool RemoveBlock(string blockName)
        {
            // Transaction check first, then the same removal InternalRemoveBlock2 performs.
            m_Owner.EnsureNotInTransaction();
            return InternalRemoveBlock2(blockName);
        }

        ///<summary>
        /// Merge two blocks. First block is destination block, second is source block. Raises an exception
        /// if this cannot be done.
        /// If the source block is before the destination block within
        /// the list, the blocks are NOT exchanged.
        ///</summary> 
        /// <param name="DestinationBlockName">Destination block name.</param>
        /// <param name="SourceBlockName">Source block name.</param> 
        public void MergeBlocks(string DestinationBlockName, string SourceBlockName)
        {
            // Transaction check first; InternalMergeBlocks decides which block's values win.
            m_Owner.EnsureNotInTransaction();
            InternalMergeBlocks(DestinationBlockName, SourceBlockName);
        }

        /// <summary>
        /// Returns the undo block at the specified index. Returns null if no block at the specified Index was found.
        /// </summary>
        /// <param name="index">The index of the requested Undoblock.</param>
        /// <returns>The undo block at the specified index.</returns>
        public UndoBlock BlocksbyIndex(int index)
        {
            // Out-of-range indexes give null rather than an exception; AssertedBlocksByIndex turns
            // that null into an ArgumentException.
            if (index < 0 || index >= m_List.Count)
                return null;
            return m_List[index];
        }

        /// <summary>
        /// Returns the <see cref="UndoBlock"/> by the given block name, or null if the block could not be found.
        /// </summary>
        /// <param name="BlockName">Name of the <see cref="UndoBlock"/> that has to be retrieved.</param>
        /// <returns>The requested <see cref="UndoBlock"/> or null if the <c>blockName</c> block could not be found.</returns>
        public UndoBlock BlocksByName(string BlockName)
        {
            int idx = IndexOf(BlockName);
            if (idx == -1) return null;
            return m_List[idx];
        }

        ///<summary>
        /// Returns the UndoBlock by the given block name. Throws an exception if the block could not be found.
        ///</summary>
        ///<param name="blockName">Name of the <see cref="UndoBlock"/> that has to be retrieved.</param>
        ///<returns>The requested <see cref="UndoBlock"/></returns>
        ///<exception cref="ArgumentException">If a block with the specified name does not exist.</exception>
        public UndoBlock AssertedBlocksByName(string blockName)
        {
            UndoBlock block = BlocksByName(blockName);
            if (block == null)
            {
                string message = String.Format(CultureInfo.CurrentCulture, "There is no block named {0}", blockName);
                throw new ArgumentException(message);
            }
            return block;
        }

        ///<summary>
        /// Returns the UndoBlock at the specified index. Throws an exception if this index is invalid.
        ///</summary>
        ///<param name="Index">The index of the requested UndoBlock</param> 
        ///<returns>The UndoBlock at the specified index</returns>
        public UndoBlock AssertedBlocksByIndex(int Index)
        {
            UndoBlock block = BlocksbyIndex(Index);
            if (block == null)
            {
                string message = String.Format(CultureInfo.CurrentCulture, "There is no block with index {0}", Index);
                throw new ArgumentException(message);

            }
            return block;
        }

        ///<summary>
        /// Writes the block count and all blocks to the given stream.
        ///</summary>
        ///<param name="target"></param>
        public void DoSerialize(Stream target)
        {

            // Writes the block count, then each block in list order; DoDeserialize reads the same
            // sequence. Each block writes to the same stream through its own writer.
            BinaryWriter writer = new BinaryWriter(target);
            writer.Write(Count);
            foreach (UndoBlock block in m_List)
            {
                block.DoSerialize(target);
            }
        }

        ///<summary>
        /// Reads blocks from the given stream and adds them to the list.
        ///</summary>
        ///<param name="source"></param>
        public void DoDeserialize(Stream source)
        {
            BinaryReader reader = new BinaryReader(source);

            int lengthOfBlockList = reader.ReadInt32();
            for (int i = 0; i < lengthOfBlockList; i++)
            {
                // Each block starts with an empty name and no content; UndoBlock.DoDeserialize
                // fills in the name and lets the content list be created lazily. Blocks are
                // appended after any already in the list.
                var ublock = new UndoBlock("", this, null);
                ublock.DoDeserialize(source);
                m_List.Add(ublock);
            }
        }

        ///<summary>
        /// Ensures that the UndoBlockList contains at least one block by adding one if it is empty.
        ///</summary>
        public void EnsureNotEmpty()
        {
            // The name "Unnamed" cannot clash here because the list is empty.
            if (Count == 0) AddBlock("Unnamed", null);
        }

        ///<summary>
        /// Returns the index of the block with the specified name.
        /// Returns -1 if the block is not found.
        ///</summary>
        public int IndexOf(string blockName)
        {
            // Goes through the int indexer and compares names with string equality; the first
            // match wins.
            for (int index = 0; index < m_List.Count; index++)
                if (this[index].Name == blockName) return index;
            return -1;
        }


        ///<summary>
        /// Number of elements in the block list.
        ///</summary>
        public int Count
        {
            get
            {
                return m_List.Count;
            }
        }

        ///<summary>
        /// Gets the current Block. Adds a block first if the list is empty.
        ///</summary>
        public UndoBlock CurrentBlock
        {
            get
            {
                // This getter may add a block, so reading CurrentBlock on an empty list changes
                // Count from 0 to 1.
                EnsureNotEmpty();
                UndoBlock block = m_List[Count - 1];
                return block;
            }
        }

        ///<summary>
        /// Adds an UndoBlock to the list. If the block already exists, an exception is thrown.
        ///</summary>
        public UndoBlock AddBlock(string BlockName, ObjectContentList ValueSpace)
        {
            // A duplicate name is refused with InvalidOperationException, while RenameBlock uses
            // ArgumentException. ValueSpace may be null.
            if (BlocksByName(BlockName) != null)
            {
                string message = String.Format(CultureInfo.CurrentCulture, "{0}.{1}: A block named {2} is already defined",
                                               GetType().Name, "AddBlock", BlockName);
                throw new InvalidOperationException(message);
            }
            UndoBlock block = new UndoBlock(BlockName, this, ValueSpace);
            m_List.Add(block);
            return block;
        }

        ///<summary>
        /// Checks if the block at the specified index can be moved to the index specified by newIndex.
        ///</summary>
        public bool CanMoveBlock(int CurIndex, int NewIndex)
        {
            // CurIndex is validated even when no move is needed. Every block between the old and
            // new positions, including the one at NewIndex, is checked; for example, moving 3 to 1
            // checks blocks 2 and 1.
            UndoBlock block1 = AssertedBlocksByIndex(CurIndex);
            if (CurIndex == NewIndex) return true;
            int i;
            if (CurIndex < NewIndex)
            {
                for (i = CurIndex + 1; i <= NewIndex; i++)
                    if (block1.IsDependentOn(BlocksbyIndex(i))) return false;
            }
            else
            {
                for (i = CurIndex - 1; i >= NewIndex; i--)
                    if (block1.IsDependentOn(BlocksbyIndex(i))) return false;
            }
            return true;
        }

        ///<summary>
        /// Clears the undo block list.
        ///</summary>
        public void Clear()
        {
            // The field is replaced before freeing, so the list is already empty while the blocks
            // destroy their deleted locators.
            List<UndoBlock> oldList = m_List;
            m_List = new List<UndoBlock>();

            foreach (UndoBlock block in oldList)
            {
                // delete the handles that are contained within this block.
                block.FreeLocators(m_Owner.Cache);
            }

        }
        #endregion


    }
}
