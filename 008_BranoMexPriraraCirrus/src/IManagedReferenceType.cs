namespace BranoMex.Prirara.Cirrus
{
    /// <summary>
    /// Represents a managed reference to a type.
    /// Use <see cref="IServices.CreateReference(IType)"/> to create instances of this type.
    /// </summary>
    public interface IManagedReferenceType : IType
    {
        /// <summary>
        /// Returns the subtype of the reference.
        /// </summary>
        IType SubType { get; }
    }
}
