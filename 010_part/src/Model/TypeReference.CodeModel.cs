namespace CoreModel
{
    using System;

    /// <summary>
    /// What the code model's symbol lookups give (GetSymbolAt): a type, a member of one or a
    /// parameter, read by its name.
    /// </summary>
    public interface Symbol
    {
        string Name { get; }
    }

    public abstract partial class MemberDefinition : Symbol
    {
    }

    public abstract partial class TypeReference : Symbol
    {
    }

    public partial class ParameterSymbol : Symbol
    {
    }

    // The candidates list under the names the code model's provider reads it by.
    public partial class MethodList
    {
        /// <summary>The same as GetItem.</summary>
        public MethodSymbol GetMember(int index) { return GetItem(index); }

        /// <summary>The same as GetItem.</summary>
        public MethodSymbol MemberAt(int index) { return GetItem(index); }

        /// <summary>The same as GetItem.</summary>
        public MethodSymbol ItemAt(int index) { return GetItem(index); }

        /// <summary>The same as GetItem.</summary>
        public MethodSymbol Get(int index) { return GetItem(index); }

        /// <summary>The same as GetItem.</summary>
        public MethodSymbol Item(int index) { return GetItem(index); }

        /// <summary>The same as Add.</summary>
        public void AddItem(MethodSymbol method) { Add(method); }

        /// <summary>The same as RemoveAt (the code model's and the expression parser's name).</summary>
        public void RemoveItem(int index) { RemoveAt(index); }
    }

    public abstract partial class TypeReference
    {
        /// <summary>The resolver the type belongs to, as the code model names it (the same as Resolver).</summary>
        public OverloadResolver Provider { get { return Resolver; } }

        /// <summary>
        /// What a code-model type was read from (009 makes its types over their CodeDocument): the
        /// same as SourceElement.
        /// </summary>
        public object Document { get { return SourceElement; } }

        /// <summary>The same as GenericParameterCount.</summary>
        public int GenericParamCount { get { return GenericParameterCount; } }

        /// <summary>The same as GetGenericParameter.</summary>
        public GenericParameterSymbol GetGenericParam(int index) { return GetGenericParameter(index); }
    }

    // A call's arguments as the code model's provider fills them.
    public partial class ArgumentList
    {
        /// <summary>The same as Add(): appends an empty positional slot and returns it.</summary>
        public ArgumentSlot AddArgument() { return Add(); }

        /// <summary>Inserts an empty positional slot at index (an extension method's receiver goes first) and returns it.</summary>
        public ArgumentSlot InsertArgument(int index)
        {
            ArgumentSlot slot = new ArgumentSlot(null, null, ParameterMode.Positional);
            items.Insert(index, slot);
            return slot;
        }
    }

    /// <summary>
    /// What a member entry GetMembers lists stands for: the kind of its member (the first commit's
    /// code also reads it as MemberKind, and names a method entry Member too).
    /// </summary>
    public enum MemberEntryKind
    {
        None,
        Method,
        Field,
        Property,
        With,
        Constructor,
        Event,
        Member = Method,
    }

    // A member entry as the code model fills and reads it: a name, its kind, access and static
    // flag, and the code model's member object it stands for (Target, also read as Symbol and
    // Entity).
    public partial struct MemberEntry
    {
        public MemberEntry(string name, System.Reflection.MemberTypes memberType, AccessLevel access, bool isStatic, object target)
        {
            Member = target as MemberDefinition;
            Name = name;
            MemberType = memberType;
            Access = access;
            IsStatic = isStatic;
            Target = target;
            Kind = KindOf(memberType);
        }

        /// <summary>The entry kind of a member of the given reflection kind.</summary>
        public static MemberEntryKind KindOf(System.Reflection.MemberTypes memberType)
        {
            switch (memberType)
            {
                case System.Reflection.MemberTypes.Method: return MemberEntryKind.Method;
                case System.Reflection.MemberTypes.Constructor: return MemberEntryKind.Constructor;
                case System.Reflection.MemberTypes.Field: return MemberEntryKind.Field;
                case System.Reflection.MemberTypes.Property: return MemberEntryKind.Property;
                case System.Reflection.MemberTypes.Event: return MemberEntryKind.Event;
                default: return MemberEntryKind.None;
            }
        }

        public string Name;
        public System.Reflection.MemberTypes MemberType;
        public AccessLevel Access;
        public bool IsStatic;
        public object Target;
        public MemberEntryKind Kind;

        /// <summary>The same as Target.</summary>
        public object Symbol { get { return Target; } set { Target = value; } }

        /// <summary>The same as Target.</summary>
        public object Entity { get { return Target; } }

        /// <summary>The access the member is declared with (the same as Access).</summary>
        public AccessLevel Visibility { get { return Access; } }
    }
}
