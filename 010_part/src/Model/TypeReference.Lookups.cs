namespace ڄ
{
    using System;
    using System.Collections.Generic;

    /// <summary>Which accessor of an event a lookup collects (Unknown: every accessor).</summary>
    public enum EventProcKind
    {
        Unknown,
        Add,
        Remove,
        Raise,
    }

    /// <summary>
    /// The member lookups the aspect host (AspectBinding/CirrusWrappers.cs), the code completion
    /// and the emitter call on a type: unary operators, nested types, and properties and events
    /// through their accessor methods (an accessor's OwnerMember leads back to its member).
    /// </summary>
    public abstract partial class TypeReference
    {
        private readonly List<TypeReference> nestedTypes = new List<TypeReference>();

        /// <summary>The types declared inside this one.</summary>
        public List<TypeReference> NestedTypes { get { return nestedTypes; } }

        public TypeReference[] GetNestedClasses()
        {
            return nestedTypes.ToArray();
        }

        /// <summary>The nested type called name (upper-case); null when there is none.</summary>
        public TypeReference GetNestedClass(TypeFindMethodsMask relation, string name)
        {
            foreach (TypeReference type in nestedTypes)
            {
                string typeName = type.Name;
                int dot = typeName == null ? -1 : typeName.LastIndexOf('.');
                if (dot >= 0) typeName = typeName.Substring(dot + 1);
                if (string.Equals(typeName, name, StringComparison.OrdinalIgnoreCase)) return type;
            }
            return null;
        }

        /// <summary>Adds the unary operator methods of this type and its parents (Not, Minus, Implicit, ...).</summary>
        public virtual void GetUnOperators(OperatorKind op, MethodList methods)
        {
            GetBinOperators(op, methods);
        }

        /// <summary>
        /// Adds the read accessors (write: the write accessors) of the instance properties called
        /// name (upper-case) of this type and its parents.
        /// </summary>
        public virtual void GetProperties(TypeFindMethodsMask relation, string name, bool write, MethodList methods)
        {
            CollectAccessors(MemberKind.Property, false, name, write ? EventProcKind.Remove : EventProcKind.Add, methods);
        }

        public virtual void GetStaticProperties(TypeFindMethodsMask relation, string name, bool write, MethodList methods)
        {
            CollectAccessors(MemberKind.Property, true, name, write ? EventProcKind.Remove : EventProcKind.Add, methods);
        }

        /// <summary>Adds the accessors of kind (every one for Unknown) of the instance events called name.</summary>
        public void GetEventProcs(TypeFindMethodsMask relation, string name, EventProcKind kind, MethodList methods)
        {
            CollectAccessors(MemberKind.Event, false, name, kind, methods);
        }

        public void GetStaticEventProcs(TypeFindMethodsMask relation, string name, EventProcKind kind, MethodList methods)
        {
            CollectAccessors(MemberKind.Event, true, name, kind, methods);
        }

        /// <summary>The property a method found by GetProperties is an accessor of; null for a plain method.</summary>
        public IProperty GetPropertyForMethod(MethodSymbol method)
        {
            MethodDefinition definition = method as MethodDefinition;
            return definition == null ? null : definition.OwnerMember as IProperty;
        }

        /// <summary>The event a method found by GetEventProcs is an accessor of; null for a plain method.</summary>
        public IEvent GetEventForMethod(MethodSymbol method)
        {
            MethodDefinition definition = method as MethodDefinition;
            return definition == null ? null : definition.OwnerMember as IEvent;
        }

        // A property's read accessor is its ReadMethod and its write accessor the ImplementedAccessor
        // (Add/Remove stand for read/write here); an event's are AddMethod (Add), SetMethod (Remove)
        // and GetMethod (Raise).
        private void CollectAccessors(MemberKind kind, bool isStatic, string name, EventProcKind which, MethodList methods)
        {
            for (TypeReference type = this; type != null; type = type.ParentType)
                foreach (MemberDefinition member in type.members)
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
                    IEvent @event = owner as IEvent;
                    if (@event == null) continue;
                    if (which == EventProcKind.Unknown || which == EventProcKind.Add) AddAccessor(@event.AddMethod, methods);
                    if (which == EventProcKind.Unknown || which == EventProcKind.Remove) AddAccessor(@event.SetMethod, methods);
                    if (which == EventProcKind.Unknown || which == EventProcKind.Raise) AddAccessor(@event.GetMethod, methods);
                }
        }

        private static void AddAccessor(MethodSymbol method, MethodList methods)
        {
            if (method != null && !methods.ContainsSignature(method)) methods.Add(method);
        }
    }
}
