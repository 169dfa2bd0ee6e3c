namespace FrontEnd
{
    using Metadata;
    using CoreModel;

    /// <summary>
    /// Checks a resolved expression before it is used (the hub, the rewriters and the aspect host
    /// call it after ValueResolver): calls get their method bound by overload resolution when they
    /// have none yet and their arguments checked against its parameters, delegate creations get
    /// the method that matches the delegate's Invoke, conditions must be boolean. Errors are
    /// reported through the project; each answers false after one.
    /// </summary>
    internal static partial class CallBinder
    {
        /// <summary>Checks an expression and the expressions inside it.</summary>
        internal static bool Check(CompilerProject project, ScopeContext scope, ExpressionNode expression)
        {
            if (expression == null)
                return true;
            switch (expression.ValueKind)
            {
                case ValueKind.Call:
                    return CheckCall(project, scope, (CallNode)expression);
                case ValueKind.Parenthesized:
                    return Check(project, scope, ((ParenthesizedNode)expression).Inner);
                case ValueKind.Unary:
                    return Check(project, scope, ((UnaryNode)expression).Operand);
                case ValueKind.Binary:
                    {
                        BinaryNode binary = (BinaryNode)expression;
                        bool left = Check(project, scope, binary.Left);
                        return Check(project, scope, binary.Right) && left;
                    }
                case ValueKind.Conditional:
                    {
                        ConditionalExpression conditional = (ConditionalExpression)expression;
                        bool result = CheckCondition(project, scope, conditional.Condition);
                        result &= Check(project, scope, conditional.WhenTrue);
                        return Check(project, scope, conditional.WhenFalse) && result;
                    }
                case ValueKind.ChainedComparison:
                    {
                        Prirara.Compiler.ConditionalExpression2 chain = (Prirara.Compiler.ConditionalExpression2)expression;
                        bool result = Check(project, scope, chain.Condition);
                        result &= Check(project, scope, chain.WhenTrue);
                        return Check(project, scope, chain.WhenFalse) && result;
                    }
                case ValueKind.Cast:
                    return CheckLength(project, scope, (Prirara.Compiler.CastExpression)expression);
                default:
                    return true;
            }
        }

        // length(x) (IntrinsicResolver.BuildCollectionSource) calls the Length (a string's, an array's, in System.Array) or Count getter of x's type or its bases.
        private static bool CheckLength(CompilerProject project, ScopeContext scope, Prirara.Compiler.CastExpression length)
        {
            if (!Check(project, scope, length.Operand))
                return false;
            MethodList getters = new MethodList();
            for (TypeReference type = project.GetArgumentType(scope.ContextReference, length.Operand); type != null && getters.Count == 0; type = type.ParentType == type ? null : type.ParentType)
            {
                type.GetProperties(Helpers.GetTypeRelation(scope.ContextReference, type, false), "Length", false, getters);
                if (getters.Count == 0)
                    type.GetProperties(Helpers.GetTypeRelation(scope.ContextReference, type, false), "Count", false, getters);
                length.Type = type;
            }
            if (getters.Count == 0)
                return false;
            length.TargetType = getters.GetItem(0);
            return true;
        }

        // A condition is checked and must be boolean.
        private static bool CheckCondition(CompilerProject project, ScopeContext scope, ExpressionNode condition)
        {
            if (!Check(project, scope, condition))
                return false;
            TypeReference type = project.GetArgumentType(scope.ContextReference, condition);
            if (type == null || OverloadResolver.Compare(type, project.FBooleanTypeDef, false))
                return true;
            project.ReportError(condition, OpCode.GenTypeMismatch, Helpers.GetDisplayTypeName(type) + "|" + Helpers.GetDisplayTypeName(project.FBooleanTypeDef));
            return false;
        }

        /// <summary>
        /// Checks a call: its instance and arguments; without a method yet, the overloads of its
        /// name (the constructors for a constructor call) in its owner type are narrowed to the
        /// best match; then the argument count, the var/out arguments (which must be assignable)
        /// and an abstract method called directly. The call's type becomes the method's result.
        /// </summary>
        internal static bool CheckCall(CompilerProject project, ScopeContext scope, CallNode call)
        {
            // new D(M) and new D(@M) create a delegate of the method named (as BuildValue checks new D(...)): D's constructor takes the instance and the method
            if (call.Kind == CallKind.Constructor && call.Method == null && call.Arguments.Count == 1 && call.ResolvedType != null && call.ResolvedType.IsDelegate && call.Arguments[0].Value != null
                && (call.Arguments[0].Value = AsMethodReference(call.Arguments[0].Value)).ValueKind == ValueKind.MethodAddress)
                return CheckDelegateCreation(project, scope, call);
            // a handler named (b.E += M, parsed in the handler's context) is a reference to the method, as new D(M) takes it
            if ((scope.Kind == ContextKind.EventHandler || scope.Kind == ContextKind.StaticEventHandler) && AsMethodReference(call) != call)
                return true;
            if ((call.Kind == CallKind.EventAdd || call.Kind == CallKind.EventRemove) && call.Arguments.Count == 1 && call.Arguments[0].Value != null)
                call.Arguments[0].Value = AsMethodReference(call.Arguments[0].Value);
            bool result = Check(project, scope, call.Self);
            for (int i = 0; i < call.Arguments.Count; i++)
                result &= Check(project, scope, call.Arguments[i].Value);
            if (!result)
                return false;
            if (call.Method == null)
            {
                // A call made on a type name (a constructor's "new T", a static call) is owned by
                // that type; a call on a value by the value's type.
                TypeReference owner = call.OwnerType ?? (call.Self is LocalVariableExpression ? ((LocalVariableExpression)call.Self).Type : project.GetArgumentType(scope.ContextReference, call.Self));
                if (call.IsInherited && owner != null && owner.ParentType != null)
                    owner = owner.ParentType; // inherited: the parent's method, called on self
                if (owner == null)
                {
                    project.ReportError(call, OpCode.CallExpected, call.MethodName ?? "");
                    return false;
                }
                // kept as the call's owner: a method of a generic instance is called on the instance
                call.OwnerType = OverloadResolver.UnwrapLink(owner);
                MethodList candidates = new MethodList();
                TypeFindMethodsMask relation = Helpers.GetTypeRelation(scope.ContextReference, owner, call.Self == null || call.Self.ValueKind == ValueKind.Self);
                string name = call.Kind == CallKind.Constructor ? ".ctor" : call.MethodName ?? "";
                if (call.Kind == CallKind.Constructor)
                    owner.GetConstructors(relation, candidates);
                else if (call.Kind == CallKind.PropertyGetter || call.Kind == CallKind.PropertySetter)
                {
                    // A property read (written) calls its read (write) accessor. A body can be bound
                    // before its types' members are, so a source property's accessors are built here
                    // when it is first called (MemberBuilder builds each once); an interface's ancestors' (IB = interface(IA)) too, whose
                    // default property it answers.
                    System.Collections.Generic.List<TypeReference> owners = new System.Collections.Generic.List<TypeReference> { owner is GenericInstance ? ((GenericInstance)owner).GenericType : owner };
                    if (owner.IsInterface)
                        TypeValidator.CollectInterfaces(owner, owners);
                    foreach (TypeReference each in owners)
                        for (ClassSymbol type = each as ClassSymbol; type != null; type = type.ParentType as ClassSymbol)
                            for (int i = 0; i < type.PropertyCount; i++)
                                if (string.Equals(type.GetProperty(i).Name, call.MethodName, System.StringComparison.OrdinalIgnoreCase))
                                    MemberBuilder.ResolvePropertyAccessors(project, ScopeContext.Resolve(project, type, null), type, type.GetProperty(i));
                    owner.GetProperties(relation, call.MethodName, call.Kind == CallKind.PropertySetter, candidates);
                    owner.GetStaticProperties(relation, call.MethodName, call.Kind == CallKind.PropertySetter, candidates);
                }
                else if (call.Kind == CallKind.EventAdd || call.Kind == CallKind.EventRemove || call.Kind == CallKind.EventRaise)
                {
                    // += (-=, a raise) calls the event's add (remove, raise) accessor, built when first called, as a property's
                    EventProcKind which = call.Kind == CallKind.EventAdd ? EventProcKind.Add : call.Kind == CallKind.EventRemove ? EventProcKind.Remove : EventProcKind.Raise;
                    for (ClassSymbol type = (owner is GenericInstance ? ((GenericInstance)owner).GenericType : owner) as ClassSymbol; type != null; type = type.ParentType as ClassSymbol)
                        for (int i = 0; i < type.EventCount; i++)
                            if (string.Equals(type.GetEvent(i).Name, call.MethodName, System.StringComparison.OrdinalIgnoreCase))
                                MemberBuilder.BuildEventAccessors(project, ScopeContext.Resolve(project, type, null), type, type.GetEvent(i));
                    owner.GetEventProcs(relation, call.MethodName, which, candidates);
                    owner.GetStaticEventProcs(relation, call.MethodName, which, candidates);
                    if (candidates.Count == 1 && call.Arguments.Count == 1 && call.Arguments[0].Value != null && call.Arguments[0].Value.ValueKind == ValueKind.MethodAddress && candidates.GetItem(0).ParameterCount == 1)
                    {
                        CallNode creation = new CallNode();
                        creation.Position.Assign(call.Arguments[0].Value.Position);
                        creation.Kind = CallKind.Constructor;
                        creation.ResolvedType = project.InstantiateGenerics(call.OwnerType, candidates.GetItem(0).GetParameter(0).Type); // an instance's event (IWatch<Double>) takes its delegate in the instance's arguments
                        creation.Arguments.Add(call.Arguments[0].Value, null, ParameterMode.Value);
                        if (!CheckDelegateCreation(project, scope, creation))
                            return false;
                        call.Arguments[0].Value = creation;
                    }
                }
                else
                {
                    owner.GetMethods(relation, call.MethodName, candidates);
                    owner.GetStaticMethods(relation, call.MethodName, candidates);
                }
                if (candidates.Count == 0)
                {
                    project.ReportError(call, call.Kind == CallKind.Constructor ? OpCode.NoOverloadedConstructorWithTheseParameters : OpCode.NoOverloadedWithTheseParameters, name);
                    return false;
                }
                project.FindBestMatch(call, name, scope, owner, candidates, call.Arguments);
                if (candidates.Count != 1)
                    return false;
                call.Method = candidates.GetItem(0);
            }
            MethodSymbol method = call.Method;
            // A static method named through its type (System.Console.WriteLine) is called with no
            // receiver: the type stays the call's owner, and a plain call becomes a static one. So
            // is a constructor named through its type (new T). One named through a value (p.Two) keeps
            // the value, which the emitter runs and drops.
            if ((method.IsStatic || call.Kind == CallKind.Constructor) && call.Self != null && call.Self.ValueKind == ValueKind.TypeName)
            {
                if (call.OwnerType == null)
                    call.OwnerType = call.Self is LocalVariableExpression ? ((LocalVariableExpression)call.Self).Type : method.DeclaringType;
                call.Self = null;
                if (call.Kind == CallKind.Normal)
                    call.Kind = CallKind.Static;
            }
            // inherited constructor(...) runs the parent's constructor on self: it creates no object.
            if (call.Kind == CallKind.Constructor && call.IsInherited && call.Self != null)
            {
                call.Kind = CallKind.Direct;
                call.ResolvedType = null;
            }
            // any other creates one: never of an abstract class (ecCannotCreateAbstractClass)
            if (call.Kind == CallKind.Constructor && method.DeclaringType != null && method.DeclaringType.IsAbstract)
            {
                project.ReportError(call, OpCode.Error44, Helpers.GetDisplayTypeName(method.DeclaringType));
                return false;
            }
            // A virtual method called on a value (not inherited's) is dispatched on it.
            if (call.Kind == CallKind.Normal && !method.IsStatic && method.IsVirtual && !call.IsInherited && !(call.Self != null && call.Self.ValueKind == ValueKind.Inherited))
                call.Kind = CallKind.Virtual;
            int parameterCount = method.ParameterCount;
            bool hasParams = parameterCount > 0 && method.GetParameter(parameterCount - 1).IsParams;
            if (call.Arguments.Count > parameterCount && !hasParams)
            {
                project.ReportError(call, OpCode.InvalidNumberOfParameters, method.Name);
                return false;
            }
            int[] order = call.Arguments.Order;
            for (int i = 0; i < call.Arguments.Count; i++)
            {
                int index = order != null && i < order.Length ? order[i] : i;
                if (index < 0 || index >= parameterCount)
                    continue;
                ParameterSymbol parameter = method.GetParameter(index);
                // the slot holds its bound parameter's type, in the call's generic arguments (the emitter converts the argument to it)
                if (call.Arguments[i].Type == null) call.Arguments[i].Type = project.InstantiateGenerics((GenericInstance)null, call.Arguments.GenericArguments, project.InstantiateGenerics(call.OwnerType, parameter.Type));
                if (parameter.Modifier != ParameterMode.Var && parameter.Modifier != ParameterMode.Out)
                    continue;
                if (!IsAssignable(call.Arguments[i].Value))
                {
                    project.ReportError(call.Arguments[i].Value ?? (SourceLocation)call, OpCode.VariableExpectedForParameter, parameter.Name);
                    result = false;
                }
            }
            if (method.IsAbstract && (call.Kind == CallKind.Direct || call.IsInherited || (call.Self != null && call.Self.ValueKind == ValueKind.Inherited))) // inherited M calls it without dispatch
            {
                project.ReportError(call, OpCode.CannotCallAbstractMethod, method.Name);
                result = false;
            }
            // on a generic instance the result is in the instance's arguments (Comparer<Int32>.Default), of a generic method in the call's (Expression.Lambda<T>)
            if (call.ResolvedType == null && method.Result != null)
                call.ResolvedType = project.InstantiateGenerics((GenericInstance)null, call.Arguments.GenericArguments, project.InstantiateGenerics(call.OwnerType, method.Result.Type));
            return result;
        }

        // What may stand for a var or out parameter: a variable, a field, an element, a dereferenced
        // pointer, or a node marked assignable.
        private static bool IsAssignable(ExpressionNode value)
        {
            if (value == null)
                return false;
            if (value.IsAssignable)
                return true;
            switch (value.ValueKind)
            {
                case ValueKind.Local:
                case ValueKind.LocalVariable:
                case ValueKind.Argument:
                case ValueKind.OutArgument:
                case ValueKind.Parameter:
                case ValueKind.ParameterReference:
                case ValueKind.Result:
                case ValueKind.FieldAccess:
                case ValueKind.MemberAccess:
                case ValueKind.ArrayIndex:
                case ValueKind.Index:
                case ValueKind.Dereference:
                case ValueKind.Wrapped:
                    return true;
                case ValueKind.Parenthesized:
                    return IsAssignable(((ParenthesizedNode)value).Inner);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Checks the creation of a delegate: its argument, a method reference, is bound to the
        /// overload that matches the delegate's Invoke (the creation then holds the instance and
        /// the method, as FindValidDelegateMethod builds them); a delegate value of a compatible
        /// type is taken as it is.
        /// </summary>
        internal static bool CheckDelegateCreation(CompilerProject project, ScopeContext scope, CallNode creation)
        {
            // The delegate type is the creation's, or the type it is named through (new D(...) as the aspect host's BuildValue builds it).
            TypeReference delegateType = OverloadResolver.UnwrapLink(creation.ResolvedType ?? creation.OwnerType ?? (creation.Self is LocalVariableExpression ? ((LocalVariableExpression)creation.Self).Type : null));
            if (delegateType == null || !delegateType.IsDelegate)
            {
                project.ReportError(creation, OpCode.DelegateExpected, delegateType == null ? "" : Helpers.GetDisplayTypeName(delegateType));
                return false;
            }
            if (creation.Arguments.Count != 1)
            {
                project.ReportError(creation, OpCode.InvalidNumberOfParameters, Helpers.GetDisplayTypeName(delegateType));
                return false;
            }
            ExpressionNode argument = creation.Arguments[0].Value;
            if (argument != null && argument.ValueKind == ValueKind.MethodAddress)
            {
                MethodCallNode reference = (MethodCallNode)argument;
                // A reference written without an instance names a method of the current type (or
                // the type of the method already bound to it).
                if (reference.Target == null)
                    reference.Target = new LocalVariableExpression(reference.Position, reference.Method != null ? reference.Method.DeclaringType : scope.CurrentType);
                CallNode bound = project.FindValidDelegateMethod(scope, reference, null, reference.GenericArguments, delegateType);
                if (bound == null)
                {
                    project.ReportError(creation, OpCode.NoOverloadedWithTheseParameters, reference.MethodName ?? "");
                    return false;
                }
                creation.Method = bound.Method;
                creation.Self = bound.Self; // none, as a constructor named through its type: the instance is an argument
                creation.OwnerType = delegateType; // which that type stays, as CheckCall keeps it
                creation.Kind = bound.Kind;
                creation.ResolvedType = bound.ResolvedType;
                creation.InstantiatedType = bound.InstantiatedType;
                creation.Arguments.Clear();
                for (int i = 0; i < bound.Arguments.Count; i++)
                    creation.Arguments.Add(bound.Arguments[i].Value, bound.Arguments[i].Type, bound.Arguments[i].Passing);
                return true;
            }
            if (!Check(project, scope, argument))
                return false;
            TypeReference argumentType = project.GetArgumentType(scope.ContextReference, argument);
            if (argumentType != null && argumentType.IsDelegate && project.IsCompatibleWith(delegateType, argumentType))
                return true;
            project.ReportError(creation, OpCode.NewExpectedDelegate, Helpers.GetDisplayTypeName(delegateType));
            return false;
        }
    
        // The names other callers give these checks.

        /// <summary>Check, as TypeSynthesizer names it.</summary>
        internal static bool Validate(CompilerProject project, ScopeContext scope, ExpressionNode expression)
        {
            return Check(project, scope, expression);
        }

        /// <summary>Check, as ReferenceResolver names it.</summary>
        internal static bool CheckExpression(CompilerProject project, ScopeContext scope, ExpressionNode expression)
        {
            return Check(project, scope, expression);
        }

        /// <summary>Check, as the operator resolver names it for a tree it rewrote.</summary>
        internal static bool ResolveNode(CompilerProject project, ScopeContext scope, ExpressionNode expression)
        {
            return Check(project, scope, expression);
        }

        /// <summary>Check, as the code that builds calls and values by name names it.</summary>
        internal static bool Bind(CompilerProject project, ScopeContext scope, ExpressionNode expression)
        {
            return Check(project, scope, expression);
        }

        /// <summary>CheckCall, as TypeSynthesizer names it for the calls it builds by name.</summary>
        internal static bool ResolveCall(CompilerProject project, ScopeContext scope, CallNode call)
        {
            return CheckCall(project, scope, call);
        }
    
        /// <summary>Check, as the expression parser names it before it reads an expression's type.</summary>
        internal static bool EnsureResolved(CompilerProject project, ScopeContext scope, ExpressionNode expression)
        {
            return Check(project, scope, expression);
        }

        /// <summary>Check, as the declaration parser names it for a resolved condition or message.</summary>
        internal static bool BindExpression(CompilerProject project, ScopeContext scope, ExpressionNode expression)
        {
            return Check(project, scope, expression);
        }

        /// <summary>Binds a call whose result is used: the checked call, or null after an error.</summary>
        internal static ExpressionNode BindCall(CompilerProject project, ScopeContext scope, ExpressionNode call)
        {
            return Check(project, scope, call) ? call : null;
        }
    
        /// <summary>Check, as the intrinsic functions name it for an operand they read.</summary>
        internal static bool ResolveExpression(CompilerProject project, ScopeContext scope, ExpressionNode expression)
        {
            return Check(project, scope, expression);
        }

        /// <summary>
        /// Resolves and checks the arguments of a call in place; with methodReferences, a method
        /// reference stays as it is (a delegate's constructor takes it unbound).
        /// </summary>
        internal static bool BindArguments(CompilerProject project, ScopeContext scope, ArgumentList arguments, bool methodReferences)
        {
            if (arguments == null)
                return true;
            // Arguments that are not method references are values, in a clause that takes a method's name too (a property's read): bound as in a body (as ValueResolver binds an operator's operands).
            if (!methodReferences && (scope.Kind == ContextKind.MethodReference || scope.Kind == ContextKind.StaticMethodReference))
                scope.Kind = scope.Kind == ContextKind.MethodReference ? ContextKind.InstanceBody : ContextKind.StaticBody;
            bool result = true;
            for (int i = 0; i < arguments.Count; i++)
            {
                ExpressionNode value = arguments[i].Value;
                if (methodReferences && value != null && value.ValueKind == ValueKind.MethodAddress)
                    continue;
                if (!ValueResolver.ResolveWithExpectedType(project, scope, arguments[i].Type, ref value) || !Check(project, scope, value))
                {
                    result = false;
                    continue;
                }
                arguments[i].Value = value;
            }
            return result;
        }

        /// <summary>Resolves the generic arguments written after a name (types still standing as forward references) in place.</summary>
        internal static bool BindGenericArguments(CompilerProject project, ScopeContext scope, Prirara.Compiler.ArrayExpression2 arguments)
        {
            return arguments == null || BindTypes(project, scope, arguments.Elements);
        }

        /// <summary>Resolves the types of a list still standing as forward references in place.</summary>
        static bool BindTypes(CompilerProject project, ScopeContext scope, System.Collections.IList types)
        {
            bool result = true;
            for (int i = 0; i < types.Count; i++)
            {
                BranoMex.Prirara.Compiler.ForwardTypeSymbol reference = types[i] as BranoMex.Prirara.Compiler.ForwardTypeSymbol;
                // a name as a deferred parse leaves it (a field's initializer) names its type as a value does
                ExpressionNode name = types[i] as Prirara.Compiler.TypedExpression;
                if (name != null && !ValueResolver.ResolveValueRef(project, scope, ref name))
                    result = false;
                else if (name is LocalVariableExpression)
                    types[i] = ((LocalVariableExpression)name).Type;
                else if (name != null)
                {
                    project.ReportError(name, OpCode.TypeNotFound, global::Compiler.Printing.Printer.Format(scope, name));
                    result = false;
                }
                if (reference == null)
                    continue;
                TypeReference resolved = project.ResolveTypeReference(scope, reference);
                if (resolved == null)
                {
                    project.ReportError(reference, OpCode.TypeNotFound, reference.Name);
                    result = false;
                    continue;
                }
                types[i] = resolved;
            }
            return result;
        }

        /// <summary>BindGenericArguments, as the intrinsic functions name it.</summary>
        internal static bool ResolveGenericArguments(CompilerProject project, ScopeContext scope, Prirara.Compiler.ArrayExpression2 arguments)
        {
            return BindGenericArguments(project, scope, arguments);
        }

        /// <summary>BindArguments over a call's parenthesized argument list, as the intrinsic functions name it.</summary>
        internal static bool ResolveParameters(CompilerProject project, ScopeContext scope, Prirara.Compiler.LambdaExpression parameters, bool methodReferences)
        {
            return parameters == null || BindArguments(project, scope, parameters.Parameters, methodReferences);
        }

        /// <summary>Makes call the construction of type (a constructor call on it) and binds it.</summary>
        internal static bool BindConstructor(CompilerProject project, ScopeContext scope, CallNode call, TypeReference type)
        {
            call.Kind = CallKind.Constructor;
            call.OwnerType = type;
            call.ResolvedType = type;
            call.InstantiatedType = type;
            if (type != null && type.IsDelegate)
                return CheckDelegateCreation(project, scope, call);
            return CheckCall(project, scope, call);
        }
    
        /// <summary>
        /// Binds "@x" (the expression parser's name): a method reference stays as it is (its
        /// address is taken where a delegate or method pointer is expected); any other operand is
        /// checked, must be assignable (a variable, field, element or dereference), and becomes
        /// its address, typed as an unmanaged pointer to the operand's type. Null after an error.
        /// </summary>
        // A method named without arguments (a call the name resolver left unbound), where a method
        // is taken rather than called (@M, new D(M)): a reference to it, as a delegate's creation takes
        // it (CoerceExpression, CheckDelegateCreation). Any other operand is returned as it is.
        private static ExpressionNode AsMethodReference(ExpressionNode operand)
        {
            CallNode named = operand as CallNode;
            if (named == null || named.Method != null || named.Arguments.Count != 0 || named.Kind != CallKind.Method)
                return operand;
            MethodCallNode reference = new MethodCallNode();
            reference.Position.Assign(operand.Position);
            reference.Target = named.Self;
            reference.SetName(named.MethodName, null);
            return reference;
        }

        internal static ExpressionNode BindAddressOf(CompilerProject project, ScopeContext scope, ExpressionNode operand)
        {
            if (operand == null)
                return null;
            operand = AsMethodReference(operand);
            if (operand.ValueKind == ValueKind.MethodAddress)
                return operand;
            if (!Check(project, scope, operand))
                return null;
            if (!IsAssignable(operand))
            {
                project.ReportError(operand, OpCode.VariableExpected, "");
                return null;
            }
            TypeReference type = project.GetArgumentType(scope.ContextReference, operand);
            ConstNode address = new ConstNode();
            address.Position.Assign(operand.Position);
            address.Operand = operand;
            address.Type = type == null ? null : type.GetAsUnmanagedPointer();
            return address;
        }
    }

    // The argument list of a name part (x.Name(a, b, Field := c) : Prirara.Compiler.LambdaExpression,
    // positional Parameters and named Body), as MemberResolver3 binds it before the call is built.
    internal static partial class CallBinder
    {
        /// <summary>
        /// Binds a call node the caller built (a property read, a method or constructor call): true
        /// when it checks. BindCall(ExpressionNode) is the form whose result is used as a value.
        /// </summary>
        internal static bool BindCall(CompilerProject project, ScopeContext scope, CallNode call)
        {
            return Check(project, scope, call);
        }

        /// <summary>Binds a name part's positional arguments (BindArguments) and checks its named argument values.</summary>
        internal static bool BindArguments(CompilerProject project, ScopeContext scope, Prirara.Compiler.LambdaExpression arguments, bool methodReferences)
        {
            if (arguments == null)
                return true;
            bool result = BindArguments(project, scope, arguments.Parameters, methodReferences);
            // the generic arguments a query's cast carries (from x: T in ...: Cast<T>), as written ones are bound
            if (arguments.Parameters != null && arguments.Parameters.GenericArguments != null && !BindTypes(project, scope, arguments.Parameters.GenericArguments))
                result = false;
            if (arguments.Body != null)
                for (int i = 0; i < arguments.Body.Count; i++)
                {
                    ExpressionNode value = arguments.Body[i].Value;
                    if (value == null)
                        continue;
                    if (!ValueResolver.ResolveValueRef(project, scope, ref value) || !Check(project, scope, value))
                    {
                        result = false;
                        continue;
                    }
                    arguments.Body[i].Value = value;
                }
            return result;
        }
    }
}
