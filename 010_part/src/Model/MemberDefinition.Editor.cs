namespace ڄ
{
    // The names 012's code model elements read a member by (IOwnedElement.Owner, IBlockElement.ReturnType).
    public abstract partial class MemberDefinition
    {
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
}
