/*
 * Turns query-comprehension syntax (from, where, with, join, order by, group by, select, take,
 * skip, distinct, reverse) into a chain of call nodes named after the matching sequence operators.
 * ParseQuery reads the opening from clause into a QueryState, and ParseQueryBody then dispatches
 * on each following clause keyword until a token that starts no clause. Each clause parser makes
 * the current state.Result the receiver of a new StringExpression call and stores that call back,
 * so the finished Result is the outermost call. A lambda argument is a LambdaExpression whose
 * parameters are TypeSymbol nodes: the range variables are members and the body sits in Origin as
 * a ReferenceTemp. Clauses that bring a second variable into scope pack both into a two-element
 * block and rename the range variable to a generated transparent identifier. The single QueryState
 * is shared and mutated by every clause parser in source order.
 */
namespace Prirara.Parsing {
    using System;
    using System.Collections.Generic;
    using CoreModel;
    using Tokens;
    using Metadata;
    using FrontEnd;
    using Prirara.Compiler;
    using CodeModel;

    internal static class CastParser {

        /// <summary>
        /// Convenience overload for callers that only need the tree; the final QueryState is
        /// discarded.
        /// </summary>
        internal static ExpressionNode ParseQuery(ScopeContext context) {
            QueryState state;
            return ParseQuery(context, out state);
        }

        /// <summary>
        /// Returns null if the opening from clause or any later clause fails to parse, or if the
        /// final resolution fails. On success, state holds the range variable, the transparent flag
        /// and the closed flag as they stand after the last clause.
        /// </summary>
        internal static ExpressionNode ParseQuery(ScopeContext context, out QueryState state) {
            // Resolution is switched off while the clauses are parsed and the caller's setting is
            // put back before returning. If the caller was not deferring, the whole finished tree
            // is resolved once, at the end.
            bool deferResolve = context.Parser.DeferResolve;
            context.Parser.DeferResolve = true;
            // A null state means the opening clause reported an error, and the body is not
            // attempted.
            state = ParseFromClause(context);
            ExpressionNode result;
            if (state != null) {
                result = ParseQueryBody(context, state);
            }
            else {
                result = null;
            }
            // This runs on both the success path and the failure path, so the caller's flag is
            // restored either way.
            context.Parser.DeferResolve = deferResolve;
            // ResolveValueRef takes the result by ref and may replace the node. A false return
            // turns the whole query into null.
            if (!context.Parser.DeferResolve && result != null && !ValueResolver.ResolveValueRef(context.Host, context, ref result)) {
                return null;
            }
            return result;
        }

        /// <summary>
        /// Parses "order by key [asc|desc], key [asc|desc], ..." into nested sort calls. For "order
        /// by a, b desc" the result is ThenByDescending(OrderBy(src, x =&gt; a), x =&gt; b),
        /// because each key wraps the call built for the previous key.
        /// </summary>
        private static bool ParseOrderBy(ScopeContext context, QueryState state) {
            // Skips the 'order' keyword. CheckUnitFeature only tests the current token, so every
            // successful check is followed by an explicit Next.
            context.Parser.Scanner.Next();
            if (!context.Host.CheckUnitFeature(context.Parser, TokenKind.By, OpCode.ByExpected)) {
                return false;
            }
            context.Parser.Scanner.Next();
            // Only the first key opens a sort with OrderBy or OrderByDescending; later keys refine
            // it with ThenBy or ThenByDescending.
            bool first = true;
            while (true) {
                ExpressionNode key = ExpressionParser.ParseFullExpression(context);
                if (key == null) {
                    return false;
                }
                // With neither asc nor desc the key sorts ascending.
                bool ascending = true;
                if (context.Parser.Scanner.KeywordToken == TokenKind.Asc) {
                    context.Parser.Scanner.Next();
                    ascending = true;
                }
                else if (context.Parser.Scanner.KeywordToken == TokenKind.Desc) {
                    context.Parser.Scanner.Next();
                    ascending = false;
                }
                // The new call takes the previous result as its receiver and becomes the new
                // result before its name is chosen. Because the two fields are the same object,
                // the order of these assignments does not matter.
                StringExpression call = new StringExpression();
                call.Position.CopyFrom(key.Position);
                call.Expression = state.Result;
                state.Result = call;
                if (first) {
                    first = false;
                    if (ascending) {
                        call.Text = "OrderBy";
                        call.Format = "ORDERBY";
                    }
                    else {
                        call.Text = "OrderByDescending";
                        call.Format = "ORDERBYDESCENDING";
                    }
                }
                else if (ascending) {
                    call.Text = "ThenBy";
                    call.Format = "THENBY";
                }
                else {
                    call.Text = "ThenByDescending";
                    call.Format = "THENBYDESCENDING";
                }
                // The key selector is a single-parameter lambda. The TypeSymbol parameter carries
                // the range variable as a member, and its Origin wraps the key expression as the
                // body.
                LambdaExpression lambda = new LambdaExpression();
                lambda.Position.CopyFrom(key.Position);
                call.Argument = lambda;
                lambda.IsAsync = false;
                lambda.Parameters = new ArgumentList();
                TypeSymbol parameter = new TypeSymbol(false, true, true);
                parameter.IsPublic = true;
                parameter.Position.CopyFrom(key.Position);
                // The member mode follows the state: it is Transparent once earlier clauses have
                // merged variables into a generated identifier, and Normal otherwise.
                parameter.MemberList.AddItem(state.Name, state.Key, null, state.IsTransparent ? ParameterMode.Transparent : ParameterMode.Normal);
                parameter.Origin = new ReferenceTemp(null, key);
                parameter.Origin.Position.CopyFrom(key.Position);
                lambda.Parameters.Add().Value = parameter;
                // A comma continues the key list. Any other token ends the clause, and it is left
                // for ParseQueryBody to dispatch.
                if (context.Parser.Scanner.KeywordToken != TokenKind.Comma) {
                    break;
                }
                context.Parser.Scanner.Next();
            }
            return true;
        }

