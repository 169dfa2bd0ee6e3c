using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using Eco.Cache;
using Eco.DataRepresentation;
using Eco.ObjectRepresentation;
using Eco.Subscription;
using Eco.Support;
using Eco.Framework;
using Eco.UmlRt;
using Eco.Exceptions;
using Eco.Logging;


namespace Eco.FrameworkImpl.LockRegions {
  ///<summary>
  ///Implements ILockRegion.
  ///</summary>
  public class LockRegionImpl : ILockRegion {
    readonly TBoldConcreteRegionDefinition m_Definition;
    readonly Locator m_RootLocator;
    readonly TBoldRegionFactory m_Factory;
    TBoldIdChangedAdapter m_IdChangedAdapter;
    TBoldRegionChangedAdapter m_RegionChangedAdapter;

    public TBoldConcreteRegionDefinition Definition {
      get { return m_Definition; }
    }

    public Locator RootLocator {
      get { return m_RootLocator; }
    }

    public IClass RootClass {
      get { return Factory.Cache.GetUmlClass(RootLocator); }
    }

    public TBoldRegionFactory Factory {
      get { return m_Factory; }
    }

    public TBoldRegionChangedAdapter RegionChangedAdapter {
      get { return m_RegionChangedAdapter; }
      set { m_RegionChangedAdapter = value; }
    }

    ///<summary>Tries to navigate</summary>
    ///<param name="RoleRT">The navigation to navigate</param>
    ///<param name="Subscriber">The subscriber to subscribe to the RoleRT</param>
    ///<param name="Ensure">Whether to ensure that all objects are fetched</param>
    public IEnumerable<Locator> NavigateAndSubscribe(IAssociationEnd RoleRT, ISubscriber Subscriber, bool Ensure) {
      // Navigation only applies when the root class owns the end. Otherwise the result is empty
      // and nothing is subscribed.
      if (RootClass.IsA(RoleRT.Owner)) {
        IObjectInstance obj = Factory.ObjectRepresentationProvider.IObjectForLocator(RootLocator);
        IProperty prop = obj.Properties[RoleRT];
        if (Subscriber != null){
          prop.SubscribeToValue(Subscriber);
        }
        if (Ensure) {
          // Ensure works on the property's collection view, which also covers single-valued ends.
          // The range covers indexes 0 through Count-1, so every element is fetched.
          IElementCollection coll = prop.GetAsCollection() as IElementCollection;
          coll.EnsureRange(0, coll.Count-1);
        }
        return Factory.ObjectRepresentationProvider.IObjectListToLocatorList<IObjectInstance>(prop.GetAsCollection() as IObjectList);
      } else
      {
        return new Locator[] { };
      }
    }

    string m_IdString = null;


    public LockRegionImpl(TBoldConcreteRegionDefinition Definition, Locator RootLocator, TBoldRegionFactory Factory) {
      m_RootLocator = RootLocator;
      m_Factory = Factory;
      m_Definition = Definition;
      m_IdChangedAdapter = new TBoldIdChangedAdapter(this);
      m_RegionChangedAdapter = new TBoldRegionChangedAdapter(this);
      PlaceRootSubscriptions();
    }
    ///<summary>
    ///Appends all subregions that are dependent on this region to the passed list.
    ///</summary>
    ///<param name="RegionList"></param>
    public void FillDependentSubregions(List<ILockRegion> RegionList) {
      FillSubregions(RegionList, true);
    }

    ///<summary>
    ///Appends all subregions that are independent on this region to the passed list.
    ///</summary>
    ///<param name="RegionList"></param>
    public void FillIndependentSubregions(List<ILockRegion> RegionList) {
      FillSubregions(RegionList, false);
    }

    void FillSubregions(List<ILockRegion> RegionList, bool Dependent) {
      foreach (TBoldSubregionReference SubregionRef in Definition.Subregions) {
        if (SubregionRef.IsDependent == Dependent) {
          // Subregion references without a root navigation are skipped, so they add no regions.
          if (SubregionRef.SubregionRootNavigation != null) {
            // Subregions are fetched fully and subscribed to through the region-changed adapter,
            // so later changes to the navigation reach this region.
            foreach (Locator loc in NavigateAndSubscribe(SubregionRef.SubregionRootNavigation, m_RegionChangedAdapter, true)) {
              RegionList.Add(Factory.GetRegion(SubregionRef.SubregionCoreDefinition, loc));
            }
          }
        }
      }
    }

