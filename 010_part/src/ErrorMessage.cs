/*
 * Turns a stored OpCode and the inherited message text into the pieces of an error report: a kind
 * that is always Error, a short code string, a type label and a localized message.
 * ShortMessageToString picks a resource string for each known OpCode. The text is passed whole,
 * split on '|' into positional arguments, or ignored, depending on the code, and any unlisted code
 * falls back to an unknown-error text. The code is set through the constructor, the ErrorCode
 * setter or Assign. Clone depends on Assign so that a copy keeps both the base state and the code.
 */
using System;
using Compiler;
using Metadata;
using BranoMex.Prirara.Compiler.Properties;

/// <summary>
/// A compiler message that is always an error. It differs from other CompilerMessage kinds only by
/// the OpCode it carries, which drives Code and ShortMessageToString.
/// </summary>
public class ErrorMessage : CompilerMessage
{
    /// <summary>
    /// The error's OpCode, read by Code and ShortMessageToString and exposed through ErrorCode. The
    /// parameterless constructor leaves it at default(OpCode) until ErrorCode or Assign sets it.
    /// </summary>
    private OpCode exceptionType;

    /// <summary>
    /// Fixed to Error for every instance, whatever the OpCode, so callers that sort by kind never
    /// see this class as anything else.
    /// </summary>
    public override MessageKind MessageType
    {
        get { return MessageKind.Error; }
    }

    /// <summary>
    /// Always true, which agrees with MessageType; nothing about the OpCode or text can turn an
    /// ErrorMessage into a non-error.
    /// </summary>
    public override bool IsError()
    {
        return true;
    }

    /// <summary>
    /// Leaves exceptionType at its default value. Clone uses this constructor and then fills the
    /// new instance through Assign.
    /// </summary>
    public ErrorMessage()
    {
    }

    /// <summary>
    /// Stores the code only; the message text is inherited state and is not touched here.
    /// </summary>
    public ErrorMessage(OpCode exceptionType)
    {
        this.exceptionType = exceptionType;
    }

    /// <summary>
    /// Builds the short identifier shown beside the message from the enum's integer value. For
    /// example, a code whose underlying value is 5 yields "PE5", while AspectError is the one code
    /// with a fixed prefix.
    /// </summary>
    public override string Code()
    {
        // AspectError gets the fixed string "ASPE" instead of a number, so aspect failures stay
        // distinct from the numbered PE range.
        if (exceptionType == OpCode.AspectError)
            return "ASPE";
        // The cast to int keeps the number tied to the enum's declared values. Reordering or
        // renumbering OpCode members would therefore change the codes users see.
        return "PE" + ((int)exceptionType);
    }

    /// <summary>
    /// The label is the same resource string for every OpCode; only Code and ShortMessageToString
    /// vary with the error.
    /// </summary>
    public override string ErrorType()
    {
        return Resources.StringError;
    }

