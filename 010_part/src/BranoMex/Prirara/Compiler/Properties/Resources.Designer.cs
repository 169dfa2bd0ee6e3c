#pragma warning disable 1591

namespace BranoMex.Prirara.Compiler.Properties {
    public partial class Resources {
        
        public static string EcgUnableToSignWithKeyName {
            get {
                return ResourceManagerInstance.GetString("ecgUnableToSignWithKeyName", resourceCulture);
            }
        }
        
        public static string EcgUnknownError {
            get {
                return ResourceManagerInstance.GetString("ecgUnknownError", resourceCulture);
            }
        }
        
        public static string EcgUnknownNativeType {
            get {
                return ResourceManagerInstance.GetString("ecgUnknownNativeType", resourceCulture);
            }
        }
        
        public static string EcgUnmanagedResourceFileDoesNotExist {
            get {
                return ResourceManagerInstance.GetString("ecgUnmanagedResourceFileDoesNotExist", resourceCulture);
            }
        }
        
        public static string EcgUnquotingNotSupportedHere {
            get {
                return ResourceManagerInstance.GetString("ecgUnquotingNotSupportedHere", resourceCulture);
            }
        }
        
        public static string EcgUnresolvedType {
            get {
                return ResourceManagerInstance.GetString("ecgUnresolvedType", resourceCulture);
            }
        }
        
        public static string EcgWrongNumberOfIndices {
            get {
                return ResourceManagerInstance.GetString("ecgWrongNumberOfIndices", resourceCulture);
            }
        }
        
        public static string EchBooleanCalculationWillAlwaysEvaluateTo {
            get {
                return ResourceManagerInstance.GetString("echBooleanCalculationWillAlwaysEvaluateTo", resourceCulture);
            }
        }
        
        public static string EchCustomHint {
            get {
                return ResourceManagerInstance.GetString("echCustomHint", resourceCulture);
            }
        }
        
        public static string EchRefCompareStringLeftSide {
            get {
                return ResourceManagerInstance.GetString("echRefCompareStringLeftSide", resourceCulture);
            }
        }
        
        public static string EchRefCompareStringRightSide {
            get {
                return ResourceManagerInstance.GetString("echRefCompareStringRightSide", resourceCulture);
            }
        }
        
        public static string EchUnknownHint {
            get {
                return ResourceManagerInstance.GetString("echUnknownHint", resourceCulture);
            }
        }
        
        public static string EcIdentifierExpected {
            get {
                return ResourceManagerInstance.GetString("ecIdentifierExpected", resourceCulture);
            }
        }
        
        public static string EcImplementationExpected {
            get {
                return ResourceManagerInstance.GetString("ecImplementationExpected", resourceCulture);
            }
        }
        
        public static string EcImplementationTypeCannotBePublic {
            get {
                return ResourceManagerInstance.GetString("ecImplementationTypeCannotBePublic", resourceCulture);
            }
        }
        
        public static string EcImplementsInterfaceTypeShouldBeSpecified {
            get {
                return ResourceManagerInstance.GetString("ecImplementsInterfaceTypeShouldBeSpecified", resourceCulture);
            }
        }
        
        public static string EcImplementsPropertyCannotBeIndexer {
            get {
                return ResourceManagerInstance.GetString("ecImplementsPropertyCannotBeIndexer", resourceCulture);
            }
        }
        
        public static string EcImplementsPropertyCannotBeStatic {
            get {
                return ResourceManagerInstance.GetString("ecImplementsPropertyCannotBeStatic", resourceCulture);
            }
        }
        
        public static string EcImplicitConversionAlreadyExists {
            get {
                return ResourceManagerInstance.GetString("ecImplicitConversionAlreadyExists", resourceCulture);
            }
        }
        
        public static string EcIndexPropertiesCannotHaveImplicitVariable {
            get {
                return ResourceManagerInstance.GetString("ecIndexPropertiesCannotHaveImplicitVariable", resourceCulture);
            }
        }
        
        public static string EcIndexPropertiesMustHaveParameters {
            get {
                return ResourceManagerInstance.GetString("ecIndexPropertiesMustHaveParameters", resourceCulture);
            }
        }
        
        public static string EcIndexPropHasToBeMethod {
            get {
                return ResourceManagerInstance.GetString("ecIndexPropHasToBeMethod", resourceCulture);
            }
        }
        
        public static string EcInExpected {
            get {
                return ResourceManagerInstance.GetString("ecInExpected", resourceCulture);
            }
        }
        
        public static string EcInheritedCallNotAllowedInValueTypes {
            get {
                return ResourceManagerInstance.GetString("ecInheritedCallNotAllowedInValueTypes", resourceCulture);
            }
        }
        
        public static string EcInheritedConstructorCallRequiredBeforeThisStatement {
            get {
                return ResourceManagerInstance.GetString("ecInheritedConstructorCallRequiredBeforeThisStatement", resourceCulture);
            }
        }
        
        public static string EcInheritedFirst {
            get {
                return ResourceManagerInstance.GetString("ecInheritedFirst", resourceCulture);
            }
        }
        
        public static string EcInheritedUnreferencedDllType1 {
            get {
                return ResourceManagerInstance.GetString("ecInheritedUnreferencedDllType1", resourceCulture);
            }
        }
        
        public static string EcInheritedUnreferencedDllType2 {
            get {
                return ResourceManagerInstance.GetString("ecInheritedUnreferencedDllType2", resourceCulture);
            }
        }
        
        public static string EcInlineArrayNeedToHaveAllTheirBoundsDefined {
            get {
                return ResourceManagerInstance.GetString("ecInlineArrayNeedToHaveAllTheirBoundsDefined", resourceCulture);
            }
        }
        