        /// <summary>
        /// Drives the clause loop over the shared state and then applies one simplification to the
        /// final Select. It returns null as soon as any clause parser reports failure.
        /// </summary>
        private static ExpressionNode ParseQueryBody(ScopeContext context, QueryState state) {
            bool done = false;
            LambdaExpression lambda;
            TypeSymbol anonymousType;
            ExpressionNode value;
            while (!done) {
                // Once a select or a group without into has closed the query, another clause
                // keyword is an error. Other tokens simply end the loop below.
                if (state.IsClosed) {
                    // Soft keywords are read through KeywordToken, so identifiers such as 'order'
                    // or 'take' count as clause starts only when the scanner marks them as soft
                    // keywords.
                    switch (context.Parser.Scanner.Token == TokenKind.SoftKeyword ? context.Parser.Scanner.KeywordToken : context.Parser.Scanner.Token) {
                        case TokenKind.With:
                        case TokenKind.Where:
                        case TokenKind.From:
                        case TokenKind.Select:
                        case TokenKind.Order:
                        case TokenKind.Group:
                        case TokenKind.Join:
                        case TokenKind.Take:
                        case TokenKind.Skip:
                        case TokenKind.Reverse:
                        case TokenKind.Distinct:
                            context.Host.Error(context.Parser, OpCode.QueryClauseAfterSelect, "");
                            context.Host.HasErrors = true;
                            return null;
                        default:
                            break;
                    }
                }
                switch (context.Parser.Scanner.Token == TokenKind.SoftKeyword ? context.Parser.Scanner.KeywordToken : context.Parser.Scanner.Token) {
                    case TokenKind.Join:
                        if (!ParseJoin(context, state)) {
                            return null;
                        }
                        break;
                    case TokenKind.From:
                        if (!ParseFrom(context, state)) {
                            return null;
                        }
                        break;
                    case TokenKind.Where:
                        if (!ParseWhere(context, state)) {
                            return null;
                        }
                        break;
                    case TokenKind.With:
                        if (!ParseWith(context, state)) {
                            return null;
                        }
                        break;
                    case TokenKind.Order:
                        if (!ParseOrderBy(context, state)) {
                            return null;
                        }
                        break;
                    case TokenKind.Select:
                        if (!ParseSelect(context, state)) {
                            return null;
                        }
                        break;
                    case TokenKind.Group:
                        if (!ParseGroupBy(context, state)) {
                            return null;
                        }
                        break;
                    case TokenKind.Skip:
                        if (!ParseSkip(context, state)) {
                            return null;
                        }
                        break;
                    case TokenKind.Take:
                        if (!ParseTake(context, state)) {
                            return null;
                        }
                        break;
                    case TokenKind.Distinct:
                        if (!ParseDistinct(context, state)) {
                            return null;
                        }
                        break;
                    case TokenKind.Reverse:
                        if (!ParseReverse(context, state)) {
                            return null;
                        }
                        break;
                    // The first token that starts no clause ends the body and is left unconsumed
                    // for the enclosing expression parser.
                    default:
                        done = true;
                        break;
                }
            }
            // A query that merged variables must end in a select or a group. The error is
            // recorded, but the tree built so far is still returned.
            if (state.IsTransparent && !state.IsClosed) {
                context.Host.Error(context.Parser, OpCode.QuerySelectExpected, "");
                context.Host.HasErrors = true;
            }
            StringExpression select;
            // Drops an identity projection. For "from x in xs select x", Result is Select(xs, x =>
            // x), whose single parameter has one member and whose body is a bare identifier naming
            // that member; the Select is then replaced by its receiver, xs.
            if (state.Result.ValueKind == ValueKind.String && (select = (StringExpression)state.Result).Format == "SELECT" && select.Argument != null && select.Expression != null && select.Argument.ValueKind == ValueKind.Lambda) {
                lambda = (LambdaExpression)select.Argument;
                // Every condition must hold: exactly one parameter, an anonymous-type parameter
                // whose Origin is a ReferenceTemp with one member, and a body that is a plain
                // identifier with no receiver and no argument whose Format equals that member's
                // name.
                if (lambda.Parameters.Count == 1 && lambda.Parameters[0].Value != null && lambda.Parameters[0].Value.ValueKind == ValueKind.AnonymousType && (anonymousType = lambda.Parameters[0].Value as TypeSymbol).Origin.Kind == NodeKind2.ReferenceTemp && anonymousType.MemberList.Count == 1 && (value = ((ReferenceTemp)anonymousType.Origin).Value) != null && value.ValueKind == ValueKind.Identifier && ((StringExpression)value).Expression == null && ((StringExpression)value).Argument == null && ((StringExpression)value).Format == anonymousType.GetMember(0).Name) {
                    state.Result = ((StringExpression)state.Result).Expression;
                }
            }
            return state.Result;
        }

