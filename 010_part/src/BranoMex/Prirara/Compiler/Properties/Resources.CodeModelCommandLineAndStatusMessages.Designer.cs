namespace BranoMex.Prirara.Compiler.Properties {
    public partial class Resources {
        
        public static string CMTheVariableToIncrease {
            get {
                return ResourceManagerInstance.GetString("msgCMTheVariableToIncrease", resourceCulture);
            }
        }
        public static string CMThisNamespaceAndAll {
            get {
                return ResourceManagerInstance.GetString("msgCMThisNamespaceAndAll", resourceCulture);
            }
        }
        public static string CMTodoGenerateProperSnippetMember {
            get {
                return ResourceManagerInstance.GetString("msgCMTodoGenerateProperSnippetMember", resourceCulture);
            }
        }
        public static string CMTodoGenerateSnippetMember {
            get {
                return ResourceManagerInstance.GetString("msgCMTodoGenerateSnippetMember", resourceCulture);
            }
        }
        public static string CMTryingToRemove {
            get {
                return ResourceManagerInstance.GetString("msgCMTryingToRemove", resourceCulture);
            }
        }
        public static string CMType {
            get {
                return ResourceManagerInstance.GetString("msgCMType", resourceCulture);
            }
        }
        public static string CMTypeAlias {
            get {
                return ResourceManagerInstance.GetString("msgCMTypeAlias", resourceCulture);
            }
        }
        public static string CMTypeBrackets {
            get {
                return ResourceManagerInstance.GetString("msgCMTypeBrackets", resourceCulture);
            }
        }
        public static string CMTypeExpected {
            get {
                return ResourceManagerInstance.GetString("msgCMTypeExpected", resourceCulture);
            }
        }
        public static string CMTypeNotFoundFor {
            get {
                return ResourceManagerInstance.GetString("msgCMTypeNotFoundFor", resourceCulture);
            }
        }
        public static string CMTypeOfFieldNotFound {
            get {
                return ResourceManagerInstance.GetString("msgCMTypeOfFieldNotFound", resourceCulture);
            }
        }
        public static string CMTypeOfPropertyNotFound {
            get {
                return ResourceManagerInstance.GetString("msgCMTypeOfPropertyNotFound", resourceCulture);
            }
        }
        public static string CMUnableToDetermineTheTypeOf {
            get {
                return ResourceManagerInstance.GetString("msgCMUnableToDetermineTheTypeOf", resourceCulture);
            }
        }
        public static string CMUnexpectedEndOfFile {
            get {
                return ResourceManagerInstance.GetString("msgCMUnexpectedEndOfFile", resourceCulture);
            }
        }
        public static string CMUnexpectedExpressionType {
            get {
                return ResourceManagerInstance.GetString("msgCMUnexpectedExpressionType", resourceCulture);
            }
        }
        public static string CMUnexpectedItemsInArrayInitializer {
            get {
                return ResourceManagerInstance.GetString("msgCMUnexpectedItemsInArrayInitializer", resourceCulture);
            }
        }
        public static string CMUnexpectedMemberType {
            get {
                return ResourceManagerInstance.GetString("msgCMUnexpectedMemberType", resourceCulture);
            }
        }
        public static string CMUnexpectedMethodType {
            get {
                return ResourceManagerInstance.GetString("msgCMUnexpectedMethodType", resourceCulture);
            }
        }
        public static string CMUnexpectedPeriodInExpression {
            get {
                return ResourceManagerInstance.GetString("msgCMUnexpectedPeriodInExpression", resourceCulture);
            }
        }
        public static string CMUnknownBrackets {
            get {
                return ResourceManagerInstance.GetString("msgCMUnknownBrackets", resourceCulture);
            }
        }
        public static string CMUnknownIdentifier {
            get {
                return ResourceManagerInstance.GetString("msgCMUnknownIdentifier", resourceCulture);
            }
        }
        public static string CMUnknownMethodType {
            get {
                return ResourceManagerInstance.GetString("msgCMUnknownMethodType", resourceCulture);
            }
        }
        public static string CMUnknownTokenExpected {
            get {
                return ResourceManagerInstance.GetString("msgCMUnknownTokenExpected", resourceCulture);
            }
        }
        public static string CMUnknownType {
            get {
                return ResourceManagerInstance.GetString("msgCMUnknownType", resourceCulture);
            }
        }
        public static string CMUnknownValue {
            get {
                return ResourceManagerInstance.GetString("msgCMUnknownValue", resourceCulture);
            }
        }
        public static string CMUnmangedExportXmlDoc {
            get {
                return ResourceManagerInstance.GetString("msgCMUnmangedExportXmlDoc", resourceCulture);
            }
        }
        public static string CMUnmangedExportXmlDoc1 {
            get {
                return ResourceManagerInstance.GetString("msgCMUnmangedExportXmlDoc1", resourceCulture);
            }
        }
        public static string CMUnmangedExportXmlDoc2 {
            get {
                return ResourceManagerInstance.GetString("msgCMUnmangedExportXmlDoc2", resourceCulture);
            }
        }
        public static string CMUnparsedBodyStatements {
            get {
                return ResourceManagerInstance.GetString("msgCMUnparsedBodyStatements", resourceCulture);
            }
        }
        public static string CMUnparsedVariableDeclarationStatements {
            get {
                return ResourceManagerInstance.GetString("msgCMUnparsedVariableDeclarationStatements", resourceCulture);
            }
        }
        public static string CMUnquoteAnExpression {
            get {
                return ResourceManagerInstance.GetString("msgCMUnquoteAnExpression", resourceCulture);
            }
        }
        public static string CMUnsafeCannotBe {
            get {
                return ResourceManagerInstance.GetString("msgCMUnsafeCannotBe", resourceCulture);
            }
        }
        public static string CMUnsupportedCodedomType {
            get {
                return ResourceManagerInstance.GetString("msgCMUnsupportedCodedomType", resourceCulture);
            }
        }
        public static string CMUnsupportedCodeInInitializeComponent {
            get {
                return ResourceManagerInstance.GetString("msgCMUnsupportedCodeInInitializeComponent", resourceCulture);
            }
        }
        public static string CMUnsupportedCodeInInitializeComponentVarSection {
            get {
                return ResourceManagerInstance.GetString("msgCMUnsupportedCodeInInitializeComponentVarSection", resourceCulture);
            }
        }
        public static string CMUnsupportedExpression {
            get {
                return ResourceManagerInstance.GetString("msgCMUnsupportedExpression", resourceCulture);
            }
        }
        public static string CMUnsupportedExpressionForEvent {
            get {
                return ResourceManagerInstance.GetString("msgCMUnsupportedExpressionForEvent", resourceCulture);
            }
        }
        public static string CMUnsupportedExpressionInType {
            get {
                return ResourceManagerInstance.GetString("msgCMUnsupportedExpressionInType", resourceCulture);
            }
        }
        public static string CMUnsupportedExpressionOrIdentifier {
            get {
                return ResourceManagerInstance.GetString("msgCMUnsupportedExpressionOrIdentifier", resourceCulture);
            }
        }
        public static string CMUnsupportedExpressionType {
            get {
                return ResourceManagerInstance.GetString("msgCMUnsupportedExpressionType", resourceCulture);
            }
        }
        public static string CMUnsupportedKeyword {
            get {
                return ResourceManagerInstance.GetString("msgCMUnsupportedKeyword", resourceCulture);
            }
        }
        public static string CMUnsupportedNumericValue {
            get {
                return ResourceManagerInstance.GetString("msgCMUnsupportedNumericValue", resourceCulture);
            }
        }
        public static string CMUnsupportedOperation {
            get {
                return ResourceManagerInstance.GetString("msgCMUnsupportedOperation", resourceCulture);
            }
        }
        public static string CMUnsupportedStatement {
            get {
                return ResourceManagerInstance.GetString("msgCMUnsupportedStatement", resourceCulture);
            }
        }
        public static string CMUnsupportedStringValue {
            get {
                return ResourceManagerInstance.GetString("msgCMUnsupportedStringValue", resourceCulture);
            }
        }
        public static string CMUnsupportedValueForOperator {
            get {
                return ResourceManagerInstance.GetString("msgCMUnsupportedValueForOperator", resourceCulture);
            }
        }
        public static string CMValueBrackets {
            get {
                return ResourceManagerInstance.GetString("msgCMValueBrackets", resourceCulture);
            }
        }
        public static string CMVirtualCannotBe {
            get {
                return ResourceManagerInstance.GetString("msgCMVirtualCannotBe", resourceCulture);
            }
        }
        public static string CMVirtualOverrideOnlyOnce {
            get {
                return ResourceManagerInstance.GetString("msgCMVirtualOverrideOnlyOnce", resourceCulture);
            }
        }
        public static string CMWhenTheConditionIsFalse {
            get {
                return ResourceManagerInstance.GetString("msgCMWhenTheConditionIsFalse", resourceCulture);
            }
        }
        public static string CMXImplesY {
            get {
                return ResourceManagerInstance.GetString("msgCMXImplesY", resourceCulture);
            }
        }
        public static string CMYield {
            get {
                return ResourceManagerInstance.GetString("msgCMYield", resourceCulture);
            }
        }
        public static string COAnonymousMethodBlock {
            get {
                return ResourceManagerInstance.GetString("msgCOAnonymousMethodBlock", resourceCulture);
            }
        }
        public static string COAnyType {
            get {
                return ResourceManagerInstance.GetString("msgCOAnyType", resourceCulture);
            }
        }
        public static string COCannotLoad {
            get {
                return ResourceManagerInstance.GetString("msgCOCannotLoad", resourceCulture);
            }
        }
        public static string COCaseVariable {
            get {
                return ResourceManagerInstance.GetString("msgCOCaseVariable", resourceCulture);
            }
        }
        public static string COConstructor {
            get {
                return ResourceManagerInstance.GetString("msgCOConstructor", resourceCulture);
            }
        }
        public static string CODelegate {
            get {
                return ResourceManagerInstance.GetString("msgCODelegate", resourceCulture);
            }
        }
        public static string COErrorGeneratingLicenses {
            get {
                return ResourceManagerInstance.GetString("msgCOErrorGeneratingLicenses", resourceCulture);
            }
        }
        public static string COFinalizer {
            get {
                return ResourceManagerInstance.GetString("msgCOFinalizer", resourceCulture);
            }
        }
        public static string COInheritedFinalizeNotFound {
            get {
                return ResourceManagerInstance.GetString("msgCOInheritedFinalizeNotFound", resourceCulture);
            }
        }
        public static string COInlineArray {
            get {
                return ResourceManagerInstance.GetString("msgCOInlineArray", resourceCulture);
            }
        }
        public static string COInvalidOutputFormat {
            get {
                return ResourceManagerInstance.GetString("msgCOInvalidOutputFormat", resourceCulture);
            }
        }
        public static string COInvalidOutputType {
            get {
                return ResourceManagerInstance.GetString("msgCOInvalidOutputType", resourceCulture);
            }
        }
        public static string COInvalidParameter {
            get {
                return ResourceManagerInstance.GetString("msgCOInvalidParameter", resourceCulture);
            }
        }
        public static string COInvalidParameterDefinition {
            get {
                return ResourceManagerInstance.GetString("msgCOInvalidParameterDefinition", resourceCulture);
            }
        }
        public static string COLambdaInstruction {
            get {
                return ResourceManagerInstance.GetString("msgCOLambdaInstruction", resourceCulture);
            }
        }
        public static string COLoopVariable {
            get {
                return ResourceManagerInstance.GetString("msgCOLoopVariable", resourceCulture);
            }
        }
        public static string COMethodPointer {
            get {
                return ResourceManagerInstance.GetString("msgCOMethodPointer", resourceCulture);
            }
        }
        public static string CompilationAborted {
            get {
                return ResourceManagerInstance.GetString("msgCompilationAborted", resourceCulture);
            }
        }
        public static string ComReferenceError {
            get {
                return ResourceManagerInstance.GetString("msgComReferenceError", resourceCulture);
            }
        }
        public static string CONil {
            get {
                return ResourceManagerInstance.GetString("msgCONil", resourceCulture);
            }
        }
        public static string CONoFactorySet {
            get {
                return ResourceManagerInstance.GetString("msgCONoFactorySet", resourceCulture);
            }
        }
        public static string CONotAValidDotNetExecutable {
            get {
                return ResourceManagerInstance.GetString("msgCONotAValidDotNetExecutable", resourceCulture);
            }
        }
        public static string CONullableType {
            get {
                return ResourceManagerInstance.GetString("msgCONullableType", resourceCulture);
            }
        }
        public static string CONumber {
            get {
                return ResourceManagerInstance.GetString("msgCONumber", resourceCulture);
            }
        }
        public static string COOpenArrayNonArrayType {
            get {
                return ResourceManagerInstance.GetString("msgCOOpenArrayNonArrayType", resourceCulture);
            }
        }
        public static string COOrdinalType {
            get {
                return ResourceManagerInstance.GetString("msgCOOrdinalType", resourceCulture);
            }
        }
        public static string COReferenceType {
            get {
                return ResourceManagerInstance.GetString("msgCOReferenceType", resourceCulture);
            }
        }
        public static string COSimpleArray {
            get {
                return ResourceManagerInstance.GetString("msgCOSimpleArray", resourceCulture);
            }
        }
        public static string COSimpleType {
            get {
                return ResourceManagerInstance.GetString("msgCOSimpleType", resourceCulture);
            }
        }
        public static string COStatement {
            get {
                return ResourceManagerInstance.GetString("msgCOStatement", resourceCulture);
            }
        }
        public static string COSwitchNeedsAValue {
            get {
                return ResourceManagerInstance.GetString("msgCOSwitchNeedsAValue", resourceCulture);
            }
        }
        public static string COSwitchNotAllowedWhenCompilingProject {
            get {
                return ResourceManagerInstance.GetString("msgCOSwitchNotAllowedWhenCompilingProject", resourceCulture);
            }
        }
        public static string COType {
            get {
                return ResourceManagerInstance.GetString("msgCOType", resourceCulture);
            }
        }
        public static string COTypeIdentifier {
            get {
                return ResourceManagerInstance.GetString("msgCOTypeIdentifier", resourceCulture);
            }
        }
        public static string COUnableToFindAssembly {
            get {
                return ResourceManagerInstance.GetString("msgCOUnableToFindAssembly", resourceCulture);
            }
        }
        public static string COUnableToFindType {
            get {
                return ResourceManagerInstance.GetString("msgCOUnableToFindType", resourceCulture);
            }
        }
        public static string COUnknown {
            get {
                return ResourceManagerInstance.GetString("msgCOUnknown", resourceCulture);
            }
        }
        public static string COUnknownLambdaParameter {
            get {
                return ResourceManagerInstance.GetString("msgCOUnknownLambdaParameter", resourceCulture);
            }
        }
        public static string COUnknownType {
            get {
                return ResourceManagerInstance.GetString("msgCOUnknownType", resourceCulture);
            }
        }
        public static string COUntypedInlineArray {
            get {
                return ResourceManagerInstance.GetString("msgCOUntypedInlineArray", resourceCulture);
            }
        }
        public static string COValue {
            get {
                return ResourceManagerInstance.GetString("msgCOValue", resourceCulture);
            }
        }
        public static string COVoid {
            get {
                return ResourceManagerInstance.GetString("msgCOVoid", resourceCulture);
            }
        }
        public static string COWithVariable {
            get {
                return ResourceManagerInstance.GetString("msgCOWithVariable", resourceCulture);
            }
        }
        public static string ExceptionInCompiler {
            get {
                return ResourceManagerInstance.GetString("msgExceptionInCompiler", resourceCulture);
            }
        }
        public static string ProjectFolderNotSet {
            get {
                return ResourceManagerInstance.GetString("msgProjectFolderNotSet", resourceCulture);
            }
        }
        public static string StackTrace {
            get {
                return ResourceManagerInstance.GetString("msgStackTrace", resourceCulture);
            }
        }
        public static string StringError {
            get {
                return ResourceManagerInstance.GetString("msgStringError", resourceCulture);
            }
        }
        public static string StringHint {
            get {
                return ResourceManagerInstance.GetString("msgStringHint", resourceCulture);
            }
        }
        public static string StringMessage {
            get {
                return ResourceManagerInstance.GetString("msgStringMessage", resourceCulture);
            }
        }
        public static string StringWarning {
            get {
                return ResourceManagerInstance.GetString("msgStringWarning", resourceCulture);
            }
        }
        public static string StatusCannotCopy {
            get {
                return ResourceManagerInstance.GetString("statusCannotCopy", resourceCulture);
            }
        }
        public static string StatusCompileComplete {
            get {
                return ResourceManagerInstance.GetString("statusCompileComplete", resourceCulture);
            }
        }
        public static string StatusCompiling {
            get {
                return ResourceManagerInstance.GetString("statusCompiling", resourceCulture);
            }
        }
        public static string StatusCopyingFile {
            get {
                return ResourceManagerInstance.GetString("statusCopyingFile", resourceCulture);
            }
        }
        public static string StatusGeneratingLicenseResource {
            get {
                return ResourceManagerInstance.GetString("statusGeneratingLicenseResource", resourceCulture);
            }
        }
        public static string ResourceText24 {
            get {
                return ResourceManagerInstance.GetString("statusGeneratingResource", resourceCulture);
            }
        }
        public static string StatusNoChanges {
            get {
                return ResourceManagerInstance.GetString("statusNoChanges", resourceCulture);
            }
        }
        public static string StatusPreparingResources {
            get {
                return ResourceManagerInstance.GetString("statusPreparingResources", resourceCulture);
            }
        }
        public static string StatusRegisteringForcomInterop {
            get {
                return ResourceManagerInstance.GetString("statusRegisteringForcomInterop", resourceCulture);
            }
        }
        public static string StatusUnregisteringcomInterop {
            get {
                return ResourceManagerInstance.GetString("statusUnregisteringcomInterop", resourceCulture);
            }
        }
        public static string FormatOneArgA(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = AmbiguousOverload;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgB(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = AncesterMethodNameCaseDoesntMatchInterface;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatTwoArgsA(object arg0, object arg1) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = AspectMaximumGenerics;
            object[] args = new object[] {
                arg0,
                arg1
            };
            return string.Format(culture, format, args);
        }
        public static string FormatTwoArgsB(object arg0, object arg1) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = AspectMinimumGenerics;
            object[] args = new object[] {
                arg0,
                arg1
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgC(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = AspectMustBeExternalType;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgD(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = AspectRequiresBaseClass;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgE(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = AspectRequiresConstant;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgF(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = AspectRequiresEvent;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgG(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = AspectRequiresField;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgH(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = AspectRequiresInterface;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgI(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = AspectRequiresMethod;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgJ(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = AspectRequiresProperty;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgK(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = AssertClassNotFound;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgL(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = AttributeOnlyAllowedOnce;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgM(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = CannotApplyAttribute2;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgN(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = CannotAssignAnonymousBlockToType;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgO(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = CannotAssignValueToReadonlyVar;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgP(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = CannotCallInstanceMemberOnType;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatTwoArgsC(object arg0, object arg1) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = CannotCast;
            object[] args = new object[] {
                arg0,
                arg1
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgQ(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = CannotCreateAbstractClass;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgR(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = CannotCreateClassRef;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgS(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = CannotCreateInterface;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgT(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = CannotDescendFromType;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgU(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = CannotFindPropertyGetter;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgV(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = CannotFindPropertyReadOverload;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgW(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = CannotFindPropertySetter;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgX(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = CannotFindPropertyWriteOverload;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgY(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = CannotHaveItselfAsConstraint;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgZ(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = CannotImplementInterfaceMethodBasedOnNonVirtualAncester;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAa(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = CannotImplementNonInterface;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAb(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = CannotInvokeNonMethod;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAc(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = CannotOverride;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAd(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = CannotOverrideFinal;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAe(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = CannotResolveImplements;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAf(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = ConversionOperatorInterfaceNotAllowed;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAg(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = DuplicateDefaultPropertyName;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAh(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = DuplicateIdentifier;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAi(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = DuplicateImplements;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatTwoArgsD(object arg0, object arg1) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = DuplicateOperator;
            object[] args = new object[] {
                arg0,
                arg1
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAj(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = EventAddMethodNotImplemented;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAk(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = EventRemoveMethodNotImplemented;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAl(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = ExceptionDuringAspect;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatTwoArgsE(object arg0, object arg1) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = ExplicitConversionAlreadyExists;
            object[] args = new object[] {
                arg0,
                arg1
            };
            return string.Format(culture, format, args);
        }
        public static string FormatTwoArgsF(object arg0, object arg1) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = FutureMethodMissing;
            object[] args = new object[] {
                arg0,
                arg1
            };
            return string.Format(culture, format, args);
        }
        public static string FormatThreeArgsA(object arg0, object arg1, object arg2) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenArrayDimsDoNotMatch;
            object[] args = new object[] {
                arg0,
                arg1,
                arg2
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAm(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenAssemblyDefinedAsFriendlyButCurrentIsMissingPublicKey;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAn(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenAssemblyDefinedAsFriendlyIsntFriendly;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAo(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenCannotConvertQuotedExpression;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAp(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenCannotLoadPublicKeyFromKeyName;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAq(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenCannotOpenFile;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAr(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenCannotOpenResx;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAs(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenCannotOpenSourceFile;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAt(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenCannotSubclassSealed;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAu(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenCannotUseTypeHere;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAv(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenCustomError;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAw(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenDesignableClassNameMissing;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAx(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenDuplicateCaseItem;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAy(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenDuplicateExportName;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgAz(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenDuplicateReference;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgBa(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenDuplicateSourcefile;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatTwoArgsG(object arg0, object arg1) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenDuplicateTypeName;
            object[] args = new object[] {
                arg0,
                arg1
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgBb(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenDuplicateUnmanagedResource;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgBc(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenElementWasRemovedButIsStillReference;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgBd(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenericParameterCouldNotBeInfered;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatTwoArgsH(object arg0, object arg1) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenericParameterDoesntValidateOnConstaintsFor;
            object[] args = new object[] {
                arg0,
                arg1
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgBe(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenErrorInUnmanagedResourceFile;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgBf(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenErrorWhileCreatingPDBFile;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatTwoArgsI(object arg0, object arg1) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenErrorWhileProcessingLicenses1;
            object[] args = new object[] {
                arg0,
                arg1
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgBg(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenExceptionWhileCreatingSecurityAttribute;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgBh(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenFatalErrorWhileRetrievePublicKey;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgBi(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenFileNotFound;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
        public static string FormatOneArgBj(object arg0) {
            global::System.Globalization.CultureInfo culture = resourceCulture;
            string format = GenInternalError;
            object[] args = new object[] {
                arg0
            };
            return string.Format(culture, format, args);
        }
    }
}
