/*
 * Represents one named, typed member of a TupleType and exposes it as an attribute-like structural
 * feature. Only the owner, name, type and position differ from part to part. The other feature
 * properties are fixed values: not persistent, not derived, not stored in the object, no delayed
 * fetch, and no reflection property. TupleType creates each part and sets its index to the part's
 * position in the owner's feature list.
 */
using System.ComponentModel;
using System.Reflection;

namespace Eco.UmlRt.Impl
{
	internal class TuplePart : Feature, IEcoStructuralFeature
	{
		private readonly IClassifier m_Type;
		private int m_IndexInAllStructuralFeatures;
		private PropertyDescriptor m_PropertyDescriptor;

		public TuplePart(TupleType owner, IClassifier type, string name, int indexInAllStructuraFeatures)
			: base(owner, name)
		{
			m_Type = type;
			// The index comes from the caller. TupleType passes its current part count, so parts
			// are numbered 0, 1, 2 in the order they were added.
			m_IndexInAllStructuralFeatures = indexInAllStructuraFeatures;
			// Set here so that every tuple part is public.
			Visibility = VisibilityKind.Public_;
		}

		public IClassifier Type_
		{
			get { return m_Type; }
		}

		public override FeatureType FeatureType
		{
			get { return FeatureType.Attribute; }
		}

		protected override string GetUmlClassName()
		{
			return "TuplePart";
		}

		//------------------------------- IStructuralFeature --------------------------------------------------
		public IMultiplicity Multiplicity
		{
			// Each part holds exactly one value, never a collection.
			get { return MultiplicityImpl.Single; }
		}

		public ChangeableKind Changeability
		{
			get { return ChangeableKind.Changeable; }
		}

		//------------------------------- IEcoStructuralFeature --------------------------------------------------
		public IEcoStructuralFeature EcoStructuralFeature
		{
			// The part is its own Eco view, so callers that ask for it get this same object back.
			get { return this; }
		}
		
		public int IndexInAllStructuralFeatures
		{
			get { return m_IndexInAllStructuralFeatures; }
		}

		public bool IsStoredInObject
		{
			get { return false; }
		}

		public bool Persistent
		{
			get { return false; }
		}

		public bool IsDerived
		{
			get { return false; }
		}

		public bool IsReverseDerived
		{
			get { return false; }
		}

		public bool IsDelayedFetch
		{
			get { return false; }
		}

		public bool CanHaveOldValue
		{
			get { return false; }
		}

		public bool HasUserCode
		{
			get { return false; }
		}

		public bool EncouragesOptimisticLockingOnDeletedOnly
		{
			get { return false; }
		}

		public int LoopbackIndex
		{
			get { return -1; }
		}

		public SaveAction SaveAction
		{
			get { return SaveAction.None; }
		}

        public System.Reflection.MethodInfo DeriveAndSubscribeMethod
        {
            get { return null; }
        }

		public bool IsAutoDerived
		{
			get { return false; }
		}

		public PropertyInfo PropertyInfo
		{
			get { return null; }
		}

		public PropertyDescriptor PropertyDescriptor
		{
			get { return m_PropertyDescriptor; }
		}
	}
}
