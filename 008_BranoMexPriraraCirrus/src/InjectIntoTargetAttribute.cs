/*
 * Parameterless marker for a method, property, field or event. It may appear once per member and
 * is inherited by overriding members.
 */
namespace BranoMex.Prirara.Cirrus
{
    using System;

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event, AllowMultiple = false, Inherited = true)]
    public sealed class InjectIntoTargetAttribute : Attribute
    {
        public InjectIntoTargetAttribute()
        {
        }
    }
}
