/*
 * Builds and manages the storage layout for one UML class's objects in the cache. Each object is
 * an object[] whose slot 0 holds a byte[] of flags and slot 1 an old-value slot. The slots of each
 * non-derived member follow, then an optional version stamp. The constructor picks a member cache
 * policy for every non-derived structural feature and hands each its first content index and its
 * own flag byte. Pass2 then gives those policies a second setup pass. CreateContent allocates and
 * initialises an object's array. The other methods read and write the object-level states and bit
 * flags, lazily compute dirty and fetched summaries from the members, and serialise a fixed header
 * before the members' own data.
 */
using System;
using Eco.UmlRt;
using Eco.Cache;
using Eco.DataRepresentation;
using Eco.ObjectImplementation;
using System.IO;
using ExistenceState = Eco.Cache.ExistenceState;

namespace Eco.Framework.Impl {
  public class ClassCachePolicy {
    #region ObjectFlags
    /// <summary>
    /// Bits packed into the byte at ObjectFlagsIndex of the flags array. Each Known bit records
    /// that its matching value bit has been computed, so a zero byte means nothing is cached yet.
    /// </summary>
    private static class ObjectFlags {
      public const int PersistenceStateMask = 3;
      public const int Touched = 4;
      public const int IsDefaultFetched = 8;
      public const int IsDefaultFetchedKnown = 16;
      public const int HasModifedMember = 32;
      public const int HasModifedMemberKnown = 64;
    }
    #endregion ObjectFlags

    #region Fields
    /// <summary>
    /// Slot positions in the object[] content. MembersOffset is where the constructor starts
    /// counting, but the old-value slot takes that position, so member slots begin one later.
    /// </summary>
    public const int FlagsIndex = 0;
    public const int MembersOffset = 1;
    /// <summary>
    /// Byte positions inside the flags array; the three object-level bytes come first, so member
    /// flag bytes start at 3.
    /// </summary>
    public const int ObjectPersistenceStateIndex = 0;
    public const int ObjectExistenceStateIndex = 1;
    public const int ObjectFlagsIndex = 2;
    public const int FlagsOffset = 3;

    private readonly MemberCachePolicy[] m_Members;
    private readonly CacheImpl m_Owner;
    private readonly IClass m_UmlClass;
    private readonly int m_VersionIndex;
    private readonly int m_ContentSize;
    private readonly int m_OldValueIndex;
    private readonly int m_FlagsSize;
    /// <summary>
    /// One shared boxed -1 used as the initial version, so new objects reuse it instead of boxing a
    /// fresh integer each time.
    /// </summary>
    private static readonly object s_BoxedMinusOne = -1;
    #endregion Fields

    #region Constructors

