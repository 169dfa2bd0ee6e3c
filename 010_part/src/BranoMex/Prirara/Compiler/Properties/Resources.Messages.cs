// Message properties the Format* methods of the resource class read but no slice held;
// each reads the key its CompilerMessageKeys constant names.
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
    }
}
