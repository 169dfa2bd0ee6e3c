/*
 * Edits a many-valued association end whose links are objects of an association class, each
 * joining locator to one opposite object. This end's list of objects and the list of link objects
 * read through EndPointingToAssociationClass share indices, so entry i of one belongs to entry i
 * of the other. Add and Insert create a link object through the association class policy. Remove,
 * RemoveAt, Clear and SetItem delete link objects and rely on the cache to drop the matching
 * entries from both lists. Ordering is applied to the link objects through the policy of the
 * association class end that points back here. When the opposite end is single-valued, its current
 * value is set to null before a new link is made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Eco.Cache;
using Eco.UmlRt;
using Eco.Handles;

namespace Eco.Framework.Impl.Frontside
{
    public abstract class IndirectMultiFrontsidePolicy : MultAssociationEndFrontsidePolicy
    {
        /// <summary>
        /// The five values below are set only in the constructor, from assocEnd, and are only read
        /// afterwards.
        /// </summary>
        private IAssociationEnd endPointingToAssociationClassField;
        private IAssociationEnd associationClassEndPointingHereField;
        private IAssociationEnd associationClassEndPointingAwayField;
        private IClass associationClassField;
        /// <summary>
        /// Holds the same end as associationClassEndPointingHereField.
        /// </summary>
        private IAssociationEnd endPointingHereField;

        protected IAssociationEnd EndPointingToAssociationClass
        {
            get { return this.endPointingToAssociationClassField; }
            private set { this.endPointingToAssociationClassField = value; }
        }

        protected IAssociationEnd AssociationClassEndPointingHere
        {
            get { return this.associationClassEndPointingHereField; }
            private set { this.associationClassEndPointingHereField = value; }
        }

        protected IAssociationEnd AssociationClassEndPointingAway
        {
            get { return this.associationClassEndPointingAwayField; }
            private set { this.associationClassEndPointingAwayField = value; }
        }

        protected IClass AssociationClass
        {
            get { return this.associationClassField; }
            private set { this.associationClassField = value; }
        }

        protected IAssociationEnd EndPointingHere
        {
            get { return this.endPointingHereField; }
            private set { this.endPointingHereField = value; }
        }


        /// <summary>
        /// Adding an object that is already in the list creates no second link object and returns
        /// its existing index.
        /// </summary>
        public override int Add(Locator locator, object value)
        {
            if (value == null)
                throw new ArgumentNullException("value",
                    HandlesStringRes.TriedToAddNullToMultilink(AssociationEnd.Owner.Name, AssociationEnd.Name));

            Locator oppositeLocator = FrontsideUtils.GetLocatorFromFrontendObject(value);
            ICache cache = GetCache();
            FrontsideUtils.EnsureLocatorsCanBeLinked(locator, oppositeLocator, cache);

            MemberFrontsidePolicy oppositePolicy = GetOppositeEndPolicy();

            EnsureContentsCurrent(locator);
            
            IList currentContents = (IList)cache.GetCurrentValue(locator, this.Feature);
            if (!currentContents.Contains(oppositeLocator))
            {
                if (GetIsReadOnly(locator))
                    ThrowException("Add");

                // A single-valued opposite end is set to null first, so the object gives up any
                // link it held before it gets the new link object.
                if (oppositePolicy is SingleAssociationEndFrontsidePolicy)
                    oppositePolicy.ApplyMemberValue(oppositeLocator, null, false);

                if (oppositePolicy.GetIsReadOnly(oppositeLocator))
                    ThrowException("Add");

                // The new link object joins locator through AssociationClassEndPointingHere and
                // the added object through AssociationClassEndPointingAway.
                GetAssociationClassPolicy().CreateNewLinkObject(locator, AssociationClassEndPointingHere,
                                                                oppositeLocator, AssociationClassEndPointingAway);

                oppositePolicy.EndModify(oppositeLocator);
                EndModify(locator);
            }

            // currentContents was read before the link object was made, so the index is found only
            // because the cache keeps that same list current.
            return currentContents.IndexOf(oppositeLocator);
        }

        public override void Clear(Locator locator)
        {
            MemberFrontsidePolicy oppositePolicy = GetOppositeEndPolicy();
            ICache cache = GetCache();

            EnsureContentsCurrent(locator);

            // If a read-only opposite object is met partway through, the rollback below undoes the
            // link object deletions already done.
            Owner.Owner.UndoService.StartTransaction();

            try
            {
                if (GetIsReadOnly(locator))
                    ThrowException("Clear");

                IList currentContents = (IList)cache.GetCurrentValue(locator, this.Feature);
                IList linkObjects = (IList)cache.GetCurrentValue(locator, EndPointingToAssociationClass);
                // linkObjects[index] is the link to currentContents[index]. Deleting it must
                // shrink both lists in the cache, or the loop would not end. Removal runs from the
                // last index down.
                while (currentContents.Count > 0)
                {
                    int index = currentContents.Count-1;
                    Locator linkObj = (Locator)linkObjects[index];
                    Locator opposite = (Locator)currentContents[index];

                    if (oppositePolicy.GetIsReadOnly(opposite) )
                        ThrowException("Clear");

                    // Link objects are deleted through DefaultFrontsideLocator, so a locator of
                    // another type fails this cast.
                    DefaultFrontsideLocator castedLinkObj = (DefaultFrontsideLocator)linkObj;
                    castedLinkObj.Delete();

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
        /// Reads the association class structure once. AssociationClass is the class that owns the
        /// end pointing here.
        /// </summary>
        public IndirectMultiFrontsidePolicy(IAssociationEnd assocEnd, ClassFrontsidePolicy owner) : base(assocEnd, owner)
        {
            EndPointingToAssociationClass = assocEnd.EndPointingToAssociationClass;
            AssociationClassEndPointingHere = AssociationEnd.AssociationClassEndPointingHere;
            AssociationClassEndPointingAway = AssociationEnd.AssociationClassEndPointingAway;
            AssociationClass = (IClass)AssociationClassEndPointingHere.Owner;
            EndPointingHere = AssociationClassEndPointingHere;
        }

        protected ClassFrontsidePolicy GetAssociationClassPolicy()
        {
            return Owner.Owner.GetClassPolicy(AssociationClass);
        }

        /// <summary>
        /// Insert and SetItem use this policy to reorder link objects, whereas RemoveAt and the
        /// other edits mark the opposite end's policy.
        /// </summary>
        protected MemberFrontsidePolicy GetEndPointingHerePolicy()
        {
            return GetAssociationClassPolicy().GetMemberPolicy(EndPointingHere.IndexInAllStructuralFeatures);
        }


        /// <summary>
        /// A new object gets a link object, while an object already present keeps its link object.
        /// In both cases that link object is then moved to index.
        /// </summary>
        public override void Insert(Locator locator, int index, object value)
        {
            if (value == null)
                throw new ArgumentNullException("value", HandlesStringRes.TriedToInsertNullIntoMultilink
                    (AssociationEnd.Owner.Name, AssociationEnd.Name));

            Locator oppositeLocator = FrontsideUtils.GetLocatorFromFrontendObject(value);
            ICache cache = GetCache();
            FrontsideUtils.EnsureLocatorsCanBeLinked(locator, oppositeLocator, cache);

            MemberFrontsidePolicy oppositePolicy = GetOppositeEndPolicy();
            ClassFrontsidePolicy linkObjPolicy = GetAssociationClassPolicy();
            

            EnsureContentsCurrent(locator);

            Locator linkObject;
            IList currentContents = (IList)cache.GetCurrentValue(locator, this.Feature);
            IList linkObjects = (IList)cache.GetCurrentValue(locator, EndPointingToAssociationClass);

            if (!currentContents.Contains(oppositeLocator))
            {
                if (GetIsReadOnly(locator))
                {
                    ThrowException("Insert");
                }

                if (oppositePolicy is SingleAssociationEndFrontsidePolicy)
                {
                    oppositePolicy.ApplyMemberValue(oppositeLocator, null, false);
                }
                
                if (oppositePolicy.GetIsReadOnly(oppositeLocator))
                {
                    ThrowException("Insert");
                }

                linkObject = linkObjPolicy.CreateNewLinkObject(locator, AssociationClassEndPointingHere,
                                                               oppositeLocator, AssociationClassEndPointingAway);


                oppositePolicy.EndModify(oppositeLocator);
                EndModify(locator);
            }
            else
            {
                // The existing link object sits at the same index in the parallel list as the
                // object.
                linkObject = (Locator)linkObjects[currentContents.IndexOf(oppositeLocator)];
            }

            MemberFrontsidePolicy pointingHerePolicy = GetEndPointingHerePolicy();
            // The order is set on link objects, not on the associated objects. Links [L1,L2,L3]
            // with L3 moved to 0 give [L1,L2] and then [L3,L1,L2].
            IList<Locator> linkObjectsTemp = new List<Locator>(linkObjects.Count);
            foreach (Locator linkObjectTemp in linkObjects)
                if (linkObjectTemp != linkObject)
                    linkObjectsTemp.Add(linkObjectTemp);
            linkObjectsTemp.Insert(index, linkObject);

            Reorder(linkObjectsTemp, pointingHerePolicy);
        }

        /// <summary>
        /// Null, and any object not in the list, are ignored without error.
        /// </summary>
        public override void Remove(Locator locator, object value)
        {
            if (value == null)
                return;

            Locator oppositeLocator = FrontsideUtils.GetLocatorFromFrontendObject(value);
            MemberFrontsidePolicy oppositePolicy = GetOppositeEndPolicy();
            ICache cache = GetCache();

            EnsureContentsCurrent(locator);

            IList currentContents = (IList)cache.GetCurrentValue(locator, this.Feature);
            int index = currentContents.IndexOf(oppositeLocator);
            if (index == -1)
                return;

            IList linkObjects = (IList)cache.GetCurrentValue(locator, EndPointingToAssociationClass);
            // The link object is taken from the same index as the object in the contents list.
            Locator linkObj = (Locator)linkObjects[index];
            
            if (GetIsReadOnly(locator))
                ThrowException("Remove");

            if (oppositePolicy.GetIsReadOnly(oppositeLocator))
                ThrowException("Remove");

            DefaultFrontsideLocator castedLinkObj = (DefaultFrontsideLocator)linkObj;
            castedLinkObj.Delete();
            
            oppositePolicy.EndModify(oppositeLocator);
            EndModify(locator);
        }

        public override void RemoveAt(Locator locator, int index)
        {
            MemberFrontsidePolicy oppositePolicy = GetOppositeEndPolicy();
            ICache cache = GetCache();

            // Contents are made current before indexing, so both parallel lists are read in step.
            EnsureContentsCurrent(locator);

            IList currentContents = (IList) cache.GetCurrentValue(locator, this.Feature);
            Locator opposite = (Locator)currentContents[index];

            IList linkObjects = (IList)cache.GetCurrentValue(locator, EndPointingToAssociationClass);
            Locator linkObj = (Locator)linkObjects[index];

            if (GetIsReadOnly(locator))
                ThrowException("RemoveAt");

            // A read-only opposite object blocks removal unless locator is on the cache's
            // DeleteStack, which lets a deletion remove the link objects of such partners.
            if (oppositePolicy.GetIsReadOnly(opposite) && !cache.DeleteStack.Contains(locator))
                ThrowException("RemoveAt");

            DefaultFrontsideLocator castedLinkObj = (DefaultFrontsideLocator)linkObj;
            castedLinkObj.Delete();


            oppositePolicy.EndModify(opposite);
            EndModify(locator);
        }

        /// <summary>
        /// Replaces the object at index. Setting the same object does nothing; otherwise this end
        /// and the old and new objects' ends are checked for read-only, as in the other edits.
        /// </summary>
        public override void SetItem(Locator locator, int index, object value)
        {
            if (value == null)
                throw new ArgumentNullException("value", HandlesStringRes.TriedToInsertNullIntoMultilink
                    (AssociationEnd.Owner.Name, AssociationEnd.Name));

            Locator oppositeLocator = FrontsideUtils.GetLocatorFromFrontendObject(value);
            ICache cache = GetCache();
            FrontsideUtils.EnsureLocatorsCanBeLinked(locator, oppositeLocator, cache);

            MemberFrontsidePolicy oppositePolicy = GetOppositeEndPolicy();
            ClassFrontsidePolicy linkObjPolicy = GetAssociationClassPolicy();

            EnsureContentsCurrent(locator);

            IList contents = (IList)cache.GetCurrentValue(locator, this.Feature);
            IList links = (IList)cache.GetCurrentValue(locator, this.EndPointingToAssociationClass);
            Locator oldOpposite = (Locator)contents[index];
            Locator oldlink = (Locator)links[index];

            // Setting the object that is already at index does nothing, not even a read-only
            // check.
            if (oppositeLocator != oldOpposite)
            {
                if (GetIsReadOnly(locator))
                {
                    ThrowException("SetItem");
                }

                if (oppositePolicy.GetIsReadOnly(oldOpposite))
                {
                    ThrowException("SetItem");
                }

                if (oppositePolicy is SingleAssociationEndFrontsidePolicy)
                {
                    oppositePolicy.ApplyMemberValue(oppositeLocator, null, false);
                }

                // As in Insert, the new object is checked only when it gets a new link object.
                if (!contents.Contains(oppositeLocator) && oppositePolicy.GetIsReadOnly(oppositeLocator))
                {
                    ThrowException("SetItem");
                }

                DefaultFrontsideLocator linkObjFront = (DefaultFrontsideLocator)oldlink;
                // The old link object is deleted before the new one is found or created, so the
                // index computed below comes from the list after that deletion.
                linkObjFront.Delete();

                Locator linkObject;

                if (!contents.Contains(oppositeLocator))
                {
                    linkObject = linkObjPolicy.CreateNewLinkObject(locator, AssociationClassEndPointingHere,
                                                                   oppositeLocator, AssociationClassEndPointingAway);
                }
                else
                {
                    // A new object that is already elsewhere in the list reuses its link object,
                    // so the list ends up one entry shorter.
                    linkObject = (Locator)links[contents.IndexOf(oppositeLocator)];
                }

                // The old object, the new object and this end are all marked modified, in that
                // order.
                oppositePolicy.EndModify(oldOpposite);
                oppositePolicy.EndModify(oppositeLocator);
                EndModify(locator);

                MemberFrontsidePolicy pointingHerePolicy = GetEndPointingHerePolicy();
                // For links [L1,L2,L3] where L3's object is set at index 0: L1 is deleted leaving
                // [L2,L3], L3 is reused, filtering gives [L2], and the final order is [L3,L2].
                IList<Locator> linkObjectsTemp = new List<Locator>(links.Count);
                foreach (Locator linkObjectTemp in links)
                    if (linkObjectTemp != linkObject)
                        linkObjectsTemp.Add(linkObjectTemp);
                linkObjectsTemp.Insert(index, linkObject);

                Reorder(linkObjectsTemp, pointingHerePolicy);
            }
        }
    }

    /// <summary>
    /// A sealed variant with no overrides: every edit runs the inherited link-object code.
    /// </summary>
    public sealed class IndirectMultiSingleFrontsidePolicy : IndirectMultiFrontsidePolicy
    {
        public IndirectMultiSingleFrontsidePolicy(IAssociationEnd assocEnd, ClassFrontsidePolicy owner) : base(assocEnd, owner)
        {
            
        }
    }
}
