using ڄ;

namespace ᅂ
{
    internal class IteratorRewriter
    {
        private IteratorRewriter()
        {
        }

        public static void RewriteIterator(CompilerProject project, ClassSymbol owner, MethodDefinition method)
        {
            // A non-null ᜨ is only assigned further down, so this return makes a second call on an
            // already rewritten method do nothing.
            if (method.ᛌ.ᜨ != null)
            {
                return;
            }
            // For a generic result type, the first type argument becomes the element type and the
            // generic definition is the one checked. A non-generic result leaves the element type
            // null, and the typed members are then skipped.
            TypeReference resultType = method.jsy.Result;
            TypeReference elementType = null;
            if (resultType is GenericInstance)
            {
                elementType = ((GenericInstance)resultType).ᔍ[0];
                resultType = ((GenericInstance)resultType).GenInstType;
            }
            else
            {
                elementType = null;
            }
            // The error is raised only when the result type matches none of the listed types and
            // both SequenceType and QueryableSequenceType are present. If either is null, no error
            // is reported here.
            if (!OverloadResolver.Compare(resultType, project.FutureBaseType, false) && (project.SequenceType != null) && !OverloadResolver.Compare(resultType, project.SequenceType, false) && !OverloadResolver.Compare(resultType, project.EnumerableType, false) && (project.QueryableSequenceType != null) && !OverloadResolver.Compare(resultType, project.QueryableSequenceType, false))
            {
                project.ReportError(method.ด, OpCode.Value199, "");
                // Clearing ᛌ after the error makes AddHoistedField return false for this method,
                // so no fields get hoisted into a class that was abandoned.
                method.ᛌ = null;
                return;
            }
            method.ᛌ.ᖆ(project.EnumerableType);
            method.ᛌ.ᖆ(project.FutureBaseType);
            method.ᛌ.ᕂ = project.UnknownType;
            if ((project.CustomAttributeType != null) && project.CustomAttributeType.IsCompatibleWith(method.Scope, null))
            {
                method.ᛌ.ᕂ = project.CustomAttributeType;
            }
            project.AddCompilerGeneratedAttribute(method.ᛌ);
            method.ᛌ.ᔬ = owner;
            ClosureHelper.Ⱅ(project, method.ᛌ);
            int index;
            GenericParam genericParam;
            // The method's own generic parameters are appended after whatever ClosureHelper.Ⱅ
            // already placed on the class. Lines 118 and 128 depend on this order.
            if (method.GenericParameterCount > 0)
            {
                for (index = 0; index < method.GenericParameterCount; index += 1)
                {
                    genericParam = method.ᕶ(index);
                    method.ᛌ.ᕷ(genericParam);
                }
            }
            if (method.ᛌ.GenericParameterCount > 0)
            {
                // The arity suffix follows the backtick convention. For a method Foo with two
                // class type parameters the name is "@Iterator_Foo`2".
                method.ᛌ.acq((("@Iterator_" + method.ጘ) + "`") + method.ᛌ.GenericParameterCount.ToString(), (("@ITERATOR_" + method.UpperName) + "`") + method.ᛌ.GenericParameterCount.ToString());
                if (!TypeValidator.ValidateTypeParameters(project, ((Session)owner.ݩ).RootScope, (ClassSymbol)method.ᛌ))
                {
                    project.ᝂ = true;
                }
            }
            else
            {
                method.ᛌ.acq("@Iterator_" + method.ጘ, "@ITERATOR_" + method.UpperName);
            }
            elementType = project.InstantiateGenerics((TypeReference)method.ᛌ, elementType);
            TypeReference genericEnumeratorType = project.InstantiateInterface(project.QueryableSequenceType, new TypeReference[] { elementType });
            TypeReference genericEnumerableType = project.InstantiateInterface(project.SequenceType, new TypeReference[] { elementType });
            if (elementType != null)
            {
                method.ᛌ.ᖆ(genericEnumeratorType);
                method.ᛌ.ᖆ(genericEnumerableType);
            }
            // This picks the first numeric suffix whose name is not already a nested class of
            // owner. If "@Iterator_Foo`20" is taken, the name becomes "@Iterator_Foo`21". The
            // suffix is added even when 0 is free.
            int suffix = 0;
            while (true)
            {
                if (owner.GetNestedClass(TypeFindMethodsMask.All, method.ᛌ.UniqueName + suffix.ToString()) == null)
                {
                    method.ᛌ.acq(method.ᛌ.Name + suffix.ToString(), method.ᛌ.UniqueName + suffix.ToString());
                    break;
                }
                suffix += 1;
            }
            owner.ᔪ.Add((TypeReference)method.ᛌ);
            // A new method on owner takes over the public signature, name, flags and declaring
            // context. The original definition is then rebuilt in place into the class's MoveNext
            // body.
            MethodDefinition original = owner.ݞ();
            original.jsy.ጷ(method.jsy);
            original.ด.ጷ(method.ด);
            original.apo(method.ጘ, method.UpperName);
            original.ᛎ = method.ᛎ;
            original.ᛖ = method.ᛖ;
            original.ݩ = method.ݩ;
            original.ᛒ = true;
            // Each generic parameter is copied with its position, constructor and reference flags,
            // name and every constraint. Only then are the source's parameters dropped, because
            // the copy reads from them.
            if (method.GenericParameterCount > 0)
            {
                for (int i = 0; i < method.GenericParameterCount; i += 1)
                {
                    GenericParam source = method.ᕶ(i);
                    GenericParam target = original.ᕷ();
                    target.ᖟ(i);
                    target.ᖡ(source.EmptyPublicCtors);
                    target.ᖠ(source.IsReference);
                    target.acq(source.Name, source.UniqueName);
                    for (int j = 0; j < source.ConstraintCount; j += 1)
                    {
                        target.ᖤ(source.GetConstraint(j));
                    }
                    target.ᒙ();
                }
                method.gbv();
            }
            TypeReference selfType = owner;
            // The owner's type arguments are filled from the closure class's leading generic
            // parameters, so those must come first and in the owner's order.
            if (selfType.GenericParameterCount > 0)
            {
                TypeReference[] typeArguments = new TypeReference[selfType.GenericParameterCount];
                for (int i = 0; i < typeArguments.Length; i += 1)
                {
                    typeArguments[i] = method.ᛌ.ᕶ(i);
                }
                selfType = project.InstantiateInterface(selfType, typeArguments);
            }
            TypeReference closureType = method.ᛌ;
            if ((owner.GenericParameterCount > 0) || (original.GenericParameterCount > 0))
            {
                // Owner parameters come first, then the new method's. For an owner with 1
                // parameter and a method with 2, the array is [owner0, original0, original1].
                TypeReference[] ConstructorTypes = new TypeReference[owner.GenericParameterCount + original.GenericParameterCount];
                for (int i = 0; i < ConstructorTypes.Length; i += 1)
                {
                    if (i < owner.GenericParameterCount)
                    {
                        ConstructorTypes[i] = owner.ᕶ(i);
                    }
                    else
                    {
                        ConstructorTypes[i] = original.GetGenericParameter(i - owner.GenericParameterCount);
                    }
                }
                closureType = project.InstantiateInterface(closureType, ConstructorTypes);
            }
            ItemRecord selfField;
            // When ላ is set, the instance is reached through a local expression and no @Self
            // field, constructor parameter or self argument is created. Every later selfField !=
            // null test follows from this choice.
            if (method.ላ)
            {
                selfField = null;
                method.ᛌ.ᜨ = new LocalVariableExpression(method.ด, selfType);
            }
            else
            {
                selfField = method.ᛌ.ࢅ();
                selfField.Static = true;
                selfField.Final = true;
                selfField.ด.ጷ(method.ด);
                selfField.Sig = selfType;
                selfField.apo("@Self", "@SELF");
                method.ᛌ.ᜨ = new ParamRefNode();
                ((ParamRefNode)method.ᛌ.ᜨ).jtq = selfField;
                ((ParamRefNode)method.ᛌ.ᜨ).jtr = new NullExpression();
                ((ParamRefNode)method.ᛌ.ᜨ).ด.ጷ(method.ด);
            }
            method.ᛌ.ᔩ = AccessLevel.Private;
            MethodDefinition constructor = CompilerProject.ݞ(method.ᛌ, ".ctor", ".CTOR", MethodKind2.Constructor, false, AccessLevel.Public);
            constructor.ᘊ = new ScopeBlock2(null);
            ExpressionVerifier.CheckObjectCreation(project, (BlockNode2)constructor.ᘊ, method.ᛌ, method);
            if (selfField != null)
            {
                CompilerProject.AddParameter(constructor, "Self", "SELF", selfType, ParameterMode.Positional);
            }
            constructor.ᛒ = true;
            if (selfField != null)
            {
                AssignNode selfAssignment = new AssignNode(constructor.ᘊ);
                ((BlockNode2)constructor.ᘊ).ݯ(selfAssignment);
                selfAssignment.ጙ = new ParamRefNode();
                ((ParamRefNode)selfAssignment.ጙ).jtr = new NullExpression();
                ((ParamRefNode)selfAssignment.ጙ).jtq = selfField;
                selfAssignment.jpa = new ArgumentLoad(0);
            }
            // Entries owned by the rewritten method are handed to the new outer method before the
            // definition turns into MoveNext, so they keep pointing at the public signature.
            for (int i = owner.ᔯ.Count - 1; i >= 0; i -= 1)
            {
                ConstantExpression entry = owner.ᔯ[i];
                if (entry.Owner == method)
                {
                    entry.Owner = original;
                }
            }
            // From here the definition becomes the class's MoveNext: it is moved into the closure,
            // made non-ላ and given the CharType result, and its jam moves to the outer method.
            original.ላ = method.ላ;
            method.Scope = method.ᛌ;
            method.ላ = false;
            original.ᛛ = method;
            original.ፂ = method.ፂ;
            original.ᘊ = new BlockNode2(null);
            original.ᘊ.ด.ጷ(original.ด);
            original.ᛒ = true;
            original.jam = method.jam;
            method.jam = null;
            method.ᛎ = (MethodFlags)1;
            method.ᛕ = true;
            method.ፂ = AccessLevel.Public;
            method.apo("MoveNext", "MOVENEXT");
            method.jsy.Result = project.CharType;
            // Parameters are removed from the end so the indices still to be removed stay valid.
            // Their values now come from fields.
            for (int i = method.jsy.ሏ - 1; i >= 0; i -= 1)
            {
                method.jsy.ᙩ(i);
            }
            AssignNode statement = new AssignNode(original.ᘊ);
            statement.ጙ = new DefaultValueNode();
            statement.jpa = new CallNode();
            ((CallNode)statement.jpa).jjm = constructor;
            ((CallNode)statement.jpa).jji = closureType;
            ((CallNode)statement.jpa).jjl = (CallKind)2;
            // The outer body builds the class, passing a NullExpression in the self slot and then
            // each incoming argument by position.
            if (selfField != null)
            {
                ((CallNode)statement.jpa).jjn.ݯ().ո = new NullExpression();
            }
            for (int i = 0; i < original.jsy.ሏ; i += 1)
            {
                ((CallNode)statement.jpa).jjn.ݯ().ո = new ArgumentLoad(i);
            }
            ((CallNode)statement.jpa).ᒜ = closureType;
            ((BlockNode2)original.ᘊ).ݯ(statement);
            for (int i = 0; i < original.jsy.ሏ; i += 1)
            {
                // A nonzero Modifier on a parameter reports error 198 and marks the project, but the
                // field and constructor parameter are still created so processing can go on.
                if ((int)(original.jsy[i].Modifier) != 0)
                {
                    project.ReportError(original.ด, OpCode.Value198, "");
                    project.ᝂ = true;
                }
                ItemRecord parameterField = method.Scope.ࢅ();
                parameterField.Final = true;
                parameterField.Static = true;
                parameterField.ፂ = AccessLevel.Private;
                parameterField.apo(original.jsy[i].ጘ, original.jsy[i].jru);
                parameterField.Sig = ((OverloadResolver)project).InstantiateGenerics(selfType, null, original.jsy[i].Type);
                CompilerProject.AddParameter(constructor, parameterField.ጘ, parameterField.UpperName, parameterField.Sig, ParameterMode.Positional);
                statement = new AssignNode(constructor.ᘊ);
                ((ScopeBlock2)constructor.ᘊ).ݯ(statement);
                statement.ጙ = new ParamRefNode();
                ((ParamRefNode)statement.ጙ).jtr = new NullExpression();
                ((ParamRefNode)statement.ጙ).jtq = parameterField;
                // Constructor arguments are shifted by one when a self parameter comes first. With
                // a self field, parameter 0 loads argument 1.
                statement.jpa = new ArgumentLoad(i + (selfField == null ? 0 : 1));
            }
            ItemRecord currentField = method.ᛌ.ࢅ();
            currentField.Static = true;
            currentField.Final = true;
            currentField.ด.ጷ(method.ด);
            // Without an element type, @Current falls back to UnknownType and only the non-generic
            // members exist.
            currentField.Sig = project.InstantiateGenerics(selfType, elementType == null ? project.UnknownType : elementType);
            currentField.apo("@Current", "@CURRENT");
            ItemRecord stateField = method.ᛌ.ࢅ();
            stateField.ด.ጷ(method.ด);
            stateField.Final = true;
            stateField.Static = true;
            stateField.Sig = project.Int32ValueType;
            stateField.apo("@State", "@STATE");
            MethodList foundMethods = new MethodList();
            MethodDefinition getCurrent = CompilerProject.ݞ(method.ᛌ, "get_Current", "GET_CURRENT", MethodKind2.Ꮥ, false, AccessLevel.Public);
            getCurrent.ᛎ = (MethodFlags)1;
            getCurrent.ᛕ = true;
            getCurrent.ᛒ = true;
            getCurrent.Virtual = true;
            getCurrent.ᘊ = new BlockNode2(null);
            getCurrent.jsy.Result = project.UnknownType;
            getCurrent.ፂ = AccessLevel.Public;
            statement = new AssignNode(getCurrent.ᘊ);
            ((BlockNode2)getCurrent.ᘊ).ݯ(statement);
            statement.ጙ = new DefaultValueNode();
            statement.jpa = new ParamRefNode();
            ((ParamRefNode)statement.jpa).jtq = currentField;
            ((ParamRefNode)statement.jpa).jtr = new NullExpression();
            ConstantExpression implementation = new ConstantExpression();
            // GetItem(0) takes the first match by name. Clear is needed because foundMethods is reused
            // for every later lookup.
            project.EnumerableType.GetMethods(TypeFindMethodsMask.None, "GET_CURRENT", foundMethods);
            implementation.Container = foundMethods.GetItem(0);
            foundMethods.Clear();
            implementation.Owner = getCurrent;
            method.ᛌ.ᔯ.Add(implementation);
            if (elementType != null)
            {
                MethodDefinition getCurrentGeneric = CompilerProject.ݞ(method.ᛌ, "get_CurrentGeneric", "GET_CURRENTGENERIC", MethodKind2.Ꮥ, false, AccessLevel.Public);
                getCurrentGeneric.ᛎ = (MethodFlags)1;
                getCurrentGeneric.ᛕ = true;
                getCurrentGeneric.ᛒ = true;
                getCurrentGeneric.ᘊ = new BlockNode2(null);
                getCurrentGeneric.jsy.Result = project.InstantiateGenerics(selfType, elementType);
                // The generic getter reuses the same body object as get_Current, so both return
                // the @Current field. The fresh block assigned just before is replaced.
                getCurrentGeneric.ᘊ = getCurrent.ᘊ;
                implementation = new ConstantExpression();
                implementation.ValueType = genericEnumeratorType;
                genericEnumeratorType.GetMethods(TypeFindMethodsMask.None, "GET_CURRENT", foundMethods);
                implementation.Container = foundMethods.GetItem(0);
                foundMethods.Clear();
                implementation.Owner = getCurrentGeneric;
                method.ᛌ.ᔯ.Add(implementation);
            }
            MethodDefinition dispose = CompilerProject.ݞ(method.ᛌ, "Dispose", "DISPOSE", MethodKind2.Ꮥ, false, AccessLevel.Public);
            dispose.ᛕ = true;
            dispose.ᛎ = (MethodFlags)1;
            dispose.ᘊ = new BlockNode2(null);
            // Dispose gets an empty body, and NullableBaseType is added to the implemented list
            // here.
            method.ᛌ.ᖆ(project.NullableBaseType);
            MethodDefinition reset = CompilerProject.ݞ(method.ᛌ, "Reset", "RESET", MethodKind2.Ꮥ, false, AccessLevel.Public);
            reset.ᛎ = (MethodFlags)1;
            reset.ᛕ = true;
            reset.ᛒ = true;
            reset.ᘊ = new BlockNode2(null);
            reset.ፂ = AccessLevel.Public;
            // Reset's body is a single expression that calls a constructor of
            // ParallelSequenceType, or of LazyBaseType when that is null, resolved in a scope
            // derived from owner.
            ExprNodeD raise = new ExprNodeD(reset.ᘊ);
            ((BlockNode2)reset.ᘊ).ݯ(raise);
            raise.jpl = new CallNode();
            ((CallNode)raise.jpl).jjl = (CallKind)2;
            ((CallNode)raise.jpl).ᜨ = new LocalVariableExpression(null, project.ParallelSequenceType == null ? project.LazyBaseType : project.ParallelSequenceType);
            ScopeContext resetScope = ((Session)owner.ݩ).RootScope.Derive(owner, (DisplayContext)reset);
            FieldWiring.ⲡ(project, resetScope, (CallNode)raise.jpl);
            MethodDefinition getEnumerator = CompilerProject.ݞ(method.ᛌ, "GetEnumerator", "GETENUMERATOR", MethodKind2.Ꮥ, false, AccessLevel.Public);
            getEnumerator.ᛎ = (MethodFlags)1;
            getEnumerator.ᛕ = true;
            getEnumerator.ᛒ = true;
            getEnumerator.Virtual = true;
            getEnumerator.ፂ = AccessLevel.Public;
            getEnumerator.ᘊ = new BlockNode2(null);
            getEnumerator.jsy.Result = project.EnumerableType;
            statement = new AssignNode(getEnumerator.ᘊ);
            ((BlockNode2)getEnumerator.ᘊ).ݯ(statement);
            statement.ጙ = new DefaultValueNode();
            // GetEnumerator chooses between two branches by comparing @State against a constant.
            // The other branch builds a new instance from the stored self and parameter fields.
            statement.jpa = new ConditionalExpression();
            ((ConditionalExpression)statement.jpa).Type = method.ᛌ.SelfType;
            BinaryNode condition = new BinaryNode();
            ((ConditionalExpression)statement.jpa).ᜣ = condition;
            condition.Type = project.CharType;
            condition.jjg = new ᅀ();
            ((ᅀ)condition.jjg).Value = new ConstantValue(project.Int32ValueType);
            condition.jjf = new ParamRefNode();
            ((ParamRefNode)condition.jjf).jtq = stateField;
            ((ParamRefNode)condition.jjf).jtr = new NullExpression();
            condition.jje = (ڃ)15;
            ((ConditionalExpression)statement.jpa).jiz = new NullExpression();
            ((ConditionalExpression)statement.jpa).jiy = new CallNode();
            ((CallNode)((ConditionalExpression)statement.jpa).jiy).jjm = constructor;
            ((CallNode)((ConditionalExpression)statement.jpa).jiy).jji = method.ᛌ.SelfType;
            ((CallNode)((ConditionalExpression)statement.jpa).jiy).jjl = (CallKind)2;
            if (selfField != null)
            {
                ((CallNode)((ConditionalExpression)statement.jpa).jiy).jjn.ݯ().ո = new ParamRefNode();
                ((ParamRefNode)((CallNode)((ConditionalExpression)statement.jpa).jiy).jjn[0].ո).jtr = new NullExpression();
                ((ParamRefNode)((CallNode)((ConditionalExpression)statement.jpa).jiy).jjn[0].ո).jtq = selfField;
            }
            for (int i = 0; i < original.jsy.ሏ; i += 1)
            {
                ParamRefNode argument = new ParamRefNode();
                ((CallNode)((ConditionalExpression)statement.jpa).jiy).jjn.ݯ().ո = argument;
                // Stored parameters are found by their jru name on the class, so the field names
                // set at line 233 must stay unique there.
                argument.jtq = method.ᛌ.GetVar((TypeFindMethodsMask)2, original.jsy[i].jru);
                argument.jtr = new NullExpression();
            }
            ((CallNode)((ConditionalExpression)statement.jpa).jiy).ᒜ = method.ᛌ.SelfType;
            implementation = new ConstantExpression();
            project.FutureBaseType.GetMethods(TypeFindMethodsMask.None, "GETENUMERATOR", foundMethods);
            implementation.Container = foundMethods.GetItem(0);
            foundMethods.Clear();
            implementation.Owner = getEnumerator;
            method.ᛌ.ᔯ.Add(implementation);
            if (elementType != null)
            {
                MethodDefinition getEnumeratorGeneric = CompilerProject.ݞ(method.ᛌ, "GetEnumeratorGeneric", "GETENUMERATORGEneRIC", MethodKind2.Ꮥ, false, AccessLevel.Public);
                getEnumeratorGeneric.ᛎ = (MethodFlags)1;
                getEnumeratorGeneric.ᛕ = true;
                getEnumeratorGeneric.ᛒ = true;
                getEnumeratorGeneric.Virtual = true;
                getEnumeratorGeneric.ፂ = AccessLevel.Public;
                getEnumeratorGeneric.jsy.Result = genericEnumeratorType;
                // GetEnumeratorGeneric shares GetEnumerator's body.
                getEnumeratorGeneric.ᘊ = getEnumerator.ᘊ;
                implementation = new ConstantExpression();
                project.SequenceType.GetMethods(TypeFindMethodsMask.None, "GETENUMERATOR", foundMethods);
                implementation.ValueType = genericEnumerableType;
                implementation.Container = foundMethods.GetItem(0);
                foundMethods.Clear();
                implementation.Owner = getEnumeratorGeneric;
                method.ᛌ.ᔯ.Add(implementation);
            }
            // ᜪ points at @Current, the field the generated getters read.
            method.ᛌ.ᜪ = new ParamRefNode();
            method.ᛌ.ᜪ.jtq = currentField;
            method.ᛌ.ᜪ.jtr = new NullExpression();
            // Parameter and result types of the outer method are mapped through the closure's type
            // arguments only after the fields have taken the unmapped types.
            for (int i = 0; i < original.jsy.ሏ; i += 1)
            {
                original.jsy[i].Type = project.InstantiateGenerics(closureType, original.jsy[i].Type);
            }
            if (original.jsy.Result != null)
            {
                original.jsy.Result = project.InstantiateGenerics(closureType, original.jsy.Result);
            }
        }