    public override string ToString() {
      // The ID is cached because it is used as the dictionary key. ReceiveIdEvent resets the cache
      // when the root object's ID changes.
      if (m_IdString == null) {
        // A root without a locator or without an ID in the cache has no region ID, so this throws.
        if (RootLocator != null && Factory.Cache.GetIdByLocator(RootLocator) != null)
          m_IdString = Factory.GetRegionId(Definition.CoreDefinition, RootLocator);
        else
          throw new EcoInternalErrorException(String.Format("{0}.ToString: Region is missing either a locator or an ID",
            GetType().Name));
      }
      return m_IdString;
    }

    public string RegionId {
      get { return ToString(); }
    }

    public ICollection<TRegionElement> GetRegionElements() {
      IStructuralFeature[] members = new IStructuralFeature[m_Definition.Elements.Count];
      for (int i = 0; i < m_Definition.Elements.Count; i++)
        members[i] = m_Definition.Elements[i].Member;
      // The whole region is one element: the root locator together with every member from the
      // definition, in definition order.
      return new TRegionElement[] { new TRegionElement(m_RootLocator, members)};
    }

    private void PlaceRootSubscriptions() {
    }
    internal void ReceiveIdEvent(EventArgs e) {
      bool f = (e as IdChangedEventargs).PreChange;
      // Before the change the region is removed under its old cached ID. After the change it is
      // re-added, and that computes the new ID. Clearing the cache between the two steps is what
      // makes Add use the new key.
      if (f) {
        Factory.FLookup.Remove(this);
      } else {
        Factory.FLookup.Add(this);
      }
      m_IdString = null;
    }
    internal void ReceiveRegionChanged() {
      // The old ID subscription is deactivated before it is replaced, so events from it stop
      // reaching this region.
      m_IdChangedAdapter.Deactivate();
      m_IdChangedAdapter = new TBoldIdChangedAdapter(this);
      PlaceRootSubscriptions();
    }
  
  }//LockRegionImpl

  public class TBoldRegionFactory : EcoSpacePartWithTypeSystem, IRegionFactory {
    private readonly TBoldRegionDefinitions m_Definitions = null;
    IObjectRepresentationProvider m_ObjRepProv = null;
    ICache m_Cache = null;
    public IObjectRepresentationProvider ObjectRepresentationProvider {
      get { return m_ObjRepProv; }
      set { m_ObjRepProv = value; }
    }
    public ICache Cache {
      get { return m_Cache; }
      set { m_Cache = value; }
    }
    TBoldRegionLookup m_Lookup = null;

    internal TBoldRegionLookup FLookup {
      get { return m_Lookup; }
    }
    private TBoldRegionCoreDefinition CoreDefintionFromRegionId(string RegionId) {
      // The definition name is everything after the first '.'. For "42:7.Order" that is "Order".
      // An unknown name throws.
      TBoldRegionCoreDefinition result = m_Definitions.CoreDefinition(RegionId.Substring(RegionId.IndexOf('.') + 1));
      if (result == null)
        throw new EcoInternalErrorException(String.Format("{0}.CoreDefinitionFromRegionId: Erroneous RegionId {1}",
          GetType().Name, RegionId));
      return result;
    }

    ///<summary>
    ///Creates a new instance.
    ///</summary>
    ///<param name="typeSystem">The model to be associated with the new instance.</param>
    public TBoldRegionFactory(IEcoTypeSystem typeSystem) : base(typeSystem) {
      RegionParser Parser = new RegionParser(typeSystem);
      // Definitions are parsed once at construction. Any parse error aborts with all error lines
      // joined together.
      if (!Parser.Parse(typeSystem.RegionDefinitions))
        throw new BadLockExpressionException(EcoSupport.StringsToLines(Parser.Errors));
      m_Definitions = Parser.RegionDefinitions;
    }

