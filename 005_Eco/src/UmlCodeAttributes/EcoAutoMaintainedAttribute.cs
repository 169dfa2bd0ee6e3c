/*
 * Data-free marker attribute allowed on any target, once per target by default.
 */
using System;

namespace Eco.UmlCodeAttributes
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class EcoAutoMaintainedAttribute : Attribute
    {
        public EcoAutoMaintainedAttribute() : base()
        {
        }
    }
}
