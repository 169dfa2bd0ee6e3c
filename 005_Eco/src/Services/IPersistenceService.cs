/*
 * Connects the object space to persistent storage: saves a list of objects, refreshes, retrieves
 * and applies changes made elsewhere, queries by condition with paging, and controls loading, from
 * whole lists and index ranges down to single objects and the objects reached through a member.
 */
using System.Runtime.InteropServices;
namespace Eco.Services {
	using System.Collections;
	using System.Collections.Generic;
	using Eco.ObjectRepresentation;
	using Eco.Persistence;
	using Eco.UmlRt;
	using Eco.ObjectImplementation;
	
	[Guid("E9DB2B3D-7A00-4625-B705-CEDA65CDDD27")]
	[ComVisible(true)]
	public interface IPersistenceService {
		void UpdateDatabaseWithList<T>(IEnumerable<T> list) where T : IEcoObject;
	
		bool SupportsSync { get; }
		
		void Refresh(bool fetchValues);
		
		/// <summary>
		/// RetrieveChanges gathers changes as IChange objects that GetChanges returns;
		/// ApplyAllChanges then carries out the Action set on each, so the calls go in that order.
		/// </summary>
		void RetrieveChanges();
		void RetrieveChanges(out DBChangeCollection ignoredChanges);
		
		IChange[] GetChanges();
		
		void ApplyAllChanges();
		
		[ComVisible(false)]
		IObjectList GetAllWithCondition(AbstractCondition condition);
		[ComVisible(false)]
		IObjectList GetAllWithCondition(AbstractCondition condition, int maxAnswers, int offset);
		
		IElement GetValueWithCondition(AbstractCondition condition, int maxAnswers, int offset, IClassifier resultType);
	
		void EnsureEnclosure(IObjectList objects);
		
		void Unload<T>(IEnumerable<T> objects) where T : IEcoObject;
		
		void DiscardChanges<T>(IEnumerable<T> objects) where T : IEcoObject;
		
		bool IsLoaded(IEcoObject obj);
		
		void EnsureRange(IObjectList objects, int fromIndex, int toIndex);
		
		void EnsureObject(IObjectInstance obj);
		
		IObjectList EnsureRelatedObjects<T>(IEnumerable<T> objects, string memberName) where T : IEcoObject;
		IObjectList EnsureRelatedObjects<T>(IEnumerable<T> objects, IAssociationEnd associationEnd) where T : IEcoObject;

		bool IsPersistent { get; }
	}
}