    protected override void DoActivate() {
      EnsurePropertySet(Cache, "Cache");
      EnsurePropertySet(ObjectRepresentationProvider, "ObjectRepresentationProvider");
      // The lookup exists only while the factory is active, and deactivation discards every cached
      // region.
      m_Lookup = new TBoldRegionLookup();
    }

    protected override void DoDeactivate() {
      m_Lookup = null;
    }

    #region IRegionFactory Members

    ///<summary>Gets a region based on the definition and the rootObject</summary>
    public ILockRegion GetRegion(TBoldRegionCoreDefinition Definition, Locator RootLocator) {
      //obtain the ID of this region. Check if we already have this region
      ILockRegion result;
      // Regions are shared per ID, so repeated requests for the same definition and root return
      // the same instance that is registered in the lookup.
      if (!m_Lookup.TryGetValue(GetRegionId(Definition, RootLocator), out result)) {
        //locate the right region definition and create a new region
        TBoldConcreteRegionDefinition concreteDef = Definition.ConcreteDefinitions.FindByRootClass(Cache.GetUmlClass(RootLocator));
        // The root object's class must be one of the definition's root classes, otherwise the
        // region cannot be built.
        if (concreteDef == null) {
          throw new System.InvalidOperationException(System.String.Format(System.Globalization.CultureInfo.CurrentCulture, "Erroneous region definitions. The region {0} does not have {1} as root class.", Definition.Name, Cache.GetUmlClass(RootLocator).Name));
        }
        result = new LockRegionImpl(concreteDef, RootLocator, this);
        //and add it to the list of regions
        m_Lookup.Add(result);
      }
      return result;
    }

    ///<summary>Gets a region based on the name</summary>
    public ILockRegion GetRegionByName(string RegionName) {
      ILockRegion result;
      // An ID that is not in the lookup yet is parsed back into a definition and a root locator,
      // and the region is created from those.
      if (!m_Lookup.TryGetValue(RegionName, out result))
        result = GetRegion(CoreDefintionFromRegionId(RegionName), RootObjectLocatorFromRegionId(RegionName));
      return result;
    }

    ///<summary>Gets all the regions that are of Interest for a given object</summary>
    public ICollection<ILockRegion> GetRegionsForObject(Locator aLocator) {
      List<ILockRegion> result = new List<ILockRegion>();
      //get the definitions that are of interest for this Object
      ConcreteRegionDefinitionList list = m_Definitions.ConcreteRegionDefinitionsByRootClass(Cache.GetUmlClass(aLocator));
      //for each definition, add the corresponding Region
      for (int i = 0; i < list.Count; i++) {
        result.Add(GetRegion(list[i].CoreDefinition, aLocator));
      }
      return result;
    }

    ///<summary>Gets all the regions for a given Member and Object. The member is usually the member that has been Locked.</summary>
    public ICollection<ILockRegion> GetRegionsForMember(Locator aLocator, IStructuralFeature StructuralFeature) {
      List<TBoldRegionElementInclusion> list = m_Definitions.RegionInclusionsByMember(StructuralFeature);
      List <ILockRegion> result = new List<ILockRegion>(list.Count);
      for (int i = 0; i < list.Count; i++) {
        result.Add(GetRegion(list[i].Region.CoreDefinition, aLocator));
      }
      return result;
    }
    #endregion
    /// <summary>
    /// The ID has the form Key:ClassId.DefinitionName, with an 'i' in front for internal object
    /// IDs. For example, key 42, class 7 and definition Order give "42:7.Order", or "i42:7.Order"
    /// when the ID is internal.
    /// </summary>
    public string GetRegionId(TBoldRegionCoreDefinition Definition, Locator RootLocator) {
      string result;
      StringBuilder builder = new StringBuilder();
      ObjectId _id = Cache.GetIdByLocator(RootLocator);
      builder.Append(_id.Key);
      builder.Append(':');
      builder.Append(_id.ClassId);
      builder.Append('.');
      builder.Append(Definition.Name);
      if (_id is InternalObjectId) {
        builder.Insert(0, 'i');
      }
      result = builder.ToString();
      return (result);
    }



