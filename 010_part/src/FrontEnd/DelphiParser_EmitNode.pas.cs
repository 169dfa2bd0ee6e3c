/*
 * Turns a lambda whose body is a single returned expression into a tree of static calls on the
 * expression factory type, such as Lambda, Parameter, Constant, Call and the operator factories.
 * CompileDelegateInvoke finds the delegate's Invoke method and declares one local per lambda
 * parameter through DeclareLambdaParameter. ConvertLambdaBody then has ConvertExpression rebuild
 * the body recursively. RequiresTranslation decides which subtrees become a single Constant,
 * ApplyImplicitConversion inserts argument conversions, and TryConvertOperatorCall maps
 * user-defined operator methods. Every factory call is built and bound by CreateExpressionCall. A
 * lambda parameter symbol's Tag links it to its local declaration, and scope.Mode receives the
 * locals and the statements that fill them.
 */
using System.Collections.Generic;
using CoreModel;
using CodeModel;
using Metadata;
using MemberSymbol = CoreModel.MemberDefinition;

namespace FrontEnd {
    /// <summary>
    /// Converts a lambda that targets an expression tree into static calls on the factory type held
    /// in scope.Host.FExpressionTypeDef. Every converter returns null once a diagnostic has been
    /// reported, and callers pass that null upward unchanged.
    /// </summary>
    internal class ExpressionConverter {
        /// <summary>
        /// Entry point, also reached again from ConvertExpression for a nested anonymous method. It
        /// needs a current method, a self type and a known parameter-expression type; without them
        /// it reports ExpressionTreeNotSupported and produces no tree.
        /// </summary>
        public static ExpressionNode CompileDelegateInvoke(CompilerProject project, ScopeContext scope, TypeReference delegateType, TypeSymbol lambda, TypeReference genericOwner, IList<TypeReference> genericParameters) {
            // The self type is only checked for null; no later step reads it.
            TypeReference selfType = scope.CurrentMethod != null ? scope.CurrentMethod.SelfType : scope.DefaultSelfType;
            if (selfType == null || scope.CurrentMethod == null || project.FParameterExpressionTypeDef == null) {
                project.AddDiagnostic(lambda, ErrorCode.ExpressionTreeNotSupported, "");
                return null;
            }
            MethodList methods = new MethodList();
            // Methods are looked up by upper-case name. Zero matches and several overloads both
            // count as an error, so exactly one Invoke must exist.
            delegateType.GetMethods(TypeFindMethodsMask.None, "INVOKE", methods);
            if (methods.Count != 1) {
                project.ReportError(lambda, OpCode.MissingInvokeMethod, Helpers.GetDisplayTypeName(delegateType));
                return null;
            }
            MethodSymbol invokeMethod = methods.GetItem(0);
            ArrayExpression parameters = new ArrayExpression();
            // Instantiating the delegate against the generic owner lets each Invoke parameter type
            // be read in its concrete form, so a type parameter of the enclosing generic is
            // replaced by its bound argument.
            TypeReference instantiatedDelegate = project.InstantiateType(genericOwner, genericParameters, delegateType);
            int i;
            // Lambda parameters are matched to Invoke parameters by position: lambda member i
            // takes the type of Invoke parameter i.
            for (i = 0; i < lambda.MemberList.Count; i++) {
                // A false result means a diagnostic has already been reported, so conversion stops
                // without adding another one.
                if (!DeclareLambdaParameter(project, scope, project.InstantiateType(instantiatedDelegate, invokeMethod.GetParameter(i).Type), lambda, lambda.MemberList[i], parameters)) {
                    return null;
                }
            }
            // Binding the body can change scope.Context. The saved value is restored whether
            // conversion succeeded or not, so later code sees the same context it had before.
            ContextKind savedContext = scope.Context;
            ExpressionNode result = ConvertLambdaBody(project, scope, delegateType, lambda, genericOwner, genericParameters, parameters, invokeMethod);
            scope.Context = savedContext;
            // A failed body marks the whole project as fatally failed. A successful Call result is
            // tagged with the lambda as its source, so its diagnostics point at the lambda.
            if (result == null) {
                project.HasFatalError = true;
            }
            else if (result.ValueKind == ValueKind.Call) {
                ((CallNode)result).SourceNode = lambda;
            }
            return result;
        }

        /// <summary>
        /// Builds and binds one static call to the factory method named by upperName; methodName is
        /// the stored and displayed form. It returns null without a new diagnostic when any
        /// argument is already null, so failures from nested conversions travel upward. It returns
        /// null with MemberNotFound when the factory type has no such static method, and null when
        /// overload binding fails.
        /// </summary>
        private static CallNode CreateExpressionCall(ScopeContext scope, string methodName, string upperName, IList<TypeReference> genericArguments, ExpressionNode source, params ExpressionNode[] arguments) {
            CallNode call = new CallNode();
            // Null arguments are checked before anything is built, so a failed operand stops the
            // call before any lookup or binding happens.
            for (int i = 0; i < arguments.Length; i++) {
                if (arguments[i] == null) {
                    return null;
                }
                // Arguments are added positionally in the order given, so the order of each call's
                // operands is the order of the factory method's parameters.
                call.Arguments.Add(arguments[i], null, ParameterMode.Positional);
            }
            call.SourceNode = source;
            call.Kind = CallKind.Static;
            call.SetMethodName(methodName, upperName);
            // The generic arguments are copied into a new list, so ConvertLambdaBody can later
            // replace the last entry without touching the caller's array.
            if (genericArguments != null) {
                call.Arguments.GenericArguments = new List<TypeReference>(genericArguments);
            }
            call.TargetType = scope.Host.FExpressionTypeDef;
            // The receiver is a node carrying the factory type. ConvertExpression reads the same
            // node kind's Type as the static receiver of a call.
            call.Instance = new LocalVariableExpression(source.Position, scope.Host.FExpressionTypeDef);
            // Binding diagnostics report this position, so it must be copied before Bind runs.
            call.Position.CopyFrom(source.Position);
            // Existence is checked before binding so that a missing factory method gives a "Not
            // found" message instead of a general binding failure.
            if (!scope.Host.FExpressionTypeDef.HasStaticMethod(TypeFindMethodsMask.None, upperName)) {
                scope.Host.AddDiagnostic(source, ErrorCode.MemberNotFound, "Not found: " + methodName);
                return null;
            }
            // Bind resolves the overload from the argument types, so operand order and types
            // decide which factory overload is used.
            if (!CallBinder.Bind(scope.Host, scope, call)) {
                return null;
            }
            return call;
        }

