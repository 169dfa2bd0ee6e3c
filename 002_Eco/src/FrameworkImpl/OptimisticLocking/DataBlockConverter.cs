/*
 * Converts a member's fetched cache value into the datablock form that optimistic locking compares
 * against. Attributes are returned unchanged. Single association ends become a
 * SingleAssociationEnd or an IndirectSingleAssociationEnd holding object ids, and multi ends
 * become id lists. Every locator is turned into an id through the cache, and IdForLocator turns a
 * null locator into a null id.
 */
using System.Collections;

using Eco.Cache;
using Eco.DataRepresentation;
using Eco.Framework;
using Eco.UmlRt;


namespace Eco.FrameworkImpl.OptimisticLocking {
	internal static class DataBlockConverter {
		/// <summary>
		/// An end counts as direct when it is an inner link, when it points to a link object, or
		/// when no association class end points back here. Only non-direct ends take the extra hop
		/// through EndPointingToAssociationClass below.
		/// </summary>
		private static bool IsDirect(IAssociationEnd associationEnd) {
			if (associationEnd.AssociationEndKind == AssociationEndKind.InnerLink)
			return true;
			else
			if (associationEnd.AssociationEndKind == AssociationEndKind.ToLinkObject)
			return true;
			else
			return associationEnd.AssociationClassEndPointingHere == null;
		}

		public static object GetDatablockFetchedValue(ICache cache, Locator locator, IStructuralFeature member) {
			if (member.FeatureType == FeatureType.Attribute)
			return cache.GetFetchedValue(locator, member);
			else {
				IAssociationEnd assEnd = member as IAssociationEnd;
				if (assEnd.Multiplicity.IsSingle) {
					if (IsDirect(assEnd)) {
						Locator loc = cache.GetFetchedValue(locator, member) as Locator;
						return new SingleAssociationEnd(IdForLocator(cache, loc), cache.GetFetchedOrderNo(locator, member));
					}
					else
					return new IndirectSingleAssociationEnd(
					IdForLocator(cache, cache.GetFetchedValue(locator, assEnd.EndPointingToAssociationClass) as Locator),
					IdForLocator(cache, cache.GetFetchedValue(locator, member) as Locator)
					);
				}
				else {
					// A modified multi end yields null, so RetrieveOptimisticLockingvalues records
					// no old value for it.
					if (cache.GetMemberPersistenceState(locator, member) == PersistenceState.Modified)
					return null;
					else {
						if (IsDirect(assEnd)) {
							ObjectIdList list = new ObjectIdList();
							IEnumerable fetchedValues = cache.GetFetchedValue(locator, member) as IEnumerable;
							foreach (Locator loc in fetchedValues) {
								list.Add(cache.GetIdByLocator(loc));
							}
							return new MultiAssociationEnd(list);
						}
						else {
							IList storedIndirectRelAEnd = cache.GetFetchedValue(locator, assEnd.EndPointingToAssociationClass) as IList;
							IList storedRoleBEnd = cache.GetFetchedValue(locator, member) as IList;
							ObjectIdList RelAEnd = new ObjectIdList();
							ObjectIdList RoleBEnd = new ObjectIdList();
							// Both fetched lists are walked by the same index, pairing each link
							// object id with its role id. The role list must hold at least as many
							// entries as the link list.
							for (int i = 0; i < storedIndirectRelAEnd.Count; i++) {
								RelAEnd.Add(cache.GetIdByLocator(storedIndirectRelAEnd[i] as Locator));
								RoleBEnd.Add(cache.GetIdByLocator(storedRoleBEnd[i] as Locator));
							}
							return new IndirectMultiAssociationEnd(RelAEnd, RoleBEnd);
						}
					}
				}
			}
		}

		public static ObjectId IdForLocator(ICache cache, Locator locator) {
			if (locator != null)
			return cache.GetIdByLocator(locator);
			else
			return null;
		}
	}
}