        public static string EcInlineArraysHaveToBeInAClass {
            get {
                return ResourceManagerInstance.GetString("ecInlineArraysHaveToBeInAClass", resourceCulture);
            }
        }
        
        public static string EcInlineCannotBeUsedOnMultipleVariables {
            get {
                return ResourceManagerInstance.GetString("ecInlineCannotBeUsedOnMultipleVariables", resourceCulture);
            }
        }
        
        public static string EcIntegerTypeExpectedForShiftOperatorOverload {
            get {
                return ResourceManagerInstance.GetString("ecIntegerTypeExpectedForShiftOperatorOverload", resourceCulture);
            }
        }
        
        public static string EcInterfaceAlreadyImplemented {
            get {
                return ResourceManagerInstance.GetString("ecInterfaceAlreadyImplemented", resourceCulture);
            }
        }
        
        public static string EcInterfaceExpected {
            get {
                return ResourceManagerInstance.GetString("ecInterfaceExpected", resourceCulture);
            }
        }
        
        public static string EcIntoExpected {
            get {
                return ResourceManagerInstance.GetString("ecIntoExpected", resourceCulture);
            }
        }
        
        public static string EcInvalidArrayRange {
            get {
                return ResourceManagerInstance.GetString("ecInvalidArrayRange", resourceCulture);
            }
        }
        
        public static string EcInvalidArrayRangeLow {
            get {
                return ResourceManagerInstance.GetString("ecInvalidArrayRangeLow", resourceCulture);
            }
        }
        
        public static string EcInvalidCast {
            get {
                return ResourceManagerInstance.GetString("ecInvalidCast", resourceCulture);
            }
        }
        
        public static string EcInvalidCombinationOfModifiers {
            get {
                return ResourceManagerInstance.GetString("ecInvalidCombinationOfModifiers", resourceCulture);
            }
        }
        
        public static string EcInvalidConstructorName {
            get {
                return ResourceManagerInstance.GetString("ecInvalidConstructorName", resourceCulture);
            }
        }
        
        public static string EcInvalidEnumRangeHighLowReversed {
            get {
                return ResourceManagerInstance.GetString("ecInvalidEnumRangeHighLowReversed", resourceCulture);
            }
        }
        
        public static string EcInvalidExternalValueInAspect {
            get {
                return ResourceManagerInstance.GetString("ecInvalidExternalValueInAspect", resourceCulture);
            }
        }
        
        public static string EcInvalidFinalizerName {
            get {
                return ResourceManagerInstance.GetString("ecInvalidFinalizerName", resourceCulture);
            }
        }
        
        public static string EcInvalidFutureType {
            get {
                return ResourceManagerInstance.GetString("ecInvalidFutureType", resourceCulture);
            }
        }
        
        public static string EcInvalidMethodName {
            get {
                return ResourceManagerInstance.GetString("ecInvalidMethodName", resourceCulture);
            }
        }
        
        public static string EcInvalidNumberOfParameters {
            get {
                return ResourceManagerInstance.GetString("ecInvalidNumberOfParameters", resourceCulture);
            }
        }
        
        public static string EcInvalidPropertyInitialization {
            get {
                return ResourceManagerInstance.GetString("ecInvalidPropertyInitialization", resourceCulture);
            }
        }
        
        public static string EcInvariantsCanOnlyAccessPrivateFields {
            get {
                return ResourceManagerInstance.GetString("ecInvariantsCanOnlyAccessPrivateFields", resourceCulture);
            }
        }
        
        public static string EcInvariantsMustBePublicOrPrivate {
            get {
                return ResourceManagerInstance.GetString("ecInvariantsMustBePublicOrPrivate", resourceCulture);
            }
        }
        
        public static string EcIsAsDontWorkOnPointers {
            get {
                return ResourceManagerInstance.GetString("ecIsAsDontWorkOnPointers", resourceCulture);
            }
        }
        
        public static string EcIsEqualExpected {
            get {
                return ResourceManagerInstance.GetString("ecIsEqualExpected", resourceCulture);
            }
        }
        
        public static string EcIsExpected {
            get {
                return ResourceManagerInstance.GetString("ecIsExpected", resourceCulture);
            }
        }
        
        public static string EcIsObsolete {
            get {
                return ResourceManagerInstance.GetString("ecIsObsolete", resourceCulture);
            }
        }
        
        public static string EcIteratorCannotHaveVarOrOutParameters {
            get {
                return ResourceManagerInstance.GetString("ecIteratorCannotHaveVarOrOutParameters", resourceCulture);
            }
        }
        
        public static string EcIteratorMustReturnType {
            get {
                return ResourceManagerInstance.GetString("ecIteratorMustReturnType", resourceCulture);
            }
        }
        
        public static string EcLowBoundHasToBeGreaterOrEqualToZero {
            get {
                return ResourceManagerInstance.GetString("ecLowBoundHasToBeGreaterOrEqualToZero", resourceCulture);
            }
        }
        
        public static string EcmCustomMessage {
            get {
                return ResourceManagerInstance.GetString("ecmCustomMessage", resourceCulture);
            }
        }
        
        public static string EcMethodConstraintMustMatchAncester {
            get {
                return ResourceManagerInstance.GetString("ecMethodConstraintMustMatchAncester", resourceCulture);
            }
        }
        
        public static string EcMethodConstraintMustMatchInterface {
            get {
                return ResourceManagerInstance.GetString("ecMethodConstraintMustMatchInterface", resourceCulture);
            }
        }
        
        public static string EcMethodDoesNotExistInBaseClass1 {
            get {
                return ResourceManagerInstance.GetString("ecMethodDoesNotExistInBaseClass1", resourceCulture);
            }
        }
        
