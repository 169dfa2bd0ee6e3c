/*
 * Resolves the leading part of an expression and the postfix steps that extend it: names, self and
 * result, parameters, locals and constants, members selected with a dot or colon, indexing,
 * pointer access, calls, casts, type references and anonymous methods or lambdas.
 * ResolveExpression drives a loop. On each pass it walks the scope chain from the innermost level
 * outward, using ResolveCandidate on the children of inner levels and ResolveInRootScope at the
 * session's root scope, which tries its rules in a fixed order. The rules read and advance the
 * lexer held by scope.Session and report through scope.Host. The Session.isBuilt flag switches
 * many rules between resolving against declarations and building unresolved name nodes;
 * ParseRecordInitializer sets it while a lambda body is parsed. PendingNames is one static list
 * shared by all lambda parses.
 */
using System.Collections.Generic;
using TokenKind = Tokens.TokenKind;
using Core;
using CoreModel;
using TypeResolver = BranoMex.Prirara.Compiler.TypeResolver;
using UnaryOperator = CoreModel.OperatorKind;
using BinaryOperator = CoreModel.OperatorKind;
using CandidateList = CoreModel.MethodList;
using ResolvedReference = Prirara.Compiler.ResolvedReference;
using ConstantValueNode = CodeModel.ConstantInitializer;
using FrontEnd;
using Metadata;
using CodeModel;
using System.Globalization;

/// <summary>
/// The helpers share one result contract: NotFound lets the caller go on to its next rule, Failed
/// stops resolution of the whole expression, and Resolved means the ref parameter now holds the new
/// or extended node and the tokens it covers have been passed.
/// </summary>
internal static class ResolutionRules {
    /// <summary>
    /// Returns the resolved node, or null once any step fails. expression is the already resolved
    /// head to extend, or null to start from the current token. In Value mode the result is also
    /// bound: a call that is not a procedure call goes through CallBinder.BindCall, and anything
    /// else must pass CallBinder.EnsureResolved.
    /// </summary>
    internal static ExpressionNode ResolveExpression(ScopeContext scope, ExpressionNode expression, InferenceMode mode) {
        ExpressionNode current = expression;
        // again is set whenever a pass resolved one more step, and is cleared again when the token
        // after that step cannot continue the chain.
        bool again = true;
        // Only the first pass may report why nothing resolved; see the error block after the loop.
        bool reportErrors = true;
        while (again) {
            again = false;
            ScopeContext level = scope;
            while (level != null) {
                // The root scope holds the rules driven by the lexer's current token. A Failed
                // result from it ends resolution with null at once, and nothing further is
                // reported here.
                if (level == scope.Session.RootScope) {
                    ResolveResult result = ResolveInRootScope(scope, ref current);
                    if (result == ResolveResult.Failed) {
                        return null;
                    }
                    if (result == ResolveResult.Resolved) {
                        again = true;
                    }
                } else {
                    // Children are tried from the last to the first, so a later child hides an
                    // earlier one with the same name. ResolveCandidate returns NotFound whenever
                    // current is non-null, so these levels only supply the head of a chain; every
                    // later step comes from the root scope.
                    for (int i = level.Children.Count - 1; i >= 0; i--) {
                        NamedValue candidate = level.Children[i];
                        ResolveResult result = ResolveCandidate(scope, ref current, candidate);
                        if (result == ResolveResult.Resolved) {
                            again = true;
                            break;
                        }
                        // Here the only other result is Failed, which ends resolution with null.
                        if (result != ResolveResult.NotFound) {
                            return null;
                        }
                    }
                }
                // After a step resolved, the walk stops and the next pass begins again at the
                // innermost scope; without the break it would keep climbing outward with an
                // already extended node.
                level = level.Parent;
                if (again) {
                    break;
                }
            }
            // Nothing was produced this pass, or a rule returned Resolved while leaving current
            // null; either way the loop ends here, before reportErrors is cleared.
            if (current == null) {
                break;
            }
            // The token left after the step decides whether another pass may extend the chain: an
            // identifier, dot, bracket, parenthesis, caret, inherited, new or constructor token
            // keeps again as it is, a colon does so only when the scope's flags allow colon
            // access, and any other token ends the loop.
            switch (scope.Session.Lexer.Token) {
            case TokenKind.Identifier:
            case TokenKind.Dot:
            case TokenKind.OpenParen:
            case TokenKind.OpenBracket:
            case TokenKind.Caret:
            case TokenKind.Inherited:
            case TokenKind.New:
            case TokenKind.Constructor:
                break;
            case TokenKind.Colon:
                if ((scope.Flags & ModifierFlags.NoColonAccess) != 0) {
                    again = false;
                }
                break;
            default:
                again = false;
                break;
            }
            // From here on, a pass that finds nothing leaves current as the last resolved node, so
            // the loop ends without any error.
            reportErrors = false;
        }
        // In built mode a non-null result is returned as it is, and the Value-mode binding below
        // is skipped.
        if (scope.Session.isBuilt && current != null) {
            return current;
        }
        // Example: with expression set to a value of a known type and an unknown name current, the
        // message holds the type's display name, the name, and the printed expression followed by
        // a dot and the name, separated by bars.
        if (current == null) {
            if (reportErrors) {
                if (expression != null) {
                    // The original head's type, when the host can give one, lets the message name
                    // the type that lacks the member.
                    TypeReference type = scope.Host.GetArgumentType(scope.CurrentMember, expression);
                    if (type != null) {
                        scope.Host.ReportError(scope.Session, OpCode.EcUnknownMemberInType, Helpers.GetDisplayTypeName(type) + "|" + scope.Session.Lexer.Text + "|" + global::Compiler.Printing.Printer.Format(scope, expression) + "." + scope.Session.Lexer.Text);
                    } else {
                        scope.Host.ReportError(scope.Session, OpCode.EcUnknownIdentifier, global::Compiler.Printing.Printer.Format(scope, expression) + "." + scope.Session.Lexer.Text);
                    }
                } else if (scope.Session.Lexer.Token == TokenKind.Identifier) {
                    // An instance member named without a self gets CheckMemberNameConflict's message only.
                    if (scope.CurrentType == null || !MemberResolver2.CheckMemberNameConflict(scope, scope.Session.Lexer.Text, scope.Session.Lexer.UpperText, scope.CurrentType, scope.Session)) {
                        // Reached only when there is no current type or CheckMemberNameConflict
                        // returned false.
                        scope.Host.ReportError(scope.Session, OpCode.EcUnknownIdentifier, scope.Session.Lexer.Text);
                    }
                } else {
                    // Any other token at the start of an expression is a syntax error with no
                    // extra text.
                    scope.Host.ReportError(scope.Session, OpCode.SyntaxError, "");
                }
            }
            return null;
        }
        if (mode == InferenceMode.Value) {
            // A call found to be a function gets bound here; a procedure call goes on to
            // EnsureResolved like any other node.
            if (current.ValueKind == ValueKind.Call && !ValueResolver.IsProcedureCall(scope.Host, scope, (CallNode)current)) {
                return CallBinder.BindCall(scope.Host, scope, current);
            }
            if (!CallBinder.EnsureResolved(scope.Host, scope, current)) {
                return null;
            }
            return current;
        }
        return current;
    }

