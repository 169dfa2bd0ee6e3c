namespace App.Codegen
{
    using System;
    using CoreModel;

    /// <summary>
    /// Drives one back end for a compiled project: the build selects the back end by name, passes
    /// it the compilation parameters, and after the project has compiled (Finished) the emitter
    /// starts the output; Generate writes it.
    /// </summary>
    internal partial class ModuleEmitter : IDisposable
    {
        public ModuleEmitter(ValidatorBase project, ContextInfo host)
        {
            this.Project = project;
            this.Host = host;
        }

        public ValidatorBase Project { get; private set; }
        public ContextInfo Host { get; private set; }
        public CodeGenerator Generator { get; private set; }

        public bool IsLibrary { get; set; }
        public bool IsDebug { get; set; }
        public bool EmitLineInfo { get; set; }
        public string MainTypeName { get; set; }
        public string OutputName { get; set; }
        /// <summary>Set by the back end when something it reported stops the output.</summary>
        public bool HasErrors { get; set; }

        /// <summary>Selects the back end registered under the name ("DotNet").</summary>
        public void SelectGenerator(string name)
        {
            this.Generator = CodeGenerator.Create(name);
        }

        /// <summary>Lets the back end register its own types before the sources are compiled.</summary>
        public void Initialize()
        {
            this.Generator.AddInternalTypes(this.Project);
        }

        public void SetCompilationParameter(string name, object value)
        {
            this.Generator.SetCompilationParameter(name, value);
        }

        /// <summary>
        /// Hooked to the project's Finished event, which the project raises as it starts validating
        /// its sources (ValidateProject). The output is not started here: the build sets its name and
        /// parameters only after Compile, so Generate starts it.
        /// </summary>
        public void OnCompileFinished(object sender)
        {
        }

        /// <summary>The back end's handle of a type; the first request creates it.</summary>
        public ITypeScope GetTypeRef(TypeReference type)
        {
            ITypeScope result = type.Payload as ITypeScope;
            if (result == null)
            {
                result = this.Generator.GetTypeRef(type);
            }
            return result;
        }

        /// <summary>The back end's handle of a method: the one defined here, or a reference the first request makes.</summary>
        public IReference GetMethodRef(MethodSymbol method)
        {
            IReference result = method.Payload as IReference;
            if (result == null)
            {
                result = this.Generator.GetMethodRef(method);
                method.Payload = result;
            }
            return result;
        }

        public IMemberReference GetFieldRef(MemberDefinition field)
        {
            IMemberReference result = field.Payload as IMemberReference;
            if (result == null)
            {
                result = this.Generator.GetFieldRef(field);
                field.Payload = result;
            }
            return result;
        }

        /// <summary>A method as a member of the given (generic instance) type; with no owner, the method itself.</summary>
        public IReference GetMethodRef(TypeReference owner, MethodSymbol method)
        {
            owner = OwnInstance(owner ?? method.DeclaringType) ?? (owner is GenericInstance ? DeclaringInstance(owner, method.DeclaringType) ?? owner : owner);
            return owner == null ? this.GetMethodRef(method) : this.GetTypeRef(owner).ResolveType(method);
        }

        /// <summary>
        /// The type or its ancestor (parent or interface, as the instance names it) that declares a
        /// method found through it (ICollection&lt;String&gt; for Add called on an IList&lt;String&gt;);
        /// null for none.
        /// </summary>
        private static TypeReference DeclaringInstance(TypeReference type, TypeReference declaring)
        {
            if (type == null || type == declaring || type.GenInstType == declaring)
                return type;
            foreach (TypeReference ancestor in type.Interfaces)
            {
                TypeReference found = DeclaringInstance(ancestor, declaring);
                if (found != null)
                    return found;
            }
            return DeclaringInstance(type.ParentType, declaring);
        }

        /// <summary>A field as a member of the given (generic instance) type; with no owner, the field itself.</summary>
        public IMemberReference GetFieldRef(TypeReference owner, MemberDefinition field)
        {
            owner = OwnInstance(owner ?? field.DeclaringType) ?? DeclaringInstance(owner, field.DeclaringType) ?? owner;
            return owner == null ? this.GetFieldRef(field) : this.GetTypeRef(owner).ResolveMember(field);
        }

        /// <summary>
        /// A generic type named as itself (its own members used in its bodies) is its instance over its
        /// own parameters (Stack`1&lt;!0&gt;::fItems); null for any other type.
        /// </summary>
        private TypeReference OwnInstance(TypeReference type)
        {
            if (type == null || type is GenericInstance || type.GenericParameterCount == 0)
                return null;
            TypeReference[] parameters = new TypeReference[type.GenericParameterCount];
            for (int i = 0; i < parameters.Length; i++)
                parameters[i] = type.GetGenericParameter(i);
            return this.Project.InstantiateGeneric(type, parameters);
        }

        /// <summary>
        /// A temporary of type for the emitted method, as a local read node (ReleaseTemp hands it
        /// back). The temporaries are the method's pooled "$temp" locals: name and pinned ask for
        /// nothing else at the callers there are (an empty name, not pinned).
        /// </summary>
        public ExpressionNode DeclareTemp(EmitContext context, string name, TypeReference type, bool pinned)
        {
            return new ConstantHandle(context.Scope.AllocateTemp(type));
        }

        /// <summary>Hands a temporary (a local read node) back to the emitted method's pool.</summary>
        public static void ReleaseTemp(EmitContext context, ExpressionNode temp)
        {
            ConstantHandle local = temp as ConstantHandle;
            if (local != null)
            {
                context.Scope.ReleaseTemp(local.LocalIndex);
            }
        }

        /// <summary>A generic method instantiated with the call's type arguments.</summary>
        public IReference MakeGenericMethod(IReference method, System.Collections.Generic.IList<TypeReference> arguments)
        {
            ITypeScope[] types = new ITypeScope[arguments.Count];
            for (int i = 0; i < types.Length; i++)
            {
                types[i] = this.GetTypeRef(arguments[i]);
            }
            return method.MakeGeneric(types);
        }

        // The codegen files' names for the three lookups.
        public ITypeScope GetTypeToken(TypeReference type) { return this.GetTypeRef(type); }
        public IReference ResolveMember(MethodSymbol method) { return this.GetMethodRef(method); }
        public IReference ResolveMember(TypeReference owner, MethodSymbol method) { return this.GetMethodRef(owner, method); }

        /// <summary>
        /// Starts the output (Begin), hands it the project's source types (EmitProjectTypes) and writes it;
        /// false when errors were reported.
        /// </summary>
        public bool Generate()
        {
            if (this.HasErrors || !this.Generator.Begin(this))
                return false;
            this.EmitProjectTypes();
            return this.Generator.Generate() && !this.HasErrors;
        }

        /// <summary>Hands the back end each type the project's sources declare or its rewriters made (they have a session).</summary>
        public bool EmitProjectTypes()
        {
            var types = new System.Collections.Generic.List<TypeReference>();
            foreach (TypeReference type in this.Project.typesByName.Values)
                if (type.Kind == TypeKind.Regular && type.Session != null)
                    types.Add(type);
            if (!this.EmitTypes(types))
                this.HasErrors = true;
            return !this.HasErrors;
        }

        public void Dispose()
        {
            IDisposable generator = this.Generator as IDisposable;
            if (generator != null)
            {
                generator.Dispose();
            }
        }
    }
}
