/*
 * A source span: a file name with start and end rows and columns.
 */
namespace BranoMex.Prirara.Cirrus
{
    public interface IPosition
    {
        int EndCol { get; }
        int EndRow { get; }
        string File { get; }
        int StartCol { get; }
        int StartRow { get; }
    }
}