    /// <summary>
    /// Tries the root-scope rules in a fixed order and returns the first result other than
    /// NotFound. With current null the rules look for the start of an expression: a lambda, self,
    /// result, a lambda-scoped name, a parameter, a local or constant, an enclosing method's
    /// variable and a nested method call come before constructors, global members and type names.
    /// With current non-null they extend it with brackets, member selection, a caret or a default
    /// indexer. The order decides shadowing; for instance a parameter is found before a local of
    /// the same name.
    /// </summary>
    private static ResolveResult ResolveInRootScope(ScopeContext scope, ref ExpressionNode current) {
        ResolveResult result = ResolveResult.NotFound;
        if (current == null) {
            // These forms need a member body or a field initializer to refer to.
            if (scope.CurrentMember != null || scope.Kind == ContextKind.FieldInitializer) {
                if (scope.Session.Lexer.SoftToken == TokenKind.Self) {
                    // self is a soft token, so it is matched through SoftToken rather than Token.
                    result = ParseThisReference(scope, ref current);
                    if (result != ResolveResult.NotFound) {
                        return result;
                    }
                }
                if (scope.Session.Lexer.Token == TokenKind.Future || scope.Session.Lexer.Token == TokenKind.Async) {
                    result = ParseAnonymousMethod(scope, ref current);
                    if (result != ResolveResult.NotFound) {
                        return result;
                    }
                }
                // Method, function and procedure blocks are only parsed outside built mode.
                if ((scope.Session.Lexer.Token == TokenKind.Method || scope.Session.Lexer.Token == TokenKind.Function || scope.Session.Lexer.Token == TokenKind.Procedure) && !scope.Session.isBuilt) {
                    result = ParseBlockExpression(scope, ref current);
                    if (result != ResolveResult.NotFound) {
                        return result;
                    }
                }
            }
            if (scope.CurrentMember != null) {
                // ParseRecordInitializer restores the lexer when no arrow follows, so an ordinary
                // identifier or parenthesised expression falls through to the rules below with
                // NotFound.
                if (scope.Session.Lexer.Token == TokenKind.Arrow || scope.Session.Lexer.Token == TokenKind.Identifier || scope.Session.Lexer.Token == TokenKind.OpenParen) {
                    result = ParseRecordInitializer(scope, ref current);
                    if (result != ResolveResult.NotFound) {
                        return result;
                    }
                }
                if (scope.Session.Lexer.SoftToken == TokenKind.Result) {
                    result = ParseThisCapture(scope, ref current);
                    if (result != ResolveResult.NotFound) {
                        return result;
                    }
                }
                if (scope.Session.Lexer.Token == TokenKind.Identifier) {
                    // RuleSet is set inside anonymous method and lambda bodies; its names are
                    // tried first, so they hide the method's own parameters and locals.
                    if (scope.RuleSet != null) {
                        result = ResolveScopedVariable(scope, ref current);
                        if (result != ResolveResult.NotFound) {
                            return result;
                        }
                    }
                    result = ResolveParameter(scope, ref current);
                    if (result != ResolveResult.NotFound) {
                        return result;
                    }
                    result = ResolveField(scope, ref current);
                    if (result != ResolveResult.NotFound) {
                        return result;
                    }
                    // Only a nested method looks into the variables and parameters of the methods
                    // around it.
                    if (((MethodDefinition)scope.CurrentMember).ParentMethod != null) {
                        result = ResolveBaseMember(scope, ref current);
                        if (result != ResolveResult.NotFound) {
                            return result;
                        }
                    }
                    // ResolveMethodCall returns NotFound unless the current method is nested or
                    // has nested methods.
                    result = ResolveMethodCall(scope, ref current);
                    if (result != ResolveResult.NotFound) {
                        return result;
                    }
                }
                if (!scope.Session.isBuilt) {
                    // An inherited constructor or member is only looked up from an instance
                    // member, in the declaring type's hierarchy.
                    if (!scope.CurrentMember.IsStatic) {
                        if (scope.Session.Lexer.Token == TokenKind.Identifier || scope.Session.Lexer.Token == TokenKind.Constructor || scope.Session.Lexer.Token == TokenKind.Inherited) {
                            result = ResolveInheritedConstructor(scope, ref current);
                            if (result != ResolveResult.NotFound) {
                                return result;
                            }
                        }
                    }
                    if (scope.Session.Lexer.Token == TokenKind.Identifier || scope.Session.Lexer.Token == TokenKind.Constructor) {
                        result = ResolveSelfConstructor(scope, ref current);
                        if (result != ResolveResult.NotFound) {
                            return result;
                        }
                    }
                    // Members of the method Context's self expression are tried last for an
                    // identifier, in a method that has such a context.
                    if (scope.Session.Lexer.Token == TokenKind.Identifier && scope.CurrentMember is MethodDefinition && ((MethodDefinition)scope.CurrentMember).Context != null) {
                        result = ResolveIndirectMember(scope, ref current, null);
                        if (result != ResolveResult.NotFound) {
                            return result;
                        }
                    }
                }
            } else if (!scope.Session.isBuilt && scope.CurrentType != null && (scope.Session.Lexer.Token == TokenKind.Identifier || scope.Session.Lexer.Token == TokenKind.Constructor)) {
                result = ResolveSelfConstructor(scope, ref current);
                if (result != ResolveResult.NotFound) {
                    return result;
                }
            }
        } else if (!scope.Session.isBuilt) {
            // For a bracket after a value, pointer indexing is tried first and array indexing
            // second; each returns NotFound for a type it does not handle, which leaves the
            // default indexer at the end of this branch.
            if (scope.Session.Lexer.Token == TokenKind.OpenBracket) {
                result = ParsePointerDereference(scope, ref current);
                if (result != ResolveResult.NotFound) {
                    return result;
                }
                result = ParseArrayIndex(scope, ref current);
                if (result != ResolveResult.NotFound) {
                    return result;
                }
            }
            // Because && binds tighter than ||, the NoColonAccess check applies only to the colon;
            // a dot always reaches member selection.
            if (scope.Session.Lexer.Token == TokenKind.Dot || scope.Session.Lexer.Token == TokenKind.Colon && (scope.Flags & ModifierFlags.NoColonAccess) == 0) {
                result = ParseMemberSelection(scope, ref current);
                if (result != ResolveResult.NotFound) {
                    return result;
                }
            }
            if (scope.CurrentMember != null) {
                // A caret after a value is the pointer form handled by ParseAddressOf.
                if (scope.Session.Lexer.Token == TokenKind.Caret) {
                    result = ParseAddressOf(scope, ref current);
                    if (result != ResolveResult.NotFound) {
                        return result;
                    }
                }
                if (scope.Session.Lexer.Token == TokenKind.OpenBracket) {
                    result = ResolveDefaultProperty(scope, ref current);
                    if (result != ResolveResult.NotFound) {
                        return result;
                    }
                }
            }
        }
        // Still no head: global members are tried, then names and keywords that begin a type.
        if (current == null) {
            if (!scope.Session.isBuilt) {
                if (scope.Session.Lexer.Token == TokenKind.Identifier) {
                    result = ResolveGlobalMember(scope, ref current);
                    if (result != ResolveResult.NotFound) {
                        return result;
                    }
                }
                // A set, packed, sequence or array keyword counts only when the next token is the
                // one that makes it a type constructor, such as set followed by of.
                if (scope.Session.Lexer.Token == TokenKind.Identifier || scope.Session.Lexer.Token == TokenKind.Caret
                    || scope.Session.Lexer.CurrentKeyword == TokenKind.Set && scope.Session.Lexer.PeekToken() == TokenKind.Of
                    || scope.Session.Lexer.CurrentKeyword == TokenKind.Packed && scope.Session.Lexer.PeekToken() == TokenKind.Set
                    || scope.Session.Lexer.CurrentKeyword == TokenKind.Sequence && scope.Session.Lexer.PeekTokenIn(TokenKind.Set, TokenKind.Of)
                    || scope.Session.Lexer.CurrentKeyword == TokenKind.Array && scope.Session.Lexer.PeekTokenIn(TokenKind.Of, TokenKind.OpenBracket)
                    || scope.Session.Lexer.Token == TokenKind.Nullable || scope.Session.Lexer.Token == TokenKind.Future) {
                    result = ParseGlobalReference(scope, ref current);
                    if (result != ResolveResult.NotFound) {
                        return result;
                    }
                }
            } else if (scope.Session.Lexer.CurrentKeyword == TokenKind.Array && scope.Session.Lexer.PeekTokenIn(TokenKind.Of, TokenKind.OpenBracket)
                || scope.Session.Lexer.CurrentKeyword == TokenKind.Packed && scope.Session.Lexer.PeekToken() == TokenKind.Set
                || scope.Session.Lexer.CurrentKeyword == TokenKind.Sequence && scope.Session.Lexer.PeekTokenIn(TokenKind.Set, TokenKind.Of)
                || scope.Session.Lexer.CurrentKeyword == TokenKind.Set && scope.Session.Lexer.PeekToken() == TokenKind.Of
                || scope.Session.Lexer.Token == TokenKind.Caret || scope.Session.Lexer.Token == TokenKind.Nullable || scope.Session.Lexer.Token == TokenKind.Future) {
                result = ParseConstructorCall(scope, ref current);
                if (result != ResolveResult.NotFound) {
                    return result;
                }
            }
        }
        if (!scope.Session.isBuilt) {
            if (current != null) {
                // A type reference followed by a parenthesis is a cast or a typed array literal.
                if (current.ValueKind == ValueKind.TypeReference && scope.Session.Lexer.Token == TokenKind.OpenParen) {
                    result = ParseArrayCreation(scope, ref current);
                    if (result != ResolveResult.NotFound) {
                        return result;
                    }
                }
            } else {
                // new is a soft token here; ParseCurrentTypeReference consumes it and parses the
                // rest.
                if (scope.Session.Lexer.SoftToken == TokenKind.New) {
                    result = ParseCurrentTypeReference(scope, ref current);
                    if (result != ResolveResult.NotFound) {
                        return result;
                    }
                }
                // Special functions are tried here with a null name argument, unlike the call in
                // ParseGlobalReference, which passes a dotted system name.
                result = SpecialFunctions.ResolveSpecialCall(scope, ref current, null);
                if (result != ResolveResult.NotFound) {
                    return result;
                }
                if (scope.Session.Lexer.Token == TokenKind.Identifier
                    || scope.Session.Lexer.CurrentKeyword == TokenKind.Array && scope.Session.Lexer.PeekTokenIn(TokenKind.Of, TokenKind.OpenBracket) && scope.Session.Lexer.Token == TokenKind.Nullable
                    || scope.Session.Lexer.Token == TokenKind.Caret || scope.Session.Lexer.Token == TokenKind.Future
                    || scope.Session.Lexer.CurrentKeyword == TokenKind.Sequence && scope.Session.Lexer.PeekTokenIn(TokenKind.Set, TokenKind.Of)
                    || scope.Session.Lexer.CurrentKeyword == TokenKind.Packed && scope.Session.Lexer.PeekToken() == TokenKind.Set
                    || scope.Session.Lexer.CurrentKeyword == TokenKind.Set && scope.Session.Lexer.PeekToken() == TokenKind.Of) {
                    result = ParseGenericTypeName(scope, ref current);
                    if (result != ResolveResult.NotFound) {
                        return result;
                    }
                }
            }
        }
        // Last resort: in built mode a name, dot or colon step becomes an unresolved qualified
        // name; otherwise a value followed by a parenthesis is invoked as a delegate. The result
        // of either call is returned as it is, and if neither runs the method returns NotFound.
        if (scope.Session.isBuilt) {
            if (scope.Session.Lexer.Token == TokenKind.Identifier || scope.Session.Lexer.Token == TokenKind.Constructor || scope.Session.Lexer.Token == TokenKind.Dot || scope.Session.Lexer.Token == TokenKind.Colon && (scope.Flags & ModifierFlags.NoColonAccess) == 0) {
                result = ParseQualifiedName(scope, ref current);
            }
        } else if (current != null && scope.Session.Lexer.Token == TokenKind.OpenParen) {
            result = ResolveDelegateInvoke(scope, ref current);
        }
        return result;
    }

    /// <summary>
    /// Tokens that open a statement; after future or async they make the body a statement block
    /// instead of an expression.
    /// </summary>
    private static bool IsStatementStart(TokenKind token) {
        switch (token) {
        case TokenKind.Semicolon:
        case TokenKind.Begin:
        case TokenKind.Case:
        case TokenKind.Exit:
        case TokenKind.For:
        case TokenKind.If:
        case TokenKind.Loop:
        case TokenKind.Raise:
        case TokenKind.Repeat:
        case TokenKind.Break:
        case TokenKind.Try:
        case TokenKind.Continue:
        case TokenKind.Using:
        case TokenKind.Var:
        case TokenKind.While:
        case TokenKind.With:
        case TokenKind.Locking:
            return true;
        default:
            return false;
        }
    }

    /// <summary>
    /// Parses a future or async anonymous method. The future form reads an optional result type and
    /// then the body in parentheses; the async form, optionally followed by future, has no
    /// parentheses and no type. A body that begins with a statement token is a block with no
    /// result. Outside built mode the body becomes a procedure-call value typed by a FutureType; in
    /// built mode it becomes a ClosureExpression that keeps the declared type.
    /// </summary>
    internal static ResolveResult ParseAnonymousMethod(ScopeContext scope, ref ExpressionNode expression) {
        bool expectCloseParen = true;
        bool isStatement = false;
        bool isAsync = false;
        if (scope.Session.Lexer.Token == TokenKind.Async) {
            scope.Session.Lexer.Next();
            isAsync = true;
            expectCloseParen = false;
            if (scope.Session.Lexer.Token == TokenKind.Future) {
                scope.Session.Lexer.Next();
            }
            // The async form is only treated as a statement outside built mode; in built mode its
            // body is always parsed as an expression.
            if (!scope.Session.isBuilt && IsStatementStart(scope.Session.Lexer.Token)) {
                isStatement = true;
            }
        }
        else {
            // This node first holds the optional declared result type; it remains a
            // LocalVariableExpression only when a type was written.
            expression = new LocalVariableExpression();
            scope.Session.Lexer.MarkStart((SourceLocation)expression);
            scope.Session.Lexer.Next();
            if (!scope.Session.isBuilt) {
                if (IsStatementStart(scope.Session.Lexer.Token)) {
                    expectCloseParen = false;
                    isStatement = true;
                }
                else {
                    // An identifier, array, class, future or nullable token starts a result type;
                    // anything else means no type was written.
                    if (scope.Session.Lexer.Token == TokenKind.Identifier || scope.Session.Lexer.CurrentKeyword == TokenKind.Array || scope.Session.Lexer.CurrentKeyword == TokenKind.Class || scope.Session.Lexer.Token == TokenKind.Future || scope.Session.Lexer.Token == TokenKind.Nullable) {
                        ((LocalVariableExpression)expression).Type = TypeParser.ParseTypeReference(scope, null, "", "");
                        scope.Session.Lexer.MarkEnd(expression.Position);
                        if (((LocalVariableExpression)expression).Type == null) {
                            return ResolveResult.Failed;
                        }
                    }
                    else {
                        // Without a type, the result type is taken from the body further down.
                        expression = null;
                    }
                    // A type with no parenthesis after it is returned as the node holding just
                    // that type; with neither a type nor a parenthesis, expression is null and
                    // Resolved is still returned.
                    if (scope.Session.Lexer.Token != TokenKind.OpenParen) {
                        return ResolveResult.Resolved;
                    }
                    scope.Session.Lexer.Next();
                }
            }
            else {
                // In built mode anything other than an opening parenthesis is parsed as the result
                // type, without the statement check.
                if (scope.Session.Lexer.Token != TokenKind.OpenParen) {
                    ((LocalVariableExpression)expression).Type = TypeParser.ParseTypeReference(scope, null, "", "");
                    scope.Session.Lexer.MarkEnd(expression.Position);
                    if (((LocalVariableExpression)expression).Type == null) {
                        return ResolveResult.Failed;
                    }
                }
                else {
                    expression = null;
                }
                if (scope.Session.Lexer.Token != TokenKind.OpenParen) {
                    return ResolveResult.Resolved;
                }
                scope.Session.Lexer.Next();
            }
        }
        // Both helper types must be present. Statement bodies and untyped results use
        // FActionDelegateTypeDef; bodies with a known result type use FFuncGenDelegateTypeDef.
        if (scope.Host.FFuncGenDelegateTypeDef == null || scope.Host.FActionDelegateTypeDef == null) {
            scope.Host.ReportError(scope.Session, OpCode.EcRequiredTypeNotFound, "System.Func<TResult>/System.Action");
            return ResolveResult.Failed;
        }
        // ParseBlockBody wraps a statement body in its own block; otherwise one full expression is
        // read.
        ExpressionNode body = isStatement ? ParseBlockBody(scope) : ExpressionParser.ParseFullExpression(scope);
        if (body == null) {
            return ResolveResult.Failed;
        }
        if (!scope.Session.isBuilt) {
            // Example: with a declared result type T, the FutureType is Func-based with result T.
            // Without one, the host's type for the body is used, and a null type there gives the
            // Action-based type, as a statement body always does.
            TypeReference resultType = (expression is LocalVariableExpression) ? ((LocalVariableExpression)expression).Type : scope.Host.GetArgumentType(scope.CurrentMember, body);
            FutureType futureType;
            if (resultType == null || isStatement) {
                futureType = new FutureType(scope.Host, scope.Host.FActionDelegateTypeDef, null);
            }
            else {
                futureType = new FutureType(scope.Host, scope.Host.FFuncGenDelegateTypeDef, resultType);
            }
            if (isStatement) {
                expression = body;
            }
            else {
                // An expression body is resolved against the FutureType, while a statement body is
                // already the call built by ParseBlockBody.
                expression = ExpressionResolver.ResolveExpression(scope.Host, scope, body, futureType);
            }
            if (expression == null) {
                return ResolveResult.Failed;
            }
            // The final value carries the async flag and the FutureType.
            expression = ValueResolver.CreateProcCallValue(scope.Host, scope, expression, futureType, isAsync, true);
        }
        else {
            // Built mode keeps the body unresolved in a ClosureExpression positioned at the body,
            // with the declared type when one was written.
            scope.Host.MainFile = body.Position;
            ClosureExpression closure = new ClosureExpression(body);
            closure.IsAsync = isAsync;
            closure.Position.Assign(body);
            if (expression is LocalVariableExpression) {
                closure.DeclaredType = ((LocalVariableExpression)expression).Type;
            }
            expression = closure;
        }
        // Only the future form opened a parenthesis, so only it must close one before Resolved is
        // returned.
        if (expectCloseParen) {
            if (!scope.Host.CheckUnitFeature(scope.Session, TokenKind.CloseParen, OpCode.CloseRoundExpected)) {
                return ResolveResult.Failed;
            }
            scope.Session.Lexer.Next();
        }
        return ResolveResult.Resolved;
    }

