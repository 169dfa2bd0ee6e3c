/*
 * Verifies the bound statement and expression trees of a method body, adds an implicit call to the
 * parent class's constructor when none is recorded, and lowers Locking and Using blocks into
 * try/finally trees. CheckValue recurses through expressions and CheckNode through statements;
 * both return false on the first failing part, and CheckNode usually reports
 * EcInheritedConstructorCallRequiredBeforeThisStatement there. CheckObjectCreation stores the
 * synthesized call as the scope block's Owner, so a second run finds it and only re-checks its
 * arguments. LowerSpecialCall rewrites block.Statement in place and may set HasFatalError.
 */
using CoreModel;
using FrontEnd;
using CodeModel;
using Metadata;
// This file's operator enum is the model's OperatorKind.
using UnaryOperator = CoreModel.OperatorKind;
using BinaryOperator = CoreModel.OperatorKind;
// The code model's cast and member-access nodes.
using CastExpression = Prirara.Compiler.CastExpression;
using MemberAccessExpression = Prirara.Compiler.MemberAccessExpression;
// a lowered block's keyword; the member base of a called method
using StatementKind = Tokens.TokenKind;
using MemberSymbol = CoreModel.MemberDefinition;
using System.Collections.Generic;

internal static class ExpressionVerifier
{
    /// <summary>
    /// Returns true when every subexpression passes; a null value passes. isRead only decides
    /// whether a read of a non-Visible ItemRecord field through self is warned about, and it is
    /// forwarded unchanged only through Typed and ByReference nodes, while other children are
    /// checked as reads.
    /// </summary>
    internal static bool CheckValue(CompilerProject project, ExpressionNode value, MethodDefinition method, bool isRead)
    {
        if (value == null)
            return true;

        switch (value.ValueKind)
        {
            // Leaf kinds have no subexpressions, so they always pass.
            case ValueKind.Literal:
            case ValueKind.Local:
            case ValueKind.Parameter:
            case ValueKind.Argument: // a parameter read (ArgumentLoad)
            case ValueKind.Constant:
            case ValueKind.TypeOf:
            case ValueKind.SizeOf:
            case ValueKind.Result:
                return true;

            // Container kinds pass only when each child does; the first failing child stops the
            // walk.
            case ValueKind.Cast:
                return CheckValue(project, ((CastExpression)value).Operand, method, true);
            case ValueKind.InlineArray:
                for (int i = 0; i < ((ArrayExpression)value).Count; i++)
                    if (!CheckValue(project, ((ArrayExpression)value)[i], method, true))
                        return false;
                return true;
            case ValueKind.Composite:
                for (int i = 0; i < ((CompositeValue)value).Items.Count; i++)
                    if (!CheckValue(project, ((CompositeValue)value).Items[i].Value, method, true))
                        return false;
                return true;
            case ValueKind.ArrayAccess:
                for (int i = 0; i < ((ArrayAccessNode)value).Indexes.Count; i++)
                    if (!CheckValue(project, ((ArrayAccessNode)value).Indexes[i].Value, method, true))
                        return false;
                return true;
            // A field reached through self fails when the field's declaring type differs from the
            // method's, e.g. a parent class's field; reading a non-Visible ItemRecord field of the
            // own type still passes but adds an EwCtorFieldNotInitialized warning named after the
            // field.
            case ValueKind.FieldReference:
                if (((ParamRefNode)value).Target.ValueKind == ValueKind.SelfReference)
                {
                    if (((ParamRefNode)value).Member.DeclaringType != method.DeclaringType)
                        return false;
                    if (isRead && (((ParamRefNode)value).Member is ItemRecord) && !((ItemRecord)((ParamRefNode)value).Member).Visible)
                        project.ReportIssue(value, ElementType.EwCtorFieldNotInitialized, ((ParamRefNode)value).Member.Name);
                }
                else
                {
                    // Any other target, such as a local's field, is itself checked as a read.
                    if (!CheckValue(project, ((ParamRefNode)value).Target, method, true))
                        return false;
                }
                return true;
            case ValueKind.Conditional:
                if (!CheckValue(project, ((ConditionalExpression)value).Value, method, true))
                    return false;
                if (!CheckValue(project, ((ConditionalExpression)value).ThenValue, method, true))
                    return false;
                if (!CheckValue(project, ((ConditionalExpression)value).ElseValue, method, true))
                    return false;
                return true;
            case ValueKind.Ternary:
                if (!CheckValue(project, ((ConditionalExpression2)value).Condition, method, true))
                    return false;
                if (!CheckValue(project, ((ConditionalExpression2)value).WhenTrue, method, true))
                    return false;
                if (!CheckValue(project, ((ConditionalExpression2)value).WhenFalse, method, true))
                    return false;
                // Location and Result are only present on some ternaries; when Location is set,
                // both are checked too.
                if (((ConditionalExpression2)value).Location != null)
                {
                    if (!CheckValue(project, ((ConditionalExpression2)value).Location.Value, method, true))
                        return false;
                    if (!CheckValue(project, ((ConditionalExpression2)value).Result, method, true))
                        return false;
                }
                return true;
            case ValueKind.Range:
                if (!CheckValue(project, ((BinaryExpression)value).Left, method, true))
                    return false;
                if (!CheckValue(project, ((BinaryExpression)value).Right, method, true))
                    return false;
                return true;
            case ValueKind.In:
                if (!CheckValue(project, ((MemberAccessExpression)value).Target, method, true))
                    return false;
                if (!CheckValue(project, ((MemberAccessExpression)value).Member, method, true))
                    return false;
                return true;
            case ValueKind.Arguments:
                if (!CheckValue(project, ((ArgumentsNode)value).Source, method, true))
                    return false;
                for (int i = 0; i < ((ArgumentsNode)value).Count; i++)
                    if (!CheckValue(project, ((ArgumentsNode)value)[i], method, true))
                        return false;
                return true;
            case ValueKind.Unary:
                if (!CheckValue(project, ((UnaryNode)value).Operand, method, true))
                    return false;
                return true;
            case ValueKind.BinaryOperation:
                if (!CheckValue(project, ((BinaryNode)value).Left, method, true))
                    return false;
                // For As, Is and IsNot the right operand is not checked, so only the left side can
                // make these fail.
                if (((BinaryNode)value).Operator != BinaryOperator.As && ((BinaryNode)value).Operator != BinaryOperator.Is && ((BinaryNode)value).Operator != BinaryOperator.IsNot && !CheckValue(project, ((BinaryNode)value).Right, method, true))
                    return false;
                return true;
            // Positional arguments are checked as reads; arguments in other modes are checked as
            // writes, so a self field passed that way raises no warning. Named arguments are
            // optional and always checked as reads.
            case ValueKind.Call:
                if (!CheckValue(project, ((CallNode)value).Target, method, true))
                    return false;
                for (int i = 0; i < ((CallNode)value).Arguments.Count; i++)
                    if (!CheckValue(project, ((CallNode)value).Arguments[i].Value, method, ((CallNode)value).Arguments[i].Mode == ArgumentMode.Positional))
                        return false;
                if (((CallNode)value).NamedArguments != null)
                {
                    for (int i = 0; i < ((CallNode)value).NamedArguments.Count; i++)
                        if (!CheckValue(project, ((CallNode)value).NamedArguments[i].Value, method, true))
                            return false;
                }
                return true;
            // Typed wraps an inner value and keeps the caller's read or write sense.
            case ValueKind.Typed:
                return CheckValue(project, ((AssignmentTarget)value).Inner, method, isRead);
            case ValueKind.MethodAddress:
                if (!CheckValue(project, ((MethodCallNode)value).Target, method, true))
                    return false;
                return true;
            // Both sides inherit isRead, unlike other containers.
            case ValueKind.ByReference:
                if (!CheckValue(project, ((ByRefArgument)value).Left, method, isRead))
                    return false;
                if (!CheckValue(project, ((ByRefArgument)value).Right, method, isRead))
                    return false;
                return true;

            // Any kind not listed fails the check, which makes CheckNode report an error for the
            // enclosing statement or value.
            default:
                return false;
        }
    }

