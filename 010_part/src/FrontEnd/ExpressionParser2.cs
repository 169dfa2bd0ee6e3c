/*
 * Parses the statements of a method body into statement nodes, with one routine per statement
 * form. ParseExpressionList is the hub: it reads statements into a block, dispatches on each
 * statement's first token, and builds exit, break and continue itself. The compound statements
 * call back into ParseExpressionList for their bodies, and the ScopeContext's ContextKind decides
 * which token ends a body and whether it holds one statement or many. All routines share one
 * tokenizer through context.Source.Tokenizer and advance it in place, so each leaves the token
 * after its own part current. Errors, types and coercion go through context.Host, and a routine
 * that cannot recover returns null for its caller to skip ahead.
 */
namespace FrontEnd
{
    using CoreModel;
    using ConstantNode = CodeModel.ConstantInitializer;
    using UnaryOperator = CoreModel.OperatorKind;
    // The statement nodes under the names this file gives them (NodeBase.Base.cs).
    using ArrayCreationNode = global::BreakStatement;
    using YieldNode = global::YieldStatement;
    using CatchClauseNode = global::ExceptItem;
    using AccessMode = global::StatementBlock.AccessMode;
    using ScopeTable = CoreModel.MethodContracts;
    using System.Collections.Generic;
    using Tokens;
    using CodeModel;
    using Core;
    using Prirara.Parsing;
    using Metadata;
    using FutureBridgeBuilder = BranoMex.Prirara.Compiler.FutureBridgeBuilder;

    /// <summary>
    /// Has no fields. Each routine gets its state from the ScopeContext passed in, and nested
    /// bodies mostly get a context made by Derive, while the tokenizer behind context.Source is
    /// shared and advanced by every call.
    /// </summary>
    internal static class ExpressionParser2
    {
        /// <summary>
        /// True for the two contexts whose body is one statement. ParseExpressionList stops after
        /// that statement, and on a semicolon it stops without consuming it, so the semicolon ends
        /// the enclosing statement as well. If branches, case branches and the loop statement use
        /// IfBranch; while, for and with/using/locking bodies, a case's else part and each except
        /// on-clause use LoopBody. Only IfBranch also treats else as the end of its list.
        /// </summary>
        private static bool IsSingleStatement(ScopeContext context)
        {
            return context.Context == ContextKind.IfBranch || context.Context == ContextKind.LoopBody;
        }

        /// <summary>
        /// Parses a case statement, entered on the case keyword. It reads a selector, an optional
        /// type keyword that makes the labels type references, then of. Then come branches of
        /// comma-separated labels (a value label may be a lo..hi range), a colon and one statement
        /// each, then an optional else part and end. For example, case x of 1, 3..5: a; else b; c;
        /// end gives one branch with clauses 1 and 3..5 and body a, and an else block holding b and
        /// c. Returns null after an error, having skipped ahead where it could.
        /// </summary>
        internal static ExprNodeF ParseConditionalBlock(ScopeContext context, ElementBase2 parent)
        {
            ExprNodeF node = new ExprNodeF(parent);
            // Comments waiting before the keyword are attached to this node, as most statement
            // routines here do before reading anything else.
            node.Comments = context.Source.Tokenizer.TakeComments();
            context.Source.Tokenizer.SetStart(node.Position);
            // Steps past case so that the selector expression is current.
            context.Source.Tokenizer.Next();
            ExpressionNode expression = ExpressionParser.ParseFullExpression(context);
            // Branch bodies use IfBranch, so each holds one statement, and an empty body stops at
            // else or end without consuming it.
            ScopeContext bodyContext = context.Derive();
            bodyContext.Context = ContextKind.IfBranch;
            // A selector that fails to parse ends the whole statement: the rest is handed to
            // SkipNestedBlock and null is returned.
            if (expression == null)
            {
                ParseHelpers.SkipNestedBlock(context, 1);
                return null;
            }
            node.Right = expression;
            // A type keyword after the selector switches CaseMode to ByType, where every label is
            // read as a type reference; otherwise labels are values and may be ranges.
            if (context.Source.Tokenizer.Token == TokenKind.Type)
            {
                node.CaseMode = Visibility2.ByType;
                context.Source.Tokenizer.Next();
            }
            else
            {
                node.CaseMode = Visibility2.ByValue;
            }
            // The of keyword is required; without it the error is reported, the rest is skipped
            // and null is returned.
            if (context.Source.Tokenizer.Token != TokenKind.Of)
            {
                context.Host.ReportError(context.Source, OpCode.OfExpected, "");
                ParseHelpers.SkipNestedBlock(context, 1);
                return null;
            }
            // SetMiddle is called while of is still current, before it is consumed.
            context.Source.Tokenizer.SetMiddle(node.Position);
            context.Source.Tokenizer.Next();
            // One pass per branch until end is current; node.Add supplies the new branch before
            // its labels are read.
            do
            {
                CaseBranch branch = node.Add();
                while (true)
                {
                    // ParseFullExpression and ParseNativeTypeReference see CaseLabel set only
                    // while one label is read; savedFlags restores the earlier flags before the
                    // comma check.
                    ModifierFlags savedFlags = context.Flags;
                    context.Flags = context.Flags | ModifierFlags.CaseLabel;
                    if (node.CaseMode == Visibility2.ByValue)
                    {
                        expression = ExpressionParser.ParseFullExpression(context);
                    }
                    else
                    {
                        expression = ExpressionParser.ParseNativeTypeReference(context);
                    }
                    // A failed label is recovered at the next colon. The error flag is set, tokens
                    // are skipped to the colon, and the clause below is still added so the branch
                    // body can be parsed. With no colon ahead, the statement is abandoned.
                    if (expression == null)
                    {
                        context.Host.HasErrors = true;
                        if (!ParseHelpers.SkipUntilToken(context, TokenKind.Colon))
                        {
                            ParseHelpers.SkipNestedBlock(context, 1);
                            return null;
                        }
                    }
                    CaseClause clause = branch.Add();
                    clause.Lower = expression;
                    // A range is read only in ByValue mode: 3..5 stores 3 as Lower and 5 as Upper.
                    // In ByType mode a .. is left unread, which then fails the colon check.
                    if (context.Source.Tokenizer.Token == TokenKind.DotDot && node.CaseMode == Visibility2.ByValue)
                    {
                        context.Source.Tokenizer.Next();
                        expression = ExpressionParser.ParseFullExpression(context);
                        if (expression == null)
                        {
                            context.Host.HasErrors = true;
                            if (!ParseHelpers.SkipUntilToken(context, TokenKind.Colon))
                            {
                                ParseHelpers.SkipNestedBlock(context, 1);
                                return null;
                            }
                        }
                        clause.Upper = expression;
                    }
                    context.Flags = savedFlags;
                    // A comma starts another clause in the same branch, and any other token ends
                    // the branch's label list.
                    if (context.Source.Tokenizer.Token != TokenKind.Comma)
                    {
                        break;
                    }
                    context.Source.Tokenizer.Next();
                }
                // A missing colon reports ColonExpected and returns null without skipping any
                // tokens.
                if (context.Source.Tokenizer.Token != TokenKind.Colon)
                {
                    context.Host.ReportError(context.Source, OpCode.ColonExpected, "");
                    return null;
                }
                context.Source.Tokenizer.Next();
                // The branch body is parsed with node as parent in the IfBranch context, so
                // several statements need a begin block.
                branch.Body = ParseExpressionList(node, bodyContext);
                if (branch.Body == null)
                {
                    return null;
                }
                // One semicolon after a branch body is optional; it is consumed here because a
                // single-statement body leaves it unread.
                if (context.Source.Tokenizer.Token == TokenKind.Semicolon)
                {
                    context.Source.Tokenizer.Next();
                }
                // else holds the remaining statements up to end. The first is parsed as one
                // statement in a LoopBody context, unless it is var, in which case that step is
                // skipped so the declaration loop below handles it.
                if (context.Source.Tokenizer.Token == TokenKind.Else)
                {
                    context.Source.Tokenizer.Next();
                    bodyContext = context.Derive();
                    bodyContext.Context = ContextKind.LoopBody;
                    if (context.Source.Tokenizer.Token != TokenKind.Var)
                    {
                        node.ElseBlock = ParseExpressionList(node, bodyContext);
                        if (node.ElseBlock == null)
                        {
                            return null;
                        }
                        if (context.Source.Tokenizer.Token == TokenKind.Semicolon)
                        {
                            context.Source.Tokenizer.Next();
                        }
                    }
                    // When more follows the first else statement, ElseBlock becomes a BlockNode2
                    // that adopts that statement (its Parent is reset) and then takes var
                    // declarations and statements until end. Each statement needs a semicolon. In
                    // else b; c; end, b is parsed first; c is not end, so b moves into the new
                    // block and c follows it.
                    if (context.Source.Tokenizer.Token != TokenKind.End)
                    {
                        BlockNode2 elseBlock = new BlockNode2(node);
                        if (node.ElseBlock != null)
                        {
                            node.ElseBlock.Parent = elseBlock;
                            elseBlock.Add(node.ElseBlock);
                        }
                        node.ElseBlock = elseBlock;
                        do
                        {
                            if (context.Source.Tokenizer.Token == TokenKind.Var)
                            {
                                DeclarationParser.ParsePropertyDeclaration(bodyContext.Member, bodyContext, elseBlock);
                            }
                            else
                            {
                                ElementBase2 statement = ParseExpressionList(elseBlock, bodyContext);
                                if (statement == null)
                                {
                                    return null;
                                }
                                elseBlock.Add(statement);
                                if (context.Source.Tokenizer.Token == TokenKind.Semicolon)
                                {
                                    context.Source.Tokenizer.Next();
                                }
                                else
                                {
                                    // A missing semicolon is reported, tokens are skipped with
                                    // SkipToMemberBoundary, and a semicolon that is then current
                                    // is consumed, so the loop can go on.
                                    context.Host.ReportError(context.Source, OpCode.SemiColonExpected, "");
                                    ParseHelpers.SkipToMemberBoundary(context);
                                    if (context.Source.Tokenizer.Token == TokenKind.Semicolon)
                                    {
                                        context.Source.Tokenizer.Next();
                                    }
                                }
                            }
                            // End of file inside the else part means end will never come, so
                            // EndExpected is reported and the statement is given up.
                            if (context.Source.Tokenizer.Token == TokenKind.EndOfFile)
                            {
                                context.Host.ReportError(context.Source, OpCode.EndExpected, "");
                                return null;
                            }
                        }
                        while (context.Source.Tokenizer.Token != TokenKind.End);
                    }
                }
            }
            while (context.Source.Tokenizer.Token != TokenKind.End);
            // The end keyword's position goes into EndLocation before end is consumed, leaving the
            // token after the statement current.
            context.Source.Tokenizer.SetStart(node.EndLocation);
            context.Source.Tokenizer.Next();
            return node;
        }