    /// <summary>
    /// Parses a method, function or procedure block used as a value, producing a TypeSymbol whose
    /// members are its parameters and whose Origin is the parsed block. The keyword picks the mode
    /// value passed to ParseParameterList: 4 for function, 3 for procedure and 5 otherwise.
    /// </summary>
    internal static ResolveResult ParseBlockExpression(ScopeContext scope, ref ExpressionNode expression) {
        TypeSymbol block = new TypeSymbol(false, false, false);
        scope.Session.Lexer.MarkStart(block.Position);
        int parameterMode;
        switch (scope.Session.Lexer.Token) {
        case TokenKind.Function:
            parameterMode = 4;
            break;
        case TokenKind.Procedure:
            parameterMode = 3;
            break;
        default:
            parameterMode = 5;
            break;
        }
        scope.Session.Lexer.Next();
        // begin directly after the keyword means no parameter list; the block is then marked with
        // IsAbstract.
        if (scope.Session.Lexer.Token == TokenKind.Begin) {
            block.IsAbstract = true;
        }
        else {
            bool hasError = false;
            // Either a false return or a set hasError fails the block.
            if (!DeclarationParser.ParseParameterList(scope, ref hasError, block.MemberList, parameterMode) || hasError) {
                return ResolveResult.Failed;
            }
            if (scope.Session.Lexer.Token != TokenKind.Begin) {
                scope.Host.ReportError(scope.Session, OpCode.BeginExpected, "");
                return ResolveResult.Failed;
            }
        }
        // The body is parsed in a derived scope whose RuleSet is this block, so
        // ResolveScopedVariable finds its parameters by name inside the body.
        ScopeContext inner = scope.Derive();
        inner.Kind = ContextKind.AnonymousMethod;
        inner.RuleSet = block;
        block.Origin = InitializerBuilder.ParseBlock(null, inner);
        if (block.Origin == null) {
            return ResolveResult.Failed;
        }
        // Consumes the token ParseBlock leaves current at the end of the block.
        scope.Session.Lexer.Next();
        expression = block;
        return ResolveResult.Resolved;
    }

    /// <summary>
    /// Looks the identifier up among the members of each RuleSet block from the innermost scope
    /// outward, and within one block from its last member to its first, so the nearest and latest
    /// declaration wins. A match compares the name hash first and then the upper-case name held in
    /// ResolvedFileName, and yields a ConstantNode naming the block and the member's index.
    /// </summary>
    internal static ResolveResult ResolveScopedVariable(ScopeContext scope, ref ExpressionNode expression) {
        int hash = Helpers.GetStringHash(scope.Session.Lexer.UpperText);
        for (ScopeContext level = scope; level != null; level = level.Parent) {
            TypeSymbol block = level.RuleSet;
            if (block != null) {
                for (int i = block.MemberList.Count - 1; i >= 0; i--) {
                    SymbolDefinition symbol = block.MemberList[i];
                    if (symbol.NameHash == hash && symbol.ResolvedFileName == level.Session.Lexer.UpperText) {
                        if (level.Host.ShowWarnings) {
                            level.Host.CheckFileNameCase(level.Session, level.Session.Lexer.Text, symbol);
                        }
                        ConstantNode node = new ConstantNode(block, i);
                        level.Session.Lexer.MarkStart(node.Position);
                        expression = node;
                        level.Session.Lexer.Next();
                        return ResolveResult.Resolved;
                    }
                }
            }
        }
        return ResolveResult.NotFound;
    }

    /// <summary>
    /// Handles a bracket after a value whose type is neither a pointer nor an array, by using the
    /// type's default indexed property. A type reference in front means a static default property
    /// of that type; a dynamic value goes to ResolveDynamicMember, which parses the bracket itself.
    /// </summary>
    internal static ResolveResult ResolveDefaultProperty(ScopeContext scope, ref ExpressionNode expression) {
        if (!CallBinder.EnsureResolved(scope.Host, scope, expression)) {
            return ResolveResult.Failed;
        }
        TypeReference type = scope.Host.GetArgumentType(scope.CurrentMember, expression);
        bool isStatic;
        if (expression.ValueKind == ValueKind.TypeReference) {
            isStatic = true;
            type = ((LocalVariableExpression)expression).Type;
        }
        else {
            isStatic = false;
        }
        // Without a type, the bracket is left for the rules after this one.
        if (type == null) {
            return ResolveResult.NotFound;
        }
        if (type.IsDynamic && !isStatic) {
            switch (ResolveDynamicMember(scope, type, ref expression)) {
            case ResolveResult.Failed:
                return ResolveResult.Failed;
            case ResolveResult.NotFound:
                scope.Host.ReportError(scope.Session, OpCode.EcNoDefaultProperty, "");
                return ResolveResult.Failed;
            default:
                return ResolveResult.Resolved;
            }
        }
        // An array without a default property returns NotFound; any other type without one is an
        // error.
        if (type.GetDefaultPropertyName() == null) {
            if (type.IsArray) {
                return ResolveResult.NotFound;
            }
            scope.Host.ReportError(scope.Session, OpCode.EcNoDefaultProperty, "");
            return ResolveResult.Failed;
        }
        // The default property is found through the fixed name "\0Default" and its upper form
        // rather than through source text.
        switch (MemberResolver2.FindMemberInHierarchy(scope, isStatic, "\0Default", "\0DEFAULT", type, ref expression)) {
        case ResolveResult.Failed:
            return ResolveResult.Failed;
        case ResolveResult.NotFound:
            scope.Host.ReportError(scope.Session, OpCode.EcNoDefaultProperty, "");
            return ResolveResult.Failed;
        default:
            return ResolveResult.Resolved;
        }
    }

    /// <summary>
    /// Turns a value followed by parenthesised arguments into a call of the value's Invoke method.
    /// The value must have a delegate type: any other known type is a fatal error, and an unknown
    /// type returns NotFound.
    /// </summary>
    internal static ResolveResult ResolveDelegateInvoke(ScopeContext scope, ref ExpressionNode expression) {
        if (!CallBinder.EnsureResolved(scope.Host, scope, expression)) {
            return ResolveResult.Failed;
        }
        TypeReference type = scope.Host.GetArgumentType(scope.CurrentMember, expression);
        if (type == null) {
            return ResolveResult.NotFound;
        }
        if (!type.IsDelegate) {
            scope.Host.ReportError(scope.Session, OpCode.EcDelegateTypeExpected, Helpers.GetDisplayTypeName(type));
            scope.Host.HasFatalError = true;
            return ResolveResult.Failed;
        }
        CallNode call = new CallNode();
        call.UpperName = "INVOKE";
        call.Name = "Invoke";
        call.Position.Assign(expression.Position);
        call.SelfExpression = expression;
        // false selects the parenthesised list that is current here; ParseArrayIndex passes true
        // at a bracket.
        if (!ExpressionParser.ParseDelimitedExpressionList(scope, false, call.Arguments)) {
            return ResolveResult.Failed;
        }
        expression = call;
        return ResolveResult.Resolved;
    }

	/// <summary>
	/// Handles a type reference followed by a parenthesised operand. An inline array operand
	/// becomes a typed array literal; any other operand becomes a type cast resolved by
	/// ValueResolver.ResolveTypeCast.
	/// </summary>
	internal static ResolveResult ParseArrayCreation(ScopeContext scope, ref ExpressionNode expression) {
		TypeReference type = ((LocalVariableExpression)expression).Type;
		if (type == null) {
			return ResolveResult.NotFound;
		}
		// A cast to an unmanaged pointer outside an unsafe method is reported as fatal, yet the
		// operand is still parsed.
		if (type.IsUnmanagedPtr && scope.CurrentMember != null && !((MethodDefinition)scope.CurrentMember).IsUnsafe) {
			scope.Host.ReportError(scope.Session, OpCode.UnsafeCodeNotAllowed, "");
			scope.Host.HasFatalError = true;
		}
		scope.Session.Lexer.Next();
		ExpressionNode operand = ExpressionParser.ParseFullExpression(scope);
		if (operand == null) {
			return ResolveResult.Failed;
		}
		if (scope.Session.Lexer.Token != TokenKind.CloseParen) {
			scope.Host.ReportError(scope.Session, OpCode.CloseRoundExpected, "");
			return ResolveResult.Failed;
		}
		scope.Session.Lexer.Next();
		if (operand.ValueKind == ValueKind.InlineArray) {
			// Set types skip the checks below. Other targets must be one-dimensional arrays whose
			// element type accepts every element; a two-dimensional array target, for instance,
			// fails with a type mismatch.
			if (type.IsSet <= 0) {
				if (!type.IsArray) {
					scope.Host.AddDiagnostic(scope.Session, OpCode.GenTypeMismatchAssign, BranoMex.Prirara.Compiler.Properties.Resources.COOpenArrayNonArrayType);
					return ResolveResult.Failed;
				}
				if (type.ArrayDim != 1) {
					scope.Host.AddDiagnostic(scope.Session, OpCode.GenTypeMismatch, "");
					return ResolveResult.Failed;
				}
				if (!scope.Host.CanPassArguments(scope.CurrentMember, (ArrayExpression)operand, type, null)) {
					scope.Host.AddDiagnostic(scope.Session, OpCode.GenTypeMismatch, "");
					return ResolveResult.Failed;
				}
			}
			((ArrayExpression)operand).DeclaredType = type;
			expression = operand;
		}
		else {
			expression = new UnaryNode();
			scope.Session.Lexer.MarkStart(expression.Position);
			((UnaryNode)expression).Type = type;
			((UnaryNode)expression).Operator = UnaryOperator.TypeCast;
			((UnaryNode)expression).Operand = operand;
			ValueResolver.ResolveTypeCast(scope.Host, scope, ref expression);
		}
		return ResolveResult.Resolved;
	}