    public static void RootObjectLocatorFromRegionId_ExtractIdAndClass(string s, out int Id, out int ClassId) {
      string tempString = s;
      // Everything from the first '.' onward is dropped. For example, "42:7.Order" becomes "42:7".
      // Text that is not a number yields -1 for that part.
      if (!(s.IndexOf('.') == -1)) {
        tempString = s.Substring(0, s.IndexOf('.'));
      }
      Id = EcoSupport.StrToIntDef(tempString.Substring(0, tempString.IndexOf(':')), -1);
      ClassId = EcoSupport.StrToIntDef(tempString.Substring(tempString.IndexOf(':') + 1), -1);

    }
    private Locator RootObjectLocatorFromRegionId(string RegionId) {
      Locator result;
      ObjectId _id = null;
      result = null;
      int EntityId, EntityClassId;
      // The 'i' prefix from GetRegionId is stripped before parsing. The locator is then looked up
      // through an InternalObjectId or, without the prefix, a DefaultId built from the parsed numbers.
      if (RegionId[0] == 'i') {
        RootObjectLocatorFromRegionId_ExtractIdAndClass(RegionId.Substring(1), out EntityId, out EntityClassId);
      } else {
        RootObjectLocatorFromRegionId_ExtractIdAndClass(RegionId, out EntityId, out EntityClassId);
      }
      // An unparsable key gives -1 and is reported as an erroneous ID. An unparsable class ID is
      // not checked here.
      if (EntityId == -1) {
        throw new EcoInternalErrorException(String.Format("{0}.RootObjectFromRegionId: Erroneous RegionId {1}", GetType().Name, RegionId));
      }
      if (RegionId[0] == 'i')
        _id = new InternalObjectId(EntityId, EntityClassId);
      else
        _id = new DefaultId(EntityId, EntityClassId);
      result = Cache.GetEnsuredLocatorById(_id);
      return (result);
    }
  }//TBoldRegionFactory

  ///<summary>
  ///Contains a Dictionary of TBoldLockRegions and some convenience methods for this class.
  ///</summary>
  public class TBoldRegionLookup {
    readonly Dictionary<string, ILockRegion> m_Dictionary = new Dictionary<string, ILockRegion>();

    ///<summary>number of regions in the lookup</summary>
    public int Count {
      get { return m_Dictionary.Count; }
    }

    public void AddRegionLookup(TBoldRegionLookup Regions) {
      foreach (ILockRegion Region in Regions.GetRegions(false)) {
        AddIfKeyNotPresent(Region);
      }
    }

    public bool ContainsKey(string key) {
      return m_Dictionary.ContainsKey(key);
    }
    public bool TryGetValue(string key, out ILockRegion value) {
      return m_Dictionary.TryGetValue(key, out value);
    }

    internal void AddIfKeyNotPresent(ILockRegion Region) {
      // This is the duplicate-tolerant form of Add, which throws when the ID already exists.
      if (!m_Dictionary.ContainsKey(Region.RegionId)) Add(Region);
    }
    public void AddRegionLookupWithFilter(TBoldRegionLookup Regions, TBoldRegionLookup Filter) {
      foreach (ILockRegion Region in Regions.GetRegions(false)) {
        // Regions whose ID is in Filter are left out. Duplicates already present are skipped
        // without an error.
        if (!Filter.ContainsKey(Region.RegionId)) AddIfKeyNotPresent(Region);
      }
    }

    ///<summary>Adds a new Region</summary>
    public virtual void Add(ILockRegion Region) {
      // A duplicate ID throws. Callers that may meet existing regions use AddIfKeyNotPresent
      // instead.
      if (m_Dictionary.ContainsKey(Region.RegionId)) throw new Exception("Internal errer, duplicate ID");
      m_Dictionary.Add(Region.RegionId, Region);
    }
    public virtual void Remove(ILockRegion Region) {
      m_Dictionary.Remove(Region.RegionId);
    }

    public virtual void Clear() {
      m_Dictionary.Clear();
    }

    ///<summary>
    ///returns an ICollection&lt;TBoldLockRegion&gt; with all the regions.
    ///</summary>
    public ICollection<ILockRegion> GetRegions(bool clone) {
      // With clone set, the result is a snapshot that callers may hold while the lookup changes.
      // Without it, the result is the live dictionary view.
      if (clone) {
        ILockRegion[] tempArray = new ILockRegion[m_Dictionary.Values.Count];
        m_Dictionary.Values.CopyTo(tempArray, 0);
        return tempArray;
      } else
        return m_Dictionary.Values;
    }
  }//TBoldRegionLookup