        /// <summary>
        /// Parses a statement that starts with an expression: target := value, or an expression on
        /// its own such as a call. It can return an AssignNode with Target and Value set, or with
        /// only Value. It can also return an AssignNode with neither, for a call that is dropped,
        /// which ParseExpressionStatement then leaves out of the block. Otherwise it returns a
        /// block expression's body, or null after an error.
        /// </summary>
        internal static ElementBase2 ParsePrimary(ScopeContext context, ElementBase2 parent)
        {
            AssignNode node = new AssignNode(parent);
            node.Comments = context.Source.Tokenizer.TakeComments();
            context.Source.Tokenizer.SetStart(node.Position);
            ExpressionNode expression = ExpressionParser.ParseFullExpression(context);
            // CallBinder.Validate is checked first; if it fails, null is returned with nothing
            // skipped here, because ParseExpressionStatement does the skipping.
            if (!CallBinder.Validate(context.Host, context, expression))
            {
                return null;
            }
            if (expression != null)
            {
                // A block expression with no Result stands for statements, so its Body is returned
                // in place of the AssignNode.
                if (expression.ValueKind == ValueKind.Block && ((BlockNode)expression).Result == null)
                {
                    return ((BlockNode)expression).Body;
                }
                // An expression that IsAssignable accepts is either a target followed by :=, or,
                // without :=, one of the two forms that may stand alone below.
                if (context.Host.IsAssignable(context.Member as MethodDefinition, expression, true))
                {
                    TypeReference type;
                    // Without :=, an assignable expression is accepted in two cases. A lambda is
                    // kept as the value. A delegate-typed value is passed to CreateDelegateInvoke
                    // and the result becomes the statement's value. Anything else, or a null
                    // result from CreateDelegateInvoke, is AssignmentExpected and returns null.
                    if (context.Source.Tokenizer.Token != TokenKind.Assign)
                    {
                        if (expression.ValueKind == ValueKind.Lambda)
                        {
                            node.Value = expression;
                            context.Source.Tokenizer.SetEnd(node.Position);
                            return node;
                        }
                        type = context.Host.GetArgumentType(context.Member, expression);
                        if (type != null && type.IsDelegate)
                        {
                            expression = CompilerProject.CreateDelegateInvoke(context, type, expression);
                            if (expression != null)
                            {
                                node.Value = expression;
                                context.Source.Tokenizer.SetEnd(node.Position);
                                return node;
                            }
                        }
                        context.Host.ReportCodedError(context.Source, OpCode.AssignmentExpected, "");
                        return null;
                    }
                    context.Source.Tokenizer.Next();
                    ExpressionNode value = ExpressionParser.ParseFullExpression(context);
                    // The right side is coerced to the target. CoerceExpression may replace value,
                    // so it is passed by ref. In deferred mode (a lambda's body) its names are not
                    // bound yet: the lambda's type inference coerces it.
                    if (context.Source.DeferResolve ? value == null : !CompilerProject.CoerceExpression(context, expression, ref value))
                    {
                        return null;
                    }
                    // Target and Value are stored only after coercion succeeded; a failed right
                    // side returns null above, leaving this node unused.
                    node.Value = value;
                    node.Target = expression;
                    // When Helpers.AreSameConstant matches the value with the target, a
                    // SelfAssignment notice is reported, and the node is still returned as an
                    // assignment.
                    if (Helpers.AreSameConstant(node.Value, node.Target))
                    {
                        context.Host.ReportNotice(node, SignatureFlags.SelfAssignment, "");
                    }
                }
                else
                {
                    // In deferred mode (a lambda's body) a name chain is bound later, by the lambda's
                    // type inference: a call there is kept as the statement's value.
                    if (CompilerProject.IsPureValue(context, expression) || context.Source.DeferResolve && expression.ValueKind == ValueKind.Identifier)
                    {
                        // A call may be kept or dropped. node.Value is set only for calls that
                        // pass the checks below; otherwise the AssignNode comes back empty and is
                        // not added to the block.
                        if (expression.ValueKind == ValueKind.Call)
                        {
                            CallNode call = (CallNode)expression;
                            // A constructor call on a target is accepted only in a constructor's
                            // top-level block, which ParseExpressionList creates as a ScopeBlock2,
                            // and only once there: the first such call becomes the block's Owner.
                            // Outside a ScopeBlock2 it is Value107, once Owner is set it is
                            // Value108, and through implicit self in a value type it is Value259.
                            if (call.Method.Role == MethodKind2.Constructor && call.Target != null)
                            {
                                if (parent == null || !(parent is ScopeBlock2))
                                {
                                    context.Host.ReportError(expression.Position, OpCode.Value107, "");
                                    context.Host.HasErrors = true;
                                }
                                else if (((ScopeBlock2)parent).Owner != null)
                                {
                                    context.Host.ReportError(expression.Position, OpCode.Value108, "");
                                    context.Host.HasErrors = true;
                                }
                                else if (context.Member.DeclaringType.IsValueType && call.IsImplicitSelf)
                                {
                                    context.Host.ReportError(expression.Position, OpCode.Value259, "");
                                    context.Host.HasErrors = true;
                                }
                                else
                                {
                                    ((ScopeBlock2)parent).Owner = node;
                                }
                            }
                            // For the async adapter's WaitMethod or WaitAnyMethod called with
                            // exactly two arguments, a constant second argument has IsLiteral
                            // cleared on its ConstantValue before the call is kept or dropped.
                            if (context.Host.AsyncAdapter != null)
                            {
                                if (call.Method == context.Host.AsyncAdapter.WaitMethod || call.Method == context.Host.AsyncAdapter.WaitAnyMethod)
                                {
                                    if (call.Arguments.Count == 2 && call.Arguments[1].Value.ValueKind == ValueKind.Constant)
                                    {
                                        ((ConstantNode)call.Arguments[1].Value).Value.IsLiteral = false;
                                    }
                                }
                            }
                            // Conditional calls are kept only when Host.KeepConditionalCalls is
                            // set; otherwise the statement's AssignNode stays empty.
                            if (call.Call == CallKind.Conditional)
                            {
                                if (context.Host.KeepConditionalCalls)
                                {
                                    node.Value = expression;
                                }
                            }
                            // An abstract method's call is kept when dispatched virtually: a virtual call, or a
                            // property write or an event's += and -= on a value (not inherited), as ILMethods dispatches it.
                            else if (ParseHelpers.TryBindDependencies(context, call.Method) && (call.IsVirtual || !call.Method.IsAbstract
                                || (call.Kind == CallKind.PropertySetter || call.Kind == CallKind.EventAdd || call.Kind == CallKind.EventRemove) && call.Self != null && call.Self.ValueKind != ValueKind.Inherited))
                            {
                                node.Value = expression;
                            }
                        }
                        else
                        {
                            node.Value = expression;
                        }
                        context.Source.Tokenizer.SetEnd(node.Position);
                        return node;
                    }
                    // The expression cannot stand as a statement. A call is unwrapped to its
                    // Expression first, so the error below is chosen by the inner expression's
                    // kind. New, inherited, await and async expressions return null with no error
                    // reported here.
                    if (expression.ValueKind == ValueKind.Call)
                    {
                        expression = ((CallNode)expression).Expression;
                    }
                    if (expression.ValueKind != ValueKind.New && expression.ValueKind != ValueKind.Inherited && expression.ValueKind != ValueKind.Await && expression.ValueKind != ValueKind.Async)
                    {
                        // An identifier or constant alone gets Value195 with the expression
                        // printed by Printer.Format. A binary expression gets Value140 at its
                        // Operand's position when that position has a file, else at the source's
                        // position.
                        if (expression.ValueKind == ValueKind.Identifier || expression.IsConstantExpression)
                        {
                            context.Host.ReportError(context.Source, OpCode.Value195, global::Compiler.Printing.Printer.Format(context, expression));
                        }
                        else if (expression.ValueKind == ValueKind.Binary)
                        {
                            if (((BinaryNode)expression).Operand.Position.File != null)
                            {
                                context.Host.ReportError(((BinaryNode)expression).Operand.Position, OpCode.Value140, "");
                            }
                            else
                            {
                                context.Host.ReportError(context.Source, OpCode.Value140, "");
                            }
                        }
                        else if (expression.ValueKind == ValueKind.TypeReference)
                        {
                            context.Host.ReportError(context.Source, OpCode.Value212, "");
                        }
                        else
                        {
                            context.Host.ReportError(context.Source, OpCode.VariableExpected, "");
                        }
                    }
                    return null;
                }
                context.Source.Tokenizer.SetEnd(node.Position);
                return node;
            }
            return null;
        }

        /// <summary>
        /// Parses if cond then stmt [else stmt], entered on if; each branch is one statement in an
        /// IfBranch context. Because a then-branch stops at else, else goes to the innermost open
        /// if: in if a then if b then c else d, the inner if takes else d.
        /// </summary>
        internal static ExprNodeC ParseConditionalExpression(ScopeContext context, ElementBase2 parent)
        {
            ExprNodeC node = new ExprNodeC(parent);
            node.Comments = context.Source.Tokenizer.TakeComments();
            context.Source.Tokenizer.SetStart(node.Position);
            context.Source.Tokenizer.Next();
            ExpressionNode condition = ExpressionParser.ParseFullExpression(context);
            // A condition that fails to parse makes the code skip to then, consume it and return
            // null; the caller then skips to a member boundary.
            if (condition == null)
            {
                if (!ParseHelpers.SkipUntilToken(context, TokenKind.Then))
                {
                    return null;
                }
                context.Source.Tokenizer.Next();
                return null;
            }
            node.Value = condition;
            // Unlike while and repeat, which always unwrap a nullable through GetValueMethod, if
            // uses GetValueOrDefaultMethod, and only when SuppressErrors is off. The new
            // CallNode's ResultType is the nullable's first type argument, and the later type
            // check uses it.
            TypeReference type = context.Host.GetArgumentType(context.Member, node.Value);
            if (!context.Source.SuppressErrors && type != null && type.IsNullable)
            {
                CallNode call = new CallNode();
                call.Position.CopyStartFrom(node.Value.Position);
                call.Target = node.Value;
                call.TargetType = type;
                call.Method = ((NullableType)type).GetValueOrDefaultMethod();
                call.Call = CallKind.Direct;
                call.ResultType = ((NullableType)type).TypeArguments[0];
                node.Value = call;
                type = call.ResultType;
            }
            if (!context.Source.SuppressErrors)
            {
                // The condition's type must have TypeCode 1. Any other type, and a null type, is a
                // TypeMismatch whose argument is the described type and Boolean, joined by |.
                if (type == null || type.TypeCode != 1)
                {
                    context.Host.ReportCodedError(context.Source, OpCode.TypeMismatch, context.Host.DescribeType(context.Member, node.Value) + "|Boolean");
                    context.Host.HasErrors = true;
                }
            }
            // then is required; a missing then returns null without skipping.
            if (context.Source.Tokenizer.Token != TokenKind.Then)
            {
                context.Host.ReportError(context.Source, OpCode.ThenExpected, "");
                return null;
            }
            context.Source.Tokenizer.SetMiddle(node.Position);
            context.Source.Tokenizer.Next();
            ScopeContext branchContext = context.Derive();
            branchContext.Context = ContextKind.IfBranch;
            node.ThenBranch = ParseExpressionList(node, branchContext);
            if (node.ThenBranch == null)
            {
                return null;
            }
            // else is optional. Without it ElseBranch stays null, which ParseExpressionList tests
            // when it meets a stray else after this statement.
            if (context.Source.Tokenizer.Token == TokenKind.Else)
            {
                context.Source.Tokenizer.Next();
                branchContext = context.Derive();
                branchContext.Context = ContextKind.IfBranch;
                node.ElseBranch = ParseExpressionList(node, branchContext);
                if (node.ElseBranch == null)
                {
                    return null;
                }
            }
            return node;
        }