        /// <summary>
        /// Appends a Distinct call with no argument to the chain. It cannot fail.
        /// </summary>
        private static bool ParseDistinct(ScopeContext context, QueryState state) {
            StringExpression call = new StringExpression();
            // The position is taken from the keyword itself, before Next, because this clause has
            // no expression to take it from.
            context.Parser.Scanner.StoreLocation(call.Position);
            context.Parser.Scanner.Next();
            call.Expression = state.Result;
            call.Text = "Distinct";
            call.Format = "DISTINCT";
            state.Result = call;
            return true;
        }

        /// <summary>
        /// Appends a Reverse call with no argument, positioned at the keyword, exactly as
        /// ParseDistinct does. It always returns true.
        /// </summary>
        private static bool ParseReverse(ScopeContext context, QueryState state) {
            StringExpression call = new StringExpression();
            context.Parser.Scanner.StoreLocation(call.Position);
            context.Parser.Scanner.Next();
            call.Expression = state.Result;
            call.Text = "Reverse";
            call.Format = "REVERSE";
            state.Result = call;
            return true;
        }

        /// <summary>
        /// Parses "take count" or "take while condition". For a plain take, the count expression
        /// itself is the lambda's only parameter value. For take while, the condition is wrapped in
        /// a TypeSymbol over the range variable, so it becomes a predicate.
        /// </summary>
        private static bool ParseTake(ScopeContext context, QueryState state) {
            context.Parser.Scanner.Next();
            bool isWhile = false;
            // 'while' is optional and is consumed only when it directly follows 'take'.
            if (context.Parser.Scanner.KeywordToken == TokenKind.While) {
                context.Parser.Scanner.Next();
                isWhile = true;
            }
            ExpressionNode argument = ExpressionParser.ParseFullExpression(context);
            if (argument == null) {
                return false;
            }
            StringExpression call = new StringExpression();
            call.Position.CopyFrom(argument.Position);
            call.Expression = state.Result;
            TypeSymbol parameter;
            // For take while, the condition becomes the body of a TypeSymbol parameter carrying
            // the current range variable. The argument variable is then reused to point at that
            // wrapper.
            if (isWhile) {
                call.Text = "TakeWhile";
                call.Format = "TAKEWHILE";
                parameter = new TypeSymbol(false, true, true);
                parameter.Position.CopyFrom(argument.Position);
                parameter.MemberList.AddItem(state.Name, state.Key, null, state.IsTransparent ? ParameterMode.Transparent : ParameterMode.Normal);
                parameter.Origin = new ReferenceTemp(null, argument);
                parameter.Origin.Position.CopyFrom(argument.Position);
                argument = parameter;
            }
            else {
                call.Text = "Take";
                call.Format = "TAKE";
            }
            state.Result = call;
            // In both cases the argument list holds a single entry. The lambda's position comes
            // from the wrapper when there is one, and the wrapper copies its position from the
            // original argument, so the position is the same either way.
            LambdaExpression lambda = new LambdaExpression();
            lambda.Position.CopyFrom(argument.Position);
            call.Argument = lambda;
            lambda.Parameters = new ArgumentList();
            lambda.Parameters.Add().Value = argument;
            state.Result = call;
            return true;
        }

        /// <summary>
        /// Mirrors ParseTake for "skip count" and "skip while condition", producing Skip or
        /// SkipWhile. The count is passed as it is, while the condition is wrapped over the range
        /// variable.
        /// </summary>
        private static bool ParseSkip(ScopeContext context, QueryState state) {
            context.Parser.Scanner.Next();
            bool isWhile = false;
            if (context.Parser.Scanner.KeywordToken == TokenKind.While) {
                context.Parser.Scanner.Next();
                isWhile = true;
            }
            ExpressionNode argument = ExpressionParser.ParseFullExpression(context);
            if (argument == null) {
                return false;
            }
            StringExpression call = new StringExpression();
            call.Position.CopyFrom(argument.Position);
            call.Expression = state.Result;
            TypeSymbol parameter;
            if (isWhile) {
                call.Text = "SkipWhile";
                call.Format = "SKIPWHILE";
                parameter = new TypeSymbol(false, true, true);
                parameter.Position.CopyFrom(argument.Position);
                parameter.MemberList.AddItem(state.Name, state.Key, null, state.IsTransparent ? ParameterMode.Transparent : ParameterMode.Normal);
                parameter.Origin = new ReferenceTemp(null, argument);
                parameter.Origin.Position.CopyFrom(argument.Position);
                argument = parameter;
            }
            else {
                call.Text = "Skip";
                call.Format = "SKIP";
            }
            state.Result = call;
            LambdaExpression lambda = new LambdaExpression();
            lambda.Position.CopyFrom(argument.Position);
            call.Argument = lambda;
            lambda.Parameters = new ArgumentList();
            lambda.Parameters.Add().Value = argument;
            state.Result = call;
            return true;
        }