	/// <summary>
	/// In built mode only, parses a type that starts with a caret, a future or nullable token, or
	/// an array, packed, sequence or set keyword in its type-constructor form. The type followed by
	/// a parenthesised list becomes a cast of the single argument; on its own it becomes a type
	/// reference node.
	/// </summary>
	internal static ResolveResult ParseConstructorCall(ScopeContext scope, ref ExpressionNode expression) {
		if (!scope.Session.isBuilt || expression != null
			|| (scope.Session.Lexer.CurrentKeyword != TokenKind.Array || !scope.Session.Lexer.PeekTokenIn(TokenKind.Of, TokenKind.OpenBracket))
			&& (scope.Session.Lexer.CurrentKeyword != TokenKind.Packed || scope.Session.Lexer.PeekToken() != TokenKind.Set)
			&& scope.Session.Lexer.Token != TokenKind.Caret
			&& (scope.Session.Lexer.CurrentKeyword != TokenKind.Sequence || !scope.Session.Lexer.PeekTokenIn(TokenKind.Set, TokenKind.Of))
			&& (scope.Session.Lexer.CurrentKeyword != TokenKind.Set || scope.Session.Lexer.PeekToken() != TokenKind.Of)
			&& scope.Session.Lexer.Token != TokenKind.Future && scope.Session.Lexer.Token != TokenKind.Nullable) {
			return ResolveResult.NotFound;
		}
		SourcePosition position = new SourcePosition();
		scope.Session.Lexer.MarkStart(position);
		TypeReference type = TypeParser.ParseTypeReference(scope, null, "", "");
		if (type == null) {
			// A type that fails to parse gives NotFound rather than Failed.
			return ResolveResult.NotFound;
		}
		if (scope.Session.Lexer.Token == TokenKind.OpenParen) {
			ArgumentList arguments = new ArgumentList();
			if (!ExpressionParser.ParseDelimitedExpressionList(scope, false, arguments)) {
				return ResolveResult.Failed;
			}
			// A cast takes exactly one argument: none, or two or more, reports the expected count
			// 1 and stops as fatal.
			if (arguments.Count != 1) {
				scope.Host.ReportError(scope.Session, OpCode.InvalidNumberOfParameters, "1");
				scope.Host.HasFatalError = true;
				return ResolveResult.Failed;
			}
			UnaryNode cast = new UnaryNode();
			cast.Type = type;
			cast.Operator = UnaryOperator.TypeCast;
			cast.Position.Assign(position);
			cast.Operand = arguments[0].Value;
			expression = cast;
			ValueResolver.ResolveTypeCast(scope.Host, scope, ref expression);
		}
		else {
			expression = new LocalVariableExpression(position, type);
		}
		return ResolveResult.Resolved;
	}

	/// <summary>
	/// Builds unresolved member names in built mode. A colon after a value wraps the value in an
	/// AssignmentTarget before the name, and a dot is only consumed. With neither token, a value
	/// means there is nothing to extend, while no value means this name starts the chain. The name
	/// takes Text and Format from the lexer, or "." for the constructor keyword.
	/// </summary>
	internal static ResolveResult ParseQualifiedName(ScopeContext scope, ref ExpressionNode expression) {
		AssignmentTarget target;
		if (scope.Session.Lexer.Token == TokenKind.Colon) {
			if (expression == null) {
				return ResolveResult.NotFound;
			}
			target = new AssignmentTarget(expression);
			scope.Session.Lexer.MarkStart(target.Position);
			expression = target;
			scope.Session.Lexer.Next();
		}
		else if (scope.Session.Lexer.Token == TokenKind.Dot) {
			if (expression == null) {
				return ResolveResult.NotFound;
			}
			scope.Session.Lexer.Next();
		}
		else if (expression != null) {
			return ResolveResult.NotFound;
		}
		Prirara.Compiler.StringExpression member = new Prirara.Compiler.StringExpression();
		scope.Session.Lexer.MarkStart(member.Position);
		if (scope.Session.Lexer.Token == TokenKind.Identifier) {
			member.Text = scope.Session.Lexer.Text;
			member.Format = scope.Session.Lexer.UpperText;
		}
		else if (scope.Session.Lexer.Token == TokenKind.Constructor) {
			member.Text = ".";
			member.Format = ".";
		}
		else {
			scope.Host.ReportError(scope.Session, OpCode.IdentifierExpected, "");
			return ResolveResult.Failed;
		}
		scope.Session.Lexer.Next();
		// A TypedExpression receives the new name as NextLink of the last link in its chain;
		// anything else, including no value, becomes the Expression inside the new
		// StringExpression.
		if (expression == null || !(expression is Prirara.Compiler.TypedExpression)) {
			member.Expression = expression;
			expression = member;
		}
		else {
			ExpressionParser.GetLastChainLink((Prirara.Compiler.TypedExpression)expression).NextLink = member;
		}
		return ResolveResult.Resolved;
	}

	/// <summary>
	/// Looks a name up as an instance member of the declaring type's hierarchy, with a
	/// NullExpression receiver, the same node ParseThisReference uses for self in an instance
	/// member. The constructor or inherited token looks for the constructor name "\0Create". If the
	/// hierarchy has no such member, MemberResolver2.ResolveMemberReference is tried with the same
	/// names.
	/// </summary>
	internal static ResolveResult ResolveInheritedConstructor(ScopeContext scope, ref ExpressionNode expression) {
		TypeReference type = scope.CurrentMember.DeclaringType;
		string name;
		string upperName;
		if (scope.Session.Lexer.Token == TokenKind.Constructor || scope.Session.Lexer.Token == TokenKind.Inherited) {
			name = "\0Create";
			upperName = "\0CREATE";
		}
		else {
			upperName = scope.Session.Lexer.UpperText;
			name = scope.Session.Lexer.Text;
		}
		ExpressionNode target = new NullExpression();
		scope.Session.Lexer.MarkStart(target.Position);
		ResolveResult status = MemberResolver2.FindMemberInHierarchy(scope, false, name, upperName, type, ref target);
		if (status == ResolveResult.Resolved) {
			expression = target;
		}
		else if (status == ResolveResult.NotFound) {
			status = MemberResolver2.ResolveMemberReference(scope, name, upperName, ref target);
			if (status == ResolveResult.Resolved) {
				expression = target;
			}
		}
		return status;
	}

    /// <summary>
    /// Looks a name or the constructor up as a static member of the current type, through a type
    /// reference to its SelfType. The type comes from the current member's declaring type, or from
    /// CurrentType when there is no member.
    /// </summary>
    internal static ResolveResult ResolveSelfConstructor(ScopeContext scope, ref ExpressionNode expression) {
        TypeReference type = (scope.CurrentMember == null) ? scope.CurrentType : scope.CurrentMember.DeclaringType;
        if (!CallBinder.EnsureResolved(scope.Host, scope, expression)) {
            return ResolveResult.Failed;
        }
        string name;
        string upperName;
        if (scope.Session.Lexer.Token == TokenKind.Constructor) {
            name = "\0Create";
            upperName = "\0CREATE";
        }
        else {
            name = scope.Session.Lexer.Text;
            upperName = scope.Session.Lexer.UpperText;
        }
        ExpressionNode target = new LocalVariableExpression();
        ((LocalVariableExpression)target).Type = type.SelfType;
        scope.Session.Lexer.MarkStart(target.Position);
        ResolveResult status = MemberResolver2.FindMemberInHierarchy(scope, true, name, upperName, type, ref target);
        if (status == ResolveResult.Resolved) {
            expression = target;
        }
        return status;
    }

    /// <summary>
    /// Resolves an identifier as a static member of a global class. The class from
    /// GetOrCreateGlobalClass is tried first, or a class named __Global under the session's title
    /// when that gives null; then the __GLOBAL class of each name in Session.nameList, in order.
    /// The first Resolved or Failed result wins.
    /// </summary>
    internal static ResolveResult ResolveGlobalMember(ScopeContext scope, ref ExpressionNode expression) {
        TypeReference globalType = TypeResolver.GetOrCreateGlobalClass(scope, false);
        string name = scope.Session.Lexer.Text;
        string upperName = scope.Session.Lexer.UpperText;
        ExpressionNode target = new LocalVariableExpression();
        scope.Session.Lexer.MarkStart(target.Position);
        if (globalType == null) {
            // An empty title looks up the bare __Global; otherwise the title is prefixed to the
            // name and the label to its upper form.
            globalType = ((scope.Session.title.Length == 0) ? TypeResolver.LookupTypeInContext(scope, "__Global", "__GLOBAL", null) : TypeResolver.LookupTypeInContext(scope, scope.Session.title + ".__Global", scope.Session.label + ".__GLOBAL", null));
        }
        if (globalType != null) {
            ((LocalVariableExpression)target).Type = globalType;
            ResolveResult status = MemberResolver2.FindMemberInHierarchy(scope, true, name, upperName, globalType, ref target);
            if (status == ResolveResult.Resolved) {
                expression = target;
                return status;
            }
            if (status != ResolveResult.NotFound) {
                return status;
            }
        }
        // Example: with nameList holding X and Y, X.__GLOBAL is searched before Y.__GLOBAL, and a
        // name missing from both gives NotFound. The same target node is retyped for each class.
        for (int count = scope.Session.nameList.Count, i = 0; i < count; i++) {
            globalType = TypeResolver.LookupTypeInContext(scope, null, scope.Session.nameList[i] + ".__GLOBAL", null);
            if (globalType == null) {
                continue;
            }
            ((LocalVariableExpression)target).Type = globalType;
            ResolveResult status = MemberResolver2.FindMemberInHierarchy(scope, true, name, upperName, globalType, ref target);
            if (status == ResolveResult.Resolved) {
                expression = target;
                return status;
            }
            if (status != ResolveResult.NotFound) {
                return status;
            }
        }
        return ResolveResult.NotFound;
    }

    /// <summary>
    /// Consumes the soft new token and lets ExpressionParser.ParseNewExpression read the rest; a
    /// null result fails.
    /// </summary>
    internal static ResolveResult ParseCurrentTypeReference(ScopeContext scope, ref ExpressionNode expression) {
        scope.Session.Lexer.Next();
        expression = ExpressionParser.ParseNewExpression(scope);
        if (expression == null) {
            return ResolveResult.Failed;
        }
        return ResolveResult.Resolved;
    }

    /// <summary>
    /// Finds the identifier among the current member's parameters by upper-case name, first match
    /// first, and yields an ArgumentLoad of that parameter's index.
    /// </summary>
    internal static ResolveResult ResolveParameter(ScopeContext scope, ref ExpressionNode expression) {
        string upperName = scope.Session.Lexer.UpperText;
        for (int i = 0; i < scope.CurrentMember.Parameters.Count; i++) {
            SymbolDefinition parameter = scope.CurrentMember.Parameters[i];
            if (parameter.ResolvedFileName != upperName) {
                continue;
            }
            if (scope.Host.ShowWarnings) {
                scope.Host.CheckFileNameCase(scope.Session, scope.Session.Lexer.Text, parameter);
            }
            expression = new ArgumentLoad();
            scope.Session.Lexer.MarkStart(expression.Position);
            ((ArgumentLoad)expression).Index = i;
            scope.Session.Lexer.Next();
            return ResolveResult.Resolved;
        }
        return ResolveResult.NotFound;
    }

    /// <summary>
    /// Resolves self. In a field initializer or an instance member it is the method Context's
    /// SelfExpression when there is one, or else a NullExpression for the implicit instance; in a
    /// static member it is a type reference to the declaring type, so members after it are looked
    /// up as static.
    /// </summary>
    internal static ResolveResult ParseThisReference(ScopeContext scope, ref ExpressionNode expression) {
        scope.Session.Lexer.Next();
        if (scope.Kind == ContextKind.FieldInitializer || !scope.CurrentMember.IsStatic) {
            if (scope != null && scope.CurrentMember is MethodDefinition && ((MethodDefinition)scope.CurrentMember).Context != null && ((MethodDefinition)scope.CurrentMember).Context.SelfExpression != null) {
                expression = ((MethodDefinition)scope.CurrentMember).Context.SelfExpression;
            }
            else {
                expression = new NullExpression();
            }
        }
        else {
            expression = new LocalVariableExpression();
            ((LocalVariableExpression)expression).Type = scope.CurrentMember.DeclaringType;
        }
        scope.Session.Lexer.MarkStart(expression.Position);
        return ResolveResult.Resolved;
    }