    public ClassCachePolicy(IClass class_, CacheImpl owner) {
      m_Owner = owner;
      m_UmlClass = class_;
      // Sized to all structural features so GetMemberPolicy can index it with
      // IndexInAllStructuralFeatures; derived features keep a null entry.
      m_Members = new MemberCachePolicy[class_.AllStructuralFeatures.Count];
      // The old-value slot takes the first content position after the flags, and the flags array
      // starts with room for its three object-level bytes.
      m_ContentSize = MembersOffset;
      m_OldValueIndex = m_ContentSize;
      m_ContentSize++;
      m_FlagsSize = 3;

      for (int i = 0; i < class_.AllStructuralFeatures.Count; i++) {
        IStructuralFeature child = class_.AllStructuralFeatures[i];

        // Derived features get no policy, no content slots and no flag byte.
        if (child.IsDerived)
          Members[i] = null;
        else {
          // Each member takes its first content slot and its own flag byte from the running
          // totals. Example: with two non-derived members that each report one slot, they get
          // content indices 2 and 3 and flag bytes 3 and 4, ending with ContentSize 4 and
          // FlagsSize 5 before any version slot.
          int memberContentIndex = m_ContentSize;
          int flagIndex = m_FlagsSize;
          MemberCachePolicy CachePolicy;

          if (child.FeatureType == FeatureType.Attribute) {

            if (child.Type_.ObjectType.IsArray)
              CachePolicy = new AttributeCachePolicy(this, (IAttribute)child, memberContentIndex, flagIndex);
            else
              CachePolicy = new AttributeCachePolicy(this, (IAttribute)child, memberContentIndex, flagIndex);
          } else {
            IAssociationEnd associationEnd = (IAssociationEnd)child;
            // Single-valued ends choose by kind in this order: inner link, link to a link object,
            // an association class end pointing here (indirect), and otherwise direct. The
            // many-valued branch makes the same choice without the inner-link case.
            if (associationEnd.Multiplicity.IsSingle) {
              if (associationEnd.AssociationEndKind == AssociationEndKind.InnerLink) 
                CachePolicy = new InnerAssociationEndCachePolicy(this, associationEnd, memberContentIndex, flagIndex);
              else if (associationEnd.AssociationEndKind == AssociationEndKind.ToLinkObject) 
                CachePolicy = new LinkObjectSingleAssociationEndCachePolicy(this, associationEnd, memberContentIndex, flagIndex);
              else if (associationEnd.AssociationClassEndPointingHere != null)
                CachePolicy = new IndirectSingleAssociationEndCachePolicy(this, associationEnd, memberContentIndex, flagIndex);
              else
                CachePolicy = new DirectSingleAssociationEndCachePolicy(this, associationEnd, memberContentIndex, flagIndex);
            } else {
              if (associationEnd.AssociationEndKind == AssociationEndKind.ToLinkObject) 
                CachePolicy = new LinkObjectMultiAssociationEndCachePolicy(this, associationEnd, memberContentIndex, flagIndex);
              else if (associationEnd.AssociationClassEndPointingHere != null)
                CachePolicy = new IndirectMultiAssociationEndCachePolicy(this, associationEnd, memberContentIndex, flagIndex);
              else
                CachePolicy = new DirectMultiAssociationEndCachePolicy(this, associationEnd, memberContentIndex, flagIndex);
            }
          }
          Members[i] = CachePolicy;
          m_ContentSize += CachePolicy.GetMemberSlots();
          m_FlagsSize++;
        }
      }
      // A timestamp-locked class gets one extra trailing slot for its version; otherwise
      // VersionIndex stays -1 and GetVersion and SetVersion ignore it.
      if (class_.OptimisticLockingMode == OptimisticLockingMode.TimeStamp) {
        m_VersionIndex = m_ContentSize;
        m_ContentSize++;
      } else
        m_VersionIndex = -1;
    }
    #endregion Constructors

    #region Public Properties
    public int VersionIndex {
      get { return this.m_VersionIndex; }
    }

    private MemberCachePolicy[] Members {
      get { return m_Members; }
    }

    public int ContentSize {
      get { return this.m_ContentSize; }
    }

    public int FlagsSize {
      get { return m_FlagsSize; }
    }

    public IClass UmlClass {
      get { return this.m_UmlClass; }
    }

    public CacheImpl Owner {
      get { return this.m_Owner; }
    }

    public int OldValueIndex {
      get { return m_OldValueIndex; }
    }

    #endregion Public Properties

    #region Static Properties
    public static object BoxedMinusOne {
      get { return s_BoxedMinusOne; }
    }
    #endregion Static Properties

    #region Public Methods
    public object[] CreateContent(CacheLocator locator, bool isNew, bool persistentInstance) {
      return CreateContent(locator, isNew, persistentInstance, null);
    }

    public object[] CreateContent(CacheLocator locator, bool isNew, bool persistentInstance, ILoopBack loopback) {

      // Abstract classes can be instantiated only when a loopback is supplied; the three-argument
      // overload passes none.
      if (UmlClass.IsAbstract && loopback == null)
        throw new System.InvalidOperationException(Eco.Handles.HandlesStringRes.sCantInstansiateAbstract(UmlClass.Name));

      object[] result = new object[ContentSize];
      // The array is attached to the locator before the member policies initialise it.
      locator.Contents = result;
      // A new byte array is all zeros, so every Known bit starts clear and the first GetDirty or
      // GetDefaultFetched call computes its value.
      result[ClassCachePolicy.FlagsIndex] = new byte[FlagsSize];

      // New objects start as not yet created and modified, loaded ones as existing and current.
      // These are the internal setters, so the owner gets no notice here.
      if (isNew) {
        InternalSetExistenceState(result, ExistenceState.NotCreated);
        InternalSetPersistenceState(result, PersistenceState.Modified);
      } else {
        InternalSetExistenceState(result, ExistenceState.Existing);
        InternalSetPersistenceState(result, PersistenceState.Current);
      }

