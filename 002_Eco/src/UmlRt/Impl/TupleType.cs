/*
 * Describes a tuple classifier, whose members are a fixed, ordered list of TupleParts. It can be
 * built from a CLR type's public properties or from a list of name/classifier pairs. Either way,
 * each part goes into both the feature list and the structural-feature list, with its index equal
 * to its position. The type has no supertypes, subtypes, constraints or tagged values, so type
 * tests reduce to identity through IsSame. The collection type is built only after the parts are
 * in place.
 */
using System;
using System.Collections.Generic;
using Eco.ObjectRepresentation.Impl;
using System.Reflection;
using Eco.Support;

namespace Eco.UmlRt.Impl
{
	public class TupleType : UmlRtElementBase, ITupleType, IEcoClassifier
	{
		private readonly Type m_ObjectType;
		private readonly IEcoTypeSystem m_TypeSystem;
		private IPackage m_Package;
		private readonly CollectionTypeImpl m_CollectionTypeInfo;
		private readonly StructuralFeatureCollection m_AllStructuralFeatures = new StructuralFeatureCollection();
		private readonly FeatureCollection m_Features = new FeatureCollection();

		/// <summary>
		/// Construct a TupleType by extracting the parts from an existing class
		/// </summary>
		public TupleType(string name, Type objectType, IEcoTypeSystem typeSystem)
			: base(name)
		{
			m_ObjectType = objectType;
			m_TypeSystem = typeSystem;
			PropertyInfo[] propinfos = objectType.GetProperties();
			foreach (PropertyInfo p in propinfos)
			{
				// Properties typed as the tuple's own type are skipped, and so are properties with
				// no classifier in the type system. Indexes count only the kept properties. For
				// example, with properties A:int, B:self, C:unmapped and D:string, A gets index 0
				// and D gets index 1.
				if (p.PropertyType != objectType)
				{
					IClassifier c = typeSystem.GetClassifierByType(p.PropertyType);
					if (c != null)
					{
						TuplePart part = new TuplePart(this, c, p.Name, m_AllStructuralFeatures.Count);
						m_Features.Add(part);
						m_AllStructuralFeatures.Add(part);
					}
				}
			}
			// This runs last and reads TypeSystem, so m_TypeSystem must already be assigned.
			m_CollectionTypeInfo = new CollectionTypeImpl(this, TypeSystem);
		}

		/// <summary>
		/// Construct a TupleType given the names and types of its parts.
		/// </summary>
		public TupleType(string name, IList<ClassifierNamePair> parts, IEcoTypeSystem typeSystem)
			: base(name)
		{
			// Tuples built from pairs always use TupleImpl as their runtime object type.
			m_ObjectType = typeof(TupleImpl);
			m_TypeSystem = typeSystem;
			foreach (ClassifierNamePair p in parts)
			{
				if (String.IsNullOrEmpty(p.Name))
					throw new ArgumentException("Name can't be empty");
				// The duplicate check looks only at the parts added so far. Any failed check
				// throws out of the constructor, so no partly built tuple is returned.
				if (m_AllStructuralFeatures.GetItemByName(p.Name) != null)
					throw new ArgumentException("Duplicate name specified in tuple: " + p.Name);
				if (p.Classifier == null)
					throw new ArgumentException("Classifier can't be null for part " + p.Name);
				TuplePart part = new TuplePart(this, p.Classifier, p.Name, m_AllStructuralFeatures.Count);
				m_Features.Add(part);
				m_AllStructuralFeatures.Add(part);
			}
			m_CollectionTypeInfo = new CollectionTypeImpl(this, TypeSystem);
		}

		public IEcoTypeSystem TypeSystem
		{
			get { return m_TypeSystem; }
		}

		public IConstraintCollection Constraints
		{
			get { return ConstraintCollection.Empty; }
		}

		public ITaggedValueCollection TaggedValues
		{
			get { return TaggedValueCollectionImpl.Empty; }
		}

		public IPackage Package
		{
			get { return m_Package; }
			set { m_Package = value; }
		}

		public ClassifierType ClassifierType
		{
			get { return ClassifierType.Tuple; }
		}

		public ICollectionType CollectionType
		{
			get { return m_CollectionTypeInfo; }
		}

		public IEcoClassifier EcoClassifier
		{
			get { return this; }
		}

		public IStructuralFeatureCollection AllStructuralFeatures
		{
			get { return m_AllStructuralFeatures; }
		}

		public IFeatureCollection Features
		{
			get { return m_Features; }
		}

		public bool IsAbstract
		{
			get { return false; }
		}

		public Type ObjectType
		{
			get { return m_ObjectType; }
		}

		public IClassifierCollection SubTypes
		{
			get { return ClassifierCollection.Empty; }
		}

		public IClassifierCollection SuperTypes
		{
			get { return ClassifierCollection.Empty; }
		}

		/// <summary>
		/// With no supertypes, IsA is the same as identity.
		/// </summary>
		public bool IsA(IClassifier classifier)
		{
			return IsSame(classifier);
		}

		public IClassifier LeastCommonType(IClassifier classifier)
		{
			// Any classifier other than this one has no common type with it, so the result is
			// null.
			return IsSame(classifier) ? this : null;
		}

		public bool ConformsTo(IClassifier CompareElement)
		{
			IClassifier CompareLHS = this;
			IClassifier CompareRHS = CompareElement;
			// If either side's ObjectType reports IsNullable, that side is replaced by the
			// classifier for its parameter type, and then the two are compared with IsSame. A null
			// CompareElement fails when its ObjectType is read.
			if (CompareLHS.ObjectType.IsNullable())
				CompareLHS = TypeSystem.GetClassifierByType(CompareLHS.ObjectType.GetNullableParameterType());
			if (CompareRHS.ObjectType.IsNullable())
				CompareRHS = TypeSystem.GetClassifierByType(CompareRHS.ObjectType.GetNullableParameterType());
			if (CompareLHS.IsSame(CompareRHS))
				return true;
			else
				return false;
		}

		public object ConvertAsObject(object value, IClassifier toType)
		{
			if (toType == null)
				throw new ArgumentNullException("toType");
			// A null value converts to null for any target type.
			if (value == null)
				return null;
			if (toType.IsSame(this))
				return value;
			// Convert.ChangeType uses the current culture and throws InvalidCastException when the
			// value does not implement IConvertible.
			return Convert.ChangeType(value, toType.ObjectType, System.Globalization.CultureInfo.CurrentCulture);
		}
	}
}