    /// <summary>
    /// Resolves result. Inside a closure RuleSet it becomes a ConstantNode with index -1 on that
    /// block, whereas ResolveScopedVariable uses a member's index. Otherwise the current member
    /// must be a method; it is marked with UsesResult and the value is a DefaultValueNode.
    /// </summary>
    internal static ResolveResult ParseThisCapture(ScopeContext scope, ref ExpressionNode expression) {
        if (scope.RuleSet != null && scope.RuleSet.ValueKind == ValueKind.Closure) {
            expression = new ConstantNode(scope.RuleSet, -1);
            scope.Session.Lexer.MarkStart(expression.Position);
            scope.Session.Lexer.Next();
            return ResolveResult.Resolved;
        }
        if (!(scope.CurrentMember is MethodDefinition)) {
            scope.Host.ReportError(scope.Session, OpCode.MethodDoesNotHaveAResult, "");
            return ResolveResult.Failed;
        }
        ((MethodDefinition)scope.CurrentMember).UsesResult = true;
        expression = new DefaultValueNode();
        scope.Session.Lexer.MarkStart(expression.Position);
        scope.Session.Lexer.Next();
        return ResolveResult.Resolved;
    }

    /// <summary>
    /// Recognises a lambda: an arrow alone, one identifier then an arrow, or a parenthesised list
    /// of identifiers, possibly empty, then an arrow. The lexer state is saved before looking ahead
    /// and restored whenever the shape does not match, returning NotFound. The parameter names
    /// collect in PendingNames as text and upper-case pairs; the body, a begin block or one
    /// expression, is then parsed with isBuilt set.
    /// </summary>
    internal static ResolveResult ParseRecordInitializer(ScopeContext scope, ref ExpressionNode expression) {
        if (scope.Session.Lexer.Token == TokenKind.Arrow) {
            PendingNames.Clear();
        }
        else if (scope.Session.Lexer.Token == TokenKind.Identifier) {
            scope.Session.Lexer.SaveState();
            PendingNames.Clear();
            PendingNames.Add(scope.Session.Lexer.Text);
            PendingNames.Add(scope.Session.Lexer.UpperText);
            scope.Session.Lexer.Next();
            if (scope.Session.Lexer.Token != TokenKind.Arrow) {
                scope.Session.Lexer.RestoreState();
                return ResolveResult.NotFound;
            }
        }
        else if (scope.Session.Lexer.Token == TokenKind.OpenParen) {
            scope.Session.Lexer.SaveState();
            scope.Session.Lexer.Next();
            PendingNames.Clear();
            if (scope.Session.Lexer.Token == TokenKind.CloseParen) {
                scope.Session.Lexer.Next();
            }
            else {
                while (true) {
                    if (scope.Session.Lexer.Token != TokenKind.Identifier) {
                        scope.Session.Lexer.RestoreState();
                        return ResolveResult.NotFound;
                    }
                    PendingNames.Add(scope.Session.Lexer.Text);
                    PendingNames.Add(scope.Session.Lexer.UpperText);
                    scope.Session.Lexer.Next();
                    if (scope.Session.Lexer.Token == TokenKind.CloseParen) {
                        scope.Session.Lexer.Next();
                        break;
                    }
                    if (scope.Session.Lexer.Token != TokenKind.Comma) {
                        scope.Session.Lexer.RestoreState();
                        return ResolveResult.NotFound;
                    }
                    scope.Session.Lexer.Next();
                }
            }
            if (scope.Session.Lexer.Token != TokenKind.Arrow) {
                scope.Session.Lexer.RestoreState();
                return ResolveResult.NotFound;
            }
        }
        else {
            return ResolveResult.NotFound;
        }
        scope.Session.Lexer.Next();
        TypeSymbol block = new TypeSymbol(false, true, true);
        block.IsPublic = true;
        bool wasBuilt = scope.Session.isBuilt;
        // The body is parsed in built mode because the parameters have no types yet. The previous
        // mode is restored once the body is parsed, also when it fails to parse.
        scope.Session.isBuilt = true;
        scope.Session.Lexer.MarkStart(block.Position);
        // Example: a parenthesised a and b leave PendingNames as a, its upper form, b, its upper
        // form, which adds two untyped positional parameters. The names are copied into the block
        // before the body is parsed, so a lambda nested in the body can clear and refill the list
        // without touching this block.
        for (int i = 0; i < PendingNames.Count; i += 2) {
            scope.Session.Lexer.MarkStart(block.MemberList.AddParameter(PendingNames[i], PendingNames[i + 1], (TypeReference)null, ParameterMode.Positional));
        }
        // A begin block is parsed in a derived anonymous-method scope; any other body is one
        // expression kept in a ReferenceTemp as the block's Origin.
        if (scope.Session.Lexer.Token == TokenKind.Begin) {
            ScopeContext inner = scope.Derive();
            inner.Kind = ContextKind.AnonymousMethod;
            // Its RuleSet is this block, as an anonymous method's is: its parameters and result
            // are the block's own.
            inner.RuleSet = block;
            block.Origin = InitializerBuilder.ParseBlock(null, inner);
            if (block.Origin == null) {
                scope.Session.isBuilt = wasBuilt;
                return ResolveResult.Failed;
            }
            scope.Session.Lexer.Next();
            block.Position.AssignEnd(block.Origin);
        }
        else {
            ExpressionNode body = ExpressionParser.ParseFullExpression(scope);
            block.Origin = new ReferenceTemp((ElementBase2)null, body);
            block.Origin.Position.Assign(body);
            block.Position.AssignEnd(body);
            if (body == null) {
                scope.Session.isBuilt = wasBuilt;
                return ResolveResult.Failed;
            }
        }
        scope.Session.isBuilt = wasBuilt;
        expression = block;
        return ResolveResult.Resolved;
    }

    /// <summary>
    /// Resolves locals and constants. Locals are searched only in the current method and give a
    /// ConstantHandle with the local's index, marking the local as used; constants are searched in
    /// the current method and then in each enclosing method in turn.
    /// </summary>
    internal static ResolveResult ResolveField(ScopeContext scope, ref ExpressionNode expression) {
        string upperName = scope.Session.Lexer.UpperText;
        int hash = Helpers.GetStringHash(upperName);
        MethodDefinition method = scope.CurrentMember as MethodDefinition;
        if (method == null) {
            return ResolveResult.NotFound;
        }
        for (int i = 0; i < method.LocalVariables.Count; i++) {
            AttributeSpec local = method.LocalVariables[i];
            if (local.NameHash == hash && local.UpperName == upperName) {
                expression = new ConstantHandle();
                scope.Session.Lexer.MarkStart(expression.Position);
                // The text is read here because Next moves the lexer past the name before the case
                // check.
                string name = scope.Session.Lexer.Text;
                ((ConstantHandle)expression).LocalIndex = i;
                scope.Session.Lexer.Next();
                if (scope.Host.ShowWarnings) {
                    scope.Host.CheckFileNameCase(scope.Session, name, local);
                }
                local.MarkUsed();
                return ResolveResult.Resolved;
            }
        }
        for (; method != null; method = method.ParentMethod) {
            for (int i = 0; i < method.Constants.Count; i++) {
                EntryView entry = method.Constants[i];
                if (entry.NameHash == hash && entry.UpperName == upperName) {
                    if (scope.Host.ShowWarnings) {
                        scope.Host.CheckFileNameCase(scope.Session, scope.Session.Lexer.Text, entry);
                    }
                    // A constant still holding its value as written is evaluated first, as a type's is.
                    if (entry.Attributes != null) {
                        MemberBuilder.ResolveVariableType(scope.Host, scope, method.DeclaringClass, entry, method);
                    }
                    // An inline array constant is read through its field, typed by the field's
                    // Sig; any other constant becomes a ConstantValueNode holding a copy of the
                    // value in Children.
                    if (entry.Attributes != null && entry.Attributes.ValueKind == ValueKind.InlineArray) {
                        expression = new FieldAccessExpression();
                        scope.Session.Lexer.MarkStart(expression.Position);
                        ((FieldAccessExpression)expression).Field = entry.Parent;
                        ((FieldAccessExpression)expression).DeclaredType = entry.Parent.Sig;
                    }
                    else {
                        expression = new ConstantValueNode();
                        scope.Session.Lexer.MarkStart(expression.Position);
                        ((ConstantValueNode)expression).Value = new ConstantValue(entry.Children.Type);
                        ((ConstantValueNode)expression).Value.CopyFrom(entry.Children);
                    }
                    scope.Session.Lexer.Next();
                    return ResolveResult.Resolved;
                }
            }
        }
        return ResolveResult.NotFound;
    }

    /// <summary>
    /// Resolves a name from inside a nested method as a local, then as a parameter, of the
    /// enclosing method. ExpandReference makes the enclosing method's variable reachable from the
    /// current method, and a null from it reports VariableExpected. When the name is in neither,
    /// the search recurses one method further out through a derived scope and expands the result
    /// once more here; past the outermost method it returns NotFound.
    /// </summary>
    internal static ResolveResult ResolveBaseMember(ScopeContext scope, ref ExpressionNode expression) {
        string upperName = scope.Session.Lexer.UpperText;
        int hash = Helpers.GetStringHash(upperName);
        MethodDefinition parent = (scope.CurrentMember as MethodDefinition).ParentMethod;

        for (int i = 0; i < parent.LocalVariables.Count; i++) {
            AttributeSpec local = parent.LocalVariables[i];
            if (local.NameHash == hash && local.UpperName == upperName) {
                if (scope.Host.ShowWarnings) {
                    scope.Host.CheckFileNameCase(scope.Session, scope.Session.Lexer.Text, local);
                }
                local.MarkUsed();
                ExpressionNode reference = new ConstantHandle();
                scope.Session.Lexer.MarkStart(reference.Position);
                ((ConstantHandle)reference).LocalIndex = i;
                scope.Session.Lexer.Next();
                expression = scope.Host.ExpandReference(scope.CurrentMember as MethodDefinition, parent, reference, false);
                if (expression == null) {
                    scope.Host.ReportError(scope.Session, OpCode.VariableExpected, "");
                    return ResolveResult.Failed;
                }
                return ResolveResult.Resolved;
            }
        }

        // Parameters come from the parent's Signature and are compared by the upper-case name in
        // ResolvedFileName.
        for (int i = 0; i < parent.Signature.Count; i++) {
            if (parent.Signature[i].ResolvedFileName == upperName) {
                if (scope.Host.ShowWarnings) {
                    scope.Host.CheckFileNameCase(scope.Session, scope.Session.Lexer.Text, parent.Signature[i]);
                }
                ExpressionNode argument = new ArgumentLoad();
                scope.Session.Lexer.MarkStart(argument.Position);
                ((ArgumentLoad)argument).Index = i;
                scope.Session.Lexer.Next();
                expression = scope.Host.ExpandReference((MethodDefinition)scope.CurrentMember, parent, argument, false);
                if (expression == null) {
                    scope.Host.ReportError(scope.Session, OpCode.VariableExpected, "");
                    return ResolveResult.Failed;
                }
                return ResolveResult.Resolved;
            }
        }

        // The derived scope uses the current type and the parent method as display context for the
        // next step outward.
        ScopeContext outer = scope.Derive(scope.CurrentType, (DisplayContext)parent);
        if (parent.ParentMethod != null) {
            ResolveResult status = ResolveBaseMember(outer, ref expression);
            if (status == ResolveResult.Resolved) {
                expression = scope.Host.ExpandReference((MethodDefinition)scope.CurrentMember, parent, expression, false);
            }
            return status;
        }
        return ResolveResult.NotFound;
    }

