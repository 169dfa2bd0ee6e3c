namespace FrontEnd
{
    using Metadata;
    using CoreModel;

    /// <summary>
    /// Turns a parsed expression into the value it stands for, before CallBinder checks it: an
    /// anonymous-type creation becomes the construction of its generated type, operator trees go
    /// to the operator resolver (ExpressionResolver2), the parts of calls and conditionals are
    /// resolved in place. Each answers false after a reported error; the node may be replaced.
    /// </summary>
    internal static class ValueResolver
    {
        /// <summary>Resolves expression in place (null counts as resolved).</summary>
        internal static bool ResolveValueRef(CompilerProject project, ScopeContext scope, ref ExpressionNode expression)
        {
            return ResolveWithExpectedType(project, scope, null, ref expression);
        }

        /// <summary>Resolves expression in place against the type it is to have (null when none is known).</summary>
        internal static bool ResolveWithExpectedType(CompilerProject project, ScopeContext scope, TypeReference expectedType, ref ExpressionNode expression)
        {
            if (expression == null)
                return true;
            // A name chain as the parsers leave it (a name, inherited X or new T, each followed by
            // member names, generic and argument lists) is bound link by link (MemberResolver3).
            if (expression is Prirara.Compiler.TypedExpression)
            {
                expression = MemberResolver3.ResolveExpression(project, scope, (Prirara.Compiler.TypedExpression)expression);
                return expression != null;
            }
            switch (expression.ValueKind)
            {
                case ValueKind.Anonymous:
                    {
                        LambdaBlock block = expression as LambdaBlock;
                        if (block == null)
                            return true;
                        expression = TypeSynthesizer.CreateAnonymousType(scope, block.Site, block.Position);
                        return expression != null;
                    }
                case ValueKind.Parenthesized:
                    {
                        ExpressionNode inner = ((ParenthesizedNode)expression).Inner;
                        if (!ResolveWithExpectedType(project, scope, expectedType, ref inner))
                            return false;
                        ((ParenthesizedNode)expression).Inner = inner;
                        return true;
                    }
                case ValueKind.Call:
                    {
                        CallNode call = (CallNode)expression;
                        ExpressionNode self = call.Self;
                        bool result = ResolveWithExpectedType(project, scope, null, ref self);
                        call.Self = self;
                        for (int i = 0; i < call.Arguments.Count; i++)
                        {
                            ExpressionNode argument = call.Arguments[i].Value;
                            if (ResolveWithExpectedType(project, scope, call.Arguments[i].Type, ref argument))
                                call.Arguments[i].Value = argument;
                            else
                                result = false;
                        }
                        return result;
                    }
                case ValueKind.In:
                case ValueKind.Range:
                case ValueKind.Assignment:
                case ValueKind.InlineArray:
                case ValueKind.Unary:
                case ValueKind.Binary:
                case ValueKind.Conditional:
                    // An operator's operands are values, in a clause that takes a method's name too (a property's read): bound as in a body (as MemberResolver3 binds an assignment target's value).
                    if (scope.Kind == ContextKind.MethodReference || scope.Kind == ContextKind.StaticMethodReference)
                        scope.Kind = scope.Kind == ContextKind.MethodReference ? ContextKind.InstanceBody : ContextKind.StaticBody;
                    return ExpressionResolver2.ResolveExpression(project, scope, ref expression, expectedType);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Wraps a resolved value into the deferred value of a future type (a future, or with
        /// isAsync an asynchronous one): the closure evaluates the value when the future is read.
        /// The value must fit the future's value type; a future without one takes a statement.
        /// </summary>
        internal static ExpressionNode CreateProcCallValue(CompilerProject project, ScopeContext scope, ExpressionNode value, FutureType futureType, bool isAsync, bool check)
        {
            if (value == null)
                return null;
            TypeReference valueType = futureType == null ? null : futureType.SubType;
            if (check && valueType != null)
            {
                if (!CallBinder.Check(project, scope, value))
                    return null;
                TypeReference actual = project.GetArgumentType(scope.ContextReference, value);
                if (actual != null && !project.IsCompatibleWith(valueType, actual))
                {
                    project.ReportError(value, OpCode.GenTypeMismatchAssign, Helpers.GetDisplayTypeName(actual) + "|" + Helpers.GetDisplayTypeName(valueType));
                    return null;
                }
            }
            ClosureExpression closure = new ClosureExpression(value);
            closure.Position.Assign(value.Position);
            closure.IsAsync = isAsync;
            closure.Type = futureType;
            closure.DeclaredType = valueType;
            return closure;
        }
    
        /// <summary>
        /// The name a value gives the anonymous-type member it initializes: a field's, a
        /// parameter's or a local's name, or the property a getter call reads; false for any other
        /// value.
        /// </summary>
        internal static bool TryGetMemberName(CompilerProject project, ScopeContext scope, ExpressionNode value, out string upperName, out string name)
        {
            name = null;
            switch (value == null ? ValueKind.Invalid : value.ValueKind)
            {
                case ValueKind.Parenthesized:
                    return TryGetMemberName(project, scope, ((ParenthesizedNode)value).Inner, out upperName, out name);
                case ValueKind.FieldAccess:
                    name = ((FieldAccessExpression)value).Field.Name;
                    break;
                case ValueKind.MemberAccess:
                    name = ((ParamRefNode)value).Member.Name;
                    break;
                case ValueKind.Argument:
                    {
                        MethodSymbol method = scope.CurrentMember as MethodSymbol;
                        int index = ((ArgumentLoad)value).Index;
                        if (method != null && index >= 0 && index < method.ParameterCount)
                            name = method.GetParameter(index).Name;
                        break;
                    }
                case ValueKind.Local:
                    {
                        MethodDefinition method = scope.CurrentMember as MethodDefinition;
                        int index = ((ConstantHandle)value).LocalIndex;
                        if (method != null && index >= 0 && index < method.Locals.Count)
                            name = method.Locals[index].Name;
                        break;
                    }
                case ValueKind.ParameterReference: // a lambda's (a query's range variable)
                    name = ((ConstantNode)value).Owner.MemberList[((ConstantNode)value).ParameterIndex].Name;
                    break;
                case ValueKind.Call:
                    {
                        CallNode call = (CallNode)value;
                        if (call.Arguments.Count != 0 || call.Kind != CallKind.PropertyGetter)
                            break;
                        name = call.MethodName ?? (call.Method == null ? null : call.Method.Name);
                        if (name != null && name.StartsWith("get_", System.StringComparison.OrdinalIgnoreCase))
                            name = name.Substring(4);
                        break;
                    }
            }
            upperName = name == null ? null : Helpers.ToUpperFast(name);
            return name != null;
        }
    
        /// <summary>Whether a call stands for a procedure (its method gives no result), so it is not bound as a value.</summary>
        internal static bool IsProcedureCall(CompilerProject project, ScopeContext scope, CallNode call)
        {
            MethodSymbol method = call.Method;
            if (method == null)
                return false;
            if (call.Kind == CallKind.Constructor || method.MethodKind == MethodKind2.Constructor)
                return false;
            TypeReference result = method.Result == null ? null : method.Result.Type;
            return result == null || OverloadResolver.Compare(result, project.VoidType, false);
        }

        /// <summary>
        /// Resolves a type cast (a TypeCast unary node): its operand is resolved and checked, and
        /// a cast between types with neither a conversion nor a relation between them is reported.
        /// </summary>
        internal static bool ResolveTypeCast(CompilerProject project, ScopeContext scope, ref ExpressionNode expression)
        {
            UnaryNode cast = expression as UnaryNode;
            if (cast == null)
                return ResolveValueRef(project, scope, ref expression);
            ExpressionNode operand = cast.Operand;
            if (!ResolveValueRef(project, scope, ref operand) || !CallBinder.Check(project, scope, operand))
                return false;
            cast.Operand = operand;
            TypeReference source = project.GetArgumentType(scope.ContextReference, operand);
            TypeReference target = cast.Type;
            if (source == null || target == null)
                return true;
            if (project.IsCompatibleWith(target, source) || project.IsCompatibleWith(source, target) || project.HasCompatibleConversion(source, target, true)
                || source.IsInterface || target.IsInterface || (Helpers.IsOrdinalCode(source.TypeCode) || source.TypeCode == 203) && (Helpers.IsOrdinalCode(target.TypeCode) || target.TypeCode == 203))
                return true;
            project.ReportError(expression, OpCode.GenTypeMismatch, Helpers.GetDisplayTypeName(source) + "|" + Helpers.GetDisplayTypeName(target));
            return false;
        }
    
        /// <summary>ResolveTypeCast, as the member-chain resolver names it for a cast it built.</summary>
        internal static bool ResolveConversion(CompilerProject project, ScopeContext scope, ref ExpressionNode expression)
        {
            return ResolveTypeCast(project, scope, ref expression);
        }

        /// <summary>
        /// Prepares an assigned value before it is resolved: an anonymous-type creation becomes the
        /// construction of its generated type (left as it is after an error, which is reported).
        /// </summary>
        internal static void PrepareAssignment(CompilerProject project, ScopeContext scope, ref ExpressionNode value)
        {
            LambdaBlock block = value as LambdaBlock;
            if (block == null)
                return;
            ExpressionNode created = TypeSynthesizer.CreateAnonymousType(scope, block.Site, block.Position);
            if (created != null)
                value = created;
        }

        /// <summary>
        /// Makes sure a property named in a member chain is usable before it is looked up: the
        /// declaring class's header is bound and the property's type, when still a forward
        /// reference, resolved in the class's scope; its accessors are built (a read clause naming a
        /// property declared later calls its get_ method), as a call builds them.
        /// </summary>
        internal static void EnsureProperty(CompilerProject project, ScopeContext scope, ClassSymbol type, string name)
        {
            if (!TypeValidator.ValidateTypeDefinition(project, type))
                return;
            ScopeContext typeScope = type.Session == null ? scope : ScopeContext.Resolve(type.Session as Session, scope, type, null);
            for (int i = 0; i < type.PropertyCount; i++)
            {
                Prirara.Compiler.PropertyDefinition property = type.GetProperty(i);
                if (!string.Equals(property.Name, name, System.StringComparison.OrdinalIgnoreCase))
                    continue;
                TypeReference propertyType = property.Parameters.ResultType;
                if (propertyType != null && propertyType.Kind == TypeKind.Reference)
                {
                    TypeReference resolved = project.ResolveTypeReference(typeScope, (BranoMex.Prirara.Compiler.ForwardTypeSymbol)propertyType);
                    if (resolved == null)
                        project.ReportError(propertyType, OpCode.TypeNotFound, propertyType.Name);
                    else
                        property.Parameters.ResultType = resolved;
                }
                MemberBuilder.ResolvePropertyAccessors(project, typeScope, type, property);
            }
        }

        /// <summary>
        /// The member of an anonymous type named name, read from instance through the property over the
        /// field that holds it (the generated fields carry a three-character prefix before the member's name); null
        /// when the type has no such member.
        /// </summary>
        internal static ExpressionNode ResolveAnonymousMember(ExpressionNode instance, TypeReference instanceType, AnonymousType type, string name)
        {
            if (type == null || name == null)
                return null;
            for (int i = 0; i < type.FieldCount; i++)
            {
                FieldSymbol field = type.GetField(i);
                if (field.Name == null || field.Name.Length <= 3 || !string.Equals(field.Name.Substring(3), name, System.StringComparison.OrdinalIgnoreCase))
                    continue;
                // read through its property's read accessor (ResolvePropertyAccessors made it): the field is private
                CallNode access = new CallNode();
                access.Self = instance;
                access.Method = type.GetProperty(i).ContainingType;
                access.ResultType = access.Method.Result.Type;
                access.Kind = CallKind.PropertyGetter;
                if (instance != null)
                    access.Position.Assign(instance.Position);
                return access;
            }
            return null;
        }
    
        /// <summary>
        /// Moves the anonymous methods written in an expression under the anonymous method the
        /// expression becomes the body of (ReferenceResolver wraps an expression given for a
        /// delegate that way): those that stood directly in the enclosing method now have the new
        /// anonymous method as their parent, so their captures chain through it. Nested ones keep
        /// their parents.
        /// </summary>
        internal sealed class AnonymousMethodReparenter : ValueVisitor
        {
            private readonly MethodDefinition method;
            private readonly CodeModel.TypeSymbol target;

            internal AnonymousMethodReparenter(MethodDefinition method, CodeModel.TypeSymbol target)
            {
                this.method = method;
                this.target = target;
            }

            /// <summary>The method the expression stood in.</summary>
            internal MethodDefinition Method { get { return method; } }

            protected override ExpressionNode VisitAnonymousMethodValue(CodeModel.TypeSymbol value)
            {
                if (value != target && value.Parent == null)
                    value.Parent = target;
                return value;
            }
        }
    }
}

namespace FrontEnd
{
    /// <summary>The intrinsics' (IntrinsicResolver) name for ValueResolver.</summary>
    internal static class ExpressionBinder
    {
        internal static bool ResolveValueRef(CompilerProject project, ScopeContext scope, ref CoreModel.ExpressionNode expression) { return ValueResolver.ResolveValueRef(project, scope, ref expression); }

        /// <summary>
        /// Resolves a conditional value (iif) in place: the condition, which must be boolean, and
        /// both branches. A missing false branch is the true branch type's default value (as the
        /// parsed iif gives it). The value takes the type the branches share (FindCommonSuperType).
        /// Answers false after a reported error. flags is the caller's resolve mode (none is read).
        /// </summary>
        internal static bool ResolveConditional(CompilerProject project, ScopeContext scope, int flags, ref CoreModel.ExpressionNode expression)
        {
            CoreModel.ConditionalExpression conditional = (CoreModel.ConditionalExpression)expression;
            CoreModel.ExpressionNode part = conditional.Condition;
            if (!ValueResolver.ResolveValueRef(project, scope, ref part))
                return false;
            conditional.Condition = part;
            CoreModel.TypeReference conditionType = project.GetArgumentType(scope.ContextReference, part);
            if (conditionType == null || conditionType.TypeCode != 1)
            {
                project.ReportError(part, Metadata.OpCode.GenTypeMismatchAssign, project.GetExpressionTypeName(scope.ContextReference, part) + "|Boolean");
                return false;
            }
            part = conditional.WhenTrue;
            if (!ValueResolver.ResolveValueRef(project, scope, ref part))
                return false;
            conditional.WhenTrue = part;
            CoreModel.TypeReference type = project.GetArgumentType(scope.ContextReference, part);
            if (conditional.WhenFalse == null)
            {
                conditional.WhenFalse = new CoreModel.NullableExpr(type);
                conditional.WhenFalse.Position.Assign(conditional.Position);
            }
            else
            {
                part = conditional.WhenFalse;
                if (!ValueResolver.ResolveValueRef(project, scope, ref part))
                    return false;
                conditional.WhenFalse = part;
                CoreModel.TypeReference falseType = project.GetArgumentType(scope.ContextReference, part);
                if (!CoreModel.OverloadResolver.Compare(type, falseType, false))
                    type = project.FindCommonSuperType(type, falseType);
                if (type == null)
                {
                    project.ReportError(conditional, Metadata.OpCode.GenTypeMismatchAssign, project.GetExpressionTypeName(scope.ContextReference, conditional.WhenTrue) + "|" + project.GetExpressionTypeName(scope.ContextReference, part));
                    return false;
                }
            }
            conditional.Type = type;
            return CallBinder.Check(project, scope, expression);
        }
    }
}

/// <summary>InvariantRewriter's name for ValueResolver.ResolveValueRef.</summary>
internal partial class ExpressionResolver
{
    internal static bool ResolveValueRef(FrontEnd.CompilerProject project, ScopeContext scope, ref CoreModel.ExpressionNode expression) { return FrontEnd.ValueResolver.ResolveValueRef(project, scope, ref expression); }
}
