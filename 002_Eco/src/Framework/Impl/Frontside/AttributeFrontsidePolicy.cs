/*
 * Applies and reads attribute values for objects in the cache, checking a new value before it is
 * written and marking the member modified afterwards.
 */
using System;
using Eco.Support;
using Eco.Cache;
using Eco.ObjectRepresentation;
using Eco.UmlRt;

namespace Eco.Framework.Impl.Frontside
{
    public sealed class AttributeFrontsidePolicy : MemberFrontsidePolicy
    {
        #region Private fields
        private readonly UmlRt.IAttribute m_Attribute;
        #endregion

        #region Contructor(s)
        public AttributeFrontsidePolicy(UmlRt.IAttribute feature, ClassFrontsidePolicy owner)
            : base(feature, owner)
        {   
            m_Attribute = feature;
        }
        #endregion

        #region Private and protected methods

        public override UmlRt.IStructuralFeature Feature
        {
            get
            {
                return m_Attribute;
            }
        }

        /// <summary>
        /// A value equal to the current one returns at once, before any check, so setting the same
        /// value again never throws. Byte and char arrays are compared through
        /// EcoSupport.ByteArraysAreEqual, and everything else through Object.Equals.
        /// </summary>
        public override void ApplyMemberValue(Locator locator, object value, bool callerStateMachine)
        {
            bool junk;
            ICache cache = GetCache();
            EnsureContentsCurrent(locator);
            object oldVal = cache.GetCurrentValue(locator, m_Attribute);
            if (value is byte[])
                junk= EcoSupport.ByteArraysAreEqual(value, oldVal);
            else if (value is char[])
                junk = EcoSupport.ByteArraysAreEqual(value, oldVal);
            else
                junk = Object.Equals(value, oldVal);
            if (junk)
            {
                return;
            }

            if (value == null && !m_Attribute.AllowNull)
                throw new ArgumentNullException("value", String.Format("Attribute {0}.{1} does not allow NULL values", Owner.UmlClass.Name, Feature.Name));

            // The length limit applies only when enforcement is on and the attribute's Length is
            // positive; with Length 10, an 11-character string throws.
            if (value is string)
                if (Owner.Owner.EnforceStringLength && m_Attribute.Length > 0)
                    if ( ((string)value).Length > m_Attribute.Length)
                        throw new ArgumentException("String length exceeds maximum value");

            if (m_Attribute.IsStateAttribute && !callerStateMachine)
                throw new InvalidOperationException("Cannot set State attribute directly");
            if (GetIsReadOnly(locator))
                ThrowException("ApplyMemberValue");
            
            // All checks run before the write, so a rejected value leaves the cache unchanged;
            // EndModify then moves the member to Modified.
            cache.SetCurrentValue(locator, m_Attribute, value);
            EndModify(locator);
        }


        public override object RetrieveMemberValue(DefaultFrontsideLocator locator)
        {
            // Loads the member first if it is Invalid.
            EnsureContentsCurrent(locator);
            return GetCache().GetCurrentValue(locator, Feature);
        }

        public override ObjectRepresentation.IProperty GetPropertyAdapter(DefaultFrontsideLocator locator)
        {
            return new AttributePropertyAdapter(locator, this);
        }
        #endregion
    }
}