        /// <summary>
        /// Parses "join id in source on outerKey equals innerKey [into id] [select expr]". The
        /// lambda gets four parameters in a fixed order: the inner source, the outer key selector,
        /// the inner key selector, and the result selector. An into name produces GroupJoin instead
        /// of Join.
        /// </summary>
        private static bool ParseJoin(ScopeContext context, QueryState state) {
            context.Parser.Scanner.Next();
            if (!context.Host.CheckUnitFeature(context.Parser, TokenKind.Identifier, OpCode.IdentifierExpected)) {
                return false;
            }
            // The inner variable's key and name are read before Next moves past the identifier.
            string innerKey = context.Parser.Scanner.IdentifierKey;
            string innerName = context.Parser.Scanner.Identifier;
            context.Parser.Scanner.Next();
            if (!context.Host.CheckUnitFeature(context.Parser, TokenKind.In, OpCode.InExpected)) {
                return false;
            }
            context.Parser.Scanner.Next();
            ExpressionNode source = ExpressionParser.ParseFullExpression(context);
            if (source == null) {
                return false;
            }
            // ParseFullExpression leaves the scanner on the token after the source, so 'on' is
            // checked at once without an extra Next. The same applies to 'equals' below.
            if (!context.Host.CheckUnitFeature(context.Parser, TokenKind.On, OpCode.OnExpected)) {
                return false;
            }
            context.Parser.Scanner.Next();
            ExpressionNode outerKeySelector = ExpressionParser.ParseFullExpression(context);
            if (outerKeySelector == null) {
                return false;
            }
            if (!context.Host.CheckUnitFeature(context.Parser, TokenKind.Equals, OpCode.EqualsExpected)) {
                return false;
            }
            context.Parser.Scanner.Next();
            ExpressionNode innerKeySelector = ExpressionParser.ParseFullExpression(context);
            if (innerKeySelector == null) {
                return false;
            }
            string intoName = null;
            string intoKey = null;
            if (context.Parser.Scanner.KeywordToken == TokenKind.Into) {
                context.Parser.Scanner.Next();
                if (!context.Host.CheckUnitFeature(context.Parser, TokenKind.Identifier, OpCode.IdentifierExpected)) {
                    return false;
                }
                intoName = context.Parser.Scanner.Identifier;
                intoKey = context.Parser.Scanner.IdentifierKey;
                context.Parser.Scanner.Next();
            }
            ExpressionNode resultSelector = null;
            if (context.Parser.Scanner.KeywordToken == TokenKind.Select) {
                context.Parser.Scanner.Next();
                resultSelector = ExpressionParser.ParseFullExpression(context);
                if (resultSelector == null) {
                    return false;
                }
            }
            // The call is positioned at the inner source expression and wraps the previous result
            // as its receiver.
            StringExpression call = new StringExpression();
            call.Position.CopyFrom(source.Position);
            call.Expression = state.Result;
            state.Result = call;
            if (intoName == null) {
                call.Text = "Join";
                call.Format = "JOIN";
            }
            else {
                call.Text = "GroupJoin";
                call.Format = "GROUPJOIN";
            }
            LambdaExpression lambda = new LambdaExpression();
            lambda.Position.CopyFrom(source.Position);
            call.Argument = lambda;
            lambda.Parameters = new ArgumentList();
            // Parameter 0 is the raw inner source expression, not a TypeSymbol.
            lambda.Parameters.Add().Value = source;
            // Parameter 1 is the outer key selector, which binds the current range variable with
            // the usual Transparent or Normal mode.
            TypeSymbol parameter = new TypeSymbol(false, true, true);
            parameter.Position.CopyFrom(source.Position);
            parameter.MemberList.AddItem(state.Name, state.Key, null, state.IsTransparent ? ParameterMode.Transparent : ParameterMode.Normal);
            parameter.Origin = new ReferenceTemp(null, outerKeySelector);
            parameter.Origin.Position.CopyFrom(outerKeySelector.Position);
            lambda.Parameters.Add().Value = parameter;
            // Parameter 2 is the inner key selector. It binds the join's own variable in
            // Positional mode, whatever the state's transparent flag is.
            parameter = new TypeSymbol(false, true, true);
            parameter.Position.CopyFrom(source.Position);
            parameter.MemberList.AddItem(innerName, innerKey, null, ParameterMode.Positional);
            parameter.Origin = new ReferenceTemp(null, innerKeySelector);
            parameter.Origin.Position.CopyFrom(innerKeySelector.Position);
            lambda.Parameters.Add().Value = parameter;
            // Parameter 3 is the result selector. It binds two members: the current range
            // variable, then either the inner variable (for Join) or the into name (for
            // GroupJoin).
            parameter = new TypeSymbol(false, true, true);
            parameter.Position.CopyFrom(source.Position);
            parameter.MemberList.AddItem(state.Name, state.Key, null, state.IsTransparent ? ParameterMode.Transparent : ParameterMode.Normal);
            if (intoName == null) {
                parameter.MemberList.AddItem(innerName, innerKey, null, state.IsTransparent ? ParameterMode.Transparent : ParameterMode.Normal);
            }
            else {
                parameter.MemberList.AddItem(intoName, intoKey, null, state.IsTransparent ? ParameterMode.Transparent : ParameterMode.Normal);
            }
            lambda.Parameters.Add().Value = parameter;
            // Without a select, the result is a two-element block of both variables, and the range
            // variable becomes a fresh transparent identifier. With a select, that expression is
            // the result body and the range state is left as it was.
            if (resultSelector == null) {
                LambdaBlock block = new LambdaBlock();
                parameter.Origin = new ReferenceTemp(null, block);
                parameter.Origin.Position.CopyFrom(source.Position);
                block.Position.CopyFrom(source.Position);
                LambdaClause[] clauses = new LambdaClause[2];
                clauses[0] = new LambdaClause();
                clauses[1] = new LambdaClause();
                clauses[0].IsTransparent = state.IsTransparent;
                // Each ConstantNode refers to the result parameter by member index: 0 is the outer
                // variable and 1 is the joined variable. The transparent flag on clause 0 records
                // whether the outer variable was itself already a merged identifier.
                clauses[0].Value = new ConstantNode(parameter, 0);
                clauses[0].Value.Position.CopyFrom(source.Position);
                clauses[1].Value = new ConstantNode(parameter, 1);
                clauses[1].Value.Position.CopyFrom(source.Position);
                block.Site = new CallSite(clauses);
                // The state is renamed only after the parameters above have read the old name and
                // mode, so they still bind the variables as they were before this clause.
                if (!IntroduceTransparentIdentifier(context, state)) {
                    return false;
                }
            }
            else {
                parameter.Origin = new ReferenceTemp(null, resultSelector);
                parameter.Origin.Position.CopyFrom(source.Position);
            }
            return true;
        }