        public static string EcMethodDoesNotExistInBaseClass2 {
            get {
                return ResourceManagerInstance.GetString("ecMethodDoesNotExistInBaseClass2", resourceCulture);
            }
        }
        
        public static string EcMethodDoesNotExistInBaseClassParam1 {
            get {
                return ResourceManagerInstance.GetString("ecMethodDoesNotExistInBaseClassParam1", resourceCulture);
            }
        }
        
        public static string EcMethodDoesNotExistInBaseClassParam2 {
            get {
                return ResourceManagerInstance.GetString("ecMethodDoesNotExistInBaseClassParam2", resourceCulture);
            }
        }
        
        public static string EcMethodDoesNotHaveAResult {
            get {
                return ResourceManagerInstance.GetString("ecMethodDoesNotHaveAResult", resourceCulture);
            }
        }
        
        public static string EcMethodMustBeImplementedInTheSameFile {
            get {
                return ResourceManagerInstance.GetString("ecMethodMustBeImplementedInTheSameFile", resourceCulture);
            }
        }
        
        public static string EcMethodNotImplemented {
            get {
                return ResourceManagerInstance.GetString("ecMethodNotImplemented", resourceCulture);
            }
        }
        
        public static string EcMethodSigAfterReferenceToExpected {
            get {
                return ResourceManagerInstance.GetString("ecMethodSigAfterReferenceToExpected", resourceCulture);
            }
        }
        
        public static string EcMissingBaseCtors {
            get {
                return ResourceManagerInstance.GetString("ecMissingBaseCtors", resourceCulture);
            }
        }
        
        public static string EcModifiersNotAllowedForGlobalMethods {
            get {
                return ResourceManagerInstance.GetString("ecModifiersNotAllowedForGlobalMethods", resourceCulture);
            }
        }
        
        public static string EcmscorlibMissing {
            get {
                return ResourceManagerInstance.GetString("ecmscorlibMissing", resourceCulture);
            }
        }
        
        public static string EcmUnknownMessage {
            get {
                return ResourceManagerInstance.GetString("ecmUnknownMessage", resourceCulture);
            }
        }
        
        public static string EcNamedParametersMustBeLast {
            get {
                return ResourceManagerInstance.GetString("ecNamedParametersMustBeLast", resourceCulture);
            }
        }
        
        public static string EcNamespaceExpected {
            get {
                return ResourceManagerInstance.GetString("ecNamespaceExpected", resourceCulture);
            }
        }
        
        public static string EcNestedClassHasToBeInTheSameAssembly {
            get {
                return ResourceManagerInstance.GetString("ecNestedClassHasToBeInTheSameAssembly", resourceCulture);
            }
        }
        
        public static string EcNestedMethodNotAllowedInAnonymousMethodOrLambda {
            get {
                return ResourceManagerInstance.GetString("ecNestedMethodNotAllowedInAnonymousMethodOrLambda", resourceCulture);
            }
        }
        
        public static string EcNewExpectedDelegate {
            get {
                return ResourceManagerInstance.GetString("ecNewExpectedDelegate", resourceCulture);
            }
        }
        
        public static string EcNoConstructor {
            get {
                return ResourceManagerInstance.GetString("ecNoConstructor", resourceCulture);
            }
        }
        
        public static string EcNoConstructorGenericParam {
            get {
                return ResourceManagerInstance.GetString("ecNoConstructorGenericParam", resourceCulture);
            }
        }
        
        public static string EcNoInheritedDefaultConstructor {
            get {
                return ResourceManagerInstance.GetString("ecNoInheritedDefaultConstructor", resourceCulture);
            }
        }
        
        public static string EcNoItemsAfterLINQSelect {
            get {
                return ResourceManagerInstance.GetString("ecNoItemsAfterLINQSelect", resourceCulture);
            }
        }
        
        public static string EcNoMatchingConstructorDeclaration {
            get {
                return ResourceManagerInstance.GetString("ecNoMatchingConstructorDeclaration", resourceCulture);
            }
        }
        
        public static string EcNoMatchingFinalizerDeclaration {
            get {
                return ResourceManagerInstance.GetString("ecNoMatchingFinalizerDeclaration", resourceCulture);
            }
        }
        
        public static string EcNoMatchingMethodDeclaration {
            get {
                return ResourceManagerInstance.GetString("ecNoMatchingMethodDeclaration", resourceCulture);
            }
        }
        
        public static string EcNoOverloadedConstructorWithTheseParameters1 {
            get {
                return ResourceManagerInstance.GetString("ecNoOverloadedConstructorWithTheseParameters1", resourceCulture);
            }
        }
        
        public static string EcNoOverloadedConstructorWithTheseParameters2 {
            get {
                return ResourceManagerInstance.GetString("ecNoOverloadedConstructorWithTheseParameters2", resourceCulture);
            }
        }
        
        public static string EcNoOverloadedConstructorWithTheseParameters3 {
            get {
                return ResourceManagerInstance.GetString("ecNoOverloadedConstructorWithTheseParameters3", resourceCulture);
            }
        }
        
        public static string EcNoOverloadedWithTheseParameters1 {
            get {
                return ResourceManagerInstance.GetString("ecNoOverloadedWithTheseParameters1", resourceCulture);
            }
        }
        
        public static string EcNoOverloadedWithTheseParameters2 {
            get {
                return ResourceManagerInstance.GetString("ecNoOverloadedWithTheseParameters2", resourceCulture);
            }
        }
        