	/// <summary>
	/// Calls a nested method by name. Starting at the current method and walking outward, it scans
	/// the owner class's methods from last to first for one whose ParentMethod is the method at
	/// that level, so a method's own nested methods hide those of enclosing ones. The call reads
	/// generic arguments when the candidate is generic and a less-than follows, then its argument
	/// list, and goes through overload resolution with this one candidate.
	/// </summary>
	internal static ResolveResult ResolveMethodCall(ScopeContext scope, ref ExpressionNode expression) {
		string upperName = scope.Session.Lexer.UpperText;
		int hash = Helpers.GetStringHash(upperName);
		MethodDefinition method = scope.CurrentMember as MethodDefinition;
		if (method == null || (method.ParentMethod == null && !method.HasNestedMethods)) {
			return ResolveResult.NotFound;
		}
		while (method != null) {
			for (int i = method.OwnerClass.MethodCount - 1; i >= 0; i--) {
				MethodDefinition candidate = method.OwnerClass.GetMethod(i);
				if (!ReferenceEquals(candidate.ParentMethod, method) || candidate.NameHash != hash || candidate.UpperName != upperName) {
					continue;
				}
				if (scope.Host.ShowWarnings) {
					scope.Host.CheckFileNameCase(scope.Session, scope.Session.Lexer.Text, candidate);
				}
				CallNode call = new CallNode();
				scope.Session.Lexer.MarkStart(call.Position);
				// An instance nested method gets a NullExpression as its receiver.
				if (!candidate.IsStatic) {
					call.SelfExpression = new NullExpression();
					scope.Session.Lexer.MarkStart(call.SelfExpression.Position);
				}
				call.TargetType = method.OwnerClass.SelfType;
				scope.Session.Lexer.Next();
				if (scope.Session.Lexer.Token == TokenKind.LessThan && candidate.GenericParameterCount > 0) {
					call.Arguments.GenericArguments = ParseHelpers.ParseTypeNameList(scope);
					if (call.Arguments.GenericArguments == null) {
						return ResolveResult.Failed;
					}
				}
				if (!ExpressionParser.ParseDelimitedExpressionList(scope, false, call.Arguments)) {
					return ResolveResult.Failed;
				}
				call.Method = candidate;
				CandidateList candidates = new CandidateList();
				candidates.Add(candidate);
				scope.Host.ResolveOverloads(scope.Session, call.Name, scope, candidates, call.Arguments);
				if (candidates.Count != 1) {
					return ResolveResult.Failed;
				}
				ValidatorBase.ApplyArgumentConversions(scope.Host, scope, scope.CurrentType, call.Arguments.GenericArguments, call);
				call.ResultType = scope.Host.InstantiateResultType(scope.CurrentType, call.Arguments.GenericArguments, candidate.Signature.ResultType);
				call.TargetType = scope.CurrentType;
				// Each resolved call is recorded in the candidate's References, created on first
				// use, with the calling method as Owner.
				ResolvedReference reference = new ResolvedReference();
				reference.Owner = (MethodDefinition)scope.CurrentMember;
				reference.Declaration = call;
				if (candidate.References == null) {
					candidate.References = new List<ResolvedReference>();
				}
				candidate.References.Add(reference);
				expression = call;
				// Inside a closure RuleSet the call is reported as an error after it has been
				// built and recorded.
				if (scope.RuleSet != null) {
					scope.Host.ReportError(scope.Session, OpCode.EcNestedMethodInClosure, "");
					return ResolveResult.Failed;
				}
				return ResolveResult.Resolved;
			}
			method = method.ParentMethod;
		}
		return ResolveResult.NotFound;
	}

	/// <summary>
	/// Indexes a value of array type, building an ArgumentsNode from the bracketed list; a
	/// non-array type returns NotFound so the default indexer can be tried.
	/// </summary>
	internal static ResolveResult ParseArrayIndex(ScopeContext scope, ref ExpressionNode expression) {
		if (!CallBinder.EnsureResolved(scope.Host, scope, expression)) {
			return ResolveResult.Failed;
		}
		TypeReference type = scope.Host.GetArgumentType(scope.CurrentMember, expression);
		if (type == null) {
			return ResolveResult.NotFound;
		}
		if (!type.IsArray) {
			return ResolveResult.NotFound;
		}
		// A BoundedArray indexed through something RequiresValidation rejects is a fatal
		// VariableExpected, and an array-like type outside unsafe code is fatal too; parsing
		// continues after both.
		if (type is BoundedArray && !scope.Host.RequiresValidation(scope.CurrentMember as MethodDefinition, expression, true)) {
			scope.Host.ReportError(scope.Session, OpCode.VariableExpected, "");
			scope.Host.HasFatalError = true;
		}
		if (scope.Host.IsArrayLike(type) && !scope.CurrentMember.IsUnsafe) {
			scope.Host.ReportError(scope.Session, OpCode.UnsafeCodeNotAllowed, "");
			scope.Host.HasFatalError = true;
		}
		ArgumentsNode indexer = new ArgumentsNode();
		scope.Session.Lexer.MarkStart(indexer.Position);
		indexer.Target = expression;
		expression = indexer;
		ArgumentList arguments = new ArgumentList();
		if (!ExpressionParser.ParseDelimitedExpressionList(scope, true, arguments)) {
			return ResolveResult.Failed;
		}
		for (int i = 0; i < arguments.Count; i++) {
			ExpressionNode index = arguments[i].Value;
			if (!ValueResolver.ResolveValueRef(scope.Host, scope, ref index)) {
				return ResolveResult.Failed;
			}
			indexer.Add(index);
			// The check runs after each index is added. Example: a two-dimensional array given
			// three indices fails when the count reaches 3, reporting 2; fewer indices than
			// ArrayDim pass here.
			if (indexer.Count > type.ArrayDim) {
				scope.Host.AddDiagnostic(indexer.Position, OpCode.EcgWrongNumberOfIndices, type.ArrayDim.ToString(NumberFormatInfo.InvariantInfo));
				return ResolveResult.Failed;
			}
		}
		return ResolveResult.Resolved;
	}

	/// <summary>
	/// Indexes an unmanaged pointer. The bracketed offset must have an integer type; it is
	/// multiplied by a value built for the element type, and the product is typed as a 32-bit
	/// integer and resolved. Any other type returns NotFound so array indexing can be tried. Before
	/// the host is IsCompleted, pointer indexing is reported as fatal, but the node is still built.
	/// </summary>
	internal static ResolveResult ParsePointerDereference(ScopeContext scope, ref ExpressionNode expression) {
		if (!CallBinder.EnsureResolved(scope.Host, scope, expression)) {
			return ResolveResult.Failed;
		}
		TypeReference type = scope.Host.GetArgumentType(scope.CurrentMember, expression);
		if (type == null) {
			return ResolveResult.NotFound;
		}
		if (!type.IsUnmanagedPtr) {
			return ResolveResult.NotFound;
		}
		if (!scope.Host.IsCompleted) {
			scope.Host.HasFatalError = true;
			scope.Host.ReportError(scope.Session, OpCode.EcPointerArithmeticNotAllowed, "");
		}
		// The access node is typed by the pointer's element type and keeps the pointer as its
		// base.
		AssignOpNode access = new AssignOpNode();
		access.DeclaredType = type.SubType;
		scope.Session.Lexer.MarkStart(access.Position);
		access.Pointer = expression;
		expression = access;
		scope.Session.Lexer.Next();
		access.Offset = ExpressionParser.ParseFullExpression(scope);
		if (!CallBinder.EnsureResolved(scope.Host, scope, access.Offset)) {
			return ResolveResult.Failed;
		}
		if (!scope.Host.CheckUnitFeature(scope.Session, TokenKind.CloseBracket, OpCode.EcCloseBracketExpected)) {
			return ResolveResult.Failed;
		}
		scope.Session.Lexer.Next();
		BinaryNode offset = new BinaryNode();
		offset.Position.Assign(access.Position);
		offset.Operator = BinaryOperator.Multiply;
		offset.Left = access.Offset;
		offset.Right = IntrinsicResolver.BuildDefaultValue(scope, type.SubType, scope.Session.Position);
		type = scope.Host.GetArgumentType(scope.CurrentMember, access.Offset);
		// The offset's own type is checked, not the product's; a non-integer type is reported with
		// its name and Integer.
		if (!Helpers.IsIntegerKindCode(type.TypeCode)) {
			scope.Host.AddDiagnostic(scope.Session, OpCode.GenTypeMismatchAssign, scope.Host.GetExpressionTypeName(scope.CurrentMember, access.Offset) + "|Integer");
			return ResolveResult.Failed;
		}
		offset.Type = scope.Host.FInt32TypeDef;
		ExpressionNode resolved = offset;
		if (!ValueResolver.ResolveValueRef(scope.Host, scope, ref resolved)) {
			return ResolveResult.Failed;
		}
		access.Offset = resolved;
		return ResolveResult.Resolved;
	}

	/// <summary>
	/// Handles a caret after a value. It requires an unsafe member and a pointer type, reporting
	/// each lack as fatal while still building the AddressOfExpression around the value and
	/// consuming the caret.
	/// </summary>
	internal static ResolveResult ParseAddressOf(ScopeContext scope, ref ExpressionNode expression) {
		if (!scope.CurrentMember.IsUnsafe) {
			scope.Host.ReportError(scope.Session, OpCode.UnsafeCodeNotAllowed, "");
			scope.Host.HasFatalError = true;
		}
		if (!CallBinder.EnsureResolved(scope.Host, scope, expression)) {
			return ResolveResult.Failed;
		}
		TypeReference type = scope.Host.GetArgumentType(scope.CurrentMember, expression);
		if (!type.IsUnmanagedPtr) {
			scope.Host.ReportError(scope.Session, OpCode.EcPointerTypeExpected, "");
			scope.Host.HasFatalError = true;
		}
		AddressOfExpression dereference = new AddressOfExpression();
		scope.Session.Lexer.MarkStart(dereference.Position);
		scope.Session.Lexer.Next();
		dereference.Operand = expression;
		expression = dereference;
		return ResolveResult.Resolved;
	}