  /// <summary>
  /// Event Arg class for ID-changed-events
  /// </summary>
  public class IdChangedEventargs : ElementChangedEventArgs {
    ///<summary>If it is a prechange event or not</summary>
    public bool PreChange {
      get { return fPreChange; }
    }
    bool fPreChange = false;
    ///<summary>Constructor</summary>
    public IdChangedEventargs(IElement Element, bool PreChange) : base(Element) {
      fPreChange = PreChange;
    }
  }//IdChangedEventargs

  ///<summary>
  ///Adapter for ID-changed-events
  ///</summary>
  public class TBoldIdChangedAdapter : SubscriberAdapterBase {
    ///<summary>Constructor</summary>
    public TBoldIdChangedAdapter(object subscriber) : base(subscriber) {
    }
    protected override void DoReceive(object sender, EventArgs e, object actualSubscriber) {
      (actualSubscriber as LockRegionImpl).ReceiveIdEvent(e);
    }
  }//TBoldIdChangedAdapter

  ///<summary>
  ///Adapter for Region events
  ///</summary>
  public class TBoldRegionChangedAdapter : SubscriberAdapterBase {
    ///<summary>Constructor</summary>
    public TBoldRegionChangedAdapter(object subscriber) : base(subscriber) {
    }
    protected override void DoReceive(object sender, EventArgs e, object actualSubscriber) {
      (actualSubscriber as LockRegionImpl).ReceiveRegionChanged();
    }
  }//TBoldRegionChangedAdapter

  ///<summary>
  ///A struct that contains a locator and a list of RelationRoleNames.
  ///</summary>
  public struct TRegionElement {
    readonly Locator m_Locator;
    readonly ICollection<IStructuralFeature> m_Members;

    public Locator MyLocator {
      get { return m_Locator; }
    }
    public ICollection<IStructuralFeature> Members {
      get { return m_Members; }
    }

    public TRegionElement(Locator locator, ICollection<IStructuralFeature> members) {
      m_Locator = locator;
      m_Members = members;
    }
  }//TRegionElement

  ///<summary>
  ///A class to expand regions under certain circumstances.
  ///The main use of this class is to expand regions before fetching objects.
  ///
  /// Regions that are fetched in updatedb programs should usually not be expanded with this class.
  ///</summary>
  public class TBoldRegionExpander {
    TBoldRegionLookup fNewParentRegions = null;
    public TBoldRegionLookup NewParentRegions {
      get { return fNewParentRegions; }
    }
    TBoldRegionLookup fNewSubregions = null;
    public TBoldRegionLookup NewSubRegions {
      get { return fNewSubregions; }
    }

    object fOnActivityProgress = null;
    public object OnProgress {
      get { return fOnActivityProgress; }
      set { fOnActivityProgress = value; }
    }

    protected void Clear() {
      fNewParentRegions.Clear();
      fNewSubregions.Clear();
      fToBeSubExpanded.Clear();
      fToBeParentExpanded.Clear();
    }

    IEcoTypeSystem fTypeSystem = null;
    TBoldOrderedRegionLookup fToBeSubExpanded = null;
    TBoldOrderedRegionLookup fToBeParentExpanded = null;
    
    ///<summary>
    ///Create a new instance of the expander
    ///</summary>
    public TBoldRegionExpander(IEcoTypeSystem typeSystem) {
      fTypeSystem = typeSystem;
      fNewParentRegions = new TBoldRegionLookup();
      fNewSubregions = new TBoldRegionLookup();
      fToBeSubExpanded = new TBoldOrderedRegionLookup();
      fToBeParentExpanded = new TBoldOrderedRegionLookup();
    }