        public static string EcNoOverloadedWithTheseParameters3 {
            get {
                return ResourceManagerInstance.GetString("ecNoOverloadedWithTheseParameters3", resourceCulture);
            }
        }
        
        public static string EcNoOverloadedWithTheseParameters4 {
            get {
                return ResourceManagerInstance.GetString("ecNoOverloadedWithTheseParameters4", resourceCulture);
            }
        }
        
        public static string EcNoOverloadWithTheseGenericParameters {
            get {
                return ResourceManagerInstance.GetString("ecNoOverloadWithTheseGenericParameters", resourceCulture);
            }
        }
        
        public static string EcNotSupportedInAspect {
            get {
                return ResourceManagerInstance.GetString("ecNotSupportedInAspect", resourceCulture);
            }
        }
        
        public static string EcNullableReferenceType {
            get {
                return ResourceManagerInstance.GetString("ecNullableReferenceType", resourceCulture);
            }
        }
        
        public static string EcOfExpected {
            get {
                return ResourceManagerInstance.GetString("ecOfExpected", resourceCulture);
            }
        }
        
        public static string EcOldOnlyAllowedInEnsureSection {
            get {
                return ResourceManagerInstance.GetString("ecOldOnlyAllowedInEnsureSection", resourceCulture);
            }
        }
        
        public static string EcOldStyleWithSupport {
            get {
                return ResourceManagerInstance.GetString("ecOldStyleWithSupport", resourceCulture);
            }
        }
        
        public static string EcOldValuesCanOnlyBeLocalVarsOrParameters {
            get {
                return ResourceManagerInstance.GetString("ecOldValuesCanOnlyBeLocalVarsOrParameters", resourceCulture);
            }
        }
        
        public static string EcOnExpected {
            get {
                return ResourceManagerInstance.GetString("ecOnExpected", resourceCulture);
            }
        }
        
        public static string EcOpenBlockExpected {
            get {
                return ResourceManagerInstance.GetString("ecOpenBlockExpected", resourceCulture);
            }
        }
        
        public static string EcOpenRoundExpected {
            get {
                return ResourceManagerInstance.GetString("ecOpenRoundExpected", resourceCulture);
            }
        }
        
        public static string EcOperatorInvalidName {
            get {
                return ResourceManagerInstance.GetString("ecOperatorInvalidName", resourceCulture);
            }
        }
        
        public static string EcOperatorInvalidSignature {
            get {
                return ResourceManagerInstance.GetString("ecOperatorInvalidSignature", resourceCulture);
            }
        }
        
        public static string EcOperatorMustBeClass {
            get {
                return ResourceManagerInstance.GetString("ecOperatorMustBeClass", resourceCulture);
            }
        }
        
        public static string EcOrdinalTypeExpected {
            get {
                return ResourceManagerInstance.GetString("ecOrdinalTypeExpected", resourceCulture);
            }
        }
        
        public static string EcOrorAndProtectedExpected {
            get {
                return ResourceManagerInstance.GetString("ecOrorAndProtectedExpected", resourceCulture);
            }
        }
        
        public static string EcOverrideMustBeFirstVirtualModifier {
            get {
                return ResourceManagerInstance.GetString("ecOverrideMustBeFirstVirtualModifier", resourceCulture);
            }
        }
        
        public static string EcParallelDoesNotSupportDownto {
            get {
                return ResourceManagerInstance.GetString("ecParallelDoesNotSupportDownto", resourceCulture);
            }
        }
        
        public static string EcParallelRequiresPFX {
            get {
                return ResourceManagerInstance.GetString("ecParallelRequiresPFX", resourceCulture);
            }
        }
        
        public static string EcParameterModifierMismatchForParameter {
            get {
                return ResourceManagerInstance.GetString("ecParameterModifierMismatchForParameter", resourceCulture);
            }
        }
        
        public static string EcParameterNameForParameterMismatch {
            get {
                return ResourceManagerInstance.GetString("ecParameterNameForParameterMismatch", resourceCulture);
            }
        }
        
        public static string EcParamsParameterShouldBeArray {
            get {
                return ResourceManagerInstance.GetString("ecParamsParameterShouldBeArray", resourceCulture);
            }
        }
        
        public static string EcPartialExpected {
            get {
                return ResourceManagerInstance.GetString("ecPartialExpected", resourceCulture);
            }
        }
        
        public static string EcPartialMethodAccessMustMatch {
            get {
                return ResourceManagerInstance.GetString("ecPartialMethodAccessMustMatch", resourceCulture);
            }
        }
        
        public static string EcPartialTypesOnlyAllowedInInterface {
            get {
                return ResourceManagerInstance.GetString("ecPartialTypesOnlyAllowedInInterface", resourceCulture);
            }
        }
        
        public static string EcPointerToArrayMustBeSingleDimAndStartAtZero {
            get {
                return ResourceManagerInstance.GetString("ecPointerToArrayMustBeSingleDimAndStartAtZero", resourceCulture);
            }
        }
        
        public static string EcPointerTypeRequired {
            get {
                return ResourceManagerInstance.GetString("ecPointerTypeRequired", resourceCulture);
            }
        }
        
        public static string EcPropertyDoesNotExistInBaseClass {
            get {
                return ResourceManagerInstance.GetString("ecPropertyDoesNotExistInBaseClass", resourceCulture);
            }
        }
        
        public static string EcPropertyGetterNotImplemented {
            get {
                return ResourceManagerInstance.GetString("ecPropertyGetterNotImplemented", resourceCulture);
            }
        }
        
        public static string EcPropertyMustBeDefault {
            get {
                return ResourceManagerInstance.GetString("ecPropertyMustBeDefault", resourceCulture);
            }
        }
        
