namespace CoreModel
{
    using System.Collections.Generic;

    public abstract partial class TypeReference
    {
        /// <summary>The members declared in this type itself, in declaration order.</summary>
        protected List<MemberDefinition> DeclaredMembers { get { return members; } }

        public void RemoveInterface(int index) { interfaces.RemoveAt(index); }
    }

    /// <summary>
    /// The members of a class as the aspect host edits them (AspectBinding/TypeDefinitionAdapter.cs,
    /// CompilerHost.CreateTypeDefinition): its declared methods, fields, properties and events by
    /// index, new members, interface mappings and attributes.
    /// </summary>
    public partial class ClassSymbol
    {
        private readonly List<Prirara.Compiler.ConstantExpression> implementsEntries = new List<Prirara.Compiler.ConstantExpression>();

        /// <summary>The interface mappings (implements clauses) of the class.</summary>
        public List<Prirara.Compiler.ConstantExpression> ImplementsEntries { get { return implementsEntries; } }

        /// <summary>Where the class is declared (the same as Position).</summary>
        public SourcePosition Location { get { return Position; } }

        /// <summary>Made by the compiler or an aspect rather than written in source.</summary>
        public bool IsGenerated { get; set; }

        /// <summary>The access of a nested class.</summary>
        public AccessLevel Visibility { get; set; }

        public MethodDefinition CreateMethod()
        {
            MethodDefinition method = new MethodDefinition();
            method.DeclaringType = this;
            AddMember(method);
            return method;
        }

        public FieldSymbol CreateField()
        {
            FieldSymbol field = new FieldSymbol();
            field.DeclaringType = this;
            AddMember(field);
            return field;
        }

        public Prirara.Compiler.PropertyDefinition CreateProperty()
        {
            Prirara.Compiler.PropertyDefinition property = new Prirara.Compiler.PropertyDefinition(this);
            AddMember(property);
            return property;
        }

        public Prirara.Compiler.EventDefinition CreateEvent()
        {
            Prirara.Compiler.EventDefinition @event = new Prirara.Compiler.EventDefinition(this);
            AddMember(@event);
            return @event;
        }

        public int MethodCount { get { return Declared<MethodDefinition>().Count; } }
        public MethodDefinition GetMethod(int index) { return Declared<MethodDefinition>()[index]; }
        public void RemoveMethod(int index) { DeclaredMembers.Remove(GetMethod(index)); }
        public void RemoveMethod(MethodDefinition method) { DeclaredMembers.Remove(method); }

        /// <summary>The fields (constants among them) the class declares.</summary>
        public int FieldCount { get { return Declared<FieldSymbol>().Count; } }
        public FieldSymbol GetField(int index) { return Declared<FieldSymbol>()[index]; }
        public void RemoveField(int index) { DeclaredMembers.Remove(GetField(index)); }

        public int PropertyCount { get { return Declared<Prirara.Compiler.PropertyDefinition>().Count; } }
        public Prirara.Compiler.PropertyDefinition GetProperty(int index) { return Declared<Prirara.Compiler.PropertyDefinition>()[index]; }
        public void RemoveProperty(int index) { DeclaredMembers.Remove(GetProperty(index)); }

        public int EventCount { get { return Declared<Prirara.Compiler.EventDefinition>().Count; } }
        public Prirara.Compiler.EventDefinition GetEvent(int index) { return Declared<Prirara.Compiler.EventDefinition>()[index]; }
        public void RemoveEvent(int index) { DeclaredMembers.Remove(GetEvent(index)); }

        /// <summary>The member the class itself declares under name (upper-case); null when there is none.</summary>
        public MemberDefinition FindMember(string name, TypeReference context, CodeModel.LookupFlags flags, bool declaredOnly)
        {
            for (TypeReference type = this; type != null; type = declaredOnly || (flags & CodeModel.LookupFlags.DeclaredOnly) != 0 ? null : type.ParentType)
            {
                ClassSymbol owner = type as ClassSymbol;
                if (owner == null) continue;
                foreach (MemberDefinition member in owner.DeclaredMembers)
                    if (string.Equals(member.Name, name, System.StringComparison.OrdinalIgnoreCase)) return member;
            }
            return null;
        }

        private List<T> Declared<T>() where T : MemberDefinition
        {
            List<T> result = new List<T>();
            foreach (MemberDefinition member in DeclaredMembers)
                if (member is T) result.Add((T)member);
            return result;
        }
    }

    public abstract partial class MemberDefinition
    {
        /// <summary>Renames the member; the lookup key is its upper-case form.</summary>
        public void SetName(string name, string key) { Name = name; }
    }
}
