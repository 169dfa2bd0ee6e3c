namespace ڄ
{
    using System;

    // The lookups the IDE code model (009) makes on a type: they take the access of the caller,
    // as its overrides (GlobalType, NetMetaClassTypeDeclaration) declare them. The model keeps no
    // access level on members, so every member counts for any access asked for.
    /// <summary>
    /// What the code model's symbol lookups give (GetSymbolAt): a type or a member of one, read by
    /// its name.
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
        /// <summary>Adds the instance and static methods called name (upper-case) of this type and its parents.</summary>
        public virtual void GetMethods(AccessLevel access, string name, MethodList list)
        {
            GetMethods(TypeFindMethodsMask.All, name, list);
        }

        /// <summary>Adds the static methods called name (upper-case) of this type and its parents.</summary>
        public virtual void GetStaticMethods(AccessLevel access, string name, MethodList list)
        {
            GetStaticMethods(TypeFindMethodsMask.All, name, list);
        }

        /// <summary>Adds this type's constructors.</summary>
        public virtual void GetConstructors(AccessLevel access, MethodList list)
        {
            GetConstructors(TypeFindMethodsMask.All, list);
        }
    }
}