        /// <summary>
        /// Recursive translator. expectedType is the type given to a Constant when a subtree is
        /// wrapped, and it is also passed on to operands where a branch needs one. delegateType is
        /// passed through for nested lambdas. The result is a factory call node, a parameter
        /// local's declaration, or null after a diagnostic.
        /// </summary>
        private static ExpressionNode ConvertExpression(CompilerProject project, ScopeContext scope, TypeReference delegateType, TypeReference expectedType, ExpressionNode expression, TypeReference genericOwner, IList<TypeReference> genericParameters) {
            // A subtree that needs no translation becomes a single Constant node. In p.Age > limit
            // with limit a local, limit becomes Constant(limit, type) while p.Age is translated. A
            // null expression reaches CreateExpressionCall with a null argument and gives null.
            if (!RequiresTranslation(expression)) {
                // A node that is already a factory call is returned unchanged, which avoids
                // wrapping a built tree inside a Constant.
                if ((expression != null) && (expression.ValueKind == ValueKind.Call) && (((CallNode)expression).Method.DeclaringType == project.FExpressionTypeDef)) {
                    return expression;
                }
                // When a type is expected, the two-argument Constant overload records it.
                // Otherwise the one-argument form is used.
                if ((expression != null) && (expectedType != null)) {
                    return CreateExpressionCall(scope, "Constant", "CONSTANT", null, expression, expression, new Prirara.Compiler.ParameterExpression(expectedType));
                }
                else {
                    return CreateExpressionCall(scope, "Constant", "CONSTANT", null, expression, expression);
                }
            }
            switch (expression.ValueKind) {
                // If the operand's type is assignable to the factory type, the operand is already
                // a tree value and is returned as it is. Otherwise ExpressionTypeMismatch reports
                // both type names joined by "|" and the project is marked fatally failed.
                case ValueKind.TypeOf:
                    if (!project.IsAssignable(project.FExpressionTypeDef, project.GetArgumentType(scope.CurrentMethod, ((TypeOfExpression)expression).Operand), genericParameters, false)) {
                        project.AddDiagnostic(expression, ErrorCode.ExpressionTypeMismatch, Helpers.GetDisplayTypeName(project.GetArgumentType(scope.CurrentMethod, ((TypeOfExpression)expression).Operand)) + "|" + Helpers.GetDisplayTypeName(project.FExpressionTypeDef));
                        project.HasFatalError = true;
                        return null;
                    }
                    return ((TypeOfExpression)expression).Operand;

                // A nested anonymous method becomes its own Lambda call, built with the same
                // delegate type and generic context.
                case ValueKind.AnonymousMethod:
                    return CompileDelegateInvoke(project, scope, delegateType, (TypeSymbol)expression, genericOwner, genericParameters);

                // A reference to a lambda parameter resolves to the local declaration stored in
                // the parameter's Tag.
                case ValueKind.ParameterReference:
                    TypeSymbol owner = ((ConstantNode)expression).Owner;
                    SymbolDefinition parameter = owner.MemberList[((ConstantNode)expression).ParameterIndex];
                    // The local is built with the same name, type and shape as in
                    // DeclareLambdaParameter. Whichever path runs first creates it, and the other
                    // reuses it through Tag. This path does not add the Parameter(...) assignment.
                    if (parameter.Tag == null) {
                        LocalDeclaration local = scope.Mode.Locals.Add();
                        local.DeclaredType = project.FParameterExpressionTypeDef;
                        local.Declaration = new ExpressionWrapper();
                        local.Declaration.Argument = new ArgumentItem();
                        local.Name = "@LambdaParameter_" + parameter.SourceName;
                        local.Declaration.Argument.Name = local.Name;
                        local.Declaration.Argument.IsByReference = false;
                        local.Declaration.Argument.Type = project.FParameterExpressionTypeDef;
                        parameter.Tag = local.Declaration;
                    }
                    // The stored ExpressionWrapper serves directly as the expression that reads
                    // the parameter's local.
                    return (ExpressionNode)parameter.Tag;

                // Each index wraps the previous result, so a[i, j] becomes
                // ArrayIndex(ArrayIndex(a, i), j). Converting the previous ArrayIndex call again
                // is harmless, because ConvertExpression returns factory calls unchanged.
                case ValueKind.ArrayIndex:
                    ExpressionNode indexed = ((ArgumentsNode)expression).ArrayOperand;
                    for (int i = 0; i < ((ArgumentsNode)expression).Count; i++) {
                        indexed = CreateExpressionCall(scope, "ArrayIndex", "ARRAYINDEX", null, ((ArgumentsNode)expression)[i], ConvertExpression(project, scope, delegateType, null, indexed, genericOwner, genericParameters), ConvertExpression(project, scope, delegateType, null, ((ArgumentsNode)expression)[i], genericOwner, genericParameters));
                    }
                    return indexed;

                // Items are folded from the right into nested Coalesce calls. With items a, b, c
                // the last item c starts the chain, giving Coalesce(b, c) and then Coalesce(a,
                // Coalesce(b, c)).
                case ValueKind.CollectionLiteral:
                    ExpressionNode coalesced = ConvertExpression(project, scope, delegateType, null, ((CompositeValue)expression).Items[((CompositeValue)expression).Items.Count - 1].Value, genericOwner, genericParameters);
                    for (int i = ((CompositeValue)expression).Items.Count - 2; i >= 0; i--) {
                        coalesced = CreateExpressionCall(scope, "Coalesce", "COALESCE", null, ((CompositeValue)expression).Items[i].Value, ConvertExpression(project, scope, delegateType, null, ((CompositeValue)expression).Items[i].Value, genericOwner, genericParameters), coalesced);
                    }
                    return coalesced;

                // The member access becomes Field(instance, member), where the member node is
                // built from the instance's type and the accessed member.
                case ValueKind.MemberAccess:
                    return CreateExpressionCall(scope, "Field", "FIELD", null, expression,
                        ConvertExpression(project, scope, null, null, ((ParamRefNode)expression).Instance, genericOwner, genericParameters),
                        new Prirara.Compiler.AssignmentExpression(project.GetArgumentType(scope.CurrentMethod, ((ParamRefNode)expression).Instance), ((ParamRefNode)expression).Member));

                // An out or var argument wrapper is dropped, and the inner expression is converted
                // with the same expected type.
                case ValueKind.OutArgument:
                    return ConvertExpression(project, scope, delegateType, expectedType, ((ByRefArgument)expression).Inner, genericOwner, genericParameters);

                // A Boolean conditional with a folded value is replaced by that value. Otherwise
                // Condition gets a test expected as Boolean and two branches expected as the
                // conditional's own type.
                case ValueKind.Conditional: {
                    ConditionalExpression conditional = (ConditionalExpression)expression;
                    if (conditional.Type == project.FBooleanTypeDef && conditional.FoldedValue != null) {
                        return ConvertExpression(project, scope, delegateType, expectedType, conditional.FoldedValue, genericOwner, genericParameters);
                    }
                    return CreateExpressionCall(scope, "Condition", "CONDITION", null, expression,
                        ConvertExpression(project, scope, delegateType, project.FBooleanTypeDef, conditional.Condition, genericOwner, genericParameters),
                        ConvertExpression(project, scope, delegateType, conditional.Type, conditional.WhenTrue, genericOwner, genericParameters),
                        ConvertExpression(project, scope, delegateType, conditional.Type, conditional.WhenFalse, genericOwner, genericParameters));
                }

                case ValueKind.Binary: {
                    BinaryNode binary = (BinaryNode)expression;
                    // isBitwise is true for an integer result type or for the one other type code
                    // tested here. It selects And/Or over AndAlso/OrElse; any other result type,
                    // including null, gives the short-circuit forms.
                    bool isBitwise = binary.Type != null && (Helpers.IsIntegerKind(binary.Type.TypeCode) || binary.Type.TypeCode == 203);
                    bool isComparison = false;
                    string methodName, upperName;
                    // Both Divide and IntegerDivide map to the same Divide factory. Comparison
                    // operators also set isComparison, so their operand types are unified below.
                    switch (binary.Operator) {
                        case OperatorKind.Add:
                            methodName = "Add";
                            upperName = "ADD";
                            break;

                        case OperatorKind.Subtract:
                            methodName = "Subtract";
                            upperName = "SUBTRACT";
                            break;

                        case OperatorKind.Multiply:
                            methodName = "Multiply";
                            upperName = "MULTIPLY";
                            break;

                        case OperatorKind.Divide:
                        case OperatorKind.IntegerDivide:
                            methodName = "Divide";
                            upperName = "DIVIDE";
                            break;

                        case OperatorKind.Modulo:
                            methodName = "Modulo";
                            upperName = "MODULO";
                            break;

                        case OperatorKind.ShiftLeft:
                            methodName = "LeftShift";
                            upperName = "LEFTSHIFT";
                            break;

                        case OperatorKind.ShiftRight:
                            methodName = "RightShift";
                            upperName = "RIGHTSHIFT";
                            break;

                        case OperatorKind.And:
                            if (isBitwise) {
                                methodName = "AND";
                                upperName = "AND";
                            }
                            else {
                                methodName = "AndAlso";
                                upperName = "ANDALSO";
                            }
                            break;

                        case OperatorKind.Or:
                            if (isBitwise) {
                                methodName = "Or";
                                upperName = "OR";
                            }
                            else {
                                methodName = "OrElse";
                                upperName = "ORELSE";
                            }
                            break;

                        case OperatorKind.Xor:
                            methodName = "ExclusiveOr";
                            upperName = "EXCLUSIVEOR";
                            break;

                        case OperatorKind.GreaterOrEqual:
                            methodName = "GreaterThanOrEqual";
                            upperName = "GREATERTHANOREQUAL";
                            isComparison = true;
                            break;

                        case OperatorKind.LessOrEqual:
                            methodName = "LessThanOrEqual";
                            upperName = "LESSTHANOREQUAL";
                            isComparison = true;
                            break;

                        case OperatorKind.Greater:
                            methodName = "GreaterThan";
                            upperName = "GREATERTHAN";
                            isComparison = true;
                            break;

                        case OperatorKind.Less:
                            methodName = "LessThan";
                            upperName = "LESSTHAN";
                            isComparison = true;
                            break;

                        case OperatorKind.Equal:
                            methodName = "Equal";
                            upperName = "EQUAL";
                            isComparison = true;
                            break;

                        case OperatorKind.NotEqual:
                            methodName = "NotEqual";
                            upperName = "NOTEQUAL";
                            isComparison = true;
                            break;

                        // The right operand of is/as is a type node, and its Type becomes the type
                        // operand of TypeIs or TypeAs. The left side is translated.
                        case OperatorKind.Is:
                            return CreateExpressionCall(scope, "TypeIs", "TYPEIS", null, expression,
                                ConvertExpression(project, scope, delegateType, null, binary.Left, genericOwner, genericParameters),
                                new Prirara.Compiler.ParameterExpression(((LocalVariableExpression)binary.Right).Type));

                        case OperatorKind.As:
                            return CreateExpressionCall(scope, "TypeAs", "TYPEAS", null, expression,
                                ConvertExpression(project, scope, delegateType, null, binary.Left, genericOwner, genericParameters),
                                new Prirara.Compiler.ParameterExpression(((LocalVariableExpression)binary.Right).Type));

                        // Binary operators not listed above report UnsupportedExpression.
                        default:
                            project.ReportError(expression, OpCode.UnsupportedExpression, "");
                            return null;
                    }
                    // For comparisons the two operand types are unified first, and binary.Left and
                    // binary.Right are rewritten in place with Convert nodes. If one side's type
                    // is unknown, it takes the other side's type.
                    if (isComparison) {
                        TypeReference leftType = project.GetArgumentType(scope.CurrentMethod, binary.Left);
                        TypeReference rightType = project.GetArgumentType(scope.CurrentMethod, binary.Right);
                        if (rightType == null) {
                            rightType = leftType;
                        }
                        else if (leftType == null) {
                            leftType = rightType;
                        }
                        if (leftType != null && rightType != null) {
                            // Nullable wrappers are removed before looking for the common type.
                            // Suppose the sides are int? and long and the common type found is
                            // long. Then the left side is converted to a nullable long, and the
                            // right side keeps long for now.
                            TypeReference commonType = project.FindCommonSuperType(leftType.IsNullable ? leftType.GetGenInstParam(0) : leftType, rightType.IsNullable ? rightType.GetGenInstParam(0) : rightType);
                            if (commonType != null) {
                                if (!OverloadResolver.AreSameType(commonType, leftType.IsNullable ? leftType.GetGenInstParam(0) : leftType, false)) {
                                    leftType = leftType.IsNullable ? new NullableType(project, project.NullableTypeMarker, commonType) : commonType;
                                    binary.Left = new UnaryNode(binary.Left, leftType, OperatorKind.Convert);
                                }
                                if (!OverloadResolver.AreSameType(commonType, rightType.IsNullable ? rightType.GetGenInstParam(0) : rightType, false)) {
                                    rightType = rightType.IsNullable ? new NullableType(project, project.NullableTypeMarker, commonType) : commonType;
                                    binary.Right = new UnaryNode(binary.Right, rightType, OperatorKind.Convert);
                                }
                            }
                            // If only one side is nullable, the other is converted to that
                            // nullable type. In the int?/long example the right side becomes a
                            // nullable long as well, so both sides agree.
                            if (leftType.IsNullable != rightType.IsNullable) {
                                if (leftType.IsNullable) {
                                    rightType = leftType;
                                    binary.Right = new UnaryNode(binary.Right, leftType, OperatorKind.Convert);
                                }
                                else {
                                    leftType = rightType;
                                    binary.Left = new UnaryNode(binary.Left, rightType, OperatorKind.Convert);
                                }
                            }
                        }
                        // The unified types are passed as expected types, so an operand that
                        // becomes a Constant is typed to match the other side.
                        return CreateExpressionCall(scope, methodName, upperName, null, expression,
                            ConvertExpression(project, scope, delegateType, leftType, binary.Left, genericOwner, genericParameters),
                            ConvertExpression(project, scope, delegateType, rightType, binary.Right, genericOwner, genericParameters));
                    }
                    // Non-comparison operators expect both operands to have the binary node's
                    // result type.
                    return CreateExpressionCall(scope, methodName, upperName, null, expression,
                        ConvertExpression(project, scope, delegateType, binary.Type, binary.Left, genericOwner, genericParameters),
                        ConvertExpression(project, scope, delegateType, binary.Type, binary.Right, genericOwner, genericParameters));
                }

                case ValueKind.Unary: {
                    UnaryNode unary = (UnaryNode)expression;
                    switch (unary.Operator) {
                        case OperatorKind.Convert:
                        case OperatorKind.ImplicitConvert:
                            // A conversion to a value type becomes Convert(operand, type). Any
                            // other target type, including an unknown one, becomes TypeAs.
                            if (unary.Type != null && unary.Type.IsValueType) {
                                return CreateExpressionCall(scope, "Convert", "CONVERT", null, expression,
                                    ConvertExpression(project, scope, delegateType, null, unary.Operand, genericOwner, genericParameters),
                                    new Prirara.Compiler.ParameterExpression(unary.Type));
                            }
                            return CreateExpressionCall(scope, "TypeAs", "TYPEAS", null, expression,
                                ConvertExpression(project, scope, delegateType, null, unary.Operand, genericOwner, genericParameters),
                                new Prirara.Compiler.ParameterExpression(unary.Type));

                        // Assigned(x) becomes NotEqual(x, literal), where the fresh LiteralNode is
                        // converted with x's type as its expected type.
                        case OperatorKind.IsAssigned:
                            return CreateExpressionCall(scope, "NotEqual", "NOTEQUAL", null, expression,
                                ConvertExpression(project, scope, delegateType, null, unary.Operand, genericOwner, genericParameters),
                                ConvertExpression(project, scope, delegateType, project.GetArgumentType(scope.CurrentMethod, unary.Operand), new LiteralNode(), genericOwner, genericParameters));

                        case OperatorKind.Negate:
                            return CreateExpressionCall(scope, "Negate", "NEGATE", null, expression,
                                ConvertExpression(project, scope, delegateType, project.GetArgumentType(scope.CurrentMethod, unary.Operand), unary.Operand, genericOwner, genericParameters));

                        case OperatorKind.Not:
                            return CreateExpressionCall(scope, "Not", "NOT", null, expression,
                                ConvertExpression(project, scope, delegateType, project.GetArgumentType(scope.CurrentMethod, unary.Operand), unary.Operand, genericOwner, genericParameters));

                        // Unary plus adds no node; only its operand is translated.
                        case OperatorKind.Plus:
                            return ConvertExpression(project, scope, delegateType, project.GetArgumentType(scope.CurrentMethod, unary.Operand), unary.Operand, genericOwner, genericParameters);

                        default:
                            project.ReportError(expression, OpCode.UnsupportedExpression, "");
                            return null;
                    }
                }

                case ValueKind.Call: {
                    CallNode call = (CallNode)expression;
                    // Factory calls already built by an earlier step are kept as they are.
                    if (call.Method != null && call.Method.DeclaringType == project.FExpressionTypeDef) {
                        return expression;
                    }
                    ArrayExpression arguments = new ArrayExpression();
                    arguments.Position.CopyFrom(expression.Position);
                    // Argument nodes are collected in an array typed as an array of the factory
                    // type, which is what the Call and New factories receive.
                    arguments.Type = project.FExpressionTypeDef.GetAsSimpleArray();
                    CallSite anonymousSite = null;
                    TypeReference callType = call.Method.DeclaringType;
                    // When the called method belongs to an anonymous type of kind 0 whose
                    // definition is a CallSite, its member list supplies one member node for each
                    // constructor argument.
                    if (callType.Kind == 0 && callType is AnonymousType) {
                        anonymousSite = ((AnonymousType)callType).Definition as CallSite;
                    }
                    // The call's target type, when set, replaces the declaring type as the type
                    // used for member nodes.
                    if (call.TargetType != null) {
                        callType = call.TargetType;
                    }
                    ArrayExpression members = null;
                    // A members array is created only for anonymous-type construction or named
                    // arguments, so New receives a third operand only in those cases.
                    if (anonymousSite != null || call.NamedArguments != null && call.NamedArguments.Count > 0) {
                        members = new ArrayExpression();
                        members.Position.CopyFrom(expression.Position);
                        members.Type = project.FMethodInfoTypeDef.GetAsSimpleArray();
                    }
                    if (call.NamedArguments != null && call.NamedArguments.Count > 0) {
                        // Named arguments cannot be mixed with positional ones, and each must
                        // belong to a method scope. Anything else reports UnsupportedExpression.
                        if (call.Arguments.Count != 0) {
                            project.ReportError(expression, OpCode.UnsupportedExpression, "");
                            return null;
                        }
                        for (int i = 0; i < call.NamedArguments.Count; i++) {
                            NamedArgument named = call.NamedArguments[i];
                            if (named.DeclaringScope == null || named.DeclaringScope.Accessibility != MemberKind.Method) {
                                project.ReportError(named.Position, OpCode.UnsupportedExpression, "");
                                return null;
                            }
                            if (named.ValueType == null) {
                                named.ValueType = project.ResolveDeclaringType(named.ValueType, named.DeclaringScope);
                            }
                            // Each named argument adds a member node for its method, and its value
                            // is converted to that method's first parameter type before
                            // translation, so members and arguments stay paired by index.
                            members.Add(new Prirara.Compiler.CallExpression(named.DeclaringScope as MethodSymbol, named.ValueType, (IList<TypeReference>)null));
                            ExpressionNode value = ApplyImplicitConversion(project, scope, delegateType, project.InstantiateType(named.ValueType, (IList<TypeReference>)null, ((MethodSymbol)named.DeclaringScope).GetParameter(0).Type), genericOwner, named.Value, genericParameters);
                            if (value == null) {
                                return null;
                            }
                            value = ConvertExpression(project, scope, delegateType, project.InstantiateType(named.ValueType, (IList<TypeReference>)null, ((MethodSymbol)named.DeclaringScope).GetParameter(0).Type), value, genericOwner, genericParameters);
                            if (value == null) {
                                return null;
                            }
                            arguments.Add(value);
                        }
                    }
                    for (int i = 0; i < call.Arguments.Count; i++) {
                        // Each positional argument is first converted to its parameter type and
                        // then translated. The second pass returns an already converted factory
                        // call unchanged.
                        ExpressionNode argument = ApplyImplicitConversion(project, scope, delegateType, call.Arguments[i].Type, genericOwner, call.Arguments[i].Value, genericParameters);
                        if (argument == null) {
                            return null;
                        }
                        argument = ConvertExpression(project, scope, delegateType, call.Arguments[i].Type, argument, genericOwner, genericParameters);
                        if (argument == null) {
                            return null;
                        }
                        arguments.Add(argument);
                        // For an anonymous type, member i is added next to argument i, so the two
                        // arrays line up.
                        if (anonymousSite != null) {
                            members.Add(new Prirara.Compiler.CallExpression((MethodSymbol)anonymousSite.Members[i].Property.ContainingType, callType, (IList<TypeReference>)null));
                        }
                    }
                    switch (call.Kind) {
                        case CallKind.Constructor:
                            // New takes one of three shapes: constructor only, constructor with
                            // arguments, or constructor with arguments and members.
                            if (arguments.Count == 0 && members == null) {
                                return CreateExpressionCall(scope, "New", "NEW", null, expression, new Prirara.Compiler.IndexExpression(call.TargetType, call.Method));
                            }
                            if (members != null) {
                                return CreateExpressionCall(scope, "New", "NEW", null, expression, new Prirara.Compiler.IndexExpression(call.TargetType, call.Method), arguments, members);
                            }
                            return CreateExpressionCall(scope, "New", "NEW", null, expression, new Prirara.Compiler.IndexExpression(call.TargetType, call.Method), arguments);

                        case CallKind.Static:
                        case CallKind.Instance:
                        case CallKind.PropertyGet:
                        case CallKind.Virtual:
                            // A getter with no arguments, known either by its call kind or by a
                            // special name starting with "get_", becomes Property(instance,
                            // accessor) instead of Call.
                            if (call.Arguments.Count <= 0 && (call.Kind == CallKind.PropertyGet || call.Method.IsSpecialName && call.Method.Name.StartsWith("get_"))) {
                                return CreateExpressionCall(scope, "Property", "PROPERTY", null, expression,
                                    ConvertExpression(project, scope, delegateType, null, call.Instance, genericOwner, genericParameters),
                                    new Prirara.Compiler.CallExpression(call.Method, callType, (IList<TypeReference>)null));
                            }
                            ExpressionNode converted;
                            // User-defined operator methods, whose special upper-case names start
                            // with OP_, map to the matching operator factory. When
                            // TryConvertOperatorCall declines, the method becomes a plain Call.
                            if (call.Method.IsSpecialName && call.Method.UpperName.StartsWith("OP_") && TryConvertOperatorCall(project, scope, delegateType, expectedType, call, genericOwner, genericParameters, arguments, out converted)) {
                                return converted;
                            }
                            // A call with no instance or with a type as its instance is static.
                            // Its receiver type is taken from the type expression, then the target
                            // type, then the method's declaring type. It is resolved against the
                            // method and the call is emitted without an instance operand.
                            if (call.Instance == null || call.Instance.ValueKind == ValueKind.TypeExpression) {
                                TypeReference staticType = null;
                                if (call.Instance != null) {
                                    staticType = ((LocalVariableExpression)call.Instance).Type;
                                }
                                if (staticType == null) {
                                    staticType = call.TargetType;
                                }
                                if (staticType == null) {
                                    staticType = call.Method.DeclaringType;
                                }
                                staticType = project.ResolveDeclaringType(staticType, (MemberSymbol)call.Method);
                                return CreateExpressionCall(scope, "Call", "CALL", null, expression, new Prirara.Compiler.CallExpression(call.Method, staticType, call.Arguments.GenericArguments), arguments);
                            }
                            // An instance call uses the instance's type, falling back to the
                            // target type and then the declaring type. The arguments operand is
                            // left out when the call has no arguments.
                            TypeReference instanceType = null;
                            if (call.Instance != null) {
                                instanceType = project.GetArgumentType(scope.CurrentMethod, call.Instance);
                            }
                            if (instanceType == null) {
                                instanceType = call.TargetType;
                            }
                            if (instanceType == null) {
                                instanceType = call.Method.DeclaringType;
                            }
                            instanceType = project.ResolveDeclaringType(instanceType, (MemberSymbol)call.Method);
                            if (arguments.Count == 0) {
                                return CreateExpressionCall(scope, "Call", "CALL", null, expression,
                                    ConvertExpression(project, scope, delegateType, null, call.Instance, genericOwner, genericParameters),
                                    new Prirara.Compiler.CallExpression(call.Method, instanceType, call.Arguments.GenericArguments));
                            }
                            return CreateExpressionCall(scope, "Call", "CALL", null, expression,
                                ConvertExpression(project, scope, delegateType, null, call.Instance, genericOwner, genericParameters),
                                new Prirara.Compiler.CallExpression(call.Method, instanceType, call.Arguments.GenericArguments),
                                arguments);

                        default:
                            project.ReportError(expression, OpCode.UnsupportedExpression, "");
                            return null;
                    }
                }

                // Each element is translated, and NewArrayInit gets a type operand built from the
                // array literal's type together with the translated elements.
                case ValueKind.InlineArray: {
                    ArrayExpression elements = new ArrayExpression();
                    elements.Type = project.FExpressionTypeDef.GetAsSimpleArray();
                    for (int i = 0; i < ((ArrayExpression)expression).Count; i++) {
                        elements.Add(ConvertExpression(project, scope, delegateType, null, ((ArrayExpression)expression)[i], genericOwner, genericParameters));
                    }
                    return CreateExpressionCall(scope, "NewArrayInit", "NEWARRAYINIT", null, expression, new Prirara.Compiler.ParameterExpression(((ArrayExpression)expression).Type), elements);
                }

                // Expression kinds without a branch here report UnsupportedExpression.
                default:
                    project.ReportError(expression, OpCode.UnsupportedExpression, "");
                    return null;
            }
        }

