/*
 * Holds a System.Type given at construction and exposed read-only through Type. A class may carry
 * several, and derived classes inherit them.
 */
namespace BranoMex.Prirara.Cirrus
{
    using System;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class InjectInterfaceAttribute : Attribute
    {
        private readonly System.Type p_Type;
        public InjectInterfaceAttribute(System.Type aType) => p_Type = aType;
        public System.Type Type =>
            p_Type;
    }
}
