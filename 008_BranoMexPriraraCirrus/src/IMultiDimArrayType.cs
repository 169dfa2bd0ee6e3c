/*
 * An array with DimCount dimensions, where GetLow and GetHigh give each dimension's bounds by
 * index.
 */
namespace BranoMex.Prirara.Cirrus
{
    public interface IMultiDimArrayType : IArrayType, IType
    {
        int GetHigh(int dim);
        int GetLow(int dim);

        int DimCount { get; }
        int HighCount { get; }
    }
}