        /// <summary>
        /// Maps a user-defined operator method to a factory call whose operands are the translated
        /// arguments plus extra operands, with the operator method node last. The default case
        /// returns before anything is appended, so the caller's arguments array is unchanged when
        /// this method declines.
        /// </summary>
        private static bool TryConvertOperatorCall(CompilerProject project, ScopeContext scope, TypeReference delegateType, TypeReference expectedType, CallNode call, TypeReference genericOwner, IList<TypeReference> genericParameters, ArrayExpression arguments, out ExpressionNode result) {
            string methodName, upperName;
            switch (call.Method.UpperName) {
                case "OP_ADDITION":
                    methodName = "Add";
                    upperName = "ADD";
                    break;

                case "OP_SUBTRACTION":
                    methodName = "Subtract";
                    upperName = "SUBTRACT";
                    break;

                case "OP_MULTIPLY":
                    methodName = "Multiply";
                    upperName = "MULTIPLY";
                    break;

                case "OP_DIVISION":
                    methodName = "Divide";
                    upperName = "DIVIDE";
                    break;

                case "OP_MODULUS":
                    methodName = "Modulo";
                    upperName = "MODULO";
                    break;

                case "OP_LEFTSHIFT":
                    methodName = "LeftShift";
                    upperName = "LEFTSHIFT";
                    break;

                case "OP_RIGHTSHIFT":
                    methodName = "RightShift";
                    upperName = "RIGHTSHIFT";
                    break;

                case "OP_BITWISEAND":
                    methodName = "AND";
                    upperName = "AND";
                    break;

                case "OP_BITWISEOR":
                    methodName = "Or";
                    upperName = "OR";
                    break;

                case "OP_EXCLUSIVEOR":
                    methodName = "ExclusiveOr";
                    upperName = "EXCLUSIVEOR";
                    break;

                case "OP_GREATERTHANOREQUAL":
                    methodName = "GreaterThanOrEqual";
                    upperName = "GREATERTHANOREQUAL";
                    // Comparison operators get a Boolean false operand before the method node, so
                    // they bind as left, right, false, method, while arithmetic binds as left,
                    // right, method.
                    arguments.Add(new ConstantInitializer(project.FBooleanTypeDef, false));
                    break;

                case "OP_LESSTHANOREQUAL":
                    methodName = "LessThanOrEqual";
                    upperName = "LESSTHANOREQUAL";
                    arguments.Add(new ConstantInitializer(project.FBooleanTypeDef, false));
                    break;

                case "OP_GREATERTHAN":
                    methodName = "GreaterThan";
                    upperName = "GREATERTHAN";
                    arguments.Add(new ConstantInitializer(project.FBooleanTypeDef, false));
                    break;

                case "OP_LESSTHAN":
                    methodName = "LessThan";
                    upperName = "LESSTHAN";
                    arguments.Add(new ConstantInitializer(project.FBooleanTypeDef, false));
                    break;

                case "OP_EQUALITY":
                    methodName = "Equal";
                    upperName = "EQUAL";
                    arguments.Add(new ConstantInitializer(project.FBooleanTypeDef, false));
                    break;

                case "OP_INEQUALITY":
                    methodName = "NotEqual";
                    upperName = "NOTEQUAL";
                    arguments.Add(new ConstantInitializer(project.FBooleanTypeDef, false));
                    break;

                // Unary plus returns the already translated operand itself, with no factory call
                // and no method node.
                case "OP_UNARYPLUS":
                    result = arguments[0];
                    return true;

                case "OP_ONESCOMPLEMENT":
                    methodName = "Not";
                    upperName = "NOT";
                    break;

                case "OP_UNARYNEGATION":
                    methodName = "Negate";
                    upperName = "NEGATE";
                    break;

                case "OP_EXPLICIT":
                case "OP_IMPLICIT":
                    methodName = "Convert";
                    upperName = "CONVERT";
                    // A conversion operator also receives its target type, taken from the call's
                    // return type instantiated with the call's generic arguments.
                    arguments.Add(new Prirara.Compiler.ParameterExpression(project.InstantiateType(call.TargetType, call.Arguments.GenericArguments, call.ReturnType)));
                    break;

                default:
                    result = null;
                    return false;

            }
            // The method node comes last, after any extra operand added above, so the operand
            // order matches the factory overloads.
            arguments.Add(new Prirara.Compiler.CallExpression(call.Method, call.TargetType, call.Arguments.GenericArguments));
            result = CreateExpressionCall(scope, methodName, upperName, null, call, arguments.Items.ToArray());
            return true;
        }