        /// <summary>
        /// Builds a WrappedOperand, the same node type used for while. Its condition is a constant
        /// literal made from Host.FBooleanTypeDef rather than a parsed expression, and its body is one
        /// statement.
        /// </summary>
        internal static WrappedOperand ParseNestedGroup(ScopeContext context, ElementBase2 parent)
        {
            WrappedOperand node = new WrappedOperand(parent);
            node.Comments = context.Source.Tokenizer.TakeComments();
            context.Source.Tokenizer.SetStart(node.Position);
            // The condition is a new ConstantNode holding a literal ConstantValue of
            // FBooleanTypeDef. No tokens are read for it, and its start is taken at the loop
            // keyword.
            ExpressionNode condition = new ConstantNode();
            context.Source.Tokenizer.SetStart(condition.Position);
            (condition as ConstantNode).Value = new ConstantValue(context.Host.FBooleanTypeDef);
            (condition as ConstantNode).Value.IsLiteral = true;
            node.Value = condition;
            context.Source.Tokenizer.SetMiddle(node.Position);
            // Consumes the keyword; the body follows directly, with no do.
            context.Source.Tokenizer.Next();
            ScopeContext bodyContext = context.Derive();
            bodyContext.Context = ContextKind.IfBranch;
            node.Statements = ParseExpressionList(node, bodyContext);
            if (node.Statements == null)
            {
                return null;
            }
            // loop begin ... end yields a BlockNode2 whose only item is the begin block, so that
            // inner block becomes the body directly, one nesting level less.
            if (node.Statements is BlockNode2 && ((BlockNode2)node.Statements).Count == 1 && ((BlockNode2)node.Statements)[0] is BlockNode2)
            {
                node.Statements = ((BlockNode2)node.Statements)[0];
            }
            return node;
        }

        /// <summary>
        /// Parses raise [expr], entered on raise. An operand is read only when the next token is an
        /// identifier, self, new or typeof; any other token leaves Exception null, which is the
        /// bare form, and the node is returned.
        /// </summary>
        internal static ExprNodeD ParseIdentifierOperand(ScopeContext context, ElementBase2 parent)
        {
            ExprNodeD node = new ExprNodeD(parent);
            node.Comments = context.Source.Tokenizer.TakeComments();
            context.Source.Tokenizer.SetStart(node.Position);
            context.Source.Tokenizer.Next();
            if (context.Source.Tokenizer.Token == TokenKind.Identifier || context.Source.Tokenizer.Token == TokenKind.Self || context.Source.Tokenizer.Token == TokenKind.New || context.Source.Tokenizer.Token == TokenKind.Typeof)
            {
                ExpressionNode value = ExpressionParser.ParseFullExpression(context);
                if (value == null)
                {
                    return null;
                }
                // There is one warning case. When the operand is a unary minus on a value whose
                // type has TypeCode 13, and the negation's type is not compatible with
                // FStringTypeDef, the RaiseValue issue is reported at the raise statement. The
                // operand is stored either way.
                if (value is UnaryNode && ((UnaryNode)value).Operator == UnaryOperator.Minus && context.Host.GetArgumentType(context.Member, ((UnaryNode)value).Operand) != null && context.Host.GetArgumentType(context.Member, ((UnaryNode)value).Operand).TypeCode == 13 && !context.Host.IsCompatible(((UnaryNode)value).Type, context.Host.FStringTypeDef))
                {
                    context.Host.ReportIssue(node.Position, ElementType.RaiseValue, "");
                }
                node.Exception = value;
            }
            context.Source.Tokenizer.SetEnd(node.Position);
            return node;
        }

        /// <summary>
        /// Parses repeat stmts until cond, entered on repeat. The body is a RepeatBody list, which
        /// takes any number of statements and stops at until without consuming it. The condition
        /// then follows until and is stored as Value.
        /// </summary>
        internal static StateExpression ParseElementAccess(ScopeContext context, ElementBase2 parent)
        {
            StateExpression node = new StateExpression(parent);
            node.Comments = context.Source.Tokenizer.TakeComments();
            context.Source.Tokenizer.SetStart(node.Position);
            context.Source.Tokenizer.Next();
            ScopeContext bodyContext = context.Derive();
            bodyContext.Context = ContextKind.RepeatBody;
            node.Statements = ParseExpressionList(node, bodyContext);
            if (node.Statements == null)
            {
                return null;
            }
            // node.States spans the until part: its start is taken at until and its end after the
            // condition.
            context.Source.Tokenizer.SetStart(node.States);
            context.Source.Tokenizer.Next();
            // A nullable condition is read through GetValueMethod, as in while, and regardless of
            // SuppressErrors.
            ExpressionNode condition = ExpressionParser.ParseFullExpression(context);
            TypeReference type = context.Host.GetArgumentType(context.Member, condition);
            if (type != null && type.IsNullable)
            {
                CallNode call = new CallNode();
                call.Position.CopyStartFrom(condition.Position);
                call.Target = condition;
                call.TargetType = type;
                call.Method = ((NullableType)type).GetValueMethod();
                call.Call = CallKind.Direct;
                call.ResultType = ((NullableType)type).TypeArguments[0];
                condition = call;
                type = call.ResultType;
            }
            if (!context.Source.SuppressErrors)
            {
                if (type == null || type.TypeCode != 1)
                {
                    context.Host.ReportCodedError(context.Source, OpCode.TypeMismatch, context.Host.DescribeType(context.Member, condition) + "|Boolean");
                    context.Host.HasErrors = true;
                }
            }
            context.Source.Tokenizer.SetEnd(node.States);
            if (condition == null)
            {
                return null;
            }
            node.Value = condition;
            return node;
        }

        /// <summary>
        /// Runs ParsePrimary and adds its result to block. On null it sets HasErrors and skips to a
        /// member boundary. An AssignNode with neither Target nor Value (a dropped call) is not
        /// added but is still returned, so the caller sees a non-null statement.
        /// </summary>
        private static ElementBase2 ParseExpressionStatement(ScopeContext context, BlockNode2 block)
        {
            ElementBase2 statement = ParsePrimary(context, block);
            if (statement == null)
            {
                context.Host.HasErrors = true;
                ParseHelpers.SkipToMemberBoundary(context);
            }
            else if (statement is AssignNode)
            {
                if (((AssignNode)statement).Target != null || ((AssignNode)statement).Value != null)
                {
                    block.Add(statement);
                }
            }
            else
            {
                block.Add(statement);
            }
            return statement;
        }

        /// <summary>
        /// Parses statements into a new block until a token ends the current context. It returns
        /// null on an unrecoverable error, and the caller then decides how to skip ahead. A
        /// non-null Member is assumed to be a MethodDefinition.
        /// </summary>
        // The token a statement starts with; the statement words the scanner gives as soft
        // keywords (an identifier with the keyword in SoftToken) count as their keyword here.
        private static TokenKind StatementToken(ScopeContext context)
        {
            // ParseLocalDeclaration reads its keyword through this method too, to tell using and
            // locking from with.
            switch (context.Source.Tokenizer.SoftToken)
            {
                case TokenKind.Ensure:
                case TokenKind.Loop:
                case TokenKind.Exit:
                case TokenKind.Yield:
                case TokenKind.Using:
                case TokenKind.Locking:
                case TokenKind.Break:
                case TokenKind.Continue:
                    return context.Source.Tokenizer.SoftToken;
            }
            return context.Source.Tokenizer.Token;
        }

