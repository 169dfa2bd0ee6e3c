/*
 * Turns an iterator method into a compiler-generated nested closure class plus a synthetic outer
 * method that only constructs that class. RewriteIterator checks the declared result type and
 * builds the class: its interfaces, the generic parameters moved from the method, and a unique
 * name. It clones the signature into a new method on the owner and turns the original definition
 * into the class's MoveNext, whose former parameters become fields filled by a generated
 * constructor. It then adds @Current and @State fields, Current and GetEnumerator members, an
 * empty Dispose and a throwing Reset, and records each interface mapping in ImplementsEntries.
 * AddHoistedField adds further fields to the same class, naming them uniquely within method.Scope,
 * which the rewrite sets to that class. The file also defines the dynamic type, its error variant,
 * and a plain DispatchSlots holder.
 */
using CoreModel;
using Metadata;
using ConstantExpression = Prirara.Compiler.ConstantExpression;
using GenericParam = BranoMex.Prirara.Compiler.GenericParam;

namespace FrontEnd
{
    /// <summary>
    /// Stateless helper: every member is static.
    /// </summary>
    internal class IteratorRewriter
    {
        /// <summary>
        /// The private constructor prevents instances.
        /// </summary>
        private IteratorRewriter()
        {
        }

        /// <summary>
        /// Expects method.ClosureClass to exist on entry, since its Self is read first. Mutates
        /// method, owner and project in place, and reports problems through project.ReportError
        /// instead of throwing.
        /// </summary>
        public static void RewriteIterator(CompilerProject project, ClassSymbol owner, MethodDefinition method)
        {
            // A non-null Self is only assigned further down, so this return makes a second call on an
            // already rewritten method do nothing.
            if (method.ClosureClass.Self != null)
            {
                return;
            }
            // For a generic instance result, elementType becomes its first type argument and
            // resultType its GenInstType, so the comparisons below match on the open definition.
            // For a non-generic result, elementType stays null, which later selects only the
            // non-generic members.
            TypeReference resultType = method.Parameters.ResultType;
            TypeReference elementType = null;
            if (resultType is GenericInstance)
            {
                elementType = ((GenericInstance)resultType).TypeArguments[0];
                resultType = ((GenericInstance)resultType).GenInstType;
            }
            else
            {
                elementType = null;
            }
            // The error is raised only when the result type matches none of the listed types and
            // both SequenceType and FIEnumeratorOfTypeDef are present. If either is null, no error
            // is reported here.
            if (!OverloadResolver.Compare(resultType, project.FIEnumerableTypeDef, false) && (project.SequenceType != null) && !OverloadResolver.Compare(resultType, project.SequenceType, false) && !OverloadResolver.Compare(resultType, project.FIEnumeratorTypeDef, false) && (project.FIEnumeratorOfTypeDef != null) && !OverloadResolver.Compare(resultType, project.FIEnumeratorOfTypeDef, false))
            {
                project.ReportError(method.Position, OpCode.IteratorMustReturnType, "");
                // Clearing ClosureClass after the error makes AddHoistedField return false for this method,
                // so no fields get hoisted into a class that was abandoned.
                method.ClosureClass = null;
                return;
            }
            // Both non-generic interfaces are always added; the generic ones follow only when an
            // element type is known.
            method.ClosureClass.AddInterface(project.FIEnumeratorTypeDef);
            method.ClosureClass.AddInterface(project.FIEnumerableTypeDef);
            method.ClosureClass.ParentType = project.FObjectTypeDef;
            // The parent switches to FMarshalByRefObjTypeDef only when that type exists and is
            // compatible with the method's scope; otherwise it stays FObjectTypeDef.
            if ((project.FMarshalByRefObjTypeDef != null) && project.FMarshalByRefObjTypeDef.IsCompatibleWith(method.Scope, null))
            {
                method.ClosureClass.ParentType = project.FMarshalByRefObjTypeDef;
            }
            project.AddCompilerGeneratedAttribute(method.ClosureClass);
            method.ClosureClass.NestedIn = owner;
            // Outer generic parameters go onto the class first. The later selfType construction
            // takes the class's first owner.GenericParameterCount parameters as the owner's, so
            // this call must come before the method's parameters are appended.
            GenericBinder.CopyOuterGenericParameters(project, method.ClosureClass);
            int index;
            GenericParam genericParam;
            // The method's own generic parameters are appended after whatever GenericBinder.CopyOuterGenericParameters
            // already placed on the class, owned by it and numbered there, so the body (MoveNext) names
            // the class's and the outer signature maps onto the new method's. Lines 118 and 128 depend on this order.
            if (method.GenericParameterCount > 0)
            {
                for (index = 0; index < method.GenericParameterCount; index += 1)
                {
                    genericParam = (GenericParam)method.GetGenericParameter(index);
                    genericParam.SetOwner(method.ClosureClass);
                    // The number is read before the add, so numbering continues from the current
                    // count. With one copied outer parameter, the method's two parameters get
                    // numbers 1 and 2.
                    genericParam.SetParameterNo(method.ClosureClass.GenericParameterCount);
                    method.ClosureClass.AddGenericParameter(genericParam);
                }
            }
            if (method.ClosureClass.GenericParameterCount > 0)
            {
                // The backtick suffix carries the class's total generic arity; for example, method
                // Items on a class with two parameters gives "@Iterator_Items`2".
                method.ClosureClass.SetNames((("@Iterator_" + method.Name) + "`") + method.ClosureClass.GenericParameterCount.ToString(), (("@ITERATOR_" + method.UpperName) + "`") + method.ClosureClass.GenericParameterCount.ToString());
                if (!TypeValidator.ValidateTypeParameters(project, ((Session)owner.Session).RootScope, (ClassSymbol)method.ClosureClass))
                {
                    // A failed validation does not stop the rewrite; it only marks the project
                    // fatal.
                    project.HasFatalError = true;
                }
            }
            else
            {
                method.ClosureClass.SetNames("@Iterator_" + method.Name, "@ITERATOR_" + method.UpperName);
            }
            // Re-expresses the element type in terms of the closure class, so it refers to the
            // class's moved generic parameters rather than the method's.
            elementType = project.InstantiateGenerics((TypeReference)method.ClosureClass, elementType);
            // Both generic interface instances are built unconditionally, but they are added to
            // the class only when elementType is non-null.
            TypeReference genericEnumeratorType = project.InstantiateInterface(project.FIEnumeratorOfTypeDef, new TypeReference[] { elementType });
            TypeReference genericEnumerableType = project.InstantiateInterface(project.SequenceType, new TypeReference[] { elementType });
            if (elementType != null)
            {
                method.ClosureClass.AddInterface(genericEnumeratorType);
                method.ClosureClass.AddInterface(genericEnumerableType);
            }
            // The first suffix tried is 0, so the final name always ends in digits.
            // "@Iterator_Run" becomes "@Iterator_Run0" when that name is free among owner's nested
            // classes, and "@Iterator_Run1" otherwise.
            int suffix = 0;
            while (true)
            {
                if (owner.GetNestedClass(TypeFindMethodsMask.All, method.ClosureClass.UniqueName + suffix.ToString()) == null)
                {
                    method.ClosureClass.SetNames(method.ClosureClass.Name + suffix.ToString(), method.ClosureClass.UniqueName + suffix.ToString());
                    break;
                }
                suffix += 1;
            }
            // The class is registered as nested only after its final name is fixed.
            owner.NestedTypes.Add((TypeReference)method.ClosureClass);
            // This new method keeps the iterator's name, signature and flags and becomes the outer
            // entry point; the existing definition is turned into MoveNext further down.
            MethodDefinition original = owner.CreateMethod();
            original.Parameters.CopyFrom(method.Parameters);
            original.Position.Assign(method.Position);
            original.SetNames(method.Name, method.UpperName);
            original.Flags = method.Flags;
            original.ᛖ = method.ᛖ;
            original.Session = method.Session;
            original.IsSynthetic = true;
            if (method.GenericParameterCount > 0)
            {
                for (int i = 0; i < method.GenericParameterCount; i += 1)
                {
                    GenericParam source = (GenericParam)method.GetGenericParameter(i);
                    // Fresh parameters are built for the outer method, numbered from 0 and copying
                    // name, flags and every constraint. The originals were already re-owned by the
                    // closure class.
                    GenericParam target = original.AddGenericParameter();
                    target.SetParameterNo(i);
                    target.SetEmptyPublicCtors(source.EmptyPublicCtors);
                    target.SetIsReference(source.IsReference);
                    target.SetNames(source.Name, source.UniqueName);
                    for (int j = 0; j < source.ConstraintCount; j += 1)
                    {
                        target.AddConstraint(source.GetConstraint(j));
                    }
                    target.ComputeConstraints();
                }
                // MoveNext keeps no generic parameters of its own; its body now names the class's
                // parameters instead.
                method.ClearGenericParameters();
            }
            // selfType is the owner as seen from inside the closure class: a generic owner is
            // instantiated with the class's first N parameters, and a non-generic owner stays as
            // it is.
            TypeReference selfType = owner;
            if (selfType.GenericParameterCount > 0)
            {
                TypeReference[] typeArguments = new TypeReference[selfType.GenericParameterCount];
                for (int i = 0; i < typeArguments.Length; i += 1)
                {
                    typeArguments[i] = method.ClosureClass.GetGenericParameter(i);
                }
                selfType = project.InstantiateInterface(selfType, typeArguments);
            }
            // closureType is the class as seen from the outer method: owner's parameters followed
            // by the outer method's. For example, an owner with one parameter and a method with
            // two gives [O0, M0, M1].
            TypeReference closureType = method.ClosureClass;
            if ((owner.GenericParameterCount > 0) || (original.GenericParameterCount > 0))
            {
                TypeReference[] ConstructorTypes = new TypeReference[owner.GenericParameterCount + original.GenericParameterCount];
                for (int i = 0; i < ConstructorTypes.Length; i += 1)
                {
                    if (i < owner.GenericParameterCount)
                    {
                        ConstructorTypes[i] = owner.GetGenericParameter(i);
                    }
                    else
                    {
                        ConstructorTypes[i] = original.GetGenericParameter(i - owner.GenericParameterCount);
                    }
                }
                closureType = project.InstantiateInterface(closureType, ConstructorTypes);
            }
            FieldSymbol selfField;
            // When IsStatic is set, the instance is reached through a local expression and no @Self
            // field, constructor parameter or self argument is created. Every later selfField !=
            // null test follows from this choice.
            if (method.IsStatic)
            {
                selfField = null;
                // A static iterator gets a LocalVariableExpression of selfType as Self, so no
                // owner instance is stored.
                method.ClosureClass.Self = new LocalVariableExpression(method.Position, selfType);
            }
            else
            {
                // For an instance iterator, the owner instance is kept in @Self, and the
                // constructor receives it as its first argument.
                selfField = method.ClosureClass.CreateField();
                selfField.Static = true;
                selfField.Final = true;
                selfField.Position.Assign(method.Position);
                selfField.Type = selfType;
                selfField.SetNames("@Self", "@SELF");
                method.ClosureClass.Self = new ParamRefNode();
                ((ParamRefNode)method.ClosureClass.Self).Field = selfField;
                ((ParamRefNode)method.ClosureClass.Self).Instance = new Prirara.Compiler.NullExpression();
                ((ParamRefNode)method.ClosureClass.Self).Position.Assign(method.Position);
            }
            // The body, now MoveNext's, resolves the owner's members through it (ResolveIndirectMember).
            method.SelfExpression = method.ClosureClass.Self;
            method.ClosureClass.Visibility = AccessLevel.Private;
            // The constructor's parameter order is the optional Self, then one parameter per
            // outer-method parameter. The outer call and GetEnumerator's call both pass arguments
            // in exactly this order.
            MethodDefinition constructor = CompilerProject.CreateMethod(method.ClosureClass, ".ctor", ".CTOR", MethodKind2.Constructor, false, AccessLevel.Public);
            constructor.Body = new ScopeBlock2(null);
            // The check runs while the body is still empty and before any constructor parameter is
            // added.
            ExpressionVerifier.CheckObjectCreation(project, (BlockNode2)constructor.Body, method.ClosureClass, method);
            if (selfField != null)
            {
                CompilerProject.AddParameter(constructor, "Self", "SELF", selfType, ParameterMode.Positional);
            }
            constructor.IsSynthetic = true;
            if (selfField != null)
            {
                AssignNode selfAssignment = new AssignNode(constructor.Body);
                ((BlockNode2)constructor.Body).Add(selfAssignment);
                selfAssignment.Target = new ParamRefNode();
                ((ParamRefNode)selfAssignment.Target).Instance = new Prirara.Compiler.NullExpression();
                ((ParamRefNode)selfAssignment.Target).Field = selfField;
                // Argument 0 is the Self parameter, which is why the stored-parameter loads below
                // are shifted by one.
                selfAssignment.Value = new ArgumentLoad(0);
            }
            // Entries that named the iterator definition are redirected to the outer method, which
            // now carries the signature; the definition itself becomes MoveNext. The loop walks
            // backwards over the list.
            for (int i = owner.ImplementsEntries.Count - 1; i >= 0; i -= 1)
            {
                Prirara.Compiler.ConstantExpression entry = owner.ImplementsEntries[i];
                if (entry.Owner == method)
                {
                    entry.Owner = original;
                }
            }
            // From here the definition becomes the class's MoveNext: it is moved into the closure,
            // made non-IsStatic and given the FBooleanTypeDef result, and its Attributes moves to the outer method.
            original.IsStatic = method.IsStatic;
            method.Scope = method.ClosureClass;
            method.IsStatic = false;
            // IteratorBody links the outer method to the definition that is becoming MoveNext.
            original.IteratorBody = method;
            original.Visibility = method.Visibility;
            original.Body = new BlockNode2(null);
            original.Body.Position.Assign(original.Position);
            original.IsSynthetic = true;
            // Attributes move rather than being copied; MoveNext is left with none.
            original.CustomAttributes = method.CustomAttributes;
            method.CustomAttributes = null;
            // MoveNext gets the same flag value as the other generated members below.
            method.Flags = (MethodFlags)1;
            method.IsFinal = true;
            method.Visibility = AccessLevel.Public;
            method.SetNames("MoveNext", "MOVENEXT");
            method.Parameters.ResultType = project.FBooleanTypeDef;
            // Parameters are removed from the end so the remaining indices stay valid. Their
            // values now reach MoveNext only through the fields set by the constructor.
            for (int i = method.Parameters.Count - 1; i >= 0; i -= 1)
            {
                method.Parameters.RemoveItem(i);
            }
            // The outer body is a single assignment of a new closure instance to a
            // DefaultValueNode target. get_Current and GetEnumerator use the same pattern for
            // their results.
            AssignNode statement = new AssignNode(original.Body);
            statement.Target = new DefaultValueNode();
            statement.Value = new CallNode();
            ((CallNode)statement.Value).Method = constructor;
            ((CallNode)statement.Value).OwnerType = closureType;
            ((CallNode)statement.Value).Kind = (CallKind)2;
            // For an instance iterator, a NullExpression fills the constructor's Self slot.
            if (selfField != null)
            {
                ((CallNode)statement.Value).Arguments.Add().Value = new Prirara.Compiler.NullExpression();
            }
            // ArgumentLoad(i) forwards the outer method's parameter i unchanged.
            for (int i = 0; i < original.Parameters.Count; i += 1)
            {
                ((CallNode)statement.Value).Arguments.Add().Value = new ArgumentLoad(i);
            }
            ((CallNode)statement.Value).ResolvedType = closureType;
            ((BlockNode2)original.Body).Add(statement);
            // Each outer parameter yields a field on the class, a matching constructor parameter,
            // and a constructor statement copying one into the other.
            for (int i = 0; i < original.Parameters.Count; i += 1)
            {
                // A nonzero Modifier on a parameter reports error 198 and marks the project, but the
                // field and constructor parameter are still created so processing can go on.
                if ((int)(original.Parameters[i].Modifier) != 0)
                {
                    project.ReportError(original.Position, OpCode.IteratorCannotHaveVarOrOutParameters, "");
                    project.HasFatalError = true;
                }
                // method.Scope is the closure class at this point, so these fields land on that
                // class.
                FieldSymbol parameterField = method.Scope.CreateField();
                parameterField.Final = true;
                parameterField.Static = true;
                parameterField.Visibility = MemberVisibility.Private;
                // The field's upper name is the parameter's ResolvedFileName, which GetEnumerator
                // later uses to look the field up again.
                parameterField.SetNames(original.Parameters[i].Name, original.Parameters[i].ResolvedFileName);
                // The type is instantiated through selfType, so it is expressed in the class's
                // generic parameters.
                parameterField.Type = ((OverloadResolver)project).InstantiateGenerics(selfType, null, original.Parameters[i].Type);
                CompilerProject.AddParameter(constructor, parameterField.Name, parameterField.UpperName, parameterField.Type, ParameterMode.Positional);
                statement = new AssignNode(constructor.Body);
                ((ScopeBlock2)constructor.Body).Add(statement);
                statement.Target = new ParamRefNode();
                ((ParamRefNode)statement.Target).Instance = new Prirara.Compiler.NullExpression();
                ((ParamRefNode)statement.Target).Field = parameterField;
                // With a Self parameter, outer parameter 0 is read from constructor argument 1;
                // without one, from argument 0.
                statement.Value = new ArgumentLoad(i + (selfField == null ? 0 : 1));
            }
            // @Current holds the value the Current getters return.
            FieldSymbol currentField = method.ClosureClass.CreateField();
            currentField.Static = true;
            currentField.Final = true;
            currentField.Position.Assign(method.Position);
            // Without an element type, @Current falls back to FObjectTypeDef and only the non-generic
            // members exist.
            currentField.Type = project.InstantiateGenerics(selfType, elementType == null ? project.FObjectTypeDef : elementType);
            currentField.SetNames("@Current", "@CURRENT");
            // @State is an Int32 field; GetEnumerator compares it with a constant to choose its
            // result.
            FieldSymbol stateField = method.ClosureClass.CreateField();
            stateField.Position.Assign(method.Position);
            stateField.Final = true;
            stateField.Static = true;
            stateField.Type = project.FInt32TypeDef;
            stateField.SetNames("@State", "@STATE");
            MethodList foundMethods = new MethodList();
            MethodDefinition getCurrent = CompilerProject.CreateMethod(method.ClosureClass, "get_Current", "GET_CURRENT", MethodKind2.Normal, false, AccessLevel.Public);
            getCurrent.Flags = (MethodFlags)1;
            getCurrent.IsFinal = true;
            getCurrent.IsSynthetic = true;
            getCurrent.Virtual = true;
            getCurrent.Body = new BlockNode2(null);
            // The non-generic getter always returns FObjectTypeDef, whatever the element type.
            getCurrent.Parameters.ResultType = project.FObjectTypeDef;
            getCurrent.Visibility = AccessLevel.Public;
            statement = new AssignNode(getCurrent.Body);
            ((BlockNode2)getCurrent.Body).Add(statement);
            statement.Target = new DefaultValueNode();
            statement.Value = new ParamRefNode();
            ((ParamRefNode)statement.Value).Field = currentField;
            ((ParamRefNode)statement.Value).Instance = new Prirara.Compiler.NullExpression();
            // Each ImplementsEntries item pairs Container (the interface member found by name)
            // with Owner (the generated method). Generic mappings also set ValueType to the
            // interface instance.
            ConstantExpression implementation = new ConstantExpression();
            // GetItem(0) takes the first match by name. Clear is needed because foundMethods is reused
            // for every later lookup.
            project.FIEnumeratorTypeDef.GetMethods(TypeFindMethodsMask.None, "GET_CURRENT", foundMethods);
            implementation.Container = foundMethods.GetItem(0);
            foundMethods.Clear();
            implementation.Owner = getCurrent;
            method.ClosureClass.ImplementsEntries.Add(implementation);
            if (elementType != null)
            {
                // This getter exists only when an element type is known, and its result is typed
                // as the element.
                MethodDefinition getCurrentGeneric = CompilerProject.CreateMethod(method.ClosureClass, "get_CurrentGeneric", "GET_CURRENTGENERIC", MethodKind2.Normal, false, AccessLevel.Public);
                getCurrentGeneric.Flags = (MethodFlags)1;
                getCurrentGeneric.IsFinal = true;
                getCurrentGeneric.IsSynthetic = true;
                getCurrentGeneric.Body = new BlockNode2(null);
                getCurrentGeneric.Parameters.ResultType = project.InstantiateGenerics(selfType, elementType);
                // The fresh BlockNode2 just assigned is replaced: both getters share one body
                // object reading @Current.
                getCurrentGeneric.Body = getCurrent.Body;
                implementation = new ConstantExpression();
                // ValueType tells which instantiation of the generic enumerator this entry
                // implements.
                implementation.ValueType = genericEnumeratorType;
                genericEnumeratorType.GetMethods(TypeFindMethodsMask.None, "GET_CURRENT", foundMethods);
                implementation.Container = foundMethods.GetItem(0);
                foundMethods.Clear();
                implementation.Owner = getCurrentGeneric;
                method.ClosureClass.ImplementsEntries.Add(implementation);
            }
            // The body of Dispose stays empty; the method exists to satisfy FIDisposableTypeDef.
            MethodDefinition dispose = CompilerProject.CreateMethod(method.ClosureClass, "Dispose", "DISPOSE", MethodKind2.Normal, false, AccessLevel.Public);
            dispose.IsFinal = true;
            dispose.Flags = (MethodFlags)1;
            dispose.Body = new BlockNode2(null);
            // Dispose gets an empty body, and FIDisposableTypeDef is added to the implemented list
            // here.
            method.ClosureClass.AddInterface(project.FIDisposableTypeDef);
            MethodDefinition reset = CompilerProject.CreateMethod(method.ClosureClass, "Reset", "RESET", MethodKind2.Normal, false, AccessLevel.Public);
            reset.Flags = (MethodFlags)1;
            reset.IsFinal = true;
            reset.IsSynthetic = true;
            reset.Body = new BlockNode2(null);
            reset.Visibility = AccessLevel.Public;
            // Reset's body is a single expression that calls a constructor of
            // FNotImplementedException, or of FExceptionTypeDef when that is null, resolved in a scope
            // derived from owner.
            ExprNodeD raise = new ExprNodeD(reset.Body);
            ((BlockNode2)reset.Body).Add(raise);
            // The call's Self names the exception type, and CheckCall resolves which constructor
            // it calls.
            raise.Exception = new CallNode();
            ((CallNode)raise.Exception).Kind = (CallKind)2;
            ((CallNode)raise.Exception).Self = new LocalVariableExpression(null, project.FNotImplementedException == null ? project.FExceptionTypeDef : project.FNotImplementedException);
            // The call is checked in a scope derived from owner's session root scope, with reset
            // as the display context.
            ScopeContext resetScope = ((Session)owner.Session).RootScope.Derive(owner, (DisplayContext)reset);
            CallBinder.CheckCall(project, resetScope, (CallNode)raise.Exception);
            // GetEnumerator decides between two results depending on @State.
            MethodDefinition getEnumerator = CompilerProject.CreateMethod(method.ClosureClass, "GetEnumerator", "GETENUMERATOR", MethodKind2.Normal, false, AccessLevel.Public);
            getEnumerator.Flags = (MethodFlags)1;
            getEnumerator.IsFinal = true;
            getEnumerator.IsSynthetic = true;
            getEnumerator.Virtual = true;
            getEnumerator.Visibility = AccessLevel.Public;
            getEnumerator.Body = new BlockNode2(null);
            getEnumerator.Parameters.ResultType = project.FIEnumeratorTypeDef;
            statement = new AssignNode(getEnumerator.Body);
            ((BlockNode2)getEnumerator.Body).Add(statement);
            statement.Target = new DefaultValueNode();
            // The result expression is typed as the class's SelfType and compares @State with a
            // ConstantValue built from FInt32TypeDef.
            statement.Value = new ConditionalExpression();
            ((ConditionalExpression)statement.Value).Type = method.ClosureClass.SelfType;
            BinaryNode condition = new BinaryNode();
            ((ConditionalExpression)statement.Value).Condition = condition;
            condition.Type = project.FBooleanTypeDef;
            condition.Right = new CodeModel.ConstantInitializer();
            ((CodeModel.ConstantInitializer)condition.Right).Value = new ConstantValue(project.FInt32TypeDef);
            condition.Left = new ParamRefNode();
            ((ParamRefNode)condition.Left).Field = stateField;
            ((ParamRefNode)condition.Left).Instance = new Prirara.Compiler.NullExpression();
            // When the comparison holds, the result is a NullExpression; otherwise it is a new
            // closure instance.
            condition.Operator = OperatorKind.Equal;
            ((ConditionalExpression)statement.Value).WhenTrue = new Prirara.Compiler.NullExpression();
            ((ConditionalExpression)statement.Value).WhenFalse = new CallNode();
            ((CallNode)((ConditionalExpression)statement.Value).WhenFalse).Method = constructor;
            ((CallNode)((ConditionalExpression)statement.Value).WhenFalse).OwnerType = method.ClosureClass.SelfType;
            ((CallNode)((ConditionalExpression)statement.Value).WhenFalse).Kind = (CallKind)2;
            // In the new-instance branch, the Self argument reads @Self from the current instance,
            // keeping the argument order the constructor expects.
            if (selfField != null)
            {
                ((CallNode)((ConditionalExpression)statement.Value).WhenFalse).Arguments.Add().Value = new ParamRefNode();
                ((ParamRefNode)((CallNode)((ConditionalExpression)statement.Value).WhenFalse).Arguments[0].Value).Instance = new Prirara.Compiler.NullExpression();
                ((ParamRefNode)((CallNode)((ConditionalExpression)statement.Value).WhenFalse).Arguments[0].Value).Field = selfField;
            }
            // Stored parameters are passed back in from their fields, in the same order as the
            // constructor's parameters.
            for (int i = 0; i < original.Parameters.Count; i += 1)
            {
                ParamRefNode argument = new ParamRefNode();
                ((CallNode)((ConditionalExpression)statement.Value).WhenFalse).Arguments.Add().Value = argument;
                // Stored parameters are found by their ResolvedFileName name on the class, so the field names
                // set at line 233 must stay unique there.
                argument.Field = method.ClosureClass.GetVar((TypeFindMethodsMask)2, original.Parameters[i].ResolvedFileName);
                argument.Instance = new Prirara.Compiler.NullExpression();
            }
            ((CallNode)((ConditionalExpression)statement.Value).WhenFalse).ResolvedType = method.ClosureClass.SelfType;
            // This maps FIEnumerableTypeDef's first GETENUMERATOR member onto the generated
            // GetEnumerator.
            implementation = new ConstantExpression();
            project.FIEnumerableTypeDef.GetMethods(TypeFindMethodsMask.None, "GETENUMERATOR", foundMethods);
            implementation.Container = foundMethods.GetItem(0);
            foundMethods.Clear();
            implementation.Owner = getEnumerator;
            method.ClosureClass.ImplementsEntries.Add(implementation);
            if (elementType != null)
            {
                // The generic variant shares GetEnumerator's body object and differs only in its
                // result type and mapping.
                MethodDefinition getEnumeratorGeneric = CompilerProject.CreateMethod(method.ClosureClass, "GetEnumeratorGeneric", "GETENUMERATORGEneRIC", MethodKind2.Normal, false, AccessLevel.Public);
                getEnumeratorGeneric.Flags = (MethodFlags)1;
                getEnumeratorGeneric.IsFinal = true;
                getEnumeratorGeneric.IsSynthetic = true;
                getEnumeratorGeneric.Virtual = true;
                getEnumeratorGeneric.Visibility = AccessLevel.Public;
                getEnumeratorGeneric.Parameters.ResultType = genericEnumeratorType;
                getEnumeratorGeneric.Body = getEnumerator.Body;
                implementation = new ConstantExpression();
                project.SequenceType.GetMethods(TypeFindMethodsMask.None, "GETENUMERATOR", foundMethods);
                implementation.ValueType = genericEnumerableType;
                implementation.Container = foundMethods.GetItem(0);
                foundMethods.Clear();
                implementation.Owner = getEnumeratorGeneric;
                method.ClosureClass.ImplementsEntries.Add(implementation);
            }
            // Current points at @Current, the field the generated getters read.
            method.ClosureClass.Current = new ParamRefNode();
            method.ClosureClass.Current.Field = currentField;
            method.ClosureClass.Current.Instance = new Prirara.Compiler.NullExpression();
            // The outer method's parameter and result types are re-expressed through closureType
            // last. Everything above built the class-side types from the types as declared.
            for (int i = 0; i < original.Parameters.Count; i += 1)
            {
                original.Parameters[i].Type = project.InstantiateGenerics(closureType, original.Parameters[i].Type);
            }
            if (original.Parameters.ResultType != null)
            {
                original.Parameters.ResultType = project.InstantiateGenerics(closureType, original.Parameters.ResultType);
            }
        }