        /// <summary>
        /// Makes an argument fit its expected type before translation. Nil and arguments whose type
        /// is already assignable pass through unchanged, as do arguments whose expected or actual
        /// type is unknown.
        /// </summary>
        private static ExpressionNode ApplyImplicitConversion(CompilerProject project, ScopeContext scope, TypeReference delegateType, TypeReference expectedType, TypeReference genericOwner, ExpressionNode expression, IList<TypeReference> genericParameters) {
            if (expression.ValueKind != ValueKind.Nil) {
                TypeReference actualType = project.GetArgumentType(scope.CurrentMethod, expression);
                if (!project.IsAssignable(expectedType, actualType, null, false) && (expectedType != null) && (actualType != null)) {
                    // Binding a Convert operator may rewrite expression through the ref parameter.
                    // Failed yields null. Converted translates the rewritten node at once. Any
                    // other result returns the possibly rewritten node.
                    switch (project.BindUnaryOperator(scope, expectedType, expression, ref expression, OperatorKind.Convert)) {
                        case ResolveResult.Failed:
                            return null;

                        case ResolveResult.Converted:
                            return ConvertExpression(project, scope, delegateType, expectedType, expression, genericOwner, genericParameters);

                    }
                }
            }
            return expression;
        }

        /// <summary>
        /// Decides whether a subtree must be rebuilt node by node, or whether it can be captured
        /// whole as one Constant. Null and the leaf kinds listed first need no rebuilding.
        /// Composite nodes need it when any child does. Every other kind, including lambda
        /// parameter references and nested anonymous methods, needs it.
        /// </summary>
        private static bool RequiresTranslation(ExpressionNode expression) {
            if (expression == null) {
                return false;
            }
            switch (expression.ValueKind) {
                case ValueKind.Self:
                case ValueKind.Constant:
                case ValueKind.LocalVariable:
                case ValueKind.Nil:
                case ValueKind.Parameter:
                case ValueKind.Result:
                case ValueKind.MethodReference:
                case ValueKind.Inherited:
                case ValueKind.StaticField:
                case ValueKind.Default:
                    return false;

                // A member access needs translation only if its instance does, so local.Field is
                // captured as one Constant while p.Field is rebuilt.
                case ValueKind.MemberAccess:
                    return RequiresTranslation(((ParamRefNode)expression).Instance);

                case ValueKind.Conditional:
                    return (RequiresTranslation(((ConditionalExpression)expression).Condition)) || (RequiresTranslation(((ConditionalExpression)expression).WhenTrue) || RequiresTranslation(((ConditionalExpression)expression).WhenFalse));

                case ValueKind.Binary:
                    return (RequiresTranslation(((BinaryNode)expression).Left)) || (RequiresTranslation(((BinaryNode)expression).Right));

                case ValueKind.Unary:
                    return RequiresTranslation(((UnaryNode)expression).Operand);

                // A call needs translation when its instance, any positional argument or any named
                // argument does.
                case ValueKind.Call:
                    if (RequiresTranslation(((CallNode)expression).Instance)) {
                        return true;
                    }
                    for (int i = 0; i < ((CallNode)expression).Arguments.Count; i++) {
                        if (RequiresTranslation(((CallNode)expression).Arguments[i].Value)) {
                            return true;
                        }
                    }
                    if (((CallNode)expression).NamedArguments != null) {
                        for (int j = 0; j < ((CallNode)expression).NamedArguments.Count; j++) {
                            if (RequiresTranslation(((CallNode)expression).NamedArguments[j].Value)) {
                                return true;
                            }
                        }
                    }
                    return false;

                // An indexing needs translation when the array operand or any index does.
                case ValueKind.ArrayIndex:
                    if (RequiresTranslation(((ArgumentsNode)expression).ArrayOperand)) {
                        return true;
                    }
                    for (int k = 0; k < ((ArgumentsNode)expression).Count; k++) {
                        if (RequiresTranslation(((ArgumentsNode)expression)[k])) {
                            return true;
                        }
                    }
                    return false;

                case ValueKind.InlineArray:
                    for (int m = 0; m < ((ArrayExpression)expression).Count; m++) {
                        if (RequiresTranslation(((ArrayExpression)expression)[m])) {
                            return true;
                        }
                    }
                    return false;

                default:
                    return true;

            }
        }

