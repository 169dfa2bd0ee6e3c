/*
 * Implements undo and redo over the cache as two lists of named blocks. In the normal state, every
 * cache change reported through HandleCacheObject and HandleCacheMember is passed to the current
 * undo block and empties the redo list. Undoing or redoing a block snapshots the cache's present
 * values for the block's objects into a new content list, writes the block's recorded states,
 * attributes and links back into the cache, deletes objects the block did not record as existing,
 * and moves the block, now holding the snapshot, to the other list. Transactions reuse this by
 * opening a block on the outermost start and merging or undoing it on the outermost commit or
 * rollback.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using Eco.Cache;
using Eco.Exceptions;
using Eco.Framework;
using Eco.Services;
using Eco.UmlRt;
using UndoConst.Units;



#endregion

namespace Eco.Services.Impl
{
    /// <summary>
    /// The undo service has the capability to restore the state of the entire EcoSpace.
    /// This can be done either with one undo step at a time, or with more complex 
    /// steps. State changes made are divided into separate blocks that can be freely 
    /// undone and redone.
    /// </summary>
    public class UndoHandler : EcoSpacePartWithTypeSystem, IUndoService, IUndohandler
    {
        /// <summary>
        /// Normal outside undo and redo; the other two values keep cache changes from being
        /// recorded while a block is being applied.
        /// </summary>
        private enum UndoState { Normal, Undoing, Redoing }
        private enum ObjectAction { Delete, ExisingPersistent, NewPersistent, Transient, Use }
        private UndoState m_UndoState;
        /// <summary>
        /// Depth of StartTransaction calls not yet matched by a commit or rollback.
        /// </summary>
        private int m_TransactionNesting = 0;
        /// <summary>
        /// Set by a nested rollback, so that the outermost commit refuses to complete.
        /// </summary>
        private bool m_TransactionRollbackOnly = false;
        private UndoBlockList m_UndoBlocks = null;
        private UndoBlockList m_RedoBlocks = null;
        /// <summary>
        /// Name of the block opened by the outermost StartTransaction, used again by the outermost
        /// rollback to remove that block from the redo list.
        /// </summary>
        private string m_TransactionAreaName = string.Empty;

        private IObjectRepresentationProvider m_ObjectRepresentationProvider = null;
        private ICache m_Cache = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="UndoHandler"/> class.
        /// </summary>
        /// <param name="typeSystem">The type system.</param>
        public UndoHandler(IEcoTypeSystem typeSystem) : base(typeSystem) {}

        private UndoBlockList UndoBlocks
        {
            get { return m_UndoBlocks; }
        }

        private UndoBlockList RedoBlocks
        {
            get { return m_RedoBlocks; }
        }

        public IObjectRepresentationProvider ObjectRepresentationProvider
        {
            get { return m_ObjectRepresentationProvider; }
            set { m_ObjectRepresentationProvider = value; }
        }

        public ICache Cache
        {
            get { return m_Cache; }
            set { m_Cache = value; }
        }

        #region IUndohandler Members

        /// <summary>
        /// Ignored while undoing or redoing. Otherwise any change empties the redo list before the
        /// current undo block sees it, so redo is no longer possible after a new change.
        /// </summary>
        public void HandleCacheMember(ICache cache, Locator locator, IStructuralFeature structuralFeature)
        {
            if (m_UndoState == UndoState.Normal)
            {
                RedoBlocks.Clear();
                UndoBlocks.CurrentBlock.HandleCacheMember(cache, locator, structuralFeature);
            }
        }

        /// <summary>
        /// Block names must be unique across both lists, because undo and redo look blocks up by
        /// name; a clash throws InvalidOperationException.
        /// </summary>
        public void StartUndoBlock(string blockName)
        {
            EnsureNotInTransaction();
            if (UndoBlocks.BlocksByName(blockName) != null || RedoBlocks.BlocksByName(blockName) != null)
            {
                throw new InvalidOperationException(
                    string.Format(CultureInfo.CurrentCulture, global::UndoConst.Units.UndoConst.sNameInUse, GetType().Name, "StartUndoBlock", blockName));
            }
            UndoBlocks.AddBlock(blockName, null);
        }

        /// <summary>
        /// The Undoing state keeps the cache writes made by the undo out of the undo record, and
        /// the finally block restores Normal even when the undo throws.
        /// </summary>
        public void UndoBlock(string blockName)
        {
            EnsureNotInTransaction();
            m_UndoState = UndoState.Undoing;
            try
            {
                DoUndoInTransaction(blockName, UndoBlocks, RedoBlocks);
            }
            finally
            {
                m_UndoState = UndoState.Normal;
            }
        }

        /// <summary>
        /// Mirror of UndoBlock: the block is taken from the redo list and lands on the undo list.
        /// </summary>
        public void RedoBlock(string blockName)
        {
            EnsureNotInTransaction();
            m_UndoState = UndoState.Redoing;
            try
            {
                DoUndoInTransaction(blockName, RedoBlocks, UndoBlocks);
            }
            finally
            {
                m_UndoState = UndoState.Normal;
            }
        }

        public void RedoLatest()
        {
            EnsureNotInTransaction();
            if (RedoBlocks.Count > 0)
                RedoBlock(RedoBlocks.CurrentBlock.Name);
        }

        /// <summary>
        /// Undoes the current block of the undo list, and does nothing when the list is empty.
        /// </summary>
        public void UndoLatest()
        {
            EnsureNotInTransaction();
            if (UndoBlocks.Count > 0)
                UndoBlock(UndoBlocks.CurrentBlock.Name);
        }


        public void HandleCacheObject(ICache cache, Locator locator, bool regardAsExisting)
        {
            if (m_UndoState == UndoState.Normal)
            {
                RedoBlocks.Clear();
                UndoBlocks.CurrentBlock.HandleCacheObject(cache, locator, regardAsExisting);
            }
        }

        #endregion

        #region Undo/redo methods

        /// <summary>
        /// Sets one link end of loc to the recorded target. value must hold a
        /// DirectSingleLinkContent, as recorded link members and NilIdValue do. When the opposite
        /// end is single, the object currently linked to target through that end first has its own
        /// end cleared, so target is not held by two objects. The order number is written only for
        /// a real target with an ordered opposite end, and the recorded member persistence state is
        /// written last.
        /// </summary>
        public void UndoSingleLinkContent(Locator loc, IAssociationEnd associationEnd, MemberContent value)
        {
            DirectSingleLinkContent directSingleLinkContent =  value.Contents as DirectSingleLinkContent;
            Locator target = directSingleLinkContent.Locator;

            if (associationEnd.OppositeEnd.Multiplicity.IsSingle && target != null)
            {
                Locator old = m_Cache.GetCurrentValue(target, associationEnd.OppositeEnd) as Locator;
                if (old != null)
                    m_Cache.SetCurrentValue(old, associationEnd, null);
            }
            m_Cache.SetCurrentValue(loc, associationEnd, target);

            if ((target != null) && (associationEnd.OppositeEnd.Ordering == OrderingKind.Ordered))
                m_Cache.SetCurrentOrderNo(loc, associationEnd, directSingleLinkContent.OrderNo);

            m_Cache.SetMemberPersistenceState(loc, associationEnd, value.PersistenceState);
        }

        /// <summary>
        /// Writes back the object's two states and every recorded attribute with its member
        /// persistence state; link ends are left to UndoLinks. DoUndo calls this only for objects
        /// whose record says Existing.
        /// </summary>
        public void UnDoObjectAndAttributes(Locator loc, ObjectContent objectContents)
        {
            System.Diagnostics.Debug.Assert(objectContents.ExistenceState == ExistenceState.Existing);
            m_Cache.SetExistenceState(loc, objectContents.ExistenceState);
            m_Cache.SetPersistenceState(loc, objectContents.PersistenceState);
            foreach (IStructuralFeature featur in  m_Cache.GetUmlClass(loc).AllStructuralFeatures)
            {
                MemberContent val = objectContents.ValueByIndex(featur.IndexInAllStructuralFeatures);
                    if (val != null && featur.FeatureType == FeatureType.Attribute)
                    {
                        m_Cache.SetCurrentValue(loc, featur, val.Contents);
                        m_Cache.SetMemberPersistenceState(loc, featur, val.PersistenceState);
                    }
                }
            }

        /// <summary>
        /// Normal link ends stored in the object are restored when recorded. Inner links are
        /// restored from the record when the object was recorded as existing; otherwise they are
        /// set to NilIdValue, which clears the link with state Current.
        /// </summary>
        public void UndoLinks(Locator loc, ObjectContent ObjectContents)
        {
            foreach (IStructuralFeature featur in  m_Cache.GetUmlClass(loc).AllStructuralFeatures)
            {
                if (featur.FeatureType == FeatureType.AssociationEnd)
                {
                    IAssociationEnd associationEnd = (IAssociationEnd) featur;
                    MemberContent val = ObjectContents.ValueByIndex(featur.IndexInAllStructuralFeatures);
                    if (val != null && associationEnd.AssociationEndKind == AssociationEndKind.Normal &&
                        associationEnd.IsStoredInObject)
                        UndoSingleLinkContent(loc, associationEnd, val);
                    else if (associationEnd.AssociationEndKind == AssociationEndKind.InnerLink)
                    {
                        if (ObjectContents.ExistenceState == ExistenceState.Existing)
                        {
                            if (val != null)
                                UndoSingleLinkContent(loc, associationEnd, val);
                        }
                        else
                            UndoSingleLinkContent(loc, associationEnd, MemberContent.NilIdValue);
                    }
                }
            }
        }

        /// <summary>
        /// Fills redoContents with the cache's present state for each locator before an undo
        /// changes it. For an object recorded as Existing, the redo entry gets the same member
        /// slots the block recorded, each then refreshed from the cache. For any other recorded
        /// existence state, it captures every member StoreInUndo accepts whose cache state is not
        /// Invalid. A locator with no undo entry is recorded as Deleted and Current.
        /// </summary>
        public void SaveOldValues(ObjectContentList undoContents, IEnumerable<Locator> locators, ObjectContentList redoContents)
        {
            foreach (Locator locator in locators)
            {
                ObjectContent redoObjContent = redoContents.GetEnsuredObjectContent(locator);
                ObjectContent undoValue = undoContents.GetObjectContent(locator);

                if (undoValue != null)
                {
                    if (undoValue.ExistenceState == ExistenceState.Existing)
                    {
                        // Copies the member slots and states; the next call overwrites them with
                        // the cache's values.
                        redoObjContent.ApplyObjectContent(undoValue, true);
                        //Get the current values in the cache.
                        redoObjContent.UpdateObjectContentFrom(m_Cache, locator);
                    }
                    else
                    {
                        redoObjContent.SetStates(m_Cache, locator);
                        foreach (IStructuralFeature structarel in  m_Cache.GetUmlClass(locator).AllStructuralFeatures)
                        {
                            if (StoreInUndo(structarel) &&
                                m_Cache.GetMemberPersistenceState(locator, structarel) != PersistenceState.Invalid)
                                redoObjContent.GetEnsuredMember(structarel.IndexInAllStructuralFeatures).AssignContent(
                                    m_Cache, locator, structarel.IndexInAllStructuralFeatures);
                        }
                    }
                }
                else
                {
                    redoObjContent.ExistenceState = ExistenceState.Deleted;
                    redoObjContent.PersistenceState = PersistenceState.Current;
                }
            }
        }

        /// <summary>
        /// Decides what to do with a recorded object. With a locator, an Existing record means Use
        /// and anything else means Delete. Without one, the recorded states choose the action: for
        /// example Existing with Modified gives NewPersistent, and Deleted with Current, Modified
        /// or Transient gives Delete; Invalid or any other state throws EcoInternalErrorException.
        /// </summary>
        private ObjectAction GetObjectAction(ObjectContent objectContent, Locator loc)
        {

            ObjectAction objAction;
            if (loc != null)
            {
                if (objectContent.ExistenceState == ExistenceState.Existing)
                    objAction = ObjectAction.Use;
                else
                    objAction = ObjectAction.Delete;
            }
            else
            {
                switch (objectContent.ExistenceState)
                {
                    case ExistenceState.Existing:
                        switch (objectContent.PersistenceState)
                        {
                            case PersistenceState.Current:
                                //Not in the rollback envionment, must have been commited and then deleted from the store
                                objAction = ObjectAction.ExisingPersistent;
                                break;
                            case PersistenceState.Modified:
                                objAction = ObjectAction.NewPersistent;
                                break;
                            case PersistenceState.Transient:
                                objAction = ObjectAction.Transient;
                                break;
                            default:
                                throw new EcoInternalErrorException();
                        }
                        break;

                    case ExistenceState.Deleted:
                        switch (objectContent.PersistenceState)
                        {
                            case PersistenceState.Current:
                            case PersistenceState.Modified:
                            case PersistenceState.Transient:
                                objAction = ObjectAction.Delete;
                                break;
                            case PersistenceState.Invalid:
                            default:
                                throw new EcoInternalErrorException();
                        }
                        break;
                    default:
                        throw new EcoInternalErrorException();
                }
            }
            return objAction;
        }

        /// <summary>
        /// Works in a fixed order. The redo snapshot is taken before any write, so it holds the
        /// values from before the undo. States and attributes are restored for every object to
        /// keep, then links for all objects, so a link can point to an object restored in the first
        /// pass. Deletions come last, after every object's links have been handled.
        /// </summary>
        private void DoUndo(ObjectContentList unDoValueSpace, ObjectContentList redoValueSpace)
        {
            SaveOldValues(unDoValueSpace, unDoValueSpace.AllLocators, redoValueSpace);
            foreach (Locator locator in unDoValueSpace.AllLocators)
            {
                ObjectContent undoObjContent = unDoValueSpace.GetEnsuredObjectContent(locator);
                ObjectAction undoAction = GetObjectAction(undoObjContent, locator);
                if (undoAction != ObjectAction.Delete)
                {
                    UnDoObjectAndAttributes(locator, unDoValueSpace.GetObjectContent(locator));
                }
            }
            foreach (Locator locator in unDoValueSpace.AllLocators)
                {
                redoValueSpace.GetEnsuredObjectContent(locator);
                    if (locator != null)
                        UndoLinks(locator, unDoValueSpace.GetObjectContent(locator));
            }
            // Deletes only objects that still exist in the cache and whose record says Delete.
            foreach (Locator locator in unDoValueSpace.AllLocators)
            {
                ObjectContent undoObjContent = unDoValueSpace.GetObjectContent(locator);
                    if ((locator != null) &&
                        (m_Cache.GetExistenceState(locator) == ExistenceState.Existing) &&
                        (GetObjectAction(undoObjContent, locator) == ObjectAction.Delete))
                    {
                        m_Cache.SetExistenceState(locator, ExistenceState.Deleted);
                        // An object the block created was never saved: as a deleted new object, it
                        // becomes Current and is destroyed in the cache. A saved object whose delete
                        // is still to be saved stays Modified, and in the cache.
                        m_Cache.SetPersistenceState(locator, undoObjContent.ExistenceState == ExistenceState.NotCreated ? PersistenceState.Current : undoObjContent.PersistenceState);
                        if (m_Cache.GetPersistenceState(locator) != PersistenceState.Modified)
                            m_Cache.DestroyObject(locator);
                    }
            }
        }
        #endregion

        /// <summary>
        /// Looks up the block, requires that it can move to the top of its list, undoes its content
        /// into a fresh list and only then moves it: removed from fromList and added under the same
        /// name to toList with the fresh list as content. If DoUndo throws, the block stays in
        /// fromList.
        /// </summary>
        private void DoUndoInTransaction(string blockName, UndoBlockList fromList, UndoBlockList toList)
        {
            UndoBlock block = fromList.BlocksByName(blockName);
            if (block == null)
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.CurrentCulture, global::UndoConst.Units.UndoConst.sInvalidBlockName,blockName));
            }
            if (!fromList.CanMoveToTop(fromList.IndexOf(blockName)))
            {
                throw new InvalidOperationException(
                    string.Format(CultureInfo.CurrentCulture, global::UndoConst.Units.UndoConst.sCannotMoveToTop, blockName));
            }
            ObjectContentList newUndo;
            newUndo = new ObjectContentList();
            DoUndo(block.ObjectContentList, newUndo);
            fromList.InternalRemoveBlock(blockName);
            toList.AddBlock(blockName, null).ObjectContentList = newUndo;
        }

        public bool CanRedoBlock(string blockName)
        {
            EnsureActive();
            bool i = RedoBlocks.CanMoveToTop(RedoBlocks.AssertedIndexOf(blockName));
            return i;
        }

        public bool CanUndoBlock(string blockName)
        {
            EnsureActive();
            bool i = UndoBlocks.CanMoveToTop(UndoBlocks.AssertedIndexOf(blockName));
            return i;
        }

        public IUndoBlockList RedoList
        {
            get
            {
                EnsureActive();
                return m_RedoBlocks;
            }
        }

        public IUndoBlockList UndoList
        {
            get
            {
                EnsureActive();
                return m_UndoBlocks;

            }
        }

        /// <summary>
        /// Appends a growing number to the suggested name until neither list uses it. Example: with
        /// Unnamed and Unnamed1 taken, the result is Unnamed2; a free suggestion comes back
        /// unchanged.
        /// </summary>
        public string GetUniqueBlockName(string suggestedName)
        {
            int no = 0;
            string result = suggestedName;
            while (UndoBlocks.IndexOf(result) != -1 || RedoBlocks.IndexOf(result) != -1)
            {
                no++;
                result = string.Format(CultureInfo.InvariantCulture, "{0}{1}", suggestedName, no);
            }
            return result;
        }

        public void StartUndoBlock()
        {
            StartUndoBlock(GetUniqueBlockName(global::UndoConst.Units.UndoConst.sUnnamedBlockName));
        }

        public void ClearAllUndoBlocks()
        {
            EnsureNotInTransaction();
            m_UndoBlocks.Clear();
            m_RedoBlocks.Clear();
        }

        public bool IsInTransaction
        {
            get { return m_TransactionNesting > 0; }
        }

        public int TransactionNesting
        {
            get { return m_TransactionNesting; }
        }

        /// <summary>
        /// Only the outermost call opens the transaction block. The count is raised after
        /// StartUndoBlock, because that method refuses to run while a transaction is open.
        /// </summary>
        public void StartTransaction()
        {
            if (m_TransactionNesting == 0)
            {
                m_UndoBlocks.EnsureNotEmpty();
                m_TransactionAreaName = GetUniqueBlockName("TransactionArea");
                StartUndoBlock(m_TransactionAreaName);
            }
            m_TransactionNesting++;
        }

        /// <summary>
        /// Only the outermost commit acts: it throws if a nested rollback happened, and otherwise
        /// merges the top block into the block below it, or passes it to InternalRemoveBlock2 when
        /// it is the only block. An exception leaves the nesting count unchanged.
        /// </summary>
        public void CommitTransaction()
        {
            if (m_TransactionNesting < 1)
                throw new InvalidOperationException(global::UndoConst.Units.UndoConst.sUnmatchedCallToCommitTransaction);
            if (m_TransactionNesting == 1)
            {
                if (m_TransactionRollbackOnly)
                    throw new InvalidOperationException(global::UndoConst.Units.UndoConst.sCannotCommit_SubtransactionRolledBack);
                UndoBlockList list = m_UndoBlocks;
                if (list.Count > 1)
                    list.InternalMergeBlocks(list[list.Count - 2].Name, list.TopBlock.Name);
                else
                    list.InternalRemoveBlock2(list.TopBlock.Name);
            }
            m_TransactionNesting--;
        }

        public void RollbackTransaction()
        {
            if (m_TransactionNesting < 1)
                throw new InvalidOperationException(global::UndoConst.Units.UndoConst.sUnmatchedCallToRollbackTransaction);
            // A nested rollback only marks the whole transaction to roll back. The outermost
            // rollback undoes the transaction block, drops it from the redo list (as a commit
            // leaves no block of its own) and clears that mark.
            m_TransactionNesting--;
            // The count is lowered before UndoLatest runs, since its EnsureNotInTransaction check
            // would otherwise throw.
            if (m_TransactionNesting == 0)
            {
                UndoLatest();
                m_RedoBlocks.InternalRemoveBlock2(m_TransactionAreaName);
                m_TransactionRollbackOnly = false;
            }
            else
                m_TransactionRollbackOnly = true;
        }

        public void EnsureNotInTransaction()
        {
            if (IsInTransaction)
                throw new InvalidOperationException("Not allowed inside a transaction");
        }


        /// <summary>
        /// Cache release handler: keeps any locator held by a block in either list from being
        /// released. It only ever sets the result to false.
        /// </summary>
        private void DoCanRelease(Locator l, CanReleaseResult res)
        {
            if (m_UndoBlocks.Contains(l))
                res.Result = false;
            else if (m_RedoBlocks.Contains(l))
                res.Result = false;
        }


        /// <summary>
        /// Removes the undo blocks that depend on the updated objects; the redo list is left alone.
        /// </summary>
        public void ObjectsUpdated(object sender, LocatorCollectionEventArgs args)
        {
            m_UndoBlocks.RemoveAllDependentBlocks(args.Locators);
        }

        /// <summary>
        /// Derived features are never stored, attributes always are, and a link end only when it is
        /// a Normal end stored in the object or an inner link.
        /// </summary>
        public static bool StoreInUndo(IStructuralFeature StructuralFeature)
        {
            if (StructuralFeature.IsDerived)
                return false;
            if (StructuralFeature.FeatureType == FeatureType.Attribute)
                return true;
            IAssociationEnd associationEnd = StructuralFeature as IAssociationEnd;
            return (associationEnd.AssociationEndKind == AssociationEndKind.Normal && associationEnd.IsStoredInObject)
                   || associationEnd.AssociationEndKind == AssociationEndKind.InnerLink;
        }


        /// <summary>
        /// Reverses DoActivate: unsubscribes the release handler and drops both lists.
        /// </summary>
        protected override void DoDeactivate()
        {
            m_Cache.CanRelease -= new CanReleaseDelegate(DoCanRelease);
            m_UndoBlocks = null;
            m_RedoBlocks = null;
        }

        /// <summary>
        /// Reads the layout DoSerialize writes; the undo fields are read only when the leading flag
        /// is true, and the block lists must already exist from DoActivate.
        /// </summary>
        protected override void DoDeserialize(Stream source)
        {
            base.DoDeserialize(source);
            BinaryReader reader = new BinaryReader(source);
            if (reader.ReadBoolean())
            {
                m_TransactionNesting = reader.ReadInt32();
                if (m_TransactionNesting > 0)
                {
                    m_TransactionRollbackOnly = reader.ReadBoolean();
                    m_TransactionAreaName = reader.ReadString();
                }
                m_UndoState = (UndoState) reader.ReadInt32();
                m_UndoBlocks.DoDeserialize(source);
                m_RedoBlocks.DoDeserialize(source);
            }
        }

        /// <summary>
        /// Layout: a flag for SerializeUndo, then when it is set the nesting count, the rollback
        /// flag and transaction block name only for a nonzero count, the undo state as an int, and
        /// the undo and redo lists.
        /// </summary>
        protected override void DoSerialize(Stream target, EcoSpaceSerializationConfig config)
        {
            base.DoSerialize(target, config);
            BinaryWriter writer = new BinaryWriter(target);
            writer.Write(config.SerializeUndo);
            if (config.SerializeUndo)
            {
                writer.Write(m_TransactionNesting);
                if (m_TransactionNesting > 0)
                {
                    writer.Write(m_TransactionRollbackOnly);
                    writer.Write(m_TransactionAreaName);
                }
                writer.Write((int) m_UndoState);
                m_UndoBlocks.DoSerialize(target);
                m_RedoBlocks.DoSerialize(target);
            }
        }

        /// <summary>
        /// Both lists start empty on each activation, and the release handler subscribed here is
        /// removed again in DoDeactivate.
        /// </summary>
        protected override void DoActivate()
        {
            EnsurePropertySet(m_ObjectRepresentationProvider, "ObjectRepresentationProvider");
            EnsurePropertySet(m_Cache, "Cache");
            m_UndoBlocks = new UndoBlockList(this);
            m_RedoBlocks = new UndoBlockList(this);
            m_UndoState = UndoState.Normal;
            m_Cache.CanRelease += new CanReleaseDelegate(DoCanRelease);
        }
    }
}
