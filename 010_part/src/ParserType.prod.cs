/*
 * Parses the type declarations of a unit into type symbols and registers them with the compiler
 * host. ParseTypeSection reads each `Name = ...;` declaration, using ParseTypeName for the name
 * and either ParseMethodDeclaration (for the `nested in` form) or ParseTypeReference for the
 * right-hand side. ParseTypeReference dispatches on the leading token to the array, sequence,
 * pointer, nullable, future, enum, set, delegate and class parsers, and wraps a named result in a
 * registered TypeLinkDefinition alias. Every method shares the unit's tokenizer as a cursor, so
 * each consumes its tokens and leaves the tokenizer on the next one. Errors go to context.Host,
 * and many only set HasFatalError so that parsing can continue. Work splits on
 * Unit.IsInterfaceSection: in the interface section types are registered unbound as forward or
 * projected symbols, while in the implementation section they are bound, instantiated and
 * validated at once.
 */
#define PRIRARA30

using System;
using System.Collections.Generic;
using TokenKind = Tokens.TokenKind;
using ParameterKind = CoreModel.ParameterMode;
using Visibility = CoreModel.AccessLevel;
using TypeCompatibility = CoreModel.Helpers;
using LookupScope = CoreModel.ResolutionContext;
using NamedSymbol = CoreModel.SymbolOwner;
using Core;
using Prirara.Compiler;
using CoreModel;
using TypeResolver = BranoMex.Prirara.Compiler.TypeResolver;
using FrontEnd;
using Metadata;
using CodeModel;
using BranoMex.Prirara.Compiler;

