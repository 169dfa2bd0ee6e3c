/*
 * Presents a single-valued association end as one object reference that exposes the target's
 * members through IObjectReference. ReferredLocator turns the raw value from GetAsObject into a
 * DefaultFrontsideLocator. Most members then forward to that locator, or return a fixed fallback
 * when it is null: an empty collection, a count of 0, NullType, false, an empty string or a typed
 * null reference. Writes go through AsObject.
 */
using System;
using System.Collections.Generic;
using Eco.Cache;
using Eco.ObjectRepresentation;
using Eco.UmlRt;
using Eco.Services;

namespace Eco.Framework.Impl.Frontside
{
    public class ObjectReferencePropertyAdapter: MemberPropertyAdapter, IObjectReference
	{
        public ObjectReferencePropertyAdapter(Locator Locator, MemberFrontsidePolicy MemberPolicy):base(Locator, MemberPolicy)
        {
        }

        #region IEcoObject Members

        public IPropertyCollection Properties
        {
            get 
            {
                AutoSubscribe();
                // A null target has no properties to expose, so InvalidOperationException is
                // raised instead of returning null.
                DefaultFrontsideLocator locator = ReferredLocator();
                if (locator == null) {
                	throw new InvalidOperationException("The referenced object is null");
                }
                return locator;
            }
        }

        #endregion

        #region IElement Members

        public override int GetIsEqualHashCode()
        {
            AutoSubscribe();
            DefaultFrontsideLocator locator = ReferredLocator();
            // A null reference hashes to 0; otherwise the locator's own hash code is used.
            if (locator == null)
                return 0;
            else
                return locator.GetHashCode();
        }

        public override ContentType ContentType
        {
            get { return ContentType.Object; }
        }

        public override IElementCollection GetAsCollection()
        {
            AutoSubscribe();
            IObjectInstance locator = ReferredLocator();
            if (locator != null) {
                return locator.GetAsCollection();
            }
            else {
                // A null target gives an empty constant of the end type's ordered-set kind, so
                // callers still receive a collection.
                return (IElementCollection)
                    FrontsidePolicy.VariableFactory.CreateConstant(
                       MemberPolicy.Feature.Type_.CollectionType.CollectionKinds.OrderedSetType, new object[] { });
            }
        }

        /// <summary>
        /// The list holds the raw referred value as its only item, or is empty when the reference
        /// is null. This path does not call AutoSubscribe.
        /// </summary>
        public override IList<T> GetAsIList<T> ()
        {
            object referred = GetAsObject();
            List<T> result = new List<T>();
            if (referred != null)
                result.Add((T) referred);
            return result;
        }

        /// <summary>
        /// With no target, this reference equals another object element only when that element's
        /// count is 0, such as another empty reference.
        /// </summary>
        public override bool IsEqual(IElement Element)
        {
            AutoSubscribe();
            DefaultFrontsideLocator locator = ReferredLocator();
            if (locator != null)
                return locator.IsEqual(Element);
            else if (Element is IObject)
                return ((IObjectContainer) Element).Count == 0;
            else
                return false;
        }

        /// <summary>
        /// A null element clears the reference.
        /// </summary>
        public override void Assign(IElement element)
        {
            AsObject = (element != null) ? element.AsObject : null;
        }

        public override IElement CloneValue(bool readOnly)
        {
            AutoSubscribe();
            IElement referredLocator = ReferredLocator();
            // A null target is replaced by a constant of UmlClass holding null, and UmlClass is
            // NullType in that case.
            if (referredLocator == null)
                referredLocator = FrontsidePolicy.VariableFactory.CreateConstant(UmlClass, null);
            // A read-only clone is the target locator itself; otherwise a new variable of UmlClass
            // receives the target's value.
            if (readOnly)
                return referredLocator;
            else
            {
                IElement result = FrontsidePolicy.VariableFactory.CreateVariable(UmlClass);
                result.AsObject = referredLocator.AsObject;
                return result;
            }
        }

        public int Count
        {
            get
            {
                AutoSubscribe();
                if (ReferredLocator() == null) return 0;
                return 1;
            }
        }

        public void Clear()
        {
            AsObject = null;
        }

        /// <summary>
        /// The type of the target object, or the predefined NullType when nothing is referred to.
        /// </summary>
        public IClass UmlClass
        {
            get
            {
                DefaultFrontsideLocator locator = ReferredLocator();
                if (ReferredLocator() == null)
                    return FrontsidePolicy.TypeSystem.PredefinedTypes.NullType;
                else
                    return locator.UmlClass;
            }
        }

        public override IClassifier UmlType
        {
            get { return UmlClass; }
        }

        #endregion

        #region IObject Members

        /// <summary>
        /// There is nothing to fetch when the reference is null.
        /// </summary>
        public void EnsureFetched()
        {
            DefaultFrontsideLocator referredLocator = ReferredLocator();
            if (referredLocator != null)
                referredLocator.EnsureFetched();
        }

        public bool Deleted
        {
            get 
            {
                AutoSubscribe();
                DefaultFrontsideLocator locator = ReferredLocator();
                if (locator == null)
                    return false;
                else
                    return locator.Deleted;
            }
        }

        #endregion

		/// <summary>
		/// This member and those after it forward to the target, and fall back to null, an empty
		/// string, false or doing nothing when there is no target.
		/// </summary>
		public INonDeletableReason NonDeletableReason
		{
			get 
			{
				AutoSubscribe();
				DefaultFrontsideLocator loc = ReferredLocator();
				return (loc != null)
					? loc.NonDeletableReason
					: null;
			}
		}

		public string DefaultStringRepresentation
		{
			get
			{
				AutoSubscribe();
				DefaultFrontsideLocator loc = ReferredLocator();
				return (loc != null)
					? loc.DefaultStringRepresentation
					: "";
			}
		}

		public bool IsDeletable
		{
			get
			{
				AutoSubscribe();
				DefaultFrontsideLocator loc = ReferredLocator();
				return (loc != null)
					? loc.IsDeletable
					: false;
			}
		}

		public void Delete()
		{
			DefaultFrontsideLocator loc = ReferredLocator();
			if (loc != null)
				loc.Delete();
		}
        #region IObjectReference Members
        private DefaultFrontsideLocator ReferredLocator()
        {
            return FrontsideUtils.GetLocatorFromFrontendObject(GetAsObject());
        }

        /// <summary>
        /// With no target, a typed null reference of UmlClass is returned instead of null.
        /// </summary>
        public IObjectInstance ObjectInstance
        {
            get
            {
                AutoSubscribe();
                DefaultFrontsideLocator referredLocator = ReferredLocator();
                if (referredLocator != null)
                    return referredLocator;
                else
                    return FrontsidePolicy.VariableFactory.CreateTypedNullReference(UmlClass);
            }
            set
            {
                AsObject = value.AsObject;
            }
        }

		public IObjectList GetAsList() 
        {
            return (IObjectList) GetAsCollection();
		}

        /// <summary>
        /// The explicit interface returns what ObjectInstance returns, including the typed null
        /// reference.
        /// </summary>
        IObjectInstance IEcoObject.AsIObject()
        {
            return ObjectInstance;
        }

        #endregion
	}
}