        /// <summary>
        /// Returns false when the method has no closure class (never rewritten, or its return type
        /// was rejected). Otherwise it adds a field under a name made unique within Scope.
        /// </summary>
        public static bool AddHoistedField(CompilerProject project, MethodDefinition method, CodeModel.SymbolDefinition variable)
        {
            // A method without a closure class gets no field, and the caller sees false.
            if (method.ClosureClass == null)
            {
                return false;
            }
            // Uniqueness is checked against method.Scope, which after the rewrite is the closure
            // class. That includes its @-prefixed fields and the stored-parameter fields.
            string name = Helpers.MakeUniqueName(method.Scope, variable.Name);
            FieldSymbol field = method.ClosureClass.CreateField();
            field.Static = true;
            field.Final = true;
            field.SetNames(name, Helpers.ToUpperFast(name));
            field.Type = variable.Type;
            // The field's CustomAttributes come from the variable's Scopes.
            field.CustomAttributes = variable.Scopes;
            // A IsReadOnly variable reports an error and marks the project, but the field is kept and true
            // is still returned.
            if (variable.IsReadOnly)
            {
                project.ReportError(variable.Position, OpCode.ᡔ, "");
                project.HasFatalError = true;
            }
            return true;
        }
    }
}

namespace CoreModel
{
    /// <summary>
    /// This type differs from DynamicType only in reporting IsErrorDynamic as true.
    /// </summary>
    public class ErrorDynamicType : DynamicType
    {
        public ErrorDynamicType(OverloadResolver resolver) : base(resolver)
        {
        }

