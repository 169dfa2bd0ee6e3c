/*
 * Exposes localized message and label strings as static members, each reading the text stored
 * under a fixed key through the inherited GetString. Members without arguments are read-only
 * properties whose getter does the lookup on every access. Members with arguments are methods that
 * look up the text, then pass it with their arguments to String.Format under the invariant
 * culture. Every lookup goes through InternalGetString, so the class holds no state of its own and
 * the order of calls does not matter.
 */
namespace Eco.Handles {
	using System;
	using System.Globalization;
	using System.Resources;
	using Eco.Globalization;
	
	/// <summary>
	/// A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	public sealed class HandlesStringRes: StringResources {
		
		/// <summary>
		/// Every member below goes through this method and passes only its key. This method adds
		/// this class's Type as the first argument of the inherited GetString, so a change to how
		/// strings are found needs to touch only this line.
		/// </summary>
		internal static string InternalGetString(string key) {
			// Because this method is internal, other code in the same assembly can read keys
			// directly, including keys that have no typed member here.
			return GetString(typeof(HandlesStringRes), key);
		}

		/// <summary>
		/// The single placeholder of the stored text is filled with param0. String.Format writes a
		/// null param0 as an empty string, and any other object appears as its string form.
		/// </summary>
		public static string sNameNotUnique(object param0) {
			// InvariantCulture controls only how the arguments are rendered, not which language
			// the text comes from. A double of 1234.5 appears as 1234.5 even when the current
			// culture would write 1234,5.
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("sNameNotUnique"), param0);
		}
		
		/// <summary>
		/// Nothing is cached here. Each read of this property, like each parameterless member
		/// below, calls InternalGetString again, so the result is whatever the lookup yields at
		/// that moment.
		/// </summary>
		public static string sCircularReference {
			get {
				// The key literal must match the resource name exactly. Renaming the property
				// leaves this literal unchanged, while editing only the literal makes the getter
				// look up a different key.
				return InternalGetString("sCircularReference");
			}
		}
		
		/// <summary>
		/// Each key is spelled exactly as its member name, so members without the s prefix, such as
		/// this one, use keys without it too.
		/// </summary>
		public static string ComponentCategoryHandles {
			get {
				return InternalGetString("ComponentCategoryHandles");
			}
		}

		public static string sInvalidName(object param0) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("sInvalidName"), param0);
		}
		
		/// <summary>
		/// The sProperty members are the largest group of parameterless keys. Each returns the
		/// stored text as it is, without formatting, so any braces in that text stay literal.
		/// </summary>
		public static string sPropertyPersistenceMapper {
			get {
				return InternalGetString("sPropertyPersistenceMapper");
			}
		}
		
		public static string ComponentCategoryPersistence {
			get {
				return InternalGetString("ComponentCategoryPersistence");
			}
		}
		
		public static string PropertyAllowDeactivateDirty {
			get {
				return InternalGetString("PropertyAllowDeactivateDirty");
			}
		}
		
		public static string sPropertyDefaultLinkFetchStrategy {
			get {
				return InternalGetString("sPropertyDefaultLinkFetchStrategy");
			}
		}
		
		public static string sPropertyOptimisticLocking {
			get {
				return InternalGetString("sPropertyOptimisticLocking");
			}
		}
		
		public static string PropertyEnforceStringLength {
			get {
				return InternalGetString("PropertyEnforceStringLength");
			}
		}
		
		public static string sPropertyUpdateWholeObjects {
			get {
				return InternalGetString("sPropertyUpdateWholeObjects");
			}
		}
		
		public static string sDeactivatingWithDirtyObjects {
			get {
				return InternalGetString("sDeactivatingWithDirtyObjects");
			}
		}
		
		public static string sDeserializingActive {
			get {
				return InternalGetString("sDeserializingActive");
			}
		}
		
		public static string CantChangePMapperOnActiveSystem {
			get {
				return InternalGetString("CantChangePMapperOnActiveSystem");
			}
		}
		
		/// <summary>
		/// The Deserialization keys are split between plain properties and formatting methods.
		/// Moving a message from one form to the other changes every caller, from reading a member
		/// to a call with arguments.
		/// </summary>
		public static string DeserializationStreamEmpty {
			get {
				return InternalGetString("DeserializationStreamEmpty");
			}
		}
		
		public static string DeserializationEndOfStream {
			get {
				return InternalGetString("DeserializationEndOfStream");
			}
		}
		
		public static string DeserializationNoEcoSpace {
			get {
				return InternalGetString("DeserializationNoEcoSpace");
			}
		}

		/// <summary>
		/// With two arguments, the stored text may use {0} and {1}. A {2} in that text would make
		/// String.Format throw FormatException on every call, while leaving {1} out just drops
		/// param1.
		/// </summary>
		public static string DeserializationIncompatibleVersions(object param0, object param1) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("DeserializationIncompatibleVersions"), param0, param1);
		}

		/// <summary>
		/// Arguments are positional: param0 always fills {0} and param1 fills {1}. The text may
		/// therefore place them in any order, for example {1} before {0} in a translation.
		/// </summary>
		public static string DeserializationIncompatibleModels(object param0, object param1) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("DeserializationIncompatibleModels"), param0, param1);
		}
		
		/// <summary>
		/// If the lookup returns null, String.Format throws ArgumentNullException here, whereas a
		/// property member would just return the null.
		/// </summary>
		public static string DeserializationError(object param0) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("DeserializationError"), param0);
		}
		
		public static string sPropertyAddDefaultProperties {
			get {
				return InternalGetString("sPropertyAddDefaultProperties");
			}
		}

		/// <summary>
		/// A format item can carry a format string. If the text held {0:N0}, a param0 of 1000 would
		/// render as 1,000 under the invariant culture, whatever the thread's culture.
		/// </summary>
		public static string ClassLimitReached(object param0) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("ClassLimitReached"), param0);
		}
		
		public static string sPropertyColumns {
			get {
				return InternalGetString("sPropertyColumns");
			}
		}
		
		public static string sPropertyDeriveValue {
			get {
				return InternalGetString("sPropertyDeriveValue");
			}
		}
		
		public static string sPropertyReverseDeriveValue {
			get {
				return InternalGetString("sPropertyReverseDeriveValue");
			}
		}
		
		public static string sPropertyAddDefaultNestings {
			get {
				return InternalGetString("sPropertyAddDefaultNestings");
			}
		}
		
		public static string sPropertyEnabled {
			get {
				return InternalGetString("sPropertyEnabled");
			}
		}
		
		public static string sPropertyVariables {
			get {
				return InternalGetString("sPropertyVariables");
			}
		}
		
		public static string sPropertyAddExternalId {
			get {
				return InternalGetString("sPropertyAddExternalId");
			}
		}
		
		public static string sPropertyNestings {
			get {
				return InternalGetString("sPropertyNestings");
			}
		}
		
		public static string sPropertyMemberVisibility {
			get {
				return InternalGetString("sPropertyMemberVisibility");
			}
		}
		
		public static string sPropertyAddSelfColumn {
			get {
				return InternalGetString("sPropertyAddSelfColumn");
			}
		}
		
		public static string sPropertyFilterMode {
			get {
				return InternalGetString("sPropertyFilterMode");
			}
		}
		
		public static string sNullRowMode {
			get {
				return InternalGetString("sNullRowMode");
			}
		}
		
		public static string sPropertyAllowNew {
			get {
				return InternalGetString("sPropertyAllowNew");
			}
		}
		
		public static string sPropertySupportSorting {
			get {
				return InternalGetString("sPropertySupportSorting");
			}
		}
		
		public static string sPropertyFilter {
			get {
				return InternalGetString("sPropertyFilter");
			}
		}

		/// <summary>
		/// Every argument is typed object, so a value-type argument is boxed. The message string is
		/// built again on each call.
		/// </summary>
		public static string HandleHasNoPropertyNamedSo(object param0) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("HandleHasNoPropertyNamedSo"), param0);
		}

		/// <summary>
		/// Both values are rendered by the invariant culture. Integers such as 12 and 1500 appear
		/// as 12 and 1500 with no group separator, unless the format item asks for one, as {1:N0}
		/// would give 1,500.
		/// </summary>
		public static string ParameterRowIsOutOfRange(object param0, object param1) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("ParameterRowIsOutOfRange"), param0, param1);
		}
		
		public static string sPropertyColumnName {
			get {
				return InternalGetString("sPropertyColumnName");
			}
		}
		
		public static string sPropertyIsReadOnly {
			get {
				return InternalGetString("sPropertyIsReadOnly");
			}
		}
		
		public static string sPropertyAsExternalId {
			get {
				return InternalGetString("sPropertyAsExternalId");
			}
		}
		
		public static string sPropertyNesting {
			get {
				return InternalGetString("sPropertyNesting");
			}
		}
		
		public static string sPropertyNested {
			get {
				return InternalGetString("sPropertyNested");
			}
		}
		
		public static string sPropertyDerivationExpression {
			get {
				return InternalGetString("sPropertyDerivationExpression");
			}
		}
		
		public static string sPropertyNullElementRepresentation {
			get {
				return InternalGetString("sPropertyNullElementRepresentation");
			}
		}
		
		public static string sPropertyTypeName {
			get {
				return InternalGetString("sPropertyTypeName");
			}
		}
		
		/// <summary>
		/// sHandleHasNoEcoSpace and sEcoSpaceNotSet are separate entries, and each resolves only
		/// through its own literal, so their texts can be edited independently.
		/// </summary>
		public static string sVariableRoot {
			get {
				return InternalGetString("sVariableRoot");
			}
		}
		
		public static string sNotConnected {
			get {
				return InternalGetString("sNotConnected");
			}
		}

		public static string sNotATypeSystemProvider(object param0) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("sNotATypeSystemProvider"), param0);
		}
		
		public static string sPropertyStaticValueTypeName {
			get {
				return InternalGetString("sPropertyStaticValueTypeName");
			}
		}

		/// <summary>
		/// Any object is accepted here; an object that is not IFormattable appears as its ToString
		/// result.
		/// </summary>
		public static string sGetTypeSystemServiceMissing(object param0) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("sGetTypeSystemServiceMissing"), param0);
		}
		
		public static string sTypeSystemProblems {
			get {
				return InternalGetString("sTypeSystemProblems");
			}
		}
		
		public static string sPropertyEcoSpaceTypeName {
			get {
				return InternalGetString("sPropertyEcoSpaceTypeName");
			}
		}

		public static string UnknownTypeName(object param0) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("UnknownTypeName"), param0);
		}
		
		public static string sHandleHasNoStaticValueTypeName {
			get {
				return InternalGetString("sHandleHasNoStaticValueTypeName");
			}
		}
		
		public static string sHandleHasNoEcoSpaceTypeName {
			get {
				return InternalGetString("sHandleHasNoEcoSpaceTypeName");
			}
		}

		public static string sUnableToResolveEcoSpaceTypeName(object param0) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("sUnableToResolveEcoSpaceTypeName"), param0);
		}
		
		public static string sHandleHasNoEcoSpace {
			get {
				return InternalGetString("sHandleHasNoEcoSpace");
			}
		}

		/// <summary>
		/// sTypeMismatchInHandle and sStaticTypeNotMatching each take two arguments. Nothing here
		/// checks them, so callers must pass them in the order the stored text expects.
		/// </summary>
		public static string sTypeMismatchInHandle(object param0, object param1) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("sTypeMismatchInHandle"), param0, param1);
		}
		
		public static string sPropertyExpression {
			get {
				return InternalGetString("sPropertyExpression");
			}
		}
		
		public static string sPropertyInitialValues {
			get {
				return InternalGetString("sPropertyInitialValues");
			}
		}
		
		public static string sPropertyMaxAnswers {
			get {
				return InternalGetString("sPropertyMaxAnswers");
			}
		}
		
		public static string sPropertyOffset {
			get {
				return InternalGetString("sPropertyOffset");
			}
		}

		public static string sStaticTypeNotMatching(object param0, object param1) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("sStaticTypeNotMatching"), param0, param1);
		}
		
		public static string sOclPSHandleNotConnected {
			get {
				return InternalGetString("sOclPSHandleNotConnected");
			}
		}
		
		public static string sOclPSHandleUnableToFindService {
			get {
				return InternalGetString("sOclPSHandleUnableToFindService");
			}
		}
		
		public static string sPropertyVariableName {
			get {
				return InternalGetString("sPropertyVariableName");
			}
		}
		
		public static string sPropertyElementHandle {
			get {
				return InternalGetString("sPropertyElementHandle");
			}
		}
		
		public static string sPropertyOclVariableCollection {
			get {
				return InternalGetString("sPropertyOclVariableCollection");
			}
		}
		
		/// <summary>
		/// sEcoSpaceNotSet, sRootContextNotSet and their neighbours only return text. This class
		/// raises no error with it; throwing is up to the caller.
		/// </summary>
		public static string sEcoSpaceNotSet {
			get {
				return InternalGetString("sEcoSpaceNotSet");
			}
		}
		
		public static string sRootContextNotSet {
			get {
				return InternalGetString("sRootContextNotSet");
			}
		}
		
		public static string sTypeOfValueUnknown {
			get {
				return InternalGetString("sTypeOfValueUnknown");
			}
		}
		
		public static string sElementBelongsToAnotherEcoSpace {
			get {
				return InternalGetString("sElementBelongsToAnotherEcoSpace");
			}
		}
		
		public static string sPropertyRootHandle {
			get {
				return InternalGetString("sPropertyRootHandle");
			}
		}
		
		public static string HandleNotEnabled {
			get {
				return InternalGetString("HandleNotEnabled");
			}
		}
		
		public static string sPropertyAddRootVariables {
			get {
				return InternalGetString("sPropertyAddRootVariables");
			}
		}
		
		/// <summary>
		/// The sCategory keys form one group and the ComponentCategory keys another. Both are plain
		/// lookups and differ only in how their keys are spelled.
		/// </summary>
		public static string sCategoryPresentation {
			get {
				return InternalGetString("sCategoryPresentation");
			}
		}
		
		public static string ComponentCategoryDroopyEyes {
			get {
				return InternalGetString("ComponentCategoryDroopyEyes");
			}
		}
		
		public static string sCategoryPersistence {
			get {
				return InternalGetString("sCategoryPersistence");
			}
		}
		
		public static string sCategoryOCL {
			get {
				return InternalGetString("sCategoryOCL");
			}
		}
		
		public static string sCategoryConnections {
			get {
				return InternalGetString("sCategoryConnections");
			}
		}
		
		public static string sCategoryTypes {
			get {
				return InternalGetString("sCategoryTypes");
			}
		}
		
		public static string sCategoryBinding {
			get {
				return InternalGetString("sCategoryBinding");
			}
		}
		
		public static string sCategoryNesting {
			get {
				return InternalGetString("sCategoryNesting");
			}
		}
		
		public static string sCategoryDerivation {
			get {
				return InternalGetString("sCategoryDerivation");
			}
		}
		
		public static string sCategoryBehaviour {
			get {
				return InternalGetString("sCategoryBehaviour");
			}
		}
		
		public static string sDescriptorIsNotAProperty {
			get {
				return InternalGetString("sDescriptorIsNotAProperty");
			}
		}

		public static string sInternalIDFromOtherEcoSpace {
			get {
				return InternalGetString("sInternalIDFromOtherEcoSpace");
			}
		}

		/// <summary>
		/// Because param0 is typed object, a string, an integer or null all compile; a null leaves
		/// an empty slot in the message.
		/// </summary>
		public static string sInvalidClassId(object param0) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("sInvalidClassId"), param0);
		}

		public static string sClassIsAbstract(object param0) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("sClassIsAbstract"), param0);
		}
		
		public static string sOwnerNotSet {
			get {
				return InternalGetString("sOwnerNotSet");
			}
		}
		
		public static string sNoObjectsInParameter {
			get {
				return InternalGetString("sNoObjectsInParameter");
			}
		}
		
		public static string sClassNotVersioned(object param0) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("sClassNotVersioned"), param0);
		}
		
		public static string sNoMemberWithName(object param0) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("sNoMemberWithName"), param0);
		}
		
		public static string sObjectIsDirtyOrTransient {
			get {
				return InternalGetString("sObjectIsDirtyOrTransient");
			}
		}
		
		public static string sObjectIsTransient {
			get {
				return InternalGetString("sObjectIsTransient");
			}
		}

		public static string sMemberIsDerived {
			get {
				return InternalGetString("sMemberIsDerived");
			}
		}

		public static string sClassHasNoModelId(object param0) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("sClassHasNoModelId"), param0);
		}
		
		public static string sNoPersistenceControllerAvailable {
			get {
				return InternalGetString("sNoPersistenceControllerAvailable");
			}
		}
		
		public static string sListContainsNullLocator {
			get {
				return InternalGetString("sListContainsNullLocator");
			}
		}
		
		public static string sCantUpdateTransientObject {
			get {
				return InternalGetString("sCantUpdateTransientObject");
			}
		}
		
		public static string sForeignObjectsInUpdateDatabase {
			get {
				return InternalGetString("sForeignObjectsInUpdateDatabase");
			}
		}
		
		public static string sCantAccessVersionInfoWithoutAPersistenceMapper {
			get {
				return InternalGetString("sCantAccessVersionInfoWithoutAPersistenceMapper");
			}
		}
		
		public static string sSupportsSyncIsNotEnabled {
			get {
				return InternalGetString("sSupportsSyncIsNotEnabled");
			}
		}
		
		/// <summary>
		/// From sNoRuntimeLicense through LicenseStatus the members are plain lookups, except
		/// sTrialLicense and sFreeVersion, the only two in that run that take an argument.
		/// </summary>
		public static string sNoRuntimeLicense {
			get {
				return InternalGetString("sNoRuntimeLicense");
			}
		}
		
		public static string sWrongIDE {
			get {
				return InternalGetString("sWrongIDE");
			}
		}
		
		public static string sWrongIDEShort {
			get {
				return InternalGetString("sWrongIDEShort");
			}
		}
		
		public static string sNoLicense {
			get {
				return InternalGetString("sNoLicense");
			}
		}

		public static string sTrialLicense(object param0) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("sTrialLicense"), param0);
		}

		public static string sFreeVersion(object param0) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("sFreeVersion"), param0);
		}
		
		public static string sExpired {
			get {
				return InternalGetString("sExpired");
			}
		}
		
		public static string sLicensedForDifferentIDE {
			get {
				return InternalGetString("sLicensedForDifferentIDE");
			}
		}
		
		/// <summary>
		/// s4pack and s8pack are ordinary keys. The digits are part of the key text and have no
		/// meaning in this code.
		/// </summary>
		public static string s4pack {
			get {
				return InternalGetString("s4pack");
			}
		}
		
		public static string s8pack {
			get {
				return InternalGetString("s8pack");
			}
		}
		
		public static string sSiteLicense {
			get {
				return InternalGetString("sSiteLicense");
			}
		}
		
		public static string sSingleUserLicense {
			get {
				return InternalGetString("sSingleUserLicense");
			}
		}
		
		public static string sNotLicensed {
			get {
				return InternalGetString("sNotLicensed");
			}
		}
		
		public static string sLicenseHasExpired {
			get {
				return InternalGetString("sLicenseHasExpired");
			}
		}
		
		public static string sExpiredShort {
			get {
				return InternalGetString("sExpiredShort");
			}
		}
		
		public static string LicenseStatus {
			get {
				return InternalGetString("LicenseStatus");
			}
		}

		public static string sObjectNotFoundInFile {
			get {
				return InternalGetString("sObjectNotFoundInFile");
			}
		}
		
		public static string sListIsReadOnly {
			get {
				return InternalGetString("sListIsReadOnly");
			}
		}
		
		/// <summary>
		/// From sCannotSetAssociationEndDirectly to sObjectNotDestroyable every member is a
		/// parameterless lookup, so none of these texts can include values supplied by the caller.
		/// </summary>
		public static string sCannotSetAssociationEndDirectly {
			get {
				return InternalGetString("sCannotSetAssociationEndDirectly");
			}
		}
		
		public static string sCannotSetOrderNo_NotAReference {
			get {
				return InternalGetString("sCannotSetOrderNo_NotAReference");
			}
		}
		
		public static string sMultiLinksNotModifiableInICache {
			get {
				return InternalGetString("sMultiLinksNotModifiableInICache");
			}
		}
		
		public static string sCannotSetLinkObjectReference {
			get {
				return InternalGetString("sCannotSetLinkObjectReference");
			}
		}
		
		public static string sCannotLinkLinkedSingleLink {
			get {
				return InternalGetString("sCannotLinkLinkedSingleLink");
			}
		}

		public static string sCannotLinkAssignedSingleLink {
			get {
				return InternalGetString("sCannotLinkAssignedSingleLink");
			}
		}
		
		public static string sCannotSetOrderNumOnUnassignedLink {
			get {
				return InternalGetString("sCannotSetOrderNumOnUnassignedLink");
			}
		}
		
		public static string sCannotSetValueOfNonembeddedLinkInCache {
			get {
				return InternalGetString("sCannotSetValueOfNonembeddedLinkInCache");
			}
		}
		
		public static string sCacheContentMismatch {
			get {
				return InternalGetString("sCacheContentMismatch");
			}
		}

		public static string sObjectNotDestroyable {
			get {
				return InternalGetString("sObjectNotDestroyable");
			}
		}
		
		public static string sCantInstansiateAbstract(object param0) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("sCantInstansiateAbstract"), param0);
		}
		
		/// <summary>
		/// String.Format has no overload with four separate arguments, so the compiler packs them
		/// into an object array for the params overload. The text may use {0} to {3}.
		/// </summary>
		public static string sIncompatibleAssignment(object param0, object param1, object param2, object param3) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("sIncompatibleAssignment"), param0, param1, param2, param3);
		}
		
		public static string sPropertyFileName {
			get {
				return InternalGetString("sPropertyFileName");
			}
		}
		
		public static string sPropertyCacheData {
			get {
				return InternalGetString("sPropertyCacheData");
			}
		}
		
		public static string sWrongPMapperReturned {
			get {
				return InternalGetString("sWrongPMapperReturned");
			}
		}
		
		public static string sPersistenceHandleIsActive {
			get {
				return InternalGetString("sPersistenceHandleIsActive");
			}
		}

		/// <summary>
		/// The keys from sPropertyFileName to sFileWrittenSinceLastAccess likewise take no
		/// arguments.
		/// </summary>
		public static string sInconsistentUmlRtModel {
			get {
				return InternalGetString("sInconsistentUmlRtModel");
			}
		}
		
		public static string sFileIsInconsistent {
			get {
				return InternalGetString("sFileIsInconsistent");
			}
		}
		
		public static string sFileWrittenSinceLastAccess {
			get {
				return InternalGetString("sFileWrittenSinceLastAccess");
			}
		}

		public static string sPreconditionsNotAllowed {
			get {
				return InternalGetString("sPreconditionsNotAllowed");
			}
		}

		/// <summary>
		/// An enum value passed as param0 shows its member name, since enums format by name under
		/// the default format.
		/// </summary>
		public static string sUnsupportedCondition(object param0) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("sUnsupportedCondition"), param0);
		}
		
		public static string sPropertySyncHandler {
			get {
				return InternalGetString("sPropertySyncHandler");
			}
		}
		
		public static string sSyncNotActive {
			get {
				return InternalGetString("sSyncNotActive");
			}
		}

		/// <summary>
		/// If an Exception is passed as either argument, it appears as its ToString text, which
		/// includes its type name, message and stack trace.
		/// </summary>
		public static string sFailedToLoadXmlFile(object param0, object param1) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("sFailedToLoadXmlFile"), param0, param1);
		}
		
		public static string UnknownAutoincKey {
			get {
				return InternalGetString("UnknownAutoincKey");
			}
		}
		
		public static string sHelpSetFilename {
			get {
				return InternalGetString("sHelpSetFilename");
			}
		}
		
		public static string sSpecifyXmlFile {
			get {
				return InternalGetString("sSpecifyXmlFile");
			}
		}
		
		public static string sXmlFileFilter {
			get {
				return InternalGetString("sXmlFileFilter");
			}
		}

		/// <summary>
		/// Two arguments are formatted; the stored text decides which of them actually appear.
		/// </summary>
		public static string FilenameNotSet(object param0, object param1) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("FilenameNotSet"), param0, param1);
		}

		/// <summary>
		/// With five arguments, the most of any member here, the text can use {0} through {4}. A
		/// text that uses fewer simply leaves the rest out.
		/// </summary>
		public static string UnableToHandleAttribute(object param0, object param1, object param2, object param3, object param4) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("UnableToHandleAttribute"), param0, param1, param2, param3, param4);
		}

		/// <summary>
		/// InvalidAssociatedType and UnknownAssociatedType take four and three arguments. A
		/// translation must keep its placeholder indices below those counts, or the call throws
		/// FormatException.
		/// </summary>
		public static string InvalidAssociatedType(object param0, object param1, object param2, object param3) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("InvalidAssociatedType"), param0, param1, param2, param3);
		}

		public static string UnknownAssociatedType(object param0, object param1, object param2) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("UnknownAssociatedType"), param0, param1, param2);
		}

		public static string UnknownAttribute(object param0, object param1) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("UnknownAttribute"), param0, param1);
		}

		public static string UnknownLink(object param0, object param1) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("UnknownLink"), param0, param1);
		}

		public static string ObjectWithNoId(object param0) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("ObjectWithNoId"), param0);
		}

		public static string UnknownClass(object param0) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("UnknownClass"), param0);
		}
		
		/// <summary>
		/// This is the only property among the members from FilenameNotSet to the end; all the
		/// others there are formatting methods.
		/// </summary>
		public static string XmlDocumentContainsNoDatablock {
			get {
				return InternalGetString("XmlDocumentContainsNoDatablock");
			}
		}

		/// <summary>
		/// Four arguments again go through the params array overload of String.Format.
		/// </summary>
		public static string FailedCodederivedMember(object param0, object param1, object param2, object param3) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("FailedCodederivedMember"), param0, param1, param2, param3);
		}

		public static string RecursivelyDerivedMember(object param0, object param1) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("RecursivelyDerivedMember"), param0, param1);
		}

		/// <summary>
		/// TriedToAddNullToMultilink and TriedToInsertNullIntoMultilink have the same two-argument
		/// shape but separate keys, so their texts can differ.
		/// </summary>
		public static string TriedToAddNullToMultilink(object param0, object param1) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("TriedToAddNullToMultilink"), param0, param1);
		}

		public static string TriedToInsertNullIntoMultilink(object param0, object param1) {
			return String.Format(CultureInfo.InvariantCulture, InternalGetString("TriedToInsertNullIntoMultilink"), param0, param1);
		}
	}
}