        /// <summary>
        /// The context decides where the list starts and what ends it. For MethodBody, MainBlock
        /// and Block, the current token is consumed first. In other contexts the caller has already
        /// moved past the token that introduces the body: then, do, else, a colon and the like. A
        /// list can end at a terminating token, which it leaves current for the owning statement.
        /// In a single-statement context it can also end after one statement.
        /// </summary>
        internal static ElementBase2 ParseExpressionList(ElementBase2 parent, ScopeContext context)
        {
            BlockNode2 block;
            // The top-level block of a constructor's body (parent null) is a ScopeBlock2, whose
            // Owner ParsePrimary fills with the constructor call made on a target.
            if (parent == null && context.Member != null && ((MethodDefinition)context.Member).Role == MethodKind2.Constructor)
            {
                block = new ScopeBlock2(parent);
            }
            else
            {
                block = new BlockNode2(parent);
            }
            // context.Mode points at the block being filled while its statements are parsed.
            context.Mode = block;
            context.Source.Tokenizer.SetStart(block.Position);
            if (context.Context == ContextKind.MethodBody || context.Context == ContextKind.MainBlock || context.Context == ContextKind.Block)
            {
                context.Source.Tokenizer.Next();
            }
            // done ends the loop. separatorOptional is reset on each pass and, when set, lets the
            // statement just parsed skip the semicolon check at the bottom.
            bool done = false;
            bool separatorOptional = false;
            while (!done)
            {
                separatorOptional = false;
                ElementBase2 statement = null;
                switch (StatementToken(context))
                {
                    // A token that starts a declaration, or the end of the file, means the end of
                    // this list was never found, so the list is abandoned with EndExpected.
                    case TokenKind.EndOfFile:
                    case TokenKind.Function:
                    case TokenKind.Procedure:
                    case TokenKind.Type:
                    case TokenKind.Constructor:
                    case TokenKind.Operator:
                        context.Host.ReportError(context.Source, OpCode.EndExpected, "");
                        return null;
                    // Tokens that can begin an expression go to ParseExpressionStatement, which
                    // adds the statement to the block itself.
                    case TokenKind.Identifier:
                    case TokenKind.OpenParen:
                    case TokenKind.Inherited:
                    case TokenKind.Nil:
                    case TokenKind.Self:
                    case TokenKind.New:
                    case TokenKind.Result:
                    case TokenKind.True:
                    case TokenKind.False:
                    case TokenKind.From:
                    case TokenKind.Typeof:
                    case TokenKind.Await:
                        statement = ParseExpressionStatement(context, block);
                        if (IsSingleStatement(context))
                        {
                            done = true;
                        }
                        break;
                    // In a multi-statement list, the semicolon is consumed as a separator. In a
                    // single-statement context it is left current and ends the list, so in if a
                    // then ; the then-branch is empty and the semicolon ends the if as well.
                    case TokenKind.Semicolon:
                        if (!IsSingleStatement(context))
                        {
                            context.Source.Tokenizer.Next();
                        }
                        separatorOptional = true;
                        if (IsSingleStatement(context))
                        {
                            done = true;
                        }
                        break;
                    // begin opens a nested Block list that stops at end without consuming it. end
                    // is consumed here, with Info given its start before and its end after, so
                    // Info covers the end keyword. A failed nested list only sets HasErrors.
                    case TokenKind.Begin:
                        {
                            ScopeContext innerContext = context.Derive();
                            innerContext.Context = ContextKind.Block;
                            statement = ParseExpressionList(block, innerContext);
                            if (statement == null)
                            {
                                context.Host.HasErrors = true;
                            }
                            else
                            {
                                block.Add(statement);
                            }
                            if (statement is BlockNode2)
                            {
                                context.Source.Tokenizer.SetStart(((BlockNode2)statement).Info);
                            }
                            context.Source.Tokenizer.Next();
                            if (statement is BlockNode2)
                            {
                                context.Source.Tokenizer.SetEnd(((BlockNode2)statement).Info);
                            }
                            if (IsSingleStatement(context))
                            {
                                done = true;
                            }
                            break;
                        }
                    // A case statement is added unless ParseConditionalBlock returned null, which
                    // only sets HasErrors because that routine has already reported and skipped.
                    case TokenKind.Case:
                        statement = ParseConditionalBlock(context, block);
                        if (statement == null)
                        {
                            context.Host.HasErrors = true;
                        }
                        else
                        {
                            block.Add(statement);
                        }
                        if (IsSingleStatement(context))
                        {
                            done = true;
                        }
                        break;
                    // else ends an IfBranch list and is left for the if or case that owns the
                    // branch. Anywhere else it is an error. It is Value183 when the previous
                    // statement is an if with no else, as in if a then b; else c, where the
                    // semicolon already ended the if. Otherwise it is IdentifierExpected. Tokens
                    // are then skipped to end, or to a member boundary in a single-statement list.
                    case TokenKind.Else:
                        if (context.Context == ContextKind.IfBranch)
                        {
                            done = true;
                            separatorOptional = true;
                            break;
                        }
                        context.Source.Tokenizer.Next();
                        if (block != null && block.Count > 0 && block[block.Count - 1] is ExprNodeC && ((ExprNodeC)block[block.Count - 1]).ElseBranch == null)
                        {
                            context.Host.ReportError(context.Source, OpCode.Value183, "");
                            context.Host.HasErrors = true;
                        }
                        else
                        {
                            context.Host.ReportError(context.Source, OpCode.IdentifierExpected, "");
                            context.Host.HasErrors = true;
                        }
                        if (IsSingleStatement(context))
                        {
                            ParseHelpers.SkipToMemberBoundary(context);
                        }
                        else
                        {
                            ParseHelpers.SkipUntilToken(context, TokenKind.End);
                        }
                        break;
                    // end closes the list in the contexts named here and is left current for the
                    // caller to consume. In other contexts, such as RepeatBody and TryBody, it is
                    // reported as IdentifierExpected but still ends the list.
                    case TokenKind.End:
                        if (context.Context == ContextKind.ExceptBody || context.Context == ContextKind.MainBlock || context.Context == ContextKind.Block || context.Context == ContextKind.IfBranch || context.Context == ContextKind.MethodBody || context.Context == ContextKind.LoopBody)
                        {
                            separatorOptional = true;
                            done = true;
                        }
                        else
                        {
                            context.Host.ReportError(context.Source, OpCode.IdentifierExpected, "");
                            done = true;
                        }
                        break;
                    // for, loop and while set separatorOptional outside single-statement contexts,
                    // so the semicolon check is skipped after them.
                    case TokenKind.For:
                        statement = ParseForStatement(context, block);
                        if (statement == null)
                        {
                            context.Host.HasErrors = true;
                        }
                        else
                        {
                            block.Add(statement);
                        }
                        if (IsSingleStatement(context))
                        {
                            done = true;
                        }
                        else
                        {
                            separatorOptional = true;
                        }
                        break;
                    // When ParseConditionalExpression returns null, tokens are skipped to a member
                    // boundary rather than only setting HasErrors.
                    case TokenKind.If:
                        statement = ParseConditionalExpression(context, block);
                        if (statement == null)
                        {
                            ParseHelpers.SkipToMemberBoundary(context);
                        }
                        else
                        {
                            block.Add(statement);
                        }
                        if (IsSingleStatement(context))
                        {
                            done = true;
                        }
                        break;
                    // ensure is accepted only in a method body, where it starts the
                    // postconditions. context.Children is cleared, the method gets a Contracts
                    // object if it has none, and a fresh Postconditions list is filled by
                    // ParseContractList. It must be followed by end, which closes the body on the
                    // next pass. Otherwise, or outside a method body, EndExpected is reported and
                    // the list returns null.
                    case TokenKind.Ensure:
                        if (context.Context == ContextKind.MethodBody)
                        {
                            context.Source.Tokenizer.Next();
                            context.Children.Clear();
                            if (((MethodDefinition)context.Member).Contracts == null)
                            {
                                ((MethodDefinition)context.Member).Contracts = new ScopeTable();
                            }
                            ((MethodDefinition)context.Member).Contracts.Postconditions = new ContractList();
                            if (!DeclarationParser.ParseContractList(context, ((MethodDefinition)context.Member).Contracts.Postconditions, true))
                            {
                                ParseHelpers.SkipUntilToken(context, TokenKind.End);
                            }
                            if (context.Source.Tokenizer.Token == TokenKind.End)
                            {
                                break;
                            }
                        }
                        context.Host.ReportError(context.Source, OpCode.EndExpected, "");
                        return null;
                    // A try statement is added unless ParseSwitchBlock returned null, in which
                    // case tokens are skipped to a member boundary.
                    case TokenKind.Try:
                        statement = ParseSwitchBlock(context, block);
                        if (statement == null)
                        {
                            ParseHelpers.SkipToMemberBoundary(context);
                        }
                        else
                        {
                            block.Add(statement);
                        }
                        if (IsSingleStatement(context))
                        {
                            done = true;
                        }
                        break;
                    // raise is parsed by ParseIdentifierOperand, which reads at most one operand.
                    case TokenKind.Raise:
                        statement = ParseIdentifierOperand(context, block);
                        if (statement == null)
                        {
                            ParseHelpers.SkipToMemberBoundary(context);
                        }
                        block.Add(statement);
                        if (IsSingleStatement(context))
                        {
                            done = true;
                        }
                        break;
                    // except and finally end the list of a try body or an except body, and any
                    // single-statement list. Elsewhere they are reported as EndExpected and tokens
                    // are skipped to end.
                    case TokenKind.Except:
                    case TokenKind.Finally:
                        if (context.Context == ContextKind.TryBody || context.Context == ContextKind.ExceptBody || IsSingleStatement(context))
                        {
                            done = true;
                            break;
                        }
                        context.Host.ReportError(context.Source, OpCode.EndExpected, "");
                        if (IsSingleStatement(context))
                        {
                            uint offset = context.Source.Tokenizer.Offset;
                            ParseHelpers.SkipToMemberBoundary(context);
                            if (context.Source.Tokenizer.Offset == offset)
                            {
                                context.Source.Tokenizer.Next();
                            }
                            break;
                        }
                        ParseHelpers.SkipUntilToken(context, TokenKind.End);
                        break;
                    // until ends a RepeatBody list and any single-statement list; elsewhere it is
                    // IdentifierExpected and tokens are skipped to end.
                    case TokenKind.Until:
                        if (context.Context == ContextKind.RepeatBody || IsSingleStatement(context))
                        {
                            done = true;
                            break;
                        }
                        context.Host.ReportError(context.Source, OpCode.IdentifierExpected, "");
                        ParseHelpers.SkipUntilToken(context, TokenKind.End);
                        break;
                    // repeat is parsed by ParseElementAccess, loop by ParseNestedGroup and while
                    // by ParseWhileStatement; only a non-null result is added.
                    case TokenKind.Repeat:
                        statement = ParseElementAccess(context, block);
                        if (statement == null)
                        {
                            context.Host.HasErrors = true;
                        }
                        else
                        {
                            block.Add(statement);
                        }
                        if (IsSingleStatement(context))
                        {
                            done = true;
                        }
                        break;
                    case TokenKind.Loop:
                        statement = ParseNestedGroup(context, block);
                        if (statement == null)
                        {
                            context.Host.HasErrors = true;
                        }
                        else
                        {
                            block.Add(statement);
                        }
                        if (IsSingleStatement(context))
                        {
                            done = true;
                        }
                        else
                        {
                            separatorOptional = true;
                        }
                        break;
                    case TokenKind.While:
                        statement = ParseWhileStatement(context, block);
                        if (statement == null)
                        {
                            context.Host.HasErrors = true;
                        }
                        else
                        {
                            block.Add(statement);
                        }
                        if (IsSingleStatement(context))
                        {
                            done = true;
                        }
                        else
                        {
                            separatorOptional = true;
                        }
                        break;
                    // exit becomes a ReferenceTemp that is added at once. It takes a value only
                    // when the next token cannot follow a statement (semicolon, finally, except,
                    // else, end, until). The value is coerced to the member's return type and the
                    // node's end is stretched to the value's. A failed coercion sets HasErrors,
                    // but the value is still stored.
                    case TokenKind.Exit:
                        statement = new ReferenceTemp(block);
                        statement.Comments = context.Source.Tokenizer.TakeComments();
                        context.Source.Tokenizer.SetStart(statement.Position);
                        block.Add(statement);
                        context.Source.Tokenizer.Next();
                        if (context.Source.Tokenizer.Token != TokenKind.Semicolon && context.Source.Tokenizer.Token != TokenKind.Finally && context.Source.Tokenizer.Token != TokenKind.Except && context.Source.Tokenizer.Token != TokenKind.Else && context.Source.Tokenizer.Token != TokenKind.End && context.Source.Tokenizer.Token != TokenKind.Until)
                        {
                            ExpressionNode value = ExpressionParser.ParseFullExpression(context);
                            if (value == null)
                            {
                                context.Host.HasErrors = true;
                            }
                            else
                            {
                                if (!context.Host.CoerceExpression(context, context.Member.Signature.ReturnType, ref value))
                                {
                                    context.Host.HasErrors = true;
                                }
                                ((ReferenceTemp)statement).Value = value;
                                statement.Position.CopyEndFrom(value);
                            }
                        }
                        if (IsSingleStatement(context))
                        {
                            done = true;
                        }
                        break;
                    // ParseQueryClause adds its own node, or the loop it builds, to the block, so
                    // nothing is added here.
                    case TokenKind.Yield:
                        statement = ParseQueryClause(context, block);
                        if (IsSingleStatement(context))
                        {
                            done = true;
                        }
                        break;
                    // with, using and locking share ParseLocalDeclaration; using and locking
                    // arrive as soft keywords mapped by StatementToken.
                    case TokenKind.With:
                    case TokenKind.Using:
                    case TokenKind.Locking:
                        statement = ParseLocalDeclaration(context, block);
                        if (statement == null)
                        {
                            ParseHelpers.SkipToMemberBoundary(context);
                        }
                        else
                        {
                            block.Add(statement);
                        }
                        if (IsSingleStatement(context))
                        {
                            done = true;
                        }
                        break;
                    case TokenKind.Break:
                        // break is a BreakStatement (ArrayCreationNode here) and continue a
                        // ContinueStatement. Neither takes an operand.
                        statement = new ArrayCreationNode(block);
                        context.Source.Tokenizer.SetStart(statement.Position);
                        block.Add(statement);
                        context.Source.Tokenizer.Next();
                        if (IsSingleStatement(context))
                        {
                            done = true;
                        }
                        break;
                    case TokenKind.Continue:
                        statement = new ContinueStatement(block);
                        context.Source.Tokenizer.SetStart(statement.Position);
                        block.Add(statement);
                        context.Source.Tokenizer.Next();
                        if (IsSingleStatement(context))
                        {
                            done = true;
                        }
                        break;
                    // A var declaration goes straight into the block through
                    // ParsePropertyDeclaration, whose result is not checked, and no semicolon
                    // check follows it.
                    case TokenKind.Var:
                        DeclarationParser.ParsePropertyDeclaration(context.Member, context, block);
                        if (IsSingleStatement(context))
                        {
                            done = true;
                        }
                        separatorOptional = true;
                        break;
                    // Other tokens start a statement only in the keyword-and-lookahead forms
                    // listed: async of, parallel async, future async of, sequence of <, or an At
                    // token. These are parsed as expression statements. Any other token abandons
                    // the list with IdentifierExpected.
                    default:
                        if ((context.Source.Tokenizer.KeywordToken == TokenKind.Async && context.Source.Tokenizer.Peek() == TokenKind.Of)
                            || (context.Source.Tokenizer.KeywordToken == TokenKind.Parallel && context.Source.Tokenizer.Peek() == TokenKind.Async)
                            || (context.Source.Tokenizer.KeywordToken == TokenKind.Future && context.Source.Tokenizer.Peek(TokenKind.Async, TokenKind.Of))
                            || context.Source.Tokenizer.Token == TokenKind.At
                            || (context.Source.Tokenizer.KeywordToken == TokenKind.Sequence && context.Source.Tokenizer.Peek(TokenKind.Of, TokenKind.LessThan)))
                        {
                            statement = ParseExpressionStatement(context, block);
                            if (IsSingleStatement(context))
                            {
                                done = true;
                            }
                        }
                        else
                        {
                            context.Host.ReportError(context.Source, OpCode.IdentifierExpected, "");
                            return null;
                        }
                        break;
                }
                // A pending Hint moves the statement's start line and column, but not its offset,
                // to the hint's end when the statement starts after it. The hint serves at most
                // one statement, since it is cleared next.
                if (context.Hint != null && statement != null && statement.Position.StartOffset > context.Hint.Position.EndOffset)
                {
                    statement.Position.StartLine = context.Hint.Position.EndLine;
                    statement.Position.StartColumn = context.Hint.Position.EndColumn;
                }
                context.Hint = null;
                // After a statement, the current token must be a semicolon or a list terminator
                // (end, else, until, finally, except, or a soft ensure), unless separatorOptional
                // is set. The error is placed at the previous token, where the separator was due.
                // Recovery skips to a member boundary, and if that fails the list is abandoned.
                if (context.Source.Tokenizer.Token != TokenKind.Semicolon && context.Source.Tokenizer.Token != TokenKind.End && context.Source.Tokenizer.Token != TokenKind.Else && context.Source.Tokenizer.Token != TokenKind.Until && context.Source.Tokenizer.Token != TokenKind.Finally && context.Source.Tokenizer.Token != TokenKind.Except && context.Source.Tokenizer.SoftToken != TokenKind.Ensure && !separatorOptional)
                {
                    global::Compiler.CompilerMessage message = context.Host.ReportError(context.Source, OpCode.SemiColonExpected, "");
                    message.SetSource(context.Source.FileName, (int)context.Source.Tokenizer.PreviousOffset, (int)context.Source.Tokenizer.PreviousLine, (int)context.Source.Tokenizer.PreviousColumn);
                    message.SetPosition((int)context.Source.Tokenizer.PreviousOffset, (int)context.Source.Tokenizer.PreviousLine, (int)context.Source.Tokenizer.PreviousColumn);
                    context.Host.HasErrors = true;
                    if (!ParseHelpers.SkipToMemberBoundary(context))
                    {
                        return null;
                    }
                }
            }
            // A method or main-program body also reads its closing end here. end goes into the
            // member's EndLocation and is consumed, and AtEnd is set. The next token must be a
            // period for the main block or a semicolon for a method, and it is consumed too. Other
            // lists leave end to their caller and only stretch the block's position to its last
            // non-null statement.
            if (context.Context == ContextKind.MainBlock || context.Context == ContextKind.MethodBody)
            {
                context.Source.Tokenizer.SetStart(((MethodDefinition)context.Member).EndLocation);
                context.Source.Tokenizer.Next();
                context.Source.Tokenizer.AtEnd = true;
                if (context.Context == ContextKind.MainBlock && context.Source.Tokenizer.Token != TokenKind.Period)
                {
                    context.Host.ReportError(context.Source, OpCode.EndPeriodExpected, "");
                    return null;
                }
                if (context.Context == ContextKind.MethodBody && context.Source.Tokenizer.Token != TokenKind.Semicolon)
                {
                    context.Host.ReportError(context.Source, OpCode.SemiColonExpected, "");
                    return null;
                }
                context.Source.Tokenizer.SetMiddle(((MethodDefinition)context.Member).EndLocation);
                context.Source.Tokenizer.Next();
            }
            else if (block.Count != 0 && block[block.Count - 1] != null)
            {
                block.Position.CopyEndFrom(block[block.Count - 1].Position);
            }
            return block;
        }

