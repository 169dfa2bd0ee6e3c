/*
 * Reads and writes object data for a type system: fetches by id list or by condition with
 * maxResults and offset paging, converts between clock times and version numbers, writes a
 * datablock under a precondition with all results returned through out parameters, and, when
 * SupportsSync is true, reports database changes since a sync version.
 */
namespace Eco.Persistence {
	using System;
	using Eco.DataRepresentation;
	using Eco.Framework;
	
	public interface IPersistenceMapper { 
		void Fetch(ObjectIdList idList, out Datablock datablock, int[] memberIdList, FetchStrategy fetchStrategy);
		
		void FetchIDListWithCondition(AbstractCondition condition, out ObjectIdList result, int maxResults, int offset);
		
		void FetchDatablockWithCondition(AbstractCondition condition, out Datablock result, int maxResults, int offset);
		
		void VersionForTime(DateTime clockTime, out int version);
		
		void TimeForVersion(int version, out DateTime clockTime);
		
		bool SupportsSync { get; }
		
		void Update(Datablock datablock, UpdatePrecondition precondition, out IdTranslationList translationList, out int version, out SyncVersion syncVersion, out UpdateResult result);
		void GetChangesSince(SyncVersion syncVersion, SyncVersion[] excludeList, out DBChangeCollection changes, out SyncVersion lastSyncVersion);
		
		SyncVersion CurrentSyncVersion { get; }
	}
}
