/*
 * Wraps one aspect object and caches the optional filter and auto-gen decorator casts that Runner
 * queries. The auto-gen decorator is kept in two slots, one for the interface pass and one for the
 * implementation pass. Each getter hands out its slot once and then clears it, so each pass runs
 * the auto-gen hook at most once per reference, however many members it visits.
 */
namespace BranoMex.Prirara.Cirrus.Implementation
{
    using System;

    using BranoMex.Prirara.Cirrus;

    /// <summary>
    /// Deriving from MarshalByRefObject lets a caller in another application domain hold this
    /// object by proxy instead of by copy.
    /// </summary>
    public class AttributeReference : MarshalByRefObject
    {
        #region Internals
        private IBaseAspect fAttribute;
        private IAspectFilter fFilter;
        private IAutoGenMethodImplementationDecorator fAutoGenIntf;
        private IAutoGenMethodImplementationDecorator fAutoGenImpl;
        #endregion

        #region Construction
        public AttributeReference(IBaseAspect anAtt)
        {
            fAttribute = anAtt;
            fAutoGenIntf = anAtt as IAutoGenMethodImplementationDecorator;
            // Both slots start with the same object. Taking one in a pass leaves the other pass's
            // copy untouched.
            fAutoGenImpl = fAutoGenIntf;
            fFilter = anAtt as IAspectFilter;
        }

        #endregion

        #region Public

        public IAutoGenMethodImplementationDecorator GetAutoGenIntf()
        {
            IAutoGenMethodImplementationDecorator r = fAutoGenIntf;
            // Clearing the slot makes every later call return null. For example, the first
            // ProcessInterface call gets the decorator and the second gets null.
            fAutoGenIntf = null;
            return r;
        }

        public IAutoGenMethodImplementationDecorator GetAutoGenImpl()
        {
            IAutoGenMethodImplementationDecorator r = fAutoGenImpl;
            fAutoGenImpl = null;
            return r;
        }

        #endregion

        #region Internals
        internal IBaseAspect Attribute
        {
            get
            {
                return fAttribute;
            }
        }

        internal IAspectFilter Filter
        {
            get
            {
                return fFilter;
            }
        }

        #endregion
    }
}
