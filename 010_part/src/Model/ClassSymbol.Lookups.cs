namespace CoreModel
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The member lookups of a class declared in source (or made by an aspect), over the members
    /// AddMember gave it: TypeReference (Class.cs) answers nothing by default, and this kind
    /// overrides what it holds. A lookup takes this class's own members first, then asks the
    /// parent; the model keeps no access level on methods, so the relation does not narrow a list.
    /// </summary>
    public partial class ClassSymbol
    {
        private TypeReference parentTypeValue;
        private TypeReference nestedIn;

        // What the class says of itself as its declaration (or an aspect) sets it.
        private bool declaredValueType, declaredInterface, declaredNotPublic, declaredSealed;

        public override TypeReference ParentType { get { return parentTypeValue; } set { parentTypeValue = value; } }
        public override TypeReference NestedIn { get { return nestedIn; } set { nestedIn = value; } }
        public override bool IsValueType { get { return declaredValueType; } set { declaredValueType = value; } }
        public override bool IsInterface { get { return declaredInterface; } set { declaredInterface = value; } }
        public override bool IsPublic { get { return !declaredNotPublic; } set { declaredNotPublic = !value; } }

        /// <summary>Whether no type can derive from this one: a value type always; a class when it says so.</summary>
        public override bool IsSealed { get { return declaredSealed || IsValueType; } set { declaredSealed = value; } }

        public override TypeKind Kind { get { return TypeKind.Regular; } }
        public override string FullName { get { return NameWithCase; } }
        public override bool HasMethodScope { get { return false; } }
        public override TypeReference[] Interfaces { get { return DeclaredInterfaces.ToArray(); } }

        // Class.cs's names of the generic parameters AddGenericParameter gave the type.
        public override int GenParametersCount { get { return GenericParameterCount; } }
        public override GenericParameterSymbol GetGenParameter(int paramNo) { return GetGenericParameter(paramNo); }
        public override AccessLevel NestedAccess { get { return IsPublic ? AccessLevel.Public : AccessLevel.Assembly; } }

        /// <summary>Fills result with this type's own members (null when it has none).</summary>
        public override void GetMembers(ref MemberEntry[] result)
        {
            if (DeclaredMembers.Count == 0)
            {
                result = null;
                return;
            }
            result = new MemberEntry[DeclaredMembers.Count];
            for (int i = 0; i < DeclaredMembers.Count; i++) result[i] = new MemberEntry(DeclaredMembers[i]);
        }

        /// <summary>
        /// Adds the methods called name (upper-case, as the parser keys them) of this type and its
        /// parents to list; a method a subclass already added hides an equal signature further up.
        /// Instance and static methods both count.
        /// </summary>
        public override void GetMethods(TypeFindMethodsMask relation, string name, MethodList list)
        {
            foreach (MemberDefinition member in DeclaredMembers)
            {
                MethodSymbol method = member as MethodSymbol;
                if (method == null || method.IsConstructor || !string.Equals(method.Name, name, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (!list.ContainsSignature(method)) list.Add(method);
            }
            if (ParentType != null) ParentType.GetMethods(relation, name, list);
            foreach (TypeReference ancestor in InterfaceAncestors) ancestor.GetMethods(relation, name, list);
        }

        // An interface's ancestors are its base interfaces (as MemberResolver2 searches them).
        private TypeReference[] InterfaceAncestors { get { return IsInterface ? Interfaces : new TypeReference[0]; } }

        /// <summary>
        /// The static methods among those GetMethods finds for the same relation; one the list
        /// already holds (the binders ask GetMethods and then GetStaticMethods into one list) is not
        /// added again, or every static call would be ambiguous with itself.
        /// </summary>
        public override void GetStaticMethods(TypeFindMethodsMask relation, string name, MethodList list)
        {
            MethodList all = new MethodList();
            GetMethods(relation, name, all);
            for (int i = 0; i < all.Count; i++)
                if (all.GetItem(i).IsStatic && !list.ContainsSignature(all.GetItem(i))) list.Add(all.GetItem(i));
        }

        public override void GetConstructors(TypeFindMethodsMask mask, MethodList list)
        {
            foreach (MemberDefinition member in DeclaredMembers)
            {
                MethodSymbol method = member as MethodSymbol;
                if (method != null && method.IsConstructor && !method.IsStatic) list.Add(method);
            }
        }

        public override bool HasConstructor(TypeFindMethodsMask relation)
        {
            MethodList list = new MethodList();
            GetConstructors(relation, list);
            return list.Count != 0;
        }

        public override bool HasMethod(TypeFindMethodsMask relation, string name)
        {
            MethodList list = new MethodList();
            GetMethods(relation, name, list);
            return list.Count != 0;
        }

        public override bool HasStaticMethod(TypeFindMethodsMask relation, string name)
        {
            MethodList list = new MethodList();
            GetStaticMethods(relation, name, list);
            return list.Count != 0;
        }

        public override bool HasGenericMethod(TypeFindMethodsMask relation, string name)
        {
            MethodList list = new MethodList();
            GetMethods(relation, name, list);
            return HasGeneric(list);
        }

        public override bool HasStaticGenericMethod(TypeFindMethodsMask relation, string name)
        {
            MethodList list = new MethodList();
            GetStaticMethods(relation, name, list);
            return HasGeneric(list);
        }

        private static bool HasGeneric(MethodList list)
        {
            for (int i = 0; i < list.Count; i++)
                if (list.GetItem(i).GenericParameterCount > 0) return true;
            return false;
        }

        /// <summary>isIndexed tells whether the property found takes parameters.</summary>
        public override bool HasProperty(TypeFindMethodsMask relation, string name, ref bool isIndexed)
        {
            return FindProperty(false, name, ref isIndexed) || (ParentType != null && ParentType.HasProperty(relation, name, ref isIndexed));
        }

        public override bool HasStaticProperty(TypeFindMethodsMask relation, string name, ref bool isIndexed)
        {
            return FindProperty(true, name, ref isIndexed) || (ParentType != null && ParentType.HasStaticProperty(relation, name, ref isIndexed));
        }

        public override bool HasEvent(TypeFindMethodsMask relation, string name)
        {
            return DeclaresEvent(false, name) || (ParentType != null && ParentType.HasEvent(relation, name));
        }

        public override bool HasStaticEvent(TypeFindMethodsMask relation, string name)
        {
            return DeclaresEvent(true, name) || (ParentType != null && ParentType.HasStaticEvent(relation, name));
        }

        // a source event (EventDefinition) or an imported one (MetadataEvent)
        private bool DeclaresEvent(bool isStatic, string name)
        {
            foreach (MemberDefinition member in DeclaredMembers)
            {
                IMemberRef @event = member as IMemberRef;
                if (@event != null && @event.Kind == MemberKind.Event && @event.IsStatic == isStatic && string.Equals(@event.Name, name, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        private bool FindProperty(bool isStatic, string name, ref bool isIndexed)
        {
            foreach (MemberDefinition member in DeclaredMembers)
            {
                IMemberRef property = member as IMemberRef;
                if (property == null || property.Kind != MemberKind.Property || property.IsStatic != isStatic
                    || !string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase))
                    continue;
                Prirara.Compiler.PropertyDefinition definition = property as Prirara.Compiler.PropertyDefinition;
                // an imported property (MetadataProperty) counts its accessor's index parameters
                isIndexed = definition != null ? definition.Parameters.Count > 0 : property is IParameterizedMember && ((IParameterizedMember)property).ParameterCount > 0;
                return true;
            }
            return false;
        }

        /// <summary>The field called name (upper-case) of the type or a parent; null when there is none.</summary>
        public override FieldSymbol GetVar(TypeFindMethodsMask relation, string name)
        {
            foreach (MemberDefinition member in DeclaredMembers)
            {
                FieldSymbol field = member as FieldSymbol;
                if (field != null && string.Equals(field.Name, name, StringComparison.OrdinalIgnoreCase)) return field;
            }
            return ParentType == null ? null : ParentType.GetVar(relation, name);
        }

        public override bool HasVar(TypeFindMethodsMask relation, string name)
        {
            FieldSymbol field = GetVar(relation, name);
            return field != null && !field.IsStatic; // a static field's or a constant's is HasStaticVar's or HasConst's
        }

        public override FieldSymbol GetStaticVar(TypeFindMethodsMask relation, string name)
        {
            FieldSymbol field = GetVar(relation, name);
            return field != null && field.IsStatic && !(field is ConstantSymbol) ? field : null; // a constant is HasConst's
        }

        public override bool HasStaticVar(TypeFindMethodsMask relation, string name)
        {
            return GetStaticVar(relation, name) != null;
        }

        public override ConstantSymbol GetConst(TypeFindMethodsMask relation, string name)
        {
            return GetVar(relation, name) as ConstantSymbol;
        }

        public override bool HasConst(TypeFindMethodsMask relation, string name)
        {
            return GetConst(relation, name) != null;
        }

        /// <summary>The constants this type itself declares.</summary>
        public override ConstantSymbol[] GetConsts(TypeFindMethodsMask relation)
        {
            List<ConstantSymbol> result = new List<ConstantSymbol>();
            foreach (MemberDefinition member in DeclaredMembers)
                if (member is ConstantSymbol) result.Add((ConstantSymbol)member);
            return result.ToArray();
        }

        /// <summary>
        /// Adds the operator methods of this type and its parents for an operator kind; their
        /// names start with "OP_". A source or generated one (a set's) is known by its name.
        /// </summary>
        public override void GetBinOperators(OperatorKind op, MethodList methods)
        {
            foreach (MemberDefinition member in DeclaredMembers)
            {
                MethodSymbol method = member as MethodSymbol;
                OperatorKind named;
                if (method == null || !method.IsStatic || !(method.MethodKind == MethodKind2.Operator && method.OperatorKind == op
                    || FrontEnd.AssemblyImporter.Operators.TryGetValue(method.Name, out named) && named == op))
                    continue;
                if (!methods.ContainsSignature(method)) methods.Add(method);
            }
            if (ParentType != null) ParentType.GetBinOperators(op, methods);
        }

        /// <summary>Adds the unary operator methods of this type and its parents (Not, Minus, Implicit, ...).</summary>
        public override void GetUnOperators(OperatorKind op, MethodList methods)
        {
            GetBinOperators(op, methods);
        }

        /// <summary>
        /// Adds the abstract methods of the type and its parents that no descendant on the way
        /// implements (a non-abstract method of the same name and signature further down).
        /// </summary>
        public override void GetAbstractMethods(MethodList methods)
        {
            MethodList implemented = new MethodList();
            for (TypeReference type = this; type != null; type = type.ParentType)
            {
                ClassSymbol declared = type as ClassSymbol;
                if (declared == null) continue;
                foreach (MemberDefinition member in declared.DeclaredMembers)
                {
                    MethodSymbol method = member as MethodSymbol;
                    if (method == null || FindSame(implemented, method)) continue;
                    if (method.IsAbstract) { if (!FindSame(methods, method)) methods.Add(method); }
                    else implemented.Add(method);
                }
            }
        }

        private static bool FindSame(MethodList list, MethodSymbol method)
        {
            for (int i = 0; i < list.Count; i++)
                if (string.Equals(list.GetItem(i).Name, method.Name, StringComparison.OrdinalIgnoreCase) && list.GetItem(i).HasSameSignature(method))
                    return true;
            return false;
        }

        /// <summary>Adds the methods of this type that carry the attribute (extension methods, for the extension attribute).</summary>
        public override void GetMethodsWithAttribute(TypeReference attribute, MethodList result)
        {
            foreach (MemberDefinition member in DeclaredMembers)
            {
                MethodSymbol method = member as MethodSymbol;
                if (method == null)
                {
                    continue;
                }
                for (int i = 0; i < method.AttributeCount; i++)
                {
                    if (method.GetScope(i).GetAttributeType() == attribute)
                    {
                        result.Add(method);
                        break;
                    }
                }
            }
        }

        public override TypeReference[] GetNestedClasses()
        {
            return NestedTypes.ToArray();
        }

        /// <summary>The nested type called name (upper-case); null when there is none.</summary>
        public override TypeReference GetNestedClass(TypeFindMethodsMask relation, string name)
        {
            foreach (TypeReference type in NestedTypes)
            {
                string typeName = type.Name;
                int dot = typeName == null ? -1 : typeName.LastIndexOf('.');
                if (dot >= 0) typeName = typeName.Substring(dot + 1);
                if (string.Equals(typeName, name, StringComparison.OrdinalIgnoreCase)) return type;
            }
            return null;
        }

        /// <summary>
        /// The generic nested types called name (upper-case, without the `n arity suffix); null
        /// when there is none.
        /// </summary>
        public override TypeReference[] GetGenericNestedClass(TypeFindMethodsMask relation, string name)
        {
            List<TypeReference> found = null;
            foreach (TypeReference type in NestedTypes)
            {
                string typeName = type.Name;
                int tick = typeName == null ? -1 : typeName.IndexOf('`');
                if (tick > 0 && string.Equals(typeName.Substring(0, tick), name, StringComparison.OrdinalIgnoreCase))
                {
                    if (found == null) found = new List<TypeReference>();
                    found.Add(type);
                }
            }
            return found == null ? null : found.ToArray();
        }

        /// <summary>
        /// Adds the read accessors (write: the write accessors) of the instance properties called
        /// name (upper-case) of this type and its parents.
        /// </summary>
        public override void GetProperties(TypeFindMethodsMask relation, string name, bool write, MethodList methods)
        {
            CollectAccessors(MemberKind.Property, false, name, write ? EventProcKind.Remove : EventProcKind.Add, methods);
            if (ParentType != null) ParentType.GetProperties(relation, name, write, methods);
            foreach (TypeReference ancestor in InterfaceAncestors) ancestor.GetProperties(relation, name, write, methods);
        }

        public override void GetStaticProperties(TypeFindMethodsMask relation, string name, bool write, MethodList methods)
        {
            CollectAccessors(MemberKind.Property, true, name, write ? EventProcKind.Remove : EventProcKind.Add, methods);
            if (ParentType != null) ParentType.GetStaticProperties(relation, name, write, methods);
        }

        /// <summary>Adds the accessors of kind (every one for Unknown) of the instance events called name.</summary>
        public override void GetEventProcs(TypeFindMethodsMask relation, string name, EventProcKind kind, MethodList methods)
        {
            CollectAccessors(MemberKind.Event, false, name, kind, methods);
            if (ParentType != null) ParentType.GetEventProcs(relation, name, kind, methods);
        }

        public override void GetStaticEventProcs(TypeFindMethodsMask relation, string name, EventProcKind kind, MethodList methods)
        {
            CollectAccessors(MemberKind.Event, true, name, kind, methods);
            if (ParentType != null) ParentType.GetStaticEventProcs(relation, name, kind, methods);
        }

        /// <summary>The property a method found by GetProperties is an accessor of; null for a plain method.</summary>
        public override IProperty GetPropertyForMethod(MethodSymbol method)
        {
            MethodDefinition definition = method as MethodDefinition;
            return definition != null ? definition.OwnerMember as IProperty : AccessorOwner(method) as IProperty;
        }

        /// <summary>The event a method found by GetEventProcs is an accessor of; null for a plain method.</summary>
        public override IEvent GetEventForMethod(MethodSymbol method)
        {
            MethodDefinition definition = method as MethodDefinition;
            return definition != null ? definition.OwnerMember as IEvent : AccessorOwner(method) as IEvent;
        }

        // An imported accessor is a plain MethodSymbol, without OwnerMember: the property or event of its declaring type that holds it.
        private static MemberDefinition AccessorOwner(MethodSymbol method)
        {
            ClassSymbol owner = method == null ? null : method.DeclaringType as ClassSymbol;
            if (owner != null)
                foreach (MemberDefinition member in owner.DeclaredMembers)
                    if (member is IProperty ? ((IProperty)member).ReadMethod == method || ((IProperty)member).ImplementedAccessor == method
                        : member is IEvent && (((IEvent)member).AddMethod == method || ((IEvent)member).SetMethod == method || ((IEvent)member).GetMethod == method))
                        return member;
            return null;
        }

        // A property's read accessor is its ReadMethod and its write accessor the ImplementedAccessor
        // (Add/Remove stand for read/write here); an event's are AddMethod (Add), SetMethod (Remove)
        // and GetMethod (Raise), a source event's its Getter, Adder and Setter.
        private void CollectAccessors(MemberKind kind, bool isStatic, string name, EventProcKind which, MethodList methods)
        {
            foreach (MemberDefinition member in DeclaredMembers)
            {
                IMemberRef owner = member as IMemberRef;
                if (owner == null || owner.Kind != kind || owner.IsStatic != isStatic
                    || !string.Equals(owner.Name, name, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (kind == MemberKind.Property)
                {
                    IProperty property = owner as IProperty;
                    if (property != null) AddAccessor(which == EventProcKind.Remove ? property.ImplementedAccessor : property.ReadMethod, methods);
                    continue;
                }
                // a source event's accessors as MemberBuilder.BuildEventAccessors makes them: Getter add_, Adder remove_, Setter raise_
                Prirara.Compiler.EventDefinition source = owner as Prirara.Compiler.EventDefinition;
                IEvent @event = owner as IEvent;
                if (@event == null) continue;
                if (which == EventProcKind.Unknown || which == EventProcKind.Add) AddAccessor(source != null ? source.Getter : @event.AddMethod, methods);
                if (which == EventProcKind.Unknown || which == EventProcKind.Remove) AddAccessor(source != null ? source.Adder : @event.SetMethod, methods);
                if (which == EventProcKind.Unknown || which == EventProcKind.Raise) AddAccessor(source != null ? source.Setter : @event.GetMethod, methods);
            }
        }

        private static void AddAccessor(MethodSymbol method, MethodList methods)
        {
            if (method != null && !methods.ContainsSignature(method)) methods.Add(method);
        }
    }
}
