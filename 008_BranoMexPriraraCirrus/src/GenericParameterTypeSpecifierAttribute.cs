/*
 * Holds a number (No) and a Boolean flag (Method) set at construction and exposed read-only. It
 * may be placed at most once on a class, and derived classes do not inherit it.
 */
namespace BranoMex.Prirara.Cirrus
{
    using System;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class GenericParameterTypeSpecifierAttribute : Attribute
    {
        private System.Int32 fNo;
        private Boolean fMethod;

        public GenericParameterTypeSpecifierAttribute(Boolean method, System.Int32 no)
        {
            fMethod = method;
            fNo = no;
        }

        public System.Int32 No
        {
            get
            {
                return fNo;
            }
        }

        public System.Boolean Method
        {
            get
            {
                return fMethod;
            }
        }
    }
}
