/*
 * A type paired with a modifier type, built through IServices.CreateModifiedType.
 */
namespace BranoMex.Prirara.Cirrus
{
    public interface IModifiedType : IType
    {
        IType ModifiedType { get; }
        IType ModifierType { get; }
    }
}
