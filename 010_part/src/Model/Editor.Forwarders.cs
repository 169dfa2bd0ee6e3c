namespace CoreModel
{
    // The names the Visual Studio integration's buffer editor (012's BufferUtil: quick info, member
    // headers) reads the compiler's members by.
    public abstract partial class MemberDefinition
    {
        /// <summary>The member's own type: a field's type, a method's result type, a property's or an event's type (ReturnType); null for a procedure.</summary>
        public TypeReference MemberType
        {
            get
            {
                FieldSymbol fieldSymbol = this as FieldSymbol;
                if (fieldSymbol != null)
                    return fieldSymbol.FieldType;
                MethodSymbol method = this as MethodSymbol;
                if (method != null)
                    return method.Result == null ? null : method.Result.Type;
                IMemberRef member = this as IMemberRef;
                return member == null ? null : member.ReturnType;
            }
        }
    }
}

/// <summary>The buffer editor's names for a member's result, a symbol's key and a node's declaring type (it reads them without importing CoreModel).</summary>
public static class EditorMemberNames
{
    extension(CoreModel.IParameterizedMember member)
    {
        /// <summary>The member's result (Result; its Type is null for a procedure).</summary>
        public CoreModel.ParameterSymbol ReturnValue
        {
            get { return member.Result; }
        }
    }

    extension(CoreModel.Symbol symbol)
    {
        /// <summary>The name as the lookups key it (upper case: an accessor's is "GET_" or "SET_" and the property's name).</summary>
        public string RawName
        {
            get { return CoreModel.Helpers.ToUpperFast(symbol.Name); }
        }
    }

    extension(CoreModel.ICodeNode node)
    {
        /// <summary>The type that declares the node when it is a member (a parameter's owning method); null otherwise.</summary>
        public CoreModel.TypeReference DeclaringType
        {
            get
            {
                CoreModel.MemberDefinition member = node as CoreModel.MemberDefinition;
                return member == null ? null : member.DeclaringType;
            }
        }
    }
}