    ///<summary>
    ///Extracts all the regions from a given TBoldLockRegionLookup that are of the same type
    ///as a Region and all have the same Locator as the one in Region.
    ///The extracted regions are placed in Result, which is cleared at the start.
    ///The extracted regions are removed from Regions.
    ///</summary>
    ///<param name="Regions">The lookup to extract from</param>
    ///<param name="Region">A region, containing the same locator and of the same type as those to extract.</param>
    ///<param name="Result">The lookup to place the extracted regions in</param>
    protected void ExtractSimilarRegions(TBoldRegionLookup Regions, ILockRegion Region, TBoldRegionLookup Result) {
      Result.Clear();
      // This iterates a copied array because Remove changes the dictionary during the loop.
      // GetRegions(false) would hand back the live Values view, and modifying it would break the
      // enumeration.
      foreach (ILockRegion other in Regions.GetRegions(true)) {
        // Regions are grouped by definition and root class only, not by locator. Every region in
        // one group therefore shares one set of subregion and parent references.
        if (other.Definition == Region.Definition && other.RootClass == Region.RootClass) {
          Result.Add(other);
          Regions.Remove(other);
        }
      }
    }

    ///<summary>
    ///Expands the regions refered by RegionsToExpand and adds the new regions the NewParentRegions.
    ///Considers the regions KnownSubregions and KnownParentRegions to already exist.
    ///</summary>
    public void ExpandParentRegions(TBoldRegionLookup RegionsToExpand, TBoldRegionLookup KnownParentRegions, TBoldRegionLookup KnownSubregions, IPersistenceHandler PersistenceHandler) {
      EcoSupport.TraceLogConditional(EcoLogSwitches.LogRegions, "Expanding parent regions", "Eco.Regions");
      fToBeParentExpanded.AddRegionLookup(RegionsToExpand);
      TBoldRegionLookup ExpandRegions = new TBoldRegionLookup();
      TBoldRegionLookup NewRegions = new TBoldRegionLookup();
      while (fToBeParentExpanded.Count > 0) {
        // The first region always matches itself, so each pass removes at least one region from
        // the queue and the loop ends once no new regions are queued. Grouping by definition and
        // root class lets one bulk fetch serve the whole group.
        ExtractSimilarRegions(fToBeParentExpanded, fToBeParentExpanded.FirstRegion, ExpandRegions);
        ExpanderHelper.FetchAndExpandOneLevelParentRegions(ExpandRegions, NewRegions, NewParentRegions, KnownParentRegions, PersistenceHandler);
        // New regions are queued for further parent expansion, so expansion climbs level by level
        // until no unknown parent regions remain. Keys already queued are skipped.
        fToBeParentExpanded.AddRegionLookup(NewRegions);
        NewParentRegions.AddRegionLookup(NewRegions);
        // Parent regions found here are also queued for subregion expansion unless they are
        // already in KnownSubregions. ExpandSubregions then drains that queue.
        fToBeSubExpanded.AddRegionLookupWithFilter(NewRegions, KnownSubregions);
        NewRegions.Clear();
        SignalProgress();
      }
    }
    ///<summary>
    ///Expands the regions refered by RegionsToExpand and adds the new regions the NewSubregions.
    ///Considers the regions KnownSubregions to already exist.
    ///</summary>
    public void ExpandSubregions(TBoldRegionLookup RegionsToExpand, TBoldRegionLookup KnownSubregions, IPersistenceHandler System, ICache Cache) {
      EcoSupport.TraceLogConditional(EcoLogSwitches.LogRegions, "Expanding sub-regions", "Eco.Regions");
      fToBeSubExpanded.AddRegionLookup(RegionsToExpand);
      TBoldRegionLookup ExpandRegions = new TBoldRegionLookup();
      TBoldRegionLookup NewRegions = new TBoldRegionLookup();
      while (fToBeSubExpanded.Count > 0) {
        ExtractSimilarRegions(fToBeSubExpanded, fToBeSubExpanded.FirstRegion, ExpandRegions);
        // fToBeSubExpanded is passed as AdditionalRegions. Roots still waiting in the queue can
        // then ride along in the same bulk link fetch instead of being fetched one group at a
        // time.
        ExpanderHelper.FetchAndExpandOneLevelSubRegions(ExpandRegions, NewRegions, fToBeSubExpanded, NewSubRegions, KnownSubregions, System, Cache);
        fToBeSubExpanded.AddRegionLookup(NewRegions);
        NewSubRegions.AddRegionLookup(NewRegions);
        NewRegions.Clear();
        SignalProgress();
      }
    }