        /// <summary>
        /// Parses yield expr, entered on yield, in an iterator method's body. The node joins the
        /// iterator's YieldStatements and its value is coerced to the element type. A value that
        /// instead fits a sequence of the element type is yielded element by element. A for-each
        /// loop around the yield node is built over that value, added to parent and returned in the
        /// yield node's place.
        /// </summary>
        internal static ElementBase2 ParseQueryClause(ScopeContext context, BlockNode2 parent)
        {
            YieldNode node = new YieldNode(parent);
            node.Comments = context.Source.Tokenizer.TakeComments();
            context.Source.Tokenizer.SetStart(node.Position);
            context.Source.Tokenizer.Next();
            ExpressionNode value = ExpressionParser.ParseFullExpression(context);
            // A missing value, or a method with no Iterator, sets HasErrors; in both cases the
            // node is still added to parent, without a Yielded value.
            if (value == null)
            {
                context.Host.HasErrors = true;
            }
            else if (((MethodDefinition)context.Member).Iterator == null)
            {
                context.Host.HasErrors = true;
                context.Host.ReportError(context.Source, OpCode.YieldOnlyWorksInIteratorMethod, "");
            }
            else
            {
                ((MethodDefinition)context.Member).Iterator.YieldStatements.Add(node);
                TypeReference elementType = ((MethodDefinition)context.Member).Iterator.Owner.Signature.ElementType;
                // The body is MoveNext's: it sees the element type in the enumerator's type parameters.
                if (elementType != null)
                    elementType = ((MethodDefinition)context.Member).ClosureClass.Current.Field.Type;
                // Coercion may replace value. A failure only sets HasErrors, and the compatibility
                // test below then chooses between yielding the value and looping over it.
                if (!context.Host.CoerceExpression(context, elementType, ref value))
                {
                    context.Host.HasErrors = true;
                }
                TypeReference valueType = context.Host.GetArgumentType(context.Member, value);
                // With element type Integer, a value compatible with the sequence type of Integer
                // gets a loop whose variable has type Integer, and each pass yields that variable
                // through loop.Right. When Host.SequenceType is null, the value is kept as it is.
                if (!context.Host.IsCompatible(elementType, valueType, (IList<TypeReference>)null, true) && context.Host.SequenceType != null)
                {
                    SequenceType sequence = new SequenceType(context.Host, context.Host.SequenceType, elementType);
                    if (context.Host.IsCompatible(sequence, valueType, (IList<TypeReference>)null, true))
                    {
                        // The loop is the NegatedConditional that ParseForStatement uses for
                        // for-each loops. Body is the loop variable, Right the expression that
                        // reads it, Guard the value, and Statements a new block holding the yield
                        // node.
                        NegatedConditional loop = new NegatedConditional(parent);
                        loop.Body = new ArgumentItem();
                        loop.Body.Type = elementType;
                        loop.Right = new ExpressionWrapper(loop.Body);
                        loop.Guard = value;
                        loop.Statements = new BlockNode2(loop);
                        ((BlockNode2)loop.Statements).Add(node);
                        node.Yielded = loop.Right;
                        parent.Add(loop);
                        return loop;
                    }
                    // When neither the element type nor a sequence of it fits, a TypeMismatch
                    // names both types, and the value is still stored as Yielded.
                    context.Host.ReportCodedError(context.Source, OpCode.TypeMismatch, context.Host.DescribeType(context.Member, value) + "|" + Helpers.GetDisplayTypeName(elementType));
                    context.Host.HasErrors = true;
                }
                node.Yielded = value;
            }
            parent.Add(node);
            return node;
        }

        /// <summary>
        /// Parses try, entered on try. A TryBody list of statements comes first, then either except
        /// with an optional finally after it, or finally with an optional except after it, then
        /// end. A finally after except goes into First and a finally before except into Second, so
        /// the two orders stay apart. Failed parts only set HasErrors, and a missing end returns
        /// null. With neither except nor finally after the body, the node is returned as it is.
        /// </summary>
        internal static PairNode ParseSwitchBlock(ScopeContext context, ElementBase2 parent)
        {
            PairNode node = new PairNode(parent);
            context.Source.Tokenizer.SetStart(node.Position);
            context.Source.Tokenizer.Next();
            ScopeContext blockContext = context.Derive();
            blockContext.Context = ContextKind.TryBody;
            node.Statements = ParseExpressionList(node, blockContext);
            if (node.Statements == null)
            {
                context.Host.HasErrors = true;
            }
            if (context.Source.Tokenizer.Token == TokenKind.Except)
            {
                blockContext = context.Derive();
                blockContext.Context = ContextKind.ExceptBody;
                // ParseCatchClauses consumes except itself and stops at finally or end.
                node.Symbol = ParseCatchClauses(blockContext, node);
                if (node.Symbol == null)
                {
                    context.Host.HasErrors = true;
                }
                if (context.Source.Tokenizer.Token == TokenKind.Finally)
                {
                    blockContext = context.Derive();
                    blockContext.Context = ContextKind.ExceptBody;
                    context.Source.Tokenizer.Next();
                    node.First = ParseExpressionList(node, blockContext);
                    if (node.First == null)
                    {
                        context.Host.HasErrors = true;
                    }
                    if (context.Source.Tokenizer.Token != TokenKind.End)
                    {
                        context.Host.ReportError(context.Source, OpCode.EndExpected, "");
                        return null;
                    }
                }
                else if (context.Source.Tokenizer.Token != TokenKind.End)
                {
                    context.Host.ReportError(context.Source, OpCode.EndExpected, "");
                    return null;
                }
                // Consumes end, leaving the token after the try statement current.
                context.Source.Tokenizer.Next();
            }
            else if (context.Source.Tokenizer.Token == TokenKind.Finally)
            {
                context.Source.Tokenizer.Next();
                blockContext = context.Derive();
                blockContext.Context = ContextKind.ExceptBody;
                node.Second = ParseExpressionList(node, blockContext);
                if (node.Second == null)
                {
                    context.Host.HasErrors = true;
                }
                if (context.Source.Tokenizer.Token == TokenKind.Except)
                {
                    blockContext = context.Derive();
                    blockContext.Context = ContextKind.ExceptBody;
                    node.Symbol = ParseCatchClauses(blockContext, node);
                    if (node.Symbol == null)
                    {
                        context.Host.HasErrors = true;
                    }
                    if (context.Source.Tokenizer.Token != TokenKind.End)
                    {
                        context.Host.ReportError(context.Source, OpCode.EndExpected, "");
                        return null;
                    }
                }
                else if (context.Source.Tokenizer.Token != TokenKind.End)
                {
                    context.Host.ReportError(context.Source, OpCode.EndExpected, "");
                    return null;
                }
                context.Source.Tokenizer.Next();
            }
            return node;
        }

        /// <summary>
        /// Parses while cond do stmt, entered on while. A condition that fails to parse is
        /// recovered at do, and with no do ahead null is returned. The body is one statement in a
        /// LoopBody context.
        /// </summary>
        internal static WrappedOperand ParseWhileStatement(ScopeContext context, ElementBase2 parent)
        {
            WrappedOperand node = new WrappedOperand(parent);
            node.Comments = context.Source.Tokenizer.TakeComments();
            context.Source.Tokenizer.SetStart(node.Position);
            context.Source.Tokenizer.Next();
            ExpressionNode condition = ExpressionParser.ParseFullExpression(context);
            if (condition == null && !ParseHelpers.SkipUntilToken(context, TokenKind.Do))
            {
                return null;
            }
            node.Value = condition;
            TypeReference type = context.Host.GetArgumentType(context.Member, node.Value);
            // A nullable condition is read through GetValueMethod, as in repeat, even when
            // SuppressErrors is on; only the type check depends on it.
            if (type != null && type.IsNullable)
            {
                CallNode call = new CallNode();
                call.Position.CopyStartFrom(node.Value.Position);
                call.Target = node.Value;
                call.TargetType = type;
                call.Method = ((NullableType)type).GetValueMethod();
                call.Call = CallKind.Direct;
                call.ResultType = ((NullableType)type).TypeArguments[0];
                node.Value = call;
                type = call.ResultType;
            }
            if (!context.Source.SuppressErrors)
            {
                if (type == null || type.TypeCode != 1)
                {
                    context.Host.ReportCodedError(context.Source, OpCode.TypeMismatch, context.Host.DescribeType(context.Member, node.Value) + "|Boolean");
                    context.Host.HasErrors = true;
                }
            }
            // A missing do is reported and tokens are skipped to the next do; the statement is
            // abandoned only when there is none.
            if (context.Source.Tokenizer.Token != TokenKind.Do)
            {
                context.Host.ReportError(context.Source, OpCode.DoExpected, "");
                if (!ParseHelpers.SkipUntilToken(context, TokenKind.Do))
                {
                    return null;
                }
            }
            context.Source.Tokenizer.Next();
            context.Source.Tokenizer.SetEnd(node.Position);
            ScopeContext bodyContext = context.Derive();
            bodyContext.Context = ContextKind.LoopBody;
            node.Statements = ParseExpressionList(node, bodyContext);
            if (node.Statements == null)
            {
                return null;
            }
            return node;
        }

