namespace FrontEnd
{
    using System.Collections.Generic;
    using Metadata;
    using CoreModel;

    /// <summary>
    /// The checks a declared type goes through between parsing and code generation, in the order
    /// CompilerProject.ResolveTypes runs them: its "nested in" target (ResolveNestedTarget), its
    /// header — ancestor and interfaces bound, defaults filled in (ValidateTypeDefinition) —, its
    /// place in the hierarchy (ValidateTypeHierarchy), its members against what it inherits and
    /// implements (ValidateTypeSemantics), then the member signatures (ValidateTypeBodies).
    /// Each reports through the project and answers false after an error.
    /// </summary>
    internal static class TypeValidator
    {
        // Types whose header ValidateTypeDefinition has bound.
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<TypeReference, object> defined = new System.Runtime.CompilerServices.ConditionalWeakTable<TypeReference, object>();

        /// <summary>
        /// Attaches a type declared "nested in" a name to the type of that name (as a nested type
        /// the parser met inside its declaring type: in NestedTypes and the unresolved list). A
        /// type without such a name, or whose target is found, is Resolved; a target not found yet
        /// is None until final, when it is reported as an Error.
        /// </summary>
        internal static ResolveResult ResolveNestedTarget(CompilerProject project, ScopeContext scope, ClassSymbol type, bool final)
        {
            if (type.NestedInName == null)
                return ResolveResult.Resolved;
            TypeReference target = project.FindTypeByName(type.NestedInName[1]);
            // An outer type named without its namespace is the unit's own ("Inner nested in Outer").
            Session unit = type.Session as Session;
            if (target == null && unit != null && !string.IsNullOrEmpty(unit.NamespaceKey))
                target = project.FindTypeByName(unit.NamespaceKey + "." + type.NestedInName[1]);
            target = OverloadResolver.UnwrapLink(target);
            if (target == null)
            {
                if (!final)
                    return ResolveResult.None;
                project.ReportError(type.NestedInPosition ?? (SourceLocation)type, OpCode.TypeNotFound, type.NestedInName[0]);
                return ResolveResult.Error;
            }
            ClassSymbol outer = target as ClassSymbol;
            if (outer == null || outer.Kind != TypeKind.Regular)
            {
                project.ReportError(type.NestedInPosition ?? (SourceLocation)type, OpCode.ClassRecordOrInterfaceExpected, type.NestedInName[0]);
                return ResolveResult.Error;
            }
            if (outer.Session == null)
            {
                project.ReportError(type.NestedInPosition ?? (SourceLocation)type, OpCode.NestedClassHasToBeInTheSameAssembly, type.NestedInName[0]);
                return ResolveResult.Error;
            }
            type.NestedInName = null;
            type.DeclaringType = outer;
            outer.NestedTypes.Add(type);
            project.UnresolvedTypes.Add(type);
            return ResolveResult.Resolved;
        }

