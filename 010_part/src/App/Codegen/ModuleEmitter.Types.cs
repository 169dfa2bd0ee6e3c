namespace App.Codegen
{
    using System.Collections.Generic;
    using ڄ;

    /// <summary>
    /// The walk that hands the compiled project's source types to the back end: each type (nested
    /// ones inside their owner) with its base type, interfaces and generic parameters, then their
    /// fields and method signatures, then the method bodies (ㅐ.EmitStatement), and the entry point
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
            builder.SetInterface(type.IsInterface);
            builder.SetAbstract(type.IsAbstract || type.IsInterface);
            builder.SetSealed(type.IsSealed);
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
            }
            for (int i = 0; i < type.FieldCount; i++)
            {
                FieldSymbol field = type.GetField(i);
                // A constant is used by its value; an enum's elements are its constants.
                if (field is ConstantSymbol || field.FieldType == null)
                    continue;
                IFieldBuilder fieldBuilder = builder.AddField(field.Name, field.IsStatic);
                fieldBuilder.SetFieldType(this.GetTypeRef(field.FieldType));
                fieldBuilder.SetVisibility(field.Visibility);
                fieldBuilder.SetInitOnly(field.IsInitOnly);
                field.Payload = fieldBuilder;
            }
            for (int i = 0; i < type.MethodCount; i++)
                this.DefineMethod(builder, type, type.GetMethod(i));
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
                builder.MarkSpecialName(method.IsSpecialName);
            }
            if (method.IsRuntimeManaged)
                builder.SetImplementation(ImplementationKind.Runtime);
            for (int i = 0; i < method.GenericParameterCount; i++)
                builder.AddGenericParameter(method.GetGenericParameter(i).Name);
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

        /// <summary>
        /// A method's body: its statements, then a return of Result (a local of its own for a
        /// function), then its locals (the temporaries the statements took among them) and max stack.
        /// </summary>
        private bool EmitBody(MethodDefinition method)
        {
            IMethodBuilder builder = method.Payload as IMethodBuilder;
            if (builder == null || method.Body == null || method.IsRuntimeManaged || method.IsExternal || method.Flags == MethodFlags.Abstract)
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
            if (!ㅐ.EmitStatement(context, method.Body))
                return false;
            builder.SetCodeGen(context.ExitLabel);
            context.ExitLabel = null;
            if (!ㅐ.EmitStatement(context, new ReferenceTemp(method.Body, null)))
                return false;
            builder.AddLocals(method.Locals.Count);
            for (int i = 0; i < method.Locals.Count; i++)
                builder.GetLocalAt(i).Define(method.Locals[i].Name, this.GetTypeRef(method.Locals[i].Type));
            builder.CommitLocals();
            builder.SetMaxStack(context.MaxStack);
            return true;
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
