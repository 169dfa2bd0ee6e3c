/*
 * A simple type that can convert its values to other classifiers. AssignConvertAsObject picks a
 * conversion in a fixed order, and converters registered through AddAssignConversion are consulted
 * only after the inherited type converter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Eco.Support;

namespace Eco.UmlRt.Impl
{
	public class PrimitiveType : SimpleType, IEcoPrimitiveType
	{
		#region Constructors and initializers

		public PrimitiveType(String name, Type objecctType, IEcoTypeSystem typeSystemem, object defaultContent)
			: base(name, objecctType, typeSystemem, defaultContent)
        {
        }
		
        #endregion

        /// <summary>
        /// Registering again for the same target classifier replaces the earlier converter.
        /// </summary>
        public void AddAssignConversion(IClassifier ToType, ITypeConverter Converter)
        {
            m_AssignConverters[ToType] = Converter;
        }

        #region Converter stuff

        /// <summary>
        /// Returns null when no converter is registered for the classifier.
        /// </summary>
        protected ITypeConverter GetAssignConverter(IClassifier toType)
        {
            ITypeConverter convert;
            m_AssignConverters.TryGetValue(toType, out convert);
            return convert;
        }

		public object AssignConvertAsObject(object value, IClassifier toType)
		{
            if (toType == null)
                throw new ArgumentNullException("toType");

            if (value == null)
                return null;
			// Deal with nullable issues
			if (TypeSupport.IsNullable(toType.ObjectType))
				toType = TypeSystem.GetClassifierByType(TypeSupport.GetNullableParameterType(toType.ObjectType));

            // A nullable target has been unwrapped above, so assigning to Nullable<T>, where T is
            // this type, returns the value unchanged.
            if (toType.IsSame(this))
                return value;

            ITypeConverter converter = GetTypeConverter(toType);
            if (converter == null)
                converter = GetAssignConverter(toType);
            if (converter != null)
                return converter.Convert(value);
            // Reached only when neither converter exists: an int or long bound for an enum throws
            // ArgumentOutOfRangeException instead of reaching ChangeType.
            if (toType.ObjectType.IsEnum && (value is int || value is long))
            {
                throw new ArgumentOutOfRangeException("value", String.Format("Can't convert \"{0}\" to an enum of type {1}", value, toType.ObjectType.ToString()));
            }
            // Everything else goes through Convert.ChangeType with the current culture. For
            // example, an int 5 assigned to a classifier whose ObjectType is long becomes 5L, and
            // values that cannot be converted throw from ChangeType.
            return System.Convert.ChangeType(value, toType.ObjectType, System.Globalization.CultureInfo.CurrentCulture);
        }

		#endregion
        
        #region IEcoPrimitiveType Members

		public IEcoPrimitiveType EcoPrimitiveType
		{
			get { return this; }
		}

		#endregion

        #region IClassifier Members

        public override ClassifierType ClassifierType
        {
            get { return ClassifierType.Primitive; }
        }

        #endregion

        /// <summary>
        /// GetAssignConverter looks up through this comparer, so any classifier it treats as equal
        /// finds the same converter.
        /// </summary>
        private readonly Dictionary<IClassifier, ITypeConverter> m_AssignConverters = new Dictionary<IClassifier, ITypeConverter>(ModelElementSameHash.ClasssifierEqualityComparer);
    }
}