        /// <summary>
        /// The lambda must consist of a single return statement that returns a value; any other
        /// body reports UnsupportedExpression. The parameter array is typed here, before it is
        /// passed to Lambda.
        /// </summary>
        private static ExpressionNode ConvertLambdaBody(CompilerProject project, ScopeContext scope, TypeReference delegateType, TypeSymbol lambda, TypeReference genericOwner, IList<TypeReference> genericParameters, ArrayExpression parameters, MethodSymbol invokeMethod) {
            if ((lambda.Origin == null) || (lambda.Origin.Kind != NodeKind2.Return) || (((ReferenceTemp)lambda.Origin).Value == null)) {
                project.ReportError(lambda.Origin, OpCode.UnsupportedExpression, "");
                return null;
            }
            ExpressionNode body = ((ReferenceTemp)lambda.Origin).Value;
            parameters.Type = project.FParameterExpressionTypeDef.GetAsSimpleArray();
            CallNode result;
            // The body is converted with no expected type, so a body that needs no translation
            // becomes an untyped Constant.
            ExpressionNode convertedBody = ConvertExpression(project, scope, delegateType, null, body, genericOwner, genericParameters);
            TypeReference bodyType = project.GetArgumentType(scope.CurrentMethod, body);
            TypeReference returnType = project.InstantiateType(delegateType, invokeMethod.ReturnValue.Type);
            if (bodyType != null && returnType != null) {
                returnType.IsCompatibleWith(bodyType, genericParameters);
            }
            // A single parameter is passed on its own and any other count is passed as the array.
            // A lambda with no parameters therefore passes an empty array.
            if (parameters.Count == 1) {
                result = CreateExpressionCall(scope, "Lambda", "LAMBDA", new TypeReference[] { delegateType }, lambda, convertedBody, parameters[0]);
            }
            else {
                result = CreateExpressionCall(scope, "Lambda", "LAMBDA", new TypeReference[] { delegateType }, lambda, convertedBody, parameters);
            }
            if (result == null) {
                return null;
            }
            // After binding, the last generic argument and the return type are instantiated
            // against the generic owner, so a Lambda built inside a generic refers to the bound
            // type arguments.
            result.Arguments.GenericArguments[result.Arguments.GenericArguments.Count - 1] = project.InstantiateType(genericOwner, genericParameters, result.Arguments.GenericArguments[result.Arguments.GenericArguments.Count - 1]);
            result.ReturnType = project.InstantiateType(genericOwner, genericParameters, result.ReturnType);
            return result;
        }