        /// <summary>
        /// Binds a declared type's header once: an ancestor or interface still standing as a
        /// forward reference is resolved in the type's own scope, and a class without an ancestor
        /// gets System.Object (a record System.ValueType). Unknown names are reported.
        /// </summary>
        internal static bool ValidateTypeDefinition(CompilerProject project, ClassSymbol type)
        {
            if (type == null || type.Session == null)
                return true;
            object done;
            if (defined.TryGetValue(type, out done))
                return true;
            defined.Add(type, type);
            ScopeContext scope = ScopeContext.Resolve(project, type, null);
            bool result = true;
            TypeReference parent = type.ParentType;
            if (parent != null && parent.Kind == TypeKind.Reference)
            {
                parent = project.ResolveTypeReference(scope, (BranoMex.Prirara.Compiler.ForwardTypeSymbol)parent);
                if (parent == null)
                {
                    project.ReportError(type.ParentType, OpCode.TypeNotFound, type.ParentType.Name);
                    result = false;
                }
                type.ParentType = parent;
            }
            // A generic instance named in the interface section (IComparable<T>) is a link until bound: bound, the type takes the instance.
            if (parent is ProjectedType)
                type.ParentType = GenericBinder.EnsureBound(project, scope, parent) ? OverloadResolver.UnwrapLink(parent) : null;
            // The parser takes a class's first listed type as its ancestor; when that is an
            // interface, the class implements it and has the default ancestor.
            if (type.ParentType != null && type.ParentType.Kind != TypeKind.Reference && type.ParentType.IsInterface && !type.IsInterface)
            {
                type.AddInterface(type.ParentType);
                type.ParentType = null;
            }
            if (type.ParentType == null && !type.IsInterface && !type.IsEnum && !type.IsDelegate && !OverloadResolver.Compare(type, project.FObjectTypeDef, false))
                type.ParentType = type.IsValueType ? project.FValueTypeDef : project.FObjectTypeDef;
            TypeReference[] interfaces = type.Interfaces;
            for (int i = 0; interfaces != null && i < interfaces.Length; i++)
            {
                if (interfaces[i] is ProjectedType)
                    type.SetInterface(i, GenericBinder.EnsureBound(project, scope, interfaces[i]) ? OverloadResolver.UnwrapLink(interfaces[i]) : null);
                if (interfaces[i] == null || interfaces[i].Kind != TypeKind.Reference)
                    continue;
                TypeReference resolved = project.ResolveTypeReference(scope, (BranoMex.Prirara.Compiler.ForwardTypeSymbol)interfaces[i]);
                if (resolved == null)
                {
                    project.ReportError(interfaces[i], OpCode.TypeNotFound, interfaces[i].Name);
                    result = false;
                    continue;
                }
                type.SetInterface(i, resolved);
            }
            return result;
        }