        public static string EcPropertyMustHaveReadWriteMember {
            get {
                return ResourceManagerInstance.GetString("ecPropertyMustHaveReadWriteMember", resourceCulture);
            }
        }
        
        public static string EcPropertySetterNotImplemented {
            get {
                return ResourceManagerInstance.GetString("ecPropertySetterNotImplemented", resourceCulture);
            }
        }
        
        public static string EcRaiseExpected {
            get {
                return ResourceManagerInstance.GetString("ecRaiseExpected", resourceCulture);
            }
        }
        
        public static string EcReadExpected {
            get {
                return ResourceManagerInstance.GetString("ecReadExpected", resourceCulture);
            }
        }
        
        public static string EcReadonlyOnShortPropertiesOnly {
            get {
                return ResourceManagerInstance.GetString("ecReadonlyOnShortPropertiesOnly", resourceCulture);
            }
        }
        
        public static string EcRecursivelyUsedType1 {
            get {
                return ResourceManagerInstance.GetString("ecRecursivelyUsedType1", resourceCulture);
            }
        }
        
        public static string EcRecursivelyUsedType2 {
            get {
                return ResourceManagerInstance.GetString("ecRecursivelyUsedType2", resourceCulture);
            }
        }
        
        public static string EcRemoveExpected {
            get {
                return ResourceManagerInstance.GetString("ecRemoveExpected", resourceCulture);
            }
        }
        
        public static string EcSelectExpected {
            get {
                return ResourceManagerInstance.GetString("ecSelectExpected", resourceCulture);
            }
        }
        
        public static string EcSemiColonExpected {
            get {
                return ResourceManagerInstance.GetString("ecSemiColonExpected", resourceCulture);
            }
        }
        
        public static string EcSemicolonNotAllowedBeforeElse {
            get {
                return ResourceManagerInstance.GetString("ecSemicolonNotAllowedBeforeElse", resourceCulture);
            }
        }
        
        public static string EcSimplePropertyCannotBeAbstract {
            get {
                return ResourceManagerInstance.GetString("ecSimplePropertyCannotBeAbstract", resourceCulture);
            }
        }
        
        public static string EcStandaloneType {
            get {
                return ResourceManagerInstance.GetString("ecStandaloneType", resourceCulture);
            }
        }
        
        public static string EcStatementAssignmentExpected {
            get {
                return ResourceManagerInstance.GetString("ecStatementAssignmentExpected", resourceCulture);
            }
        }
        
        public static string EcStaticClassCannotHaveAncestors {
            get {
                return ResourceManagerInstance.GetString("ecStaticClassCannotHaveAncestors", resourceCulture);
            }
        }
        
        public static string EcStaticClassCannotHaveInstanceMembers {
            get {
                return ResourceManagerInstance.GetString("ecStaticClassCannotHaveInstanceMembers", resourceCulture);
            }
        }
        
        public static string EcStepGreaterOrEqualToOne {
            get {
                return ResourceManagerInstance.GetString("ecStepGreaterOrEqualToOne", resourceCulture);
            }
        }
        
        public static string EcSyntaxError {
            get {
                return ResourceManagerInstance.GetString("ecSyntaxError", resourceCulture);
            }
        }
        
        public static string EcSystemCoreRequiredForFuture {
            get {
                return ResourceManagerInstance.GetString("ecSystemCoreRequiredForFuture", resourceCulture);
            }
        }
        
        public static string EcThenExpected {
            get {
                return ResourceManagerInstance.GetString("ecThenExpected", resourceCulture);
            }
        }
        
        public static string EcToExpected {
            get {
                return ResourceManagerInstance.GetString("ecToExpected", resourceCulture);
            }
        }
        
        public static string EcTooManyDimensions {
            get {
                return ResourceManagerInstance.GetString("ecTooManyDimensions", resourceCulture);
            }
        }
        
        public static string EcTooManyElementsInSet {
            get {
                return ResourceManagerInstance.GetString("ecTooManyElementsInSet", resourceCulture);
            }
        }
        
        public static string EcTooManyFlags {
            get {
                return ResourceManagerInstance.GetString("ecTooManyFlags", resourceCulture);
            }
        }
        
        public static string EcTooManyFlagsInEnum {
            get {
                return ResourceManagerInstance.GetString("ecTooManyFlagsInEnum", resourceCulture);
            }
        }
        
        public static string EcTwoDotsExpected {
            get {
                return ResourceManagerInstance.GetString("ecTwoDotsExpected", resourceCulture);
            }
        }
        
        public static string EcTypeCannotBeNestedInAGenericClass {
            get {
                return ResourceManagerInstance.GetString("ecTypeCannotBeNestedInAGenericClass", resourceCulture);
            }
        }
        
        public static string EcTypeExpected {
            get {
                return ResourceManagerInstance.GetString("ecTypeExpected", resourceCulture);
            }
        }
        
        public static string EcTypeMustBePublic {
            get {
                return ResourceManagerInstance.GetString("ecTypeMustBePublic", resourceCulture);
            }
        }
        
        public static string EcTypeMustHaveSameModifiers {
            get {
                return ResourceManagerInstance.GetString("ecTypeMustHaveSameModifiers", resourceCulture);
            }
        }
        
        public static string EcUnableToInferNameFromValue {
            get {
                return ResourceManagerInstance.GetString("ecUnableToInferNameFromValue", resourceCulture);
            }
        }
        
        public static string EcUnknownGenericParameter {
            get {
                return ResourceManagerInstance.GetString("ecUnknownGenericParameter", resourceCulture);
            }
        }
        
        public static string EcUnknownIdentifier {
            get {
                return ResourceManagerInstance.GetString("ecUnknownIdentifier", resourceCulture);
            }
        }
        
