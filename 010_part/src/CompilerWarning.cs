/*
 * Represents one compiler warning: it stores a warning kind and turns it into a code string and a
 * localized message built from the message text field. ShortMessageToString picks a resource
 * format for each kind and fills it from text, which for two-argument kinds holds both values
 * separated by '|'. Assign and Clone copy the base message fields and then the kind, so a clone
 * reports the same code and message.
 */
using System;
using Compiler;
using Metadata;
using BranoMex.Prirara.Compiler.Properties;

public class CompilerWarning : CompilerMessage
{
    /// <summary>
    /// Selects both the code returned by Code and the message format used in ShortMessageToString;
    /// exposed as WarningKind.
    /// </summary>
    private ElementType kind;
    public override MessageKind MessageType { get { return MessageKind.Warning; } }
    public override bool IsError() { return false; }
    public CompilerWarning() { }
    /// <summary>
    /// AspWarning maps to the fixed code ASPW; every other kind becomes PW followed by its numeric
    /// enum value, so a kind whose value is 7 yields PW7.
    /// </summary>
    public override string Code()
    {
        if (ElementType.AspWarning == kind) return "ASPW";
        return "PW" + ((int)kind).ToString();
    }
    public override string ErrorType() { return Resources.StringWarning; }

    public override string ShortMessageToString()
    {
        String[] values;
        // Pre-split parts used only by the CLS-compliance two-argument cases; when text is null or
        // has no '|', values stays null. For "A|B|C", values holds A, B and C.
        if ((this.text != null) && (this.text.IndexOf('|') != -1))
        {
            values = (this.text.Split(('|')));
        }
        else
            values = null;

        // One-argument kinds pass the whole text to a format; kinds without arguments return a
        // fixed resource string and ignore text.
        switch (this.kind)
        {
            case ElementType.EwIsNotNeeded:
                return Resources.FormatOneArgMessage101(this.text);
            case ElementType.EwCalculationAlwaysEvaluatesTo:
                return Resources.FormatOneArgMessage089(this.text);
            case ElementType.EwMethodHidesParentFunction:
                return Resources.FormatOneArgMessage104(this.text);
            case ElementType.EwIsObsolete:
                return Resources.FormatOneArgMessage102(this.text);
            case ElementType.EwCodeAfterFinalEndIgnored:
                return Resources.EwCodeAfterFinalEndIgnored;
            case ElementType.EwLocalVariableNotUsed:
                return Resources.FormatOneArgMessage103(this.text);
            case ElementType.EwRaiseWithoutNew:
                return Resources.EwRaiseWithoutNew;
            case ElementType.EwPropertyHidesParentProperty:
                return Resources.FormatOneArgMessage111(this.text);
            case ElementType.EwEventHidesParentProperty:
                return Resources.FormatOneArgMessage100(this.text);
            case ElementType.EwResultNeverAssigned:
                return Resources.EwResultNeverAssigned;
            case ElementType.EwAtLeastOnePropertyAccessorMustMatch:
                return Resources.FormatOneArgMessage088(this.text);
            case ElementType.EwCtorFieldNotInitialized:
                return Resources.FormatOneArgMessage098(this.text);
            // Without a '|' the whole text fills the one-argument format; otherwise text splits at
            // the first '|', so "A|B" gives A and B.
            case ElementType.EwGenericWarning:
                if (this.text.IndexOf('|') == -1)
                    return Resources.FormatOneArgMessage115(this.text);
                return Resources.FormatTwoArgMessage116(this.text.Substring(0, this.text.IndexOf('|')), this.text.Substring(this.text.IndexOf('|') + 1));
            // These two-argument kinds split at the first '|' only: "Type|Method|X" gives Type and
            // Method|X, whereas the values-based CLS cases below would take Type and Method.
            case ElementType.EwNonAbstractClassDoesNotImplementMethod:
                return Resources.FormatTwoArgMessage106(this.text.Substring(0, this.text.IndexOf('|')), this.text.Substring(this.text.IndexOf('|') + 1));
            case ElementType.EwNonAbstractClassDoesNotImplementReadProperty:
                return Resources.FormatTwoArgMessage108(this.text.Substring(0, this.text.IndexOf('|')), this.text.Substring(this.text.IndexOf('|') + 1));
            case ElementType.EwNonAbstractClassDoesNotImplementWriteProperty:
                return Resources.FormatTwoArgMessage110(this.text.Substring(0, this.text.IndexOf('|')), this.text.Substring(this.text.IndexOf('|') + 1));
            case ElementType.EwNonAbstractClassDoesNotImplementAddEvent:
                return Resources.FormatTwoArgMessage105(this.text.Substring(0, this.text.IndexOf('|')), this.text.Substring(this.text.IndexOf('|') + 1));
            case ElementType.EwNonAbstractClassDoesNotImplementRemoveEvent:
                return Resources.FormatTwoArgMessage109(this.text.Substring(0, this.text.IndexOf('|')), this.text.Substring(this.text.IndexOf('|') + 1));
            case ElementType.EwNonAbstractClassDoesNotImplementRaiseEvent:
                return Resources.FormatTwoArgMessage107(this.text.Substring(0, this.text.IndexOf('|')), this.text.Substring(this.text.IndexOf('|') + 1));
            case ElementType.EwUnableToResolveXmlDocMember:
                return Resources.FormatTwoArgMessage114(this.text.Substring(0, this.text.IndexOf('|')), this.text.Substring(this.text.IndexOf('|') + 1));
            case ElementType.EwTagNotApplicableHere:
                return Resources.FormatOneArgMessage113(this.text);
            case ElementType.EwCannotLoadIncludeFile:
                return Resources.FormatOneArgMessage090(this.text);
            case ElementType.EwEmptyIncludeStatement:
                return Resources.FormatOneArgMessage099(this.text);
            case ElementType.EwCaseMismatch:
                return Resources.FormatTwoArgMessage091(this.text.Substring(0, this.text.IndexOf('|')), this.text.Substring(this.text.IndexOf('|') + 1));
            case ElementType.EwQueryableDowncastedToSequence:
                return Resources.FormatOneArgMessage112(this.text);
            case ElementType.EwPropertyShouldOverrideBothReadAndWrite:
                return Resources.EwPropertyShouldOverrideBothReadAndWrite;
            // ASP warnings carry their finished message in text and return it unchanged.
            case ElementType.AspWarning:
                return this.text;
            case ElementType.EwClsCompliantMemberUsesNonClsCompliantType:
                return Resources.FormatOneArgMessage094(this.text);
            case ElementType.EwClsCompliantInterfaceCannotHaveNonClsCompliantMembers:
                return Resources.FormatOneArgMessage093(this.text);
            // These read the pre-split values array, so only the first two '|'-separated parts are
            // used and any further parts are dropped.
            case ElementType.EwClsCompliantTypeBaseTypeNotClsCompliant:
                return Resources.FormatTwoArgMessage095(values[0], values[1]);
            case ElementType.EwClsCompliantEnumHasNonClsCompliantType:
                return Resources.FormatTwoArgMessage092(values[0], values[1]);
            case ElementType.EwClsTypeGenericConstraintNotClsCompliant:
                return Resources.FormatTwoArgMessage096(values[0], values[1]);
            case ElementType.EwClsTypeHasMemberWithSameName:
                return Resources.FormatTwoArgMessage097(values[0], values[1]);
            case ElementType.DuplicateIdentifier:
                return Resources.FormatOneArgAh(this.text);
            case ElementType.RefCompareStringLeftSide:
                return Resources.FormatOneArgMessage026(this.text);
            case ElementType.RefCompareStringRightSide:
                return Resources.FormatOneArgMessage027(this.text);
            // Any kind without a case here gets the generic unknown-warning resource text.
            default:
                return (Resources.EcwUnknownWarning);
        }
    }
    public ElementType WarningKind
    {
        get { return this.kind; }
        set { this.kind = value; }
    }
    /// <summary>
    /// Copies the base message fields first, then the kind; source must be a CompilerWarning or the
    /// cast throws InvalidCastException.
    /// </summary>
    public override void Assign(CompilerMessage source)
    {
        base.Assign(source);
        CompilerWarning m = (CompilerWarning)source;
        this.kind = m.WarningKind;
    }

    /// <summary>
    /// Creates an empty warning and lets Assign copy the base fields and the kind from this one.
    /// </summary>
    public override CompilerMessage Clone()
    {
        CompilerMessage m = new CompilerWarning();
        m.Assign(this);
        return m;
    }

}