    /// <summary>
    /// Maps the OpCode to its localized message. Depending on the case, the inherited text is
    /// ignored, passed as a single argument, or split on '|' so each piece fills one placeholder in
    /// the format.
    /// </summary>
    public override string ShortMessageToString()
    {
        // parts holds the '|'-separated pieces of text and is shared by every case that takes more
        // than one argument. Some cases below overwrite it with a padded split of their own.
        string[] parts;
        // parts is only filled when text contains a '|'. Cases that read parts[0], parts[1] or
        // parts[2] without their own split therefore need the caller to supply text with that many
        // pieces. For example, "A|B" gives ["A","B"], enough for a two-argument case but not for a
        // three-argument one.
        if (text != null && text.IndexOf('|') != -1)
            parts = text.Split('|');
        else
            parts = null;

        // Each case returns directly, so no case falls into the next except where labels are
        // stacked on purpose to share one message.
        switch (exceptionType)
        {
            case OpCode.NamespaceExpected: return Resources.EcNamespaceExpected;
            case OpCode.IdentifierExpected: return Resources.EcIdentifierExpected;
            case OpCode.SemiColonExpected: return Resources.EcSemiColonExpected;
            case OpCode.InterfaceExpected: return Resources.EcInterfaceExpected;
            // One-argument formatters receive the raw text unchanged, so any '|' inside it ends up
            // verbatim in the message.
            case OpCode.DuplicateIdentifier: return Resources.FormatOneArgAh(text);
            case OpCode.ImplementationExpected: return Resources.EcImplementationExpected;
            case OpCode.IsEqualExpected: return Resources.EcIsEqualExpected;
            case OpCode.ColonExpected: return Resources.ColonExpected;
            case OpCode.Error9: return Resources.FormatOneArgMessage062(text);
            case OpCode.CloseRoundExpected: return Resources.CloseRoundExpected;
            case OpCode.ConstantExpected: return Resources.ConstantExpected;
            case OpCode.EndPeriodExpected: return Resources.EndPeriodExpected;
            case OpCode.CloseBlockExpected: return Resources.CloseBlockExpected;
            case OpCode.OfExpected: return Resources.EcOfExpected;
            case OpCode.OpenRoundExpected: return Resources.EcOpenRoundExpected;
            case OpCode.SyntaxError: return Resources.EcSyntaxError;
            case OpCode.Error17: return Resources.FormatOneArgMessage064(text);
            case OpCode.CommaExpected: return Resources.CommaExpected;
            // Chooses among four messages by the shape of the text, and the checks run in this
            // order.
            case OpCode.NoOverloadedWithTheseParameters:
                // Null or empty text selects the message without arguments.
                if (text == null || text == "")
                    return Resources.EcNoOverloadedWithTheseParameters1;
                // A '(' splits the text at its first occurrence into a name and a parameter list.
                // For example, "Foo(Int32, String)" gives "Foo" and "(Int32, String)", with the
                // parenthesis kept on the second part. Because this test comes first, text holding
                // both '(' and '|' is handled here.
                if (text.IndexOf('(') != -1)
                    return Resources.FormatTwoArgMessage050(text.Substring(0, text.IndexOf('(')), text.Substring(text.IndexOf('(')));
                // Only reached when there is no '('. Text with a '|' has already been split into
                // parts at the top, so "Foo|Bar" gives "Foo" and "Bar".
                if (text.IndexOf('|') != -1)
                    return Resources.FormatTwoArgMessage051(parts[0], parts[1]);
                // Any other non-empty text, such as a bare method name, is used whole.
                return Resources.FormatOneArgMessage052(text);
            case OpCode.VariableExpected: return Resources.EcVariableExpected;
            case OpCode.ToExpected: return Resources.EcToExpected;
            case OpCode.DoExpected: return Resources.DoExpected;
            case OpCode.ThenExpected: return Resources.EcThenExpected;
            case OpCode.EndExpected: return Resources.EndExpected;
            // Length zero or null selects the message without a type name; otherwise the text
            // names the recursive type.
            case OpCode.RecursivelyUsedType:
                if (text == null || text.Length == 0)
                    return Resources.EcRecursivelyUsedType1;
                return Resources.FormatOneArgMessage058(text);
            case OpCode.ClassTypeExpected: return Resources.ClassTypeExpected;
            case OpCode.BeginExpected: return Resources.BeginExpected;
            case OpCode.FunctionDeclarationExpected: return Resources.FunctionDeclarationExpected;
            case OpCode.NoInheritedDefaultConstructor: return Resources.EcNoInheritedDefaultConstructor;
            case OpCode.InheritedFirst: return Resources.EcInheritedFirst;
            case OpCode.ClassConstructorParameters: return Resources.ClassConstructorParameters;
            case OpCode.InvalidConstructorName: return Resources.EcInvalidConstructorName;
            // This code and Error191 share the same formatter, so both produce the same message
            // for the same text.
            case OpCode.UnsatifiedForward: return Resources.FormatOneArgMessage067(text);
            case OpCode.CannotImplementAbstract: return Resources.CannotImplementAbstract;
            case OpCode.EventAssignmentExpected: return Resources.EventAssignmentExpected;
            case OpCode.DuplicateExceptType: return Resources.DuplicateExceptType;
            case OpCode.ReadExpected: return Resources.EcReadExpected;
            case OpCode.IndexPropHasToBeMethod: return Resources.EcIndexPropHasToBeMethod;
            case OpCode.DelegateExpected: return Resources.DelegateExpected;
            case OpCode.EventMustBeDelegateType: return Resources.EventMustBeDelegateType;
            case OpCode.VirtualExpected: return Resources.EcVirtualExpected;
            case OpCode.Error42: return Resources.FormatOneArgAc(text);
            case OpCode.Error43: return Resources.FormatOneArgAd(text);
            case OpCode.Error44: return Resources.FormatOneArgQ(text);
            case OpCode.AbstractRecord: return Resources.AbstractRecord;
            case OpCode.GlobalMembersNotAllowed: return Resources.GlobalMembersNotAllowed;
            case OpCode.Error47: return Resources.FormatOneArgAa(text);
            case OpCode.MethodNotImplemented: return Resources.FormatOneArgMessage042(text);
            case OpCode.TooManyDimensions: return Resources.EcTooManyDimensions;
            case OpCode.InvalidNumberOfParameters: return Resources.FormatOneArgMessage033(text);
            case OpCode.OrorAndProtectedExpected: return Resources.EcOrorAndProtectedExpected;
            case OpCode.AttributeTypeExpected: return Resources.AttributeTypeExpected;
            // The empty check reads the Text member while the formatter receives the text field,
            // so the choice between the two messages depends on Text.
            case OpCode.CannotApplyAttribute:
                if (Text == null || Text == "")
                    return Resources.CannotApplyAttribute1;
                return Resources.FormatOneArgM(text);
            case OpCode.Error139: return Resources.FormatOneArgL(text);
            case OpCode.AssignmentExpected: return Resources.AssignmentExpected;
            case OpCode.StatementAssignmentExpected: return Resources.EcStatementAssignmentExpected;
            case OpCode.PropertyMustHaveReadWriteMember: return Resources.EcPropertyMustHaveReadWriteMember;
            case OpCode.AbstractPropertyCannotHaveReadWriteMember: return Resources.AbstractPropertyCannotHaveReadWriteMember;
            case OpCode.EventMustHaveAddRemoveMember: return Resources.EventMustHaveAddRemoveMember;
            case OpCode.AbstractEventCannotHaveAddRemoveMember: return Resources.AbstractEventCannotHaveAddRemoveMember;
            case OpCode.CannotApplySealed: return Resources.CannotApplySealed;
            case OpCode.Error61: return Resources.FormatOneArgAe(text);
            case OpCode.DuplicateImplements: return Resources.FormatOneArgAi(text);
            case OpCode.Error63: return Resources.FormatOneArgV(text);
            case OpCode.Error64: return Resources.FormatOneArgX(text);
            case OpCode.Error65: return Resources.FormatOneArgMessage057(text);
            case OpCode.Error66: return Resources.FormatOneArgMessage056(text);
            case OpCode.EventAddMethodNotImplemented: return Resources.FormatOneArgAj(text);
            case OpCode.EventRemoveMethodNotImplemented: return Resources.FormatOneArgAk(text);
            case OpCode.InvariantsMustBePublicOrPrivate: return Resources.EcInvariantsMustBePublicOrPrivate;
            case OpCode.InvariantsCanOnlyAccessPrivateFields: return Resources.FormatOneArgMessage035(text);
            case OpCode.InExpected: return Resources.EcInExpected;
            case OpCode.IndexPropertiesMustHaveParameters: return Resources.EcIndexPropertiesMustHaveParameters;
            case OpCode.DuplicateDefaultPropertyName: return Resources.FormatOneArgAg(text);
            case OpCode.EcNoDefaultProperty: // the expression parser's code for an index on a type with no default property
            case OpCode.CannotFindDefaultProperty: return Resources.CannotFindDefaultProperty;
            case OpCode.PropertyMustBeDefault: return Resources.EcPropertyMustBeDefault;
            case OpCode.CannotApplyPartial: return Resources.CannotApplyPartial;
            case OpCode.TypeMustHaveSameModifiers: return Resources.EcTypeMustHaveSameModifiers;
            case OpCode.FinalizerCannotBeStatic: return Resources.FinalizerCannotBeStatic;
            case OpCode.FinalizeIsAReservedName: return Resources.FinalizeIsAReservedName;
            case OpCode.FinalizerCannotHaveParameters: return Resources.FinalizerCannotHaveParameters;
            case OpCode.InvalidFinalizerName: return Resources.EcInvalidFinalizerName;
            case OpCode.CannotApplyAbstract: return Resources.CannotApplyAbstract;
            case OpCode.CannotAccessEventField: return Resources.CannotAccessEventField;
            case OpCode.IsObsolete: return Resources.FormatOneArgMessage036(text);
            case OpCode.VisibilitySpecifiersNotAllowedInInterfaces: return Resources.EcVisibilitySpecifiersNotAllowedInInterfaces;
            case OpCode.TooManyFlags: return Resources.EcTooManyFlags;
            case OpCode.OperatorMustBeClass: return Resources.EcOperatorMustBeClass;
            case OpCode.OperatorInvalidSignature: return Resources.EcOperatorInvalidSignature;
            case OpCode.OperatorInvalidName: return Resources.EcOperatorInvalidName;
            case OpCode.RemoveExpected: return Resources.EcRemoveExpected;
            case OpCode.FlagsAttributeIsNotSupported: return Resources.FlagsAttributeIsNotSupported;
            case OpCode.TwoDotsExpected: return Resources.EcTwoDotsExpected;
            case OpCode.InvalidArrayRange: return Resources.EcInvalidArrayRange;
            case OpCode.InvalidArrayRangeLow: return Resources.FormatOneArgMessage031(text);
            case OpCode.CallExpected: return Resources.CallExpected;
            case OpCode.TypeExpected: return Resources.EcTypeExpected;
            case OpCode.DefaultValueCannotApplyToMultipleItems: return Resources.DefaultValueCannotApplyToMultipleItems;
            case OpCode.Error98: return Resources.FormatOneArgA(text);
            case OpCode.DefaultValuesCanOnlyBeSpecifiedOnce: return Resources.DefaultValuesCanOnlyBeSpecifiedOnce;
            case OpCode.CannotApplyAttributesToMultipleParameters: return Resources.CannotApplyAttributesToMultipleParameters;
            case OpCode.AttributesCanOnlyBeSpecifiedOnce: return Resources.AttributesCanOnlyBeSpecifiedOnce;
            case OpCode.NoMatchingMethodDeclaration: return Resources.FormatOneArgMessage047(text);
            case OpCode.AsyncMethodCannotHaveVarParams: return Resources.AsyncMethodCannotHaveVarParams;
            case OpCode.AsyncMethodCannotHaveResult: return Resources.AsyncMethodCannotHaveResult;
            case OpCode.MethodMustBeImplementedInTheSameFile: return Resources.EcMethodMustBeImplementedInTheSameFile;
            case OpCode.InvalidMethodName: return Resources.EcInvalidMethodName;
            case OpCode.ConstructorCallNotValidHere: return Resources.ConstructorCallNotValidHere;
            case OpCode.CannotCallConstructorTwice: return Resources.CannotCallConstructorTwice;
            case OpCode.InheritedConstructorCallRequiredBeforeThisStatement: return Resources.EcInheritedConstructorCallRequiredBeforeThisStatement;
            case OpCode.VariableNotInitializedYet: return Resources.EcVariableNotInitializedYet;
            case OpCode.RecursiveConstructorCall: return Resources.GenRecursiveConstructorCall;
            case OpCode.Error112: return Resources.FormatOneArgW(text);
            case OpCode.Error113: return Resources.FormatOneArgU(text);
            case OpCode.ValueCannotApplyToMultipleItems: return Resources.EcValueCannotApplyToMultipleItems;
            // Passes the pieces in reverse order: text "A|B" fills the first placeholder with "B"
            // and the second with "A".
            case OpCode.Error114: return Resources.FormatTwoArgMessage059(parts[1], parts[0]);
            case OpCode.ImplementsInterfaceTypeShouldBeSpecified: return Resources.EcImplementsInterfaceTypeShouldBeSpecified;
            case OpCode.InterfaceAlreadyImplemented: return Resources.FormatOneArgMessage030(text);
            case OpCode.ImplementsPropertyCannotBeStatic: return Resources.EcImplementsPropertyCannotBeStatic;
            case OpCode.ImplementsPropertyCannotBeIndexer: return Resources.EcImplementsPropertyCannotBeIndexer;
            case OpCode.UnterminatedString: return Resources.EcUnterminatedString;
            case OpCode.UnterminatedComment: return Resources.EcUnterminatedComment;
            case OpCode.MscorlibMissing: return Resources.EcmscorlibMissing;
            case OpCode.UnsafeCodeNotAllowed: return Resources.EcUnsafeCodeNotAllowed;
            case OpCode.CannotApplyUnsafe: return Resources.CannotApplyUnsafe;
            case OpCode.UnsafeRequired: return Resources.EcUnsafeRequired;
            case OpCode.PointerTypeRequired: return Resources.EcPointerTypeRequired;
            case OpCode.IsAsDontWorkOnPointers: return Resources.EcIsAsDontWorkOnPointers;
            case OpCode.Error130: return Resources.FormatOneArgR(text);
            case OpCode.CannotApplyStatic: return Resources.CannotApplyStatic;
            case OpCode.StaticClassCannotHaveInstanceMembers: return Resources.EcStaticClassCannotHaveInstanceMembers;
            case OpCode.OldOnlyAllowedInEnsureSection: return Resources.EcOldOnlyAllowedInEnsureSection;
            case OpCode.OldValuesCanOnlyBeLocalVarsOrParameters: return Resources.EcOldValuesCanOnlyBeLocalVarsOrParameters;
            case OpCode.TooManyElementsInSet: return Resources.EcTooManyElementsInSet;
            case OpCode.OrdinalTypeExpected: return Resources.EcOrdinalTypeExpected;
            case OpCode.LowBoundHasToBeGreaterOrEqualToZero: return Resources.EcLowBoundHasToBeGreaterOrEqualToZero;
            case OpCode.MethodDoesNotHaveAResult: return Resources.EcMethodDoesNotHaveAResult;
            case OpCode.TooManyFlagsInEnum: return Resources.EcTooManyFlagsInEnum;
            case OpCode.InvalidPropertyInitialization: return Resources.FormatOneArgMessage034(text);
            case OpCode.OldStyleWithSupport: return Resources.EcOldStyleWithSupport;
            case OpCode.CannotOverrideWithLowerVisibility: return Resources.CannotOverrideWithLowerVisibility;
            case OpCode.GreaterExpected: return Resources.GreaterExpected;
            case OpCode.NoOverloadWithTheseGenericParameters: return Resources.EcNoOverloadWithTheseGenericParameters;
            // Reads two pieces from the shared split, so the text needs at least one '|'.
            case OpCode.GenericParameterDoesntValidateOnConstaintsFor: return Resources.FormatTwoArgsH(parts[0], parts[1]);
            case OpCode.InvalidCast: return Resources.EcInvalidCast;
            case OpCode.Error150: return Resources.FormatOneArgZ(text);
            case OpCode.Error151: return Resources.FormatOneArgB(text);
            // The test is inverted compared with the neighbouring cases: non-empty text is
            // formatted into the message, and null or empty text selects the message without
            // arguments.
            case OpCode.InheritedUnreferencedDllType:
                if (text != null && text != "")
                    return Resources.FormatOneArgMessage029(text);
                return Resources.EcInheritedUnreferencedDllType2;
            case OpCode.DuplicateXMLComment: return Resources.DuplicateXMLComment;
            case OpCode.AttributePrefixNotAllowedHere: return Resources.AttributePrefixNotAllowedHere;
            case OpCode.XMLCommentNotAllowedBeforeAttributeWithPrefix: return Resources.EcXMLCommentNotAllowedBeforeAttributeWithPrefix;
            case OpCode.XMLCommentNotAllowedHere: return Resources.EcXMLCommentNotAllowedHere;
            case OpCode.GenericParameterMismatch: return Resources.GenericParameterMismatch;
            case OpCode.IsExpected: return Resources.EcIsExpected;
            case OpCode.ConstructorExpected: return Resources.ConstructorExpected;
            case OpCode.WhereConstraintsCanOnlyBeDefinedOnce: return Resources.EcWhereConstraintsCanOnlyBeDefinedOnce;
            case OpCode.Error162: return Resources.FormatOneArgMessage061(text);
            case OpCode.DuplicateGenericConstraint: return Resources.DuplicateGenericConstraint;
            case OpCode.GenericsNotSupported: return Resources.GenericsNotSupported;
            case OpCode.PartialTypesOnlyAllowedInInterface: return Resources.EcPartialTypesOnlyAllowedInInterface;
            case OpCode.Error166: return Resources.FormatOneArgMessage044(text);
            case OpCode.Error167: return Resources.FormatOneArgMessage043(text);
            case OpCode.CannotCallAbstractMethod: return Resources.CannotCallAbstractMethod;
            case OpCode.StepGreaterOrEqualToOne: return Resources.EcStepGreaterOrEqualToOne;
            case OpCode.DefaultValuesAreNotEqual: return Resources.DefaultValuesAreNotEqual;
            case OpCode.PointerToArrayMustBeSingleDimAndStartAtZero: return Resources.EcPointerToArrayMustBeSingleDimAndStartAtZero;
            case OpCode.GenericParametersNotExpected: return Resources.GenericParametersNotExpected;
            case OpCode.PartialExpected: return Resources.EcPartialExpected;
            case OpCode.MethodNotFound: // CompilerProject's code for the resolver's NoMatchingConstructor
            case OpCode.NoOverloadedConstructorWithTheseParameters:
                if (text == null || text == "")
                    return Resources.EcNoOverloadedConstructorWithTheseParameters1;
                // Like the method overload case, but without the '(' handling. Text with a '|'
                // gives two arguments, and any other non-empty text gives one.
                if (text.IndexOf('|') != -1)
                    return Resources.FormatTwoArgMessage048(parts[0], parts[1]);
                return Resources.FormatOneArgMessage049(text);
            case OpCode.Error175: return Resources.FormatOneArgMessage065(text);
            // Needs three pieces, so the text must contain at least two '|' characters, for
            // example "X|Y|Z".
            case OpCode.ParameterModifierMismatchForParameter: return Resources.FormatThreeArgMessage053(parts[0], parts[1], parts[2]);
            case OpCode.InvalidCombinationOfModifiers: return Resources.EcInvalidCombinationOfModifiers;
            case OpCode.ModifiersNotAllowedForGlobalMethods: return Resources.EcModifiersNotAllowedForGlobalMethods;
            case OpCode.CannotAddFinalToAbstractOrNonVirtualMethod: return Resources.CannotAddFinalToAbstractOrNonVirtualMethod;
            case OpCode.CannotAbstractOverridenMethod: return Resources.CannotAbstractOverridenMethod;
            case OpCode.OverrideMustBeFirstVirtualModifier: return Resources.EcOverrideMustBeFirstVirtualModifier;
            case OpCode.VirtualMustBeFirstVirtualModifier: return Resources.EcVirtualMustBeFirstVirtualModifier;
            case OpCode.SemicolonNotAllowedBeforeElse: return Resources.EcSemicolonNotAllowedBeforeElse;
            case OpCode.MissingBaseCtors: return Resources.EcMissingBaseCtors;
            // Takes the first two pieces of the shared split in their original order.
            case OpCode.Error185: return Resources.FormatTwoArgMessage054(parts[0], parts[1]);
            case OpCode.ReadonlyOnShortPropertiesOnly: return Resources.EcReadonlyOnShortPropertiesOnly;
            case OpCode.NoMatchingConstructorDeclaration: return Resources.FormatOneArgMessage045(text);
            case OpCode.NoMatchingFinalizerDeclaration: return Resources.FormatOneArgMessage046(text);
            case OpCode.ConstructorShouldBeNameless: return Resources.ConstructorShouldBeNameless;
            case OpCode.Error190: return Resources.FormatOneArgS(text);
            case OpCode.Error191: return Resources.FormatOneArgMessage067(text);
            // Only the exact empty string selects the message without arguments. Null text does
            // not match that check and goes to the formatter.
            case OpCode.MethodDoesNotExistInBaseClass:
                if (text == "")
                    return Resources.EcMethodDoesNotExistInBaseClass1;
                return Resources.FormatOneArgMessage040(text);
            case OpCode.DirectiveNotSupportedHere: return Resources.DirectiveNotSupportedHere;
            case OpCode.SimplePropertyCannotBeAbstract: return Resources.EcSimplePropertyCannotBeAbstract;
            case OpCode.Error195: return Resources.FormatOneArgO(text);
            case OpCode.VirtualCannotBeAppliedToOperator: return Resources.EcVirtualCannotBeAppliedToOperator;
            // Same empty-string rule as the case above, paired with the variant that reports
            // parameters.
            case OpCode.MethodDoesNotExistInBaseClassParam:
                if (text == "")
                    return Resources.EcMethodDoesNotExistInBaseClassParam1;
                return Resources.FormatOneArgMessage041(text);
            case OpCode.IteratorCannotHaveVarOrOutParameters: return Resources.EcIteratorCannotHaveVarOrOutParameters;
            case OpCode.IteratorMustReturnType: return Resources.EcIteratorMustReturnType;
            case OpCode.YieldOnlyWorksInIteratorMethod: return Resources.EcYieldOnlyWorksInIteratorMethod;
            case OpCode.Error202: return Resources.FormatOneArgY(text);
            case OpCode.NamedParametersMustBeLast: return Resources.EcNamedParametersMustBeLast;
            case OpCode.ArrayExpected: return Resources.ArrayExpected;
            case OpCode.OpenBlockExpected: return Resources.EcOpenBlockExpected;
            case OpCode.InlineArrayNeedToHaveAllTheirBoundsDefined: return Resources.EcInlineArrayNeedToHaveAllTheirBoundsDefined;
            case OpCode.InlineArraysHaveToBeInAClass: return Resources.EcInlineArraysHaveToBeInAClass;
            case OpCode.InlineCannotBeUsedOnMultipleVariables: return Resources.EcInlineCannotBeUsedOnMultipleVariables;
            // Reads three pieces from the shared split, in text order.
            case OpCode.MethodConstraintMustMatchInterface: return Resources.FormatThreeArgMessage039(parts[0], parts[1], parts[2]);
            // Reads two pieces; unlike the interface variant above it has no third piece.
            case OpCode.MethodConstraintMustMatchAncester: return Resources.FormatTwoArgMessage038(parts[0], parts[1]);
            case OpCode.Error211: return Resources.FormatOneArgP(text);
            case OpCode.StandaloneType: return Resources.EcStandaloneType;
            case OpCode.ClassRecordOrInterfaceExpected: return Resources.ClassRecordOrInterfaceExpected;
            case OpCode.NestedClassHasToBeInTheSameAssembly: return Resources.EcNestedClassHasToBeInTheSameAssembly;
            case OpCode.Error215: return Resources.FormatOneArgAb(text);
            case OpCode.ExternalMethodMustBeStatic: return Resources.ExternalMethodMustBeStatic;
            case OpCode.TypeCannotBeNestedInAGenericClass: return Resources.EcTypeCannotBeNestedInAGenericClass;
            case OpCode.VariableExpectedForParameter: return Resources.FormatOneArgMessage068(text);
            case OpCode.NullableReferenceType: return Resources.EcNullableReferenceType;
            case OpCode.Error220: return Resources.FormatOneArgN(text);
            case OpCode.ExpressionTypeNotSupportedBySystemExpression: return Resources.ExpressionTypeNotSupportedBySystemExpression;
            case OpCode.ByExpected: return Resources.ByExpected;
            case OpCode.Error223: return Resources.FormatThreeArgMessage063(parts[0], parts[1], parts[2]);
            case OpCode.Error224: return Resources.FormatOneArgMessage060(text);
            case OpCode.OnExpected: return Resources.EcOnExpected;
            case OpCode.EqualsExpected: return Resources.EqualsExpected;
            // This label and SelectExpected further down return the same resource. The next case
            // and NoItemsAfterLINQSelect likewise share one text.
            case OpCode.QuerySelectExpected: return Resources.EcSelectExpected;
            case OpCode.QueryClauseAfterSelect: return Resources.EcNoItemsAfterLINQSelect;
            case OpCode.Error227: return Resources.FormatOneArgMessage055(text);
            case OpCode.Error228: return Resources.FormatOneArgT(text);
            case OpCode.CannotDeriveElementTypeFromIEnumerable: return Resources.CannotDeriveElementTypeFromIEnumerable;
            case OpCode.ValueTypeOrReferenceConstraintExpected: return Resources.EcValueTypeOrReferenceConstraintExpected;
            case OpCode.InvalidTypecast: // the code generator's cast it cannot emit, 'from|to'
            case OpCode.Error231: return Resources.FormatTwoArgsC(parts[0], parts[1]);
            case OpCode.StaticClassCannotHaveAncestors: return Resources.EcStaticClassCannotHaveAncestors;
            case OpCode.NestedMethodNotAllowedInAnonymousMethodOrLambda: return Resources.EcNestedMethodNotAllowedInAnonymousMethodOrLambda;
            case OpCode.PartialMethodAccessMustMatch: return Resources.EcPartialMethodAccessMustMatch;
            case OpCode.Error235: return Resources.FormatOneArgK(text);
            case OpCode.AccessModifierForImplementsNotAllowedHere: return Resources.AccessModifierForImplementsNotAllowedHere;
            case OpCode.IntegerTypeExpectedForShiftOperatorOverload: return Resources.EcIntegerTypeExpectedForShiftOperatorOverload;
            case OpCode.RaiseExpected: return Resources.EcRaiseExpected;
            case OpCode.NoItemsAfterLINQSelect: return Resources.EcNoItemsAfterLINQSelect;
            case OpCode.IntoExpected: return Resources.EcIntoExpected;
            case OpCode.GenericParameterCouldNotBeInfered: return Resources.FormatOneArgBd(text);
            // Same resource as QuerySelectExpected, so either code gives identical output.
            case OpCode.SelectExpected: return Resources.EcSelectExpected;
            case OpCode.InvalidFutureType: return Resources.FormatOneArgMessage032(text);
            case OpCode.FutureMethodMissing: return Resources.FormatTwoArgsF(parts[0], parts[1]);
            case OpCode.NewExpectedDelegate: return Resources.EcNewExpectedDelegate;
            case OpCode.DuplicateOperator: return Resources.FormatTwoArgsD(parts[0], parts[1]);
            case OpCode.Error247: return Resources.FormatOneArgAf(text);
            case OpCode.ImplicitConversionAlreadyExists: return Resources.FormatTwoArgMessage028(parts[0], parts[1]);
            case OpCode.ExplicitConversionAlreadyExists: return Resources.FormatTwoArgsE(parts[0], parts[1]);
            case OpCode.ParallelRequiresPFX: return Resources.EcParallelRequiresPFX;
            case OpCode.CannotExitFromParallelLoop: return Resources.CannotExitFromParallelLoop;
            case OpCode.ConditionalMethodCannotHaveOutParameters: return Resources.ConditionalMethodCannotHaveOutParameters;
            case OpCode.ConditionalMethodCannotHaveResultType: return Resources.ConditionalMethodCannotHaveResultType;
            case OpCode.CannotCreateDelegateToConditionalMethod: return Resources.CannotCreateDelegateToConditionalMethod;
            case OpCode.IndexPropertiesCannotHaveImplicitVariable: return Resources.EcIndexPropertiesCannotHaveImplicitVariable;
            case OpCode.ParallelDoesNotSupportDownto: return Resources.EcParallelDoesNotSupportDownto;
            case OpCode.SystemCoreRequiredForFuture: return Resources.EcSystemCoreRequiredForFuture;
            case OpCode.ImplementationTypeCannotBePublic: return Resources.EcImplementationTypeCannotBePublic;
            case OpCode.InheritedCallNotAllowedInValueTypes: return Resources.EcInheritedCallNotAllowedInValueTypes;
            case OpCode.DefaultParametersHaveToBeDefinedInTheInterfaceSection: return Resources.DefaultParametersHaveToBeDefinedInTheInterfaceSection;
            case OpCode.CannotApplyReadonly: return Resources.CannotApplyReadonly;
            case OpCode.EventsNotAllowedInReadonlyClasses: return Resources.EventsNotAllowedInReadonlyClasses;
            case OpCode.WriteAccessorNotAllowedInReadonlyClasses: return Resources.EcWriteAccessorNotAllowedInReadonlyClasses;
            case OpCode.VolatileFieldTypeMismatch: return Resources.EcVolatileFieldTypeMismatch;
            case OpCode.AspectsLibraryNotLoaded: return Resources.AspectsLibraryNotLoaded;
            // Formats with the Text member rather than the text field, as does the next case.
            case OpCode.InvalidAspectType: return Resources.FormatOneArgC(Text);
            case OpCode.ExceptionDuringAspect: return Resources.FormatOneArgAl(Text);
            case OpCode.NotSupportedInAspect: return Resources.EcNotSupportedInAspect;
            case OpCode.AspectRequiresType: return Resources.FormatOneArgD(text);
            case OpCode.AspectRequiresInterface: return Resources.FormatOneArgH(text);
            case OpCode.AspectRequiresConstant: return Resources.FormatOneArgE(text);
            case OpCode.AspectRequiresField: return Resources.FormatOneArgG(text);
            case OpCode.AspectRequiresEvent: return Resources.FormatOneArgF(text);
            case OpCode.AspectRequiresMethod: return Resources.FormatOneArgI(text);
            case OpCode.AspectRequiresProperty: return Resources.FormatOneArgJ(text);
            // This case and the next each take two pieces from the shared split, filling two
            // different messages about aspect target visibility.
            case OpCode.AspectTargetVisibilityTooHigh: return Resources.FormatTwoArgsA(parts[0], parts[1]);
            case OpCode.AspectTargetVisibilityTooLow: return Resources.FormatTwoArgsB(parts[0], parts[1]);
            case OpCode.ValueNotSupportedInAspect: return Resources.EcValueNotSupportedInAspect;
            case OpCode.GenericVarianceOnlyAllowedOnDelegatesAndInterfaces: return Resources.GenericVarianceOnlyAllowedOnDelegatesAndInterfaces;
            case OpCode.GenericInParametersCanOnlyBeUsedInInputParameters: return Resources.GenericInParametersCanOnlyBeUsedInInputParameters;
            case OpCode.GenericOutParametersCanOnlyBeUsedOutInputParameters: return Resources.GenericOutParametersCanOnlyBeUsedOutInputParameters;
            // Aspect errors carry their finished message in the text, which is returned unchanged
            // with no resource lookup. This pairs with the "ASPE" code from Code.
            case OpCode.AspectError: return text;
            case OpCode.EnumRequiresIntegerConstant: return Resources.EnumRequiresIntegerConstant;
            case OpCode.InvalidEnumRangeHighLowReversed: return Resources.EcInvalidEnumRangeHighLowReversed;
            case OpCode.InvalidExternalValueInAspect: return Resources.EcInvalidExternalValueInAspect;
            case OpCode.ParamsParameterShouldBeArray: return Resources.EcParamsParameterShouldBeArray;
            case OpCode.MethodSigAfterReferenceToExpected: return Resources.EcMethodSigAfterReferenceToExpected;
            // Formats the resource string directly with string.Format and the text as its single
            // argument, rather than going through a FormatOneArg helper.
            case OpCode.KeyFileNotReadable: return string.Format(Resources.GenFatalErrorWhileRetrievePublicKey, text);
            // A general signing failure and a key-file signing failure share one message.
            case OpCode.SigningFailed:
            case OpCode.SignWithKeyFileFailed: return Resources.FormatOneArgMessage018(text);
            case OpCode.SignWithKeyContainerFailed: return Resources.FormatOneArgMessage019(text);
            case OpCode.PublicKeyFromFileFailed: return Resources.FormatOneArgMessage017(text);
            // Same direct string.Format approach as KeyFileNotReadable, filling the resource with
            // the text.
            case OpCode.PublicKeyFromContainerFailed: return string.Format(Resources.GenCannotLoadPublicKeyFromKeyName, text);
            case OpCode.DocMissingOpeningTag: return Resources.FormatOneArgMessage079(text);
            case OpCode.DocMissingClosingTag: return Resources.FormatOneArgMessage080(text);
            // A missing general doc comment and a missing parameter doc comment share one message
            // that takes the text.
            case OpCode.DocNotDocumented:
            case OpCode.DocParameterNotDocumented: return Resources.FormatOneArgMessage071(text);
            case OpCode.EqualsWithoutGetHashCode: return Resources.EcwOverridingEqualsAndGetHashCodeShouldAlsoImplementOther;
            // Uses the same formatter as Error9, so both codes read alike.
            case OpCode.UnknownIdentifier: return Resources.FormatOneArgMessage062(text);
            case OpCode.InternalError: return Resources.FormatOneArgBj(text);
            case OpCode.IncompleteType: return Resources.FormatOneArgMessage066(text);
            // Appending one '|' before splitting guarantees at least two pieces whatever the text
            // holds. For example, "Int32|String" becomes "Int32|String|", giving
            // ["Int32","String",""], while "Int32" gives ["Int32",""] and null gives ["",""]
            // because concatenating null yields an empty string.
            case OpCode.GenTypeMismatchAssign: parts = (text + "|").Split('|'); return Resources.FormatTwoArgMessage009(parts[0], parts[1]);
            case OpCode.GenReferenceNotFound: return Resources.FormatOneArgBi(text);
            // Same padding as the assignment case, but the format string is fetched by key from
            // the resource manager and filled with string.Format.
            case OpCode.GenTypeMismatch: parts = (text + "|").Split('|'); return string.Format(Resources.ResourceManagerInstance.GetString(Resources.CompilerMessageKeys.EcgTypeMismatch), parts[0], parts[1]);
            case OpCode.IntegerDivision: return Resources.EcwIntDivIntHint;
            // Two appended '|' characters guarantee at least three pieces. For example, "300"
            // becomes "300||", giving ["300","",""], and "300|0|255" becomes "300|0|255||", giving
            // ["300","0","255","",""], where the extra empty entries are ignored.
            case OpCode.ConstantOutOfRange: parts = (text + "||").Split('|'); return Resources.FormatThreeArgMessage005(parts[0], parts[1], parts[2]);
            // Has no padding of its own, so it relies on the shared split and needs text with at
            // least two '|' characters.
            case OpCode.IncompatibleOperands: return Resources.FormatThreeArgMessage011(parts[0], parts[1], parts[2]);
            case OpCode.GenElementWasRemovedButIsStillReference: return string.Format(Resources.GenElementWasRemovedButIsStillReference, text);
            case OpCode.EcgUnquotingNotSupportedHere: return Resources.EcgUnquotingNotSupportedHere;
            case OpCode.EcgWrongNumberOfIndices: return Resources.FormatOneArgMessage023(text);
            // Looked up by key through the resource manager with no arguments, as are the other
            // Gen cases here that take no text.
            case OpCode.GenPinnedVariableCanOnlyBeSetOnce: return Resources.ResourceManagerInstance.GetString(Resources.CompilerMessageKeys.EcgPinnedVariableCanOnlyBeSetOnce);
            case OpCode.GenCannotAssignToReadonlyVariable: return Resources.ResourceManagerInstance.GetString(Resources.CompilerMessageKeys.EcgCannotAssignToReadonlyVariable);
            // Pads with two '|' characters like ConstantOutOfRange, so all three placeholders are
            // filled even from shorter text.
            case OpCode.GenArrayLengthMismatch: parts = (text + "||").Split('|'); return string.Format(Resources.GenArrayDimsDoNotMatch, parts[0], parts[1], parts[2]); // 'dimension|count|length'
            case OpCode.GenAddressOfMustBePinned: return Resources.ResourceManagerInstance.GetString(Resources.CompilerMessageKeys.EcgAddressOfMustBePinned);
            // Pads with one '|' so both type names are always present, then formats the resource
            // string directly.
            case OpCode.GenTypeMismatchAssignExplicitExists: parts = (text + "|").Split('|'); return string.Format(Resources.GenTypeMismatchAssignExplicitExists, parts[0], parts[1]);
            case OpCode.GenNotInLoop: return Resources.ResourceManagerInstance.GetString(Resources.CompilerMessageKeys.EcgNotInLoop);
            case OpCode.GenMathOverflowError: return Resources.ResourceManagerInstance.GetString(Resources.CompilerMessageKeys.EcgMathOverflowError);
            case OpCode.GenMathError: return Resources.ResourceManagerInstance.GetString(Resources.CompilerMessageKeys.EcgMathError);
            // Any OpCode without its own case, including the default value left by the
            // parameterless constructor, gets the generic unknown-error text and ignores the text.
            default: return Resources.EcgUnknownError;
        }
    }

