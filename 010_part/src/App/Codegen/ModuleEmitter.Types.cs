namespace App.Codegen
{
    using System.Collections.Generic;
    using CoreModel;

    /// <summary>
    /// The walk that hands the compiled project's source types to the back end: each type (nested
    /// ones inside their owner) with its base type, interfaces and generic parameters, then their
    /// fields and method signatures, then the method bodies (StatementEmitter.EmitStatement), and the entry point
    /// of an executable. Each member's handle goes into its Payload, where GetTypeRef,
    /// GetMethodRef and GetFieldRef find it.
    /// </summary>
    internal partial class ModuleEmitter
    {
        private readonly List<ClassSymbol> emittedTypes = new List<ClassSymbol>();

        /// <summary>Defines types (the top-level ones of the list; nested ones come with their owner) and their members; false after an error.</summary>
        public bool EmitTypes(IList<TypeReference> types)
        {
            this.emittedTypes.Clear();
            for (int i = 0; i < types.Count; i++)
            {
                ClassSymbol type = types[i] as ClassSymbol;
                if (type != null && type.NestedIn == null && type.Payload == null)
                    this.DefineType(type, null);
            }
            bool result = true;
            foreach (ClassSymbol type in this.emittedTypes)
                this.DefineMembers(type);
            foreach (ClassSymbol type in this.emittedTypes)
            {
                for (int i = 0; i < type.MethodCount; i++)
                {
                    if (!this.EmitBody(type.GetMethod(i)))
                        result = false;
                }
            }
            if (!this.IsLibrary)
                this.DeclareEntryPoint();
            if (!this.EmitAttributes())
                result = false;
            foreach (ClassSymbol type in this.emittedTypes)
            {
                if (!((ITypeBuilder)type.Payload).Finish())
                    result = false;
            }
            return result;
        }

        private void DefineType(ClassSymbol type, ITypeBuilder owner)
        {
            ITypeBuilder builder;
            if (owner == null)
            {
                builder = this.Generator.CreateType(type.FullName);
                builder.SetVisibility(type.IsPublic ? MemberVisibility.Public : MemberVisibility.Assembly, false);
            }
            else
            {
                string name = type.FullName;
                builder = owner.AddNestedType(name.Substring(name.LastIndexOf('.') + 1));
                builder.SetVisibility(Helpers.ToMemberVisibility(type.Visibility), true);
            }
            type.Payload = builder;
            this.emittedTypes.Add(type);
            builder.SetLocation(type.Position);
            for (int i = 0; i < type.GenericParameterCount; i++)
                builder.DefineGenericParameter(type.GetGenericParameter(i).Name);
            foreach (TypeReference nested in type.NestedTypes)
            {
                ClassSymbol nestedClass = nested as ClassSymbol;
                if (nestedClass != null && nestedClass.Payload == null)
                    this.DefineType(nestedClass, builder);
            }
        }

        /// <summary>The type's header (kind, base type, interfaces), fields and method signatures.</summary>
        private void DefineMembers(ClassSymbol type)
        {
            ITypeBuilder builder = (ITypeBuilder)type.Payload;
            for (int i = 0; i < type.GenericParameterCount; i++)
                this.DefineConstraints(builder.GetGenericParameter(i), type.GetGenericParameter(i));
            builder.SetInterface(type.IsInterface);
            builder.SetAbstract(type.IsAbstract || type.IsInterface);
            // A value type (a record or an enum) is sealed in any case.
            builder.SetSealed(type.IsSealed || type.IsValueType || type.IsEnum);
            if (type.IsValueType && !type.IsEnum)
                builder.SetCategory(TypeCategory.Record);
            else if (!type.IsInterface && type.ParentType != null)
                builder.SetBaseType(this.GetTypeRef(type.ParentType));
            foreach (TypeReference implemented in type.Interfaces)
                builder.AddInterface(this.GetTypeRef(implemented));
            if (type.IsEnum && type.EnumBaseType != null)
            {
                IFieldBuilder value = builder.AddField("value__", false);
                value.SetFieldType(this.GetTypeRef(type.EnumBaseType));
                value.SetVisibility(MemberVisibility.Public);
                value.SetSpecialName(true);
                foreach (EntryView element in type.Elements)
                {
                    object literal = LiteralOf(element.Value, type.EnumBaseType);
                    if (literal != null)
                        builder.DefineEnumMember(element.Name).SetConstant(literal);
                }
            }
            for (int i = 0; i < type.FieldCount; i++)
            {
                FieldSymbol field = type.GetField(i);
                if (field.FieldType == null || (type.IsEnum && (field is ConstantSymbol || !field.IsStatic))) // an enum's value__ is written above
                    continue;
                if (field is ConstantSymbol)
                {
                    // A constant of a primitive type (or a nil reference) is a literal field; any
                    // other constant is used by its value only.
                    object literal = LiteralOf(((ConstantSymbol)field).Value, field.FieldType);
                    if (literal == null && (field.FieldType.IsValueType || field.FieldType.TypeCode == 13))
                        continue;
                    IFieldBuilder constant = builder.AddField(field.Name, true);
                    constant.SetFieldType(this.GetTypeRef(field.FieldType));
                    constant.SetVisibility(field.Visibility);
                    constant.SetLiteral(true);
                    constant.SetConstant(literal);
                    field.Payload = constant;
                    continue;
                }
                this.DefineField(builder, field);
            }
            bool hasConstructor = false;
            for (int i = 0; i < type.MethodCount; i++)
            {
                MethodDefinition method = type.GetMethod(i);
                this.DefineMethod(builder, type, method);
                if (method.Kind == MethodKind2.Constructor && !method.IsStatic)
                    hasConstructor = true;
            }
            // An implements clause (an interface method implemented by a method of another name) is a method override entry;
            // a method of a generic interface is referenced on the instance the entry names (ValueType: IEnumerator<Int32>).
            foreach (Prirara.Compiler.ConstantExpression entry in type.ImplementsEntries)
            {
                MethodDefinition body = entry.Owner as MethodDefinition;
                if (body != null && body.Payload != null && entry.Container != null)
                    builder.AddMethodOverride((IReference)body.Payload, this.GetMethodRef(entry.ValueType as GenericInstance, entry.Container));
            }
            for (int i = 0; i < type.PropertyCount; i++)
            {
                Prirara.Compiler.PropertyDefinition property = type.GetProperty(i);
                TypeReference propertyType = property.Parameters.ResultType;
                if (propertyType != null && (property.ContainingType != null || property.ExplicitOwner != null))
                    ((IPropertyBuilder)(property.Payload = builder.DefineProperty(property.Name))).Define(this.GetTypeRef(propertyType), AccessorOf(property.ContainingType), AccessorOf(property.ExplicitOwner));
            }
            for (int i = 0; i < type.EventCount; i++)
            {
                Prirara.Compiler.EventDefinition @event = type.GetEvent(i);
                if (@event.EventType != null && @event.Getter != null && @event.Adder != null)
                    ((IEventBuilder)(@event.Payload = builder.DefineEvent(@event.Name))).Define(this.GetTypeRef(@event.EventType), AccessorOf(@event.Getter), AccessorOf(@event.Adder), AccessorOf(@event.Setter));
            }
            if (!hasConstructor && !type.IsInterface && !type.IsValueType && !type.IsDelegate && !(type.IsAbstract && type.IsSealed))
                this.DefineDefaultConstructor(builder, type);
        }

        /// <summary>A constant's value as the literal of a field of type (by the type's kind code); null for none, or for a kind a literal can't have.</summary>
        private static object LiteralOf(ConstantValue value, TypeReference type)
        {
            object data = value == null ? null : value.Value;
            if (type == null || !(data is System.IConvertible))
                return null;
            switch (type.TypeCode)
            {
                case 1: return System.Convert.ToBoolean(data);
                case 2: return System.Convert.ToChar(data);
                case 3: return System.Convert.ToSByte(data);
                case 4: return System.Convert.ToByte(data);
                case 5: return System.Convert.ToInt16(data);
                case 6: return System.Convert.ToUInt16(data);
                case 7: return System.Convert.ToInt32(data);
                case 8: return System.Convert.ToUInt32(data);
                case 9: case 15: return System.Convert.ToInt64(data);
                case 10: case 16: return System.Convert.ToUInt64(data);
                case 11: return System.Convert.ToSingle(data);
                case 12: return System.Convert.ToDouble(data);
                case 13: return data as string;
                default: return null;
            }
        }

        /// <summary>An accessor's handle: the method defined here for it (a property's or event's read/add, write/remove, raise method).</summary>
        private static IReference AccessorOf(MethodDefinition method)
        {
            return method == null ? null : method.Payload as IMethodBuilder;
        }

        /// <summary>
        /// A class that declares no constructor gets a public one without parameters that calls
        /// its parent's parameterless constructor; a parent without one leaves the class without.
        /// </summary>
        private void DefineDefaultConstructor(ITypeBuilder owner, ClassSymbol type)
        {
            if (type.ParentType == null)
                return;
            MethodList constructors = new MethodList();
            type.ParentType.GetConstructors(TypeFindMethodsMask.All, constructors);
            MethodSymbol inherited = null;
            for (int i = 0; i < constructors.Count; i++)
            {
                if (constructors.Get(i).ParameterCount == 0)
                    inherited = constructors.Get(i);
            }
            if (inherited == null)
                return;
            IMethodBuilder builder = owner.DefineMethod(".ctor", false);
            builder.SetVisibility(MemberVisibility.Public);
            builder.SetSpecialName(SpecialMethodType.Ctor);
            builder.AddParams(0);
            builder.SetReturnType(null);
            EmitContext context = new EmitContext();
            context.Builder = builder;
            context.Resolver = this.Project;
            context.Module = this;
            builder.BeginCode(context);
            builder.EmitLoadArg(0, false);
            builder.EmitCall(RefKind.Call, this.GetMethodRef(inherited));
            builder.EmitOperation(Operation.Return);
            builder.AddLocals(0);
            builder.CommitLocals();
            builder.SetMaxStack(1);
        }

        private void DefineMethod(ITypeBuilder owner, ClassSymbol type, MethodDefinition method)
        {
            bool isStatic = method.IsStatic || method.Kind == MethodKind2.ClassConstructor;
            IMethodBuilder builder = owner.DefineMethod(method.Name, isStatic);
            method.Payload = builder;
            builder.SetVisibility(Helpers.ToMemberVisibility(method.Visibility));
            if (method.Kind == MethodKind2.Constructor)
                builder.SetSpecialName(isStatic ? SpecialMethodType.Cctor : SpecialMethodType.Ctor);
            else if (method.Kind == MethodKind2.ClassConstructor)
                builder.SetSpecialName(SpecialMethodType.Cctor);
            else if (method.Kind == MethodKind2.Finalizer)
                builder.SetSpecialName(SpecialMethodType.Finalizer);
            else
            {
                builder.SetMethodFlags(type.IsInterface ? MethodFlags.Abstract : method.Flags);
                builder.MarkFinal(method.IsFinal);
                builder.MarkSpecialName(method.IsSpecialName);
            }
            // A delegate's methods (its constructor, Invoke, BeginInvoke, EndInvoke) are the runtime's.
            if (method.IsRuntimeManaged || type.IsDelegate)
                builder.SetImplementation(ImplementationKind.Runtime);
            for (int i = 0; i < method.GenericParameterCount; i++)
                builder.AddGenericParameter(method.GetGenericParameter(i).Name);
            for (int i = 0; i < method.GenericParameterCount; i++)
                this.DefineConstraints(builder.GetGenericParameter(i), method.GetGenericParameter(i));
            ItemList parameters = method.Parameters;
            builder.AddParams(parameters.Count);
            for (int i = 0; i < parameters.Count; i++)
            {
                TypeReference parameterType = parameters[i].Type;
                if (parameterType != null && (parameters[i].Modifier == ParameterMode.Var || parameters[i].Modifier == ParameterMode.Out))
                    parameterType = new ManagedPointer(this.Project, parameterType);
                builder.GetParamAt(i).Define(parameters[i].Name, parameterType == null ? null : this.GetTypeRef(parameterType));
            }
            builder.SetReturnType(parameters.ResultType == null ? null : this.GetTypeRef(parameters.ResultType));
        }

        /// <summary>A generic parameter's constraints: its types and its class / record / new() kinds.</summary>
        private void DefineConstraints(IGenericParamBuilder builder, GenericParameterSymbol parameter)
        {
            for (int i = 0; i < parameter.ConstraintCount; i++)
            {
                if (parameter.GetConstraint(i) != null)
                    builder.AddConstraint(this.GetTypeRef(parameter.GetConstraint(i)));
            }
            builder.SetKindConstraints(parameter.HasIsReferenceConstraint, parameter.HasIsValueTypeConstraint, parameter.EmptyPublicCtors);
        }

        internal void DefineField(ITypeBuilder builder, FieldSymbol field)
        {
            IFieldBuilder fieldBuilder = builder.AddField(field.Name, field.IsStatic);
            fieldBuilder.SetFieldType(this.GetTypeRef(field.FieldType));
            fieldBuilder.SetVisibility(field.Visibility);
            fieldBuilder.SetInitOnly(field.IsInitOnly);
            field.Payload = fieldBuilder;
        }

        /// <summary>
        /// A method's body: its statements, then a return of Result (a local of its own for a
        /// function), then its locals (the temporaries the statements took among them) and max stack.
        /// </summary>
        private bool EmitBody(MethodDefinition method)
        {
            IMethodBuilder builder = method.Payload as IMethodBuilder;
            if (builder == null || method.Body == null || method.IsRuntimeManaged || method.IsExternal || method.Flags == MethodFlags.Abstract
                || (method.DeclaringType != null && method.DeclaringType.IsDelegate))
                return true;
            EmitContext context = new EmitContext();
            context.Builder = builder;
            context.Resolver = this.Project;
            context.Module = this;
            context.Scope = method;
            if (method.Parameters.ResultType != null)
                context.ResultNode = new ConstantHandle(method.AllocateTemp(method.Parameters.ResultType));
            builder.BeginCode(context);
            // exit jumps to the body's end (a leave out of a try block), where Result is returned
            context.ExitLabel = builder.GetCodeGen();
            if (!StatementEmitter.EmitResumePoints(context, method, () => StatementEmitter.EmitStatement(context, method.Body)))
                return false;
            builder.SetCodeGen(context.ExitLabel);
            context.ExitLabel = null;
            if (!StatementEmitter.EmitStatement(context, new ReferenceTemp(method.Body, null)))
                return false;
            builder.AddLocals(method.Locals.Count);
            for (int i = 0; i < method.Locals.Count; i++)
                builder.GetLocalAt(i).Define(method.Locals[i].Name, this.GetTypeRef(method.Locals[i].Type));
            builder.CommitLocals();
            builder.SetMaxStack(context.MaxStack);
            return true;
        }

        /// <summary>The custom attributes of the assembly (the project's Source list) and of each type, field, method, property and event written.</summary>
        private bool EmitAttributes()
        {
            bool result = this.Generator.GenerateAttributes(null, this.Generator.GetAssembly(), this.Project.Source);
            foreach (ClassSymbol type in this.emittedTypes)
            {
                if (!this.Generator.GenerateAttributes(type, type.Payload, type.CustomAttributes))
                    result = false;
                for (int i = 0; i < type.FieldCount; i++)
                {
                    FieldSymbol field = type.GetField(i);
                    if (field.Payload != null && !this.Generator.GenerateAttributes(field, field.Payload, field.CustomAttributes))
                        result = false;
                }
                for (int i = 0; i < type.MethodCount; i++)
                {
                    MethodDefinition method = type.GetMethod(i);
                    if (method.Payload != null && !this.Generator.GenerateAttributes(method, method.Payload, method.CustomAttributes))
                        result = false;
                }
                for (int i = 0; i < type.PropertyCount; i++)
                {
                    Prirara.Compiler.PropertyDefinition property = type.GetProperty(i);
                    if (property.Payload != null && !this.Generator.GenerateAttributes(property, property.Payload, property.CustomAttributes))
                        result = false;
                }
                for (int i = 0; i < type.EventCount; i++)
                {
                    Prirara.Compiler.EventDefinition @event = type.GetEvent(i);
                    if (@event.Payload != null && !this.Generator.GenerateAttributes(@event, @event.Payload, @event.CustomAttributes))
                        result = false;
                }
            }
            return result;
        }

        /// <summary>An executable starts in the static Main of the type MainTypeName names, else in the first source type that has one.</summary>
        private void DeclareEntryPoint()
        {
            foreach (ClassSymbol type in this.emittedTypes)
            {
                if (!string.IsNullOrEmpty(this.MainTypeName) && !string.Equals(type.FullName, this.MainTypeName, System.StringComparison.OrdinalIgnoreCase))
                    continue;
                for (int i = 0; i < type.MethodCount; i++)
                {
                    MethodDefinition method = type.GetMethod(i);
                    if (method.IsStatic && method.Parameters.Count <= 1 && string.Equals(method.Name, "Main", System.StringComparison.OrdinalIgnoreCase))
                    {
                        ((IMethodBuilder)method.Payload).DeclareEntryPoint();
                        return;
                    }
                }
            }
        }
    }
}
