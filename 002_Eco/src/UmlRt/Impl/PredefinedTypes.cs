/*
 * Collects the type system's built-in types once, at construction, and hands them out through
 * read-only properties. The numeric, Boolean, char, string, DateTime, TimeSpan and Guid types come
 * from GetEnsuredSimpleType. The sort direction enumeration is fetched the same way and cast, and
 * the generic collection type and the null type are built here. Only RootClassType goes back to
 * the type system on each access.
 */
using System;

namespace Eco.UmlRt.Impl
{
	internal sealed class PredefinedTypes : IEcoPredefinedTypes
	{
		public PredefinedTypes(EcoTypeSystem typeSystem)
		{
			// The collection type is created with null as its first argument, and this single
			// instance is what GenericCollectionType returns.
			fGenericList = new CollectionTypeImpl(null, typeSystem);
            fByte = typeSystem.GetEnsuredSimpleType(typeof(byte));
            fSByte = typeSystem.GetEnsuredSimpleType(typeof(sbyte));
            fInt16 = typeSystem.GetEnsuredSimpleType(typeof(System.Int16));
            fUInt16 = typeSystem.GetEnsuredSimpleType(typeof(System.UInt16));
            fInt32 = typeSystem.GetEnsuredSimpleType(typeof(System.Int32));
            fUInt32 = typeSystem.GetEnsuredSimpleType(typeof(System.UInt32));
            fInt64 = typeSystem.GetEnsuredSimpleType(typeof(System.Int64));
            fUInt64 = typeSystem.GetEnsuredSimpleType(typeof(System.UInt64));
            fSingle = typeSystem.GetEnsuredSimpleType(typeof(System.Single));
            fDouble = typeSystem.GetEnsuredSimpleType(typeof(System.Double));
            fBoolean = typeSystem.GetEnsuredSimpleType(typeof(bool));
            fChar = typeSystem.GetEnsuredSimpleType(typeof(char));
			fDecimal = typeSystem.GetEnsuredSimpleType(typeof(decimal));
            fString = typeSystem.GetEnsuredSimpleType(typeof(string));
            fDateTime = typeSystem.GetEnsuredSimpleType(typeof(System.DateTime));
			fTimeSpan = typeSystem.GetEnsuredSimpleType(typeof(System.TimeSpan));
			fGuid = typeSystem.GetEnsuredSimpleType(typeof(System.Guid));
			fNullType = new NullType(typeSystem);
            // The cast expects GetEnsuredSimpleType to return an enumeration type for
            // OclSortDirection; otherwise InvalidCastException is thrown while this object is
            // being constructed.
            fOclSortDirection = (IEnumerationType)typeSystem.GetEnsuredSimpleType(typeof(Eco.Ocl.Support.OclSortDirection));
            // The type system is kept only for RootClassType, which reads the class ordering at
            // the time of access.
            fTypeSystem = typeSystem;
		}

		#region IPredefinedTypes Members

		public ICollectionType GenericCollectionType
		{
			get {
				return fGenericList;
			}
		}

		public IClass RootClassType
		{
			get {
				// Returns the first entry of TopSortedClasses, read on each call rather than
				// cached, so it follows the type system's current ordering and needs at least one
				// class there.
				return fTypeSystem.TopSortedClasses[0];
			}
		}
        public IEnumerationType OclSortDirection
        {
            get
            {
                return fOclSortDirection;
            }
        }

        #endregion

        #region IEcoPredefinedTypes Members

        public IDataType Boolean
        {
            get { return fBoolean; }
        }

        public IDataType Byte
        {
            get { return fByte; }
        }

        public IDataType Char
        {
            get { return fChar; }
        }

        public IDataType DateTime
        {
            get { return fDateTime; }
        }

		public IDataType Decimal
		{
			get { return fDecimal; }
		}

		public IDataType Double
		{
			get { return fDouble; }
		}

        public IDataType Int16
        {
            get { return fInt16; }
        }

        public IDataType Int32
        {
            get { return fInt32; }
        }

        public IDataType Int64
        {
            get { return fInt64; }
        }

        /// <summary>
        /// Unlike the neighbouring properties this returns an IClass, the NullType instance built
        /// in the constructor.
        /// </summary>
        public IClass NullType
        {
            get { return fNullType; }
        }

        public IDataType SByte
        {
            get { return fSByte; }
        }

        public IDataType Single
        {
            get { return fSingle; }
        }

        /// <summary>
        /// Returns the simple type obtained for string.
        /// </summary>
        public IDataType String_
        {
            get { return fString; }
        }

        public IDataType TimeSpan
        {
            get { return fTimeSpan; }
        }

        public IDataType UInt16
        {
            get { return fUInt16; }
        }

        public IDataType UInt32
        {
            get { return fUInt32; }
        }

        public IDataType UInt64
        {
            get { return fUInt64; }
        }

		public IDataType Guid
		{
			get { return fGuid;	}
		}
		#endregion

		#region Private fields

		/// <summary>
		/// Each field is assigned once in the constructor and not changed afterwards.
		/// </summary>
		private IDataType fBoolean;
        private IDataType fByte;
        private IDataType fChar;
		private IDataType fDateTime;
		private IDataType fDecimal;
		private IDataType fDouble;
        private ICollectionType fGenericList;
        private IDataType fInt16;
        private IDataType fInt32;
        private IDataType fInt64;
		private IClass fNullType;
        private IEnumerationType fOclSortDirection;
		private IDataType fSByte;
        private IDataType fSingle;
        private IDataType fString;
        private EcoTypeSystem fTypeSystem;
		private IDataType fTimeSpan;
        private IDataType fUInt16;
        private IDataType fUInt32;
        private IDataType fUInt64;
		private IDataType fGuid;

		#endregion
	}
}