/// <summary>
/// Static parser for type syntax; names travel everywhere as pairs where index 0 holds the source
/// spelling and index 1 the upper-cased spelling used for lookups, and every edit below updates
/// both halves together.
/// </summary>
internal static class TypeParser
{
    /// <summary>
    /// Reads a type name with optional generic parameters and returns the [name, upperName] pair,
    /// or null once an error has been reported. Each pass reads a qualified name; the outer loop
    /// only continues when a dot follows, which happens after a generic parameter list (for example
    /// `Outer&lt;T&gt;.Inner`). genericParameters holds the list from the last segment that had
    /// `&lt;...&gt;`, because a new list is created for each such segment. With singleSegment true
    /// the method stops after the first segment even if a dot follows.
    /// </summary>
    internal static string[] ParseTypeName(ScopeContext context, bool singleSegment, out StatementList genericParameters)
    {
        genericParameters = null;
        // The name must start with an identifier; CheckUnitFeature reports IdentifierExpected when
        // it does not, and the method gives up with null.
        if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected))
        {
            return null;
        }
        string[] names = null;
        while (true)
        {
            // ParseQualifiedName yields another [text, upper] pair, which may itself contain dots.
            string[] part = ParseHelpers.ParseQualifiedName(context, false);
            if (part == null)
            {
                return null;
            }
            GenericVariance variance;
            string upperName;
            int i;
            if (names == null)
            {
                names = part;
            }
            else
            {
                // Later segments are joined with a dot to both halves, so `Outer<T>.Inner` yields
                // the upper half "OUTER`1.INNER".
                names[0] = names[0] + "." + part[0];
                names[1] = names[1] + "." + part[1];
            }
            if (context.Unit.Tokenizer.Token == TokenKind.Less)
            {
                // A new list for each generic segment, so parameters from an earlier segment are
                // dropped when a later one also has `<...>`.
                genericParameters = new StatementList();
                context.Unit.Tokenizer.Next();
                while (true)
                {
                    // Variance resets for each parameter: a leading `in` makes it contravariant,
                    // `out` covariant, and neither leaves it invariant.
                    variance = GenericVariance.None;
                    if (context.Unit.Tokenizer.Token == TokenKind.In)
                    {
                        variance = GenericVariance.Contravariant;
                        context.Unit.Tokenizer.Next();
                    }
                    else if (context.Unit.Tokenizer.Token == TokenKind.Out)
                    {
                        variance = GenericVariance.Covariant;
                        context.Unit.Tokenizer.Next();
                    }
                    if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected))
                    {
                        return null;
                    }
                    upperName = context.Unit.Tokenizer.UpperText;
                    // Duplicate parameters are found by comparing upper-cased names, so `T` and
                    // `t` clash; the whole declaration then fails with DuplicateIdentifier.
                    for (i = 0; i < genericParameters.Count; i++)
                    {
                        if (genericParameters[i].UpperName == upperName)
                        {
                            context.Host.ReportError(context.Unit, OpCode.DuplicateIdentifier, context.Unit.Tokenizer.Text);
                            return null;
                        }
                    }
                    genericParameters.Add(new StatementItem(context.Unit.Tokenizer.Text, upperName, variance));
                    context.Unit.Tokenizer.Next();
                    // A comma continues the list; any other token ends it, and that token must
                    // then be `>`.
                    if (context.Unit.Tokenizer.Token != TokenKind.Comma)
                    {
                        break;
                    }
                    context.Unit.Tokenizer.Next();
                }
                if (context.Unit.Tokenizer.Token == TokenKind.Greater)
                {
                    context.Unit.Tokenizer.Next();
                }
                else
                {
                    context.Host.ReportError(context.Unit, OpCode.GreaterExpected, "");
                    return null;
                }
                // The generic arity is appended after a backtick using invariant digits, so
                // `Pair<A, B>` becomes "Pair`2"/"PAIR`2" regardless of the current culture.
                names[0] = names[0] + "`" + genericParameters.Count.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                names[1] = names[1] + "`" + genericParameters.Count.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
            }
            // Only a dot after the segment continues the loop, and singleSegment disables even
            // that, leaving the dot for the caller.
            if (context.Unit.Tokenizer.Token != TokenKind.Dot || singleSegment)
            {
                break;
            }
            context.Unit.Tokenizer.Next();
        }
        return names;
    }
    /// <summary>
    /// Parses one type section. On entry the tokenizer is on the section keyword, which the first
    /// Next skips. Declarations are read until the token after a declaration is no longer an
    /// identifier. It returns false only when it cannot recover; semantic errors just set
    /// HasFatalError and the loop goes on, so a true result does not mean the section was error
    /// free.
    /// </summary>
    internal static bool ParseTypeSection(ScopeContext context)
    {
        // Conflicting attributes are recorded as fatal, but the section is still parsed so that
        // later errors are also reported.
        if (!ParseHelpers.CheckAttributeConflicts(context))
        {
            context.Host.HasFatalError = true;
        }
        context.Unit.Tokenizer.Next();
        // Attribute blocks before the first declaration; if parsing them fails, the parser tries
        // to skip to the closing bracket, and only when both fail does the section give up.
        if (context.Unit.Tokenizer.Token == TokenKind.OpenBracket || context.Unit.Tokenizer.Token == TokenKind.AttributeStart)
        {
            if (!ParseHelpers.TryParseAttributesIfPresent(context, false) && !ParseHelpers.SkipUntilToken(context, TokenKind.CloseBracket))
            {
                return false;
            }
        }
        if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Identifier, OpCode.IdentifierExpected))
        {
            return false;
        }
        do
        {
            StatementList genericParameters;
            // The declared name is read in single-segment mode, so a generic parameter list on it
            // ends the name.
            string[] names = ParseTypeName(context, true, out genericParameters);
            if (names == null)
            {
                return false;
            }
            TypeReference declared;
            AttributeList attributes;
            // `Name nested in Outer = ...` declares a type whose container is named after the
            // `in`. The outer name is read in full multi-segment form, its start position is saved
            // before it is read, and both go to ParseMethodDeclaration with a null declaringType,
            // so the new type is recorded with NestedInName instead of being attached to a
            // container here.
            if (context.Unit.Tokenizer.SoftToken == TokenKind.Nested)
            {
                context.Unit.Tokenizer.Next();
                if (context.Unit.Tokenizer.Token != TokenKind.In)
                {
                    context.Host.ReportError(context.Unit, OpCode.InExpected, "");
                    ParseHelpers.SkipToMemberBoundary(context);
                    return false;
                }
                context.Unit.Tokenizer.Next();
                StatementList parentParameters;
                // The position is captured before ParseTypeName moves the tokenizer, so it marks
                // the start of the outer type's name.
                SourcePosition parentPosition = new SourcePosition();
                parentPosition.Assign(context.Unit.Position);
                string[] parentNames = ParseTypeName(context, false, out parentParameters);
                if (parentNames == null)
                {
                    return false;
                }
                if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Equal, OpCode.EqualExpected))
                {
                    return false;
                }
                context.Unit.Tokenizer.Next();
                attributes = ParseHelpers.TakePendingAttributes(context);
                // The derived context carries the declared type's generic parameters, so the
                // right-hand side can refer to them.
                declared = ParseMethodDeclaration(context.Derive(context.CurrentType, (DisplayContext)genericParameters), names, null, parentNames, parentPosition);
            }
            else
            {
                // An unqualified name gets the unit's namespace on both halves: in namespace
                // "App", `Foo` becomes "App.Foo"/"APP.FOO". Because the name now contains a dot,
                // ParseTypeReference will not prefix it a second time.
                if (names[0].IndexOf('.') == -1 && context.Unit.NamespaceName.Length > 0)
                {
                    names[0] = context.Unit.NamespaceName + "." + names[0];
                    names[1] = context.Unit.UpperNamespaceName + "." + names[1];
                }
                if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Equal, OpCode.EqualExpected))
                {
                    return false;
                }
                context.Unit.Tokenizer.Next();
                // Attributes that were parsed before this declaration are claimed now, after the
                // `=`, and attached once the declared symbol exists.
                attributes = ParseHelpers.TakePendingAttributes(context);
                // An existing symbol with the same qualified upper name is looked up so that
                // ParseTypeReference can complete a forward declaration or another part of a
                // partial class instead of creating a duplicate.
                declared = context.Host.FindTypeByName(names[1]);
                declared = ParseTypeReference(context.Derive(context.CurrentType, (DisplayContext)genericParameters), declared, names[0], names[1]);
            }
            // A null result is fatal, but the loop still goes on to the semicolon check so that it
            // can resynchronise.
            if (declared == null)
            {
                context.Host.HasFatalError = true;
            }
            else if (attributes != null)
            {
                // An alias takes the attributes directly. A class that already has attributes,
                // from a forward or partial declaration, merges the new ones into them, and the
                // new text replaces the old when it is set. Any other kind of declaration cannot
                // carry attributes.
                if (declared is TypeLinkDefinition)
                {
                    (declared as TypeLinkDefinition).Attributes = attributes;
                }
                else if (declared is ClassSymbol)
                {
                    if ((declared as ClassSymbol).Attributes == null)
                    {
                        (declared as ClassSymbol).Attributes = attributes;
                    }
                    else if (attributes != null)
                    {
                        (declared as ClassSymbol).Attributes.Merge(attributes);
                        if ((declared as ClassSymbol).Attributes != null)
                        {
                            if (attributes.Text != null)
                            {
                                (declared as ClassSymbol).Attributes.Text = attributes.Text;
                            }
                        }
                        else
                            if (attributes.Text != null)
                        {
                            (declared as ClassSymbol).Attributes.Text = (declared as ClassSymbol).Attributes.Text + attributes.Text;
                        }
                    }
                }
                else
                {
                    context.Host.ReportError(context.Unit, OpCode.AttributesNotAllowed, "");
                    context.Host.HasFatalError = true;
                }
            }
            // Generic classes are validated at once in the implementation section; in the
            // interface section this check is left for later binding.
            if (declared is ClassSymbol && !context.Unit.IsInterfaceSection && (declared as ClassSymbol).GenericParameterCount > 0 && !GenericBinder.ValidateGenericClass(context.Host, context, declared as ClassSymbol, false))
            {
                context.Host.HasFatalError = true;
            }
            // A missing semicolon is reported, and the parser tries to skip to the next member
            // boundary; only if that skip also fails does the section end with false.
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.Semicolon, OpCode.SemiColonExpected) && !ParseHelpers.SkipToMemberBoundary(context))
            {
                return false;
            }
            context.Unit.Tokenizer.Next();
            // Attributes after the semicolon are parsed here, before the next declaration, whose
            // TakePendingAttributes call picks them up.
            if (!ParseHelpers.TryParseAttributesIfPresent(context, true) && !ParseHelpers.SkipUntilToken(context, TokenKind.CloseBracket))
            {
                return false;
            }
        } while (context.Unit.Tokenizer.Token == TokenKind.Identifier);
        return true;
    }
    /// <summary>
    /// Parses the right-hand side of a type declaration, or an inline type when name is "". An
    /// empty name means an anonymous reference (an element, pointer or field type): modifiers are
    /// then left unconsumed, and kinds that must be named report TypeExpected. A named result is
    /// usually wrapped in a registered TypeLinkDefinition alias. existingType is the symbol already
    /// registered under this name, if any, and decides whether a forward or partial declaration is
    /// being continued.
    /// </summary>
    internal static TypeReference ParseTypeReference(ScopeContext context, TypeReference existingType, string name, string upperName)
    {
        TypeReference result = null;
        TypeReference temp;
        TypeReference wrapper;
        bool isPublic = false;
        bool isPartial = false;
        bool isSealed = false;
        bool isAbstract = false;
        bool isStatic = false;
        bool isExtension = false;
        // Same namespace prefixing as in ParseTypeSection, applied only to a non-empty name that
        // has no dot yet.
        if (name != "" && name.IndexOf(".") == -1 && context.Unit.NamespaceName.Length != 0)
        {
            name = context.Unit.NamespaceName + "." + name;
            upperName = context.Unit.UpperNamespaceName + "." + upperName;
        }
        // `public` or the contextual `assembly` is consumed only for named declarations;
        // `assembly` leaves isPublic false, so both mean "not exported" except `public`.
        if (context.Unit.Tokenizer.Token == TokenKind.Public)
        {
            if (name != "")
            {
                isPublic = true;
                context.Unit.Tokenizer.Next();
            }
        }
        else if (context.Unit.Tokenizer.SoftToken == TokenKind.Assembly)
        {
            if (name != "")
            {
                isPublic = false;
                context.Unit.Tokenizer.Next();
            }
        }
        // Modifiers may come in any order and may repeat; the loop ends at the first token that is
        // not one of them. For an anonymous type nothing is consumed, more stays false, and the
        // loop runs once.
        bool more = true;
        while (more)
        {
            more = false;
            if (context.Unit.Tokenizer.SoftToken == TokenKind.Static)
            {
                if (name != "")
                {
                    isStatic = true;
                    more = true;
                    context.Unit.Tokenizer.Next();
                }
            }
            else if (context.Unit.Tokenizer.SoftToken == TokenKind.Sealed)
            {
                if (name != "")
                {
                    isSealed = true;
                    more = true;
                    context.Unit.Tokenizer.Next();
                }
            }
            else if (context.Unit.Tokenizer.SoftToken == TokenKind.Abstract)
            {
                if (name != "")
                {
                    isAbstract = true;
                    more = true;
                    context.Unit.Tokenizer.Next();
                }
            }
            else if (context.Unit.Tokenizer.SoftToken == TokenKind.Partial)
            {
                if (name != "")
                {
                    isPartial = true;
                    more = true;
                    context.Unit.Tokenizer.Next();
                }
            }
            else if (context.Unit.Tokenizer.SoftToken == TokenKind.Extension)
            {
                if (name != "")
                {
                    isExtension = true;
                    more = true;
                    context.Unit.Tokenizer.Next();
                }
            }
        }
        // Sealed, static, abstract and partial are valid only before `class`, and extension before
        // `class` or `record`. Each misuse is reported as fatal, but parsing of the type
        // continues.
        if (context.Unit.Tokenizer.Token != TokenKind.Class)
        {
            if (isSealed)
            {
                context.Host.ReportError(context.Unit, OpCode.CannotApplySealed, "");
                context.Host.HasFatalError = true;
            }
            if (isStatic)
            {
                context.Host.ReportError(context.Unit, OpCode.CannotApplyStatic, "");
                context.Host.HasFatalError = true;
            }
            if (isAbstract)
            {
                context.Host.ReportError(context.Unit, OpCode.CannotApplyAbstract, "");
                context.Host.HasFatalError = true;
            }
            if (isPartial)
            {
                context.Host.ReportError(context.Unit, OpCode.CannotApplyPartial, "");
                context.Host.HasFatalError = true;
            }
            if (isExtension && context.Unit.Tokenizer.Token != TokenKind.Record)
            {
                context.Host.ReportError(context.Unit, OpCode.ExtensionNotAllowed, "");
                context.Host.HasFatalError = true;
            }
        }
        // A `partial` part that continues an existing type must be in the interface section and
        // must continue a class already marked partial that is not in a forward state. Its
        // extension, sealed, public and abstract settings must also match, so `public partial
        // class` after `partial class` is a PartialModifiersMismatch.
        if (existingType != null)
        {
            if (isPartial)
            {
                if (!context.Unit.IsInterfaceSection)
                {
                    context.Host.ReportError(context.Unit, OpCode.PartialTypesOnlyAllowedInInterface, "");
                    context.Host.HasFatalError = true;
                }
                if (!(existingType is ClassSymbol))
                {
                    context.Host.ReportError(context.Unit, OpCode.CannotApplyPartial, "");
                    context.Host.HasFatalError = true;
                }
                else
                    if ((existingType as ClassSymbol).IsExtension != isExtension || existingType.IsSealed != isSealed || !(existingType as ClassSymbol).IsPartial || existingType.IsPublic != isPublic || existingType.IsAbstract != isAbstract || (existingType as ClassSymbol).ForwardState != RoutineState.None)
                {
                    context.Host.ReportError(context.Unit, OpCode.PartialModifiersMismatch, "");
                    context.Host.HasFatalError = true;
                }
            }
        }
        // The reverse case: once a class is partial, every later declaration of the same name must
        // also say `partial`.
        if (existingType is ClassSymbol && (existingType as ClassSymbol).IsPartial && !isPartial)
        {
            context.Host.ReportError(context.Unit, OpCode.PartialModifierMissing, "");
            context.Host.HasFatalError = true;
        }
        // Inside a routine only procedural, record, class, interface and delegate types may be
        // declared (a named declaration; an inline reference such as a local's type passes).
        if (name != "" && context.CurrentMember != null && context.CurrentMember.Accessibility == MemberKind.Routine)
        {
            switch (context.Unit.Tokenizer.Token)
            {
                case TokenKind.Function:
                case TokenKind.Procedure:
                case TokenKind.Record:
                case TokenKind.Class:
                case TokenKind.Interface:
                case TokenKind.Method:
                case TokenKind.Delegate:
                    break;
                default:
                    context.Host.ReportError(context.Unit, OpCode.TypeNotAllowedInMethod, "");
                    context.Host.HasFatalError = true;
                    break;
            }
        }
        // Only `class` and `interface` may continue an existing name (as a forward completion or a
        // partial part); any other kind with an existing symbol is a duplicate, and the method
        // returns null before consuming the token.
        if (context.Unit.Tokenizer.Token != TokenKind.Class && context.Unit.Tokenizer.Token != TokenKind.Interface && existingType != null)
        {
            context.Host.ReportError(context.Unit, OpCode.DuplicateIdentifier, name);
            return null;
        }
        // A contextual soft token takes precedence over the hard token, so words like `array`,
        // `sequence` or `enum` are classified even where they are not reserved.
        TokenKind kind = context.Unit.Tokenizer.SoftToken != TokenKind.None ? context.Unit.Tokenizer.SoftToken : context.Unit.Tokenizer.Token;
        // The contextual constructors count only when they come from the soft token and the next
        // token fits: `array` needs the tokens passed to Peek (`of` or `[`), `sequence` needs
        // `of`, `parallel` needs `sequence`, and `queryable` needs the tokens passed to Peek.
        // Otherwise kind becomes None and the default branch treats the word as an ordinary type
        // name.
        if (kind == TokenKind.Array && (context.Unit.Tokenizer.SoftToken != TokenKind.Array || !context.Unit.Tokenizer.Peek(TokenKind.Of, TokenKind.OpenBracket))
            || kind == TokenKind.Sequence && (context.Unit.Tokenizer.SoftToken != TokenKind.Sequence || context.Unit.Tokenizer.Peek() != TokenKind.Of)
            || kind == TokenKind.Parallel && (context.Unit.Tokenizer.SoftToken != TokenKind.Parallel || context.Unit.Tokenizer.Peek() != TokenKind.Sequence)
            || kind == TokenKind.Queryable && (context.Unit.Tokenizer.SoftToken != TokenKind.Queryable || !context.Unit.Tokenizer.Peek(TokenKind.Sequence, TokenKind.Of)))
        {
            kind = TokenKind.None;
        }
        switch (kind)
        {
            // `reference to function ...` (or procedure, method, delegate) declares a named
            // delegate type; after consuming `reference` and `to`, the delegate keyword is left
            // for ParseDelegateType.
            case TokenKind.Reference:
            {
                if (name == "")
                {
                    context.Host.ReportError(context.Unit, OpCode.TypeExpected, "");
                    return null;
                }
                context.Unit.Tokenizer.Next();
                if (context.Unit.Tokenizer.Token != TokenKind.To)
                {
                    context.Host.ReportError(context.Unit, OpCode.ToExpected, "");
                    return null;
                }
                context.Unit.Tokenizer.Next();
                if (context.Unit.Tokenizer.Token != TokenKind.Delegate && context.Unit.Tokenizer.Token != TokenKind.Function && context.Unit.Tokenizer.Token != TokenKind.Procedure && context.Unit.Tokenizer.Token != TokenKind.Method)
                {
                    context.Host.ReportError(context.Unit, OpCode.DelegateKindExpected, "");
                    return null;
                }
                result = ParseDelegateType(context, name, upperName, null, null, null);
                if (result == null)
                {
                    ParseHelpers.SkipToMemberBoundary(context);
                }
                break;
            }

            // An array can never complete an existing declaration. `array [` goes to
            // ParseArrayType for bounded or `[]` forms, and `array of T` builds a simple array of
            // T.
            case TokenKind.Array:
            {
                if (existingType != null)
                {
                    context.Host.ReportError(context.Unit, OpCode.DuplicateIdentifier, name);
                    return null;
                }
                context.Unit.Tokenizer.Next();
                if (context.Unit.Tokenizer.Token == TokenKind.OpenBracket)
                {
                    result = ParseArrayType(context, name, upperName, false);
                    if (result == null)
                    {
                        return null;
                    }
                    // FillPosition after ParseArrayType stamps the array with the tokenizer's
                    // current position, which lies after the whole type.
                    context.Unit.Tokenizer.FillPosition(result.Position);
                    if (name != "")
                    {
                        temp = new TypeLinkDefinition(context.Unit, context.Unit.Project);
                        temp.SetName(name, upperName);
                        context.Unit.Tokenizer.FillPosition(temp.Position);
                        (temp as TypeLinkDefinition).LinkTypeNo = result;
                        context.Host.RegisterType(temp);
                        result = temp;
                    }
                    break;
                }
                if (context.Unit.Tokenizer.Token != TokenKind.Of)
                {
                    context.Host.ReportError(context.Unit, OpCode.OfExpected, "");
                    return null;
                }
                context.Unit.Tokenizer.Next();
                temp = ParseTypeReference(context, null, "", "");
                // Alias chains are followed to their target, so `array of MyInt`, where MyInt
                // aliases Int32, produces an array of Int32 and not an array of the alias.
                while (temp != null && temp is TypeLinkDefinition && (temp as TypeLinkDefinition).LinkTypeNo != null)
                {
                    temp = (temp as TypeLinkDefinition).LinkTypeNo;
                }
                if (temp == null)
                {
                    return null;
                }
                // The simple array form of the element type is registered so that later binding
                // sees it even when the declaration is anonymous.
                result = temp.GetAsSimpleArray();
                context.Unit.Tokenizer.FillPosition(result.Position);
                context.Host.RegisterType(result);
                if (name != "")
                {
                    temp = new TypeLinkDefinition(context.Unit, context.Unit.Project);
                    temp.SetName(name, upperName);
                    context.Unit.Tokenizer.FillPosition(temp.Position);
                    (temp as TypeLinkDefinition).LinkTypeNo = result;
                    context.Host.RegisterType(temp);
                    result = temp;
                }
                break;
            }

            // `sequence of T` wraps T around the host's generic sequence definition. In the
            // interface section the wrapper is only registered for later binding; in the
            // implementation section BindSequence binds it now and a failure returns null.
            case TokenKind.Sequence:
            {
                if (!context.Host.IsParallelSupported)
                {
                    context.Host.ReportError(context.Unit, OpCode.FeatureNotSupported, "");
                    context.Host.HasFatalError = true;
                    return null;
                }
                context.Unit.Tokenizer.Next();
                if (context.Unit.Tokenizer.Token != TokenKind.Of)
                {
                    context.Host.ReportError(context.Unit, OpCode.OfExpected, "");
                    return null;
                }
                context.Unit.Tokenizer.Next();
                temp = ParseTypeReference(context, null, "", "");
                wrapper = new SequenceType(context.Host, context.Host.SequenceType, temp);
                wrapper.Unit = context.Unit;
                context.Unit.Tokenizer.FillPosition(wrapper.Position);
                result = wrapper;
                if (context.Unit.IsInterfaceSection)
                {
                    context.Host.RegisterType(wrapper);
                }
                else if (!GenericBinder.BindSequence(context.Host, context, wrapper as SequenceType))
                {
                    return null;
                }
                if (name != "")
                {
                    temp = new TypeLinkDefinition(context.Unit, context.Unit.Project);
                    temp.SetName(name, upperName);
                    // The alias takes its position from the wrapper instead of from the tokenizer.
                    temp.Position.Assign(result);
                    (temp as TypeLinkDefinition).LinkTypeNo = result;
                    context.Host.RegisterType(temp);
                    result = temp;
                }
                break;
            }

            // `parallel sequence of T` works like `sequence of T` but wraps the host's parallel
            // enumerable definition, which must be available before the implementation section can
            // use it.
            case TokenKind.Parallel:
            {
                if (!context.Host.IsParallelSupported)
                {
                    context.Host.ReportError(context.Unit, OpCode.FeatureNotSupported, "");
                    context.Host.HasFatalError = true;
                    return null;
                }
                if (!context.Unit.IsInterfaceSection && context.Host.ParallelEnumerableType == null)
                {
                    context.Host.ReportError(context.Unit, OpCode.ParallelTypeMissing, "");
                    context.Host.HasFatalError = true;
                    return null;
                }
                // These two Next calls skip `parallel` and `sequence`, a pair that the Peek check
                // above has already confirmed.
                context.Unit.Tokenizer.Next();
                context.Unit.Tokenizer.Next();
                if (context.Unit.Tokenizer.Token != TokenKind.Of)
                {
                    context.Host.ReportError(context.Unit, OpCode.OfExpected, "");
                    return null;
                }
                context.Unit.Tokenizer.Next();
                temp = ParseTypeReference(context, null, "", "");
                wrapper = new PointerTypeElement(context.Host, context.Host.ParallelEnumerableType, temp);
                wrapper.Unit = context.Unit;
                context.Unit.Tokenizer.FillPosition(wrapper.Position);
                result = wrapper;
                if (context.Unit.IsInterfaceSection)
                {
                    context.Host.RegisterType(wrapper);
                }
                else if (!GenericBinder.BindSequence(context.Host, context, (SequenceType)wrapper))
                {
                    return null;
                }
                if (name != "")
                {
                    temp = new TypeLinkDefinition(context.Unit, context.Unit.Project);
                    temp.SetName(name, upperName);
                    temp.Position.Assign(result);
                    (temp as TypeLinkDefinition).LinkTypeNo = result;
                    context.Host.RegisterType(temp);
                    result = temp;
                }
                break;
            }

            // `queryable of T` or `queryable sequence of T` wraps the host's queryable definition;
            // the error names System.Linq.IQueryable when that definition is missing outside the
            // interface section.
            case TokenKind.Queryable:
            {
                if (!context.Host.IsParallelSupported)
                {
                    context.Host.ReportError(context.Unit, OpCode.FeatureNotSupported, "");
                    context.Host.HasFatalError = true;
                    return null;
                }
                if (!context.Unit.IsInterfaceSection && context.Host.QueryableEnumerableType == null)
                {
                    context.Host.ReportError(context.Unit, OpCode.TypeNotFound, "System.Linq.IQueryable<1>");
                    context.Host.HasFatalError = true;
                    return null;
                }
                context.Unit.Tokenizer.Next();
                // The `sequence` word is optional here, so both spellings reach the same `of`
                // check.
                if (context.Unit.Tokenizer.SoftToken == TokenKind.Sequence)
                {
                    context.Unit.Tokenizer.Next();
                }
                if (context.Unit.Tokenizer.Token != TokenKind.Of)
                {
                    context.Host.ReportError(context.Unit, OpCode.OfExpected, "");
                    return null;
                }
                context.Unit.Tokenizer.Next();
                temp = ParseTypeReference(context, null, "", "");
                wrapper = new SetTypeElement(context.Host, context.Host.QueryableEnumerableType, temp);
                wrapper.Unit = context.Unit;
                context.Unit.Tokenizer.FillPosition(wrapper.Position);
                result = wrapper;
                if (context.Unit.IsInterfaceSection)
                {
                    context.Host.RegisterType(wrapper);
                }
                else if (!GenericBinder.BindSequence(context.Host, context, (SequenceType)wrapper))
                {
                    return null;
                }
                if (name != "")
                {
                    temp = new TypeLinkDefinition(context.Unit, context.Unit.Project);
                    temp.SetName(name, upperName);
                    temp.Position.Assign(result);
                    (temp as TypeLinkDefinition).LinkTypeNo = result;
                    context.Host.RegisterType(temp);
                    result = temp;
                }
                break;
            }

            // `dynamic` maps to the host's ConstraintMarkerType. When dynamic types are disabled,
            // a fatal diagnostic is raised, but a result is still built so that parsing can go on.
            case TokenKind.Dynamic:
            {
                if (!context.Host.EnableDynamicTypes)
                {
                    context.Host.AddDiagnostic(context.Unit, OpCode.DynamicNotEnabled, "");
                    context.Host.HasFatalError = true;
                }
                context.Unit.Tokenizer.Next();
                result = context.Host.ConstraintMarkerType;
                if (name != "")
                {
                    temp = new TypeLinkDefinition(context.Unit, context.Unit.Project);
                    temp.SetName(name, upperName);
                    temp.Position.Assign(context.Unit);
                    (temp as TypeLinkDefinition).LinkTypeNo = result;
                    context.Host.RegisterType(temp);
                    result = temp;
                }
                break;
            }

            // Interface, record and class bodies all go through ParseRoutineDeclaration with their
            // RoutineKind. Only a class receives the static flag; records and classes receive the
            // extension flag.
            case TokenKind.Interface:
            {
                if (name == "")
                {
                    context.Host.ReportError(context.Unit, OpCode.TypeExpected, "");
                    return null;
                }
                result = ParseRoutineDeclaration(context, existingType, name, upperName, RoutineKind.Interface, false, false);
                break;
            }

            case TokenKind.Record:
            {
                if (name == "")
                {
                    context.Host.ReportError(context.Unit, OpCode.TypeExpected, "");
                    return null;
                }
                result = ParseRoutineDeclaration(context, existingType, name, upperName, RoutineKind.Record, false, isExtension);
                break;
            }

            case TokenKind.Class:
            {
                if (name == "")
                {
                    context.Host.ReportError(context.Unit, OpCode.TypeExpected, "");
                    return null;
                }
                result = ParseRoutineDeclaration(context, existingType, name, upperName, RoutineKind.Class, isStatic, isExtension);
                if (result != null)
                {
                    // Sealed is applied after the body has been parsed. A `class of T` declaration
                    // returns a metaclass alias instead of a ClassSymbol, which is why that case
                    // reports CannotApplySealed here.
                    if (isSealed)
                    {
                        if (result is ClassSymbol)
                        {
                            (result as ClassSymbol).SealedFlag = true;
                        }
                        else
                        {
                            context.Host.HasFatalError = true;
                            context.Host.ReportError(context.Unit, OpCode.CannotApplySealed, "");
                        }
                    }
                }
                break;
            }

            // A named procedural type; ParseDelegateType reads the signature starting from this
            // keyword, and on failure the parser skips to the member boundary so that the next
            // declaration can still be read.
            case TokenKind.Function:
            case TokenKind.Procedure:
            case TokenKind.Method:
            case TokenKind.Delegate:
            {
                if (name == "")
                {
                    context.Host.ReportError(context.Unit, OpCode.TypeExpected, "");
                    return null;
                }
                result = ParseDelegateType(context, name, upperName, null, null, null);
                if (result == null)
                {
                    ParseHelpers.SkipToMemberBoundary(context);
                }
                break;
            }

            // An opening parenthesis starts a bare enumeration list `(A, B, C)`; `enum` and
            // `flags` are the keyword forms of the same construct.
            case TokenKind.OpenParen:
            case TokenKind.Enum:
            case TokenKind.Flags:
            {
                if (name == "")
                {
                    context.Host.ReportError(context.Unit, OpCode.TypeExpected, "");
                    return null;
                }
                result = ParseEnumType(context, name, upperName, null, null, null);
                if (result == null)
                {
                    ParseHelpers.SkipToMemberBoundary(context);
                }
                break;
            }

            // `set of ...` cannot complete an existing name; ParseOrdinalType consumes the `set`
            // keyword itself.
            case TokenKind.Set:
            {
                if (name == "")
                {
                    context.Host.ReportError(context.Unit, OpCode.TypeExpected, "");
                    return null;
                }
                if (existingType != null)
                {
                    context.Host.ReportError(context.Unit, OpCode.DuplicateIdentifier, name);
                    return null;
                }
                result = ParseOrdinalType(context, name, upperName, null, null, null);
                break;
            }

            case TokenKind.Packed:
            {
                context.Host.HasFatalError = true;
                context.Host.ReportError(context.Unit, OpCode.UnsupportedTypeKind, "");
                return null;
            }

            // A type that starts with an integer literal can only be a subrange such as `1..10`.
            // Its start position is saved before parsing, so a named alias points at the first
            // bound and not past the upper one.
            case TokenKind.IntegerLiteral:
            {
                SourcePosition position = new SourcePosition();
                context.Unit.Tokenizer.FillPosition(position);
                result = ParseSubrangeType(context);
                if (result == null)
                {
                    return null;
                }
                if (name != "")
                {
                    temp = new TypeLinkDefinition(context.Unit, context.Unit.Project);
                    temp.SetName(name, upperName);
                    temp.Position.Assign(position);
                    (temp as TypeLinkDefinition).LinkTypeNo = result;
                    context.Host.RegisterType(temp);
                    result = temp;
                }
                break;
            }

            // `^T` builds an unmanaged pointer to T. In the implementation section, a pointer to
            // an array is allowed only for a one-dimensional array with a zero low bound, and it
            // then points to the element type, so `^array of Byte` points to Byte. Other arrays
            // are fatal, with an error code that depends on host.IsCompleted, though a pointer is
            // still built.
            case TokenKind.Caret:
            {
                context.Unit.Tokenizer.Next();
                temp = ParseTypeReference(context, null, "", "");
                if (temp != null)
                {
                    if (context.Unit.IsInterfaceSection == false && temp.IsArray == true)
                    {
                        if (temp.ArrayDim != 1 || temp.LowBounds == null || temp.LowBounds[0] != 0)
                        {
                            if (context.Host.IsCompleted)
                            {
                                context.Host.ReportError(context.Unit, OpCode.PointerToArrayNotAllowed, "");
                            }
                            else
                            {
                                context.Host.ReportError(context.Unit, OpCode.InvalidPointerTarget, "");
                            }
                            context.Host.HasFatalError = true;
                        }
                        else
                        {
                            temp = temp.SubType;
                        }
                    }
                    result = temp.GetAsUnmanagedPointer();
                    context.Host.RegisterType(result);
                    context.Unit.Tokenizer.FillPosition(result.Position);
                    if (name != "")
                    {
                        temp = new TypeLinkDefinition(context.Unit, context.Unit.Project);
                        temp.SetName(name, upperName);
                        context.Unit.Tokenizer.FillPosition(temp.Position);
                        (temp as TypeLinkDefinition).LinkTypeNo = result;
                        context.Host.RegisterType(temp);
                        result = temp;
                    }
                    break;
                }
                else
                {
                    return null;
                }
            }

            // A nullable type wraps the following type around the host's nullable marker; it is
            // registered in the interface section and bound at once in the implementation section.
            case TokenKind.Nullable:
            {
                if (!context.Host.IsParallelSupported)
                {
                    context.Host.ReportError(context.Unit, OpCode.FeatureNotSupported, "");
                    context.Host.HasFatalError = true;
                    return null;
                }
                context.Unit.Tokenizer.Next();
                temp = ParseTypeReference(context, null, "", "");
                if (temp == null)
                {
                    context.Host.HasFatalError = true;
                    return null;
                }
                wrapper = new NullableType(context.Host, context.Host.NullableTypeMarker, temp);
                wrapper.Unit = context.Unit;
                context.Unit.Tokenizer.FillPosition(wrapper.Position);
                result = wrapper;
                if (context.Unit.IsInterfaceSection)
                {
                    context.Host.RegisterType(wrapper);
                }
                else
                {
                    if (!GenericBinder.BindNullable(context.Host, context, wrapper as NullableType))
                    {
                        return null;
                    }
                }
                if (name != "")
                {
                    temp = new TypeLinkDefinition(context.Unit, context.Unit.Project);
                    temp.SetName(name, upperName);
                    temp.Position.Assign(result);
                    (temp as TypeLinkDefinition).LinkTypeNo = result;
                    context.Host.RegisterType(temp);
                    result = temp;
                }
                break;
            }

            // `future T` needs the host's Func<TResult> and Action delegate definitions. A type
            // follows only when the next token is an identifier, `future` or nullable, so
            // `future;` gives an untyped future over Action, and `future Integer` gives a
            // Func-based future that returns Integer.
            case TokenKind.Future:
            {
                if (context.Host.IsParallelSupported == false || context.Host.FFuncGenDelegateTypeDef == null || context.Host.FActionDelegateTypeDef == null)
                {
                    context.Host.ReportError(context.Unit, OpCode.RequiredTypeMissing, "System.Func<TResult>/System.Action");
                    context.Host.HasFatalError = true;
                    return null;
                }
                context.Unit.Tokenizer.Next();
                if (context.Unit.Tokenizer.Token == TokenKind.Future || context.Unit.Tokenizer.Token == TokenKind.Identifier || context.Unit.Tokenizer.Token == TokenKind.Nullable)
                {
                    temp = ParseTypeReference(context, null, "", "");
                    if (temp == null)
                    {
                        return null;
                    }
                }
                else
                {
                    temp = context.Host.VoidType;
                }
                // An explicit void result also selects the Action form, so an untyped future and a
                // future of void are built the same way.
                if (temp == context.Host.VoidType)
                {
                    wrapper = new FutureType(context.Host, context.Host.FActionDelegateTypeDef, null);
                }
                else
                {
                    wrapper = new FutureType(context.Host, context.Host.FFuncGenDelegateTypeDef, temp);
                }
                wrapper.Unit = context.Unit;
                context.Unit.Tokenizer.FillPosition(wrapper.Position);
                result = wrapper;
                if (context.Unit.IsInterfaceSection)
                {
                    context.Host.RegisterType(wrapper);
                }
                else
                {
                    if (!GenericBinder.BindFuture(context.Host, context, wrapper as FutureType))
                    {
                        return null;
                    }
                }
                if (name != "")
                {
                    temp = new TypeLinkDefinition(context.Unit, context.Unit.Project);
                    temp.SetName(name, upperName);
                    temp.Position.Assign(result);
                    (temp as TypeLinkDefinition).LinkTypeNo = result;
                    context.Host.RegisterType(temp);
                    result = temp;
                }
                break;
            }

            // Any other identifier is either a type name, possibly generic or dotted, or the named
            // lower bound of a subrange such as `Low..High`. A lookahead decides between them and
            // is then undone.
            default:
            {
                if (context.Unit.Tokenizer.Token == TokenKind.Identifier)
                {
                    context.Unit.Tokenizer.SaveState();
                    // scanMode 0 means still scanning, 1 means a type name and 2 means a subrange.
                    // Identifiers, dots, angle brackets and nullable tokens are skipped; `..`
                    // gives 2 and any other token gives 1. Reaching the end of file leaves 0,
                    // which is handled like 1.
                    int scanMode = 0;
                    while (context.Unit.Tokenizer.Token != TokenKind.EndOfFile && scanMode == 0)
                    {
                        TokenKind current = context.Unit.Tokenizer.Token;
                        if (current == TokenKind.Identifier || current == TokenKind.Dot || current == TokenKind.Greater || current == TokenKind.Less || current == TokenKind.Nullable)
                        {
                            context.Unit.Tokenizer.Next();
                            continue;
                        }
                        if (current == TokenKind.DotDot)
                        {
                            scanMode = 2;
                            continue;
                        }
                        scanMode = 1;
                    }
                    // The saved state is restored in both cases, so the branches below parse from
                    // the first identifier again.
                    context.Unit.Tokenizer.RestoreState();
                    SourcePosition namePosition = new SourcePosition();
                    context.Unit.Tokenizer.FillPosition(namePosition);
                    if (scanMode == 2)
                    {
                        result = ParseSubrangeType(context);
                        if (result == null)
                        {
                            return null;
                        }
                        if (name != "")
                        {
                            temp = new TypeLinkDefinition(context.Unit, context.Unit.Project);
                            temp.SetName(name, upperName);
                            temp.Position.Assign(namePosition);
                            (temp as TypeLinkDefinition).LinkTypeNo = result;
                            context.Host.RegisterType(temp);
                            result = temp;
                        }
                    }
                    else
                    {
                        result = null;
                        string[] nameParts = ParseHelpers.ParseQualifiedName(context, false);
                        if (nameParts == null)
                        {
                            return null;
                        }
                        // Generic instantiation `Name<args>`, optionally followed by further
                        // segments such as `.Inner` or `.Inner<args>`. Each pass resolves one
                        // generic segment, with the previous pass's result as its outer type.
                        if (context.Unit.Tokenizer.Token == TokenKind.Less)
                        {
                            List<TypeReference> typeArguments;
                            bool finished = false;
                            do
                            {
                                typeArguments = ParseHelpers.ParseTypeNameList(context);
                                if (typeArguments == null)
                                {
                                    context.Host.HasFatalError = true;
                                    return null;
                                }
                                // The existingType parameter is reused as the outer type of the
                                // current segment; it is null on the first pass because result was
                                // just cleared.
                                existingType = result;
                                if (context.Unit.IsInterfaceSection)
                                {
                                    // In the interface section nothing is resolved yet: a
                                    // ForwardTypeSymbol records the arity-qualified name, the
                                    // outer type and the scope for later resolution.
                                    result = new ForwardTypeSymbol(context.Unit, context.Host);
                                    if (namePosition != null)
                                    {
                                        (result as ForwardTypeSymbol).Position.Assign(namePosition);
                                    }
                                    else
                                    {
                                        context.Unit.Tokenizer.FillPosition(result.Position);
                                    }
                                    (result as ForwardTypeSymbol).SetName(nameParts[0] + "`" + typeArguments.Count.ToString(), nameParts[1] + "`" + typeArguments.Count.ToString());
                                    (result as ForwardTypeSymbol).OuterType = existingType;
                                    (result as ForwardTypeSymbol).Container = context;
                                }
                                else
                                {
                                    if (existingType == null)
                                    {
                                        // In the implementation section the generic definition is
                                        // looked up by arity: `List<Integer>` searches for
                                        // "List`1"/"LIST`1".
                                        result = TypeResolver.LookupTypeByName(context, nameParts[0] + "`" + typeArguments.Count.ToString(), nameParts[1] + "`" + typeArguments.Count.ToString(), namePosition);
                                    }
                                    else
                                    {
                                        // A nested generic segment is searched among the outer
                                        // type's nested classes by upper name plus arity, and
                                        // GetTypeRelation supplies the relation between the
                                        // current scope and the outer type for that search. With
                                        // warnings on, the spelling is compared with the found
                                        // symbol's name.
                                        result = existingType.GetNestedClass(TypeCompatibility.GetTypeRelation((LookupScope)context, existingType, false), nameParts[1] + "`" + typeArguments.Count.ToString());
                                        if (result != null)
                                        {
                                            if (context.Host.ShowWarnings)
                                            {
                                                context.Host.CheckFileNameCase(context.Unit, nameParts[0], (NamedSymbol)result);
                                            }
                                        }
                                    }
                                }
                                if (result == null)
                                {
                                    // The message shows the arity instead of the arguments, for
                                    // example "List<1>".
                                    context.Host.ReportError(context.Unit, OpCode.TypeNotFound, nameParts[0] + "<" + typeArguments.Count.ToString() + ">");
                                    return null;
                                }
                                if (context.Unit.IsInterfaceSection)
                                {
                                    // In the interface section a ProjectedType records the
                                    // unresolved type, its outer type and the argument list;
                                    // nothing is instantiated here.
                                    wrapper = new ProjectedType(context.Unit, context.Host);
                                    wrapper.Position.Assign(context.Unit.Position);
                                    (wrapper as ProjectedType).UnderlyingType = result;
                                    (wrapper as ProjectedType).Container = context;
                                    (wrapper as ProjectedType).Owner = existingType;
                                    (wrapper as ProjectedType).Members.AddRange(typeArguments);
                                    context.Host.RegisterType(wrapper);
                                    result = wrapper;
                                }
                                else
                                {
                                    // For a nested generic inside a generic instance, the outer
                                    // type's arguments come first: `Outer<Integer>.Inner<String>`
                                    // instantiates Inner with [Integer, String].
                                    if (existingType is GenericInstance)
                                    {
                                        typeArguments.InsertRange(0, (existingType as GenericInstance).TypeArguments);
                                    }
                                    result = GenericBinder.Instantiate(context.Unit, context.Unit, result, typeArguments);
                                    if (result == null)
                                    {
                                        return null;
                                    }
                                    if (result is GenericInstance)
                                    {
                                        // Constraints are checked right after instantiation, so a
                                        // type argument that does not satisfy them fails the whole
                                        // reference with null.
                                        if (!GenericBinder.CheckConstraints(context.Unit, context.Unit, null, context.CurrentType, result as GenericInstance, (result as GenericInstance).GenericDefinition, (result as GenericInstance).TypeArguments))
                                        {
                                            return null;
                                        }
                                    }
                                }
                                // Without a following dot the generic name is complete.
                                if (context.Unit.Tokenizer.Token != TokenKind.Dot)
                                {
                                    finished = true;
                                    break;
                                }
                                // In the interface section every remaining `.Name` or
                                // `.Name<args>` becomes a ForwardTypeSymbol nested in the previous
                                // result, wrapped in a ProjectedType when it has arguments, and
                                // the loop then ends.
                                if (context.Unit.IsInterfaceSection)
                                {
                                    while (context.Unit.Tokenizer.Token == TokenKind.Dot)
                                    {
                                        context.Unit.Tokenizer.Next();
                                        if (context.Unit.Tokenizer.Token != TokenKind.Identifier)
                                        {
                                            context.Host.ReportError(context.Unit, OpCode.IdentifierExpected, "");
                                            return null;
                                        }
                                        ForwardTypeSymbol forward = new ForwardTypeSymbol(context.Unit, context.Host);
                                        forward.OuterType = result;
                                        forward.SetName(context.Unit.Tokenizer.Text, context.Unit.Tokenizer.UpperText);
                                        context.Unit.Tokenizer.FillPosition(forward.Position);
                                        context.Unit.Tokenizer.Next();
                                        forward.Container = context;
                                        result = forward;
                                        if (context.Unit.Tokenizer.Token == TokenKind.Less)
                                        {
                                            ProjectedType projected = new ProjectedType(context.Unit, context.Host);
                                            projected.Container = context;
                                            context.Unit.Tokenizer.FillStartPosition(projected.Position);
                                            List<TypeReference> nestedArguments = ParseHelpers.ParseTypeNameList(context);
                                            if (nestedArguments == null)
                                            {
                                                return null;
                                            }
                                            // The forward symbol is renamed with its arity only
                                            // after the arguments have been counted, so `.Inner<A,
                                            // B>` becomes "Inner`2".
                                            forward.SetName(forward.Name + "`" + nestedArguments.Count.ToString(), forward.UpperName + "`" + nestedArguments.Count.ToString());
                                            projected.Members.AddRange(nestedArguments);
                                            projected.UnderlyingType = result;
                                            context.Host.RegisterType(projected);
                                            result = projected;
                                        }
                                    }
                                    finished = true;
                                    break;
                                }
                                // In the implementation section the dot must be followed by
                                // another name, which the do-while loop processes again when it
                                // has `<`.
                                context.Unit.Tokenizer.Next();
                                if (context.Unit.Tokenizer.Token != TokenKind.Identifier)
                                {
                                    context.Host.ReportError(context.Unit, OpCode.IdentifierExpected, "");
                                    return null;
                                }
                                nameParts = ParseHelpers.ParseQualifiedName(context, false);
                                if (nameParts == null)
                                {
                                    return null;
                                }
                            } while (context.Unit.Tokenizer.Token == TokenKind.Less && !context.Unit.IsInterfaceSection);
                            // Reached only when the last segment has no type arguments, as in
                            // `Outer<Integer>.Inner` or `Outer<Integer>.A.B`. Each dotted part is
                            // resolved as a nested class of the previous one, and the final name
                            // is then looked up on the result. Cutting the upper half at the dot
                            // positions found in the source half assumes that both halves have
                            // dots at the same offsets.
                            if (!finished)
                            {
                                if (result != null && !context.Unit.IsInterfaceSection)
                                {
                                    existingType = result;
                                    typeArguments = new List<TypeReference>();
                                    int dotIndex = nameParts[0].IndexOf('.');
                                    while (dotIndex != -1)
                                    {
                                        string part = nameParts[1].Substring(0, dotIndex);
                                        nameParts[1] = nameParts[1].Substring(dotIndex + 1);
                                        nameParts[0] = nameParts[0].Substring(dotIndex + 1);
                                        dotIndex = nameParts[0].IndexOf('.');
                                        // When a part cannot be resolved, the search falls back to
                                        // the outermost generic type and the loop stops; the
                                        // remaining name is then searched on that type.
                                        result = result.GetNestedClass(TypeCompatibility.GetTypeRelation((LookupScope)context, existingType, false), part);
                                        if (result == null)
                                        {
                                            result = existingType;
                                            break;
                                        }
                                    }
                                    result = result.GetNestedClass(TypeCompatibility.GetTypeRelation((LookupScope)context, existingType, false), nameParts[1]);
                                    // Type arguments of the generic outer type carry over, so the
                                    // nested class is instantiated with them.
                                    if (existingType is GenericInstance)
                                    {
                                        typeArguments.AddRange((existingType as GenericInstance).TypeArguments);
                                    }
                                    if (result == null)
                                    {
                                        context.Host.ReportError(context.Unit, OpCode.NestedTypeNotFound, "");
                                        return null;
                                    }
                                    if (typeArguments.Count > 0)
                                    {
                                        result = GenericBinder.Instantiate(context.Unit, context.Unit, result, typeArguments);
                                        if (result == null)
                                        {
                                            return null;
                                        }
                                        if (result is GenericInstance)
                                        {
                                            if (!GenericBinder.CheckConstraints(context.Unit, context.Unit, null, context.CurrentType, result as GenericInstance, (result as GenericInstance).GenericDefinition, (result as GenericInstance).TypeArguments))
                                            {
                                                return null;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    result = TypeResolver.LookupTypeByName(context, nameParts[0], nameParts[1], namePosition);
                                }
                                if (result == null)
                                {
                                    context.Host.ReportError(context.Unit, OpCode.TypeNotFound, nameParts[0]);
                                    return null;
                                }
                                if (existingType != null && context.Unit.IsInterfaceSection)
                                {
                                    wrapper = new ProjectedType(context.Unit, context.Host);
                                    (wrapper as ProjectedType).Owner = existingType;
                                    (wrapper as ProjectedType).UnderlyingType = result;
                                    (wrapper as ProjectedType).Container = context;
                                    (wrapper as ProjectedType).Members.AddRange(typeArguments);
                                    context.Host.RegisterType(wrapper);
                                }
                            }
                            // A resolved class from the generic path is returned here, before the
                            // unmanaged-pointer check, the alias wrapping and the trailing
                            // directive handling below.
                            if (result is ClassSymbol)
                            {
                                return result;
                            }
                        }
                        else
                        {
                            // A plain, possibly dotted, name without type arguments is resolved in
                            // the current scope.
                            result = TypeResolver.LookupTypeByName(context, nameParts[0], nameParts[1], namePosition);
                        }
                        if (result == null)
                        {
                            context.Host.ReportError(context.Unit, OpCode.TypeNotFound, nameParts[0]);
                            return null;
                        }
                        // A pointer type used inside a method that is not marked unsafe is a fatal
                        // UnsafeCodeRequired error.
                        if (result.IsUnmanagedPtr)
                        {
                            if (context.CurrentMember != null && context.CurrentMember.Accessibility == MemberKind.Method && !(context.CurrentMember as MethodDefinition).IsUnsafe)
                            {
                                context.Host.ReportError(context.Unit, OpCode.UnsafeCodeRequired, "");
                                context.Host.HasFatalError = true;
                            }
                        }
                        result = OverloadResolver.UnwrapLink(result);
                        if (name != "")
                        {
                            temp = new TypeLinkDefinition(context.Unit, context.Unit.Project);
                            temp.SetName(name, upperName);
                            temp.Position.Assign(namePosition);
                            (temp as TypeLinkDefinition).LinkTypeNo = result;
                            context.Host.RegisterType(temp);
                            result = temp;
                        }
                    }
                }
                else
                {
                    context.Host.ReportError(context.Unit, OpCode.TypeExpected, "");
                    return null;
                }
                break;
            }
        }
        // Post-processing for named declarations. Class flags are combined with earlier values
        // instead of replacing them, so once any part of a partial class says public or abstract,
        // the class stays that way. A public class that is not in the interface section is
        // reported as PublicTypeInImplementation.
        if (result != null && name != null && name != "")
        {
            if (result is ClassSymbol)
            {
                (result as ClassSymbol).InInterfaceSection |= context.Unit.IsInterfaceSection;
                (result as ClassSymbol).DeclaredPublic = (result as ClassSymbol).DeclaredPublic ? true : isPublic;
                (result as ClassSymbol).IsPartial = (result as ClassSymbol).IsPartial ? true : isPartial;
                (result as ClassSymbol).AbstractFlag = (result as ClassSymbol).AbstractFlag ? true : isAbstract;
                if ((result as ClassSymbol).DeclaredPublic && !(result as ClassSymbol).InInterfaceSection)
                {
                    context.Host.ReportError(result, OpCode.PublicTypeInImplementation, "");
                    context.Host.HasFatalError = true;
                }
            }
            else
            {
                if (result is TypeLinkDefinition)
                {
                    (result as TypeLinkDefinition).InInterfaceSection = context.Unit.IsInterfaceSection;
                    (result as TypeLinkDefinition).DeclaredPublic = isPublic;
                }
            }
            // Trailing hint directives may follow in any order. `deprecated` parses its attribute
            // data into the class's attribute list, creating the list on first use; `platform` and
            // `library` are consumed without effect.
            more = true;
            while (more)
            {
                more = false;
                if (context.Unit.Tokenizer.SoftToken == TokenKind.Deprecated)
                {
                    context.Unit.Tokenizer.Next();
                    if (result is ClassSymbol)
                    {
                        if ((result as ClassSymbol).Attributes == null)
                        {
                            (result as ClassSymbol).Attributes = new AttributeList();
                        }
                        MemberParser.ParseAttributes(context, (result as ClassSymbol).Attributes);
                    }
                    more = true;
                }
                else if (context.Unit.Tokenizer.SoftToken == TokenKind.Platform || context.Unit.Tokenizer.SoftToken == TokenKind.Library)
                {
                    context.Unit.Tokenizer.Next();
                    more = true;
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Parses `low..high` as two full expressions, so named constants are allowed as bounds. The
    /// subrange is always registered, but it is bound only in the implementation section. A missing
    /// `..` reports DotDotExpected, and any failure returns null.
    /// </summary>
    internal static TypeReference ParseSubrangeType(ScopeContext context)
    {
        IntegerSubrangeType subrange = new IntegerSubrangeType(context.Unit, context.Host, null);
        subrange.LowConstant = ExpressionParser.ParseFullExpression(context);
        if (subrange.LowConstant == null)
        {
            return null;
        }
        if (context.Unit.Tokenizer.Token != TokenKind.DotDot)
        {
            context.Host.ReportError(context.Unit, OpCode.DotDotExpected, "");
            return null;
        }
        context.Unit.Tokenizer.Next();
        subrange.HighConstant = ExpressionParser.ParseFullExpression(context);
        if (subrange.HighConstant == null)
        {
            return null;
        }
        context.Host.RegisterType(subrange);
        if (context.Unit.IsInterfaceSection == false)
        {
            GenericBinder.BindSubrange(context.Host, context, subrange);
        }
        return subrange;
    }
    /// <summary>
    /// Parses `set of ...`, with the tokenizer on `set` at entry. Three forms are accepted: an
    /// inline list `(A, B = expr)`, a range `low..high`, or a single expression without a high
    /// bound. Building and validation happen only in the implementation section. Registration
    /// depends on the caller: a direct declaringType attaches it as a nested type, a nestedInName
    /// defers it to PendingTypes, and otherwise it is a top-level type of the unit.
    /// </summary>
    internal static ClassSymbol ParseOrdinalType(ScopeContext context, string name, string upperName, ClassSymbol declaringType, string[] nestedInName, SourcePosition nestedInPosition)
    {
        context.Unit.Tokenizer.Next();
        if (context.Unit.Tokenizer.Token != TokenKind.Of)
        {
            context.Host.ReportError(context.Unit, OpCode.OfExpected, "");
            context.Host.HasFatalError = true;
            ParseHelpers.SkipToMemberBoundary(context);
            return null;
        }
        context.Unit.Tokenizer.Next();
        OrdinalTypeElement setType = new OrdinalTypeElement(context.Unit, context.Host);
        context.Unit.Tokenizer.FillPosition(setType.Position);
        if (context.Unit.Tokenizer.Token == TokenKind.OpenParen)
        {
            context.Unit.Tokenizer.Next();
            while (true)
            {
                if (context.Unit.Tokenizer.Token != TokenKind.Identifier)
                {
                    context.Host.ReportError(context.Unit, OpCode.IdentifierExpected, "");
                    context.Host.HasFatalError = true;
                    return null;
                }
                // Each listed element is a public entry; an explicit `= expr` value is stored in
                // its Attributes field.
                EntryView element = setType.AddElement();
                context.Unit.Tokenizer.FillPosition(element.Position);
                element.SetName(context.Unit.Tokenizer.Text, context.Unit.Tokenizer.UpperText);
                element.Visibility = MemberVisibility.Public;
                context.Unit.Tokenizer.Next();
                if (context.Unit.Tokenizer.Token == TokenKind.Equal)
                {
                    context.Unit.Tokenizer.Next();
                    element.Attributes = ExpressionParser.ParseFullExpression(context);
                    if (element.Attributes == null)
                    {
                        return null;
                    }
                }
                // `)` ends the list and `,` continues it; any other token loops back, where the
                // identifier check then reports the error.
                if (context.Unit.Tokenizer.Token == TokenKind.CloseParen)
                {
                    context.Unit.Tokenizer.Next();
                    break;
                }
                if (context.Unit.Tokenizer.Token == TokenKind.Comma)
                {
                    context.Unit.Tokenizer.Next();
                }
            }
        }
        else
        {
            setType.LowExpression = ExpressionParser.ParseFullExpression(context);
            if (setType.LowExpression == null)
            {
                context.Host.HasFatalError = true;
                return null;
            }
            if (context.Unit.Tokenizer.Token == TokenKind.DotDot)
            {
                context.Unit.Tokenizer.Next();
                setType.HighExpression = ExpressionParser.ParseFullExpression(context);
                if (setType.HighExpression == null)
                {
                    context.Host.HasFatalError = true;
                    return null;
                }
            }
        }
        setType.SetName(name, upperName);
        // In the interface section only the syntax is kept; BuildSetType and the two validators
        // run once the type appears in the implementation section.
        if (context.Unit.IsInterfaceSection == false)
        {
            if (!SetTypeEmitter.BuildSetType(context.Host, setType))
            {
                return null;
            }
            if (!TypeValidator.ValidateTypeHierarchy(context.Host, setType) || !TypeValidator.ValidateTypeSemantics(context.Host, setType))
            {
                context.Host.HasFatalError = true;
            }
        }
        // The same three-way registration is used for enums and delegates: nested types also join
        // UnresolvedTypes, pending ones carry the outer name and position for later resolution,
        // and only top-level types are registered directly.
        if (declaringType != null)
        {
            setType.DeclaringType = declaringType;
            setType.DeclaringType.NestedTypes.Add(setType);
            context.Host.UnresolvedTypes.Add(setType);
        }
        else
        {
            if (nestedInName != null)
            {
                context.Host.PendingTypes.Add(setType);
                setType.NestedInName = nestedInName;
                setType.NestedInPosition = nestedInPosition;
            }
            else
            {
                context.Host.RegisterType(setType);
                context.Unit.Types.Add(setType);
            }
        }
        return setType;
    }
    /// <summary>
    /// Parses what follows `array` with the tokenizer on `[`. `[]` repeated n times, then `of T`,
    /// nests simple arrays: `[][] of Integer` gives an array of arrays of Integer. Otherwise
    /// comma-separated bounds are collected and applied to an inline array when inline is true, or
    /// to a multi-dimensional array.
    /// </summary>
    internal static TypeReference ParseArrayType(ScopeContext context, string name, string upperName, bool inline)
    {
        context.Unit.Tokenizer.Next();
        TypeReference elementType;
        if (context.Unit.Tokenizer.Token == TokenKind.CloseBracket)
        {
            context.Unit.Tokenizer.Next();
            int dimensions = 1;
            // Each additional `[]` pair adds one level; a `[` without its `]` is an error.
            while (context.Unit.Tokenizer.Token == TokenKind.OpenBracket)
            {
                dimensions++;
                context.Unit.Tokenizer.Next();
                if (context.Unit.Tokenizer.Token != TokenKind.CloseBracket)
                {
                    context.Host.ReportError(context.Unit, OpCode.CloseBracketExpected, "");
                    return null;
                }
                context.Unit.Tokenizer.Next();
            }
            if (context.Unit.Tokenizer.Token != TokenKind.Of)
            {
                context.Host.ReportError(context.Unit, OpCode.OfExpected, "");
                return null;
            }
            context.Unit.Tokenizer.Next();
            elementType = ParseTypeReference(context, null, "", "");
            // Aliases are followed until a non-alias or a null target, so the element is always
            // the underlying type.
            while (elementType != null && elementType is TypeLinkDefinition)
            {
                elementType = (elementType as TypeLinkDefinition).LinkTypeNo;
            }
            if (elementType == null)
            {
                return null;
            }
            while (dimensions > 0)
            {
                elementType = elementType.GetAsSimpleArray();
                dimensions--;
            }
            return elementType;
        }
        ExpressionNode low;
        ExpressionNode high;
        List<ExpressionNode> bounds = new List<ExpressionNode>();
        // Bound expressions are parsed in a derived context, which is later passed to BindArray as
        // well.
        ScopeContext boundsContext = context.Derive();
        while (true)
        {
            low = ExpressionParser.ParseFullExpression(boundsContext);
            if (low == null)
            {
                return null;
            }
            // Each dimension adds two entries, low then high. `[5]` gives low 5 with a null high,
            // `[0..]` gives 0 and null, and `[0..9, 1..4]` gives [0, 9, 1, 4].
            if (context.Unit.Tokenizer.Token != TokenKind.Comma && context.Unit.Tokenizer.Token != TokenKind.CloseBracket)
            {
                if (context.Unit.Tokenizer.Token != TokenKind.DotDot)
                {
                    context.Host.ReportError(context.Unit, OpCode.DotDotExpected, "");
                    return null;
                }
                context.Unit.Tokenizer.Next();
                if (context.Unit.Tokenizer.Token != TokenKind.Comma && context.Unit.Tokenizer.Token != TokenKind.CloseBracket)
                {
                    high = ExpressionParser.ParseFullExpression(boundsContext);
                    if (high == null)
                    {
                        return null;
                    }
                }
                else
                {
                    high = null;
                }
            }
            else
            {
                high = null;
            }
            bounds.Add(low);
            bounds.Add(high);
            if (context.Unit.Tokenizer.Token == TokenKind.CloseBracket)
            {
                context.Unit.Tokenizer.Next();
                break;
            }
            if (context.Unit.Tokenizer.Token != TokenKind.Comma)
            {
                context.Host.ReportError(context.Unit, OpCode.CloseBracketExpected, "");
                return null;
            }
            context.Unit.Tokenizer.Next();
        }
        if (context.Unit.Tokenizer.Token != TokenKind.Of)
        {
            context.Host.ReportError(context.Unit, OpCode.OfExpected, "");
            return null;
        }
        context.Unit.Tokenizer.Next();
        elementType = ParseTypeReference(context, null, "", "");
        while (elementType != null && elementType is TypeLinkDefinition)
        {
            elementType = (elementType as TypeLinkDefinition).LinkTypeNo;
        }
        if (elementType == null)
        {
            return null;
        }
        // The cast assumes both GetAsInlineArray and GetAsMultiDimArray return an ArrayType; the
        // bounds list is copied onto it in pairs.
        ArrayType arrayType = (ArrayType)(inline ? elementType.GetAsInlineArray() : elementType.GetAsMultiDimArray());
        arrayType.Container = context;
        arrayType.Bounds.AddRange(bounds);
        // Bounds are bound right away in the implementation section; the array is registered in
        // either section.
        if (context.Unit.IsInterfaceSection == false)
        {
            if (!GenericBinder.BindArray(context.Host, boundsContext, arrayType))
            {
                return null;
            }
        }
        context.Host.RegisterType(arrayType);
        return arrayType;
    }
    /// <summary>
    /// Parses a class, record or interface with the tokenizer on its keyword. `class of T` (or the
    /// same after another kind, unless static or extension) declares a metaclass alias instead.
    /// Otherwise an existing symbol is completed or a new ClassSymbol is created, a bare `;` marks
    /// a forward declaration, and the body is parsed by MemberParser.ParseType.
    /// </summary>
    internal static TypeReference ParseRoutineDeclaration(ScopeContext context, TypeReference existingType, string name, string upperName, RoutineKind kind, bool isStatic, bool isExtension)
    {
        context.Unit.Tokenizer.Next();
        TypeReference targetType, link;
        // The metaclass form: in the interface section the alias is deferred and points at T
        // itself; in the implementation section the metaclass is ensured first, and the alias then
        // points at T's MetaClass.
        if (context.Unit.Tokenizer.Token == TokenKind.Of && isStatic == false && isExtension == false)
        {
            context.Unit.Tokenizer.Next();
            if (existingType != null)
            {
                context.Host.ReportError(context.Unit, OpCode.DuplicateIdentifier, name);
                context.Host.HasFatalError = true;
            }
            targetType = ParseTypeReference(context, null, "", "");
            if (targetType == null)
            {
                return null;
            }
            if (context.Unit.IsInterfaceSection)
            {
                link = new TypeLinkDefinition(context.Unit, context.Host);
                link.SetName(name, upperName);
                context.Unit.Tokenizer.FillPosition(link.Position);
                (link as TypeLinkDefinition).LinkTypeNo = targetType;
                (link as TypeLinkDefinition).IsDeferred = true;
                context.Host.RegisterType(link);
                return link;
            }
            else
            {
                link = new TypeLinkDefinition(context.Unit, context.Unit.Project);
                link.SetName(name, upperName);
                context.Unit.Tokenizer.FillPosition(link.Position);
                if (!MetaClassBuilder.EnsureMetaClass(link.Position, null, context.Host, targetType, true))
                {
                    return null;
                }
                (link as TypeLinkDefinition).LinkTypeNo = targetType.MetaClass;
                (link as TypeLinkDefinition).IsDeferred = false;
                context.Host.RegisterType(link);
                return link;
            }
        }
        if (name == "")
        {
            context.Host.ReportError(context.Unit, OpCode.IdentifierExpected, "");
            return null;
        }
        // The namespace part of a dotted name is registered on its own: "APP.UTIL.FOO" registers
        // "APP.UTIL".
        int dotIndex = name.LastIndexOf(".");
        if (dotIndex != -1)
        {
            string namespaceName = upperName.Substring(0, dotIndex);
            context.Host.RegisterNamespace(namespaceName);
        }
        ClassSymbol classType;
        // A name that is already taken by a non-class is a duplicate. Parsing continues on a
        // throwaway class with an empty name and a fresh GUID string as its upper name, so the
        // body is still consumed.
        if (existingType != null)
        {
            if (!(existingType is ClassSymbol))
            {
                context.Host.ReportError(context.Unit, OpCode.DuplicateIdentifier, name);
                upperName = Guid.NewGuid().ToString();
                name = "";
                classType = new ClassSymbol(context.Unit, context.Host);
                context.Host.HasFatalError = true;
            }
            else
            {
                // A non-partial existing class may only be a forward declaration completed by the
                // same kind: a forward class by `class`, a forward interface by `interface`.
                // Partial classes pass here because their modifiers were already checked by
                // ParseTypeReference.
                if ((existingType as ClassSymbol).IsPartial == false)
                {
                    switch ((existingType as ClassSymbol).ForwardState)
                    {
                        case RoutineState.ForwardClass:
                        {
                            if (kind != RoutineKind.Class)
                            {
                                context.Host.ReportError(context.Unit, OpCode.DuplicateIdentifier, name);
                                context.Host.HasFatalError = true;
                            }
                            break;
                        }

                        case RoutineState.ForwardInterface:
                        {
                            if (kind != RoutineKind.Interface)
                            {
                                context.Host.ReportError(context.Unit, OpCode.DuplicateIdentifier, name);
                                context.Host.HasFatalError = true;
                            }
                            break;
                        }

                        default:
                        {
                            context.Host.ReportError(context.Unit, OpCode.DuplicateIdentifier, name);
                            context.Host.HasFatalError = true;
                            break;
                        }
                    }
                }
                classType = (ClassSymbol)existingType;
                // Whatever case applied, the reused class is no longer a forward declaration.
                classType.ForwardState = RoutineState.None;
            }
        }
        else
        {
            classType = new ClassSymbol(context.Unit, context.Host);
        }
        context.Unit.Tokenizer.FillPosition(classType.Position);
        classType.SetName(name, upperName);
        // Only a new symbol is registered and added to the unit, because a completed forward or
        // partial class is already there.
        if (classType != existingType)
        {
            context.Host.RegisterType(classType);
            context.Unit.Types.Add(classType);
        }
        classType.IsValueType = kind == RoutineKind.Record;
        classType.IsExtension = isExtension;
        classType.IsInterface = kind == RoutineKind.Interface;
        // `Name = class;` with no earlier symbol is a forward declaration. Only classes and
        // interfaces may be forward declared; records may not. The semicolon is left for the
        // caller.
        if (existingType == null && context.Unit.Tokenizer.Token == TokenKind.Semicolon)
        {
            if (kind == RoutineKind.Class)
            {
                classType.ForwardState = RoutineState.ForwardClass;
            }
            else
            {
                if (kind == RoutineKind.Interface)
                {
                    classType.ForwardState = RoutineState.ForwardInterface;
                }
                else
                {
                    context.Host.ReportError(context.Unit, OpCode.InvalidForwardDeclaration, "");
                    context.Host.HasFatalError = true;
                }
            }
            return classType;
        }
        // The body is parsed in a scope that belongs to the class, so its members resolve against
        // it.
        ScopeContext classContext = ScopeContext.Resolve(context, classType, context.CurrentMember);
        return MemberParser.ParseType(classContext, kind, isStatic, classType);
    }
    /// <summary>
    /// Parses a type that belongs to another type: either declaringType is the already-known
    /// container, or nestedInName and nestedInPosition name the outer type to resolve later.
    /// Leading modifiers are read first, then the declaration kind decides between the delegate,
    /// enum, set and class parsers. Visibility defaults to public when no keyword is given.
    /// </summary>
    internal static ClassSymbol ParseMethodDeclaration(ScopeContext context, string[] names, ClassSymbol declaringType, string[] nestedInName, SourcePosition nestedInPosition)
    {
        ScopeContext outerContext = context;
        Visibility visibility = Visibility.None;
        bool isExtension = false, isSealed = false, isAbstract = false, isStatic = false, isPartial = false;
        bool more;
        do
        {
            more = false;
            // Each modifier is accepted once; a repeat leaves more false, so the loop stops with
            // that token still current and the kind switch below sees it.
            switch (context.Unit.Tokenizer.SoftToken != TokenKind.None ? context.Unit.Tokenizer.SoftToken : context.Unit.Tokenizer.Token)
            {
                case TokenKind.Extension:
                {
                    if (isExtension == false)
                    {
                        isExtension = true;
                        context.Unit.Tokenizer.Next();
                        more = true;
                    }
                    break;
                }

                case TokenKind.Sealed:
                {
                    if (isSealed == false)
                    {
                        isSealed = true;
                        context.Unit.Tokenizer.Next();
                        more = true;
                    }
                    break;
                }

                case TokenKind.Abstract:
                {
                    if (isAbstract == false)
                    {
                        isAbstract = true;
                        context.Unit.Tokenizer.Next();
                        more = true;
                    }
                    break;
                }

                case TokenKind.Static:
                {
                    if (isStatic == false)
                    {
                        isStatic = true;
                        context.Unit.Tokenizer.Next();
                        more = true;
                    }
                    break;
                }

                case TokenKind.Partial:
                {
                    if (isPartial == false)
                    {
                        isPartial = true;
                        context.Unit.Tokenizer.Next();
                        more = true;
                    }
                    break;
                }

                // Visibility keywords are consumed only when there is no direct declaringType, and
                // only the first one counts.
                case TokenKind.Private:
                {
                    if (declaringType == null)
                    {
                        if (visibility == Visibility.None)
                        {
                            visibility = Visibility.Private;
                            context.Unit.Tokenizer.Next();
                            more = true;
                        }
                    }
                    break;
                }

                case TokenKind.Public:
                {
                    if (declaringType == null)
                    {
                        if (visibility == Visibility.None)
                        {
                            visibility = Visibility.Public;
                            context.Unit.Tokenizer.Next();
                            more = true;
                        }
                    }
                    break;
                }

                case TokenKind.Protected:
                {
                    if (declaringType == null)
                    {
                        if (visibility == Visibility.None)
                        {
                            visibility = Visibility.Protected;
                            context.Unit.Tokenizer.Next();
                            more = true;
                        }
                    }
                    break;
                }

                // `assembly` alone gives Assembly, `assembly or protected` gives
                // AssemblyOrProtected, and `assembly and protected` gives AssemblyAndProtected; a
                // missing `protected` after `or` or `and` aborts with null.
                case TokenKind.Assembly:
                {
                    if (declaringType == null)
                    {
                        if (visibility == Visibility.None)
                        {
                            context.Unit.Tokenizer.Next();
                            if (context.Unit.Tokenizer.Token == TokenKind.Or)
                            {
                                context.Unit.Tokenizer.Next();
                                if (context.Unit.Tokenizer.Token != TokenKind.Protected)
                                {
                                    context.Host.ReportError(context.Unit, OpCode.ProtectedExpected, "");
                                    return null;
                                }
                                context.Unit.Tokenizer.Next();
                                visibility = Visibility.AssemblyOrProtected;
                            }
                            else
                            {
                                if (context.Unit.Tokenizer.Token == TokenKind.And)
                                {
                                    context.Unit.Tokenizer.Next();
                                    if (context.Unit.Tokenizer.Token != TokenKind.Protected)
                                    {
                                        context.Host.ReportError(context.Unit, OpCode.ProtectedExpected, "");
                                        return null;
                                    }
                                    context.Unit.Tokenizer.Next();
                                    visibility = Visibility.AssemblyAndProtected;
                                }
                                else
                                {
                                    visibility = Visibility.Assembly;
                                }
                            }
                            more = true;
                        }
                    }
                    break;
                }
            }
        } while (more);
        if (visibility == Visibility.None)
        {
            visibility = Visibility.Public;
        }
        // As in ParseTypeReference, these modifiers are reported when the declaration is not a
        // class, and parsing continues.
        if (context.Unit.Tokenizer.Token != TokenKind.Class)
        {
            if (isSealed)
            {
                context.Host.ReportError(context.Unit, OpCode.CannotApplySealed, "");
                context.Host.HasFatalError = true;
            }
            if (isStatic)
            {
                context.Host.ReportError(context.Unit, OpCode.CannotApplyStatic, "");
                context.Host.HasFatalError = true;
            }
            if (isAbstract)
            {
                context.Host.ReportError(context.Unit, OpCode.CannotApplyAbstract, "");
                context.Host.HasFatalError = true;
            }
            if (isPartial)
            {
                context.Host.ReportError(context.Unit, OpCode.CannotApplyPartial, "");
                context.Host.HasFatalError = true;
            }
        }
        RoutineKind kind;
        switch (context.Unit.Tokenizer.SoftToken != TokenKind.None ? context.Unit.Tokenizer.SoftToken : context.Unit.Tokenizer.Token)
        {
            case TokenKind.Function:
            case TokenKind.Procedure:
            case TokenKind.Method:
            case TokenKind.Delegate:
            {
                // Delegate, enum and set types take the parsed visibility and unit. In the
                // implementation section their container is resolved at once, and a failure is
                // fatal without discarding the type.
                ClassSymbol delegateType = ParseDelegateType(context, names[0], names[1], declaringType, nestedInName, nestedInPosition);
                if (delegateType == null)
                {
                    return null;
                }
                delegateType.Visibility = visibility;
                delegateType.Unit = context.Unit;
                if (!context.Unit.IsInterfaceSection)
                {
                    if (TypeValidator.ResolveNestedTarget(context.Host, context, delegateType, true) != ResolveResult.Resolved)
                    {
                        context.Host.HasFatalError = true;
                    }
                }
                return delegateType;
            }

            case TokenKind.OpenParen:
            case TokenKind.Enum:
            case TokenKind.Flags:
            {
                ClassSymbol enumType = ParseEnumType(context, names[0], names[1], declaringType, nestedInName, nestedInPosition);
                if (enumType == null)
                {
                    return null;
                }
                enumType.Visibility = visibility;
                enumType.Unit = context.Unit;
                if (!context.Unit.IsInterfaceSection)
                {
                    if (TypeValidator.ResolveNestedTarget(context.Host, context, enumType, true) != ResolveResult.Resolved)
                    {
                        context.Host.HasFatalError = true;
                    }
                }
                return enumType;
            }

            case TokenKind.Set:
            {
                ClassSymbol setType = ParseOrdinalType(context, names[0], names[1], declaringType, nestedInName, nestedInPosition);
                if (setType == null)
                {
                    return null;
                }
                setType.Visibility = visibility;
                setType.Unit = context.Unit;
                if (!context.Unit.IsInterfaceSection)
                {
                    if (TypeValidator.ResolveNestedTarget(context.Host, context, setType, true) != ResolveResult.Resolved)
                    {
                        context.Host.HasFatalError = true;
                    }
                }
                return setType;
            }

            default:
            {
                if (context.Unit.Tokenizer.Token == TokenKind.Class)
                {
                    kind = RoutineKind.Class;
                    context.Unit.Tokenizer.Next();
                }
                else if (context.Unit.Tokenizer.Token == TokenKind.Record)
                {
                    kind = RoutineKind.Record;
                    context.Unit.Tokenizer.Next();
                }
                else if (context.Unit.Tokenizer.Token == TokenKind.Interface)
                {
                    kind = RoutineKind.Interface;
                    context.Unit.Tokenizer.Next();
                }
                else
                {
                    context.Host.ReportError(context.Unit, OpCode.ClassExpected, "");
                    context.Host.HasFatalError = true;
                    return null;
                }
                // A class, record or interface here is always a new symbol; forward and partial
                // completion is not handled for nested types.
                ClassSymbol classType = new ClassSymbol(context.Unit, context.Host);
                if (declaringType != null)
                {
                    classType.DeclaringType = declaringType;
                    classType.DeclaringType.NestedTypes.Add(classType);
                    context.Host.UnresolvedTypes.Add(classType);
                }
                else
                {
                    classType.NestedInName = nestedInName;
                    classType.NestedInPosition = nestedInPosition;
                }
                classType.SetName(names[0], names[1]);
                classType.AbstractFlag = isAbstract;
                classType.SealedFlag = isSealed;
                classType.IsStatic = isStatic;
                classType.IsPartial = isPartial;
                classType.IsExtension = isExtension;
                // A partial nested class is fatal outside the interface section, though the class
                // is still built.
                if (isPartial && context.Unit.IsInterfaceSection == false)
                {
                    context.Host.HasFatalError = true;
                    context.Host.ReportError(context.Unit, OpCode.PartialTypesOnlyAllowedInInterface, "");
                }
                classType.Visibility = visibility;
                classType.Unit = outerContext.Unit;
                outerContext.Unit.Tokenizer.FillPosition(classType.Position);
                classType.IsValueType = kind == RoutineKind.Record;
                classType.IsInterface = kind == RoutineKind.Interface;
                // In the implementation section the container is resolved before the body is
                // parsed, which is how a direct declaringType or the recorded outer name is tied
                // to this class.
                if (context.Unit.IsInterfaceSection == false && TypeValidator.ResolveNestedTarget(outerContext.Host, context, classType, true) != ResolveResult.Resolved)
                {
                    context.Host.HasFatalError = true;
                }
                if (MemberParser.ParseType(outerContext, kind, isStatic, classType) == null)
                {
                    return null;
                }
                // Interface-section classes with no direct container wait in PendingTypes until
                // their outer type can be resolved.
                if (context.Unit.IsInterfaceSection && declaringType == null)
                {
                    context.Host.PendingTypes.Add(classType);
                }
                return classType;
            }
        }
    }
    /// <summary>
    /// Parses an enumeration with the tokenizer on `(`, `enum` or `flags`; the keyword forms must
    /// be followed by `(`, and `flags` sets IsFlags. The enum is a sealed value type derived from
    /// System.Enum. Its instance field "value__" is Int32 unless `of T` follows the list. Members
    /// are public static entries typed as the enum, each with an optional `= expr` value.
    /// </summary>
    internal static ClassSymbol ParseEnumType(ScopeContext context, string name, string upperName, ClassSymbol declaringType, string[] nestedInName, SourcePosition nestedInPosition)
    {
        EnumTypeElement enumType = new EnumTypeElement(context.Unit, context.Host);
        ScopeContext enumContext = ScopeContext.Resolve(context, enumType, null);
        if (context.Unit.Tokenizer.SoftToken == TokenKind.Enum || context.Unit.Tokenizer.SoftToken == TokenKind.Flags)
        {
            if (context.Unit.Tokenizer.SoftToken == TokenKind.Flags)
            {
                enumType.IsFlags = true;
            }
            context.Unit.Tokenizer.Next();
            if (!context.Host.CheckUnitFeature(context.Unit, TokenKind.OpenParen, OpCode.OpenRoundExpected))
            {
                return null;
            }
        }
        // This consumes the `(`, whether the list is bare or follows a keyword.
        context.Unit.Tokenizer.Next();
        enumType.SetName(name, upperName);
        enumType.TypeCode = 203;
        context.Unit.Tokenizer.FillPosition(enumType.Position);
        enumType.SealedFlag = true;
        enumType.IsValueType = true;
        // The parent type is looked up in the current context by the upper name "SYSTEM.ENUM".
        enumType.ParentType = TypeResolver.LookupTypeInContext(context, null, "SYSTEM.ENUM", null);
        if (declaringType != null)
        {
            enumType.DeclaringType = declaringType;
            enumType.DeclaringType.NestedTypes.Add(enumType);
            context.Host.UnresolvedTypes.Add(enumType);
        }
        else
        {
            if (nestedInName != null)
            {
                context.Host.PendingTypes.Add(enumType);
                enumType.NestedInName = nestedInName;
                enumType.NestedInPosition = nestedInPosition;
            }
            else
            {
                context.Host.RegisterType(enumType);
                context.Unit.Types.Add(enumType);
            }
        }
        // The single instance field is named "value__"; its Int32 type may be replaced by an
        // explicit base type after the member list.
        ItemRecord valueField = enumType.AddValueField();
        valueField.SetName("value__", "VALUE__");
        valueField.Sig = context.Host.FInt32TypeDef;
        valueField.IsStatic = false;
        valueField.Visibility = MemberVisibility.Public;
        valueField.Sealed = true;
        valueField.Virtual = true;
        AttributeList attributes = new AttributeList();
        while (true)
        {
            // Attribute sections before a member collect into a shared list; a parse failure is
            // fatal but does not stop the loop.
            if (!ParseHelpers.ParseAttributeSections(context, false, false, attributes))
            {
                context.Host.HasFatalError = true;
            }
            if (context.Unit.Tokenizer.Token != TokenKind.Identifier)
            {
                context.Host.ReportError(context.Unit, OpCode.IdentifierExpected, "");
                return null;
            }
            string memberName = context.Unit.Tokenizer.Text;
            string memberUpperName = context.Unit.Tokenizer.UpperText;
            // Duplicate member names are detected case-insensitively through the upper name; a
            // duplicate aborts the enum with null.
            if (enumType.FindMember(memberUpperName, null, LookupFlags.None, false) != null)
            {
                context.Host.ReportError(context.Unit, OpCode.DuplicateIdentifier, memberName);
                return null;
            }
            context.Unit.Tokenizer.Next();
            ExpressionNode value;
            if (context.Unit.Tokenizer.Token == TokenKind.Equal)
            {
                context.Unit.Tokenizer.Next();
                // The value expression is parsed with the unit's interface-section flag forced on,
                // and the previous value is restored right after, because the flag is shared state
                // of the unit.
                bool wasInterfaceSection = context.Unit.IsInterfaceSection;
                context.Unit.IsInterfaceSection = true;
                value = ExpressionParser.ParseFullExpression(enumContext);
                context.Unit.IsInterfaceSection = wasInterfaceSection;
            }
            else
            {
                value = null;
            }
            EntryView entry = enumType.AddElement();
            entry.SetName(memberName, memberUpperName);
            entry.Sig = enumType;
            entry.Attributes = value;
            context.Unit.Tokenizer.FillPosition(entry.Position);
            entry.Visibility = MemberVisibility.Public;
            entry.IsStatic = true;
            // A member gets the collected attributes only if they carry text or items; a new list
            // then starts for the next member, so attributes never leak forward.
            if (attributes.Text != null && attributes.Text != "" || attributes.ItemCount != 0)
            {
                entry.AttributeData = attributes;
                attributes = new AttributeList();
            }
            // `)` ends the list and is consumed after the loop; a missing comma between members
            // aborts the enum.
            if (context.Unit.Tokenizer.Token == TokenKind.CloseParen)
            {
                break;
            }
            if (context.Unit.Tokenizer.Token != TokenKind.Comma)
            {
                context.Host.ReportError(context.Unit, OpCode.CommaExpected, "");
                return null;
            }
            context.Unit.Tokenizer.Next();
        }
        context.Unit.Tokenizer.Next();
        // `of T` after the list replaces the underlying field type, for example `(A, B) of Byte`.
        if (context.Unit.Tokenizer.Token == TokenKind.Of)
        {
            context.Unit.Tokenizer.Next();
            TypeReference baseType = ParseTypeReference(enumContext, null, "", "");
            if (baseType == null)
            {
                return null;
            }
            valueField.Sig = baseType;
        }
        // Binding happens only in the implementation section, and a binding failure discards the
        // enum.
        if (context.Unit.IsInterfaceSection == false && !GenericBinder.BindEnum(context.Host, enumType))
        {
            return null;
        }
        return enumType;
    }
    /// <summary>
    /// Builds a delegate type from a procedural signature, with the tokenizer on its keyword. The
    /// result is a sealed class deriving from System.MulticastDelegate. Its first method is the
    /// parsed signature, marked runtime-implemented, followed by a constructor taking (object,
    /// IntPtr) and BeginInvoke and EndInvoke methods derived from that first method. Registration
    /// follows the same three-way rule as ParseOrdinalType.
    /// </summary>
    internal static ClassSymbol ParseDelegateType(ScopeContext context, string name, string upperName, ClassSymbol declaringType, string[] nestedInName, SourcePosition nestedInPosition)
    {
        ClassSymbol delegateType = new ClassSymbol(context.Unit, context.Host);
        delegateType.SetName(name, upperName);
        ScopeBlock ancestor = new ScopeBlock();
        delegateType.Ancestors.Add(ancestor);
        context.Unit.Tokenizer.FillPosition(ancestor.Position);
        ancestor.Items.Add(TypeResolver.LookupTypeInContext(context, null, "SYSTEM.MULTICASTDELEGATE", null));
        delegateType.ParentType = ancestor.Items[0];
        // The ancestor block is owned by the current member only when that member is a
        // StatementList. In that case the new scope is built without a current member; otherwise
        // the current member is kept.
        ancestor.Owner = context.CurrentMember as StatementList;
        context = ScopeContext.Resolve(context, delegateType, ancestor.Owner != null ? null : context.CurrentMember);
        context.Unit.Tokenizer.FillPosition(delegateType.Position);
        delegateType.IsDelegate = true;
        delegateType.SealedFlag = true;
        delegateType.IsValueType = false;
        if (declaringType != null)
        {
            delegateType.DeclaringType = declaringType;
            delegateType.DeclaringType.NestedTypes.Add(delegateType);
            context.Host.UnresolvedTypes.Add(delegateType);
        }
        else if (nestedInName != null)
        {
            context.Host.PendingTypes.Add(delegateType);
            delegateType.NestedInName = nestedInName;
            delegateType.NestedInPosition = nestedInPosition;
        }
        else
        {
            context.Host.RegisterType(delegateType);
            context.Unit.Types.Add(delegateType);
        }
        // In the implementation section the type definition is validated before its signature is
        // parsed, and a failure discards the delegate.
        if (context.Unit.IsInterfaceSection == false && !TypeValidator.ValidateTypeDefinition(context.Host, delegateType))
        {
            return null;
        }
        // The signature parsed here becomes MethodAt(0), which BeginInvoke and EndInvoke copy
        // below, so no method may be added before it.
        MethodDefinition method = MemberParser.ParseMethodOrOperator(context, false, true, MemberVisibility.Public, delegateType, null);
        if (method == null)
        {
            return null;
        }
        method.Flags = MethodFlags.RuntimeImplemented;
        method.Body = new BlockNode2((ElementBase2)null);
        // The constructor takes the target object and a native method pointer, with an empty body,
        // as runtime-provided delegate constructors have.
        method = delegateType.AddConstructor();
        context.Unit.Tokenizer.FillPosition(method.Position);
        method.Kind = MethodKind2.Constructor;
        method.Visibility = Visibility.Public;
        method.Body = new BlockNode2((ElementBase2)null);
        SymbolDefinition parameter = method.Signature.AddParameter();
        parameter.Initialize("object", "OBJECT");
        parameter.Type = context.Host.FObjectTypeDef;
        parameter = method.Signature.AddParameter();
        parameter.Initialize("method", "METHOD");
        parameter.Type = context.Host.IntPtrType;
        method = CompilerProject.AddMethod(delegateType, "BeginInvoke", "BEGININVOKE", MethodKind2.Normal, false, Visibility.Public);
        method.Body = new BlockNode2((ElementBase2)null);
        // BeginInvoke first copies the whole parameter list of the first method; its return type
        // then becomes IAsyncResult, and callback and object are appended after the copied
        // parameters.
        method.Signature.Assign(delegateType.MethodAt(0).Signature);
        method.Signature.ReturnType = TypeResolver.LookupTypeInContext(context, "System.IAsyncResult", "SYSTEM.IASYNCRESULT", null);
        CompilerProject.AddParameter(method, "callback", "CALLBACK", TypeResolver.LookupTypeInContext(context, "System.AsyncCallback", "SYSTEM.ASYNCCALLBACK", null), ParameterKind.Positional);
        CompilerProject.AddParameter(method, "object", "OBJECT", context.Host.FObjectTypeDef, ParameterKind.Positional);
        method.IsUnsafe = true;
        method = CompilerProject.AddMethod(delegateType, "EndInvoke", "ENDINVOKE", MethodKind2.Normal, false, Visibility.Public);
        method.Body = new BlockNode2((ElementBase2)null);
        CompilerProject.AddParameter(method, "result", "RESULT", TypeResolver.LookupTypeInContext(context, "System.IAsyncResult", "SYSTEM.IASYNCRESULT", null), ParameterKind.Positional);
        // EndInvoke takes the IAsyncResult and returns what the first method returns.
        method.Signature.ReturnType = delegateType.MethodAt(0).Signature.ReturnType;
        method.IsUnsafe = true;
        // When the tokenizer's compatibility check passes, a trailing `of` plus one identifier is
        // accepted and skipped; a missing identifier is fatal.
        if (context.Unit.Tokenizer.IsDelphiCompatible() && context.Unit.Tokenizer.Token == TokenKind.Of)
        {
            context.Unit.Tokenizer.Next();
            if (context.Unit.Tokenizer.Token != TokenKind.Identifier)
            {
                context.Host.ReportError(context.Unit, OpCode.IdentifierExpected, "");
                context.Host.HasFatalError = true;
            }
            else
            {
                context.Unit.Tokenizer.Next();
            }
        }
        // A semicolon is looked past: if `where` follows, generic constraints are parsed;
        // otherwise the tokenizer is restored so that the caller still sees the semicolon.
        if (context.Unit.Tokenizer.Token == TokenKind.Semicolon)
        {
            context.Unit.Tokenizer.SaveState();
            context.Unit.Tokenizer.Next();
            if (context.Unit.Tokenizer.Token == TokenKind.Where)
            {
                delegateType.GenericConstraints = new GenericParameterList();
                if (!MemberParser.ParseTypeParameters(context, delegateType, delegateType.GenericConstraints))
                {
                    context.Host.HasFatalError = true;
                }
            }
            else
            {
                context.Unit.Tokenizer.RestoreState();
            }
        }
        // After the signature and constraints are parsed, the hierarchy and semantic checks run in
        // the implementation section; failures are fatal, but the delegate is still returned.
        if (context.Unit.IsInterfaceSection == false)
        {
            if (!TypeValidator.ValidateTypeHierarchy(context.Host, delegateType) || !TypeValidator.ValidateTypeSemantics(context.Host, delegateType))
            {
                context.Host.HasFatalError = true;
            }
        }
        return delegateType;
    }
}