    /// <summary>
    /// Checks one statement with its nested statements and values, returning true when all pass; a
    /// null node passes and owner is only forwarded to nested calls. Most failures report
    /// EcInheritedConstructorCallRequiredBeforeThisStatement where they occur, but a failing nested
    /// CheckNode is passed up without a new report except inside a Block.
    /// </summary>
    internal static bool CheckNode(CompilerProject project, ElementBase2 node, ClassSymbol owner, MethodDefinition method)
    {
        if (node == null)
            return true;

        int i, count;
        switch (node.Kind)
        {
            // The failing child is reported here in addition to any report it made itself, so an
            // Assignment failing inside a Block is reported once by its own case and once here.
            case NodeKind2.Block:
                count = ((BlockNode2)node).Count;
                for (i = 0; i < count; i++)
                {
                    if (!CheckNode(project, ((BlockNode2)node)[i], owner, method))
                    {
                        project.ReportError(((BlockNode2)node)[i], OpCode.EcInheritedConstructorCallRequiredBeforeThisStatement, "");
                        return false;
                    }
                }
                return true;
            // Order is selector, else branch, then each branch's label values followed by its
            // body; the first failure stops the walk.
            case NodeKind2.Case:
                if (!CheckValue(project, ((ExprNodeF)node).Selector, method, true))
                {
                    project.ReportError(node, OpCode.EcInheritedConstructorCallRequiredBeforeThisStatement, "");
                    return false;
                }
                if (!CheckNode(project, ((ExprNodeF)node).ElseStatement, owner, method))
                    return false;
                count = ((ExprNodeF)node).Count;
                for (i = 0; i < count; i++)
                {
                    CaseBranch branch = ((ExprNodeF)node)[i];
                    for (int j = 0; j < branch.Count; j++)
                    {
                        if (!CheckValue(project, branch[j].Low, method, true))
                        {
                            project.ReportError(branch[j].Low, OpCode.EcInheritedConstructorCallRequiredBeforeThisStatement, "");
                            return false;
                        }
                        if (!CheckValue(project, branch[j].High, method, true))
                        {
                            project.ReportError(branch[j].High, OpCode.EcInheritedConstructorCallRequiredBeforeThisStatement, "");
                            return false;
                        }
                    }
                    if (!CheckNode(project, branch.Body, owner, method))
                        return false;
                }
                return true;
            // The inner statement is checked before the with-items, each item read as a value.
            case NodeKind2.With:
                if (!CheckNode(project, ((StatementBlock)node).Statement, owner, method))
                    return false;
                count = ((StatementBlock)node).Count;
                for (i = 0; i < count; i++)
                {
                    ArgumentItem item = ((StatementBlock)node)[i];
                    if (!CheckValue(project, item.Value, method, true))
                    {
                        project.ReportError(item.Value, OpCode.EcInheritedConstructorCallRequiredBeforeThisStatement, "");
                        return false;
                    }
                }
                return true;
            // The loop variable is checked as a write target, so a field used directly as the
            // variable is not warned about; then Right, Left and Condition are checked as reads,
            // and any of them failing reports on the loop itself.
            case NodeKind2.ForLoop:
            case NodeKind2.ForEachLoop:
                {
                    if (!CheckNode(project, ((ConditionalNode)node).Statement, owner, method))
                        return false;
                    ArgumentItem loopVariable = ((ConditionalNode)node).Body;
                    if (loopVariable != null && !CheckValue(project, loopVariable.Value, method, false))
                    {
                        project.ReportError(loopVariable.Value, OpCode.EcInheritedConstructorCallRequiredBeforeThisStatement, "");
                        return false;
                    }
                    if (CheckValue(project, ((ConditionalNode)node).Right, method, true) && CheckValue(project, ((ConditionalNode)node).Left, method, true) && CheckValue(project, ((ConditionalNode)node).Condition, method, true))
                        return true;
                    project.ReportError(node, OpCode.EcInheritedConstructorCallRequiredBeforeThisStatement, "");
                    return false;
                }
            case NodeKind2.Raise:
                if (CheckValue(project, ((ExprNodeD)node).Expression, method, true))
                    return true;
                project.ReportError(node, OpCode.EcInheritedConstructorCallRequiredBeforeThisStatement, "");
                return false;
            case NodeKind2.Repeat:
                if (!CheckNode(project, ((StateExpression)node).Statement, owner, method))
                    return false;
                if (CheckValue(project, ((StateExpression)node).Value, method, true))
                    return true;
                project.ReportError(((StateExpression)node).Value, OpCode.EcInheritedConstructorCallRequiredBeforeThisStatement, "");
                return false;
            case NodeKind2.While:
                if (!CheckNode(project, ((WrappedOperand)node).Statement, owner, method))
                    return false;
                if (CheckValue(project, ((WrappedOperand)node).Value, method, true))
                    return true;
                project.ReportError(node, OpCode.EcInheritedConstructorCallRequiredBeforeThisStatement, "");
                return false;
            case NodeKind2.If:
                if (!CheckNode(project, ((ExprNodeC)node).ThenStatement, owner, method))
                    return false;
                if (!CheckNode(project, ((ExprNodeC)node).ElseStatement, owner, method))
                    return false;
                if (CheckValue(project, ((ExprNodeC)node).Value, method, true))
                    return true;
                project.ReportError(((ExprNodeC)node).Value, OpCode.EcInheritedConstructorCallRequiredBeforeThisStatement, "");
                return false;
            // The assigned value is checked as a read and the target as a write, so writing a
            // non-Visible self field is not warned about while reading one is.
            case NodeKind2.Assignment:
                if (CheckValue(project, ((AssignNode)node).Value, method, true) && CheckValue(project, ((AssignNode)node).Target, method, false))
                    return true;
                project.ReportError(node, OpCode.EcInheritedConstructorCallRequiredBeforeThisStatement, "");
                return false;
            // Empty and Exit carry nothing to check.
            case NodeKind2.Empty:
            case NodeKind2.Exit:
                return true;

            // Any other statement kind is rejected and reported.
            default:
                project.ReportError(node, OpCode.EcInheritedConstructorCallRequiredBeforeThisStatement, "");
                return false;
        }
    }

