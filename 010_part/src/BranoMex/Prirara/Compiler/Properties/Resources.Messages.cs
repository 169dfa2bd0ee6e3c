// Message properties the Format* methods of the resource class read but no slice held;
// each reads the key its CompilerMessageKeys constant names (or, for a message no constant names, a key of the
// same form).
namespace BranoMex.Prirara.Compiler.Properties {
    public partial class Resources {
        public static string AmbiguousOverload {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAmbiguousOverload, resourceCulture);
            }
        }
        public static string AncesterMethodNameCaseDoesntMatchInterface {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAncesterMethodNameCaseDoesntMatchInterface, resourceCulture);
            }
        }
        public static string AspectMaximumGenerics {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAspectMaximumGenerics, resourceCulture);
            }
        }
        public static string AspectMinimumGenerics {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAspectMinimumGenerics, resourceCulture);
            }
        }
        public static string AspectMustBeExternalType {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAspectMustBeExternalType, resourceCulture);
            }
        }
        public static string AspectRequiresBaseClass {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAspectRequiresBaseClass, resourceCulture);
            }
        }
        public static string AspectRequiresConstant {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAspectRequiresConstant, resourceCulture);
            }
        }
        public static string AspectRequiresEvent {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAspectRequiresEvent, resourceCulture);
            }
        }
        public static string AspectRequiresField {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAspectRequiresField, resourceCulture);
            }
        }
        public static string AspectRequiresInterface {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAspectRequiresInterface, resourceCulture);
            }
        }
        public static string AspectRequiresMethod {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAspectRequiresMethod, resourceCulture);
            }
        }
        public static string AspectRequiresProperty {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAspectRequiresProperty, resourceCulture);
            }
        }
        public static string AssertClassNotFound {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAssertClassNotFound, resourceCulture);
            }
        }
        public static string AttributeOnlyAllowedOnce {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAttributeOnlyAllowedOnce, resourceCulture);
            }
        }
        public static string CannotApplyAttribute2 {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotApplyAttribute2, resourceCulture);
            }
        }
        public static string CannotAssignAnonymousBlockToType {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotAssignAnonymousBlockToType, resourceCulture);
            }
        }
        public static string CannotAssignValueToReadonlyVar {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotAssignValueToReadonlyVar, resourceCulture);
            }
        }
        public static string CannotCallInstanceMemberOnType {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotCallInstanceMemberOnType, resourceCulture);
            }
        }
        public static string CannotCast {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotCast, resourceCulture);
            }
        }
        public static string CannotCreateAbstractClass {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotCreateAbstractClass, resourceCulture);
            }
        }
        public static string CannotCreateClassRef {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotCreateClassRef, resourceCulture);
            }
        }
        public static string CannotCreateInterface {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotCreateInterface, resourceCulture);
            }
        }
        public static string CannotDescendFromType {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotDescendFromType, resourceCulture);
            }
        }
        public static string CannotFindPropertyGetter {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotFindPropertyGetter, resourceCulture);
            }
        }
        public static string CannotFindPropertyReadOverload {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotFindPropertyReadOverload, resourceCulture);
            }
        }
        public static string CannotFindPropertySetter {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotFindPropertySetter, resourceCulture);
            }
        }
        public static string CannotFindPropertyWriteOverload {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotFindPropertyWriteOverload, resourceCulture);
            }
        }
        public static string CannotHaveItselfAsConstraint {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotHaveItselfAsConstraint, resourceCulture);
            }
        }
        public static string CannotImplementInterfaceMethodBasedOnNonVirtualAncester {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotImplementInterfaceMethodBasedOnNonVirtualAncester, resourceCulture);
            }
        }
        public static string CannotImplementNonInterface {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotImplementNonInterface, resourceCulture);
            }
        }
        public static string CannotInvokeNonMethod {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotInvokeNonMethod, resourceCulture);
            }
        }
        public static string CannotOverride {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotOverride, resourceCulture);
            }
        }
        public static string CannotOverrideFinal {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotOverrideFinal, resourceCulture);
            }
        }
        public static string CannotResolveImplements {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotResolveImplements, resourceCulture);
            }
        }
        public static string ConversionOperatorInterfaceNotAllowed {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcConversionOperatorInterfaceNotAllowed, resourceCulture);
            }
        }
        public static string DuplicateDefaultPropertyName {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcDuplicateDefaultPropertyName, resourceCulture);
            }
        }
        public static string DuplicateIdentifier {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcDuplicateIdentifier, resourceCulture);
            }
        }
        public static string DuplicateImplements {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcDuplicateImplements, resourceCulture);
            }
        }
        public static string DuplicateOperator {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcDuplicateOperator, resourceCulture);
            }
        }
        public static string EventAddMethodNotImplemented {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcEventAddMethodNotImplemented, resourceCulture);
            }
        }
        public static string EventRemoveMethodNotImplemented {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcEventRemoveMethodNotImplemented, resourceCulture);
            }
        }
        public static string ExceptionDuringAspect {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcExceptionDuringAspect, resourceCulture);
            }
        }
        public static string ExplicitConversionAlreadyExists {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcExplicitConversionAlreadyExists, resourceCulture);
            }
        }
        public static string FutureMethodMissing {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcFutureMethodMissing, resourceCulture);
            }
        }
        public static string GenArrayDimsDoNotMatch {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgArrayDimsDoNotMatch, resourceCulture);
            }
        }
        public static string GenAssemblyDefinedAsFriendlyButCurrentIsMissingPublicKey {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgAssemblyDefinedAsFriendlyButCurrentIsMissingPublicKey, resourceCulture);
            }
        }
        public static string GenAssemblyDefinedAsFriendlyIsntFriendly {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgAssemblyDefinedAsFriendlyIsntFriendly, resourceCulture);
            }
        }
        public static string GenCannotConvertQuotedExpression {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgCannotConvertQuotedExpression, resourceCulture);
            }
        }
        public static string GenCannotLoadPublicKeyFromKeyName {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgCannotLoadPublicKeyFromKeyName, resourceCulture);
            }
        }
        public static string GenCannotOpenFile {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgCannotOpenFile, resourceCulture);
            }
        }
        public static string GenCannotOpenResx {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgCannotOpenResx, resourceCulture);
            }
        }
        public static string GenCannotOpenSourceFile {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgCannotOpenSourceFile, resourceCulture);
            }
        }
        public static string GenCannotSubclassSealed {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgCannotSubclassSealed, resourceCulture);
            }
        }
        public static string GenCannotUseTypeHere {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgCannotUseTypeHere, resourceCulture);
            }
        }
        public static string GenCustomError {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgCustomError, resourceCulture);
            }
        }
        public static string GenDesignableClassNameMissing {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgDesignableClassNameMissing, resourceCulture);
            }
        }
        public static string GenDuplicateCaseItem {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgDuplicateCaseItem, resourceCulture);
            }
        }
        public static string GenDuplicateExportName {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgDuplicateExportName, resourceCulture);
            }
        }
        public static string GenDuplicateReference {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgDuplicateReference, resourceCulture);
            }
        }
        public static string GenDuplicateSourcefile {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgDuplicateSourcefile, resourceCulture);
            }
        }
        public static string GenDuplicateTypeName {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgDuplicateTypeName, resourceCulture);
            }
        }
        public static string GenDuplicateUnmanagedResource {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgDuplicateUnmanagedResource, resourceCulture);
            }
        }
        public static string GenElementWasRemovedButIsStillReference {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgElementWasRemovedButIsStillReference, resourceCulture);
            }
        }
        public static string GenErrorInUnmanagedResourceFile {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgErrorInUnmanagedResourceFile, resourceCulture);
            }
        }
        public static string GenErrorWhileCreatingPDBFile {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgErrorWhileCreatingPDBFile, resourceCulture);
            }
        }
        public static string GenErrorWhileProcessingLicenses1 {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgErrorWhileProcessingLicenses1, resourceCulture);
            }
        }
        public static string GenExceptionWhileCreatingSecurityAttribute {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgExceptionWhileCreatingSecurityAttribute, resourceCulture);
            }
        }
        public static string GenFatalErrorWhileRetrievePublicKey {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgFatalErrorWhileRetrievePublicKey, resourceCulture);
            }
        }
        public static string GenFileNotFound {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgFileNotFound, resourceCulture);
            }
        }
        public static string GenInternalError {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgInternalError, resourceCulture);
            }
        }
        public static string GenInvalidReference {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgInvalidReference, resourceCulture);
            }
        }
        public static string GenInvalidResx {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgInvalidResx, resourceCulture);
            }
        }
        public static string GenInvalidTypeForInlineArray {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgInvalidTypeForInlineArray, resourceCulture);
            }
        }
        public static string GenMissingAssertMethod1 {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgMissingAssertMethod1, resourceCulture);
            }
        }
        public static string GenOutOfTypeRange {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgOutOfTypeRange, resourceCulture);
            }
        }
        public static string GenPPTooManyNestedIncludeFiles {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgPPTooManyNestedIncludeFiles, resourceCulture);
            }
        }
        public static string GenRegAsmError {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgRegAsmError, resourceCulture);
            }
        }
        public static string GenResourceFileNotFound {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgResourceFileNotFound, resourceCulture);
            }
        }
        public static string GenTypeMismatchAssign {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgTypeMismatchAssign, resourceCulture);
            }
        }
        public static string GenTypeMismatchAssignExplicitExists {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgTypeMismatchAssignExplicitExists, resourceCulture);
            }
        }
        public static string GenTypeMismatchCalc {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgTypeMismatchCalc, resourceCulture);
            }
        }
        public static string GenUnableToAddComReference {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgUnableToAddComReference, resourceCulture);
            }
        }
        public static string GenUnableToConvertResource {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgUnableToConvertResource, resourceCulture);
            }
        }
        public static string GenUnableToCreateOutputFile {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgUnableToCreateOutputFile, resourceCulture);
            }
        }
        public static string GenUnableToLoadAssembly {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgUnableToLoadAssembly, resourceCulture);
            }
        }
        public static string GenUnableToLoadDebugInfoGenerationLibrary {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgUnableToLoadDebugInfoGenerationLibrary, resourceCulture);
            }
        }
        public static string GenUnableToLoadPublicKeyFromFile {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgUnableToLoadPublicKeyFromFile, resourceCulture);
            }
        }
        public static string GenUnableToSignWithKeyFromFile {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgUnableToSignWithKeyFromFile, resourceCulture);
            }
        }
        public static string GenericParameterCouldNotBeInfered {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcGenericParameterCouldNotBeInfered, resourceCulture);
            }
        }
        public static string GenericParameterDoesntValidateOnConstaintsFor {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcGenericParameterDoesntValidateOnConstaintsFor, resourceCulture);
            }
        }
        public static string CommaExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCommaExpected, resourceCulture);
            }
        }
        public static string ConstantExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcConstantExpected, resourceCulture);
            }
        }
        public static string GenErrorWhileProcessingLicenses2 {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgErrorWhileProcessingLicenses2, resourceCulture);
            }
        }
        public static string GenUnableToCreateAppdomain {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgUnableToCreateAppdomain, resourceCulture);
            }
        }
        public static string GenUnableToParseFileVersion {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgUnableToParseFileVersion, resourceCulture);
            }
        }
        public static string GenUnableToParseProjectVersion {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgUnableToParseProjectVersion, resourceCulture);
            }
        }
        public static string AbstractEventCannotHaveAddRemoveMember {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAbstractEventCannotHaveAddRemoveMember, resourceCulture);
            }
        }
        public static string AbstractPropertyCannotHaveReadWriteMember {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAbstractPropertyCannotHaveReadWriteMember, resourceCulture);
            }
        }
        public static string AbstractRecord {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAbstractRecord, resourceCulture);
            }
        }
        public static string AccessModifierForImplementsNotAllowedHere {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAccessModifierForImplementsNotAllowedHere, resourceCulture);
            }
        }
        public static string AspectsLibraryNotLoaded {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAspectsLibraryNotLoaded, resourceCulture);
            }
        }
        public static string AsyncMethodCannotHaveResult {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAsyncMethodCannotHaveResult, resourceCulture);
            }
        }
        public static string AsyncMethodCannotHaveVarParams {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAsyncMethodCannotHaveVarParams, resourceCulture);
            }
        }
        public static string AttributePrefixNotAllowedHere {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAttributePrefixNotAllowedHere, resourceCulture);
            }
        }
        public static string AttributeTypeExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAttributeTypeExpected, resourceCulture);
            }
        }
        public static string AttributesCanOnlyBeSpecifiedOnce {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAttributesCanOnlyBeSpecifiedOnce, resourceCulture);
            }
        }
        public static string BeginExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcBeginExpected, resourceCulture);
            }
        }
        public static string ByExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcByExpected, resourceCulture);
            }
        }
        public static string CallExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCallExpected, resourceCulture);
            }
        }
        public static string CannotAbstractOverridenMethod {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotAbstractOverridenMethod, resourceCulture);
            }
        }
        public static string CannotAccessEventField {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotAccessEventField, resourceCulture);
            }
        }
        public static string CannotAddFinalToAbstractOrNonVirtualMethod {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotAddFinalToAbstractOrNonVirtualMethod, resourceCulture);
            }
        }
        public static string CannotApplyAbstract {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotApplyAbstract, resourceCulture);
            }
        }
        public static string CannotApplyAttribute1 {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotApplyAttribute1, resourceCulture);
            }
        }
        public static string CannotApplyAttributesToMultipleParameters {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotApplyAttributesToMultipleParameters, resourceCulture);
            }
        }
        public static string CannotApplyPartial {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotApplyPartial, resourceCulture);
            }
        }
        public static string CannotApplyReadonly {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotApplyReadonly, resourceCulture);
            }
        }
        public static string CannotApplySealed {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotApplySealed, resourceCulture);
            }
        }
        public static string CannotApplyStatic {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotApplyStatic, resourceCulture);
            }
        }
        public static string CannotApplyUnsafe {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotApplyUnsafe, resourceCulture);
            }
        }
        public static string CannotCallAbstractMethod {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotCallAbstractMethod, resourceCulture);
            }
        }
        public static string CannotCallConstructorTwice {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotCallConstructorTwice, resourceCulture);
            }
        }
        public static string CannotCreateDelegateToConditionalMethod {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotCreateDelegateToConditionalMethod, resourceCulture);
            }
        }
        public static string CannotDeriveElementTypeFromIEnumerable {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotDeriveElementTypeFromIEnumerable, resourceCulture);
            }
        }
        public static string CannotExitFromParallelLoop {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotExitFromParallelLoop, resourceCulture);
            }
        }
        public static string CannotFindDefaultProperty {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotFindDefaultProperty, resourceCulture);
            }
        }
        public static string CannotImplementAbstract {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotImplementAbstract, resourceCulture);
            }
        }
        public static string CannotOverrideWithLowerVisibility {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCannotOverrideWithLowerVisibility, resourceCulture);
            }
        }
        public static string ClassConstructorParameters {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcClassConstructorParameters, resourceCulture);
            }
        }
        public static string ClassRecordOrInterfaceExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcClassRecordOrInterfaceExpected, resourceCulture);
            }
        }
        public static string ClassTypeExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcClassTypeExpected, resourceCulture);
            }
        }
        public static string CloseBlockExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCloseBlockExpected, resourceCulture);
            }
        }
        public static string CloseRoundExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcCloseRoundExpected, resourceCulture);
            }
        }
        public static string ColonExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcColonExpected, resourceCulture);
            }
        }
        public static string ConditionalMethodCannotHaveOutParameters {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcConditionalMethodCannotHaveOutParameters, resourceCulture);
            }
        }
        public static string ConditionalMethodCannotHaveResultType {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcConditionalMethodCannotHaveResultType, resourceCulture);
            }
        }
        public static string ConstructorCallNotValidHere {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcConstructorCallNotValidHere, resourceCulture);
            }
        }
        public static string ConstructorExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcConstructorExpected, resourceCulture);
            }
        }
        public static string ConstructorShouldBeNameless {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcConstructorShouldBeNameless, resourceCulture);
            }
        }
        public static string DefaultParametersHaveToBeDefinedInTheInterfaceSection {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcDefaultParametersHaveToBeDefinedInTheInterfaceSection, resourceCulture);
            }
        }
        public static string DefaultValueCannotApplyToMultipleItems {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcDefaultValueCannotApplyToMultipleItems, resourceCulture);
            }
        }
        public static string DefaultValuesAreNotEqual {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcDefaultValuesAreNotEqual, resourceCulture);
            }
        }
        public static string DefaultValuesCanOnlyBeSpecifiedOnce {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcDefaultValuesCanOnlyBeSpecifiedOnce, resourceCulture);
            }
        }
        public static string DelegateExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcDelegateExpected, resourceCulture);
            }
        }
        public static string DirectiveNotSupportedHere {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcDirectiveNotSupportedHere, resourceCulture);
            }
        }
        public static string DoExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcDoExpected, resourceCulture);
            }
        }
        public static string DuplicateExceptType {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcDuplicateExceptType, resourceCulture);
            }
        }
        public static string DuplicateGenericConstraint {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcDuplicateGenericConstraint, resourceCulture);
            }
        }
        public static string DuplicateXMLComment {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcDuplicateXMLComment, resourceCulture);
            }
        }
        public static string EndExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcEndExpected, resourceCulture);
            }
        }
        public static string EndPeriodExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcEndPeriodExpected, resourceCulture);
            }
        }
        public static string EnumRequiresIntegerConstant {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcEnumRequiresIntegerConstant, resourceCulture);
            }
        }
        public static string EqualsExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcEqualsExpected, resourceCulture);
            }
        }
        public static string EventAssignmentExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcEventAssignmentExpected, resourceCulture);
            }
        }
        public static string EventMustBeDelegateType {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcEventMustBeDelegateType, resourceCulture);
            }
        }
        public static string EventMustHaveAddRemoveMember {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcEventMustHaveAddRemoveMember, resourceCulture);
            }
        }
        public static string EventsNotAllowedInReadonlyClasses {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcEventsNotAllowedInReadonlyClasses, resourceCulture);
            }
        }
        public static string ExpressionTypeNotSupportedBySystemExpression {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcExpressionTypeNotSupportedBySystemExpression, resourceCulture);
            }
        }
        public static string ExternalMethodMustBeStatic {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcExternalMethodMustBeStatic, resourceCulture);
            }
        }
        public static string FinalizeIsAReservedName {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcFinalizeIsAReservedName, resourceCulture);
            }
        }
        public static string FinalizerCannotBeStatic {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcFinalizerCannotBeStatic, resourceCulture);
            }
        }
        public static string FinalizerCannotHaveParameters {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcFinalizerCannotHaveParameters, resourceCulture);
            }
        }
        public static string FlagsAttributeIsNotSupported {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcFlagsAttributeIsNotSupported, resourceCulture);
            }
        }
        public static string FunctionDeclarationExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcFunctionDeclarationExpected, resourceCulture);
            }
        }
        public static string GenRecursiveConstructorCall {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgRecursiveConstructorCall, resourceCulture);
            }
        }
        public static string GenericInParametersCanOnlyBeUsedInInputParameters {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcGenericInParametersCanOnlyBeUsedInInputParameters, resourceCulture);
            }
        }
        public static string GenericOutParametersCanOnlyBeUsedOutInputParameters {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcGenericOutParametersCanOnlyBeUsedOutInputParameters, resourceCulture);
            }
        }
        public static string GenericParameterMismatch {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcGenericParameterMismatch, resourceCulture);
            }
        }
        public static string GenericParametersNotExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcGenericParametersNotExpected, resourceCulture);
            }
        }
        public static string GenericVarianceOnlyAllowedOnDelegatesAndInterfaces {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcGenericVarianceOnlyAllowedOnDelegatesAndInterfaces, resourceCulture);
            }
        }
        public static string GenericsNotSupported {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcGenericsNotSupported, resourceCulture);
            }
        }
        public static string GlobalMembersNotAllowed {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcGlobalMembersNotAllowed, resourceCulture);
            }
        }
        public static string GreaterExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcGreaterExpected, resourceCulture);
            }
        }
        public static string ArrayExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcArrayExpected, resourceCulture);
            }
        }
        public static string AssignmentExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcAssignmentExpected, resourceCulture);
            }
        }
        // Read by the code model (009_b).
        public static string AnonymousType {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.MsgCMAnonymousType, resourceCulture);
            }
        }
        public static string AnonymousTypeName {
            get {
                return ResourceManagerInstance.GetString("msgCMAnonymousTypeName", resourceCulture);
            }
        }
        public static string AnyTypeName {
            get {
                return ResourceManagerInstance.GetString("msgCMAnyTypeName", resourceCulture);
            }
        }
        public static string ArrayTypeName {
            get {
                return ResourceManagerInstance.GetString("msgCMArrayTypeName", resourceCulture);
            }
        }
        public static string AssertConditionHint {
            get {
                return ResourceManagerInstance.GetString("msgCMAssertConditionHint", resourceCulture);
            }
        }
        public static string AssertHint {
            get {
                return ResourceManagerInstance.GetString("msgCMAssertHint", resourceCulture);
            }
        }
        public static string AssertMessageHint {
            get {
                return ResourceManagerInstance.GetString("msgCMAssertMessageHint", resourceCulture);
            }
        }
        public static string AssertWithMessageHint {
            get {
                return ResourceManagerInstance.GetString("msgCMAssertWithMessageHint", resourceCulture);
            }
        }
        public static string AssignedHint {
            get {
                return ResourceManagerInstance.GetString("msgCMAssignedHint", resourceCulture);
            }
        }
        public static string AssignedValueHint {
            get {
                return ResourceManagerInstance.GetString("msgCMAssignedValueHint", resourceCulture);
            }
        }
        public static string ChrHint {
            get {
                return ResourceManagerInstance.GetString("msgCMChrHint", resourceCulture);
            }
        }
        public static string ChrValueHint {
            get {
                return ResourceManagerInstance.GetString("msgCMChrValueHint", resourceCulture);
            }
        }
        public static string DecByHint {
            get {
                return ResourceManagerInstance.GetString("msgCMDecByHint", resourceCulture);
            }
        }
        public static string DecDecrementHint {
            get {
                return ResourceManagerInstance.GetString("msgCMDecDecrementHint", resourceCulture);
            }
        }
        public static string DecHint {
            get {
                return ResourceManagerInstance.GetString("msgCMDecHint", resourceCulture);
            }
        }
        public static string DecVariableHint {
            get {
                return ResourceManagerInstance.GetString("msgCMDecVariableHint", resourceCulture);
            }
        }
        public static string DefaultHint {
            get {
                return ResourceManagerInstance.GetString("msgCMDefaultHint", resourceCulture);
            }
        }
        public static string DefaultTypeHint {
            get {
                return ResourceManagerInstance.GetString("msgCMDefaultTypeHint", resourceCulture);
            }
        }
        public static string DefaultValueHint {
            get {
                return ResourceManagerInstance.GetString("msgCMDefaultValueHint", resourceCulture);
            }
        }
        public static string DisposeAndNilHint {
            get {
                return ResourceManagerInstance.GetString("msgCMDisposeAndNilHint", resourceCulture);
            }
        }
        public static string DisposeAndNilVariableHint {
            get {
                return ResourceManagerInstance.GetString("msgCMDisposeAndNilVariableHint", resourceCulture);
            }
        }
        public static string DisposeAndNilVariableType {
            get {
                return ResourceManagerInstance.GetString("msgCMDisposeAndNilVariableType", resourceCulture);
            }
        }
        public static string ErrBaseAspectsNotLoaded {
            get {
                return ResourceManagerInstance.GetString("msgCMErrBaseAspectsNotLoaded", resourceCulture);
            }
        }
        /// <summary>The code model's message, with its parts filled in.</summary>
        public static string ErrQueryMethodNotFound(object arg0) {
            return string.Format(resourceCulture, ResourceManagerInstance.GetString("msgCMErrQueryMethodNotFound", resourceCulture), arg0);
        }
        public static string ExpressionExpected {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.MsgCMExpressionExpected, resourceCulture);
            }
        }
        public static string Field {
            get {
                return ResourceManagerInstance.GetString("msgCMField", resourceCulture);
            }
        }
        public static string FutureAssignedHint {
            get {
                return ResourceManagerInstance.GetString("msgCMFutureAssignedHint", resourceCulture);
            }
        }
        public static string HighHint {
            get {
                return ResourceManagerInstance.GetString("msgCMHighHint", resourceCulture);
            }
        }
        public static string HighValueHint {
            get {
                return ResourceManagerInstance.GetString("msgCMHighValueHint", resourceCulture);
            }
        }
        public static string IifConditionHint {
            get {
                return ResourceManagerInstance.GetString("msgCMIifConditionHint", resourceCulture);
            }
        }
        public static string IifFalseHint {
            get {
                return ResourceManagerInstance.GetString("msgCMIifFalseHint", resourceCulture);
            }
        }
        public static string IifHint {
            get {
                return ResourceManagerInstance.GetString("msgCMIifHint", resourceCulture);
            }
        }
        public static string IifTrueHint {
            get {
                return ResourceManagerInstance.GetString("msgCMIifTrueHint", resourceCulture);
            }
        }
        public static string IncByHint {
            get {
                return ResourceManagerInstance.GetString("msgCMIncByHint", resourceCulture);
            }
        }
        public static string IncHint {
            get {
                return ResourceManagerInstance.GetString("msgCMIncHint", resourceCulture);
            }
        }
        public static string IncIncrementHint {
            get {
                return ResourceManagerInstance.GetString("msgCMIncIncrementHint", resourceCulture);
            }
        }
        public static string IncVariableHint {
            get {
                return ResourceManagerInstance.GetString("msgCMIncVariableHint", resourceCulture);
            }
        }
        public static string Indexer {
            get {
                return ResourceManagerInstance.GetString("msgCMIndexer", resourceCulture);
            }
        }
        public static string IndexerSetter {
            get {
                return ResourceManagerInstance.GetString("msgCMIndexerSetter", resourceCulture);
            }
        }
        public static string InternalError {
            get {
                return ResourceManagerInstance.GetString(CompilerMessageKeys.EcgInternalError, resourceCulture);
            }
        }
        /// <summary>The code model's message, with its parts filled in.</summary>
        public static string IsNotAClassMember(object arg0, object arg1) {
            return string.Format(resourceCulture, ResourceManagerInstance.GetString("msgCMIsNotAClassMember", resourceCulture), arg0, arg1);
        }
        /// <summary>The code model's message, with its parts filled in.</summary>
        public static string IsNotAMember(object arg0, object arg1) {
            return string.Format(resourceCulture, ResourceManagerInstance.GetString("msgCMIsNotAMember", resourceCulture), arg0, arg1);
        }
        public static string LengthHint {
            get {
                return ResourceManagerInstance.GetString("msgCMLengthHint", resourceCulture);
            }
        }
        public static string LengthValueHint {
            get {
                return ResourceManagerInstance.GetString("msgCMLengthValueHint", resourceCulture);
            }
        }
        public static string LengthValueTypeName {
            get {
                return ResourceManagerInstance.GetString("msgCMLengthValueTypeName", resourceCulture);
            }
        }
        public static string LowHint {
            get {
                return ResourceManagerInstance.GetString("msgCMLowHint", resourceCulture);
            }
        }
        public static string LowValueHint {
            get {
                return ResourceManagerInstance.GetString("msgCMLowValueHint", resourceCulture);
            }
        }
        /// <summary>The code model's message, with its parts filled in.</summary>
        public static string MemberHasNoType(object arg0) {
            return string.Format(resourceCulture, ResourceManagerInstance.GetString("msgCMMemberHasNoType", resourceCulture), arg0);
        }
        public static string MissingCaseLabels {
            get {
                return ResourceManagerInstance.GetString("msgCMMissingCaseLabels", resourceCulture);
            }
        }
        public static string ModifierNotAllowed {
            get {
                return ResourceManagerInstance.GetString("msgCMModifierNotAllowed", resourceCulture);
            }
        }
        public static string NoCompletionContext {
            get {
                return ResourceManagerInstance.GetString("msgCMNoCompletionContext", resourceCulture);
            }
        }
        /// <summary>The code model's message for a name no overload matches (the name filled in).</summary>
        public static string NoMatchingOverload(object arg0) {
            return string.Format(resourceCulture, ResourceManagerInstance.GetString("msgCMNoMatchingOverload", resourceCulture), arg0);
        }
        /// <summary>The code model's message, with its parts filled in.</summary>
        public static string NoOverloadMatches(object arg0) {
            return string.Format(resourceCulture, ResourceManagerInstance.GetString("msgCMNoOverloadMatches", resourceCulture), arg0);
        }
        public static string NullPascalName {
            get {
                return ResourceManagerInstance.GetString("msgCMNullPascalName", resourceCulture);
            }
        }
        public static string NullableExpectedError {
            get {
                return ResourceManagerInstance.GetString("msgCMNullableExpectedError", resourceCulture);
            }
        }
        public static string NullableTypeName {
            get {
                return ResourceManagerInstance.GetString("msgCMNullableTypeName", resourceCulture);
            }
        }
        public static string ObjectArrayTypeName {
            get {
                return ResourceManagerInstance.GetString("msgCMObjectArrayTypeName", resourceCulture);
            }
        }
        public static string OrdHint {
            get {
                return ResourceManagerInstance.GetString("msgCMOrdHint", resourceCulture);
            }
        }
        public static string OrdValueHint {
            get {
                return ResourceManagerInstance.GetString("msgCMOrdValueHint", resourceCulture);
            }
        }
        public static string OrdinalTypeName {
            get {
                return ResourceManagerInstance.GetString("msgCMOrdinalTypeName", resourceCulture);
            }
        }
        /// <summary>The code model's message, with its parts filled in.</summary>
        public static string ParameterHasNoType(object arg0) {
            return string.Format(resourceCulture, ResourceManagerInstance.GetString("msgCMParameterHasNoType", resourceCulture), arg0);
        }
        public static string ResultHasNoType {
            get {
                return ResourceManagerInstance.GetString("msgCMResultHasNoType", resourceCulture);
            }
        }
        public static string SizeOfHint {
            get {
                return ResourceManagerInstance.GetString("msgCMSizeOfHint", resourceCulture);
            }
        }
        public static string SizeOfValueHint {
            get {
                return ResourceManagerInstance.GetString("msgCMSizeOfValueHint", resourceCulture);
            }
        }
        public static string StepTypeName {
            get {
                return ResourceManagerInstance.GetString("msgCMStepTypeName", resourceCulture);
            }
        }
        public static string TypeOfHint {
            get {
                return ResourceManagerInstance.GetString("msgCMTypeOfHint", resourceCulture);
            }
        }
        public static string TypeOfTypeHint {
            get {
                return ResourceManagerInstance.GetString("msgCMTypeOfTypeHint", resourceCulture);
            }
        }
        public static string TypeParameterTypeName {
            get {
                return ResourceManagerInstance.GetString("msgCMTypeParameterTypeName", resourceCulture);
            }
        }
        public static string UnexpectedEndOfSource {
            get {
                return ResourceManagerInstance.GetString("msgCMUnexpectedEndOfSource", resourceCulture);
            }
        }
        /// <summary>The code model's message for an unknown identifier (the name filled in).</summary>
        public static string UnknownIdentifier(object arg0) {
            return string.Format(resourceCulture, ResourceManagerInstance.GetString(CompilerMessageKeys.MsgCMUnknownIdentifier, resourceCulture), arg0);
        }
        /// <summary>The code model's message, with its parts filled in.</summary>
        public static string UnknownNestedType(object arg0) {
            return string.Format(resourceCulture, ResourceManagerInstance.GetString("msgCMUnknownNestedType", resourceCulture), arg0);
        }
        public static string UnquoteHint {
            get {
                return ResourceManagerInstance.GetString("msgCMUnquoteHint", resourceCulture);
            }
        }
        public static string UnquoteValueHint {
            get {
                return ResourceManagerInstance.GetString("msgCMUnquoteValueHint", resourceCulture);
            }
        }
        public static string UnquoteValueType {
            get {
                return ResourceManagerInstance.GetString("msgCMUnquoteValueType", resourceCulture);
            }
        }
        public static string ValueHint {
            get {
                return ResourceManagerInstance.GetString("msgCMValueHint", resourceCulture);
            }
        }
        public static string ValueOrDefaultHint {
            get {
                return ResourceManagerInstance.GetString("msgCMValueOrDefaultHint", resourceCulture);
            }
        }
        /// <summary>The code model's message, with its parts filled in.</summary>
        public static string VariableHasNoType(object arg0) {
            return string.Format(resourceCulture, ResourceManagerInstance.GetString("msgCMVariableHasNoType", resourceCulture), arg0);
        }
    }
}