        /// <summary>
        /// Parses with, using or locking, entered on the keyword: one or more items, then do and
        /// one statement. An item is name := expr, name : Type [pinned] := expr, or a bare
        /// expression. Items are ArgumentItems in a StatementBlock, and named items, plus unnamed
        /// with items, are registered in the body's context. Only plain with takes more items after
        /// a comma. When no item failed, ExpressionVerifier.LowerSpecialCall completes the node.
        /// </summary>
        internal static StatementBlock ParseLocalDeclaration(ScopeContext context, ElementBase2 parent)
        {
            bool failed = false;
            TokenKind keyword = StatementToken(context); // using and locking are soft keywords
            StatementBlock node = new StatementBlock(parent);
            if (keyword == TokenKind.Using)
            {
                node.Mode = AccessMode.Using;
            }
            else if (keyword == TokenKind.Locking)
            {
                node.Mode = AccessMode.Locking;
            }
            else
            {
                node.Mode = AccessMode.Empty;
            }
            node.Comments = context.Source.Tokenizer.TakeComments();
            context.Source.Tokenizer.SetStart(node.Position);
            context.Source.Tokenizer.Next();
            ScopeContext bodyContext = context.Derive();
            bodyContext.Context = ContextKind.LoopBody;
            // with matching sets IsEnabled, and such a node takes a single item because the comma
            // loop below ends when IsEnabled is set.
            if (keyword == TokenKind.With && context.Source.Tokenizer.KeywordToken == TokenKind.Matching)
            {
                node.IsEnabled = true;
                context.Source.Tokenizer.Next();
            }
            while (true)
            {
                TypeReference declaredType;
                ArgumentItem item = new ArgumentItem();
                // using and locking items are read-only; with items are not.
                item.IsReadOnly = keyword != TokenKind.With;
                // The saved position lets an identifier that is not followed by := or : be given
                // back and read again as the start of a bare expression, as in with obj.Field do.
                context.Source.Tokenizer.SavePosition();
                bool pinned = false;
                string name;
                string displayName;
                if (context.Source.Tokenizer.Token == TokenKind.Identifier)
                {
                    name = context.Source.Tokenizer.TokenText;
                    displayName = context.Source.Tokenizer.TokenName;
                    context.Source.Tokenizer.Next();
                    if (context.Source.Tokenizer.Token == TokenKind.Assign)
                    {
                        declaredType = null;
                        context.Source.Tokenizer.Next();
                    }
                    else if (context.Source.Tokenizer.Token == TokenKind.Colon)
                    {
                        context.Source.Tokenizer.Next();
                        declaredType = TypeParser.ParseTypeReference(context, null, "", "");
                        // A bad declared type is recovered at do: break leaves the item loop
                        // without adding this item, and parsing continues with the do check and
                        // the body.
                        if (declaredType == null)
                        {
                            if (ParseHelpers.SkipUntilToken(context, TokenKind.Do))
                            {
                                break;
                            }
                            ParseHelpers.SkipNestedBlock(context, 0);
                            return null;
                        }
                        // pinned may follow the type. A type that is not an unmanaged pointer is
                        // Value127, but the item is still marked pinned.
                        if (context.Source.Tokenizer.KeywordToken == TokenKind.Pinned)
                        {
                            if (!declaredType.IsUnmanagedPtr)
                            {
                                context.Host.ReportError(context.Source, OpCode.Value127, "");
                                context.Host.HasErrors = true;
                            }
                            pinned = true;
                            context.Source.Tokenizer.Next();
                        }
                        if (context.Source.Tokenizer.Token != TokenKind.Assign)
                        {
                            context.Host.ReportError(context.Source, OpCode.Value54, "");
                            if (ParseHelpers.SkipUntilToken(context, TokenKind.Do))
                            {
                                break;
                            }
                            ParseHelpers.SkipNestedBlock(context, 0);
                            return null;
                        }
                        context.Source.Tokenizer.Next();
                    }
                    else
                    {
                        context.Source.Tokenizer.RestorePosition();
                        name = null;
                        displayName = null;
                        declaredType = null;
                    }
                }
                else
                {
                    name = null;
                    displayName = null;
                    declaredType = null;
                }
                // A with item needs a name unless Host.EmitAssemblyInfo is set, and the error is
                // Value144; using and locking report nothing here for an unnamed item.
                if (name == null && !context.Host.EmitAssemblyInfo && keyword == TokenKind.With)
                {
                    context.Host.ReportError(context.Source, OpCode.Value144, "");
                    context.Host.HasErrors = true;
                }
                item.Name = name;
                item.DisplayName = displayName;
                item.IsPinned = pinned;
                // The value is parsed in bodyContext, which already holds the names added for
                // earlier items, so with a := x, b := a.y do can use a in b's value.
                ExpressionNode value = ExpressionParser.ParseFullExpression(bodyContext);
                if (value == null)
                {
                    ParseHelpers.SkipNestedBlock(context, 0);
                    return null;
                }
                // A type reference as the value is accepted only for locking and with. For using
                // it is VariableExpected, reported once per statement through failed.
                if (value.ValueKind == ValueKind.TypeReference && keyword != TokenKind.Locking && keyword != TokenKind.With)
                {
                    if (!failed)
                    {
                        context.Host.ReportError(context.Source, OpCode.VariableExpected, "");
                    }
                    context.Host.HasErrors = true;
                    failed = true;
                }
                context.Source.Tokenizer.SetStart(item.Position);
                // Coercion runs only for values that are not type references. With no declared
                // type, the coercion target is null and the item's type is then taken from the
                // value.
                if (value.ValueKind != ValueKind.TypeReference && !context.Host.CoerceExpression(context, declaredType, ref value))
                {
                    failed = true;
                    context.Host.HasErrors = true;
                }
                item.Value = value;
                if (declaredType == null)
                {
                    item.Type = context.Host.GetArgumentType(context.Member, item.Value);
                }
                else
                {
                    item.Type = declaredType;
                }
                if (item.Type != null && item.Type.IsValueType)
                {
                    // A value type is held by reference (Copy) unless its kind is Simple (read
                    // from metadata, not a source record) and it has no HasIsValueTypeConstraint.
                    if (item.Type.Kind != TypeKind.Simple || !item.Type.IsExternal || item.Type.HasIsValueTypeConstraint)
                    {
                        item.CopyKind = MethodKind.Copy;
                    }
                }
                node.Add(item);
                // A missing type is an error, except for locking and for unnamed with items. The
                // item then gets FObjectTypeDef, so later code does not see null.
                if (!context.Source.SuppressErrors && item.Type == null && keyword != TokenKind.Locking)
                {
                    if (keyword != TokenKind.With || item.Name != null)
                    {
                        context.Host.HasErrors = true;
                        item.Type = context.Host.FObjectTypeDef;
                        if (!failed)
                        {
                            context.Host.ReportCodedError(context.Source, OpCode.TypeMismatch, context.Host.DescribeType(context.Member, item.Value) + "|<any value>");
                        }
                        failed = true;
                    }
                }
                // Code in the body reaches the item through an ExpressionWrapper around it. Named
                // items are checked with CheckDuplicateMember before their name is added.
                value = new ExpressionWrapper();
                value.Position.CopyStartFrom(item.Position);
                ((ExpressionWrapper)value).Value = item;
                if (name != null || (name == null && keyword == TokenKind.With))
                {
                    if (name != null)
                    {
                        ParseHelpers.CheckDuplicateMember(item.Name, item.DisplayName, context, context.Source, false);
                    }
                    NamedValue named = new NamedValue(displayName, value);
                    bodyContext.Children.Add(named);
                }
                // The loop repeats only for plain with followed by a comma. For example, using a
                // := f(), b := g() do leaves the loop at the comma, so DoExpected is reported and
                // tokens are skipped to do.
                if (keyword != TokenKind.With || node.IsEnabled || context.Source.Tokenizer.Token != TokenKind.Comma)
                {
                    break;
                }
                context.Source.Tokenizer.Next();
            }
            if (context.Source.Tokenizer.Token != TokenKind.Do)
            {
                context.Host.ReportError(context.Source, OpCode.DoExpected, "");
                if (!ParseHelpers.SkipUntilToken(context, TokenKind.Do))
                {
                    ParseHelpers.SkipNestedBlock(context, 0);
                    return null;
                }
            }
            context.Source.Tokenizer.Next();
            context.Source.Tokenizer.SetEnd(node.Position);
            // The body is one statement in bodyContext, and node.Owner is set to that same
            // statement node.
            node.Statements = ParseExpressionList(node, bodyContext);
            if (node.Statements == null)
            {
                return null;
            }
            node.Owner = node.Statements;
            // LowerSpecialCall runs only when no item failed, and it is given the keyword along
            // with the node.
            if (!failed)
            {
                ExpressionVerifier.LowerSpecialCall(context.Host, context, keyword, node);
            }
            return node;
        }

