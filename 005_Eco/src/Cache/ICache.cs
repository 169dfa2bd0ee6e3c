/*
 * Defines the cache contract that keeps per-object data keyed by Locator: the object's id, UML
 * class, existence and persistence state, dirty flag, timestamp, and for each structural feature a
 * current value and a fetched value, each with its own order number. Callers translate between ids
 * and locators with GetLocatorById, GetEnsuredLocatorById and GetIdByLocator, and rename ids
 * through SetObjectId or a whole IdTranslationList. The SetCurrentAndFetched setters write both
 * halves of a member's pair in one call. Events report value, existence, dirty and added-locator
 * changes, and per-class extents can be marked current or invalidated.
 */
using System.Collections.Generic;
using Eco.DataRepresentation;
using Eco.ObjectImplementation;
using Eco.ObjectRepresentation;
using Eco.UmlRt;

namespace Eco.Cache
{
	public interface ICache
	{
		Locator[] GetAllLocators();
		bool IsActive { get; }
		void ApplyTranslationList( IdTranslationList idTranslationList );
		void SetObjectId( Locator locator, ObjectId newId );
		ICollection<Locator> DeleteStack { get; }
		event ValueChangedDelegate ValueChanged;
		event LocatorEventHandler ExistenceChanged;
		event LocatorEventHandler LocatorAdded;
		event LocatorEventHandler DirtyChanged;
		event CanReleaseDelegate CanRelease;
		event ExtentChangedEventHandler ExtentInvalidated;
		Locator GetEnsuredLocatorById( ObjectId objectId );
		Locator GetLocatorById(ObjectId objectId);
		ObjectId GetIdByLocator( Locator locator );
		Locator CreateNewObject( IClass class_ );
		Locator CreateNewObject( IClass class_, ILoopBack loopback );
		void DestroyObject( Locator locator );
		IClass GetUmlClass( Locator locator );
		/// <summary>
		/// Inside namespace Eco.Cache, ExistenceState resolves to Eco.Cache.ExistenceState, not the
		/// Eco.DataRepresentation enum imported above, because types of the enclosing namespace are
		/// found before using-imported ones.
		/// </summary>
		void SetExistenceState( Locator locator, ExistenceState value );
		ExistenceState GetExistenceState( Locator locator );
		void SetPersistenceState( Locator locator, PersistenceState value );
		PersistenceState GetPersistenceState( Locator locator );
		bool IsPersistent( Locator locator );
		bool IsDirty( Locator locator );
		bool IsDefaultFetched( Locator locator );
		bool Contains( Locator locator );
		int GetTimestamp( Locator locator );
		void SetTimestamp( Locator locator, int value );
		void SetCurrentOrderNo(Locator locator, IStructuralFeature structuralFeature, int orderNo);
		void SetCurrentAndFetchedOrderNo(Locator locator, IStructuralFeature structuralFeature, int orderNo);
		int GetCurrentOrderNo(Locator locator, IStructuralFeature structuralFeature);
		PersistenceState GetMemberPersistenceState( Locator locator, IStructuralFeature structuralFeature );
		void SetMemberPersistenceState( Locator locator, IStructuralFeature structuralFeature, PersistenceState value );
		object GetCurrentValue( Locator locator, IStructuralFeature structuralFeature );
		void SetCurrentValue( Locator locator, IStructuralFeature structuralFeature, object value );
		object GetFetchedValue(Locator locator, IStructuralFeature structuralFeature);
		bool GetMemberHasFetchedValue(Locator locator, IStructuralFeature structuralFeature);
		int GetFetchedOrderNo(Locator locator, IStructuralFeature structuralFeature);
		void SetFetchedValue(Locator locator, IStructuralFeature structuralFeature, object value);
		void SetCurrentAndFetchedValue(Locator locator, IStructuralFeature structuralFeature, object value);

        bool GetExtentIsCurrent(IClass c);
        void InvalidateExtent(IClass c);
        void SetExtentCurrent(IClass c);    
	}

    /// <summary>
    /// Shared signature for the ExistenceChanged, LocatorAdded and DirtyChanged events, each
    /// passing a sender and LocatorEventArgs.
    /// </summary>
    public delegate void LocatorEventHandler( object sender, LocatorEventArgs args );
}
