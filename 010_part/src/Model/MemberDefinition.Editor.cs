namespace CoreModel
{
    // The names 012's code model elements read a member by (IOwnedElement.Owner, INamedElement.ShortName,
    // IBlockElement.ReturnType).
    public abstract partial class MemberDefinition
    {
        /// <summary>The member's name (Name), as the code model's method element shows it.</summary>
        public string ShortName
        {
            get { return Name; }
        }

        /// <summary>The type that declares the member (DeclaringType).</summary>
        public TypeReference Owner
        {
            get { return DeclaringType; }
        }
    }

    public partial class MethodSymbol
    {
        /// <summary>The method's result (Result; its Type is the return type).</summary>
        public ParameterSymbol ReturnType
        {
            get { return Result; }
        }
    }

    public partial class ParameterSymbol
    {
        /// <summary>The parameter's type (Type), as 012's editor writes parameter lists from it.</summary>
        public TypeReference DataType
        {
            get { return Type; }
        }
    }
}

namespace CoreModel
{
    // The names 012's code model reads a type's member entry by.
    public partial struct MemberEntry
    {
        /// <summary>Whether the member belongs to instances (not IsStatic).</summary>
        public bool IsInstance
        {
            get { return !IsStatic; }
        }

        /// <summary>The member the entry stands for (Target).</summary>
        public object OriginalItem
        {
            get { return Target; }
        }
    }
}