        private static bool ParseWith(ScopeContext context, QueryState state) {
            context.Parser.Scanner.Next();
            if (!context.Host.CheckUnitFeature(context.Parser, TokenKind.Identifier, OpCode.IdentifierExpected)) {
                return false;
            }
            string key = context.Parser.Scanner.IdentifierKey;
            string name = context.Parser.Scanner.Identifier;
            context.Parser.Scanner.Next();
            if (!context.Host.CheckUnitFeature(context.Parser, TokenKind.Assign, OpCode.AssignmentExpected)) {
                return false;
            }
            context.Parser.Scanner.Next();
            ExpressionNode value = ExpressionParser.ParseFullExpression(context);
            if (value == null) {
                return false;
            }
            StringExpression call = new StringExpression();
            call.Position.CopyFrom(value.Position);
            call.Expression = state.Result;
            call.Text = "Select";
            call.Format = "SELECT";
            state.Result = call;
            LambdaExpression lambda = new LambdaExpression();
            lambda.Position.CopyFrom(value.Position);
            call.Argument = lambda;
            lambda.Parameters = new ArgumentList();
            TypeSymbol parameter = new TypeSymbol(false, true, true);
            parameter.Position.CopyFrom(value.Position);
            parameter.MemberList.AddItem(state.Name, state.Key, null, state.IsTransparent ? ParameterMode.Transparent : ParameterMode.Normal);
            lambda.Parameters.Add().Value = parameter;
            // Clause 0 refers to the parameter's only member by index. Clause 1 carries the new
            // variable's key and name with its value expression.
            LambdaBlock block = new LambdaBlock();
            parameter.Origin = new ReferenceTemp(null, block);
            parameter.Origin.Position.CopyFrom(value.Position);
            block.Position.CopyFrom(value.Position);
            LambdaClause[] clauses = new LambdaClause[2];
            clauses[0] = new LambdaClause();
            clauses[1] = new LambdaClause();
            clauses[0].IsTransparent = state.IsTransparent;
            clauses[0].Value = new ConstantNode(parameter, 0);
            clauses[0].Value.Position.CopyFrom(value.Position);
            clauses[1].Key = key;
            clauses[1].Name = name;
            clauses[1].Value = value;
            block.Site = new CallSite(clauses);
            // This renames the range variable after the block is built, so the block still binds
            // the pre-with variable.
            if (!IntroduceTransparentIdentifier(context, state)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses a second "from id[: Type] in source [select expr]" inside the body and turns it
        /// into SelectMany. The first parameter selects the inner collection from the current
        /// variable. The second combines both variables, either through the trailing select or
        /// through a two-element block that then becomes a transparent identifier.
        /// </summary>
        private static bool ParseFrom(ScopeContext context, QueryState state) {
            context.Parser.Scanner.Next();
            if (!context.Host.CheckUnitFeature(context.Parser, TokenKind.Identifier, OpCode.IdentifierExpected)) {
                return false;
            }
            string key = context.Parser.Scanner.IdentifierKey;
            string name = context.Parser.Scanner.Identifier;
            context.Parser.Scanner.Next();
            TypeReference castType = null;
            // An optional ": Type" after the identifier wraps the source in a Cast call, with the
            // type as its single generic argument, before the source is used anywhere else.
            if (context.Parser.Scanner.KeywordToken == TokenKind.Colon) {
                context.Parser.Scanner.Next();
                castType = TypeParser.ParseTypeReference(context, null, "", "");
                if (castType == null) {
                    return false;
                }
            }
            if (!context.Host.CheckUnitFeature(context.Parser, TokenKind.In, OpCode.InExpected)) {
                return false;
            }
            context.Parser.Scanner.Next();
            ExpressionNode source = ExpressionParser.ParseFullExpression(context);
            if (source == null) {
                return false;
            }
            StringExpression cast;
            if (castType != null) {
                cast = new StringExpression();
                cast.Expression = source;
                cast.Position.CopyFrom(source.Position);
                cast.Text = "Cast";
                cast.Format = "CAST";
                cast.Argument = new LambdaExpression();
                ((LambdaExpression)cast.Argument).Parameters = new ArgumentList();
                ((LambdaExpression)cast.Argument).Parameters.GenericArguments = new List<TypeReference>(1);
                ((LambdaExpression)cast.Argument).Parameters.GenericArguments.Add(castType);
                source = cast;
            }
            // Unlike most clause parsers, this one assigns state.Result only after the
            // collection-selector parameter has been built. The receiver still comes from the
            // previous result captured here.
            StringExpression call = new StringExpression();
            call.Position.CopyFrom(source.Position);
            call.Expression = state.Result;
            call.Text = "SelectMany";
            call.Format = "SELECTMANY";
            LambdaExpression lambda = new LambdaExpression();
            lambda.Position.CopyFrom(source.Position);
            call.Argument = lambda;
            lambda.Parameters = new ArgumentList();
            // Collection selector: the current range variable maps to the new source expression.
            TypeSymbol parameter = new TypeSymbol(false, true, true);
            parameter.Position.CopyFrom(source.Position);
            parameter.MemberList.AddItem(state.Name, state.Key, null, state.IsTransparent ? ParameterMode.Transparent : ParameterMode.Normal);
            lambda.Parameters.Add().Value = parameter;
            state.Result = call;
            parameter.Origin = new ReferenceTemp(null, source);
            parameter.Origin.Position.CopyFrom(source);
            // Result selector: it binds the old range variable first and the new one second. Index
            // 0 and index 1 in the block below refer to these two members.
            parameter = new TypeSymbol(false, true, true);
            parameter.Position.CopyFrom(source.Position);
            parameter.MemberList.AddItem(state.Name, state.Key, null, state.IsTransparent ? ParameterMode.Transparent : ParameterMode.Normal);
            parameter.MemberList.AddItem(name, key, null, state.IsTransparent ? ParameterMode.Transparent : ParameterMode.Normal);
            lambda.Parameters.Add().Value = parameter;
            // A select directly after the source is taken into the SelectMany as its result body.
            // In that case no transparent identifier is introduced and the range state is
            // unchanged.
            if (context.Parser.Scanner.KeywordToken == TokenKind.Select) {
                context.Parser.Scanner.Next();
                ExpressionNode selector = ExpressionParser.ParseFullExpression(context);
                if (selector == null) {
                    return false;
                }
                parameter.Origin = new ReferenceTemp(null, selector);
                parameter.Origin.Position.CopyFrom(selector);
            }
            else {
                // Without a select, both variables are packed into a block and the range variable
                // is renamed, in the same way as in the join and with clauses.
                LambdaBlock block = new LambdaBlock();
                block.Position.CopyFrom(source.Position);
                LambdaClause[] clauses = new LambdaClause[2];
                clauses[0] = new LambdaClause();
                clauses[1] = new LambdaClause();
                clauses[0].IsTransparent = state.IsTransparent;
                clauses[0].Value = new ConstantNode(parameter, 0);
                clauses[1].Value = new ConstantNode(parameter, 1);
                clauses[0].Value.Position.CopyFrom(source.Position);
                clauses[1].Value.Position.CopyFrom(source.Position);
                parameter.Origin = new ReferenceTemp(null, block);
                parameter.Origin.Position.CopyFrom(block);
                block.Site = new CallSite(clauses);
                if (!IntroduceTransparentIdentifier(context, state)) {
                    return false;
                }
            }
            return true;
        }

        private static bool IntroduceTransparentIdentifier(ScopeContext context, QueryState state) {
            state.Name = "@anonymous" + state.TransparentCount.ToString();
            // Key and Name are set to the same generated string.
            state.Key = state.Name;
            state.TransparentCount++;
            state.IsTransparent = true;
            return true;
        }

        /// <summary>
        /// Parses "where condition" into a Where call whose single-parameter lambda binds the
        /// current range variable with the condition as its body. It returns false only when the
        /// condition fails to parse.
        /// </summary>
        private static bool ParseWhere(ScopeContext context, QueryState state) {
            context.Parser.Scanner.Next();
            ExpressionNode condition = ExpressionParser.ParseFullExpression(context);
            if (condition == null) {
                return false;
            }
            StringExpression call = new StringExpression();
            call.Position.CopyFrom(condition.Position);
            call.Expression = state.Result;
            state.Result = call;
            call.Text = "Where";
            call.Format = "WHERE";
            LambdaExpression lambda = new LambdaExpression();
            lambda.Position.CopyFrom(condition.Position);
            call.Argument = lambda;
            lambda.IsAsync = false;
            lambda.Parameters = new ArgumentList();
            TypeSymbol parameter = new TypeSymbol(false, true, true);
            parameter.Position.CopyFrom(condition.Position);
            parameter.MemberList.AddItem(state.Name, state.Key, null, state.IsTransparent ? ParameterMode.Transparent : ParameterMode.Normal);
            parameter.Origin = new ReferenceTemp(null, condition);
            parameter.Origin.Position.CopyFrom(condition);
            lambda.Parameters.Add().Value = parameter;
            return true;
        }

        /// <summary>
        /// Parses "group [element] by key [select element] [into id]". The element may come either
        /// before 'by' or after the key through select. If it is given before 'by', a later select
        /// is not taken here and is left for the clause loop.
        /// </summary>
        private static bool ParseGroupBy(ScopeContext context, QueryState state) {
            context.Parser.Scanner.Next();
            ExpressionNode element;
            // A 'by' directly after 'group' means the element is omitted, and only the key
            // selector follows.
            if (context.Parser.Scanner.KeywordToken != TokenKind.By) {
                element = ExpressionParser.ParseFullExpression(context);
                if (element == null) {
                    return false;
                }
            }
            else {
                element = null;
            }
            if (!context.Host.CheckUnitFeature(context.Parser, TokenKind.By, OpCode.ByExpected)) {
                return false;
            }
            context.Parser.Scanner.Next();
            ExpressionNode keySelector = ExpressionParser.ParseFullExpression(context);
            if (keySelector == null) {
                return false;
            }
            if (element == null && context.Parser.Scanner.KeywordToken == TokenKind.Select) {
                context.Parser.Scanner.Next();
                element = ExpressionParser.ParseFullExpression(context);
                if (element == null) {
                    return false;
                }
            }
            string intoName = null;
            string intoKey = null;
            if (context.Parser.Scanner.KeywordToken == TokenKind.Into) {
                context.Parser.Scanner.Next();
                if (!context.Host.CheckUnitFeature(context.Parser, TokenKind.Identifier, OpCode.IdentifierExpected)) {
                    return false;
                }
                intoName = context.Parser.Scanner.Identifier;
                intoKey = context.Parser.Scanner.IdentifierKey;
                context.Parser.Scanner.Next();
            }
            // Parameter 0 of the GroupBy lambda is the key selector over the current range
            // variable.
            StringExpression call = new StringExpression();
            call.Position.CopyFrom(keySelector.Position);
            call.Expression = state.Result;
            state.Result = call;
            call.Text = "GroupBy";
            call.Format = "GROUPBY";
            LambdaExpression lambda = new LambdaExpression();
            lambda.Position.CopyFrom(keySelector.Position);
            call.Argument = lambda;
            lambda.IsAsync = false;
            lambda.Parameters = new ArgumentList();
            TypeSymbol parameter = new TypeSymbol(false, true, true);
            parameter.Position.CopyFrom(keySelector.Position);
            parameter.MemberList.AddItem(state.Name, state.Key, null, state.IsTransparent ? ParameterMode.Transparent : ParameterMode.Normal);
            parameter.Origin = new ReferenceTemp(null, keySelector);
            parameter.Origin.Position.CopyFrom(keySelector.Position);
            lambda.Parameters.Add().Value = parameter;
            // An element selector becomes a second parameter, unless it is just the range variable
            // itself. For "group x by x.K", the element x has no receiver or argument and its
            // Format equals state.Key, so only the key selector is passed.
            if (element != null) {
                if (element.ValueKind != ValueKind.String || ((StringExpression)element).Format != state.Key || ((StringExpression)element).Argument != null || ((StringExpression)element).Expression != null) {
                    parameter = new TypeSymbol(false, true, true);
                    parameter.Position.CopyFrom(keySelector.Position);
                    parameter.MemberList.AddItem(state.Name, state.Key, null, state.IsTransparent ? ParameterMode.Transparent : ParameterMode.Normal);
                    parameter.Origin = new ReferenceTemp(null, element);
                    parameter.Origin.Position.CopyFrom(keySelector.Position);
                    lambda.Parameters.Add().Value = parameter;
                }
            }
            // "into id" continues the query with the group as a new, non-transparent range
            // variable. Without into, the query is closed, and any further clause keyword makes
            // ParseQueryBody report an error.
            if (intoKey != null) {
                state.Key = intoKey;
                state.Name = intoName;
                state.IsTransparent = false;
            }
            else {
                state.IsClosed = true;
            }
            return true;
        }

        /// <summary>
        /// Parses "select expr [into id]" into a Select call over the current range variable.
        /// ParseQueryBody can later remove this Select when it only returns the range variable
        /// unchanged.
        /// </summary>
        private static bool ParseSelect(ScopeContext context, QueryState state) {
            context.Parser.Scanner.Next();
            ExpressionNode selector = ExpressionParser.ParseFullExpression(context);
            if (selector == null) {
                return false;
            }
            StringExpression call = new StringExpression();
            call.Position.CopyFrom(selector.Position);
            call.Expression = state.Result;
            state.Result = call;
            call.Text = "Select";
            call.Format = "SELECT";
            LambdaExpression lambda = new LambdaExpression();
            lambda.Position.CopyFrom(selector.Position);
            call.Argument = lambda;
            lambda.IsAsync = false;
            lambda.Parameters = new ArgumentList();
            TypeSymbol parameter = new TypeSymbol(false, true, true);
            parameter.Position.CopyFrom(selector.Position);
            parameter.IsPublic = true;
            parameter.MemberList.AddItem(state.Name, state.Key, null, state.IsTransparent ? ParameterMode.Transparent : ParameterMode.Normal);
            parameter.Origin = new ReferenceTemp(null, selector);
            parameter.Origin.Position.CopyFrom(selector);
            lambda.Parameters.Add().Value = parameter;
            // "into id" starts a continuation: later clauses bind the new name, the query is
            // reopened, and the earlier transparent merging no longer applies.
            if (context.Parser.Scanner.KeywordToken == TokenKind.Into) {
                context.Parser.Scanner.Next();
                if (!context.Host.CheckUnitFeature(context.Parser, TokenKind.Identifier, OpCode.IdentifierExpected)) {
                    return false;
                }
                state.Name = context.Parser.Scanner.Identifier;
                state.Key = context.Parser.Scanner.IdentifierKey;
                context.Parser.Scanner.Next();
                state.IsClosed = false;
                state.IsTransparent = false;
            }
            else {
                // Without into, select is the last clause, and any following clause keyword is
                // reported as an error.
                state.IsClosed = true;
            }
            return true;
        }

        /// <summary>
        /// Parses the opening "from id[: Type] in source". It first skips the current token, so the
        /// scanner is expected to be on 'from' when ParseQuery is called. The result is a new state
        /// whose Result is the source, or the Cast call built around it. It returns null on any
        /// syntax error.
        /// </summary>
        private static QueryState ParseFromClause(ScopeContext context) {
            context.Parser.Scanner.Next();
            if (!context.Host.CheckUnitFeature(context.Parser, TokenKind.Identifier, OpCode.IdentifierExpected)) {
                return null;
            }
            string key = context.Parser.Scanner.IdentifierKey;
            string name = context.Parser.Scanner.Identifier;
            TypeReference castType = null;
            context.Parser.Scanner.Next();
            if (context.Parser.Scanner.KeywordToken == TokenKind.Colon) {
                context.Parser.Scanner.Next();
                castType = TypeParser.ParseTypeReference(context, null, "", "");
                if (castType == null) {
                    return null;
                }
            }
            if (!context.Host.CheckUnitFeature(context.Parser, TokenKind.In, OpCode.InExpected)) {
                return null;
            }
            context.Parser.Scanner.Next();
            ExpressionNode source = ExpressionParser.ParseFullExpression(context);
            if (source == null) {
                return null;
            }
            StringExpression cast;
            if (castType != null) {
                cast = new StringExpression();
                cast.Expression = source;
                cast.Position.CopyFrom(source.Position);
                cast.Text = "Cast";
                cast.Format = "CAST";
                cast.Argument = new LambdaExpression();
                ((LambdaExpression)cast.Argument).Parameters = new ArgumentList();
                ((LambdaExpression)cast.Argument).Parameters.GenericArguments = new List<TypeReference>(1);
                ((LambdaExpression)cast.Argument).Parameters.GenericArguments.Add(castType);
                source = cast;
            }
            // A fresh state starts non-transparent and not closed, with the transparent counter at
            // zero.
            QueryState state = new QueryState();
            state.Key = key;
            state.Name = name;
            state.Result = source;
            return state;
        }

        /// <summary>
        /// Mutable state threaded through every clause parser of one query. It is created by
        /// ParseFromClause and returned to the caller through ParseQuery.
        /// </summary>
        internal class QueryState {
            /// <summary>
            /// Key of the current range variable. It is replaced by into continuations and by
            /// generated transparent identifiers.
            /// </summary>
            public string Key;
            // The range variable's key as ExpressionParser2 registers it (for each x in ...).
            public string DisplayName { get { return Key; } }
            /// <summary>
            /// Name of the current range variable. Whenever Key changes, this changes with it.
            /// </summary>
            public string Name;
            /// <summary>
            /// Call chain built so far. Each clause makes it the receiver of a new call and stores
            /// that call here.
            /// </summary>
            public ExpressionNode Result;
            /// <summary>
            /// True while the range variable is a generated merge of several variables. It makes
            /// clause parameters use Transparent mode.
            /// </summary>
            public bool IsTransparent;
            /// <summary>
            /// Counter for the next generated identifier. It is never reset within a query, so each
            /// merge receives a new suffix.
            /// </summary>
            public int TransparentCount;
            /// <summary>
            /// Set by select or group without into. After that, no further clause keyword is
            /// accepted.
            /// </summary>
            public bool IsClosed;
            // A merged (transparent) range variable, which a for each over the query cannot take.
            public bool HasIndex { get { return IsTransparent; } }
        }
    }
}
