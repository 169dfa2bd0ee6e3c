namespace CoreModel
{
    public partial class MethodSymbol
    {
        /// <summary>
        /// Whether the method is declared in a type that has method scope (GenericParam: a method's
        /// generic parameter has method scope when its method does).
        /// </summary>
        public virtual bool HasMethodScope { get { return DeclaringType != null && DeclaringType.HasMethodScope; } }
    }
}
