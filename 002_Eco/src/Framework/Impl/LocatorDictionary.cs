/*
 * Indexes cache locators by their ObjectId and keeps that key in step when a locator's id changes.
 */
using System;
using System.Collections.Generic;
using Eco.DataRepresentation;
using System.Collections;

namespace Eco.Framework.Impl {
  public class LocatorDictionary {
    private readonly Dictionary<ObjectId, CacheLocator> m_Dictionary = new Dictionary<ObjectId, CacheLocator>();

    public CacheLocator this[ObjectId objectID] {
      get {
        CacheLocator result;
        // A missing id gives null rather than throwing.
        if (!m_Dictionary.TryGetValue(objectID, out result))
          return null;
        else
          return result;
      }
    }

    public LocatorDictionary() {
    }

    /// <summary>
    /// The old entry is removed before the id changes, because afterwards it could not be found by
    /// the locator's id. Ids that are not storable are rejected unless AllowInternal is true.
    /// </summary>
    public void UpdateID(CacheLocator Locator, ObjectId NewObjectID, bool AllowInternal) {
      if (NewObjectID.IsStorable || AllowInternal) {
        m_Dictionary.Remove(Locator.ObjectId);
        Locator.ObjectId = NewObjectID;
        m_Dictionary[NewObjectID] = Locator;
      } else {
        throw new Exception("Internal error in UpdateId: Tried to update ID to an internal ID");
      }
    }

    public void Remove(CacheLocator Locator) {
      m_Dictionary.Remove(Locator.ObjectId);
    }

    /// <summary>
    /// Returns the dictionary's live values view.
    /// </summary>
    public ICollection GetLocators() {
      return m_Dictionary.Values;
    }

    public bool ContainsInstance(CacheLocator Locator) {
      CacheLocator locatorFound = this[Locator.ObjectId];
      return locatorFound == Locator;
    }

    /// <summary>
    /// An existing entry with the same id is replaced.
    /// </summary>
    public void Add(CacheLocator Locator) {
      m_Dictionary[Locator.ObjectId] = Locator;
    }
  }
}
