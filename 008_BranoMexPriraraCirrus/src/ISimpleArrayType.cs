namespace BranoMex.Prirara.Cirrus
{
    /// <summary>
    /// Single-dimension array of SubType, as made by IServices.CreateArray(IType).
    /// </summary>
    public interface ISimpleArrayType : IArrayType
    {
    }
}