      // Derived features have null entries and are skipped, as in the other member loops.
      foreach (MemberCachePolicy m in Members) {
        if (m != null) {
          m.InitState(result, persistentInstance, isNew);
          m.Initialize(result);
        }
      }

      if (VersionIndex != -1)
        result[VersionIndex] = BoxedMinusOne;

      // For loaded objects, the public setters run after member initialisation. The states were
      // just set to Existing and Current, so both calls find no change and return early.
      if (!isNew) {
        SetExistenceState(result, locator, ExistenceState.Existing);
        SetPersistenceState(result, locator, PersistenceState.Current);
      }

      return result;
    }

    private static void NewMethod(bool isNew, object[] result, MemberCachePolicy m) {
      if (isNew) {
        if (m.GetIsPersistent(result))
          m.InternalSetPersistenceState(result, PersistenceState.Modified);
        else
          m.InternalSetPersistenceState(result, PersistenceState.Transient);
      } else {
        IAssociationEnd associationEnd = m.StructuralFeature as IAssociationEnd;
        if (m.GetIsPersistent(result))
          m.InternalSetPersistenceState(result, PersistenceState.Current);
        else if (m.StructuralFeature.FeatureType == FeatureType.AssociationEnd &&
          (associationEnd.AssociationEndKind == AssociationEndKind.InnerLink || associationEnd.AssociationEndKind == AssociationEndKind.ToLinkObject)
        )
          m.InternalSetPersistenceState(result, PersistenceState.Current);
        else
          m.InternalSetPersistenceState(result, PersistenceState.Transient);
      }
    }

    /// <summary>
    /// Writes a presence flag, then the object flags byte, the persistence and existence bytes and
    /// an int32 version (-1 without a version slot), then each member's data. DoDeserialize reads
    /// in this same order, so the two must change together.
    /// </summary>
    public void DoSerialize(CacheLocator locator, Stream target, EcoSpaceSerializationConfig config) {
      BinaryWriter w = new BinaryWriter(target);
      object[] contents = locator.Contents;
      bool hasContent = contents != null;
      w.Write(hasContent);
      if (hasContent) {
        w.Write(GetObjectFlags(contents));
        w.Write((byte)GetPersistenceState(contents));
        w.Write((byte)GetExistenceState(contents));
        w.Write(GetVersion(contents));

        foreach (MemberCachePolicy m in Members) {
          if (m != null) {
            m.DoSerialize(locator, target, config);
          }
        }
      }
    }

    public void DoDeserialize(CacheLocator locator, Stream source) {
      BinaryReader r = new BinaryReader(source);
      bool hasContent = r.ReadBoolean();
      if (hasContent) {
        object[] contents = Owner.GetObjectContents(locator);
        byte[] flags = (byte[])contents[FlagsIndex];

        // Bytes go straight into the flags array, so no owner notifications fire, and the cached
        // Known bits arrive with the stream.
        flags[ObjectFlagsIndex] = r.ReadByte();
        flags[ObjectPersistenceStateIndex] = r.ReadByte();
        flags[ObjectExistenceStateIndex] = r.ReadByte();
        // When the class has no version slot, SetVersion drops the value read here.
        SetVersion(contents, r.ReadInt32());

        foreach (MemberCachePolicy m in Members) {
          if (m != null)
            m.DoDeserialize(locator, source);
        }
      }
    }

    /// <summary>
    /// Modified objects are always dirty, and objects that are not Existing are never dirty through
    /// their members. Only an existing object asks its members, caching the answer in the flags.
    /// Example: an Existing, Current object with one Modified member returns true, and later calls
    /// reuse the cached bit until HasModifedMemberKnown is cleared.
    /// </summary>
    public bool GetDirty(object[] objectContents) {
      if (GetPersistenceState(objectContents) == PersistenceState.Modified) {
        return true;
      } else if (GetExistenceState(objectContents) != ExistenceState.Existing) {
        return false;
      } else {
        if (!GetHasModifedMemberKnown(objectContents))
          CalculateMemberModified(objectContents);
        return GetHasModifedMember(objectContents);
      }
    }

    /// <summary>
    /// Returns the cached fetched flag, computing it first when it is not yet known.
    /// </summary>
    public bool GetDefaultFetched(object[] objectContents) {
      if (!GetIsDefaultFetchedKnown(objectContents))
        CalculateDefaultFetched(objectContents);

      return GetIsDefaultFetched(objectContents);
    }