        public static string EcUnknownMember {
            get {
                return ResourceManagerInstance.GetString("ecUnknownMember", resourceCulture);
            }
        }
        
        public static string EcUnknownNamespace {
            get {
                return ResourceManagerInstance.GetString("ecUnknownNamespace", resourceCulture);
            }
        }
        
        public static string EcUnknownType {
            get {
                return ResourceManagerInstance.GetString("ecUnknownType", resourceCulture);
            }
        }
        
        public static string EcUnsafeCodeNotAllowed {
            get {
                return ResourceManagerInstance.GetString("ecUnsafeCodeNotAllowed", resourceCulture);
            }
        }
        
        public static string EcUnsafeRequired {
            get {
                return ResourceManagerInstance.GetString("ecUnsafeRequired", resourceCulture);
            }
        }
        
        public static string EcUnsatifiedClassForward {
            get {
                return ResourceManagerInstance.GetString("ecUnsatifiedClassForward", resourceCulture);
            }
        }
        
        public static string EcUnsatifiedForward {
            get {
                return ResourceManagerInstance.GetString("ecUnsatifiedForward", resourceCulture);
            }
        }
        
        public static string EcUnterminatedComment {
            get {
                return ResourceManagerInstance.GetString("ecUnterminatedComment", resourceCulture);
            }
        }
        
        public static string EcUnterminatedString {
            get {
                return ResourceManagerInstance.GetString("ecUnterminatedString", resourceCulture);
            }
        }
        
        public static string EcValueCannotApplyToMultipleItems {
            get {
                return ResourceManagerInstance.GetString("ecValueCannotApplyToMultipleItems", resourceCulture);
            }
        }
        
        public static string EcValueNotSupportedInAspect {
            get {
                return ResourceManagerInstance.GetString("ecValueNotSupportedInAspect", resourceCulture);
            }
        }
        
        public static string EcValueTypeOrReferenceConstraintExpected {
            get {
                return ResourceManagerInstance.GetString("ecValueTypeOrReferenceConstraintExpected", resourceCulture);
            }
        }
        
        public static string EcVariableExpected {
            get {
                return ResourceManagerInstance.GetString("ecVariableExpected", resourceCulture);
            }
        }
        
        public static string EcVariableExpectedForParameter {
            get {
                return ResourceManagerInstance.GetString("ecVariableExpectedForParameter", resourceCulture);
            }
        }
        
        public static string EcVariableNotInitializedYet {
            get {
                return ResourceManagerInstance.GetString("ecVariableNotInitializedYet", resourceCulture);
            }
        }
        
        public static string EcVirtualCannotBeAppliedToOperator {
            get {
                return ResourceManagerInstance.GetString("ecVirtualCannotBeAppliedToOperator", resourceCulture);
            }
        }
        
        public static string EcVirtualExpected {
            get {
                return ResourceManagerInstance.GetString("ecVirtualExpected", resourceCulture);
            }
        }
        
        public static string EcVirtualMustBeFirstVirtualModifier {
            get {
                return ResourceManagerInstance.GetString("ecVirtualMustBeFirstVirtualModifier", resourceCulture);
            }
        }
        
        public static string EcVisibilitySpecifiersNotAllowedInInterfaces {
            get {
                return ResourceManagerInstance.GetString("ecVisibilitySpecifiersNotAllowedInInterfaces", resourceCulture);
            }
        }
        
        public static string EcVolatileFieldTypeMismatch {
            get {
                return ResourceManagerInstance.GetString("ecVolatileFieldTypeMismatch", resourceCulture);
            }
        }
        
        public static string EcwCaseItemSuperceeded {
            get {
                return ResourceManagerInstance.GetString("ecwCaseItemSuperceeded", resourceCulture);
            }
        }
        
        public static string EcwChangesToValueTypeWillNotBeReflectedInOriginalValue {
            get {
                return ResourceManagerInstance.GetString("ecwChangesToValueTypeWillNotBeReflectedInOriginalValue", resourceCulture);
            }
        }
        
        public static string EcwCustomWarning {
            get {
                return ResourceManagerInstance.GetString("ecwCustomWarning", resourceCulture);
            }
        }
        
        public static string EcWhereConstraintsCanOnlyBeDefinedOnce {
            get {
                return ResourceManagerInstance.GetString("ecWhereConstraintsCanOnlyBeDefinedOnce", resourceCulture);
            }
        }
        
        public static string EcwIntDivIntHint {
            get {
                return ResourceManagerInstance.GetString("ecwIntDivIntHint", resourceCulture);
            }
        }
        
        public static string EcwInvariantWontTriggerForDirectVariableAccess {
            get {
                return ResourceManagerInstance.GetString("ecwInvariantWontTriggerForDirectVariableAccess", resourceCulture);
            }
        }
        
        public static string EcwMemberNotDocumented {
            get {
                return ResourceManagerInstance.GetString("ecwMemberNotDocumented", resourceCulture);
            }
        }
        
        public static string EcwOutParamNotSet {
            get {
                return ResourceManagerInstance.GetString("ecwOutParamNotSet", resourceCulture);
            }
        }
        
        public static string EcwOverridingEqualsAndGetHashCodeShouldAlsoImplementOther {
            get {
                return ResourceManagerInstance.GetString("ecwOverridingEqualsAndGetHashCodeShouldAlsoImplementOther", resourceCulture);
            }
        }
        
        public static string EcwParameterAlreadyDocumented {
            get {
                return ResourceManagerInstance.GetString("ecwParameterAlreadyDocumented", resourceCulture);
            }
        }
        
