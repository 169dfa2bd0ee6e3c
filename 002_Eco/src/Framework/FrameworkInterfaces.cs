/*
 * Declares the contracts the framework uses to collect object-space changes, to read derived
 * member values, and to keep both sides of links between cache locators in step. Only signatures
 * appear here. IChangeHandler gathers change records for a changed member, a created object, a
 * deleted object, a link conflict or a change to everything. It also tracks the SyncVersion the
 * changes are current to, next to a list of versions to ignore.
 */
using System;
using Eco.Cache;
using Eco.UmlRt;
using Eco.Framework;

namespace Eco.Framework
{
  public interface IChangeHandler
  {
    Eco.Services.IChange[] GetChanges();

    void ApplyAll();

    void AddMemberChanged(Locator locator, IStructuralFeature feature);
    void AddObjectCreated(Eco.DataRepresentation.ObjectId obj);
    void AddObjectDeleted(Locator locator);
    void AddLinkConflict(Locator locator, IAssociationEnd end, Locator newValue);
    void AddAllChanged();

    Eco.Persistence.SyncVersion ChangesCurrentTo { get; set; }

    void IgnoreVersion(Eco.Persistence.SyncVersion version);
    Eco.Persistence.SyncVersion[] IgnoreVersions { get; }
  }

  public delegate void ValueChangedDelegate(Eco.ObjectRepresentation.IProperty prop, EventArgs args);

  /// <summary>
  /// Exposes a derived value and whether a property is derived, and raises ValueChanged for the
  /// property concerned.
  /// </summary>
  public interface IDerivedMemberManager
  {
    object GetMemberValue(Eco.ObjectRepresentation.IProperty prop);
    bool GetIsDerived(Eco.ObjectRepresentation.IProperty prop);
    event ValueChangedDelegate ValueChanged;
  }
}

namespace Eco.Framework.Impl
{
  /// <summary>
  /// The add and remove calls take the referred locator and the owning locator, while PreChange
  /// takes only the owner.
  /// </summary>
  public interface IIndirectController
  {
    void AdjustIndirectAdd(CacheLocator ReferredLocator, CacheLocator OwningObject);
    void AdjustIndirectRemove(CacheLocator ReferredLocator, CacheLocator OwningObject);
    void PreChange(CacheLocator OwningObject);
  }

  /// <summary>
  /// Each link and unlink operation comes in three variants, named after the state it touches:
  /// current, fetched, or both.
  /// </summary>
  public interface IOtherEndController
  {
    void Unlink_CurrentAndFetched(CacheLocator OldLocator, CacheLocator OwningObject);
    void Unlink_Current(CacheLocator OldLocator, CacheLocator OwningObject);
    void Unlink_fetched(CacheLocator OldLocator, CacheLocator OwningObject);
    void LinkTo_CurrentAndFetched(CacheLocator NewLocator, CacheLocator OwningObject);
    void LinkTo_Current(CacheLocator NewLocator, CacheLocator OwningObject);
    void LinkTo_fetched(CacheLocator NewLocator, CacheLocator OwningObject);
  }
}