    void SignalProgress() {
    }

    public void ExpandRegionEnclosure(TBoldRegionLookup Regions, IPersistenceHandler PersistenceHandler, ICache Cache) {
      TBoldRegionLookup Known = new TBoldRegionLookup();
      // The same Known lookup is used as both known parents and known subregions. Parents are
      // expanded first, so the subregion pass below also covers the newly found parents that were
      // added to Regions.
      ExpandParentRegions(Regions, Known, Known, PersistenceHandler);
      Regions.AddRegionLookup(NewParentRegions);
      ExpandSubregions(Regions, Known, PersistenceHandler, Cache);
      Regions.AddRegionLookup(NewSubRegions);
    }
  }//TBoldRegionExpander

  ///<summary>
  ///Contains methods that are called  by TBoldRegionExpander.
  ///</summary>
  static class ExpanderHelper {
    public static void FetchAndExpandOneLevelParentRegions(TBoldRegionLookup regions, TBoldRegionLookup ParentRegions,
      TBoldRegionLookup AlreadyExpandedRegions, TBoldRegionLookup AlreadyKnownRegions, IPersistenceHandler PersistenceHandler) {
      TBoldConcreteRegionDefinition d = AnyRegion(regions).Definition;
      for (int i=0; i < d.ParentRegions.Count; i++) {
        TBoldSubregionReference r = d.ParentRegions[i];
        if (r.SubregionRootNavigation != null) {
          IAssociationEnd NavigationEnd = r.SubregionRootNavigation;
          // Parent references store the navigation from parent to child, so the opposite end is
          // used to go from these roots up to their parents.
          IAssociationEnd Navigation = NavigationEnd.OppositeEnd;
          Debug.Assert(d.RootClass.IsA(Navigation.Class_));
          PersistenceHandler.FetchLinksWithObjects(GetEnsuredLocators(regions, PersistenceHandler), Navigation);
          //expand the regions
          ExpandOneLevelRegionsForNavigation(regions, ParentRegions, Navigation, r.ParentRegion.CoreDefinition,
            AlreadyExpandedRegions, AlreadyKnownRegions);
        }
      }
    }

    public static void ExpandOneLevelRegionsForNavigation(TBoldRegionLookup regions, TBoldRegionLookup parentRegions,
      IAssociationEnd Navigation, TBoldRegionCoreDefinition CoreDef, TBoldRegionLookup AlreadyExpandedRegions, TBoldRegionLookup AlreadyKnownRegions) {
      foreach (LockRegionImpl r in regions.GetRegions(false)) {
        // The count before navigating is kept only to log how many regions this root added.
        int lastSize = parentRegions.Count;
        foreach (Locator loc in r.NavigateAndSubscribe(Navigation, r.RegionChangedAdapter, false)) {
          ILockRegion nr = r.Factory.GetRegion(CoreDef, loc);
          // Regions that are already expanded or known are skipped, so the expansion loops do not
          // queue them again.
          if (!(AlreadyExpandedRegions.ContainsKey(nr.RegionId) || AlreadyKnownRegions.ContainsKey(nr.RegionId)))
            parentRegions.AddIfKeyNotPresent(nr);
        }
        if (parentRegions.Count > lastSize) {
          EcoSupport.TraceLogConditional(EcoLogSwitches.LogRegions, String.Format("{0}.{1} Added Regions: {2}", r.RootClass.Name, Navigation.Name, parentRegions.Count - lastSize), "Eco.Regions");
        }
      }
    }
    public static void FetchAndExpandOneLevelSubRegions(TBoldRegionLookup regions, TBoldRegionLookup SubRegions,
      TBoldRegionLookup AdditionalRegions, TBoldRegionLookup AlreadyExpandedRegions, TBoldRegionLookup AlreadyKnownRegions, IPersistenceHandler PersistenceHandler, ICache Cache) {
      TBoldConcreteRegionDefinition d = AnyRegion(regions).Definition;
      foreach (TBoldSubregionReference SubRef in d.Subregions) {
        if (SubRef.SubregionRootNavigation != null) {
          FetchAndExpandOneLevelSubRegions_MassiveFetch(regions, GetEnsuredLocators(regions, PersistenceHandler),
            SubRef.SubregionRootNavigation, AdditionalRegions, PersistenceHandler, Cache);
          //expand the regions
          ExpandOneLevelRegionsForNavigation(regions, SubRegions, SubRef.SubregionRootNavigation, SubRef.SubregionCoreDefinition, AlreadyExpandedRegions, AlreadyKnownRegions);
        }

      }
    }

