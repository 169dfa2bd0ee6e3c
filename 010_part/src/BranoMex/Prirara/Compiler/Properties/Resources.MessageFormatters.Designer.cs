namespace BranoMex.Prirara.Compiler.Properties {
    using System.Runtime.CompilerServices;
    using System.Resources;
    using System.CodeDom.Compiler;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    public partial class Resources {
        public static string FormatOneArgMessage001( object arg0 )
        {
            return string.Format(resourceCulture, GenInvalidReference, arg0);
        }
        
        public static string FormatOneArgMessage002( object arg0 )
        {
            return string.Format(resourceCulture, GenInvalidResx, arg0);
        }
        
        public static string FormatOneArgMessage003( object arg0 )
        {
            return string.Format(resourceCulture, GenInvalidTypeForInlineArray, arg0);
        }
        
        public static string FormatOneArgMessage004( object arg0 )
        {
            return string.Format(resourceCulture, GenMissingAssertMethod1, arg0);
        }
        
        public static string FormatThreeArgMessage005( object arg0, object arg1, object arg2 )
        {
            return string.Format(resourceCulture, GenOutOfTypeRange, arg0, arg1, arg2);
        }
        
        public static string FormatTwoArgMessage006( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, GenPPTooManyNestedIncludeFiles, arg0, arg1);
        }
        
        public static string FormatOneArgMessage007( object arg0 )
        {
            return string.Format(resourceCulture, GenRegAsmError, arg0);
        }
        
        public static string FormatOneArgMessage008( object arg0 )
        {
            return string.Format(resourceCulture, GenResourceFileNotFound, arg0);
        }
        
        public static string FormatTwoArgMessage009( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, GenTypeMismatchAssign, arg0, arg1);
        }
        
        public static string FormatTwoArgMessage010( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, GenTypeMismatchAssignExplicitExists, arg0, arg1);
        }
        
        public static string FormatThreeArgMessage011( object arg0, object arg1, object arg2 )
        {
            return string.Format(resourceCulture, GenTypeMismatchCalc, arg0, arg1, arg2);
        }
        
        public static string FormatTwoArgMessage012( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, GenUnableToAddComReference, arg0, arg1);
        }
        
        public static string FormatOneArgMessage013( object arg0 )
        {
            return string.Format(resourceCulture, GenUnableToConvertResource, arg0);
        }
        
        public static string FormatOneArgMessage014( object arg0 )
        {
            return string.Format(resourceCulture, GenUnableToCreateOutputFile, arg0);
        }
        
        public static string FormatOneArgMessage015( object arg0 )
        {
            return string.Format(resourceCulture, GenUnableToLoadAssembly, arg0);
        }
        
        public static string FormatOneArgMessage016( object arg0 )
        {
            return string.Format(resourceCulture, GenUnableToLoadDebugInfoGenerationLibrary, arg0);
        }
        
        public static string FormatOneArgMessage017( object arg0 )
        {
            return string.Format(resourceCulture, GenUnableToLoadPublicKeyFromFile, arg0);
        }
        
        public static string FormatOneArgMessage018( object arg0 )
        {
            return string.Format(resourceCulture, GenUnableToSignWithKeyFromFile, arg0);
        }
        
        public static string FormatOneArgMessage019( object arg0 )
        {
            return string.Format(resourceCulture, EcgUnableToSignWithKeyName, arg0);
        }
        
        public static string FormatOneArgMessage020( object arg0 )
        {
            return string.Format(resourceCulture, EcgUnknownNativeType, arg0);
        }
        
        public static string FormatOneArgMessage021( object arg0 )
        {
            return string.Format(resourceCulture, EcgUnmanagedResourceFileDoesNotExist, arg0);
        }
        
        public static string FormatTwoArgMessage022( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EcgUnresolvedType, arg0, arg1);
        }
        
        public static string FormatOneArgMessage023( object arg0 )
        {
            return string.Format(resourceCulture, EcgWrongNumberOfIndices, arg0);
        }
        
        public static string FormatOneArgMessage024( object arg0 )
        {
            return string.Format(resourceCulture, EchBooleanCalculationWillAlwaysEvaluateTo, arg0);
        }
        
        public static string FormatOneArgMessage025( object arg0 )
        {
            return string.Format(resourceCulture, EchCustomHint, arg0);
        }
        
        public static string FormatOneArgMessage026( object arg0 )
        {
            return string.Format(resourceCulture, EchRefCompareStringLeftSide, arg0);
        }
        
        public static string FormatOneArgMessage027( object arg0 )
        {
            return string.Format(resourceCulture, EchRefCompareStringRightSide, arg0);
        }
        
        public static string FormatTwoArgMessage028( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EcImplicitConversionAlreadyExists, arg0, arg1);
        }
        
        public static string FormatOneArgMessage029( object arg0 )
        {
            return string.Format(resourceCulture, EcInheritedUnreferencedDllType1, arg0);
        }
        
        public static string FormatOneArgMessage030( object arg0 )
        {
            return string.Format(resourceCulture, EcInterfaceAlreadyImplemented, arg0);
        }
        
        public static string FormatOneArgMessage031( object arg0 )
        {
            return string.Format(resourceCulture, EcInvalidArrayRangeLow, arg0);
        }
        
        public static string FormatOneArgMessage032( object arg0 )
        {
            return string.Format(resourceCulture, EcInvalidFutureType, arg0);
        }
        
        public static string FormatOneArgMessage033( object arg0 )
        {
            return string.Format(resourceCulture, EcInvalidNumberOfParameters, arg0);
        }
        
        public static string FormatOneArgMessage034( object arg0 )
        {
            return string.Format(resourceCulture, EcInvalidPropertyInitialization, arg0);
        }
        
        public static string FormatOneArgMessage035( object arg0 )
        {
            return string.Format(resourceCulture, EcInvariantsCanOnlyAccessPrivateFields, arg0);
        }
        
        public static string FormatOneArgMessage036( object arg0 )
        {
            return string.Format(resourceCulture, EcIsObsolete, arg0);
        }
        
        public static string FormatOneArgMessage037( object arg0 )
        {
            return string.Format(resourceCulture, EcmCustomMessage, arg0);
        }
        
        public static string FormatTwoArgMessage038( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EcMethodConstraintMustMatchAncester, arg0, arg1);
        }
        
        public static string FormatThreeArgMessage039( object arg0, object arg1, object arg2 )
        {
            return string.Format(resourceCulture, EcMethodConstraintMustMatchInterface, arg0, arg1, arg2);
        }
        
        public static string FormatOneArgMessage040( object arg0 )
        {
            return string.Format(resourceCulture, EcMethodDoesNotExistInBaseClass2, arg0);
        }
        
        public static string FormatOneArgMessage041( object arg0 )
        {
            return string.Format(resourceCulture, EcMethodDoesNotExistInBaseClassParam2, arg0);
        }
        
        public static string FormatOneArgMessage042( object arg0 )
        {
            return string.Format(resourceCulture, EcMethodNotImplemented, arg0);
        }
        
        public static string FormatOneArgMessage043( object arg0 )
        {
            return string.Format(resourceCulture, EcNoConstructor, arg0);
        }
        
        public static string FormatOneArgMessage044( object arg0 )
        {
            return string.Format(resourceCulture, EcNoConstructorGenericParam, arg0);
        }
        
        public static string FormatOneArgMessage045( object arg0 )
        {
            return string.Format(resourceCulture, EcNoMatchingConstructorDeclaration, arg0);
        }
        
        public static string FormatOneArgMessage046( object arg0 )
        {
            return string.Format(resourceCulture, EcNoMatchingFinalizerDeclaration, arg0);
        }
        
        public static string FormatOneArgMessage047( object arg0 )
        {
            return string.Format(resourceCulture, EcNoMatchingMethodDeclaration, arg0);
        }
        
        public static string FormatTwoArgMessage048( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EcNoOverloadedConstructorWithTheseParameters2, arg0, arg1);
        }
        
        public static string FormatOneArgMessage049( object arg0 )
        {
            return string.Format(resourceCulture, EcNoOverloadedConstructorWithTheseParameters3, arg0);
        }
        
        public static string FormatTwoArgMessage050( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EcNoOverloadedWithTheseParameters2, arg0, arg1);
        }
        
        public static string FormatTwoArgMessage051( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EcNoOverloadedWithTheseParameters3, arg0, arg1);
        }
        
        public static string FormatOneArgMessage052( object arg0 )
        {
            return string.Format(resourceCulture, EcNoOverloadedWithTheseParameters4, arg0);
        }
        
        public static string FormatThreeArgMessage053( object arg0, object arg1, object arg2 )
        {
            return string.Format(resourceCulture, EcParameterModifierMismatchForParameter, arg0, arg1, arg2);
        }
        
        public static string FormatTwoArgMessage054( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EcParameterNameForParameterMismatch, arg0, arg1);
        }
        
        public static string FormatOneArgMessage055( object arg0 )
        {
            return string.Format(resourceCulture, EcPropertyDoesNotExistInBaseClass, arg0);
        }
        
        public static string FormatOneArgMessage056( object arg0 )
        {
            return string.Format(resourceCulture, EcPropertyGetterNotImplemented, arg0);
        }
        
        public static string FormatOneArgMessage057( object arg0 )
        {
            return string.Format(resourceCulture, EcPropertySetterNotImplemented, arg0);
        }
        
        public static string FormatOneArgMessage058( object arg0 )
        {
            return string.Format(resourceCulture, EcRecursivelyUsedType2, arg0);
        }
        
        public static string FormatTwoArgMessage059( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EcTypeMustBePublic, arg0, arg1);
        }
        
        public static string FormatOneArgMessage060( object arg0 )
        {
            return string.Format(resourceCulture, EcUnableToInferNameFromValue, arg0);
        }
        
        public static string FormatOneArgMessage061( object arg0 )
        {
            return string.Format(resourceCulture, EcUnknownGenericParameter, arg0);
        }
        
        public static string FormatOneArgMessage062( object arg0 )
        {
            return string.Format(resourceCulture, EcUnknownIdentifier, arg0);
        }
        
        public static string FormatThreeArgMessage063( object arg0, object arg1, object arg2 )
        {
            return string.Format(resourceCulture, EcUnknownMember, arg0, arg1, arg2);
        }
        
        public static string FormatOneArgMessage064( object arg0 )
        {
            return string.Format(resourceCulture, EcUnknownNamespace, arg0);
        }
        
        public static string FormatOneArgMessage065( object arg0 )
        {
            return string.Format(resourceCulture, EcUnknownType, arg0);
        }
        
        public static string FormatOneArgMessage066( object arg0 )
        {
            return string.Format(resourceCulture, EcUnsatifiedClassForward, arg0);
        }
        
        public static string FormatOneArgMessage067( object arg0 )
        {
            return string.Format(resourceCulture, EcUnsatifiedForward, arg0);
        }
        
        public static string FormatOneArgMessage068( object arg0 )
        {
            return string.Format(resourceCulture, EcVariableExpectedForParameter, arg0);
        }
        
        public static string FormatTwoArgMessage069( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EcwCaseItemSuperceeded, arg0, arg1);
        }
        
        public static string FormatOneArgMessage070( object arg0 )
        {
            return string.Format(resourceCulture, EcwCustomWarning, arg0);
        }
        
        public static string FormatOneArgMessage071( object arg0 )
        {
            return string.Format(resourceCulture, EcwMemberNotDocumented, arg0);
        }
        
        public static string FormatOneArgMessage072( object arg0 )
        {
            return string.Format(resourceCulture, EcwOutParamNotSet, arg0);
        }
        
        public static string FormatOneArgMessage073( object arg0 )
        {
            return string.Format(resourceCulture, EcwParameterAlreadyDocumented, arg0);
        }
        
        public static string FormatOneArgMessage074( object arg0 )
        {
            return string.Format(resourceCulture, EcwParameterMissing, arg0);
        }
        
        public static string FormatOneArgMessage075( object arg0 )
        {
            return string.Format(resourceCulture, EcwReferenceShouldBeIgnoreVersion, arg0);
        }
        
        public static string FormatOneArgMessage076( object arg0 )
        {
            return string.Format(resourceCulture, EcwUnknownParameter, arg0);
        }
        
        public static string FormatOneArgMessage077( object arg0 )
        {
            return string.Format(resourceCulture, EcwVariableNeverRead, arg0);
        }
        
        public static string FormatOneArgMessage078( object arg0 )
        {
            return string.Format(resourceCulture, EcwVariableNotInitialized, arg0);
        }
        
        public static string FormatOneArgMessage079( object arg0 )
        {
            return string.Format(resourceCulture, EcwXmlClosingTagDoesNotMatchOpening, arg0);
        }
        
        public static string FormatOneArgMessage080( object arg0 )
        {
            return string.Format(resourceCulture, EcwXmlTagNotClosed, arg0);
        }
        
        public static string FormatTwoArgMessage081( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EhFieldNeverAssignedTo, arg0, arg1);
        }
        
        public static string FormatTwoArgMessage082( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EhFieldNeverUsed, arg0, arg1);
        }
        
        public static string FormatFourArgMessage083( object arg0, object arg1, object arg2, object arg3 )
        {
            return string.Format(resourceCulture, EhMethodMatchError, arg0, arg1, arg2, arg3);
        }
        
        public static string FormatOneArgMessage084( object arg0 )
        {
            return string.Format(resourceCulture, ELocalNo, arg0);
        }
        
        public static string FormatTwoArgMessage085( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, ENoPropertyByThisName, arg0, arg1);
        }
        
        public static string FormatOneArgMessage086( object arg0 )
        {
            return string.Format(resourceCulture, EParamNo, arg0);
        }
        
        public static string FormatOneArgMessage087( object arg0 )
        {
            return string.Format(resourceCulture, ErrInvalidFilterOnPropertyGroup, arg0);
        }
        
        public static string FormatOneArgMessage088( object arg0 )
        {
            return string.Format(resourceCulture, EwAtLeastOnePropertyAccessorMustMatch, arg0);
        }
        
        public static string FormatOneArgMessage089( object arg0 )
        {
            return string.Format(resourceCulture, EwCalculationAlwaysEvaluatesTo, arg0);
        }
        
        public static string FormatOneArgMessage090( object arg0 )
        {
            return string.Format(resourceCulture, EwCannotLoadIncludeFile, arg0);
        }
        
        public static string FormatTwoArgMessage091( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EwCaseMismatch, arg0, arg1);
        }
        
        public static string FormatTwoArgMessage092( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EwClsCompliantEnumHasNonClsCompliantType, arg0, arg1);
        }
        
        public static string FormatOneArgMessage093( object arg0 )
        {
            return string.Format(resourceCulture, EwClsCompliantInterfaceCannotHaveNonClsCompliantMembers, arg0);
        }
        
        public static string FormatOneArgMessage094( object arg0 )
        {
            return string.Format(resourceCulture, EwClsCompliantMemberUsesNonClsCompliantType, arg0);
        }
        
        public static string FormatTwoArgMessage095( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EwClsCompliantTypeBaseTypeNotClsCompliant, arg0, arg1);
        }
        
        public static string FormatTwoArgMessage096( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EwClsTypeGenericConstraintNotClsCompliant, arg0, arg1);
        }
        
        public static string FormatTwoArgMessage097( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EwClsTypeHasMemberWithSameName, arg0, arg1);
        }
        
        public static string FormatOneArgMessage098( object arg0 )
        {
            return string.Format(resourceCulture, EwCtorFieldNotInitialized, arg0);
        }
        
        public static string FormatOneArgMessage099( object arg0 )
        {
            return string.Format(resourceCulture, EwEmptyIncludeStatement, arg0);
        }
        
        public static string FormatOneArgMessage100( object arg0 )
        {
            return string.Format(resourceCulture, EwEventHidesParentProperty, arg0);
        }
        
        public static string FormatOneArgMessage101( object arg0 )
        {
            return string.Format(resourceCulture, EwIsNotNeeded, arg0);
        }
        
        public static string FormatOneArgMessage102( object arg0 )
        {
            return string.Format(resourceCulture, EwIsObsolete, arg0);
        }
        
        public static string FormatOneArgMessage103( object arg0 )
        {
            return string.Format(resourceCulture, EwLocalVariableNotUsed, arg0);
        }
        
        public static string FormatOneArgMessage104( object arg0 )
        {
            return string.Format(resourceCulture, EwMethodHidesParentFunction, arg0);
        }
        
        public static string FormatTwoArgMessage105( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EwNonAbstractClassDoesNotImplementAddEvent, arg0, arg1);
        }
        
        public static string FormatTwoArgMessage106( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EwNonAbstractClassDoesNotImplementMethod, arg0, arg1);
        }
        
        public static string FormatTwoArgMessage107( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EwNonAbstractClassDoesNotImplementRaiseEvent, arg0, arg1);
        }
        
        public static string FormatTwoArgMessage108( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EwNonAbstractClassDoesNotImplementReadProperty, arg0, arg1);
        }
        
        public static string FormatTwoArgMessage109( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EwNonAbstractClassDoesNotImplementRemoveEvent, arg0, arg1);
        }
        
        public static string FormatTwoArgMessage110( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EwNonAbstractClassDoesNotImplementWriteProperty, arg0, arg1);
        }
        
        public static string FormatOneArgMessage111( object arg0 )
        {
            return string.Format(resourceCulture, EwPropertyHidesParentProperty, arg0);
        }
        
        public static string FormatOneArgMessage112( object arg0 )
        {
            return string.Format(resourceCulture, EwQueryableDowncastedToSequence, arg0);
        }
        
        public static string FormatOneArgMessage113( object arg0 )
        {
            return string.Format(resourceCulture, EwTagNotApplicableHere, arg0);
        }
        
        public static string FormatTwoArgMessage114( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EwUnableToResolveXmlDocMember, arg0, arg1);
        }
        
        public static string FormatOneArgMessage115( object arg0 )
        {
            return string.Format(resourceCulture, EwVariableMightHide1, arg0);
        }
        
        public static string FormatTwoArgMessage116( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, EwVariableMightHide2, arg0, arg1);
        }
        
        public static string FormatThreeArgMessage117( object arg0, object arg1, object arg2 )
        {
            return string.Format(resourceCulture, MsgAspectGenericParametersDontMatch, arg0, arg1, arg2);
        }
        
        public static string FormatTwoArgMessage118( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, MsgAspectInvalidAssignmentOne, arg0, arg1);
        }
        
        public static string FormatTwoArgMessage119( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, MsgAspectInvalidAssignmentTwo, arg0, arg1);
        }
        
        public static string FormatOneArgMessage120( object arg0 )
        {
            return string.Format(resourceCulture, MsgAspectInvalidExit, arg0);
        }
        
        public static string FormatTwoArgMessage121( object arg0, object arg1 )
        {
            return string.Format(resourceCulture, MsgAspectInvalidOperatorForBewteen, arg0, arg1);
        }
    }
}