        /// <summary>
        /// Parses the except part. With on, each "on [name :] T1[, T2...] [where cond] do stmt"
        /// adds one clause per listed type. Without on, the statements form one clause with
        /// FObjectTypeDef and no variable.
        /// </summary>
        internal static Symbol2 ParseCatchClauses(ScopeContext context, PairNode owner)
        {
            Symbol2 node = new Symbol2(owner);
            context.Source.Tokenizer.SetStart(node.Position);
            // Consumes except; node's position covers that keyword only.
            context.Source.Tokenizer.Next();
            context.Source.Tokenizer.SetEnd(node.Position);
            CatchClauseNode clause;
            if (context.Source.Tokenizer.SoftToken == TokenKind.On)
            {
                SourcePosition span = new SourcePosition();
                while (context.Source.Tokenizer.SoftToken == TokenKind.On)
                {
                    // span covers one on-clause from on to do, and becomes the start position of
                    // each clause made from it.
                    context.Source.Tokenizer.SetStart(span);
                    context.Source.Tokenizer.Next();
                    // An identifier is the variable's name only if a colon follows; otherwise the
                    // saved position is restored and the identifier is read again as the first
                    // type.
                    context.Source.Tokenizer.SavePosition();
                    string name = null;
                    string displayName = null;
                    if (context.Source.Tokenizer.Token == TokenKind.Identifier)
                    {
                        name = context.Source.Tokenizer.TokenText;
                        displayName = context.Source.Tokenizer.TokenName;
                        context.Source.Tokenizer.Next();
                        if (context.Source.Tokenizer.Token != TokenKind.Colon)
                        {
                            context.Source.Tokenizer.RestorePosition();
                            name = null;
                        }
                        else
                        {
                            context.Source.Tokenizer.Next();
                        }
                    }
                    // Types are read through OverloadResolver.UnwrapLink. With several types, the
                    // variable gets the common super type found pairwise by FindCommonSuperType,
                    // so for on e: A, B do, e has the common super type of A and B.
                    TypeReference exceptionType = OverloadResolver.UnwrapLink(TypeParser.ParseTypeReference(context, null, "", ""));
                    TypeReference commonType = exceptionType;
                    List<TypeReference> types = null;
                    if (exceptionType == null)
                    {
                        return null;
                    }
                    while (context.Source.Tokenizer.Token == TokenKind.Comma)
                    {
                        context.Source.Tokenizer.Next();
                        if (types == null)
                        {
                            types = new List<TypeReference>(4);
                            types.Add(exceptionType);
                        }
                        exceptionType = OverloadResolver.UnwrapLink(TypeParser.ParseTypeReference(context, null, "", ""));
                        if (exceptionType == null)
                        {
                            return null;
                        }
                        commonType = context.Host.FindCommonSuperType(exceptionType, commonType);
                        types.Add(exceptionType);
                    }
                    ExpressionWrapper variable = null;
                    ArgumentItem item = null;
                    if (name != null)
                    {
                        variable = new ExpressionWrapper();
                        item = new ArgumentItem();
                        item.IsReadOnly = true;
                        item.Type = commonType;
                        context.Source.Tokenizer.SetStart(item.Position);
                        item.Value = variable;
                        variable.Value = item;
                        variable.Position.CopyStartFrom(item.Position);
                        item.Name = name;
                        item.DisplayName = displayName;
                    }
                    ScopeContext clauseContext = context.Derive();
                    clauseContext.Context = ContextKind.LoopBody;
                    ExpressionNode condition = null;
                    // The variable is visible in the where condition and in the body, because both
                    // are parsed with clauseContext.
                    if (name != null)
                    {
                        ParseHelpers.CheckDuplicateMember(name, displayName, context, context.Source, false);
                        clauseContext.Children.Add(new NamedValue(displayName, variable));
                    }
                    if (context.Source.Tokenizer.KeywordToken == TokenKind.Where)
                    {
                        context.Source.Tokenizer.Next();
                        condition = ExpressionParser.ParseFullExpression(clauseContext);
                        if (condition == null)
                        {
                            return null;
                        }
                        // The where condition's type must be FBooleanTypeDef itself, compared by
                        // reference, with no nullable unwrapping, unlike the TypeCode check in if,
                        // while and repeat.
                        if (context.Host.GetArgumentType(context.Member, condition) != context.Host.FBooleanTypeDef)
                        {
                            context.Host.ReportCodedError(context.Source, OpCode.TypeMismatch, context.Host.DescribeType(context.Member, condition) + "|Boolean");
                            return null;
                        }
                    }
                    // do is required before the clause's statement; its absence is reported with
                    // the ColonExpected code.
                    if (context.Source.Tokenizer.Token != TokenKind.Do)
                    {
                        context.Host.ReportError(context.Source, OpCode.ColonExpected, "");
                        return null;
                    }
                    context.Source.Tokenizer.Next();
                    context.Source.Tokenizer.SetEnd(span);
                    // The clause body is one statement in a LoopBody context, parsed with no
                    // parent; its Parent is set when the clauses are made below.
                    ElementBase2 body = ParseExpressionList(null, clauseContext);
                    if (body == null)
                    {
                        return null;
                    }
                    // After a clause's statement, a semicolon is required unless end or finally
                    // follows directly, and it is consumed here.
                    if (context.Source.Tokenizer.Token != TokenKind.End && context.Source.Tokenizer.Token != TokenKind.Finally)
                    {
                        if (context.Source.Tokenizer.Token != TokenKind.Semicolon)
                        {
                            context.Host.ReportError(context.Source, OpCode.SemiColonExpected, "");
                            return null;
                        }
                        context.Source.Tokenizer.Next();
                    }
                    // One type gives one clause. A clause clashes with another when both its
                    // ExceptionType and its condition are == to the other's. For example, on E do
                    // a; on E do b, both without where, reports DuplicateExceptType.
                    if (types == null)
                    {
                        clause = node.Add();
                        body.Parent = clause;
                        clause.ExceptionType = commonType;
                        clause.Position.CopyStartFrom(span);
                        clause.Variable = variable;
                        clause.Value = condition;
                        for (int i = 0; i < node.Count; i++)
                        {
                            CatchClauseNode other = node[i];
                            if (clause != other && other.ExceptionType == clause.ExceptionType && other.Value == clause.Value)
                            {
                                context.Host.ReportError(context.Source, OpCode.DuplicateExceptType, "");
                                return null;
                            }
                        }
                        clause.Statements = body;
                    }
                    else
                    {
                        // Several types give one clause per type, all sharing the variable,
                        // condition and body; body.Parent ends up as the last of them. Duplicates
                        // are checked as each clause is added.
                        for (int i = 0; i < types.Count; i++)
                        {
                            clause = node.Add();
                            body.Parent = clause;
                            clause.ExceptionType = types[i];
                            clause.Position.CopyStartFrom(span);
                            clause.Variable = variable;
                            clause.Value = condition;
                            clause.Statements = body;
                            for (int j = 0; j < node.Count; j++)
                            {
                                CatchClauseNode other = node[j];
                                if (clause != other && other.ExceptionType == clause.ExceptionType && other.Value == clause.Value)
                                {
                                    context.Host.ReportError(context.Source, OpCode.DuplicateExceptType, "");
                                    return null;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Without on, the statements are parsed with the passed context itself, not a
                // derived one, and the clause's position is that of the except keyword.
                clause = node.Add();
                clause.Variable = null;
                clause.ExceptionType = context.Host.FObjectTypeDef;
                clause.Position.CopyStartFrom(node.Position);
                clause.Position.CopyEndFrom(node.Position);
                clause.Statements = ParseExpressionList(clause, context);
                if (clause.Statements == null)
                {
                    return null;
                }
            }
            return node;
        }

        /// <summary>
        /// On entry elementType holds the collection's type; on true it holds the element type, and
        /// collection may have been replaced. A future type is first resolved through ResolveFuture
        /// and the type read again. An array then gives its SubType, and a type implementing
        /// Host.SequenceType gives that interface's first type argument, so a type implementing it
        /// for String gives String. On false the error is reported and tokens are skipped.
        /// </summary>
        private static bool ResolveElementType(ScopeContext context, ref ExpressionNode collection, ref TypeReference elementType)
        {
            if (elementType == null)
            {
                context.Host.ReportCodedError(context.Source, OpCode.NotEnumerable, "");
                ParseHelpers.SkipToMemberBoundary(context);
                return false;
            }
            if (elementType.IsFuture)
            {
                collection = context.Host.ResolveFuture(context.Member, collection, elementType);
                elementType = context.Host.GetArgumentType(context.Member, collection);
            }
            if (elementType.IsArray)
            {
                elementType = elementType.SubType;
                return true;
            }
            GenericInstance sequence = context.Host.FindImplementedInterface(elementType, (IList<TypeReference>)null, context.Host.FindGenericInstance(context.Host.SequenceType, elementType)) as GenericInstance;
            if (sequence != null)
            {
                elementType = sequence.TypeArguments[0];
                return true;
            }
            // A type compatible with the future base is reported, but true is returned with
            // FObjectTypeDef, so the loop is still parsed.
            if (context.Host.FIEnumerableTypeDef.IsCompatibleWith(elementType, null))
            {
                context.Host.ReportError(context.Source, OpCode.Value229, "");
                elementType = context.Host.FObjectTypeDef;
                context.Host.HasErrors = true;
                return true;
            }
            // Anything else is a TypeMismatch that names the type against
            // IEnumerable/IEnumerable<T>, and tokens are skipped to a member boundary.
            context.Host.ReportCodedError(context.Source, OpCode.TypeMismatch, Helpers.GetDisplayTypeName(elementType) + "|IEnumerable/IEnumerable<T>");
            ParseHelpers.SkipToMemberBoundary(context);
            return false;
        }

        /// <summary>
        /// Parses for loops, entered on for, in three forms after the optional parallel, each and
        /// matching words. The first is each with a from query. The second is a variable iterating
        /// a collection with in or from, with an optional index. The third is a counting loop, :=
        /// start to or downto end. The last two take an optional step, and all take do and one
        /// statement. A parallel loop is handed to FutureBridgeBuilder and its rewrite is returned.
        /// </summary>
        internal static ElementBase2 ParseForStatement(ScopeContext context, ElementBase2 parent)
        {
            bool isEach = false;
            bool isMatching = false;
            bool isParallel = false;
            SourcePosition start = new SourcePosition();
            context.Source.Tokenizer.SetStart(start);
            context.Source.Tokenizer.Next();
            // parallel may come first or after each, and matching may follow either.
            if (context.Source.Tokenizer.KeywordToken == TokenKind.Parallel)
            {
                context.Source.Tokenizer.Next();
                isParallel = true;
            }
            else if (context.Source.Tokenizer.KeywordToken == TokenKind.Each)
            {
                context.Source.Tokenizer.Next();
                isEach = true;
                if (context.Source.Tokenizer.KeywordToken == TokenKind.Parallel)
                {
                    context.Source.Tokenizer.Next();
                    isParallel = true;
                }
            }
            if (context.Source.Tokenizer.KeywordToken == TokenKind.Matching)
            {
                context.Source.Tokenizer.Next();
                isMatching = true;
            }
            ArgumentItem variable = null;
            ExpressionNode variableExpression;
            NamedValue variableName;
            NamedValue indexName = null;
            ConditionalNode loop;
            // In for each from, from starts a query read by CastParser.ParseQuery, whose
            // QueryState gives the loop variable's name, and an index in the query is Value244.
            // The element type is resolved from the query's type through ResolveElementType unless
            // SuppressErrors is on.
            if (context.Source.Tokenizer.KeywordToken == TokenKind.From && isEach && !isMatching)
            {
                variable = new ArgumentItem();
                context.Source.Tokenizer.SetStart(variable.Position);
                NegatedConditional eachLoop = new NegatedConditional(parent);
                loop = eachLoop;
                eachLoop.Position.CopyStartFrom(start);
                eachLoop.Body = variable;
                eachLoop.Comments = context.Source.Tokenizer.TakeComments();
                CastParser.QueryState label;
                eachLoop.Guard = CastParser.ParseQuery(context, out label);
                if (eachLoop.Guard == null)
                {
                    return null;
                }
                if (label.HasIndex)
                {
                    context.Host.ReportError(context.Source, OpCode.Value244, "");
                    context.Host.HasErrors = true;
                }
                TypeReference elementType = context.Host.GetArgumentType(context.Member, eachLoop.Guard);
                if (!context.Source.SuppressErrors)
                {
                    ExpressionNode collection = eachLoop.Guard;
                    if (!ResolveElementType(context, ref collection, ref elementType))
                    {
                        return null;
                    }
                    eachLoop.Guard = collection;
                }
                variable.Type = elementType;
                variable.Name = label.Name;
                variable.DisplayName = label.DisplayName;
                variableExpression = new ExpressionWrapper();
                context.Source.Tokenizer.SetStart(variableExpression.Position);
                ((ExpressionWrapper)variableExpression).Value = variable;
                eachLoop.Right = variableExpression;
                ParseHelpers.CheckDuplicateMember(variable.Name, variable.DisplayName, context, context.Source, true);
                variableName = new NamedValue(variable.DisplayName, variableExpression);
            }
            else
            {
                context.Source.Tokenizer.SavePosition();
                string name;
                string displayName;
                if (context.Source.Tokenizer.Token == TokenKind.Identifier)
                {
                    name = context.Source.Tokenizer.TokenText;
                    displayName = context.Source.Tokenizer.TokenName;
                    context.Source.Tokenizer.Next();
                    // The identifier is kept as a new variable's name only before :, in or from,
                    // or in a parallel loop. Otherwise it is given back, so for i := 1 to 10
                    // counts with an existing i.
                    if (context.Source.Tokenizer.Token != TokenKind.Colon && context.Source.Tokenizer.Token != TokenKind.In && context.Source.Tokenizer.KeywordToken != TokenKind.From && !isParallel)
                    {
                        name = null;
                        context.Source.Tokenizer.RestorePosition();
                    }
                }
                else
                {
                    // A parallel loop must name its variable; without one it reports
                    // IdentifierExpected and gives up.
                    if (isParallel)
                    {
                        context.Host.ReportError(context.Source, OpCode.IdentifierExpected, "");
                        ParseHelpers.SkipToMemberBoundary(context);
                        return null;
                    }
                    name = null;
                    displayName = null;
                }
                if (context.Source.Tokenizer.Token == TokenKind.Colon || context.Source.Tokenizer.Token == TokenKind.In || context.Source.Tokenizer.KeywordToken == TokenKind.From)
                {
                    if (variable == null)
                    {
                        variable = new ArgumentItem();
                    }
                    variable.Name = name;
                    variable.DisplayName = displayName;
                    context.Source.Tokenizer.SetStart(variable.Position);
                    // name : Type declares the variable's type; otherwise the type is left to come
                    // from the collection or the start value.
                    if (context.Source.Tokenizer.Token == TokenKind.Colon)
                    {
                        context.Source.Tokenizer.Next();
                        TypeReference declaredType = TypeParser.ParseTypeReference(context, null, "", "");
                        if (declaredType == null)
                        {
                            ParseHelpers.SkipToMemberBoundary(context);
                            return null;
                        }
                        variable.Type = declaredType;
                    }
                    variable.Value = null;
                }
                else if (isParallel)
                {
                    // A parallel counting loop such as for parallel i := 0 to n gets a new
                    // variable whose type is FInt32TypeDef.
                    if (variable == null)
                    {
                        variable = new ArgumentItem();
                    }
                    variable.Name = name;
                    variable.DisplayName = displayName;
                    variable.Value = null;
                    variable.Type = context.Host.FInt32TypeDef;
                }
                // With no name, the loop variable is an existing target parsed by
                // ResolutionRules.ResolveExpression and checked by CallBinder.Validate, and no
                // name is added to the body's context.
                if (name == null)
                {
                    variableExpression = ResolutionRules.ResolveExpression(context, null, InferenceMode.None);
                    if (variableExpression == null || !CallBinder.Validate(context.Host, context, variableExpression))
                    {
                        ParseHelpers.SkipToMemberBoundary(context);
                        return null;
                    }
                    // The loop writes the counter, as an assignment does: an outer method's variable is then taken by reference.
                    context.Host.IsAssignable(context.Member as MethodDefinition, variableExpression, true);
                    variableName = null;
                }
                else
                {
                    variableExpression = new ExpressionWrapper();
                    context.Source.Tokenizer.SetStart(variableExpression.Position);
                    ((ExpressionWrapper)variableExpression).Value = variable;
                    ParseHelpers.CheckDuplicateMember(name, displayName, context, context.Source, true);
                    variableName = new NamedValue(displayName, variableExpression);
                }
                if (context.Source.Tokenizer.Token == TokenKind.In || context.Source.Tokenizer.KeywordToken == TokenKind.From)
                {
                    NegatedConditional eachLoop = new NegatedConditional(parent);
                    loop = eachLoop;
                    eachLoop.Comments = context.Source.Tokenizer.TakeComments();
                    // matching sets IsNegated on the for-each node. in is consumed, while from is
                    // left current for ParseFullExpression to read as part of the collection.
                    eachLoop.IsNegated = isMatching;
                    if (context.Source.Tokenizer.Token == TokenKind.In)
                    {
                        context.Source.Tokenizer.Next();
                    }
                    ExpressionNode collection = ExpressionParser.ParseFullExpression(context);
                    if (collection == null)
                    {
                        ParseHelpers.SkipToMemberBoundary(context);
                        return null;
                    }
                    eachLoop.Guard = collection;
                    // An undeclared variable takes its element type from ResolveElementType; a
                    // declared one keeps its type, and no element type is checked here.
                    if (variable != null && variable.Type == null)
                    {
                        TypeReference elementType = context.Host.GetArgumentType(context.Member, collection);
                        if (!context.Source.SuppressErrors)
                        {
                            if (!ResolveElementType(context, ref collection, ref elementType))
                            {
                                return null;
                            }
                            eachLoop.Guard = collection;
                        }
                        variable.Type = elementType;
                    }
                    // A value-type loop variable is read-only in the body.
                    if (variable != null && variable.Type != null && variable.Type.IsValueType)
                    {
                        variable.IsReadOnly = true;
                    }
                    // index name [: Type] adds a second loop variable, FInt32TypeDef unless a type
                    // is given. It is stored as Tail, read through Alternative, and gets its own
                    // name in the body's context.
                    if (context.Source.Tokenizer.KeywordToken == TokenKind.Index)
                    {
                        context.Source.Tokenizer.Next();
                        context.Source.Tokenizer.SavePosition();
                        if (!context.Host.CheckUnitFeature(context.Source, TokenKind.Identifier, OpCode.IdentifierExpected))
                        {
                            return null;
                        }
                        ArgumentItem index = new ArgumentItem();
                        index.Name = context.Source.Tokenizer.TokenText;
                        index.DisplayName = context.Source.Tokenizer.TokenName;
                        context.Source.Tokenizer.SetStart(index.Position);
                        context.Source.Tokenizer.Next();
                        if (context.Source.Tokenizer.Token == TokenKind.Colon)
                        {
                            context.Source.Tokenizer.Next();
                            index.Type = TypeParser.ParseTypeReference(context, null, "", "");
                            if (index.Type == null)
                            {
                                ParseHelpers.SkipToMemberBoundary(context);
                                return null;
                            }
                        }
                        else
                        {
                            index.Type = context.Host.FInt32TypeDef;
                        }
                        eachLoop.Tail = index;
                        eachLoop.Alternative = new ExpressionWrapper();
                        ((ExpressionWrapper)eachLoop.Alternative).Value = index;
                        context.Source.Tokenizer.SetStart(eachLoop.Alternative.Position);
                        ParseHelpers.CheckDuplicateMember(index.Name, index.DisplayName, context, context.Source, true);
                        indexName = new NamedValue(index.DisplayName, eachLoop.Alternative);
                    }
                }
                else
                {
                    // In a counting loop, each and matching are not allowed (Value71), and :=
                    // start followed by to or downto and an end value is required. to sets
                    // IsSimple false and downto sets it true; the start goes into Condition and
                    // the end into Left.
                    if (isEach || isMatching)
                    {
                        context.Host.ReportError(context.Source, OpCode.Value71, "");
                        ParseHelpers.SkipToMemberBoundary(context);
                        return null;
                    }
                    loop = new ConditionalNode(parent);
                    loop.Comments = context.Source.Tokenizer.TakeComments();
                    if (context.Source.Tokenizer.Token != TokenKind.Assign)
                    {
                        context.Host.ReportCodedError(context.Source, OpCode.AssignmentExpected, "");
                        ParseHelpers.SkipToMemberBoundary(context);
                        return null;
                    }
                    context.Source.Tokenizer.Next();
                    ExpressionNode startValue = ExpressionParser.ParseFullExpression(context);
                    if (startValue == null)
                    {
                        ParseHelpers.SkipToMemberBoundary(context);
                        return null;
                    }
                    // A new variable that still has no type takes the start value's type.
                    if (variable != null && context.Host.GetArgumentType(context.Member, variableExpression) == null)
                    {
                        variable.Type = context.Host.GetArgumentType(context.Member, startValue);
                    }
                    TypeReference counterType = context.Host.GetArgumentType(context.Member, variableExpression);
                    if (!context.Source.SuppressErrors)
                    {
                        if (counterType == null)
                        {
                            context.Host.ReportCodedError(context.Source, OpCode.TypeMismatch, "Integer|" + context.Host.DescribeType(context.Member, variableExpression));
                            ParseHelpers.SkipToMemberBoundary(context);
                            return null;
                        }
                        // TypeCode 203 is first replaced by its SubType's code. The code must then
                        // be one of 2 through 12 or 203; any other is a TypeMismatch against
                        // Integer.
                        if (counterType.TypeCode == 203)
                        {
                            counterType = counterType.SubType;
                        }
                        switch (counterType.TypeCode)
                        {
                            case 2:
                            case 3:
                            case 4:
                            case 5:
                            case 6:
                            case 7:
                            case 8:
                            case 9:
                            case 10:
                            case 11:
                            case 12:
                            case 203:
                                break;
                            default:
                                context.Host.ReportCodedError(context.Source, OpCode.TypeMismatch, "Integer|" + context.Host.DescribeType(context.Member, variableExpression));
                                ParseHelpers.SkipToMemberBoundary(context);
                                return null;
                        }
                    }
                    loop.Condition = startValue;
                    if (context.Source.Tokenizer.Token == TokenKind.To)
                    {
                        loop.IsSimple = false;
                    }
                    else if (context.Source.Tokenizer.Token == TokenKind.Downto)
                    {
                        loop.IsSimple = true;
                    }
                    else
                    {
                        context.Host.ReportError(context.Source, OpCode.ToExpected, "");
                        ParseHelpers.SkipToMemberBoundary(context);
                        return null;
                    }
                    context.Source.Tokenizer.Next();
                    ExpressionNode endValue = ExpressionParser.ParseFullExpression(context);
                    if (endValue == null)
                    {
                        ParseHelpers.SkipToMemberBoundary(context);
                        return null;
                    }
                    loop.Left = endValue;
                }
                // This part is shared by in/from loops and counting loops: Right is the expression
                // for the variable, Body the ArgumentItem of a new variable, and the position
                // starts at for.
                loop.Right = variableExpression;
                loop.Position.CopyStartFrom(start);
                loop.Body = variable;
                // A constant step must be integral and at least 1. step 0 is Value169 but is still
                // stored as Result, while a non-integral constant is a type error and is not
                // stored. A non-constant step needs a type that IsIntegerKind accepts, and it is
                // stored either way.
                if (context.Source.Tokenizer.KeywordToken == TokenKind.Step)
                {
                    context.Source.Tokenizer.Next();
                    ExpressionNode step = ExpressionParser.ParseFullExpression(context);
                    if (step == null)
                    {
                        ParseHelpers.SkipToMemberBoundary(context);
                        return null;
                    }
                    if (step.ValueKind == ValueKind.Constant)
                    {
                        if (!((ConstantNode)step).Value.IsIntegral)
                        {
                            context.Host.ReportCodedError(context.Source, OpCode.TypeMismatch, Helpers.GetDisplayTypeName(((ConstantNode)step).Value.Type) + "|Integer");
                            context.Host.HasErrors = true;
                        }
                        else
                        {
                            loop.Result = step;
                            if (((ConstantNode)step).Value.IntValue < 1)
                            {
                                context.Host.ReportError(context.Source, OpCode.Value169, "");
                                context.Host.HasErrors = true;
                            }
                        }
                    }
                    else
                    {
                        TypeReference stepType = context.Host.GetArgumentType(context.Member, step);
                        if (!context.Source.SuppressErrors)
                        {
                            if (stepType == null || !Helpers.IsIntegerKind(stepType.TypeCode))
                            {
                                context.Host.ReportCodedError(context.Source, OpCode.TypeMismatch, Helpers.GetDisplayTypeName(stepType) + "|Integer");
                                context.Host.HasErrors = true;
                            }
                        }
                        loop.Result = step;
                    }
                }
            }
            // do is required. The body's context receives the loop variable's and the index's
            // names, and the body is one statement.
            if (context.Source.Tokenizer.Token != TokenKind.Do)
            {
                context.Host.ReportError(context.Source, OpCode.DoExpected, "");
                ParseHelpers.SkipToMemberBoundary(context);
                return null;
            }
            context.Source.Tokenizer.SetMiddle(loop.Position);
            context.Source.Tokenizer.Next();
            ScopeContext bodyContext = context.Derive();
            if (variableName != null)
            {
                bodyContext.Children.Add(variableName);
            }
            if (indexName != null)
            {
                bodyContext.Children.Add(indexName);
            }
            bodyContext.Context = ContextKind.LoopBody;
            loop.Statements = ParseExpressionList(loop, bodyContext);
            if (loop.Statements == null)
            {
                return null;
            }
            // A parallel loop whose Kind is ForEach goes to RewriteEnumerable and any other goes
            // to RewriteIndexedLoop; the rewritten node is returned in place of loop.
            if (isParallel)
            {
                if (loop.Kind == NodeKind2.ForEach)
                {
                    return FutureBridgeBuilder.RewriteEnumerable(context, context.Host, context.Source, (NegatedConditional)loop);
                }
                return FutureBridgeBuilder.RewriteIndexedLoop(context, context.Host, context.Source, loop);
            }
            return loop;
        }
    }
}
