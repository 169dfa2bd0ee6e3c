namespace FrontEnd
{
    using System.Collections.Generic;
    using Metadata;
    using CoreModel;

    /// <summary>
    /// Binds generic types and the types built from them: instances of a generic definition with
    /// their arguments checked against the parameters' constraints (Instantiate, CheckConstraints),
    /// a declared generic class's parameters and the instances it inherits or implements
    /// (ValidateGenericClass), a declared type's header before it is used (EnsureBound), and the bounds of
    /// a subrange (BindSubrange). Errors go through the project; each answers false after one.
    /// </summary>
    internal static class GenericBinder
    {
        /// <summary>
        /// Makes sure a type the project declares is bound before it is used: a class's header
        /// (TypeValidator.ValidateTypeDefinition) and its generic parameters' constraints; a
        /// generic instance's definition and arguments.
        /// </summary>
        internal static bool EnsureBound(CompilerProject project, ScopeContext scope, TypeReference type)
        {
            // A generic instance named in an interface section (List<Int32>) is kept as a link with
            // its generic type and arguments (ParserType): bound, it links to the instance.
            ProjectedType projected = type as ProjectedType;
            if (projected != null && projected.LinkTypeNo == null && projected.UnderlyingType != null)
            {
                ScopeContext own = projected.Container as ScopeContext ?? scope;
                List<TypeReference> arguments = new List<TypeReference>();
                foreach (TypeReference argument in projected.Members)
                    arguments.Add(Bind(project, own, argument));
                TypeReference generic = Bind(project, own, projected.UnderlyingType);
                if (generic == null || arguments.Contains(null))
                    return false;
                projected.LinkTypeNo = Instantiate(projected.Session as Session ?? own.Session, projected.Position, generic, arguments);
                return projected.LinkTypeNo != null;
            }
            // A class of T named in an interface section links to T until bound (ParserType): bound, it links to T's metaclass, as one in an implementation section does.
            TypeLinkDefinition classReference = type as TypeLinkDefinition;
            if (classReference != null && classReference.IsDeferred)
            {
                TypeReference target = Bind(project, scope, classReference.LinkTarget);
                if (target == null || !Prirara.Compiler.MetaClassBuilder.EnsureMetaClass(classReference.Position, scope, project, target, true))
                    return false;
                classReference.LinkTypeNo = target.MetaClass;
                classReference.IsDeferred = false;
            }
            type = OverloadResolver.UnwrapLink(type);
            if (type == null)
                return true;
            // An array's element (array of List<String>, List<array of String>) is bound in place: a forward name resolved, a link its target.
            ArrayTypeBase wrapper = type as ArrayTypeBase;
            TypeReference boundElement = wrapper == null ? null : Bind(project, scope, wrapper.ElementType);
            if (boundElement != null)
                wrapper.TargetType = boundElement;
            // An array with bounds named in an interface section keeps them unevaluated (ParserType): bound, they are its LowBounds/HighBounds.
            ArrayType array = type as ArrayType;
            if (array != null && array.LowBounds == null && array.Bounds.Count > 0)
                return BindArray(project, scope, array);
            if (type.Kind == TypeKind.GenericInstance)
            {
                GenericInstance instance = (GenericInstance)type;
                // A sequence of T in an interface section is only registered there (ParserType): its
                // forward arguments are resolved here, as BindSequence does in an implementation.
                bool bound = BindWrapped(project, scope, instance) && EnsureBound(project, scope, instance.GenericType);
                for (int i = 0; i < instance.TypeArguments.Count; i++)
                    bound &= EnsureBound(project, scope, instance.TypeArguments[i]);
                return bound;
            }
            ClassSymbol declared = type as ClassSymbol;
            if (declared == null || type.Kind != TypeKind.Regular || declared.Session == null)
                return true;
            if (!TypeValidator.ValidateTypeDefinition(project, declared))
                return false;
            // An enum of the interface section gets its element values here, before the bodies use them.
            if (declared.IsEnum)
                foreach (EntryView element in declared.Elements)
                    if (element.Attributes != null || element.Children == null || element.Children.Kind == 0)
                        return BindEnum(project, declared);
            ScopeContext typeScope = ScopeContext.Resolve(declared.Session as Session, scope, declared, null);
            return TypeValidator.BindGenericParameters(project, typeScope, declared);
        }

        // A type as a projected one names it: a forward name resolved, a link bound to its target.
        private static TypeReference Bind(CompilerProject project, ScopeContext scope, TypeReference type)
        {
            BranoMex.Prirara.Compiler.ForwardTypeSymbol forward = type as BranoMex.Prirara.Compiler.ForwardTypeSymbol;
            if (forward != null)
                type = project.ResolveTypeReference(scope, forward);
            if (forward != null && type == null && !forward.IsMarked) // a name not found (array of Strin, List<Strin>) is reported as a plain one is (TypeValidator.BindSignatureType, BindWrapped), once however often its type is bound
            {
                forward.IsMarked = true;
                project.ReportError(forward, OpCode.TypeNotFound, forward.Name);
            }
            return type != null && EnsureBound(project, scope, type) ? OverloadResolver.UnwrapLink(type) : null;
        }

        /// <summary>
        /// The instance of genericType for the arguments (one instance per argument list), or null
        /// after reporting a type that is not generic or an argument count that does not match.
        /// </summary>
        internal static TypeReference Instantiate(Session session, SourceLocation location, TypeReference genericType, IList<TypeReference> arguments)
        {
            CompilerProject project = session.host;
            genericType = OverloadResolver.UnwrapLink(genericType);
            if (genericType == null)
                return null;
            if (genericType.GenericParameterCount == 0)
            {
                project.ReportError(location, OpCode.GenericParametersNotExpected, genericType.NameWithCase);
                return null;
            }
            if (genericType.GenericParameterCount != arguments.Count)
            {
                project.ReportError(location, OpCode.GenericParameterMismatch, genericType.NameWithCase);
                return null;
            }
            for (int i = 0; i < arguments.Count; i++)
            {
                if (arguments[i] == null)
                    return null;
            }
            return project.InstantiateInterface(genericType, arguments);
        }

        /// <summary>
        /// Checks each argument of an instance of genericType against the constraints of its
        /// parameter: a reference type for "class", a value type for "record", a public
        /// parameterless constructor for "constructor", and every constraint type (with the
        /// instance's arguments put in) among the argument's ancestors or interfaces.
        /// </summary>
        internal static bool CheckConstraints(Session session, SourceLocation location, ScopeContext scope, TypeReference currentType, GenericInstance instance, TypeReference genericType, IList<TypeReference> arguments)
        {
            CompilerProject project = session != null ? session.host : scope.Host;
            genericType = OverloadResolver.UnwrapLink(genericType);
            if (genericType == null || arguments == null)
                return true;
            bool result = true;
            int count = System.Math.Min(genericType.GenericParameterCount, arguments.Count);
            for (int i = 0; i < count; i++)
            {
                GenericParameterSymbol parameter = genericType.GetGenericParameter(i);
                TypeReference argument = OverloadResolver.UnwrapLink(arguments[i]);
                if (parameter == null || argument == null)
                    continue;
                if (!SatisfiesConstraints(project, parameter, argument, instance, null))
                {
                    project.ReportError(location, OpCode.GenericParameterDoesntValidateOnConstaintsFor, argument.NameWithCase + "|" + parameter.NameWithCase);
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Checks one generic argument of a method call against its parameter's constraints (the
        /// call's other arguments put in for the method's parameters the constraints name).
        /// </summary>
        internal static bool CheckGenericArgument(CompilerProject project, SourceLocation location, TypeReference currentType, IList<TypeReference> arguments, GenericParameterSymbol parameter, TypeReference argument, int depth)
        {
            argument = OverloadResolver.UnwrapLink(argument);
            if (parameter == null || argument == null)
                return true;
            if (SatisfiesConstraints(project, parameter, argument, null, arguments, depth))
                return true;
            project.ReportError(location, OpCode.GenericParameterDoesntValidateOnConstaintsFor, argument.NameWithCase + "|" + parameter.NameWithCase);
            return false;
        }

        // Puts the method's generic arguments in for the method's parameters a constraint names.
        private static TypeReference PutInMethodArguments(CompilerProject project, TypeReference type, IList<TypeReference> arguments, int depth)
        {
            GenericParameterSymbol parameter = type as GenericParameterSymbol;
            if (parameter != null)
                return parameter.OwnerMethod != null && parameter.ParameterNo >= 0 && parameter.ParameterNo < arguments.Count ? arguments[parameter.ParameterNo] : type;
            GenericInstance instance = type as GenericInstance;
            if (instance == null || depth > MaxDepth)
                return type;
            List<TypeReference> mapped = new List<TypeReference>();
            bool changed = false;
            for (int i = 0; i < instance.TypeArguments.Count; i++)
            {
                TypeReference item = PutInMethodArguments(project, instance.TypeArguments[i], arguments, depth + 1);
                changed |= item != instance.TypeArguments[i];
                mapped.Add(item);
            }
            return changed ? project.InstantiateInterface(instance.GenericType, mapped) : type;
        }

        private const int MaxDepth = 16;

        private static bool SatisfiesConstraints(CompilerProject project, GenericParameterSymbol parameter, TypeReference argument, GenericInstance instance, IList<TypeReference> methodArguments, int depth = 0)
        {
            GenericParameterSymbol open = argument as GenericParameterSymbol;
            if (parameter.IsReference)
            {
                if (open != null ? !open.IsReference : argument.IsValueType)
                    return false;
            }
            if (parameter.EmptyPublicCtors && !argument.IsValueType && (open == null || !open.EmptyPublicCtors))
            {
                if (open != null || argument.IsInterface || !HasParameterlessConstructor(argument))
                    return false;
            }
            for (int c = 0; c < parameter.ConstraintCount; c++)
            {
                TypeReference constraint = OverloadResolver.UnwrapLink(parameter.GetConstraint(c));
                if (constraint == null)
                    continue;
                if (instance != null)
                    constraint = project.InstantiateGenerics(instance, constraint);
                if (methodArguments != null && constraint != null)
                    constraint = PutInMethodArguments(project, constraint, methodArguments, depth);
                if (constraint != null && !OverloadResolver.Compare(argument, constraint, true) && !constraint.IsCompatibleWith(argument, null))
                    return false;
            }
            return true;
        }

        private static bool HasParameterlessConstructor(TypeReference type)
        {
            MethodList constructors = new MethodList();
            type.GetConstructors(TypeFindMethodsMask.None, constructors);
            for (int i = 0; i < constructors.Count; i++)
            {
                if (constructors.GetItem(i).ParameterCount == 0)
                    return true;
            }
            // a class of the sources that declares none gets the implicit one (AddImplicitConstructor, after the types are resolved)
            return constructors.Count == 0 && type.Session != null && !type.IsDelegate && !(type.IsAbstract && type.IsSealed);
        }

        /// <summary>
        /// Checks a declared generic class: variance only on the parameters of an interface or
        /// delegate, and the arguments of the generic instances it inherits from or implements
        /// against their definitions' constraints. With aspectsOnly the class is an aspect's
        /// type and only its own parameters are checked.
        /// </summary>
        internal static bool ValidateGenericClass(CompilerProject project, ScopeContext scope, ClassSymbol type, bool aspectsOnly)
        {
            bool result = true;
            for (int i = 0; i < type.GenericParameterCount; i++)
            {
                GenericParameterSymbol parameter = type.GetGenericParameter(i);
                if (parameter != null && parameter.Variance != GenericVariance.None && !type.IsInterface && !type.IsDelegate)
                {
                    project.ReportError(type, OpCode.GenericVarianceOnlyAllowedOnDelegatesAndInterfaces, parameter.NameWithCase);
                    result = false;
                }
            }
            if (aspectsOnly)
                return result;
            Session session = type.Session as Session;
            result &= CheckInstance(project, session, scope, type, type.ParentType);
            TypeReference[] interfaces = type.Interfaces;
            for (int i = 0; interfaces != null && i < interfaces.Length; i++)
                result &= CheckInstance(project, session, scope, type, interfaces[i]);
            return result;
        }

        private static bool CheckInstance(CompilerProject project, Session session, ScopeContext scope, ClassSymbol type, TypeReference used)
        {
            GenericInstance instance = OverloadResolver.UnwrapLink(used) as GenericInstance;
            if (instance == null)
                return true;
            if (session == null)
                return CheckConstraints(null, type, scope, type, instance, instance.GenericType, instance.TypeArguments);
            return CheckConstraints(session, type, scope, type, instance, instance.GenericType, instance.TypeArguments);
        }

        /// <summary>
        /// Gives a class generated inside a generic type (an iterator's or closure's class, nested
        /// in NestedIn) the generic parameters of that type, in their order, with their
        /// constraints, so the generated code can name them.
        /// </summary>
        internal static void CopyOuterGenericParameters(CompilerProject project, ClassSymbol type)
        {
            TypeReference owner = type.NestedIn;
            if (owner == null)
                return;
            for (int i = 0; i < owner.GenericParameterCount; i++)
            {
                GenericParameterSymbol source = owner.GetGenericParameter(i);
                BranoMex.Prirara.Compiler.GenericParam parameter = type.AddGenericParameter();
                parameter.SetParameterNo(i);
                parameter.SetNames(source.Name, source.UniqueName);
                parameter.SetEmptyPublicCtors(source.EmptyPublicCtors);
                parameter.SetIsReference(source.IsReference);
                parameter.SetVariance(source.Variance);
                for (int j = 0; j < source.ConstraintCount; j++)
                    parameter.AddConstraint(source.GetConstraint(j));
                parameter.ComputeConstraints();
            }
        }

        /// <summary>
        /// Evaluates the bounds of a subrange: both are resolved to constants of one ordinal type,
        /// which becomes the subrange's type, and the low bound may not exceed the high one.
        /// </summary>
        internal static bool BindSubrange(CompilerProject project, ScopeContext scope, IntegerSubrangeType subrange)
        {
            if (subrange.LowConstant == null || subrange.HighConstant == null)
                return true;
            ExpressionNode low = subrange.LowConstant;
            ExpressionNode high = subrange.HighConstant;
            if (!ValueResolver.ResolveValueRef(project, scope, ref low) || !ValueResolver.ResolveValueRef(project, scope, ref high))
                return false;
            CodeModel.ConstantInitializer lowConstant = low as CodeModel.ConstantInitializer;
            CodeModel.ConstantInitializer highConstant = high as CodeModel.ConstantInitializer;
            if (lowConstant == null || lowConstant.Value == null)
            {
                project.ReportError(low, OpCode.ConstantExpected, "");
                return false;
            }
            if (highConstant == null || highConstant.Value == null)
            {
                project.ReportError(high, OpCode.ConstantExpected, "");
                return false;
            }
            TypeReference lowType = project.GetArgumentType(scope.ContextReference, low);
            TypeReference highType = project.GetArgumentType(scope.ContextReference, high);
            if (lowType == null || highType == null || !Helpers.IsIntegerKind(lowType.TypeCode) && !lowType.IsEnum && lowType.TypeCode != 2)
            {
                project.ReportError(low, OpCode.OrdinalTypeExpected, "");
                return false;
            }
            if (!OverloadResolver.Compare(lowType, highType, false) && !(Helpers.IsIntegerKind(lowType.TypeCode) && Helpers.IsIntegerKind(highType.TypeCode)))
            {
                project.ReportError(high, OpCode.OrdinalTypeExpected, "");
                return false;
            }
            long lowValue = lowConstant.Value.AsInt64;
            long highValue = highConstant.Value.AsInt64;
            if (lowValue > highValue)
            {
                project.ReportError(low, OpCode.InvalidEnumRangeHighLowReversed, "");
                return false;
            }
            subrange.LowConstant = low;
            subrange.HighConstant = high;
            subrange.OrdinalType = lowType;
            subrange.LowValue = lowValue;
            subrange.HighValue = highValue;
            return true;
        }
    
        /// <summary>
        /// Binds the type a wrapper type (sequence of, nullable, future) is built on: a forward
        /// reference is resolved in the scope and the type bound as EnsureBound does.
        /// </summary>
        private static bool BindWrapped(CompilerProject project, ScopeContext scope, GenericInstance wrapper)
        {
            if (wrapper == null)
                return true;
            List<TypeReference> arguments = wrapper.TypeArguments;
            for (int i = 0; i < arguments.Count; i++)
            {
                TypeReference argument = arguments[i];
                if (argument != null && argument.Kind == TypeKind.Reference)
                {
                    TypeReference resolved = project.ResolveTypeReference(scope, (BranoMex.Prirara.Compiler.ForwardTypeSymbol)argument);
                    if (resolved == null)
                    {
                        project.ReportError(argument, OpCode.TypeNotFound, argument.Name);
                        return false;
                    }
                    arguments[i] = resolved;
                    if (wrapper is NullableType)
                        ((NullableType)wrapper).UnderlyingType = resolved;
                }
                if (!EnsureBound(project, scope, arguments[i]))
                    return false;
                arguments[i] = OverloadResolver.UnwrapLink(arguments[i]); // a linked argument (sequence of List<String>) is its target, as a forward one is
            }
            return true;
        }

        internal static bool BindSequence(CompilerProject project, ScopeContext scope, SequenceType sequence)
        {
            return BindWrapped(project, scope, sequence);
        }

        internal static bool BindNullable(CompilerProject project, ScopeContext scope, NullableType nullable)
        {
            return BindWrapped(project, scope, nullable);
        }

        internal static bool BindFuture(CompilerProject project, ScopeContext scope, FutureType future)
        {
            return BindWrapped(project, scope, future);
        }

        /// <summary>
        /// Evaluates an array type's bounds (low/high pairs) into LowBounds/HighBounds: each must be
        /// an integer constant, the high bound not below the low one; an inline array needs every
        /// bound and a low bound of zero or more. An open dimension gets a high bound below its low.
        /// </summary>
        internal static bool BindArray(CompilerProject project, ScopeContext scope, ArrayType arrayType)
        {
            List<ExpressionNode> bounds = arrayType.Bounds;
            bool inline = arrayType is BoundedArray;
            int dimensions = bounds.Count / 2;
            int[] lowBounds = new int[dimensions];
            int[] highBounds = new int[dimensions];
            ScopeContext boundsScope = arrayType.Container as ScopeContext ?? scope;
            for (int i = 0; i < dimensions; i++)
            {
                long low, high;
                if (!EvaluateBound(project, boundsScope, bounds[2 * i], out low))
                    return false;
                if (bounds[2 * i + 1] == null)
                {
                    if (inline)
                    {
                        project.ReportError(bounds[2 * i], OpCode.InlineArrayNeedToHaveAllTheirBoundsDefined, "");
                        return false;
                    }
                    high = low - 1;
                }
                else
                {
                    if (!EvaluateBound(project, boundsScope, bounds[2 * i + 1], out high))
                        return false;
                    if (high < low)
                    {
                        project.ReportError(bounds[2 * i + 1], OpCode.InvalidArrayRange, "");
                        return false;
                    }
                }
                if (inline && low < 0)
                {
                    project.ReportError(bounds[2 * i], OpCode.LowBoundHasToBeGreaterOrEqualToZero, "");
                    return false;
                }
                lowBounds[i] = (int)low;
                highBounds[i] = (int)high;
            }
            arrayType.LowBounds = lowBounds;
            arrayType.HighBounds = highBounds;
            return true;
        }

        // Evaluates an integer constant (an array bound, an enum element's value).
        private static bool EvaluateBound(CompilerProject project, ScopeContext scope, ExpressionNode bound, out long value)
        {
            value = 0;
            if (!ValueResolver.ResolveValueRef(project, scope, ref bound))
                return false;
            CodeModel.ConstantInitializer constant = bound as CodeModel.ConstantInitializer;
            TypeReference type = project.GetArgumentType(scope.ContextReference, bound);
            if (constant == null || constant.Value == null || type == null || !Helpers.IsIntegerKind(type.TypeCode))
            {
                project.ReportError(bound, OpCode.InvalidArrayRangeLow, "");
                return false;
            }
            value = constant.Value.AsInt64;
            return true;
        }

        /// <summary>
        /// Evaluates a parameter's default value written in the implementation: resolved and
        /// checked in the method's scope, it must be a constant; null after a reported error.
        /// </summary>
        internal static CodeModel.ConstantInitializer EvaluateDefault(CompilerProject project, ScopeContext scope, ExpressionNode value)
        {
            if (!ValueResolver.ResolveValueRef(project, scope, ref value) || !CallBinder.Check(project, scope, value))
                return null;
            CodeModel.ConstantInitializer constant = value as CodeModel.ConstantInitializer;
            if (constant == null)
                project.ReportError(value, OpCode.ConstantExpected, "");
            return constant;
        }
    
        /// <summary>EvaluateDefault, as the member builder names it for a parameter's default.</summary>
        internal static CodeModel.ConstantInitializer EvaluateConstant(CompilerProject project, ScopeContext scope, ExpressionNode value)
        {
            return EvaluateDefault(project, scope, value);
        }

        /// <summary>EnsureBound in the project's root scope, for a type built outside a unit (a meta class).</summary>
        internal static bool Bind(CompilerProject project, TypeReference type)
        {
            return EnsureBound(project, ScopeContext.Create(project), type);
        }

        /// <summary>
        /// Marks a type named in a published member's signature as exported, with the types it is
        /// nested in, so they are emitted as visible as the member.
        /// </summary>
        internal static void MarkExported(ClassSymbol type)
        {
            for (TypeReference item = type; item != null; item = item.NestedIn)
            {
                if (item.Session == null)
                    return;
                item.IsExported = true;
            }
        }

        /// <summary>
        /// The change test a notifying property setter is wrapped in: target &lt;&gt; value, with the
        /// operator bound; null when the two cannot be compared (the setter then stays unguarded).
        /// </summary>
        internal static ExpressionNode BuildChangeCondition(CompilerProject project, ScopeContext scope, ExpressionNode value, ExpressionNode target)
        {
            if (value == null || target == null)
                return null;
            ExpressionNode condition = new BinaryNode(target, value, project.FBooleanTypeDef, OperatorKind.NotEqual);
            condition.Position.Assign(target.Position);
            bool reported = project.HasFatalError;
            if (!ExpressionResolver2.ResolveExpression(project, scope, ref condition, project.FBooleanTypeDef))
            {
                project.HasFatalError = reported;
                return null;
            }
            return condition;
        }

        /// <summary>
        /// The notifications a property setter with a notify clause sends (MemberBuilder): notifyCall
        /// raises the class's PropertyChanged event after the value is stored, prefix its
        /// PropertyChanging event before (null when the class has none); each is called with self
        /// and new event arguments carrying the notify clause's name (a string or char constant).
        /// A class without a PropertyChanged event it can raise is an error.
        /// </summary>
        internal static bool SplitNotifyExpression(CompilerProject project, ScopeContext scope, ClassSymbol type, ExpressionNode notify, SourceLocation location, out ExpressionNode prefix, out ExpressionNode notifyCall)
        {
            CodeModel.ConstantInitializer constant = notify as CodeModel.ConstantInitializer;
            string name = constant == null || constant.Value == null ? null
                : constant.Value.TypeCode == 2 ? new string(constant.Value.CharValue, 1) : constant.Value.AsString;
            prefix = BuildEventRaise(project, type, "PROPERTYCHANGING", name, location);
            notifyCall = BuildEventRaise(project, type, "PROPERTYCHANGED", name, location);
            if (notifyCall == null)
            {
                project.ReportError(location, OpCode.UnknownIdentifier, "PropertyChanged");
                return false;
            }
            return true;
        }

        /// <summary>A call of the raise method of the event upperName that type declares or inherits from a source class: raise(self, new TArgs(name)).</summary>
        private static ExpressionNode BuildEventRaise(CompilerProject project, ClassSymbol type, string upperName, string name, SourceLocation location)
        {
            for (ClassSymbol owner = type; owner != null; owner = owner.ParentType as ClassSymbol)
            {
                for (int i = 0; i < owner.EventCount; i++)
                {
                    Prirara.Compiler.EventDefinition @event = owner.GetEvent(i);
                    MethodDefinition raise = @event.Setter;
                    if (@event.UpperName != upperName || raise == null || raise.Parameters.Count != 2 || raise.Parameters[1].Type == null)
                        continue;
                    TypeReference argumentsType = raise.Parameters[1].Type;
                    MethodList constructors = new MethodList();
                    argumentsType.GetConstructors(Helpers.BuildRelationFlags(false, false), constructors);
                    for (int j = constructors.Count - 1; j >= 0; j--)
                    {
                        if (constructors.Get(j).ParameterCount != 1)
                            constructors.RemoveAt(j);
                    }
                    if (constructors.Count == 0)
                        return null;
                    CallNode arguments = new CallNode();
                    arguments.CallKind = CallKind.Constructor;
                    arguments.Method = constructors.Get(0);
                    arguments.Type = argumentsType;
                    arguments.TargetType = argumentsType;
                    arguments.Location.CopyFrom(location);
                    arguments.Arguments.Add().Value = new CodeModel.ConstantInitializer(project.FStringTypeDef, name);
                    CallNode call = new CallNode();
                    call.CallKind = raise.IsVirtual ? CallKind.Virtual : CallKind.Direct;
                    call.Method = raise;
                    call.TargetType = type.GenericParameterCount != 0 ? type.SelfType : type;
                    call.Self = new NullExpression();
                    call.Location.CopyFrom(location);
                    call.Arguments.Add().Value = new NullExpression();
                    call.Arguments.Add().Value = arguments;
                    return call;
                }
            }
            return null;
        }

        /// <summary>
        /// The interface part of an explicit implementation's name: the interface's declaring
        /// name (as written or upper case, as given), with the instance's type arguments in angle
        /// brackets when the implemented interface is a generic instance.
        /// </summary>
        internal static string QualifyName(CompilerProject project, MethodSymbol method, TypeReference interfaceType, string declaringName)
        {
            GenericInstance instance = OverloadResolver.UnwrapLink(interfaceType) as GenericInstance;
            if (instance == null || instance.TypeArguments.Count == 0)
                return declaringName;
            int tick = declaringName.IndexOf('`');
            string name = tick >= 0 ? declaringName.Substring(0, tick) : declaringName;
            bool upper = declaringName == Helpers.ToUpperFast(declaringName);
            System.Text.StringBuilder result = new System.Text.StringBuilder(name).Append('<');
            for (int i = 0; i < instance.TypeArguments.Count; i++)
            {
                if (i > 0)
                    result.Append(',');
                string argument = Helpers.GetDisplayTypeName(instance.TypeArguments[i]);
                result.Append(upper ? Helpers.ToUpperFast(argument) : argument);
            }
            return result.Append('>').ToString();
        }
    
        /// <summary>
        /// Gives the elements of an enum their values: an element written with a value takes that
        /// constant (an integer), one without takes the previous value plus one (the first 0); in a
        /// flags enum, twice the previous value (the first 1). Each value is stored in the element's
        /// Children typed as the enum.
        /// </summary>
        internal static bool BindEnum(CompilerProject project, ClassSymbol enumType)
        {
            ScopeContext scope = ScopeContext.Resolve(project, enumType, null);
            bool result = true;
            long next = enumType.IsEnumFlags ? 1 : 0;
            foreach (EntryView element in enumType.Elements)
            {
                if (element.Attributes != null)
                {
                    ExpressionNode value = element.Attributes;
                    long evaluated;
                    if (!EvaluateBound(project, scope, value, out evaluated))
                    {
                        result = false;
                        continue;
                    }
                    next = evaluated;
                    element.Attributes = null;
                }
                element.Children = new ConstantValue(enumType);
                element.Children.AsInt64 = next;
                next = enumType.IsEnumFlags ? next * 2 : next + 1;
            }
            return result;
        }
    
        /// <summary>
        /// Checks a type used in a member's signature against the variance of the declaring
        /// interface's or delegate's generic parameters: an "out" (covariant) parameter may stand
        /// only where a value comes out (a result), an "in" (contravariant) one only where it goes
        /// in (a by-value parameter); a var parameter is both. Inside a generic instance the place
        /// keeps, flips or becomes both by the variance of the instance's own parameter.
        /// </summary>
        internal static bool CheckVariance(CompilerProject project, ScopeContext scope, MemberDefinition member, TypeReference type, ParameterMode position)
        {
            bool input = position != ParameterMode.Result;
            bool output = position == ParameterMode.Result || position == ParameterMode.Var || position == ParameterMode.Out;
            return CheckVariance(project, member, type, input, output, 0);
        }

        private static bool CheckVariance(CompilerProject project, MemberDefinition member, TypeReference type, bool input, bool output, int depth)
        {
            type = OverloadResolver.UnwrapLink(type);
            if (type == null || depth > MaxDepth)
                return true;
            GenericParameterSymbol parameter = type as GenericParameterSymbol;
            if (parameter != null)
            {
                if (parameter.OwnerType == null || parameter.OwnerType != member.DeclaringType)
                    return true;
                if (parameter.Variance == GenericVariance.Covariant && input)
                {
                    project.ReportError(member, OpCode.GenericOutParametersCanOnlyBeUsedOutInputParameters, parameter.NameWithCase);
                    return false;
                }
                if (parameter.Variance == GenericVariance.Contravariant && output)
                {
                    project.ReportError(member, OpCode.GenericInParametersCanOnlyBeUsedInInputParameters, parameter.NameWithCase);
                    return false;
                }
                return true;
            }
            GenericInstance instance = type as GenericInstance;
            if (instance != null)
            {
                bool result = true;
                for (int i = 0; i < instance.TypeArguments.Count; i++)
                {
                    GenericParameterSymbol own = instance.GenericType == null ? null : instance.GenericType.GetGenericParameter(i);
                    GenericVariance variance = own == null ? GenericVariance.None : own.Variance;
                    if (variance == GenericVariance.Covariant)
                        result &= CheckVariance(project, member, instance.TypeArguments[i], input, output, depth + 1);
                    else if (variance == GenericVariance.Contravariant)
                        result &= CheckVariance(project, member, instance.TypeArguments[i], output, input, depth + 1);
                    else
                        result &= CheckVariance(project, member, instance.TypeArguments[i], input || output, input || output, depth + 1);
                }
                return result;
            }
            if (type.IsArray || type.Kind == TypeKind.ByRef || type.Kind == TypeKind.Pointer)
                return CheckVariance(project, member, type.SubType, input, output, depth + 1);
            return true;
        }
    
        /// <summary>
        /// Whether a type named in a member's signature is at least as visible as the member: a
        /// public member of a public type may only name public types (a generic instance's
        /// definition and arguments, an array's or pointer's element, each in turn); a member that
        /// is not public outside its assembly may name anything of the project.
        /// </summary>
        internal static bool IsVisibleEnough(TypeReference type, IMemberRef member)
        {
            if (member == null || (member.Access != AccessLevel.Public && member.Access != AccessLevel.Protected && member.Access != AccessLevel.AssemblyOrProtected))
                return true;
            if (member.DeclaringType != null && !member.DeclaringType.IsPublic)
                return true;
            return IsPublicType(type, 0);
        }

        private static bool IsPublicType(TypeReference type, int depth)
        {
            type = OverloadResolver.UnwrapLink(type);
            if (type == null || depth > MaxDepth || type is GenericParameterSymbol)
                return true;
            GenericInstance instance = type as GenericInstance;
            if (instance != null)
            {
                if (!IsPublicType(instance.GenericType, depth + 1))
                    return false;
                for (int i = 0; i < instance.TypeArguments.Count; i++)
                {
                    if (!IsPublicType(instance.TypeArguments[i], depth + 1))
                        return false;
                }
                return true;
            }
            if (type.IsArray || type.Kind == TypeKind.ByRef || type.Kind == TypeKind.Pointer)
                return IsPublicType(type.SubType, depth + 1);
            if (type.Session == null)
                return true;
            for (TypeReference item = type; item != null; item = item.NestedIn)
            {
                if (!item.IsPublic)
                    return false;
            }
            return true;
        }

        /// <summary>A member stand-in carrying only a declaring type and an access level, for IsVisibleEnough.</summary>
        internal static IMemberRef CreateVisibilityRef(TypeReference declaringType, AccessLevel access)
        {
            VisibilityRef reference = new VisibilityRef(declaringType as ClassSymbol);
            reference.Access = access;
            return reference;
        }

        private sealed class VisibilityRef : IMemberRef
        {
            internal VisibilityRef(ClassSymbol owner) : base(owner)
            {
            }

            public override MemberKind Kind { get { return MemberKind.Method; } }

            public override TypeReference ReturnType { get { return null; } }
        }
    
        /// <summary>
        /// Readies the element type of a set ("set of T" where T is a declared enum) before the set
        /// is laid out: the type is bound (EnsureBound) and, when some of its elements have no value yet,
        /// its element values are given (BindEnum).
        /// </summary>
        internal static void SanitizeSetType(CompilerProject project, ScopeContext scope, ClassSymbol type)
        {
            if (!EnsureBound(project, scope, type))
            {
                project.HasFatalError = true;
                return;
            }
            foreach (EntryView element in type.Elements)
            {
                if (element.Attributes != null || element.Children == null || element.Children.Kind == 0)
                {
                    if (!BindEnum(project, type))
                        project.HasFatalError = true;
                    return;
                }
            }
        }
    }
}