        public static string EcwParameterMissing {
            get {
                return ResourceManagerInstance.GetString("ecwParameterMissing", resourceCulture);
            }
        }
        
        public static string EcwPDBFileGenerationDoesNotWorkOnMono {
            get {
                return ResourceManagerInstance.GetString("ecwPDBFileGenerationDoesNotWorkOnMono", resourceCulture);
            }
        }
        
        public static string EcwReferenceShouldBeIgnoreVersion {
            get {
                return ResourceManagerInstance.GetString("ecwReferenceShouldBeIgnoreVersion", resourceCulture);
            }
        }
        
        public static string EcWriteAccessorNotAllowedInReadonlyClasses {
            get {
                return ResourceManagerInstance.GetString("ecWriteAccessorNotAllowedInReadonlyClasses", resourceCulture);
            }
        }
        
        public static string EcwUnknownParameter {
            get {
                return ResourceManagerInstance.GetString("ecwUnknownParameter", resourceCulture);
            }
        }
        
        public static string EcwUnknownWarning {
            get {
                return ResourceManagerInstance.GetString("ecwUnknownWarning", resourceCulture);
            }
        }
        
        public static string EcwUnreachableStatementDetected {
            get {
                return ResourceManagerInstance.GetString("ecwUnreachableStatementDetected", resourceCulture);
            }
        }
        
        public static string EcwVariableNeverRead {
            get {
                return ResourceManagerInstance.GetString("ecwVariableNeverRead", resourceCulture);
            }
        }
        
        public static string EcwVariableNotInitialized {
            get {
                return ResourceManagerInstance.GetString("ecwVariableNotInitialized", resourceCulture);
            }
        }
        
        public static string EcwXmlClosingTagDoesNotMatchOpening {
            get {
                return ResourceManagerInstance.GetString("ecwXmlClosingTagDoesNotMatchOpening", resourceCulture);
            }
        }
        
        public static string EcwXmlTagNotClosed {
            get {
                return ResourceManagerInstance.GetString("ecwXmlTagNotClosed", resourceCulture);
            }
        }
        
        public static string EcXMLCommentNotAllowedBeforeAttributeWithPrefix {
            get {
                return ResourceManagerInstance.GetString("ecXMLCommentNotAllowedBeforeAttributeWithPrefix", resourceCulture);
            }
        }
        
        public static string EcXMLCommentNotAllowedHere {
            get {
                return ResourceManagerInstance.GetString("ecXMLCommentNotAllowedHere", resourceCulture);
            }
        }
        
        public static string EcYieldOnlyWorksInIteratorMethod {
            get {
                return ResourceManagerInstance.GetString("ecYieldOnlyWorksInIteratorMethod", resourceCulture);
            }
        }
        
        public static string EhDidYouMeanAssignmentInsteadOfEqual {
            get {
                return ResourceManagerInstance.GetString("ehDidYouMeanAssignmentInsteadOfEqual", resourceCulture);
            }
        }
        
        public static string EhFieldNeverAssignedTo {
            get {
                return ResourceManagerInstance.GetString("ehFieldNeverAssignedTo", resourceCulture);
            }
        }
        
        public static string EhFieldNeverUsed {
            get {
                return ResourceManagerInstance.GetString("ehFieldNeverUsed", resourceCulture);
            }
        }
        
        public static string EhMethodMatchError {
            get {
                return ResourceManagerInstance.GetString("ehMethodMatchError", resourceCulture);
            }
        }
        
        public static string EhPropertyIsAnIndexer {
            get {
                return ResourceManagerInstance.GetString("ehPropertyIsAnIndexer", resourceCulture);
            }
        }
        
        public static string EhValueAssignedToItself {
            get {
                return ResourceManagerInstance.GetString("ehValueAssignedToItself", resourceCulture);
            }
        }
        
        public static string EhValueWillNeverBeEvaluated {
            get {
                return ResourceManagerInstance.GetString("ehValueWillNeverBeEvaluated", resourceCulture);
            }
        }
        
        public static string EInvalidConstructorOfValue {
            get {
                return ResourceManagerInstance.GetString("eInvalidConstructorOfValue", resourceCulture);
            }
        }
        
        public static string EInvalidFieldOfValue {
            get {
                return ResourceManagerInstance.GetString("eInvalidFieldOfValue", resourceCulture);
            }
        }
        
        public static string EInvalidFieldValue {
            get {
                return ResourceManagerInstance.GetString("eInvalidFieldValue", resourceCulture);
            }
        }
        
        public static string EInvalidLocal {
            get {
                return ResourceManagerInstance.GetString("eInvalidLocal", resourceCulture);
            }
        }
        
        public static string EInvalidMethodOfValue {
            get {
                return ResourceManagerInstance.GetString("eInvalidMethodOfValue", resourceCulture);
            }
        }
        
        public static string EInvalidStaticValue {
            get {
                return ResourceManagerInstance.GetString("eInvalidStaticValue", resourceCulture);
            }
        }
        
        public static string EInvalidValueType {
            get {
                return ResourceManagerInstance.GetString("eInvalidValueType", resourceCulture);
            }
        }
        
        public static string ELocalNo {
            get {
                return ResourceManagerInstance.GetString("eLocalNo", resourceCulture);
            }
        }
        
        public static string ENoPropertyByThisName {
            get {
                return ResourceManagerInstance.GetString("eNoPropertyByThisName", resourceCulture);
            }
        }
        
        public static string EParamNo {
            get {
                return ResourceManagerInstance.GetString("eParamNo", resourceCulture);
            }
        }
        
        public static string ErrInvalidFilterOnPropertyGroup {
            get {
                return ResourceManagerInstance.GetString("errInvalidFilterOnPropertyGroup", resourceCulture);
            }
        }
        
