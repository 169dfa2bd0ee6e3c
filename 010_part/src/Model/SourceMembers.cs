namespace CoreModel
{
    /// <summary>How a method declared in source is bound: plain, virtual, abstract, override or runtime-implemented.</summary>
    public enum MethodFlags
    {
        None,
        Virtual,
        Abstract,
        Override,
        RuntimeImplemented,
    }

    /// <summary>Which accessor of a property or event a method is (None for a plain method).</summary>
    public enum AccessorKind
    {
        None,
        Method,
        PropertyRead,
        PropertyWrite,
        EventAdd,
        EventRemove,
    }

    /// <summary>A member of a type declared in source (a property or an event); Owner is the declaring class.</summary>
    public abstract partial class IMemberRef : MemberDefinition, CodeModel.IAccessibleMember, SymbolOwner
    {
        MemberKind SymbolOwner.Accessibility { get { return Kind; } }

        protected IMemberRef(ClassSymbol owner)
        {
            base.DeclaringType = owner;
        }

        public new ClassSymbol DeclaringType { get { return (ClassSymbol)base.DeclaringType; } }
        public abstract MemberKind Kind { get; }
        public abstract TypeReference ReturnType { get; }
        public string Title { get { return Name; } }
        public string QualifiedName { get { return DeclaringType == null ? Name : DeclaringType.FullName + "." + Name; } }
        public bool IsExternal { get { return false; } }
        System.ObsoleteAttribute CodeModel.IAccessibleMember.ObsoleteInfo { get { return null; } }
        public AccessLevel Access { get; set; }
        bool CodeModel.IAccessibleMember.IsAccessible { get { return true; } }
    }

    /// <summary>A member of a type, as the source model lists it.</summary>
    public interface ITypeMember
    {
    }

    /// <summary>A member that takes parameters (a method or an indexed property).</summary>
    public interface IParameterizedMember
    {
        int ParameterCount { get; }
        ParameterSymbol GetParameter(int index);

        /// <summary>The result (its Type: null for none), as a method's Result holds it.</summary>
        ParameterSymbol Result { get; }
    }

    /// <summary>
    /// Which accessor an override property added when the inherited property has no match for it
    /// (MemberResolver: the first such accessor records its side; a second one is an error).
    /// </summary>
    public enum IMethodSignature
    {
        None,
        Read,
        Write,
    }

    /// <summary>A parameter, or a parameter list, with the type it declares (a list's result type).</summary>
    public interface IParameterInfo
    {
        TypeReference Declaration { get; }
    }

    /// <summary>A property as the model reads it: its read method and the accessor it implements.</summary>
    public interface IProperty : ITypeMember
    {
        MethodSymbol ReadMethod { get; }
        MethodSymbol ImplementedAccessor { get; }
    }

    /// <summary>An event as the model reads it: its get, add and set methods.</summary>
    public interface IEvent : ITypeMember
    {
        MethodSymbol GetMethod { get; }
        MethodSymbol AddMethod { get; }
        MethodSymbol SetMethod { get; }
    }
}