    /// <summary>
    /// The Known bit is set before scanning, so a non-persistent object ends with a cached false;
    /// the scan stops at the first Modified member.
    /// </summary>
    private void CalculateMemberModified(object[] objectContents) {
      SetHasModifedMemberKnown(objectContents, true);
      SetHasModifedMember(objectContents, false);
      if (!GetPersistent(objectContents))
        return;

      foreach (MemberCachePolicy m in Members) {
        if (m != null && m.GetPersistenceState(objectContents) == PersistenceState.Modified) {
          SetHasModifedMember(objectContents, true);
          return;
        }
      }
    } // CalculateMemberModified

    /// <summary>
    /// Starts as fetched and clears the flag at the first default-fetch member not fetched yet.
    /// Non-persistent objects always count as fetched.
    /// </summary>
    private void CalculateDefaultFetched(object[] objectContents) {
      SetIsDefaultFetchedKnown(objectContents, true);
      SetIsDefaultFetched(objectContents, true);
      if (!GetPersistent(objectContents))
        return;

      foreach (MemberCachePolicy m in Members) {
        if (m != null && m.IsDefaultFetch && m.GetPersistenceState(objectContents) == PersistenceState.Invalid) {
          SetIsDefaultFetched(objectContents, false);
          return;
        }
      }
    } // CalculateDefaultFetched

    /// <summary>
    /// Unboxes the slot, which holds BoxedMinusOne or an int stored by SetVersion.
    /// </summary>
    public int GetVersion(object[] objectContents) {
      if (VersionIndex != -1)
        return (int)objectContents[VersionIndex];
      else
        return -1;
    }

    public void SetVersion(object[] objectContents, int value) {
      if (VersionIndex != -1)
        objectContents[VersionIndex] = value;
    }

    /// <summary>
    /// Notifies the owner only when the state really changes and the object is not Invalid.
    /// </summary>
    public void SetExistenceState(object[] objectContents, CacheLocator locator, ExistenceState value) {
      if (value == GetExistenceState(objectContents))
        return;

      InternalSetExistenceState(objectContents, value);
      if (GetPersistenceState(objectContents) != PersistenceState.Invalid)
        Owner.OnExistenceChanged(locator);
    }

    /// <summary>
    /// Only real changes notify the owner. Entering Modified marks a persistent object dirty, and
    /// leaving Modified reports the object as possibly cleaner. Example: Current to Modified calls
    /// MarkObjectDirty, Modified to Current calls MarkObjectPossiblyCleaner, and Current to Invalid
    /// calls neither.
    /// </summary>
    public void SetPersistenceState(object[] objectContents, CacheLocator locator, PersistenceState value) {
      PersistenceState oldValue = GetPersistenceState(objectContents);

      if (value != oldValue) {
        InternalSetPersistenceState(objectContents, value);
        if (value == PersistenceState.Modified) {
          if (GetPersistent(objectContents))
            Owner.MarkObjectDirty(locator);
        } else if (oldValue == PersistenceState.Modified) {
          Owner.MarkObjectPossiblyCleaner(locator);
        }
      }
    }

