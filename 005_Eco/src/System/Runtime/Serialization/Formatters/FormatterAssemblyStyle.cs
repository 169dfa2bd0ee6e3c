/*
 * Declares two assembly-style values, Full as 0 and Simple as 1, so Full is the default.
 */
namespace System.Runtime.Serialization.Formatters
{
    public enum FormatterAssemblyStyle
    {
        Full,
        Simple
    }
}
