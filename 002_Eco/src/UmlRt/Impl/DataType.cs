/*
 * Implements simple, non-class model types backed by a CLR type. They turn strings into boxed
 * values, check conformance, and convert values through registered converters or
 * Convert.ChangeType. Nullable object types are mapped to the classifier of their parameter type
 * through the type system before conversion. Enumeration types add a literal list built by probing
 * enum values from zero upward. OCL expression and activity holders carry a body text with the
 * language fixed to "OCL".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

using Eco.Interfaces;
using Eco.Support;

namespace Eco.UmlRt.Impl
{
	public abstract class SimpleType : SimpleUmlRtElementWithSystem, IEcoSimpleType
    {
		/// <summary>
		/// Converters keyed by target classifier, compared with ModelElementSameHash's equality
		/// comparer; AddConversion overwrites any converter already registered for the same target.
		/// </summary>
		readonly Dictionary<IClassifier, ITypeConverter> m_TypeConverters = new Dictionary<IClassifier, ITypeConverter>(ModelElementSameHash.ClasssifierEqualityComparer );
		readonly ICollectionType m_CollectionTypeInfo;
		readonly Object m_DefaultContent;
		readonly Type m_ObjectType;

		public SimpleType( String name, Type objectType, IEcoTypeSystem typeSystem, Object defaultContent )
			: base( name, typeSystem ) {
			// A default content is required unless the object type passes IsNullable, because
			// empty strings parse to this default.
			if( defaultContent == null && !objectType.IsNullable() )
				throw new ArgumentNullException( "defaultContent" );

			m_ObjectType = objectType;
			// Each simple type owns one collection type built over itself, exposed through
			// CollectionType.
			m_CollectionTypeInfo = new CollectionTypeImpl( this, typeSystem );
			m_DefaultContent = defaultContent;
		}

        #region IDataType Members

        public void AddConversion( IClassifier toType, ITypeConverter converter )
        {
            m_TypeConverters[toType] = converter;
        }

        /// <summary>
        /// Steps in order: a null or empty string gives the default content. "&lt;NOW&gt;" (any
        /// case) on a DateTime type gives the current local time. Enumerations go through
        /// Enum.Parse ignoring case with spaces turned into underscores, so "dark red" matches
        /// Dark_Red. Anything else goes through a static Parse found by reflection. Any exception
        /// is rethrown as ArgumentException naming this type and the value, with the original as
        /// inner exception.
        /// </summary>
        public Object AsObjectFromStringNotNull( String value )
        {
            try
            {
				if( String.IsNullOrEmpty( value ) )
					return m_DefaultContent;
				// The DateTime check, Enum.Parse and the Parse lookup all run against the type
				// StripNullable returns, not ObjectType itself.
				Type nonNullType = ObjectType.StripNullable();
				if( nonNullType == typeof( DateTime ) && value.CaseIndependentEqual( "<NOW>" ) )
					return DateTime.Now;
				if( ClassifierType == ClassifierType.Enumeration ) {
					return Enum.Parse( nonNullType, value.Replace( ' ', '_' ), true );
				}
				return CreateBoxedFromString( nonNullType, value, true );
            }
            catch( Exception ex )
            {
                throw new ArgumentException( InterfacesStringRes.sCannotSetElementToValue( this.Name, value ), ex );
            }
        }

		/// <summary>
		/// "&lt;NULL&gt;" in any case gives null, even for types that demand a default content; all
		/// other strings take the parsing path.
		/// </summary>
		public Object AsObjectFromString( String value ) {
			if( value.CaseIndependentEqual( "<NULL>" ) )
				return null;
			return AsObjectFromStringNotNull(value);
		}

		/// <summary>
		/// Both sides are reduced to their non-nullable classifiers before the identity test. The
		/// converter lookup, however, is keyed by CompareElement as passed in.
		/// </summary>
		public bool ConformsTo( IClassifier CompareElement )
        {
            SimpleType dataType = GetNonNullableType();
            IClassifier classifier = GetNonNullableType( CompareElement );
            return dataType.IsSame( classifier ) || dataType.m_TypeConverters.ContainsKey( CompareElement );
        }

		private SimpleType GetNonNullableType() {
			SimpleType dataType = this;
			// For a nullable object type the classifier of the parameter type is fetched from the
			// type system; the as cast yields null if that classifier is not a SimpleType.
			if( dataType.ObjectType.IsNullable() )
				dataType = TypeSystem.GetClassifierByType(dataType.ObjectType.GetNullableParameterType()) as SimpleType;
			return dataType;
		}

		private static IClassifier GetNonNullableType(IClassifier orgType) {
			IClassifier resultType = orgType;
			if (resultType.ObjectType.IsNullable())
				resultType = orgType.TypeSystem.GetClassifierByType(resultType.ObjectType.GetNullableParameterType());
			return resultType;
		}

        /// <summary>
        /// Order of checks: a null target throws, a null value gives null, and a target identical
        /// to this type returns the value unchanged. Otherwise both types are reduced to
        /// non-nullable ones, a registered converter is tried, and Convert.ChangeType is the last
        /// resort. ChangeType throws InvalidCastException or FormatException for pairs it cannot
        /// handle.
        /// </summary>
        public object ConvertAsObject( object value, IClassifier toType )
        {
            if( toType == null )
            {
                throw new ArgumentNullException( "toType" );
            }

            if( value == null )
            {
                return null;
            }

			// The identity test comes before any nullable reduction, so converting to the same
			// type never looks up converters.
			if( toType.IsSame( this ) ) {
				return value;
			}

			SimpleType dataType = GetNonNullableType();
			toType = GetNonNullableType(toType);

			ITypeConverter converter = dataType.GetTypeConverter( toType );
            if( converter != null )
                return converter.Convert( value );

        	// This fallback uses the current culture, whereas string parsing in
        	// CreateBoxedFromString uses the invariant culture.
        	return Convert.ChangeType( value, toType.ObjectType, CultureInfo.CurrentCulture );
        }

        #endregion

        #region IClassifier Members

        public ICollectionType CollectionType => m_CollectionTypeInfo;

        public abstract ClassifierType ClassifierType { get; }

        public object DefaultContent => m_DefaultContent;

        public IEcoClassifier EcoClassifier => this;

        public IEcoSimpleType EcoSimpleType => this;

        public IFeatureCollection Features => FeatureCollection.Empty;

        public bool IsAbstract => false;

        public Type ObjectType => m_ObjectType;

        public IClassifierCollection SubTypes => ClassifierCollection.Empty;

        public IClassifierCollection SuperTypes => ClassifierCollection.Empty;

        #endregion

        #region IEcoClassifier Members

        /// <summary>
        /// TryGetValue leaves converter null when no converter is registered, which makes
        /// ConvertAsObject fall back to ChangeType.
        /// </summary>
        protected ITypeConverter GetTypeConverter( IClassifier toType ) {
			m_TypeConverters.TryGetValue( toType, out ITypeConverter converter );
			return converter;
		}

		/// <summary>
		/// Simple types have no supertypes here, so IsA and LeastCommonType only recognise the same
		/// type; LeastCommonType gives null for anything else.
		/// </summary>
		public bool IsA( IClassifier classifier ) {
			return IsSame( classifier );
		}

		public IClassifier LeastCommonType( IClassifier classifier ) {
            return IsSame( classifier ) ? this : null;
		}
        #endregion

        #region private
        /// <summary>
        /// Strings are returned as is. Next comes a static Parse(string, IFormatProvider) called
        /// with the invariant culture, so "1.5" parses as one and a half for double whatever the
        /// user's culture. Failing that, Parse(string) is used, and NotSupportedException if
        /// neither exists. Exceptions from Parse arrive wrapped in TargetInvocationException by
        /// MethodInfo.Invoke.
        /// </summary>
        static object CreateBoxedFromString( Type objectType, string value, bool invariantCulture ) {
			if( objectType == typeof( string ) )
				return value;
			MethodInfo parseMethod = null;
			if( invariantCulture ) {
				parseMethod = objectType.GetMethod( "Parse", new Type[] { typeof( string ), typeof( IFormatProvider ) } );
				if( parseMethod != null )
					return parseMethod.Invoke( null, new object[] { value, CultureInfo.InvariantCulture } );
			}
			parseMethod = objectType.GetMethod( "Parse", new Type[] { typeof( string ) } );
			if( parseMethod != null )
				return parseMethod.Invoke( null, new object[] { value } );
			throw new NotSupportedException();
		}
        #endregion
    }

    
	internal sealed class EnumerationLiteral : SimpleUmlRtElement, IEcoEnumerationLiteral {
        readonly object m_EnumValue;
		readonly int m_IntegerValue;

        public EnumerationLiteral( string name, object enumValue )
			: base( name )
		{
			// Convert.ToInt32 throws OverflowException for an enum value outside the int range.
			m_IntegerValue = System.Convert.ToInt32(enumValue);
            m_EnumValue = enumValue;
        }

        public object EnumValue { get { return m_EnumValue; } }
		public int IntegerValue { get { return m_IntegerValue; } }

		#region IEcoEnumerationLiteral Members

		public IEcoEnumerationLiteral EcoEnumerationLiteral { get { return this; } }
		#endregion
	}

	internal sealed class EnumerationLiteralCollection : IEnumerationLiteralCollection {
		readonly EnumerationLiteral[] m_Litterals;

		/// <summary>
		/// Values are probed 0, 1, 2 and so on until the first undefined one. For an enum defining
		/// 0, 1 and 3 only the first two become literals, and an enum starting at 1 gets no
		/// literals at all.
		/// </summary>
		public EnumerationLiteralCollection( Type enumType ) {
			int i = 0;
			List<string> Names = new List<string>();
			while( Enum.IsDefined( enumType, i ) ) {
				string name = Enum.GetName(enumType, i);
				Names.Add( name );
				i++;
			}
			m_Litterals = new EnumerationLiteral[Names.Count];
			for( int j = 0; j < Names.Count; ++j )
				m_Litterals[j] = new EnumerationLiteral( Names[j], Enum.Parse( enumType, Names[j], false ) );
		}

		public IEnumerationLiteral this[int index] { get { return m_Litterals[index]; } }

		#region IEnumerable Members

		public System.Collections.IEnumerator GetEnumerator() { return m_Litterals.GetEnumerator(); }
		#endregion

		#region ICollection Members

		public void CopyTo( Array a, int index ) { m_Litterals.CopyTo( a, index ); }

		public int Count { get { return m_Litterals.Length; } }

		/// <summary>
		/// The literal array itself serves as the lock object; the collection reports itself
		/// unsynchronised.
		/// </summary>
		public object SyncRoot { get { return m_Litterals; } }

		public bool IsSynchronized { get { return false; } }
		#endregion

		#region IEnumerable<IEnumerationLiteral> Members

		/// <summary>
		/// The EnumerationLiteral array can be cast to IEnumerable&lt;IEnumerationLiteral&gt;
		/// through array covariance of reference element types.
		/// </summary>
		IEnumerator<IEnumerationLiteral> IEnumerable<IEnumerationLiteral>.GetEnumerator() { return ((IEnumerable<IEnumerationLiteral>)m_Litterals).GetEnumerator(); }
		#endregion
	}

	public sealed class ReflectedEnumerationType : SimpleType, IEnumerationType {
        readonly EnumerationLiteralCollection m_Literals;

		public ReflectedEnumerationType(string name, Type objectType, IEcoTypeSystem typeSystem, Object defaultContent)
			: base(name, objectType, typeSystem, defaultContent)
		{
            m_Literals = new EnumerationLiteralCollection(objectType);
		}

        /// <summary>
        /// Reporting Enumeration here sends AsObjectFromStringNotNull down the Enum.Parse path.
        /// </summary>
        public override ClassifierType ClassifierType => ClassifierType.Enumeration;

        public IEnumerationLiteralCollection Literals => m_Literals;
    }

	/// <summary>
	/// Holds an OCL expression body, set once; Empty is one shared instance whose body is the empty
	/// string.
	/// </summary>
	public sealed class OclExpression : IExpression
    {
		private string m_Body;

		public OclExpression(string Body)
		{
			m_Body = Body;
		}

		public String Body
		{
			get { return m_Body; }
		}

		public String Language
		{
			get { return "OCL"; }
		}

		static OclExpression m_Empty = new OclExpression("");

		public static OclExpression Empty
		{
			get { return m_Empty; }
		}
	}

	/// <summary>
	/// Same shape as OclExpression but for activities; Method builds one from its Body tagged
	/// value.
	/// </summary>
	public sealed class OclActivity : IActivity {
		private string m_Body;

		public OclActivity( string Body ) {
			m_Body = Body;
		}

        #region IActivity Members

        public String Body => m_Body;

        public String Language => "OCL";
        #endregion

        static OclActivity m_Empty = new OclActivity("");

		public static OclActivity Empty {
			get { return m_Empty; }
		}
	}
}