        /// <summary>
        /// Returns false when the method has no closure class (never rewritten, or its return type
        /// was rejected). Otherwise it adds a field under a name made unique within Scope.
        /// </summary>
        public static bool AddHoistedField(CompilerProject project, MethodDefinition method, AttributeSpec variable)
        {
            if (method.ᛌ == null)
            {
                return false;
            }
            string name = ڇ.MakeUniqueName(method.Scope, variable.ጘ);
            ItemRecord field = method.ᛌ.ࢅ();
            field.Static = true;
            field.Final = true;
            field.apo(name, ڇ.ڣ(name));
            field.Sig = variable.ᜋ;
            field.Attributes = variable.ᜊ;
            // A ᜈ variable reports an error and marks the project, but the field is kept and true
            // is still returned.
            if (variable.ᜈ)
            {
                project.ggm(variable.ด, ErrorCode.ᡔ, "");
                project.ᝂ = true;
            }
            return true;
        }
    }
}

namespace ڄ
{
    /// <summary>
    /// This type differs from DynamicType only by reporting IsErrorDynamic.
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
    /// The dynamic type is a reference type whose symbol name is "dynamic" while FullName reports
    /// "Variant".
    /// </summary>
    public class DynamicType : TypeReference
    {
        public DynamicType(OverloadResolver resolver) : base(null, resolver)
        {
            acq("dynamic", "DYNAMIC");
        }

        public override bool IsReference
        {
            get { return true; }
        }

        public override string FullName
        {
            get { return "Variant"; }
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

namespace ᅂ
{
    internal class DispatchSlots
    {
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
