using System;
using System.Collections.Generic;
using Eco.Cache;
using Eco.Handles;
using Eco.UmlRt;

namespace Eco.Framework.Impl.Frontside
{
    /// <summary>
    /// Instances of this class are used when navigating to inner (or will be other) MultAssociationEndFrontsidePolicy.
    /// If navigating to an inner class, there will apprear to be a direct many-to-many association, but instead
    /// of the usual edit operations such as Add and Remove, the user will be given access to a link class that instances
    /// can then be added to. The associated instances will then be computed from the links in this link class.
    /// </summary>
    public sealed class ToInnerMultiFrontsidePolicy : MultAssociationEndFrontsidePolicy
    {
        public ToInnerMultiFrontsidePolicy(IAssociationEnd assocEnd, ClassFrontsidePolicy owner) : base(assocEnd, owner)
        {

        }

        #region IFrontsidePolicy Members

        public override int Add(Locator locator, object value)
        {
            throw new InvalidOperationException("List of link objects is read-only");
        }

        public override void Clear(Locator locator)
        {
            throw new InvalidOperationException("List of link objects is read-only");
        }

        public override void Insert(Locator locator, int index, object value)
        {
            throw new InvalidOperationException("List of link objects is read-only");
        }

        public override void Remove(Locator locator, object value)
        {
            throw new InvalidOperationException("List of link objects is read-only");
        }

        public override void RemoveAt(Locator locator, int index)
        {
            throw new InvalidOperationException("List of link objects is read-only");
        }

        public override void SetItem(Locator locator, int index, object value)
        {
            throw new InvalidOperationException("List of link objects is read-only");
        }

        #endregion
    }
}