	/// <summary>
	/// Resolves a member after a dot, or after a colon, which marks nil-safe access. On a type
	/// reference it looks up a static member, the constructor included; on a value it first
	/// resolves the value and handles dynamic, nullable and future types before the instance member
	/// lookup.
	/// </summary>
	internal static ResolveResult ParseMemberSelection(ScopeContext scope, ref ExpressionNode expression) {
		bool nilSafe = scope.Session.Lexer.Token == TokenKind.Colon;
		string name;
		string upperName;
		if (expression.ValueKind == ValueKind.TypeReference) {
			TypeReference staticType = ((LocalVariableExpression)expression).Type;
			scope.Session.Lexer.Next();
			if (scope.Session.Lexer.Token != TokenKind.Identifier && scope.Session.Lexer.Token != TokenKind.Constructor) {
				scope.Host.ReportError(scope.Session, OpCode.IdentifierExpected, "");
				return ResolveResult.Failed;
			}
			if (scope.Session.Lexer.Token == TokenKind.Constructor) {
				name = "\0Create";
				upperName = "\0CREATE";
			}
			else {
				name = scope.Session.Lexer.Text;
				upperName = scope.Session.Lexer.UpperText;
			}
			// Static lookup. When nothing is found, CheckMemberNameConflict decides whether the
			// unknown member error is still needed, and Failed is returned either way.
			ResolveResult staticStatus = MemberResolver2.FindMemberInHierarchy(scope, true, name, upperName, staticType, ref expression);
			if (staticStatus == ResolveResult.NotFound) {
				if (!MemberResolver2.CheckMemberNameConflict(scope, name, upperName, staticType, scope.Session)) {
					scope.Host.ReportError(scope.Session, OpCode.EcUnknownMemberInType, Helpers.GetDisplayTypeName(staticType) + "|" + name + "|" + Helpers.GetDisplayTypeName(staticType) + "." + scope.Session.Lexer.Text);
				}
				return ResolveResult.Failed;
			}
			return staticStatus;
		}
		if (!CallBinder.EnsureResolved(scope.Host, scope, expression)) {
			return ResolveResult.Failed;
		}

		TypeReference type = scope.Host.GetArgumentType(scope.CurrentMember, expression);
		if (type != null && type.IsDynamic) {
			// With a dot, ResolveDynamicMember consumes it and the name and never returns
			// NotFound; only a colon on a dynamic value falls through to the nil-safe handling
			// below.
			switch (ResolveDynamicMember(scope, type, ref expression)) {
			case ResolveResult.NotFound:
				break;
			case ResolveResult.Failed:
				return ResolveResult.Failed;
			default:
				return ResolveResult.Resolved;
			}
		}
		scope.Session.Lexer.Next();
		if (scope.Session.Lexer.Token != TokenKind.Identifier) {
			scope.Host.ReportError(scope.Session, OpCode.IdentifierExpected, "");
			return ResolveResult.Failed;
		}
		if (nilSafe && type != null) {
			// A plain value type cannot be nil, so the colon acts as a dot; this also covers
			// generic parameters whose SubType is FValueTypeDef.
			if (type.IsValueType && !type.IsNullable && (type.Kind != TypeKind.GenericParameter || ((GenericParameterSymbol)type).SubType == scope.Host.FValueTypeDef)) {
				nilSafe = false;
			}
			else {
				// Otherwise the value is wrapped in an AssignmentTarget whose ResultType is the
				// value's type, unwrapped once for a nullable; a generic parameter with neither a
				// value-type nor a reference constraint is a fatal error.
				AssignmentTarget target = new AssignmentTarget(expression);
				if (type.IsNullable) {
					type = ((NullableType)type).UnderlyingType;
					target.ResultType = type;
				}
				else {
					target.ResultType = type;
				}
				if (type is GenericParameterSymbol && !type.HasIsValueTypeConstraint && !type.HasIsReferenceConstraint) {
					scope.Host.ReportError(scope.Session, OpCode.ValueTypeOrReferenceConstraintExpected, "");
					scope.Host.HasFatalError = true;
				}
				scope.Session.Lexer.MarkStart(target.Position);
				expression = target;
			}
		}
		else if (type != null && type.IsNullable) {
			CallNode call = new CallNode();
			call.Kind = CallKind.GetProperty;
			call.TargetType = type;
			call.Method = ((NullableType)type).GetValueMethod();
			call.SelfExpression = expression;
			call.Position.Assign(expression.Position);
			call.ResultType = ((NullableType)type).UnderlyingType;
			type = call.ResultType;
			expression = call;
		}
		else if (type != null && type.IsFuture) {
			expression = scope.Host.BindDelegateInvoke(scope.CurrentMember, expression, type);
			type = scope.Host.GetArgumentType(scope.CurrentMember, expression);
		}

		name = scope.Session.Lexer.Text;
		upperName = scope.Session.Lexer.UpperText;
		ResolveResult status = MemberResolver2.FindMemberInHierarchy(scope, false, name, upperName, type, ref expression);
		// ResolveMemberReference is tried as a fallback only while TraceEnabled is set; otherwise
		// a missing member is reported and fails.
		if (status == ResolveResult.NotFound) {
			if (expression != null) {
				if (scope.Host.TraceEnabled) {
					status = MemberResolver2.ResolveMemberReference(scope, name, upperName, ref expression);
					if (status == ResolveResult.Failed) {
						return status;
					}
				}
				if (status != ResolveResult.Resolved) {
					if (type != null) {
						scope.Host.ReportError(scope.Session, OpCode.EcUnknownMemberInType, Helpers.GetDisplayTypeName(type) + "|" + name + "|" + global::Compiler.Printing.Printer.Format(scope, expression) + "." + scope.Session.Lexer.Text);
					}
					else {
						scope.Host.ReportError(scope.Session, OpCode.EcUnknownIdentifier, global::Compiler.Printing.Printer.Format(scope, expression) + "." + scope.Session.Lexer.Text);
					}
				}
			}
			else {
				scope.Host.ReportError(scope.Session, OpCode.EcUnknownIdentifier, scope.Session.Lexer.Text);
			}
			if (status != ResolveResult.Resolved) {
				return ResolveResult.Failed;
			}
		}

		// After a nil-safe access, a result of a plain, non-nullable value type is given a
		// NullableResultType built from NullableTypeMarker and that type. IsParallelSupported must
		// be set for this, and a generic parameter needs a value-type or reference constraint;
		// with only a reference constraint no nullable type is set.
		if (nilSafe && status == ResolveResult.Resolved && expression is ExpressionRef) {
			if (!CallBinder.EnsureResolved(scope.Host, scope, expression)) {
				return ResolveResult.Failed;
			}
			type = scope.Host.GetArgumentType(scope.CurrentMember, expression);
			if (type != null && type.IsValueType && !type.IsNullable && type.GenInstType != scope.Host.NullableTypeMarker && ((ExpressionRef)expression).Expression != null && ((ExpressionRef)expression).Expression.ValueKind == ValueKind.NilSafeAccess) {
				if (!scope.Host.IsParallelSupported) {
					scope.Host.ReportError(expression, OpCode.GenericsNotSupported, "");
					return ResolveResult.Failed;
				}
				if (type is GenericParameterSymbol && !type.HasIsValueTypeConstraint) {
					if (!type.HasIsReferenceConstraint) {
						scope.Host.ReportError(expression, OpCode.ValueTypeOrReferenceConstraintExpected, "");
						return ResolveResult.Failed;
					}
				}
				else {
					((AssignmentTarget)((ExpressionRef)expression).Expression).NullableResultType = new NullableType(scope.Host, scope.Host.NullableTypeMarker, type);
				}
			}
		}

		return status;
	}

	/// <summary>
	/// Resolves a global name to a type reference or a static member. Types that start with a
	/// keyword are parsed whole. Otherwise ParseNameReference reads the name: a dotted name is a
	/// member of its prefix's __GLOBAL class, a simple name must name a type or type overloads, and
	/// a following less-than selects a generic type by its number of parameters.
	/// </summary>
	internal static ResolveResult ParseGlobalReference(ScopeContext scope, ref ExpressionNode expression) {
		TypeReference type;
		string upperName = "";
		string name = "";
		SourcePosition position = new SourcePosition();
		scope.Session.Lexer.MarkStart(position);
		if (scope.Session.Lexer.CurrentKeyword == TokenKind.Array && scope.Session.Lexer.PeekTokenIn(TokenKind.Of, TokenKind.OpenBracket)
			|| scope.Session.Lexer.Token == TokenKind.Nullable || scope.Session.Lexer.Token == TokenKind.Future || scope.Session.Lexer.Token == TokenKind.Caret
			|| scope.Session.Lexer.CurrentKeyword == TokenKind.Packed && scope.Session.Lexer.PeekToken() == TokenKind.Set
			|| scope.Session.Lexer.CurrentKeyword == TokenKind.Sequence && scope.Session.Lexer.PeekTokenIn(TokenKind.Set, TokenKind.Of)
			|| scope.Session.Lexer.CurrentKeyword == TokenKind.Set && scope.Session.Lexer.PeekToken() == TokenKind.Of) {
			type = TypeParser.ParseTypeReference(scope, null, "", "");
			if (type == null) {
				return ResolveResult.Failed;
			}
		}
		else {
			switch (ParseHelpers.ParseNameReference(scope, ref upperName, ref name)) {
			case LookupResult.DottedName:
				// Dotted names under the system namespace prefix, and longer than it, are first
				// tried as special functions.
				if (upperName.Length > Helpers.PriraraSystemUpper.Length && upperName.Substring(0, Helpers.PriraraSystemUpper.Length) == Helpers.PriraraSystemUpper) {
					if (scope.Host.ShowWarnings) {
						scope.Host.CheckFileNameCase(scope.Session, name, Helpers.PriraraSystemNamespace);
					}
					ResolveResult special = SpecialFunctions.ResolveSpecialCall(scope, ref expression, upperName);
					if (special != ResolveResult.NotFound) {
						return special;
					}
				}
				// Example: A.B.F is split into the member F and the prefix A.B, and A.B.__GLOBAL
				// is searched for a static F. An unknown member reports the prefix joined to the
				// current lexer text.
				int lastDot = upperName.LastIndexOf('.');
				string memberUpperName;
				string memberName;
				if (lastDot == -1) {
					memberUpperName = upperName;
					memberName = name;
				}
				else {
					memberUpperName = upperName.Substring(upperName.LastIndexOf('.') + 1);
					memberName = name.Substring(name.LastIndexOf('.') + 1);
					upperName = upperName.Substring(0, upperName.LastIndexOf('.'));
					name = name.Substring(0, name.LastIndexOf('.'));
				}
				type = TypeResolver.LookupTypeInContext(scope, null, upperName + ".__GLOBAL", null);
				if (type != null) {
					expression = new LocalVariableExpression((SourcePosition)null, type);
					expression.Position.Assign(position);
					switch (MemberResolver2.FindMemberInHierarchy(scope, true, memberName, memberUpperName, type, ref expression)) {
					case ResolveResult.Failed:
						return ResolveResult.Failed;
					case ResolveResult.Resolved:
						return ResolveResult.Resolved;
					}
				}
				scope.Host.ReportError(scope.Session, OpCode.EcUnknownIdentifier, name + "." + scope.Session.Lexer.Text);
				return ResolveResult.Failed;
			case LookupResult.SimpleName:
				type = TypeResolver.LookupTypeInContext(scope, scope.Session.Lexer.Text, scope.Session.Lexer.UpperText, position);
				// A simple name that is neither a type nor the name of type overloads returns
				// NotFound, letting later rules try it.
				if (type == null && TypeResolver.FindTypeOverloads(scope, scope.Session.Lexer.UpperText) == null) {
					return ResolveResult.NotFound;
				}
				scope.Session.Lexer.Next();
				break;
			case LookupResult.Consumed:
				break;
			}

			List<TypeReference> genericArguments = null;
			if (scope.Session.Lexer.Token == TokenKind.LessThan) {
				genericArguments = ParseHelpers.ParseTypeNameList(scope);
				if (genericArguments == null) {
					return ResolveResult.Failed;
				}
			}
			if (genericArguments != null) {
				// A single GenericArity entry asks for the open generic type with that arity,
				// named with a backtick and the count; otherwise the argument count forms the name
				// and the type is instantiated with the arguments. Example: two type arguments
				// look up the name followed by a backtick and 2.
				if (genericArguments.Count == 1 && genericArguments[0] is GenericArity) {
					type = TypeResolver.LookupTypeInContext(scope, null, upperName + "`" + ((GenericArity)genericArguments[0]).Arity.ToString(), position);
					if (type == null) {
						scope.Host.ReportError(scope.Session, OpCode.NoOverloadWithTheseGenericParameters, "");
						return ResolveResult.Failed;
					}
					expression = new LocalVariableExpression();
					expression.Position.Assign(position);
					((LocalVariableExpression)expression).Type = type;
					return ResolveResult.Resolved;
				}
				type = TypeResolver.LookupTypeInContext(scope, name + "`" + genericArguments.Count, upperName + "`" + genericArguments.Count, position);
				if (type == null) {
					scope.Host.ReportError(scope.Session, OpCode.NoOverloadWithTheseGenericParameters, "");
					return ResolveResult.Failed;
				}
				type = GenericBinder.Instantiate(scope.Session, scope.Session, type, genericArguments);
				if (type == null) {
					return ResolveResult.Failed;
				}
			}
			else {
				type = TypeResolver.LookupTypeInContext(scope, name, upperName, position);
			}
			if (type == null) {
				scope.Host.ReportError(scope.Session, OpCode.EcUnknownIdentifier, name);
				return ResolveResult.Failed;
			}
		}

		expression = new LocalVariableExpression();
		expression.Position.Assign(position);
		((LocalVariableExpression)expression).Type = type;
		return ResolveResult.Resolved;
	}

