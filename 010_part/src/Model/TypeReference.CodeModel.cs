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
            GetMethods(TypeFindMethodsMask.Statics, name, list);
        }

        /// <summary>Adds this type's constructors.</summary>
        public virtual void GetConstructors(AccessLevel access, MethodList list)
        {
            GetConstructors(TypeFindMethodsMask.All, list);
        }

        /// <summary>Adds the read methods of the instance properties called name of this type and its parents.</summary>
        public virtual void GetProperties(AccessLevel access, string name, bool exactName, MethodList list)
        {
            AddPropertyReaders(false, name, list);
        }

        /// <summary>Adds the read methods of the static properties called name of this type and its parents.</summary>
        public virtual void GetStaticProperties(AccessLevel access, string name, bool exactName, MethodList list)
        {
            AddPropertyReaders(true, name, list);
        }

        private void AddPropertyReaders(bool isStatic, string name, MethodList list)
        {
            for (TypeReference type = this; type != null; type = type.ParentType)
                foreach (MemberDefinition member in type.members)
                {
                    IMemberRef property = member as IMemberRef;
                    if (property == null || property.Kind != MemberKind.Property || property.IsStatic != isStatic
                        || !string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase))
                        continue;
                    MethodSymbol reader = property is IProperty ? ((IProperty)property).ReadMethod : null;
                    if (reader != null && !list.ContainsSignature(reader)) list.Add(reader);
                }
        }
    }
}
