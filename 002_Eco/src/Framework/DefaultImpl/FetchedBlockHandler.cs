/*
 * Merges data fetched from the database into the object cache, and records conflicts where the
 * fetched data disagrees with what the cache already holds. ApplyDataBlock walks each object's
 * contents. It stores the timestamp and existence state, resets persistent members the block
 * leaves out, and then routes each assigned member by its value's runtime type to the attribute,
 * direct-link or indirect-link appliers. The link appliers pass through InternalApplySinglelink,
 * which writes the link on the end stored in the object and checks the opposite side for
 * agreement. That in turn calls ApplyEmbeddedLink, which writes or compares the cached value.
 * Cache and ChangeHandler are used by every apply method and are checked at activation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Eco.DataRepresentation;
using Eco.Cache;

namespace Eco.Framework.DefaultImpl
{
    /// <summary>
    /// A fetched value reaches a member only while its persistence state is Invalid; a member
    /// already loaded is compared rather than overwritten, and a mismatch goes to ChangeHandler as
    /// a changed member or a link conflict.
    /// </summary>
    public class FetchedBlockHandler : EcoSpacePart, IFetchHandler
    {
        #region Private fields
        private ICache m_Cache = null;
        private IChangeHandler m_ChangeHandler = null;
        #endregion

        #region Intance Methods

        public ICache Cache
        {
            set
            {
                m_Cache = value;
            }
            get
            {
                return m_Cache;
            }
        }

        public IChangeHandler ChangeHandler
        {
            set
            {
                m_ChangeHandler = value;
            }
            get
            {
                return m_ChangeHandler;
            }
        }

        /// <summary>
        /// Two nulls are equal and a single null is unequal; otherwise o1's own Equals decides.
        /// </summary>
        private bool Equal(object o1, object o2)
        {
            if (o1 == null)
                return o2 == null;
            else if (o2 == null)
                return false;
            else
                return o1.Equals(o2);
        }

        /// <summary>
        /// An Invalid member takes the fetched value as both current and fetched value and becomes
        /// Current. A loaded member keeps its values: the fetched value it last got is compared
        /// with the new one, and any difference, say fetched 5 now arriving as 7, is reported as a
        /// changed member rather than applied.
        /// </summary>
        public void ApplyAttributeValue(Locator loc, Eco.UmlRt.IAttribute attribute, object sourceValue)
        {
            PersistenceState pState = Cache.GetMemberPersistenceState(loc, attribute);
            if (pState == PersistenceState.Invalid)
            {
                Cache.SetCurrentAndFetchedValue(loc, attribute, sourceValue);
                Cache.SetMemberPersistenceState(loc, attribute, PersistenceState.Current);
            }
            else
            {
                object oldValue = Cache.GetFetchedValue(loc, attribute);
                if (!object.Equals(oldValue, sourceValue))   // En ändring i den fetchade datan har gjorts i minnet redan
                    // En konflikt uppstår
                    ChangeHandler.AddMemberChanged(loc, attribute);
            }
        }

        /// <summary>
        /// A null id yields a null locator, so a single link whose block value has no id is applied
        /// as no link.
        /// </summary>
        private Locator LocatorForId(ObjectId id)
        {
            if (id == null)
                return null;
            else
                return Cache.GetEnsuredLocatorById(id);
        }

        /// <summary>
        /// Null items are skipped. The locator is ensured, so an id the cache has not seen yet gets
        /// a locator here.
        /// </summary>
        public void ApplyDataBlock(Datablock block)
        {
            foreach (ObjectContents contents in block)
            {
                if (contents != null)
                {
                    ObjectId id = contents.ObjectId;
                    Locator loc = Cache.GetEnsuredLocatorById(id);
                    Eco.UmlRt.IClass umlClass = Cache.GetUmlClass(loc);

                    // -1 means the block carries no timestamp, so the stored one is kept.
                    if (contents.Timestamp != -1)
                        Cache.SetTimestamp(loc, contents.Timestamp);

                    // Objects with local modifications skip the existence state and the reset of
                    // unassigned members; their assigned members are still applied below, where
                    // each applier compares instead of overwriting loaded values.
                    if (Cache.GetPersistenceState(loc) != PersistenceState.Modified)
                        // Fyll i värdena för alla medlemmar först
                    {
                        if (contents.ExistenceState == Eco.DataRepresentation.ExistenceState.Existing)
                        {
                            Cache.SetExistenceState(loc, Eco.Cache.ExistenceState.Existing);
                            // Each persistent member the block does not carry gets the empty value
                            // for its kind: a null single link, an empty id list for a multi link,
                            // or the attribute's initial value. Because these go through the
                            // normal appliers, a loaded member that differs from the empty value
                            // is reported as changed.
                            for (int j = 0; j < umlClass.AllStructuralFeatures.Count; j++)
                            {
                                Eco.UmlRt.IStructuralFeature member = umlClass.AllStructuralFeatures[j];
                                // Members the block assigns are applied below.
                                if (member.Persistent && !contents.IsMemberAssigned(j))
                                {
                                    if (member is Eco.UmlRt.IAssociationEnd)
                                    {
                                        Eco.UmlRt.IAssociationEnd ae = member as Eco.UmlRt.IAssociationEnd;
                                        if (ae.Multiplicity.IsSingle)
                                        {
                                            if (ae.AssociationClass != null)
                                                // Single side of indirect link
                                                ApplyIndirectSinglelinkFromDatablock(new IndirectSingleAssociationEnd(null, null), loc, member as Eco.UmlRt.IAssociationEnd);
                                            else
                                                InternalApplySinglelink(loc, member as Eco.UmlRt.IAssociationEnd, null, -1);
                                        }
                                        else
                                        {
                                            if (ae.AssociationClass != null)
                                                // Multi side of indirect link
                                                ApplyIndirectMultilinkFromDatablock(loc, member as Eco.UmlRt.IAssociationEnd, new IndirectMultiAssociationEnd(new ObjectIdList(), new ObjectIdList()));
                                            else
                                                ApplyDirectMultiLinkFromDatablock(new MultiAssociationEnd(new ObjectIdList()), loc, member as Eco.UmlRt.IAssociationEnd);
                                        }
                                    }
                                    else if (member.Persistent)
                                    ApplyAttributeValue(loc, member as Eco.UmlRt.IAttribute, (member as Eco.UmlRt.IAttribute).InitialValueAsObject);
                                }
                            }
                        }
                        else
                            Cache.SetExistenceState(loc, Eco.Cache.ExistenceState.Deleted);
                    }

                    // Index m is used directly as a position in AllStructuralFeatures, so the
                    // block's member order must match the class's feature order.
                    for (int m = 0; m < contents.MemberCount; m++)
                    {
                        if (contents.IsMemberAssigned(m))
                        {
                            Eco.UmlRt.IStructuralFeature member = umlClass.AllStructuralFeatures[m];
                            if (member.IsDerived)
                                continue;       // Not where we store stuff
                            object val = contents.GetMember(m);
                            // The runtime type of the value picks the applier; anything that is
                            // not one of the four association-end value types is treated as an
                            // attribute value.
                            if (val is MultiAssociationEnd)
                                ApplyDirectMultiLinkFromDatablock((MultiAssociationEnd)val, loc, (Eco.UmlRt.IAssociationEnd)member);
                            else if (val is IndirectMultiAssociationEnd)
                                ApplyIndirectMultilinkFromDatablock(loc, (Eco.UmlRt.IAssociationEnd)member, (IndirectMultiAssociationEnd)val);
                            else if (val is SingleAssociationEnd)
                            {
                                SingleAssociationEnd sae = (SingleAssociationEnd)val;
                                InternalApplySinglelink(loc, (Eco.UmlRt.IAssociationEnd)member, LocatorForId(sae.Id), sae.OrderNo);
                            }
                            else if (val is IndirectSingleAssociationEnd)
                                ApplyIndirectSinglelinkFromDatablock((IndirectSingleAssociationEnd)val, loc, (Eco.UmlRt.IAssociationEnd)member);
                            else
                                ApplyAttributeValue(loc, (Eco.UmlRt.IAttribute)member, val);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns the fetched ids into locators in the same order and hands the list to
        /// ApplyMultilink.
        /// </summary>
        private void ApplyDirectMultiLinkFromDatablock(MultiAssociationEnd sourceValue, Locator loc, Eco.UmlRt.IAssociationEnd assocEnd)
        {
            Eco.UmlRt.IAssociationEnd otherSideEnd = assocEnd.OppositeEnd;
            List<Locator> linkValue = new List<Locator>();

            for (int i = 0; i < sourceValue.List.Count; i++)
            {
                ObjectId objId = sourceValue.List[i];
                    Locator otherLocator = Cache.GetEnsuredLocatorById(objId);
                    linkValue.Add(otherLocator);
            }
            ApplyMultilink(loc, assocEnd, linkValue);
        }

        /// <summary>
        /// Each pair holds the link object in Loc1 and the far object in Loc2. For every pair, the
        /// link object's end pointing here is set to loc and its end pointing away is set to the
        /// far object. With an ordered end the order numbers run 0, 1, 2 in the given sequence; an
        /// unordered end passes -1, which stores no order number.
        /// </summary>
        public void ApplyIndirectMultilink(Locator loc, Eco.UmlRt.IAssociationEnd assocEnd, IEnumerable<LocatorPair> sourceValue)
        {
            int orderNo = -1;
            bool linkedProperly = true;
            Eco.UmlRt.IAssociationEnd aceHere = assocEnd.AssociationClassEndPointingHere;
            Eco.UmlRt.IAssociationEnd aceAway = assocEnd.AssociationClassEndPointingAway;
            bool orderingFromBelow = assocEnd.Ordering == Eco.UmlRt.OrderingKind.Ordered;
            foreach (LocatorPair lp in sourceValue)
            {
                Locator otherLocator = lp.Loc2;
                Locator linkLocator = lp.Loc1;
                if (otherLocator == null || linkLocator == null)
                    throw new Exception("Internal Error, null value in link object");
                if (orderingFromBelow)
                    orderNo++;
                if (!InternalApplySinglelink(linkLocator, aceHere, loc, orderNo))
                    linkedProperly = false;
                InternalApplySinglelink(linkLocator, aceAway, otherLocator, -1);
            }
            // A failed link is reported on loc only if this member had not been loaded yet; either
            // way the member ends up Current.
            if (!linkedProperly && Cache.GetMemberPersistenceState(loc, assocEnd) == PersistenceState.Invalid)
                ChangeHandler.AddMemberChanged(loc, assocEnd);
            Cache.SetMemberPersistenceState(loc, assocEnd, PersistenceState.Current);
        }

        /// <summary>
        /// List1 holds link object ids and List2 the far objects' ids, paired by index, so List2
        /// must have at least as many entries as List1.
        /// </summary>
        private void ApplyIndirectMultilinkFromDatablock(Locator targetLocator, Eco.UmlRt.IAssociationEnd assocEnd,
            IndirectMultiAssociationEnd sourceValue)
        {
            List<LocatorPair> list = new List<LocatorPair>(sourceValue.List1.Count);
            for (int i = 0; i < sourceValue.List1.Count; i++)
            {
                ObjectId linkId = sourceValue.List1[i];
                ObjectId otherId = sourceValue.List2[i];
                if (linkId == null || otherId == null)
                    throw new Exception("Internal Error, null value in link object");
                Locator otherLocator = Cache.GetEnsuredLocatorById(otherId);
                Locator linkLocator = Cache.GetEnsuredLocatorById(linkId);
                list.Add(new LocatorPair(linkLocator, otherLocator));
            }
            ApplyIndirectMultilink(targetLocator, assocEnd, list);
        }


        /// <summary>
        /// A null pair means the fetched data has no link; the member is then only marked Current,
        /// and nothing is written to any link object.
        /// </summary>
        public void ApplyIndirectSinglelink(Locator loc, Eco.UmlRt.IAssociationEnd assocEnd, LocatorPair sourceValue)
        {
            if (sourceValue != null)
            {
                Eco.UmlRt.IAssociationEnd aceHere = assocEnd.AssociationClassEndPointingHere;
                Eco.UmlRt.IAssociationEnd aceAway = assocEnd.AssociationClassEndPointingAway;
                Locator otherLocator = sourceValue.Loc2;
                Locator linkLocator = sourceValue.Loc1;
                bool linkedProperly = InternalApplySinglelink(linkLocator, aceHere, loc, -1);
                InternalApplySinglelink(linkLocator, aceAway, otherLocator, -1);
                if (!linkedProperly && Cache.GetMemberPersistenceState(loc, assocEnd) == PersistenceState.Invalid)
                    ChangeHandler.AddMemberChanged(loc, assocEnd);
            }
            Cache.SetMemberPersistenceState(loc, assocEnd, PersistenceState.Current);
        }

        /// <summary>
        /// Id1 names the link object and Id2 the far object; when Id1 is null no pair is built and
        /// Id2 is not read.
        /// </summary>
        private void ApplyIndirectSinglelinkFromDatablock(IndirectSingleAssociationEnd sourceValue, Locator loc, 
            Eco.UmlRt.IAssociationEnd assocEnd)
        {
            LocatorPair locatorPair = null;
            if (sourceValue.Id1 != null)
            {
                locatorPair = new LocatorPair(Cache.GetEnsuredLocatorById(sourceValue.Id1), Cache.GetEnsuredLocatorById(sourceValue.Id2));
            }
            ApplyIndirectSinglelink(loc, assocEnd, locatorPair);
        }

        /// <summary>
        /// Starts from the fetched list the cache holds for this end and removes each locator that
        /// arrives in sourceValue, pointing that locator's opposite end back at loc. What is left
        /// was linked before but is missing now. For example, with fetched {A, B} and source {B,
        /// C}, B and C are linked, A remains, and A's opposite end is reported as changed.
        /// </summary>
        public void ApplyMultilink(Locator loc, Eco.UmlRt.IAssociationEnd assocEnd, IEnumerable<Locator> sourceValue)
        {
            Eco.UmlRt.IAssociationEnd otherEnd = assocEnd.OppositeEnd;
            bool orderingFromBelow = assocEnd.Ordering == Eco.UmlRt.OrderingKind.Ordered;
            int orderNo = -1;
            Dictionary<Locator, Locator> distinctLocatorsInLink = new Dictionary<Locator, Locator>();
            foreach (Locator otherLoc in (IEnumerable)Cache.GetFetchedValue(loc, assocEnd))
            {
                distinctLocatorsInLink[otherLoc] = otherLoc;
            }
            bool linkedProperly = true;
            foreach (Locator otherLoc in sourceValue)
            {
                if (orderingFromBelow)
                    orderNo++;

                if (!InternalApplySinglelink(otherLoc, otherEnd, loc, orderNo))
                    linkedProperly = false;

                distinctLocatorsInLink.Remove(otherLoc);  // Not treated as a source object to check against
            }
            foreach (Locator loc2 in distinctLocatorsInLink.Keys)
            {
                Locator existingLocator = loc2;
                // There was an existing link that was not in the fetched list
                // Has to be treated as an update on this member
                ChangeHandler.AddMemberChanged(existingLocator, assocEnd.OppositeEnd);
            }
            if (!linkedProperly && Cache.GetMemberPersistenceState(loc, assocEnd) == PersistenceState.Invalid)
                ChangeHandler.AddMemberChanged(loc, assocEnd);
            Cache.SetMemberPersistenceState(loc, assocEnd, PersistenceState.Current);
        }

        /// <summary>
        /// Writes or checks the link held in the object itself and returns false on a mismatch.
        /// When Invalid, the value becomes current and fetched, the order number is stored unless
        /// it is -1, and the member becomes Current. When Modified, the value is compared with the
        /// fetched one, since the current value holds the local edit; when Current, it is compared
        /// with the current value. Locators are compared as object references, and any other state
        /// returns true unchanged.
        /// </summary>
        private bool ApplyEmbeddedLink(Locator loc, Eco.UmlRt.IAssociationEnd assocEnd, Locator value, int orderNo)
        {
            PersistenceState pState = Cache.GetMemberPersistenceState(loc, assocEnd);
            if (pState == PersistenceState.Invalid)
            {
                Cache.SetCurrentAndFetchedValue(loc, assocEnd, value);
                if (orderNo != -1)
                {
                    Cache.SetCurrentAndFetchedOrderNo(loc, assocEnd, orderNo);
                }
                Cache.SetMemberPersistenceState(loc, assocEnd, PersistenceState.Current);
            }
            else
            {
                if (pState == PersistenceState.Modified)  // Client has been changed
                {
                    if (Cache.GetFetchedValue(loc, assocEnd) != value)
                    {
                        ChangeHandler.AddMemberChanged(loc, assocEnd);
                        return false;
                    }
                }
                else if (pState == PersistenceState.Current)
                {
                    if (Cache.GetCurrentValue(loc, assocEnd) != value)
                    {
                        ChangeHandler.AddMemberChanged(loc, assocEnd);
                        return false;
                    }
                }
            }
            return true;
        }



        public void ApplySinglelink(Locator loc, Eco.UmlRt.IAssociationEnd assocEnd, Locator sourceValue, int orderNo)
        {
            InternalApplySinglelink(loc, assocEnd, sourceValue, orderNo);
        }

        /// <summary>
        /// Returns false when the fetched link conflicts with what the cache already holds.
        /// </summary>
        private bool InternalApplySinglelink(Locator loc, Eco.UmlRt.IAssociationEnd assocEnd, Locator sourceValue, int orderNo)
        {
            bool linkedProperly;
            Locator otherLocator= sourceValue;
            Eco.UmlRt.IAssociationEnd otherEnd= assocEnd.OppositeEnd;
            // Only the end stored in the object holds the link; the else branch turns the call
            // around so the link is applied from that end.
            if (assocEnd.IsStoredInObject)
            {
                // An old version's link to an object of another version (the current one, whose
                // class is not versioned) is no part of that object's loaded links.
                if (otherLocator != null && Cache.GetIdByLocator(otherLocator).Timestamp == Cache.GetIdByLocator(loc).Timestamp)
                {
                    PersistenceState pState = Cache.GetMemberPersistenceState(otherLocator, otherEnd);
                    if (pState != PersistenceState.Invalid) // Konflikt 1 kan inträffa
                    {
                        // A loaded opposite member must already point back at loc, a single end by
                        // holding loc and a multi end by listing it. If it does not, the conflict
                        // is recorded and the far object's end is marked changed; for a single
                        // end, the object it pointed at before is marked changed too. otherLocator
                        // is then nulled, so a null link is stored here.
                        object fetchValue = Cache.GetFetchedValue(otherLocator, otherEnd);
                        if (otherEnd.Multiplicity.IsSingle)
                        {
                            if (fetchValue != loc)   // en ändring i koppling har gjorts i minnet redan
                            {
                                ChangeHandler.AddLinkConflict(loc, assocEnd, otherLocator);
                                ChangeHandler.AddMemberChanged(otherLocator, otherEnd);
                                if (fetchValue != null)
                                    ChangeHandler.AddMemberChanged((Locator)fetchValue, assocEnd);
                                otherLocator = null;
                            }
                        }
                        else
                        {
                            if (!((IList)fetchValue).Contains(loc))
                            {
                                ChangeHandler.AddLinkConflict(loc, assocEnd, otherLocator);
                                ChangeHandler.AddMemberChanged(otherLocator, otherEnd);
                                otherLocator = null;
                            }
                        }
                    }
                    // With no conflict and this member not yet loaded, a single opposite end is
                    // marked Current, since this link also defines its value.
                    if (otherLocator != null)
                    {
                        if (otherEnd.Multiplicity.IsSingle &&
                            Cache.GetMemberPersistenceState(loc, assocEnd) == PersistenceState.Invalid)
                        {
                            Cache.SetMemberPersistenceState(otherLocator, otherEnd, PersistenceState.Current);
                        }
                    }
                }

                // otherLocator may have been nulled above.
                linkedProperly = ApplyEmbeddedLink(loc, assocEnd, otherLocator, orderNo);
            }
            else   // Other end (IsStoredInObject==true) is responsible for this link
            {
                Debug.Assert(assocEnd.OppositeEnd.IsStoredInObject);
                Debug.Assert(assocEnd.OppositeEnd.Multiplicity.IsSingle);
                // The assertions require the opposite end to be single and stored, so this call
                // lands in the first branch; the order number is not passed on.
                if (otherLocator != null)
                    linkedProperly = InternalApplySinglelink(otherLocator, otherEnd, loc, -1);
                else
                {
                    // The fetched data has no target here, so a link fetched earlier is now gone,
                    // and this is reported as a conflict on both sides.
                    Locator current = (Locator)Cache.GetFetchedValue(loc, assocEnd);
                    if (current != null)
                    {
                        ChangeHandler.AddLinkConflict(loc, assocEnd, current);
                        ChangeHandler.AddMemberChanged(current, otherEnd);
                        linkedProperly = false;
                    }
                    else 
                        linkedProperly = true;
                }
                Cache.SetMemberPersistenceState(loc, assocEnd, PersistenceState.Current);
            }
            return linkedProperly;
        }



        /// <summary>
        /// EnsurePropertySet checks both properties at activation, since the apply methods depend
        /// on them.
        /// </summary>
        protected override void DoActivate()
        {
            EnsurePropertySet(Cache, "Cache");
            EnsurePropertySet(ChangeHandler, "ChangeHandler");
        }


        #endregion

    }
}
