/*
 * Holds message texts as public string constants, grouped by topic: fetching and updating objects,
 * region definitions and their parser, links held in the cache, object lifecycle and member
 * assignment, and state machine triggers. Some are fixed sentences, while others carry numbered
 * composite-format placeholders for a caller to fill, for instance with string.Format. Because
 * these are const fields, their values are compiled into every referencing assembly, so an edited
 * text only reaches callers once they are rebuilt.
 */
namespace BORepresentationConst.Units
{
  #region Referenced classes
  #region public class BORepresentationConstxx
  /// <summary>
  /// Maps to xx. Contains class constants
  /// </summary>
  public class BORepresentationConstxx
  {
    /// <summary>
    /// Fixed sentence with no placeholders, so it can be used as is without formatting.
    /// </summary>
    public const string sRoleNotQualified = "object list does not have a member index or role is not qualified";
    public const string sNoCommonSuperClass = "FetchLinksWithObjects: Objects have no common superClass";
    /// <summary>
    /// {0} is the class and {1} the role; formatting with "Order" and "Lines" gives
    /// "FetchLinksWithObjects: class Order has no role called Lines".
    /// </summary>
    public const string sNoSuchRoleInClass = "FetchLinksWithObjects: class {0} has no role called {1}";
    public const string sNoPersistenceControllerAvailable = "Unable to fetch object IDs. No PersistenceController...";
    public const string sForeignObjectsInUpdateDatabase = "UpdateDatabase called with object that does not belong to the same EcoSpace";
    public const string sSupportsSyncIsNotEnabled = "Either your PersistenceMapper does not support synchronization, or it is currently disabled";
    public const string sOptimisticLockingConflict = "Optimistic locking conflict on update";
    public const string sListContainsNullLocator = "List Containes null locator";
    public const string sCantUpdateTransientObject = "Can't update transient object";
    public const string sCantAccessVersionInfoWithoutAPersistenceMapper = "Can't access version-info on a transient system";
    /// <summary>
    /// The region name comes first and the class second, which is the reverse of the order used in
    /// the parse messages below.
    /// </summary>
    public const string sRegionHasWrongRootClass = "Erroneous region definitions. The region {0} does not have {1} as root class.";
    /// <summary>
    /// Three placeholders, with the first two joined by a dot; "A", "B", "R1" gives "A.B Added
    /// Regions: R1".
    /// </summary>
    public const string sRegionLogAddedRegions = "{0}.{1} Added Regions: {2}";
    public const string sRegionLogExpandingParents = "Expanding parent regions";
    public const string sRegionLogExpandingSubregions = "Expanding sub-regions";
    /// <summary>
    /// Builds a prefix rather than a full message: {0} sits inside escaped double quotes, and the
    /// text ends in a colon and a space. "x" and 3 give "\"x\" (3): ".
    /// </summary>
    public const string sParseErrorMessage = "\"{0}\" ({1}): ";
    /// <summary>
    /// {0} is wrapped in single quotes, so "]" formats as "Expected ']'".
    /// </summary>
    public const string sParseWrongToken = "Expected '{0}'";
    public const string sParseClassNameExpected = "Class name expected";
    public const string sParseMemberNameExpected = "Member name expected";
    public const string sParseRegionNameExpected = "Region name expected";
    public const string sParseXNotaMemberOfY = "{0} is not a member of {1}";
    public const string sParseMemberNotARole = "Member {0}.{1} is not a role, unable to navigate";
    /// <summary>
    /// {0} and {1} render as name[name]; "Person" and "Default" give "Multiple definitions of
    /// Person[Default]".
    /// </summary>
    public const string sParseMultipleDefinitions = "Multiple definitions of {0}[{1}]";
    public const string sParseUnknownClassName = "Unknown class name: '{0}'";
    /// <summary>
    /// Four placeholders in the order region, class, region and role; all four arguments are needed
    /// or formatting fails.
    /// </summary>
    public const string sParseUndefinedReference = "Referenced region ({0}) not defined. Used by {1}[{2}], role {3}";
    public const string sMultiLinksNotModifiableInICache = "Multi-end links are not modifiable in ICache";
    public const string sCannotSetLinkObjectReference = "Cannot set a link object reference directly";
    public const string sCannotLinkLinkedSingleLink = "Cannot link this single link. It is already assigned.";
    public const string sCannotLinkAssignedSingleLink = "Cannot link this single link. It is already assigned.";
    public const string sCannotSetOrderNumOnUnassignedLink = "Cannot set the order number when the link is not assigned";
    public const string sCannotSetValueOfNonembeddedLinkInCache = "Cannot set value of non-embedded link in cache";
    public const string sCacheContentMismatch = "Cache contents do not match";
    public const string sIllegalArrayDimension = "The dimensionality of the array is not valid";
    public const string sAllowObjectDestructionMatchingCallMissing = "AllowObjectDestruction called without a previous matching call to DelayObjectDestruction";
    public const string sObjectNotDestroyable = "object is not destroyable. It is either modified or existing.";
    /// <summary>
    /// {0} comes directly before ".InitializeObject", so passing a class name "Shape" yields
    /// "Shape.InitializeObject: Can't instantiate abstract class".
    /// </summary>
    public const string sCantInstansiateAbstract = "{0}.InitializeObject: Can't instantiate abstract class";
    public const string sCannotDestroyDirectly = "Cannot destroy a BoldObject directly. Call Id.Unload to unload from memory or Delete to delete object";
    public const string sNoMemberWithName = "{0}: No member named {1}";
    public const string sCannotMakePersistent = "{0}: Can't make object persistent";
    public const string sCannotMakeLinkPersistent = "{0}: Can't make link object persistent. Linked object is transient.";
    /// <summary>
    /// Three placeholders, with the third shown in parentheses after the dotted pair.
    /// </summary>
    public const string sObjectIDIsInternal = "Internal error {0}.{1} ({2}): Owning object has internal ID";
    public const string sObjectNotAssigned = "The referenced object is null";
    public const string sElementNotObject = "Element is not an object";
    public const string sNoSuitableConstructorFound = "No suitable constructor found";
    public const string sElementIsReadOnly = "Element is ReadOnly";
    public const string sListIsReadOnly = "list is read only";
    public const string sPreDeleteFailed = "object cannot be deleted because PreDelete raised an exception";
    public const string sParameterNotReferingAnEcoObject = "Does not refer to a Eco object";
    public const string sCannotDeleteDeletedObject = "Cannot delete an object that is already deleted";
    public const string sCannotDeleteObject = "Cannot delete object, the relation \"{0}.{1}\" is not empty";
    public const string sCannotSetAssociationEndDirectly = "Cannot set this association end directly";
    public const string sCannotSetOrderNo_NotAReference = "Cannot set order number. Member is not an object reference.";
    /// <summary>
    /// Needs four arguments: class, member, the supplied value and the expected type, in that
    /// order.
    /// </summary>
    public const string sIncompatibleAssignment = "Tried to assign a value to {0}.{1} that is not compatible with the model (was: {2}, expected {3})";
    public const string sNoObjectsInParameter = "No objects in parameter";
    public const string sClassNotVersioned = "Class {0} is not versioned";
    public const string sListOfLinkObjectsIsReadOnly = "List of link objects is read-only";
    public const string sEndOfLinkObjectIsReadOnly = "End of link object is read-only";
    public const string sMemberIsDerived = "Member is derived";
    public const string sDerivedAssociationIsReadOnly = "derived association is read-only";
    public const string sEnumeratorIsPositionedBeforeFirstElement = "Enumerator is positioned before first element";
    public const string sEnumeratorIsPositionedAfterLastElement = "Enumerator is positioned after last element";
    public const string sClassIsNotInModel = "Class {0} is not a part of the runtime model. Check your packages";
    public const string sStringTooLong = "String length exceeds maximum value";
    /// <summary>
    /// Member-level variant taking three arguments; the next constant is the class-level form with
    /// two.
    /// </summary>
    public const string sMemberFailureMessage = "Operation {0} failed for {1}.{2}";
    public const string sClassFailureMessage = "Operation {0} failed for {1}";
    public const string sObjectsBelongToDifferentEcoSpace = "Objects belong to different EcoSpaces";
    public const string sEcoTypeLacksNetClass = "Eco type {0} lacks corresponding .NET class";
    public const string sInvalidCallToInternalConstructor = "Invalid call to internal constructor. Call Create(ServiceProvider) instead";
    public const string sUnknownMethodOnClass = "Class {0} has no method called {1}";
    public const string sCannotSetStateAttributeDirectly = "Cannot set State attribute directly";
    public const string sAttributeDoesNotAllowNull = "Attribute {0}.{1} does not allow NULL values";
    /// <summary>
    /// Unlike its neighbours, this name has no leading s, so references must use it exactly as
    /// spelled.
    /// </summary>
    public const string CacheNotActive = "The cache is not active";
    /// <summary>
    /// Five placeholders; "P", "Age", "String", "x", "Int32" give "Trying to set P.Age to a String
    /// (value: x), but it is declared as a Int32".
    /// </summary>
    public const string sIncompatibleTypesInSetAsObject = "Trying to set {0}.{1} to a {2} (value: {3}), but it is declared as a {4}";
    public const string sWrongParamCount = "Trigger {0}: found {1} parameters, expected {2}";
    /// <summary>
    /// {1}[{2}] pairs an index with a name, for example "Trigger Go Parameter 0[amount], Expected
    /// Int32, found String".
    /// </summary>
    public const string sInvalidParamType = "Trigger {0} Parameter {1}[{2}], Expected {3}, found {4}";
    public const string sUnknownStateName = "Statemachine contains no state named {0}";
    public const string sUnknownRegionName = "Statemachine contains no region named {0}";
    public const string sUnknownTriggerName = "Statemachine contains no trigger named {0}";
    /// <summary>
    /// {2} and {3} are two guard bodies, each wrapped in escaped double quotes.
    /// </summary>
    public const string sAmbiguousTransitionsForTrigger = "State {0} has ambiguous transitions for trigger {1}, guards \"{2}\", \"{3}\" both valid";
    public const string sNoValidInitialTransition = "No valid initial transition from State {0} in class {1}";
    /// <summary>
    /// Arguments run trigger, state and class; "Go", "Idle", "Order" give "Unable to find a
    /// transition for trigger Go from state Idle in class Order".
    /// </summary>
    public const string sNoTransition = "Unable to find a transition for trigger {0} from state {1} in class {2}";
  }
  #endregion
  #endregion
}