	/// <summary>
	/// Resolves the head of an expression from one child of an inner scope level, only outside
	/// built mode, only with no head yet, and only with an identifier current. A child without a
	/// Name contributes the members of its value's type; a named child matches the identifier as a
	/// whole and yields a new ExpressionWrapper sharing the child's Inner.
	/// </summary>
	internal static ResolveResult ResolveCandidate(ScopeContext scope, ref ExpressionNode expression, NamedValue candidate) {
		if (scope.Session.isBuilt || expression != null || scope.Session.Lexer.Token != TokenKind.Identifier) {
			return ResolveResult.NotFound;
		}
		if (candidate.Name == null) {
			TypeReference type;
			ExpressionNode target;
			// The type comes from a wrapped indirect value, from a wrapped type reference, or from
			// the value itself, checked in that order.
			if (candidate.Value != null && candidate.Value.ValueKind == ValueKind.Wrapped && ((ExpressionWrapper)candidate.Value).Inner.IsIndirect) {
				type = scope.Host.GetArgumentType(scope.CurrentMember, ((ExpressionWrapper)candidate.Value).Inner.Value);
				target = ((ExpressionWrapper)candidate.Value).Inner.Value;
			}
			else if (candidate.Value != null && candidate.Value.ValueKind == ValueKind.Wrapped && ((ExpressionWrapper)candidate.Value).Inner.Value.ValueKind == ValueKind.TypeReference) {
				type = ((LocalVariableExpression)((ExpressionWrapper)candidate.Value).Inner.Value).Type;
				target = ((ExpressionWrapper)candidate.Value).Inner.Value;
			}
			else {
				type = scope.Host.GetArgumentType(scope.CurrentMember, candidate.Value);
				target = candidate.Value;
			}
			string name = scope.Session.Lexer.Text;
			ResolveResult status = MemberResolver2.FindMemberInHierarchy(scope, candidate.Value != null && candidate.Value.ValueKind == ValueKind.TypeReference, name, scope.Session.Lexer.UpperText, type, ref target);
			if (status != ResolveResult.NotFound) {
				expression = target;
			}
			return status;
		}
		// Name is compared with the upper-case text, so a match ignores letter case.
		if (candidate.Name == scope.Session.Lexer.UpperText) {
			expression = new ExpressionWrapper();
			scope.Session.Lexer.MarkStart(expression.Position);
			((ExpressionWrapper)expression).Inner = ((ExpressionWrapper)candidate.Value).Inner;
			if (scope.Host.ShowWarnings) {
				scope.Host.CheckFileNameCase(scope.Session, scope.Session.Lexer.Text, ((ExpressionWrapper)candidate.Value).Inner.Symbol);
			}
			scope.Session.Lexer.Next();
			return ResolveResult.Resolved;
		}
		return ResolveResult.NotFound;
	}

	/// <summary>
	/// Looks the identifier up as a member of the method Context's SelfExpression, as a static
	/// member when that expression is a type reference; expression is only replaced on Resolved.
	/// </summary>
	internal static ResolveResult ResolveIndirectMember(ScopeContext scope, ref ExpressionNode expression, object state) {
		ContextInfo context = ((MethodDefinition)scope.CurrentMember).Context;
		TypeReference type;
		ExpressionNode target;
		if (context.SelfExpression.ValueKind == ValueKind.TypeReference) {
			target = context.SelfExpression;
			type = ((LocalVariableExpression)target).Type;
		}
		else {
			target = context.SelfExpression;
			type = scope.Host.GetArgumentType(scope.CurrentMember, target);
		}
		string name = scope.Session.Lexer.Text;
		ResolveResult status = MemberResolver2.FindMemberInHierarchy(scope, target.ValueKind == ValueKind.TypeReference, name, scope.Session.Lexer.UpperText, type, ref target);
		if (status == ResolveResult.Resolved) {
			expression = target;
			return status;
		}
		return status;
	}

	/// <summary>
	/// Reads a dotted identifier followed by a less-than as a generic type name, restoring the
	/// lexer and returning NotFound when the shape does not match. After the type list, a Statement
	/// context is switched to Expression. An arity-only list gives the open generic type; otherwise
	/// the type with that many parameters is instantiated and its constraints are checked.
	/// </summary>
	internal static ResolveResult ParseGenericTypeName(ScopeContext scope, ref ExpressionNode expression) {
		SourcePosition position = new SourcePosition();
		scope.Session.Lexer.MarkStart(position);
		scope.Session.Lexer.SaveState();
		string name = scope.Session.Lexer.Text;
		string upperName = scope.Session.Lexer.UpperText;
		scope.Session.Lexer.Next();
		while (scope.Session.Lexer.Token == TokenKind.Dot) {
			scope.Session.Lexer.Next();
			if (scope.Session.Lexer.Token != TokenKind.Identifier) {
				scope.Session.Lexer.RestoreState();
				return ResolveResult.NotFound;
			}
			name = name + "." + scope.Session.Lexer.Text;
			upperName = upperName + "." + scope.Session.Lexer.UpperText;
			scope.Session.Lexer.Next();
		}
		if (scope.Session.Lexer.Token != TokenKind.LessThan) {
			scope.Session.Lexer.RestoreState();
			return ResolveResult.NotFound;
		}
		List<TypeReference> genericArguments = ParseHelpers.ParseTypeNameList(scope);
		if (scope.Kind == ContextKind.Statement) {
			scope.Kind = ContextKind.Expression;
		}
		if (genericArguments == null) {
			return ResolveResult.Failed;
		}
		TypeReference genericType;
		if (genericArguments.Count == 1 && genericArguments[0] is GenericArity) {
			genericType = TypeResolver.LookupTypeByName(scope, name + "`" + ((GenericArity)genericArguments[0]).Arity.ToString(NumberFormatInfo.InvariantInfo), upperName + "`" + ((GenericArity)genericArguments[0]).Arity.ToString(NumberFormatInfo.InvariantInfo), position);
			if (genericType == null) {
				scope.Host.ReportError(scope.Session, OpCode.NoOverloadWithTheseGenericParameters, "");
				return ResolveResult.Failed;
			}
			expression = new LocalVariableExpression();
			expression.Position.Assign(position);
			((LocalVariableExpression)expression).Type = genericType;
			return ResolveResult.Resolved;
		}
		// Example: two type arguments after Pair look up Pair with a backtick and 2, and an
		// unknown name is reported as Pair<2> and marked fatal.
		genericType = TypeResolver.LookupTypeByName(scope, name + "`" + genericArguments.Count.ToString(NumberFormatInfo.InvariantInfo), upperName + "`" + genericArguments.Count.ToString(NumberFormatInfo.InvariantInfo), position);
		if (genericType == null) {
			scope.Host.ReportError(scope.Session, OpCode.EcUnknownIdentifier, name + "<" + genericArguments.Count.ToString(NumberFormatInfo.InvariantInfo) + ">");
			scope.Host.HasFatalError = true;
			return ResolveResult.Failed;
		}
		LocalVariableExpression instance = new LocalVariableExpression();
		instance.Position.Assign(position);
		instance.Type = GenericBinder.Instantiate(scope.Session, scope.Session, genericType, genericArguments);
		if (instance.Type == null) {
			return ResolveResult.Failed;
		}
		if (!GenericBinder.CheckConstraints(scope.Session, scope.Session, null, scope.CurrentType, (GenericInstance)instance.Type, genericType, genericArguments)) {
			return ResolveResult.Failed;
		}
		expression = instance;
		return ResolveResult.Resolved;
	}

	/// <summary>
	/// Wraps a statement body in its own block scope and turns it into a call typed with
	/// FActionDelegateTypeDef, so that it has no result value.
	/// </summary>
	internal static ExpressionNode ParseBlockBody(ScopeContext scope) {
		TypeSymbol block = new TypeSymbol(false, false, false);
		ScopeContext inner = scope.Derive();
		// The body scope has kind Expression, unlike ParseBlockExpression's anonymous-method
		// scope, and its RuleSet is the new block.
		inner.Kind = ContextKind.Expression;
		inner.RuleSet = block;
		block.Origin = InitializerBuilder.ParseBlock(null, inner);
		if (block.Origin == null) {
			return null;
		}
		return ExpressionResolver.ResolveCall(scope.Host, scope, scope.Host.FActionDelegateTypeDef, block, null, null);
	}

	/// <summary>
	/// Resolves an access on a dynamic value through the host's dynamic resolver. An optional dot
	/// and name are read first. Then a parenthesis, or a type argument list that
	/// SkipTypeArgumentList accepts, makes an Invoke call, while a bracket or a read name makes a
	/// property get, or a set when an assignment follows. A non-dynamic type returns NotFound, as
	/// does a token other than a dot that is neither a parenthesis nor a bracket.
	/// </summary>
	internal static ResolveResult ResolveDynamicMember(ScopeContext scope, TypeReference type, ref ExpressionNode expression) {
		if (type == null || !type.IsDynamic) {
			return ResolveResult.NotFound;
		}

		string name = null;
		string upperName = null;
		if (scope.Session.Lexer.Token == TokenKind.Dot) {
			scope.Session.Lexer.Next();
			if (scope.Session.Lexer.Token != TokenKind.Identifier) {
				scope.Host.ReportError(scope.Session, OpCode.IdentifierExpected, "");
				return ResolveResult.Failed;
			}
			name = scope.Session.Lexer.Text;
			upperName = scope.Session.Lexer.UpperText;
			scope.Session.Lexer.Next();
		}
		// A less-than only counts as type arguments when SkipTypeArgumentList accepts them;
		// otherwise it is not consumed here.
		if (scope.Session.Lexer.Token == TokenKind.OpenParen || (scope.Session.Lexer.Token == TokenKind.LessThan && ParseHelpers.SkipTypeArgumentList(scope, 0))) {
			ArgumentList arguments = new ArgumentList();
			if (scope.Session.Lexer.Token == TokenKind.LessThan) {
				arguments.GenericArguments = ParseHelpers.ParseTypeNameList(scope);
				if (arguments.GenericArguments == null) {
					// A failed type list is marked fatal, but the argument list is still parsed.
					scope.Host.HasFatalError = true;
				}
			}
			if (!ExpressionParser.ParseDelimitedExpressionList(scope, false, arguments)) {
				return ResolveResult.Failed;
			}
			// For an error dynamic type the arguments are consumed and Resolved is returned with
			// the expression unchanged.
			if (type.IsErrorDynamic) {
				return ResolveResult.Resolved;
			}
			ExpressionBuilder builder = scope.Host.GetDynamicResolver();
			if (builder == null) {
				return ResolveResult.Failed;
			}
			CallNode call = new CallNode(arguments);
			call.SelfExpression = expression;
			call.SetName(name, upperName);
			call.Position.AssignStart(expression);
			call.Kind = CallKind.Invoke;
			scope.Session.Lexer.MarkEnd(call.Position);
			expression = builder.BuildCallExpression(scope, call);
			if (expression == null) {
				return ResolveResult.Failed;
			}
			return ResolveResult.Resolved;
		}

		if (scope.Session.Lexer.Token == TokenKind.OpenBracket || upperName != null) {
			ArgumentList arguments = new ArgumentList();
			if (!ExpressionParser.ParseDelimitedExpressionList(scope, true, arguments)) {
				return ResolveResult.Failed;
			}
			ExpressionNode assignedValue;
			// Example: a name followed by a bracketed index and an assignment gives a SetProperty
			// call whose arguments are the index and then the assigned value; without the
			// assignment it is a GetProperty call with the index alone.
			if (scope.Session.Lexer.Token == TokenKind.Assign) {
				scope.Session.Lexer.Next();
				assignedValue = ExpressionParser.ParseFullExpression(scope);
				if (assignedValue == null) {
					return ResolveResult.Failed;
				}
			}
			else {
				assignedValue = null;
			}
			if (type.IsErrorDynamic) {
				return ResolveResult.Resolved;
			}
			ExpressionBuilder builder = scope.Host.GetDynamicResolver();
			if (builder == null) {
				return ResolveResult.Failed;
			}
			CallNode call = new CallNode(arguments);
			call.SelfExpression = expression;
			call.SetName(name, upperName);
			call.Position.AssignStart(expression);
			if (assignedValue == null) {
				call.Kind = CallKind.GetProperty;
			}
			else {
				arguments.Add(assignedValue, (TypeReference)null, ParameterMode.Positional);
				call.Kind = CallKind.SetProperty;
			}
			scope.Session.Lexer.MarkEnd(call.Position);
			expression = builder.BuildCallExpression(scope, call);
			if (expression == null) {
				return ResolveResult.Failed;
			}
			return ResolveResult.Resolved;
		}
		return ResolveResult.NotFound;
	}

	/// <summary>
	/// Parameter names of the lambda being parsed, as text and upper-case pairs. The list is
	/// static, so it is shared by every scope and session, and it is cleared at the start of each
	/// lambda before it is refilled.
	/// </summary>
	internal static List<string> PendingNames = new List<string>(8);
}
