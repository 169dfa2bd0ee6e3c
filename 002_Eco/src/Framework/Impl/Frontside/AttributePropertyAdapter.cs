/*
 * Presents one attribute value of one object as a primitive element. Reads go through the base
 * GetAsObject after the active auto-subscriber, if any, is registered on the member. Writes pass
 * through the AsObject setter here, which converts a value of the wrong runtime type through the
 * type system before handing it to the base setter. The base setter does the read-only check and
 * stores the value. The collection and list views wrap the single value in a one-element ordered
 * set or list, and CloneValue copies it into a constant or a new variable.
 */
using System;
using System.Collections.Generic;
using Eco.Cache;
using Eco.UmlRt;
using Eco.ObjectRepresentation;

namespace Eco.Framework.Impl.Frontside
{
    using BORepresentationConst.Units;

    public class AttributePropertyAdapter : MemberPropertyAdapter, IPrimitive
    {

        public AttributePropertyAdapter(Locator locator, MemberFrontsidePolicy memberPolicy)
            : base(locator, memberPolicy)
        { }

        public IDataType UmlDataType { get { return (IDataType)MemberPolicy.Feature.Type_; } }

        /// <summary>
        /// A null value hashes to 0, and other values use their own hash. This matches IsEqual,
        /// which compares with Object.Equals, so equal values give equal hashes.
        /// </summary>
        public override int GetIsEqualHashCode()
        {
            AutoSubscribe();
            object value = GetAsObject();

            if (value == null)
                return 0;

            return value.GetHashCode();
        }

        public override ContentType ContentType
        {
            get { return ContentType.Primitive; }
        }

        public override IElementCollection GetAsCollection()
        {
            AutoSubscribe();
            // A one-element array, so the collection view is always an ordered set holding exactly
            // this value.
            object[] value = { GetAsObject() };
            return (IElementCollection)FrontsidePolicy.VariableFactory.CreateConstant(UmlType.CollectionType.CollectionKinds.OrderedSetType, value);
        }

        public override System.Collections.Generic.IList<T> GetAsIList<T>()
        {
            AutoSubscribe();
            List<T> list = new List<T>();
            // The cast throws if the stored value is not a T; for example, an int attribute read
            // as GetAsIList<string>() fails.
            list.Add((T)GetAsObject());
            return list;
        }

        public override bool IsEqual(IElement element)
        {
            AutoSubscribe();
            // A null element is compared as a null value, so an attribute holding null is equal to
            // a null element.
            object otherValue = null;
            if (element != null)
                otherValue = element.AsObject;

            return System.Object.Equals(GetAsObject(), otherValue);
        }

        public override void Assign(IElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            // Assigning through AsObject rather than the base keeps the type conversion below and
            // the base read-only check in force.
            AsObject = element.AsObject;
        }

        /// <summary>
        /// Always throws InvalidOperationException. It calls value.GetType(), so callers pass it
        /// only non-null values; the setter below invokes it only inside its value != null branch.
        /// </summary>
        public void AsObjectConvertError(object value)
        {
            throw new System.InvalidOperationException(
                string.Format(System.Globalization.CultureInfo.CurrentCulture, BORepresentationConst.sIncompatibleTypesInSetAsObject,
                    MemberPolicy.Feature.Owner.Name, MemberPolicy.Feature.Name, value.GetType().ToString(), value.ToString(), MemberPolicy.Feature.Type_.ObjectType.ToString()));
        }

        public override object AsObject
        {
            set
            {
                // Only an exact type match skips conversion, so a value of a subclass of the
                // declared type still goes through the classifier lookup. Null skips the block and
                // reaches the base setter unchanged.
                if ((value != null) && (value.GetType() != MemberPolicy.Feature.Type_.ObjectType))
                {
                    IClassifier typeOfValue = MemberPolicy.Owner.Owner.TypeSystem.GetClassifierByType(value.GetType());
                    if (typeOfValue is IPrimitiveType)
                    {
                        try
                        {
                            // If the conversion throws any exception, the catch turns it into
                            // InvalidOperationException with the sIncompatibleTypesInSetAsObject
                            // text; the original exception is not kept.
                            value = (typeOfValue as IPrimitiveType).AssignConvertAsObject(value, MemberPolicy.Feature.Type_);
                        }
                        catch (Exception) { AsObjectConvertError(value); }
                    }
                    else
                    {
                        // A value whose classifier is not a primitive type, such as a modelled
                        // class, cannot be converted and is rejected.
                        AsObjectConvertError(value);
                    }
                }
                base.AsObject = value;
            }
        }

        public override IElement CloneValue(bool readOnly)
        {
            AutoSubscribe();
            // readOnly gives an immutable constant snapshot of the current value. Otherwise a new
            // variable of the attribute's data type is created and seeded with that value.
            if (readOnly)
                return FrontsidePolicy.VariableFactory.CreateConstant(UmlDataType, GetAsObject());
            else
            {
                IElement variable = FrontsidePolicy.VariableFactory.CreateVariable(UmlDataType as IClassifier);
                variable.AsObject = GetAsObject();
                return variable;
            }
        }
    }
}