        private static bool DeclareLambdaParameter(CompilerProject project, ScopeContext scope, TypeReference parameterType, TypeSymbol lambda, SymbolDefinition parameter, ArrayExpression parameters) {
            // scope.Mode holds the locals and receives the statements; without it no parameter can
            // be declared.
            if (scope.Mode == null) {
                project.AddDiagnostic(lambda, ErrorCode.ExpressionTreeNotSupported, "");
                return false;
            }
            // A parameter with no declared type takes its type from the matching Invoke parameter.
            if (parameter.Type == null) {
                parameter.Type = parameterType;
            }
            LocalDeclaration local = null;
            int i;
            // On first use a local is created and its declaration is stored in Tag. If Tag is
            // already set, the existing local is found by matching its declaration against Tag.
            if (parameter.Tag == null) {
                if (local == null) {
                    local = scope.Mode.Locals.Add();
                }
                local.DeclaredType = project.FParameterExpressionTypeDef;
                local.Declaration = new ExpressionWrapper();
                local.Declaration.Argument = new ArgumentItem();
                local.Declaration.Argument.IsByReference = false;
                local.Name = "@LambdaParameter_" + parameter.SourceName;
                local.Declaration.Argument.Name = local.Name;
                local.Declaration.Argument.Type = project.FParameterExpressionTypeDef;
                parameter.Tag = local.Declaration;
            }
            else {
                for (i = 0; i < scope.Mode.Locals.Count; i++) {
                    if ((object)scope.Mode.Locals[i].Declaration == parameter.Tag) {
                        local = scope.Mode.Locals[i];
                        break;
                    }
                }
            }
            // The assignment is created with scope.Mode as its container, and its target is the
            // local found or created above.
            AssignNode assignment = new AssignNode((ElementBase2)scope.Mode);
            assignment.Target = local.Declaration;
            assignment.Value = CreateExpressionCall(scope, "Parameter", "PARAMETER", null, lambda, new Prirara.Compiler.ParameterExpression(parameter.Type), new ConstantInitializer(project.FStringTypeDef, parameter.SourceName));
            // If the Parameter call failed or the parameter still has no type,
            // ExpressionTreeNotSupported is reported and nothing is added to the parameters or to
            // scope.Mode.
            if (assignment.Value == null || parameter.Type == null) {
                project.AddDiagnostic(lambda, ErrorCode.ExpressionTreeNotSupported, "");
                return false;
            }
            // Declarations are added in parameter order, so the Lambda call's parameter list
            // matches the Invoke order.
            parameters.Add(local.Declaration);
            scope.Mode.Add(assignment);
            return true;
        }
    }
}
