/*
 * Edits a many-valued association end whose links are stored as a single reference on each
 * associated object. Add, Insert, Remove, RemoveAt, Clear and SetItem change membership by writing
 * the associated object's OppositeEnd in the cache, not by writing this end's list. Before an edit
 * changes anything, it checks read-only on this end and on the affected opposite object. After the
 * change, it calls EndModify on the opposite end and then on this end. Insert and SetItem then
 * build the wanted order and pass it to Reorder. Only Clear wraps its work in an undo transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Eco.Cache;
using Eco.UmlRt;
using Eco.Handles;

namespace Eco.Framework.Impl.Frontside
{
    public class DirectMultiFrontsidePolicy : MultAssociationEndFrontsidePolicy
    {
        public DirectMultiFrontsidePolicy(IAssociationEnd assocEnd, ClassFrontsidePolicy owner) : base(assocEnd, owner)
        {

        }

        /// <summary>
        /// Returns the object's index in this end's list after linking. Adding an object that
        /// already points here changes nothing and only returns its current index.
        /// </summary>
        public override int Add(Locator locator, object value)
        {
            // Null is rejected here, while Remove ignores it.
            if (value == null)
                throw new ArgumentNullException("value",
                    HandlesStringRes.TriedToAddNullToMultilink(AssociationEnd.Owner.Name, AssociationEnd.Name));

            Locator objectLocator = FrontsideUtils.GetLocatorFromFrontendObject(value);
            ICache cache = GetCache();
            FrontsideUtils.EnsureLocatorsCanBeLinked(locator, objectLocator, cache);

            EnsureContentsCurrent(locator);
            
            // Hämta det som finns i cachet och se om det är samma som skall läggas in.
            if (!Object.Equals(locator, cache.GetCurrentValue(objectLocator, this.OppositeEnd)) ) 
            {
                // Read-only checks run only when a link is really made, so re-adding a linked
                // object to a read-only end does not throw.
                if (GetIsReadOnly(locator))
                    ThrowException("MultiLink.Add");

                if (GetOppositeEndPolicy().GetIsReadOnly(objectLocator))
                    ThrowException("MultiLink.Add");

                // The link is made from the opposite side: setting the object's single opposite
                // end to locator replaces any earlier owner it pointed to and makes it part of
                // this end's list.
                cache.SetCurrentValue(objectLocator, this.OppositeEnd, locator);

                GetOppositeEndPolicy().EndModify(objectLocator);
                EndModify(locator);
            }

            // Read after the write, so a newly linked object is found at whatever position the
            // cache gave it.
            return GetEnsuredCurrentList(locator).IndexOf(objectLocator);
        }

        public override void Clear(Locator locator)
        {
            MemberFrontsidePolicy oppositePolicy = GetOppositeEndPolicy();
            ICache cache = GetCache();

            EnsureContentsCurrent(locator);

            // If a read-only opposite object is met partway through, the rollback below undoes the
            // unlinks already done.
            Owner.Owner.UndoService.StartTransaction();

            try
            {
                if (GetIsReadOnly(locator))
                    ThrowException("Clear");

                IList currentContents = (IList) cache.GetCurrentValue(locator, this.Feature);
                // Nothing in the loop removes from currentContents. The loop ends only because
                // nulling an opposite end drops that object from this same list in the cache.
                // Items go from the end, e.g. [A,B,C] unlinks C, then B, then A.
                while (currentContents.Count > 0)
                {
                    int index = currentContents.Count - 1;
                    Locator opposite = (Locator)currentContents[index];

                    if (oppositePolicy.GetIsReadOnly(opposite))
                    {
                        ThrowException("Clear");
                    }

                    cache.SetCurrentValue(opposite, this.OppositeEnd, null);

                    oppositePolicy.EndModify(opposite);
                }

                EndModify(locator);
                Owner.Owner.UndoService.CommitTransaction();
            }
            catch(Exception)
            {
                Owner.Owner.UndoService.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// The index counts positions in the list with the inserted object left out, so moving an
        /// existing object and adding a new one use the same rule.
        /// </summary>
        public override void Insert(Locator locator, int index, object value)
        {
            if (value == null)
                throw new ArgumentNullException("value", HandlesStringRes.TriedToInsertNullIntoMultilink
                    (AssociationEnd.Owner.Name, AssociationEnd.Name));

            Locator objectLocator = FrontsideUtils.GetLocatorFromFrontendObject(value);
            ICache cache = GetCache();
            FrontsideUtils.EnsureLocatorsCanBeLinked(locator, objectLocator, cache);

            MemberFrontsidePolicy oppositePolicy = GetOppositeEndPolicy();

            EnsureContentsCurrent(locator);

            if (!Object.Equals(locator, cache.GetCurrentValue(objectLocator, this.OppositeEnd))) {
                if(GetIsReadOnly(locator))
                    ThrowException("Insert");

                if (oppositePolicy.GetIsReadOnly(objectLocator))
                    ThrowException("Insert");

                cache.SetCurrentValue(objectLocator, this.OppositeEnd, locator);

                oppositePolicy.EndModify(objectLocator);
                EndModify(locator);
            }
            
            // Read after linking, so a new object is already in the list. It is filtered out and
            // put back at index, e.g. [A,B,C] with Insert(0, C) gives [A,B] and then [C,A,B].
            IList currentContents = (IList)cache.GetCurrentValue(locator, this.Feature);
            IList<Locator> currentContentsTemp = new List<Locator>(currentContents.Count);
            foreach (Locator currentContent in currentContents)
                if (currentContent != objectLocator)
                    currentContentsTemp.Add(currentContent);
            currentContentsTemp.Insert(index, objectLocator);

            Reorder(currentContentsTemp, oppositePolicy);
        }

        /// <summary>
        /// Null, and any object whose opposite end does not point at locator, are ignored without
        /// error.
        /// </summary>
        public override void Remove(Locator locator, object value)
        {
            if (value == null)
                return;

            Locator objectLocator = FrontsideUtils.GetLocatorFromFrontendObject(value);
            MemberFrontsidePolicy oppositePolicy = GetOppositeEndPolicy();
            ICache cache = GetCache();

            EnsureContentsCurrent(locator);

            if (Object.Equals(locator, cache.GetCurrentValue(objectLocator, this.OppositeEnd)))
            {
                if(GetIsReadOnly(locator))
                    ThrowException("Remove");

                if (oppositePolicy.GetIsReadOnly(objectLocator))
                    ThrowException("Remove");

                cache.SetCurrentValue(objectLocator, this.OppositeEnd, null);

                oppositePolicy.EndModify(objectLocator);
                EndModify(locator);
            }
        }

        public override void RemoveAt(Locator locator, int index)
        {
            MemberFrontsidePolicy oppositePolicy = GetOppositeEndPolicy();
            ICache cache = GetCache();

            // The object is found before any check, so an index out of range fails before anything
            // changes.
            Locator opposite = (Locator)GetEnsuredCurrentList(locator)[index];

            if (GetIsReadOnly(locator))
                ThrowException("RemoveAt");

            // A read-only opposite object blocks the unlink unless locator is on the cache's
            // DeleteStack, which lets a deletion detach such partners.
            if (oppositePolicy.GetIsReadOnly(opposite) && !cache.DeleteStack.Contains(locator))
                ThrowException("RemoveAt");

            cache.SetCurrentValue(opposite, this.OppositeEnd, null);

            oppositePolicy.EndModify(opposite);
            EndModify(locator);
        }

        public override void SetItem(Locator locator, int index, object value)
        {
            if (value == null)
                throw new ArgumentNullException("value", HandlesStringRes.TriedToInsertNullIntoMultilink
                    (AssociationEnd.Owner.Name, AssociationEnd.Name));

            Locator objectLocator = FrontsideUtils.GetLocatorFromFrontendObject(value);
            ICache cache = GetCache();
            FrontsideUtils.EnsureLocatorsCanBeLinked(locator, objectLocator, cache);

            MemberFrontsidePolicy oppositePolicy = GetOppositeEndPolicy();

            IList currentContents = GetEnsuredCurrentList(locator);
            
            Locator oldobject = (Locator)currentContents[index];
            // Setting the object that is already at index returns before any read-only check.
            if (oldobject == objectLocator)
                return;

            if (GetIsReadOnly(locator))
                ThrowException("SetItem");

            if (oppositePolicy.GetIsReadOnly(oldobject))
                ThrowException("GetIsReadOnly");

            // Ta bort gamla länken och ange den nya länken.
            cache.SetCurrentValue(oldobject, this.OppositeEnd, null);
            oppositePolicy.EndModify(oldobject);

            // A new object that already points here is not relinked, only moved to index below.
            if (!Object.Equals(locator, cache.GetCurrentValue(objectLocator, this.OppositeEnd)))
            {
                if (oppositePolicy.GetIsReadOnly(objectLocator))
                    ThrowException("SetItem");
                cache.SetCurrentValue(objectLocator, this.OppositeEnd, locator);

                oppositePolicy.EndModify(objectLocator);
            }
            
            EndModify(locator);

            // Rebuilt from the contents after the old object left and the new one joined. If
            // contents [A,C] became [A,C,D], index 1 gives [A,C] and then [A,D,C].
            IList correctCurrentContents = (IList)cache.GetCurrentValue(locator, this.Feature); // Don't merge this with the above IList type.
            IList<Locator> currentContentsTemp = new List<Locator>(correctCurrentContents.Count);
            foreach (Locator currentContent in correctCurrentContents)
                if (currentContent != objectLocator)
                    currentContentsTemp.Add(currentContent);
            currentContentsTemp.Insert(index, objectLocator);

            Reorder(currentContentsTemp, oppositePolicy);
        }
    }
}