    #region Error Code

    /// <summary>
    /// Gives read and write access to the same field that the constructor, Code and
    /// ShortMessageToString use, so changing it changes both the code and the message that follow.
    /// </summary>
    public OpCode ErrorCode
    {
        get { return exceptionType; }
        set { exceptionType = value; }
    }

    #endregion Error Code

    #region Implementation

    /// <summary>
    /// Copies another message into this one. The base state is copied first, then the OpCode.
    /// </summary>
    public override void Assign(CompilerMessage Source)
    {
        // Copies the base-class state before the OpCode, so the OpCode is set after whatever the
        // base class copies.
        base.Assign(Source);
        // The cast requires Source to be an ErrorMessage at run time; any other CompilerMessage
        // type throws InvalidCastException here, after base.Assign has already run.
        exceptionType = ((ErrorMessage)Source).ErrorCode;
    }

    /// <summary>
    /// Produces a new ErrorMessage that carries this message's base state and OpCode.
    /// </summary>
    public override CompilerMessage Clone()
    {
        // Built with the parameterless constructor, so its OpCode starts at the default until
        // Assign copies the real one.
        CompilerMessage errorMessage = new ErrorMessage();
        // The variable is declared as CompilerMessage, but the call dispatches to this class's
        // Assign override because the instance is an ErrorMessage. That is why the copy receives
        // the OpCode as well as the base state.
        errorMessage.Assign(this);
        return errorMessage;
    }

    #endregion Implementation
}
