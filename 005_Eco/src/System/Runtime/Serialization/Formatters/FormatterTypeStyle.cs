/*
 * Declares three type-style values numbered 0 to 2 in order, so TypesWhenNeeded is the default.
 */
namespace System.Runtime.Serialization.Formatters
{
    public enum FormatterTypeStyle
    {
        TypesWhenNeeded,
        TypesAlways,
        XsdString
    }
}
