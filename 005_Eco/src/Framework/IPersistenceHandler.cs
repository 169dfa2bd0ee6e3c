/*
 * Declares the fetch strategies and the contract a persistence layer meets: fetching chosen
 * members for locators, querying locators or a Datablock by condition with paging through
 * maxAnswers and offset, writing a list of locators back, mapping between version numbers and
 * times, and retrieving changes. ObjectsUpdated reports locator collections to listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Eco.Persistence;
using Eco.Cache;
using Eco.DataRepresentation;
using Eco.UmlRt;

namespace Eco.Framework
{
	/// <summary>
	/// Passed to Fetch to choose between loading whole objects and loading ids only.
	/// </summary>
	public enum FetchStrategy
	{
		FetchObjects, IdsOnly
	}
	
	/// <summary>
	/// Describes what methods a persistence handler such as SQLHandler, XMLHandler,
	/// PoidHandler etc. should have.
	/// </summary>
	public interface IPersistenceHandler
	{
		ICollection<Locator> FetchLinksWithObjects(ICollection<Locator> locators, IAssociationEnd assocEnd);
		int MaxSavedVersion { get; }
		DateTime TimeForVersion(int version);
		int VersionAtTime(DateTime time);
		void Fetch(ICollection<Locator> locators, int[] members,FetchStrategy fetchStrategy);
		ICollection<Locator> GetAllWithCondition(AbstractCondition condition, int maxAnswers, int offset);
		Datablock GetValueWithCondition(AbstractCondition condition, int maxAnswers, int offset);
		void UpdateDatabaseWithList(ICollection<Locator> locators);
		bool IsPersistent { get; }
		bool SupportsSync { get; }
		void RetrieveChanges(out DBChangeCollection ignoredChanges);
		event LocatorArrayEventHandler ObjectsUpdated;
	}

	/// <summary>
	/// Signature of the ObjectsUpdated event, carrying a LocatorCollectionEventArgs.
	/// </summary>
	public delegate void LocatorArrayEventHandler(object sender, LocatorCollectionEventArgs args);

}