    /// <summary>
    /// Makes sure the method's body holds a call to the parent class's constructor and checks that
    /// call's arguments. Returns true without changes for classes with no parent, delegates and
    /// value types. When the scope block has no Owner yet, builds a call forwarding every parameter
    /// in order, inserts it as the first statement and records it as Owner.
    /// </summary>
    internal static bool CheckObjectCreation(CompilerProject project, BlockNode2 body, ClassSymbol owner, MethodDefinition method)
    {
        if (owner.ParentType == null || owner.IsDelegate || owner.IsValueType)
            return true;

        // A body that is not a ScopeBlock2 cannot hold the call; null returns false without a
        // report, anything else reports EcNoInheritedDefaultConstructor at the method.
        if (!(body is ScopeBlock2))
        {
            if (body == null)
                return false;
            project.ReportError(method, OpCode.EcNoInheritedDefaultConstructor, "");
            return false;
        }

        ScopeBlock2 scopeBlock = (ScopeBlock2)body;
        if (scopeBlock.Owner == null)
        {
            CallNode call = new CallNode();
            call.Position.CopyFrom(method.Position);
            // Argument i loads parameter i with that parameter's mode, and its type is the
            // parameter type instantiated against the parent type; for parameters (a, b) the call
            // forwards a then b.
            for (int i = 0; i < method.Parameters.Count; i++)
            {
                ArgumentSlot slot = call.Arguments.Add();
                slot.ParameterType = ((OverloadResolver)project).InstantiateType(owner.ParentType, (IList<TypeReference>)null, method.Parameters[i].Type);
                slot.Mode = method.Parameters[i].Mode;
                slot.Value = new ArgumentLoad();
                slot.Value.Position.CopyFrom(method.Position);
                ((ArgumentLoad)slot.Value).Index = i;
            }
            // A direct, nameless inherited call whose target is a NullExpression placed at the
            // class's position.
            call.Kind = CallKind.Direct;
            call.IsInherited = true;
            call.Name = null;
            call.Target = new NullExpression();
            call.Target.Position.CopyFrom(owner.Position);

            // First tries parent constructors available under the computed type relation against
            // the forwarded arguments; the candidates left in constructors afterwards decide the
            // outcome.
            MethodList constructors = new MethodList();
            owner.ParentType.GetConstructors(Helpers.GetTypeRelation((TypeReference)method.DeclaringType, owner.ParentType, true), constructors);
            ScopeContext context = ((Session)owner.Context).RootScope.Derive((TypeReference)method.DeclaringType, (DisplayContext)method);
            project.FindBestMatch(null, "constructor", context, owner.ParentType, constructors, call.Arguments);
            // With no match, the arguments are dropped and overloads are resolved again against an
            // empty argument list, so a derived (x) constructor falls back to a parent constructor
            // callable with no arguments; if that also finds nothing, the method body gets
            // EcNoInheritedDefaultConstructor.
            if (constructors.Count < 1)
            {
                call.Arguments.Clear();
                owner.ParentType.GetConstructors(Helpers.GetTypeRelation((TypeReference)method.DeclaringType, owner.ParentType, true), constructors);
                project.ResolveOverloads(null, "constructor", context, constructors, call.Arguments);
                if (constructors.Count == 0)
                {
                    project.ReportError(method.Body, OpCode.EcNoInheritedDefaultConstructor, "");
                    return false;
                }
            }
            // The first remaining candidate is taken as the resolved constructor.
            call.Method = constructors.GetAt(0);
            call.OwnerType = owner.ParentType; // the constructor as the parent's (Box<Int32>'s), as named
            call.ResultType = project.GetCallResultType((TypeReference)owner, (MemberSymbol)call.Method);

            // Inserting at index 0 runs the call before every existing statement, and storing it
            // as Owner keeps a later run from inserting a second call.
            AssignNode assign = new AssignNode(body);
            assign.Position.CopyFrom(scopeBlock.Position);
            assign.Target = null;
            assign.Value = call;
            body.InsertChild(assign, 0);
            scopeBlock.Owner = assign;
        }

        // Only a direct child equal to Owner is examined, and only if it is an AssignNode holding
        // a Call; its arguments are checked like call arguments in CheckValue, reporting the first
        // failing one. An Owner nested deeper is not checked.
        for (int i = 0; i < body.Count; i++)
        {
            if (body[i] == scopeBlock.Owner)
            {
                if (!(scopeBlock.Owner is AssignNode))
                    break;
                AssignNode inheritedCall = (AssignNode)scopeBlock.Owner;
                if (inheritedCall.Value.ValueKind != ValueKind.Call)
                    break;
                for (int j = 0; j < ((CallNode)inheritedCall.Value).Arguments.Count; j++)
                {
                    if (!CheckValue(project, ((CallNode)inheritedCall.Value).Arguments[j].Value, method, ((CallNode)inheritedCall.Value).Arguments[j].Mode == ArgumentMode.Positional))
                    {
                        project.ReportError(((CallNode)inheritedCall.Value).Arguments[j].Value, OpCode.EcInheritedConstructorCallRequiredBeforeThisStatement, "");
                        return false;
                    }
                }
                break;
            }
        }
        return true;
    }