    /// <summary>
    /// The object-level Touched bit gates the member loop, so member flags are cleared only when
    /// the object itself is marked touched.
    /// </summary>
    public void ClearTouched(object[] objectContents) {
      if (GetTouched(objectContents)) {
        SetTouched(objectContents, false);
        foreach (MemberCachePolicy m in Members) {
          if (m != null)
            m.SetTouched(objectContents, false);
        }
      }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// States are stored as single bytes in the flags array and cast back to their enums.
    /// </summary>
    public PersistenceState GetPersistenceState(object[] objectContents) {
      return (PersistenceState)((byte[])objectContents[FlagsIndex])[ObjectPersistenceStateIndex];
    }
    private byte GetObjectFlags(object[] objectContents) {
      return ((byte[])objectContents[FlagsIndex])[ObjectFlagsIndex];
    }

    /// <summary>
    /// Writes the byte without notifying the owner; SetPersistenceState is the notifying form.
    /// </summary>
    private void InternalSetPersistenceState(object[] objectContents, PersistenceState value) {
      ((byte[])objectContents[FlagsIndex])[ObjectPersistenceStateIndex] = (byte)value;
    }

    private void SetObjectFlags(object[] objectContents, byte value) {
      ((byte[])objectContents[FlagsIndex])[ObjectFlagsIndex] = value;
    }

    public ExistenceState GetExistenceState(object[] objectContents) {
      return (ExistenceState)((byte[])objectContents[FlagsIndex])[ObjectExistenceStateIndex];
    }
    private void InternalSetExistenceState(object[] objectContents, ExistenceState value) {
      ((byte[])objectContents[FlagsIndex])[ObjectExistenceStateIndex] = (byte)value;
    }

    private bool GetHasModifedMemberKnown(object[] objectContents) {
      return (GetObjectFlags(objectContents) & ObjectFlags.HasModifedMemberKnown) != 0;
    }
    public bool GetIsDefaultFetchedKnown(object[] objectContents) {
      return (GetObjectFlags(objectContents) & ObjectFlags.IsDefaultFetchedKnown) != 0;
    }

    /// <summary>
    /// Each flag setter reads the byte, ORs in the bit to set it or ANDs with its complement to
    /// clear it, and writes the byte back. The byte cast is needed because the bit operations
    /// produce int.
    /// </summary>
    public void SetTouched(object[] objectContents, bool value) {
      if (value) {
        SetObjectFlags(objectContents, (byte)(GetObjectFlags(objectContents) |
          ObjectFlags.Touched));
      } else {
        SetObjectFlags(objectContents, (byte)(GetObjectFlags(objectContents) &
          ~ObjectFlags.Touched));
      }
    }

    public void SetHasModifedMember(object[] objectContents, bool value) {
      if (value) {
        SetObjectFlags(objectContents, (byte)(GetObjectFlags(objectContents) |
          ObjectFlags.HasModifedMember));
      } else {
        SetObjectFlags(objectContents, (byte)(GetObjectFlags(objectContents) &
          ~ObjectFlags.HasModifedMember));
      }
    }

    public void SetIsDefaultFetched(object[] objectContents, bool value) {
      if (value) {
        SetObjectFlags(objectContents, (byte)(GetObjectFlags(objectContents) |
          ObjectFlags.IsDefaultFetched));
      } else {
        SetObjectFlags(objectContents, (byte)(GetObjectFlags(objectContents) &
          ~ObjectFlags.IsDefaultFetched));
      }
    }

    public void SetHasModifedMemberKnown(object[] objectContents, bool value) {
      if (value) {
        SetObjectFlags(objectContents, (byte)(GetObjectFlags(objectContents) |
          ObjectFlags.HasModifedMemberKnown));
      } else {
        SetObjectFlags(objectContents, (byte)(GetObjectFlags(objectContents) &
          ~ObjectFlags.HasModifedMemberKnown));
      }
    }

    public void SetIsDefaultFetchedKnown(object[] objectContents, bool value) {
      if (value) {
        SetObjectFlags(objectContents, (byte)(GetObjectFlags(objectContents) |
          ObjectFlags.IsDefaultFetchedKnown));
      } else {
        SetObjectFlags(objectContents, (byte)(GetObjectFlags(objectContents) &
          ~ObjectFlags.IsDefaultFetchedKnown));
      }
    }

    /// <summary>
    /// Depends only on the class and the owning cache, not on the contents passed in.
    /// </summary>
    public bool GetPersistent(object[] objectContents) {
      return UmlClass.Persistent && Owner.Persistent;
    }

    public bool GetTouched(object[] objectContents) {
      return (GetObjectFlags(objectContents) & ObjectFlags.Touched) != 0;
    }

    public bool GetHasModifedMember(object[] objectContents) {
      return (GetObjectFlags(objectContents) & ObjectFlags.HasModifedMember) != 0;
    }

    public bool GetIsDefaultFetched(object[] objectContents) {
      return (GetObjectFlags(objectContents) & ObjectFlags.IsDefaultFetched) != 0;
    }

    #endregion


    /// <summary>
    /// Runs each member's second setup pass after construction;
    /// DirectMultiAssociationEndCachePolicy uses it to look up its opposite end's policy.
    /// </summary>
    public void Pass2() {
      foreach (MemberCachePolicy member in m_Members) {
        if (member != null)
          member.Pass2();
      }
    }

    /// <summary>
    /// Returns null for derived features.
    /// </summary>
    public MemberCachePolicy GetMemberPolicy(IStructuralFeature member) {
      return Members[member.IndexInAllStructuralFeatures];
    }
  }
}
