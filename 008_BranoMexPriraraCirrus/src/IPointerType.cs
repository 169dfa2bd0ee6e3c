namespace BranoMex.Prirara.Cirrus
{
    /// <summary>
    /// Represents a byte*.
    /// Use <see cref="IServices.CreatePointer(IType)"/> to create instances of this type.
    /// </summary>
    public interface IPointerType : IType
    {
        /// <summary>
        /// Returns the subtype of the pointer.
        /// </summary>
        IType SubType { get; }
    }
}