    /// <summary>
    /// Rewrites a Locking or Using block in place when it has at least one expression with a
    /// resolved type; block[0] is that expression. Any other kind, or an empty or unresolved block,
    /// leaves the block unchanged.
    /// </summary>
    public static void LowerSpecialCall(CompilerProject project, ScopeContext scope, Tokens.TokenKind kind, StatementBlock block)
    {
        // The new statement is a block of Monitor.Enter(expr) followed by try { original body }
        // finally { Monitor.Exit(expr) }; the same node block[0] is wrapped in both calls.
        if (kind == StatementKind.Locking && block.Count > 0 && block[0].ResolvedType != null)
        {
            BlockNode2 result = new BlockNode2(block);
            AssignNode statement = new AssignNode(block);
            statement.Value = new CallNode();
            ((CallNode)statement.Value).SetName("Enter", "ENTER");
            ((CallNode)statement.Value).Position.CopyFrom(block.Position);
            ((CallNode)statement.Value).Target = new LocalVariableExpression();
            TypeReference monitorType;
            // The Monitor type comes from the project's name cache when present, otherwise from
            // the resolver.
            if (!project.typesByName.TryGetValue("SYSTEM.THREADING.MONITOR", out monitorType))
                monitorType = project.Resolver.FindType("SYSTEM.THREADING.MONITOR");
            ((LocalVariableExpression)((CallNode)statement.Value).Target).Type = monitorType;
            ((CallNode)statement.Value).Arguments.Add().Value = new ExpressionWrapper();
            ((ExpressionWrapper)((CallNode)statement.Value).Arguments[0].Value).Value = block[0];
            result.Add(statement);
            // A failed bind marks the project as fatally failed, but the rewrite still continues.
            if (!CallBinder.BindCall(project, scope, (CallNode)statement.Value))
                project.HasFatalError = true;

            PairNode tryFinally = new PairNode(block);
            tryFinally.Position.CopyFrom(block.Position);
            // The original body is re-parented under the try node before it is stored there.
            block.Statement.Parent = tryFinally;
            tryFinally.Statement = block.Statement;
            tryFinally.Second = new BlockNode2(tryFinally);
            result.Add(tryFinally);

            statement = new AssignNode(block);
            // The Exit call takes its position from the body block's Info when the body is a
            // BlockNode2; otherwise it keeps its default position.
            if (block.Statement is BlockNode2)
                statement.Position.CopyFrom(((BlockNode2)block.Statement).Info);
            statement.Value = new CallNode();
            ((CallNode)statement.Value).SetName("Exit", "EXIT");
            ((CallNode)statement.Value).Position.CopyFrom(block.Position);
            ((CallNode)statement.Value).Target = new LocalVariableExpression();
            ((LocalVariableExpression)((CallNode)statement.Value).Target).Type = monitorType;
            ((CallNode)statement.Value).Arguments.Add().Value = new ExpressionWrapper();
            ((ExpressionWrapper)((CallNode)statement.Value).Arguments[0].Value).Value = block[0];
            ((BlockNode2)tryFinally.Second).Add(statement);
            if (!CallBinder.BindCall(project, scope, (CallNode)statement.Value))
                project.HasFatalError = true;

            // The original body now lives only under the try node, reached through the new block.
            block.Statement = result;
            return;
        }

        // The body becomes try { original body } finally { resource.Dispose() } with no statement
        // before it.
        if (kind == StatementKind.Using && block.Count > 0 && block[0].ResolvedType != null)
        {
            TypeReference disposableType;
            if (!project.typesByName.TryGetValue("SYSTEM.IDISPOSABLE", out disposableType))
                disposableType = project.Resolver.FindType("SYSTEM.IDISPOSABLE");
            // A resource type not compatible with IDisposable is an error only when it is sealed
            // or a value type, and lowering still continues; the diagnostic text is the display
            // type name plus "|IDispose".
            if (!disposableType.IsCompatibleWith(block[0].ResolvedType, null))
            {
                if (block[0].ResolvedType.IsSealed || block[0].ResolvedType.IsValueType)
                {
                    project.AddDiagnostic(block[0].Position, ErrorCode.GenTypeMismatchAssign, string.Concat(Helpers.GetDisplayTypeName(block[0].ResolvedType), "|IDispose"));
                    project.HasFatalError = true;
                }
            }

            // A value type's own instance DISPOSE methods are preferred; reference types, and
            // value types without one, use IDisposable's DISPOSE. With no candidate at all the
            // block is reported and left unlowered.
            MethodList disposeMethods = new MethodList();
            if (block[0].ResolvedType.IsValueType)
                block[0].ResolvedType.GetMethods(MemberFilter.Instance, "DISPOSE", disposeMethods);
            if (disposeMethods.Count == 0)
                disposableType.GetMethods(MemberFilter.Instance, "DISPOSE", disposeMethods);
            if (disposeMethods.Count == 0)
            {
                project.AddDiagnostic(block[0].Position, ErrorCode.GenTypeMismatchAssign, string.Concat(Helpers.GetDisplayTypeName(block[0].ResolvedType), "|IDispose"));
                project.HasFatalError = true;
                return;
            }

            PairNode tryFinally = new PairNode(block);
            AssignNode statement = new AssignNode(block);
            tryFinally.Position.CopyFrom(block.Position);
            tryFinally.Statement = block.Statement;
            block.Statement.Parent = tryFinally;
            tryFinally.Second = new BlockNode2(tryFinally);
            ((BlockNode2)tryFinally.Second).Add(statement);
            if (block.Statement is BlockNode2)
                statement.Position.CopyFrom(((BlockNode2)block.Statement).Info);
            statement.Value = new CallNode();
            ((CallNode)statement.Value).Method = disposeMethods.GetAt(0);
            ((CallNode)statement.Value).Position.CopyFrom(block.Position);
            // When Dispose comes from IDisposable the resource is cast to the interface and called
            // virtually; a value type's own Dispose is called on the expression directly. Unlike
            // the Locking case, Method is assigned here rather than bound through CallBinder.
            if (disposeMethods.GetAt(0).DeclaringType == disposableType)
            {
                UnaryNode conversion = new UnaryNode();
                ((CallNode)statement.Value).Target = new AssignmentTarget((ExpressionNode)conversion, disposableType);
                ((CallNode)statement.Value).Kind = CallKind.Virtual;
                conversion.Type = disposableType;
                conversion.Position.CopyFrom(block.Position);
                conversion.Operator = UnaryOperator.InterfaceCast;
                conversion.Operand = new ExpressionWrapper();
                ((ExpressionWrapper)conversion.Operand).Value = block[0];
            }
            else
            {
                ((CallNode)statement.Value).Target = new ExpressionWrapper();
                ((ExpressionWrapper)((CallNode)statement.Value).Target).Value = block[0];
            }
            block.Statement = tryFinally;
        }
    }
}