        /// <summary>
        /// Checks a type's place in the hierarchy: no type among its own ancestors, an ancestor that
        /// is a class and not sealed (an interface's ancestors and implemented types are interfaces),
        /// no ancestor for a static class, each interface implemented once.
        /// </summary>
        internal static bool ValidateTypeHierarchy(CompilerProject project, ClassSymbol type)
        {
            if (!ValidateTypeDefinition(project, type))
                return false;
            bool result = true;
            TypeReference parent = OverloadResolver.UnwrapLink(type.ParentType);
            for (TypeReference ancestor = parent; ancestor != null; ancestor = OverloadResolver.UnwrapLink(ancestor.ParentType))
            {
                if (ancestor == type)
                {
                    project.ReportError(type, OpCode.RecursivelyUsedType, type.NameWithCase);
                    type.ParentType = project.FObjectTypeDef;
                    return false;
                }
            }
            // so is an interface among its own ancestors (IA = interface(IB), IB = interface(IA)); its list is dropped, or each walk up them would not end
            List<TypeReference> ancestors = new List<TypeReference>();
            CollectInterfaces(type, ancestors);
            if (type.IsInterface && ancestors.Contains(type))
            {
                project.ReportError(type, OpCode.RecursivelyUsedType, type.NameWithCase);
                while (type.InterfaceCount > 0)
                    type.RemoveInterface(0);
                return false;
            }
            if (parent != null && !type.IsInterface)
            {
                if (parent.IsInterface)
                {
                    project.ReportError(type, OpCode.ClassRecordOrInterfaceExpected, parent.NameWithCase);
                    result = false;
                }
                else if (parent.IsSealed && !type.IsValueType && !type.IsDelegate)
                {
                    project.ReportError(type, OpCode.CannotApplySealed, parent.NameWithCase);
                    result = false;
                }
                if (type.IsStatic && !OverloadResolver.Compare(parent, project.FObjectTypeDef, false))
                {
                    project.ReportError(type, OpCode.StaticClassCannotHaveAncestors, type.NameWithCase);
                    result = false;
                }
            }
            TypeReference[] interfaces = type.Interfaces;
            for (int i = 0; interfaces != null && i < interfaces.Length; i++)
            {
                TypeReference item = OverloadResolver.UnwrapLink(interfaces[i]);
                if (item == null)
                    continue;
                if (!item.IsInterface)
                {
                    project.ReportError(type, OpCode.InterfaceExpected, item.NameWithCase);
                    result = false;
                    continue;
                }
                for (int j = 0; j < i; j++)
                {
                    if (OverloadResolver.Compare(OverloadResolver.UnwrapLink(interfaces[j]), item, false))
                    {
                        project.ReportError(type, OpCode.DuplicateImplements, item.NameWithCase);
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Checks a type's members against what it inherits and implements: a class that is not
        /// abstract leaves no abstract method unimplemented, and each method of an implemented
        /// interface has a public method of the same name and signature (warnings where the class
        /// is abstract).
        /// </summary>
        internal static bool ValidateTypeSemantics(CompilerProject project, ClassSymbol type)
        {
            if (type.IsInterface || type.IsDelegate)
                return true;
            bool result = true;
            if (!type.IsAbstract)
            {
                MethodList abstractMethods = new MethodList();
                // a parent's abstract accessor (an imported TextWriter's get_Encoding) is met by the class's property, whose accessors are built here, as a call builds them;
                // a source parent's first, which an override's are checked against
                List<ClassSymbol> chain = new List<ClassSymbol>();
                for (ClassSymbol parent = type; parent != null && parent.Session != null; parent = parent.ParentType as ClassSymbol)
                    chain.Insert(0, parent);
                foreach (ClassSymbol each in chain)
                    for (int k = 0; k < each.PropertyCount; k++)
                        MemberBuilder.ResolvePropertyAccessors(project, ScopeContext.Resolve(project, each, null), each, each.GetProperty(k));
                type.GetAbstractMethods(abstractMethods);
                for (int i = 0; i < abstractMethods.Count; i++)
                {
                    MethodSymbol method = abstractMethods.GetItem(i);
                    project.ReportError(type, OpCode.MethodNotImplemented, method.DeclaringType.NameWithCase + "." + method.Name);
                    result = false;
                }
            }
            List<TypeReference> interfaces = new List<TypeReference>();
            CollectInterfaces(type, interfaces);
            MethodList required = new MethodList();
            MethodList found = new MethodList();
            for (int i = 0; i < interfaces.Count; i++)
            {
                required.Clear();
                // An interface's methods are its abstract ones.
                interfaces[i].GetAbstractMethods(required);
                for (int j = 0; j < required.Count; j++)
                {
                    MethodSymbol method = required.GetItem(j);
                    // an imported interface's accessor (get_Name) is met by the class's property, whose accessors are built here, as a call builds them
                    for (int k = 0; method.IsAccessor && k < type.PropertyCount; k++)
                        if (string.Equals("get_" + type.GetProperty(k).Name, method.Name, System.StringComparison.OrdinalIgnoreCase) || string.Equals("set_" + type.GetProperty(k).Name, method.Name, System.StringComparison.OrdinalIgnoreCase))
                            MemberBuilder.ResolvePropertyAccessors(project, ScopeContext.Resolve(project, type, null), type, type.GetProperty(k));
                    // so is its event accessor (add_Changed) by the class's event; an accessor left out, a property's or an event's, is refused as a source interface's, once (PE66/PE67, PE68/PE69: MemberResolver.CheckAbstractMemberImplementation)
                    for (int k = 0; method.IsAccessor && k < type.EventCount; k++)
                        if (string.Equals("add_" + type.GetEvent(k).Name, method.Name, System.StringComparison.OrdinalIgnoreCase) || string.Equals("remove_" + type.GetEvent(k).Name, method.Name, System.StringComparison.OrdinalIgnoreCase))
                            MemberBuilder.BuildEventAccessors(project, ScopeContext.Resolve(project, type, null), type, type.GetEvent(k));
                    found.Clear();
                    type.GetMethods(TypeFindMethodsMask.All, method.Name, found);
                    bool implemented = false;
                    for (int k = 0; k < found.Count && !implemented; k++)
                        implemented = !found.GetItem(k).IsAbstract && (found.GetItem(k) is MethodDefinition // a source method's generic parameters (Map<T>) by position, as MemberResolver matches it
                            ? Helpers.ParametersMatch(new CompositeType(project, new TypeReference[] { interfaces[i], type }), (MethodDefinition)found.GetItem(k), method, false, false)
                            : Helpers.ParametersMatch(project, new CompositeType(project, new TypeReference[] { interfaces[i], type }), found.GetItem(k), method, false, false)); // a generic instance's parameters with its arguments
                    if (implemented || method.IsAccessor)
                        continue;
                    if (type.IsAbstract)
                        project.AddWarning(type, ElementType.EwNonAbstractClassDoesNotImplementMethod, interfaces[i].NameWithCase + "." + method.Name + "|" + type.NameWithCase); // two arguments, as the message reads them
                    else
                    {
                        project.ReportError(type, OpCode.MethodNotImplemented, interfaces[i].NameWithCase + "." + method.Name);
                        result = false;
                    }
                }
            }
            return result;
        }

        internal static void CollectInterfaces(TypeReference type, List<TypeReference> result)
        {
            TypeReference[] interfaces = type.Interfaces;
            for (int i = 0; interfaces != null && i < interfaces.Length; i++)
            {
                TypeReference item = OverloadResolver.UnwrapLink(interfaces[i]);
                if (item == null || result.Contains(item))
                    continue;
                result.Add(item);
                CollectInterfaces(item, result);
            }
        }

        /// <summary>
        /// Binds the member signatures of a type (and its nested types): each method's parameter and
        /// result types and each field's type still standing as forward references are resolved in
        /// the type's scope, an unknown name reported. A nested method's calls the bodies bound
        /// (its References) go on references, the list the project's later pass,
        /// ProcessMemberChanges, works through to pass them the outer variables it uses.
        /// </summary>
        internal static bool ValidateTypeBodies(CompilerProject project, List<Prirara.Compiler.ResolvedReference> references, ScopeContext scope, ClassSymbol type)
        {
            // A set type of the interface section gets its members here, as the parser builds one
            // of the implementation section where it is declared (ParseOrdinalType); building it
            // once the type table is no longer being walked lets it import the types it needs.
            if (type.Session == null)
                return true; // an imported type (the system types InitializeSystemTypes registers): no source to check
            BranoMex.Prirara.Compiler.OrdinalTypeElement set = type as BranoMex.Prirara.Compiler.OrdinalTypeElement;
            if (set != null && !BranoMex.Prirara.Compiler.SetTypeEmitter.BuildSetType(project, set))
                return false;
            bool result = ValidateTypeDefinition(project, type);
            ScopeContext typeScope = ScopeContext.Resolve(type.Session == null ? scope.Session : type.Session as Session, scope, type, null);
            for (int i = 0; i < type.MethodCount; i++)
            {
                MethodDefinition method = type.GetMethod(i);
                if (method.References != null)
                    references.AddRange(method.References);
                for (int j = 0; j < method.ParameterCount; j++)
                {
                    ParameterSymbol parameter = method.GetParameter(j);
                    TypeReference resolved;
                    if (!BindSignatureType(project, typeScope, parameter.Type, out resolved))
                        result = false;
                    else if (resolved != null)
                        parameter.Type = resolved;
                }
                if (method.Result != null)
                {
                    TypeReference resolved;
                    if (!BindSignatureType(project, typeScope, method.Result.Type, out resolved))
                        result = false;
                    else if (resolved != null)
                        method.Result.Type = resolved;
                }
                // a method without a body (an interface's, an abstract one) has its parameters' defaults evaluated here, as a body's parse does
                if (type.IsInterface || method.IsAbstract)
                    MemberBuilder.ResolveAttributeArguments(project, typeScope, type, method);
            }
            for (int i = 0; i < type.FieldCount; i++)
            {
                FieldSymbol field = type.GetField(i);
                TypeReference resolved;
                if (!BindSignatureType(project, typeScope, field.Type, out resolved))
                    result = false;
                else if (resolved != null)
                    field.Type = resolved;
            }
            // The members the declarations imply (MemberBuilder): a property's and an event's
            // accessor methods and storage, a constant's value.
            for (int i = 0; i < type.PropertyCount; i++)
            {
                if (!MemberBuilder.ResolvePropertyAccessors(project, typeScope, type, type.GetProperty(i)))
                    result = false;
            }
            for (int i = 0; i < type.EventCount; i++)
            {
                if (!MemberBuilder.BuildEventAccessors(project, typeScope, type, type.GetEvent(i)))
                    result = false;
            }
            // An interface's property and event accessors, built after ResolveTypes matched its methods: the class's own take their slots (virtual, final).
            // The interface's own ancestors (IB = interface(IA)) are implemented by the class too, each once.
            List<TypeReference> faces = new List<TypeReference>();
            for (int i = 0; !type.IsInterface && i < type.InterfaceCount; i++)
                faces.Add(OverloadResolver.UnwrapLink(type.GetInterface(i)));
            for (int i = 0; i < faces.Count; i++)
            {
                ClassSymbol face = (faces[i].GenInstType ?? faces[i]) as ClassSymbol; // a generic interface's instance (IHas<String>): its definition's properties
                foreach (TypeReference ancestor in faces[i].Interfaces) // an instance's with its arguments put in
                    if (!faces.Contains(OverloadResolver.UnwrapLink(ancestor)))
                        faces.Add(OverloadResolver.UnwrapLink(ancestor));
                for (int j = 0; face != null && face.Session != null && j < face.PropertyCount; j++)
                {
                    Prirara.Compiler.PropertyDefinition property = face.GetProperty(j);
                    MemberBuilder.ResolvePropertyAccessors(project, ScopeContext.Resolve(face.Session as Session, scope, face, null), face, property);
                    foreach (MethodSymbol accessor in new MethodSymbol[] { property.ContainingType, property.ExplicitOwner })
                        if (accessor != null && !BranoMex.Prirara.Compiler.MemberResolver.ResolveMemberLookup(project, type, new CompositeType(project, new TypeReference[] { faces[i], type }), true, type, faces[i], accessor))
                        {
                            project.ReportError(type, accessor == property.ContainingType ? OpCode.PropertyReadNotImplemented : OpCode.PropertyWriteNotImplemented, face.NameWithCase + "." + property.Name);
                            result = false;
                        }
                }
                // so do an interface's event accessors (add, remove)
                for (int j = 0; face != null && face.Session != null && j < face.EventCount; j++)
                {
                    Prirara.Compiler.EventDefinition evt = face.GetEvent(j);
                    MemberBuilder.BuildEventAccessors(project, ScopeContext.Resolve(face.Session as Session, scope, face, null), face, evt);
                    foreach (MethodSymbol accessor in new MethodSymbol[] { evt.Getter, evt.Adder })
                        if (accessor != null && !BranoMex.Prirara.Compiler.MemberResolver.ResolveMemberLookup(project, type, new CompositeType(project, new TypeReference[] { faces[i], type }), true, type, faces[i], accessor))
                        {
                            project.ReportError(type, accessor == evt.Getter ? OpCode.EventAddNotImplemented : OpCode.EventRemoveNotImplemented, face.NameWithCase + "." + evt.Name);
                            result = false;
                        }
                }
            }
            // a class field's initializer runs in the class constructor: the one written, else an empty one made for it
            bool hasClassConstructor = false;
            for (int i = 0; i < type.MethodCount; i++)
                hasClassConstructor |= type.GetMethod(i).Kind == MethodKind2.Constructor && type.GetMethod(i).IsStatic;
            for (int i = 0; !hasClassConstructor && i < type.FieldCount; i++)
                if (type.GetField(i).IsClassMember && type.GetField(i).Attributes != null)
                {
                    CompilerProject.CreateMethod(type, ".cctor", ".CCTOR", MethodKind2.Constructor, true, AccessLevel.Private).Body = new ScopeBlock2(null);
                    hasClassConstructor = true;
                }
            // A parsed body's prologue (MemberBuilder.CaptureOuterVariables): its locals' initial
            // values, and a new value for an out parameter or result of a static array type.
            for (int i = 0; i < type.MethodCount; i++)
            {
                MethodDefinition method = type.GetMethod(i);
                if (method.Body != null && !MemberBuilder.CaptureOuterVariables(project, type, method))
                    result = false;
                // a constructor's body begins with the fields' initializers (after its inherited call where they read self), a class constructor's with the class fields'
                if (method.Kind == MethodKind2.Constructor && method.Body is ScopeBlock2 && !MemberBuilder.ResolveCallArguments(project, typeScope, type, method, (ScopeBlock2)method.Body))
                    result = false;
            }
            for (int i = 0; i < type.FieldCount; i++)
            {
                EntryView constant = type.GetField(i) as EntryView;
                if (constant != null && constant.Attributes != null && !MemberBuilder.ResolveVariableType(project, typeScope, type, constant, null))
                    result = false;
            }
            for (int i = 0; i < type.NestedTypes.Count; i++)
            {
                ClassSymbol nested = type.NestedTypes[i] as ClassSymbol;
                if (nested != null && nested.Kind == TypeKind.Regular && !ValidateTypeBodies(project, references, typeScope, nested))
                    result = false;
            }
            return result;
        }

        // Resolves a signature's type when it is a forward reference; resolved stays null otherwise.
        private static bool BindSignatureType(CompilerProject project, ScopeContext scope, TypeReference type, out TypeReference resolved)
        {
            resolved = null;
            if (type == null || type.Kind != TypeKind.Reference)
                return true;
            resolved = project.ResolveTypeReference(scope, (BranoMex.Prirara.Compiler.ForwardTypeSymbol)type);
            if (resolved != null)
                return true;
            project.ReportError(type, OpCode.TypeNotFound, type.Name);
            return false;
        }

        /// <summary>
        /// Checks the generic parameters a generated class (an iterator's or closure's) copied from
        /// its owner: each constraint is bound and the parameter's constraint set computed, and the
        /// class's header and hierarchy are validated.
        /// </summary>
        internal static bool ValidateTypeParameters(CompilerProject project, ScopeContext scope, ClassSymbol type)
        {
            bool result = BindGenericParameters(project, scope, type);
            return ValidateTypeHierarchy(project, type) && result;
        }

        /// <summary>Binds the constraints of a type's generic parameters and computes each parameter's constraint set.</summary>
        internal static bool BindGenericParameters(CompilerProject project, ScopeContext scope, ClassSymbol type)
        {
            bool result = true;
            for (int i = 0; i < type.GenericParameterCount; i++)
            {
                BranoMex.Prirara.Compiler.GenericParam parameter = type.GetGenericParameter(i) as BranoMex.Prirara.Compiler.GenericParam;
                if (parameter == null)
                    continue;
                for (int c = 0; c < parameter.ConstraintCount; c++)
                {
                    TypeReference constraint = parameter.GetConstraint(c);
                    TypeReference resolved;
                    if (!BindSignatureType(project, scope, constraint, out resolved))
                        result = false;
                    else if (resolved != null)
                        parameter.SetConstraintAt(c, resolved);
                    else
                    {
                        // a generic instance named there (IComparable<T>) is a link until bound, as a signature's is;
                        // it is off the parameter meanwhile, as binding one of its own class (where T is Node<T>) binds these again
                        parameter.SetConstraintAt(c, null);
                        result &= GenericBinder.EnsureBound(project, scope, constraint);
                        parameter.SetConstraintAt(c, OverloadResolver.UnwrapLink(constraint));
                    }
                }
                parameter.ComputeConstraints();
            }
            return result;
        }
    
        /// <summary>
        /// Binds the constraints of a generic method's parameters (a forward reference resolved in
        /// the method's scope) and computes each parameter's constraint set.
        /// </summary>
        internal static bool ValidateMethodParameters(CompilerProject project, ScopeContext scope, MethodSymbol method)
        {
            bool result = true;
            for (int i = 0; i < method.GenericParameterCount; i++)
            {
                BranoMex.Prirara.Compiler.GenericParam parameter = method.GetGenericParameter(i) as BranoMex.Prirara.Compiler.GenericParam;
                if (parameter == null)
                    continue;
                for (int c = 0; c < parameter.ConstraintCount; c++)
                {
                    TypeReference resolved;
                    if (!BindSignatureType(project, scope, parameter.GetConstraint(c), out resolved))
                        result = false;
                    else if (resolved != null)
                        parameter.SetConstraintAt(c, resolved);
                    // a generic instance named there (IComparable<T>) is a link until bound, as a signature's is
                    else if (!GenericBinder.EnsureBound(project, scope, parameter.GetConstraint(c)))
                        result = false;
                    else
                        parameter.SetConstraintAt(c, OverloadResolver.UnwrapLink(parameter.GetConstraint(c)));
                }
                parameter.ComputeConstraints();
            }
            if (!result)
                project.HasFatalError = true;
            return result;
        }
    }
}
