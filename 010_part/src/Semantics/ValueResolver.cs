namespace ᅂ
{
    using Metadata;
    using ڄ;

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
                    return ExpressionResolver2.ResolveExpression(project, scope, ref expression, expectedType);
                default:
                    return true;
            }
        }

        /// <summary>CompilerProject.CoerceExpression's name for ResolveWithExpectedType.</summary>
        internal static bool ⱴ(CompilerProject project, ScopeContext scope, TypeReference expectedType, ref ExpressionNode expression)
        {
            return ResolveWithExpectedType(project, scope, expectedType, ref expression);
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
    }
}