    private static void FetchAndExpandOneLevelSubRegions_MassiveFetch(TBoldRegionLookup regions, ICollection<Locator> ObjectList,
      IAssociationEnd AssociationEnd, TBoldRegionLookup AdditionalRegions, IPersistenceHandler PersistenceHandler, ICache Cache) {
      ICollection<Locator> Objects = ObjectList;
      bool fetch = false;
      foreach (Locator loc in ObjectList) {
        // One object that is missing from the cache, or whose link member is still Hollow, is
        // enough to make the whole list be fetched.
        fetch = fetch || !Cache.Contains(loc) || (Cache.GetMemberPersistenceState(loc, AssociationEnd) == PersistenceState.Invalid);
      } if (fetch) {
        List<Locator> AdditionalObjects = new List<Locator>();
        IClass c = AssociationEnd.Owner as IClass;
        // This climbs to the class that introduces AssociationEnd, the first class whose own
        // features start at or below its index. Pending regions rooted in any subclass of that
        // class own the same link and can be fetched together.
        while (c.FirstOwnStructuralFeatureIndex > AssociationEnd.IndexInAllStructuralFeatures)
          c = c.SuperClass;

        foreach (ILockRegion AdditionalRegion in AdditionalRegions.GetRegions(false)) {
          if (AdditionalRegion.Definition.RootClass.IsA(c))
            AdditionalObjects.Add(AdditionalRegion.RootLocator);
        }
        if (AdditionalObjects.Count > 0) {
          // The caller's objects are appended after the additional roots. If no pending region
          // qualifies, only ObjectList is fetched.
          AdditionalObjects.AddRange(ObjectList);
          Objects = AdditionalObjects;
        }
        PersistenceHandler.FetchLinksWithObjects(Objects, AssociationEnd);
      }
    }

    static ICollection<Locator> GetEnsuredLocators(TBoldRegionLookup regions, IPersistenceHandler persistenceHandler) {
      List<Locator> list = new List<Locator>(regions.Count);
      foreach (ILockRegion Region in regions.GetRegions(false)) {
        list.Add(Region.RootLocator);
      }
      // This is a shallow fetch of just the region roots, so they are loaded before their links
      // are fetched or navigated.
      persistenceHandler.Fetch(list, new int[]{}, FetchStrategy.FetchObjects);
      return list;
    }

    static ILockRegion AnyRegion(TBoldRegionLookup regions) {
      // This returns null on an empty lookup. The expander only calls it with a group that holds
      // at least the group's first region.
      if (regions.Count == 0) return null;
      IEnumerator<ILockRegion> enumerator = regions.GetRegions(false).GetEnumerator();
      enumerator.MoveNext();
      return enumerator.Current;
    }  
  }//ExpanderHelper

  ///<summary>
  ///A list of regions. Has also a method to extract the first region
  ///</summary>
  public class TBoldOrderedRegionLookup : TBoldRegionLookup {
    /// <summary>
    /// The list keeps insertion order, so FirstRegion is the oldest queued region. It must stay in
    /// step with the base dictionary, which is why every mutating method is overridden.
    /// </summary>
    readonly List<ILockRegion> fList = new List<ILockRegion>();

    ///<summary>the first region in the list</summary>
    public ILockRegion FirstRegion {
      get {
        if (fList.Count == 0) return null;
        else return fList[0];
      }
    }

    public override void Add(ILockRegion Region) {
      base.Add(Region);
      fList.Add(Region);
    }

    public override void Clear() {
      base.Clear();
      fList.Clear();
    }

    public override void Remove(ILockRegion Region) {
      base.Remove(Region);
      fList.Remove(Region);
    }
  }
}
