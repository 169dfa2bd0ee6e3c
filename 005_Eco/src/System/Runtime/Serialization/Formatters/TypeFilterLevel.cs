/*
 * Declares two filter levels, Full as 0 and Low as 1, so default(TypeFilterLevel) is Full.
 */
using System.Runtime.Serialization.Formatters;

namespace System.Runtime.Serialization.Formatters
{
    public enum TypeFilterLevel
    {
        Full,
        Low,
    }
}
