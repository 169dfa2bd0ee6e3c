/*
 * Holds one System.Type given at construction and exposed read-only through Type. It is allowed
 * once per class and is inherited by derived classes.
 */
namespace BranoMex.Prirara.Cirrus
{
    using System;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class RequiresBaseClassAttribute : Attribute
    {
        private readonly System.Type p_Type;
        public RequiresBaseClassAttribute(System.Type aType) => p_Type = aType;
        public System.Type Type =>
            p_Type;
    }
}