        public static string EwAtLeastOnePropertyAccessorMustMatch {
            get {
                return ResourceManagerInstance.GetString("ewAtLeastOnePropertyAccessorMustMatch", resourceCulture);
            }
        }
        
        public static string EwCalculationAlwaysEvaluatesTo {
            get {
                return ResourceManagerInstance.GetString("ewCalculationAlwaysEvaluatesTo", resourceCulture);
            }
        }
        
        public static string EwCannotLoadIncludeFile {
            get {
                return ResourceManagerInstance.GetString("ewCannotLoadIncludeFile", resourceCulture);
            }
        }
        
        public static string EwCaseMismatch {
            get {
                return ResourceManagerInstance.GetString("ewCaseMismatch", resourceCulture);
            }
        }
        
        public static string EwClsCompliantEnumHasNonClsCompliantType {
            get {
                return ResourceManagerInstance.GetString("ewClsCompliantEnumHasNonClsCompliantType", resourceCulture);
            }
        }
        
        public static string EwClsCompliantInterfaceCannotHaveNonClsCompliantMembers {
            get {
                return ResourceManagerInstance.GetString("ewClsCompliantInterfaceCannotHaveNonClsCompliantMembers", resourceCulture);
            }
        }
        
        public static string EwClsCompliantMemberUsesNonClsCompliantType {
            get {
                return ResourceManagerInstance.GetString("ewClsCompliantMemberUsesNonClsCompliantType", resourceCulture);
            }
        }
        
        public static string EwClsCompliantTypeBaseTypeNotClsCompliant {
            get {
                return ResourceManagerInstance.GetString("ewClsCompliantTypeBaseTypeNotClsCompliant", resourceCulture);
            }
        }
        
        public static string EwClsTypeGenericConstraintNotClsCompliant {
            get {
                return ResourceManagerInstance.GetString("ewClsTypeGenericConstraintNotClsCompliant", resourceCulture);
            }
        }
        
        public static string EwClsTypeHasMemberWithSameName {
            get {
                return ResourceManagerInstance.GetString("ewClsTypeHasMemberWithSameName", resourceCulture);
            }
        }
        
        public static string EwCodeAfterFinalEndIgnored {
            get {
                return ResourceManagerInstance.GetString("ewCodeAfterFinalEndIgnored", resourceCulture);
            }
        }
        
        public static string EwCtorFieldNotInitialized {
            get {
                return ResourceManagerInstance.GetString("ewCtorFieldNotInitialized", resourceCulture);
            }
        }
        
        public static string EwEmptyIncludeStatement {
            get {
                return ResourceManagerInstance.GetString("ewEmptyIncludeStatement", resourceCulture);
            }
        }
        
        public static string EwEventHidesParentProperty {
            get {
                return ResourceManagerInstance.GetString("ewEventHidesParentProperty", resourceCulture);
            }
        }
        
        public static string EwIsNotNeeded {
            get {
                return ResourceManagerInstance.GetString("ewIsNotNeeded", resourceCulture);
            }
        }
        
        public static string EwIsObsolete {
            get {
                return ResourceManagerInstance.GetString("ewIsObsolete", resourceCulture);
            }
        }
        
        public static string EwLocalVariableNotUsed {
            get {
                return ResourceManagerInstance.GetString("ewLocalVariableNotUsed", resourceCulture);
            }
        }
        
        public static string EwMethodHidesParentFunction {
            get {
                return ResourceManagerInstance.GetString("ewMethodHidesParentFunction", resourceCulture);
            }
        }
        
        public static string EwNonAbstractClassDoesNotImplementAddEvent {
            get {
                return ResourceManagerInstance.GetString("ewNonAbstractClassDoesNotImplementAddEvent", resourceCulture);
            }
        }
        
        public static string EwNonAbstractClassDoesNotImplementMethod {
            get {
                return ResourceManagerInstance.GetString("ewNonAbstractClassDoesNotImplementMethod", resourceCulture);
            }
        }
        
        public static string EwNonAbstractClassDoesNotImplementRaiseEvent {
            get {
                return ResourceManagerInstance.GetString("ewNonAbstractClassDoesNotImplementRaiseEvent", resourceCulture);
            }
        }
        
        public static string EwNonAbstractClassDoesNotImplementReadProperty {
            get {
                return ResourceManagerInstance.GetString("ewNonAbstractClassDoesNotImplementReadProperty", resourceCulture);
            }
        }
        
        public static string EwNonAbstractClassDoesNotImplementRemoveEvent {
            get {
                return ResourceManagerInstance.GetString("ewNonAbstractClassDoesNotImplementRemoveEvent", resourceCulture);
            }
        }
        
        public static string EwNonAbstractClassDoesNotImplementWriteProperty {
            get {
                return ResourceManagerInstance.GetString("ewNonAbstractClassDoesNotImplementWriteProperty", resourceCulture);
            }
        }
        
        public static string EwPropertyHidesParentProperty {
            get {
                return ResourceManagerInstance.GetString("ewPropertyHidesParentProperty", resourceCulture);
            }
        }
        
        public static string EwPropertyShouldOverrideBothReadAndWrite {
            get {
                return ResourceManagerInstance.GetString("ewPropertyShouldOverrideBothReadAndWrite", resourceCulture);
            }
        }
        
        public static string EwQueryableDowncastedToSequence {
            get {
                return ResourceManagerInstance.GetString("ewQueryableDowncastedToSequence", resourceCulture);
            }
        }
        
        public static string EwRaiseWithoutNew {
            get {
                return ResourceManagerInstance.GetString("ewRaiseWithoutNew", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591