        public override bool IsErrorDynamic
        {
            get { return true; }
        }
    }

    /// <summary>
    /// Represents the dynamic type: a reference type of TypeKind.Dynamic with no method scope.
    /// </summary>
    public class DynamicType : TypeReference
    {
        /// <summary>
        /// The base receives a null first argument and the resolver; the names are fixed as
        /// "dynamic" and "DYNAMIC".
        /// </summary>
        public DynamicType(OverloadResolver resolver) : base(null, resolver)
        {
            SetNames("dynamic", "DYNAMIC");
        }

        public override bool IsReference
        {
            get { return true; }
        }

        /// <summary>
        /// FullName differs from the simple name: it is "Variant", not "dynamic".
        /// </summary>
        public override string FullName
        {
            get { return "Variant"; }
        }

        public override bool HasMethodScope
        {
            get { return false; }
        }

        public override bool IsDynamic
        {
            get { return true; }
        }

        public override TypeKind Kind
        {
            get { return TypeKind.Dynamic; }
        }
    }
}

namespace FrontEnd
{
    /// <summary>
    /// A settable holder for six method slots and a prepared flag. It contains no logic, and
    /// nothing shown here reads it.
    /// </summary>
    internal class DispatchSlots
    {
        /// <summary>
        /// The prepared flag is exposed through IsPrepared and is only set externally.
        /// </summary>
        private bool prepared;
        private MethodSymbol primarySlot, secondarySlot, tertiarySlot, quaternarySlot, quinarySlot, senarySlot;

        public bool IsPrepared
        {
            get { return prepared; }
            set { prepared = value; }
        }

        public MethodSymbol PrimarySlot
        {
            get { return primarySlot; }
            set { primarySlot = value; }
        }

        public MethodSymbol SecondarySlot
        {
            get { return secondarySlot; }
            set { secondarySlot = value; }
        }

        public MethodSymbol TertiarySlot
        {
            get { return tertiarySlot; }
            set { tertiarySlot = value; }
        }

        public MethodSymbol QuaternarySlot
        {
            get { return quaternarySlot; }
            set { quaternarySlot = value; }
        }

        public MethodSymbol QuinarySlot
        {
            get { return quinarySlot; }
            set { quinarySlot = value; }
        }

        public MethodSymbol SenarySlot
        {
            get { return senarySlot; }
            set { senarySlot = value; }
        }
    }
}
