/*
 * UmlClass holds the runtime model data for one class and computes its derived settings through
 * staged initialization. The constructor, SetSuperClass, AddFeature and the setters build the raw
 * structure. Ecoify then resolves tagged values, falling back to the superclass, the package or
 * the type system, and builds flattened AllStructuralFeatures and AllMethods lists with inherited
 * members first. Getters guarded by EnsureEcoified throw InvalidOperationException until Ecoify
 * has run, and the later passes read the flattened list and the superclass's computed data, so a
 * superclass must be processed first. NullType is a placeholder class, and UmlRtSupport holds
 * static attribute-type and persistence checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Eco.ObjectRepresentation;
using Eco.Interfaces;
using Eco.Support;
using IVertex = Eco.UmlRt.IVertex;

namespace Eco.UmlRt.Impl
{ 
	/// <summary>
	/// Provides modeling information for a class, including its features.
	/// </summary>
	public class UmlClass: UmlRtElementWithSystem, IEcoClass
	{
		private System.Type m_ObjectType;
		private UmlAssociation m_Association;
		private ICollectionType m_ListTypeInfo;
		private bool m_IsAbstract;
		/// <summary>
		/// Set only as the last step of Ecoify. It gates every getter that calls EnsureEcoified.
		/// </summary>
		private bool m_IsEcoified;
		private string m_DefaultStringRepresentation;
		private bool m_Versioned;
		private OptimisticLockingMode m_OptimisticLockingMode;
		private bool m_Persistent;
		/// <summary>
		/// Inherited structural features come first, then own attributes and association ends, then
		/// generated link ends. From FirstOwnStructuralFeatureIndex onward, each position is passed
		/// to that feature's Ecoify.
		/// </summary>
		private readonly StructuralFeatureCollection m_AllStructuralFeatures = new StructuralFeatureCollection();
		private readonly MethodCollection m_AllMethods = new MethodCollection();
		/// <summary>
		/// Holds only the features declared on this class, unique by name. A later method with an
		/// existing name is merged into the first Method as an overload.
		/// </summary>
		private readonly FeatureCollection m_Features = new FeatureCollection();
		/// <summary>
		/// Equals the superclass's AllStructuralFeatures count. For example, with 5 inherited
		/// features this class's own features start at position 5.
		/// </summary>
		private int m_FirstOwnStructuralFeatureIndex;
		/// <summary>
		/// Indexed by position in AllStructuralFeatures, and only as long as the last derived
		/// feature's position plus one. Slots of non-derived features inside that range stay null.
		/// </summary>
		private string[] m_DerivationExpressions;
		/// <summary>
		/// Maps a loopback index to a position in AllStructuralFeatures, with -1 for indexes no
		/// feature claims.
		/// </summary>
		private int[] m_MemberIndexByLoopbackIndex;
		private IStateMachine m_StateMachine;
		private bool m_HasTriggers;
		private readonly ClassCollection m_SubClasses = new ClassCollection();
		private UmlClass m_SuperClassImpl;
		private bool m_IsImplicit;
		private int m_InternalIndex;
		private bool m_GenerateDefaultRegion;

		/// <summary>
		/// The collection type is created eagerly and bound to this class.
		/// </summary>
		public UmlClass(string name, IEcoTypeSystem typeSystem): base(name, typeSystem)
		{
			m_ListTypeInfo = new CollectionTypeImpl(this, typeSystem);
		}

		public Type ObjectType
		{
			get
			{
				return m_ObjectType;
			}
			set
			{
				m_ObjectType = value;
			}
		}
		internal bool HasTriggers
		{
			get { return m_HasTriggers; }
			private set { m_HasTriggers = value; }
		}

		public IClass SuperClass
		{
			get
			{
				return m_SuperClassImpl;
			}
		}
		/// <summary>
		/// Builds a new one-element list on each call when a superclass exists, and otherwise
		/// returns the shared empty collection.
		/// </summary>
		public IClassifierCollection SuperTypes
		{
			get
			{
				if (SuperClass == null)
					return ClassCollection.Empty;
				else
				{
					ClassCollection classifierList = new ClassCollection();
					classifierList.Add(SuperClass);
					return classifierList;
				}
			}
		}

		/// <summary>
		/// Returns the same collection as SubClassesImpl. It is filled by SetSuperClass calls made
		/// on the subclasses.
		/// </summary>
		public IClassifierCollection SubTypes
		{
			get
			{
				return m_SubClasses;
			}
		}

		public ClassCollection SubClassesImpl
		{
			get
			{
				return m_SubClasses;
			}
		}
		public IFeatureCollection Features
		{
			get
			{
				return m_Features;
			}
		}

		public ClassifierType ClassifierType
		{
			get
			{
				return ClassifierType.Class;
			}
		}

		public IEcoClassifier EcoClassifier
		{
			get
			{
				return this;
			}
		}
		public IEcoClass EcoClass
		{
			get
			{
				return this;
			}
		}

		public ICollectionType CollectionType
		{
			get
			{
				return m_ListTypeInfo;
			}
		}

		public bool IsAssociationClass
		{
			get
			{
				return m_Association != null;
			}
		}

		public IAssociation Association
		{
			get
			{
				return m_Association;
			}
		}

		public UmlAssociation AssociationInfo
		{
			get
			{
				return m_Association;
			}
			set
			{
				m_Association = value;
			}
		}
		public IStateMachine StateMachine
		{
			get
			{
				return m_StateMachine;
			}
			set
			{
				m_StateMachine = value;
			}
		}

		public bool IsAbstract
		{
			get
			{
				return m_IsAbstract;
			}
			set
			{
				m_IsAbstract = value;
			}
		}

		public string DefaultStringRepresentation
		{
			get
			{
				EnsureEcoified();
				return m_DefaultStringRepresentation;
			}
		}

		public bool Versioned
		{
			get
			{
				EnsureEcoified();
				return m_Versioned;
			}
		}

		public IStructuralFeatureCollection AllStructuralFeatures
		{
			get
			{
				EnsureEcoified();
				return m_AllStructuralFeatures;
			}
		}

		public IMethodCollection AllMethods
		{
			get
			{
				EnsureEcoified();
				return m_AllMethods;
			}
		}

		public int FirstOwnStructuralFeatureIndex
		{
			get
			{
				EnsureEcoified();
				return m_FirstOwnStructuralFeatureIndex;
			}
		}

		public bool Persistent
		{
			get
			{
				EnsureEcoified();
				return m_Persistent;
			}
		}

		/// <summary>
		/// Walks up the superclass chain. For C derived from B derived from A, C.IsA(A) fails on C
		/// and B and succeeds on A.
		/// </summary>
		public virtual bool IsA(IClassifier classifier)
		{
			if (classifier.IsSame(this)) return true;
			if (SuperClass != null) return SuperClass.IsA(classifier);
			return false;
		}

		/// <summary>
		/// Tries both directions at this level, then repeats with the superclass. For C derived
		/// from B, and D derived from B, C fails both tests and B then returns itself. Returns null
		/// when there is no shared ancestor.
		/// </summary>
		public IClassifier LeastCommonType(IClassifier classifier)
		{
			if (classifier == null) return null;
			if (classifier.IsA(this)) return this;
			if (this.IsA(classifier)) return classifier;
			if (SuperClass == null) return null;
			return SuperClass.LeastCommonType(classifier);
		}

		public bool ConformsTo(IClassifier compareElement)
		{
			return IsA(compareElement);
		}

		/// <summary>
		/// Only checks conformance: a conforming value is returned unchanged, and a non-conforming
		/// type throws ArgumentNonConformException.
		/// </summary>
		public object ConvertAsObject(object value, IClassifier toType)
		{
			if (toType == null) throw new ArgumentNullException("toType");
			if (!IsA(toType)) throw new Eco.ObjectRepresentation.ArgumentNonConformException(Name, toType.Name);
			return value;
		}

		/// <summary>
		/// Returns "" for positions past the end of the array. Non-derived slots inside the array
		/// hold null, and the array itself is null until InitializeDerivationExpressions has run.
		/// </summary>
		public string GetDerivationOcl(IStructuralFeature feature)
		{
			EnsureEcoified();
			int index = feature.IndexInAllStructuralFeatures;
			if (m_DerivationExpressions != null && index < m_DerivationExpressions.Length)
				return m_DerivationExpressions[index];
			else
				return "";
		}

		/// <summary>
		/// There is no range check: an index outside 0 to count-1 raises IndexOutOfRangeException,
		/// and an unclaimed index returns -1.
		/// </summary>
		public int GetStructuralFeatureIndexByLoopbackIndex(int loopbackIndex)
		{
			EnsureEcoified();
			return m_MemberIndexByLoopbackIndex[loopbackIndex];
		}
		public bool IsLinkClass
		{
			get
			{
				return IsAssociationClass;
			}
		}

		public bool IsImplicit
		{
			get
			{
				return m_IsImplicit;
			}
			set
			{
				m_IsImplicit = value;
			}
		}

		public int InternalIndex
		{
			get
			{
				EnsureEcoified();
				return m_InternalIndex;
			}
		}

		public bool GenerateDefaultRegion
		{
			get
			{
				EnsureEcoified();
				return m_GenerateDefaultRegion;
			}
		}

		public OptimisticLockingMode OptimisticLockingMode
		{
			get
			{
				EnsureEcoified();
				return m_OptimisticLockingMode;
			}
		}

		/// <summary>
		/// A name already in the list, for example an own attribute that repeats an inherited name,
		/// is reported through InitializationError and not added.
		/// </summary>
		private void AddToAllStructralFeatures(IStructuralFeature feature)
		{
			if (m_AllStructuralFeatures.GetItemByName(feature.Name) == null)
				m_AllStructuralFeatures.Add(feature);
			else
				InitializationError(false, InterfacesStringRes.sMultipleClassFeaturesSameName(this.Name, feature.Name));
		}

		private void EcoifiedError()
		{
			throw new InvalidOperationException(InterfacesStringRes.sModelNotEcoified);
		}

		protected void EnsureEcoified()
		{
			if (!m_IsEcoified)
				EcoifiedError();
		}

		protected override string GetUmlClassName()
		{
			return "Class";
		}

		/// <summary>
		/// Must run after the superclass has been ecoified, because it reads the superclass's
		/// guarded properties. Any failure before the last line leaves this class not ecoified.
		/// </summary>
		public void Ecoify(int internalIndex)
		{
			m_InternalIndex = internalIndex;
			m_DefaultStringRepresentation = EcoTaggedValues.DefaultStringRepresentation.GetValue(TaggedValues, "");
			// An empty tag inherits the superclass's representation string.
			if ((m_DefaultStringRepresentation == "") && (SuperClass != null))
				m_DefaultStringRepresentation = SuperClass.DefaultStringRepresentation;
			// If the tag is absent, the class is versioned exactly when its superclass is.
			m_Versioned = EcoTaggedValues.Versioned.GetValue(TaggedValues, SuperClass != null && SuperClass.Versioned);
			m_GenerateDefaultRegion = EcoTaggedValues.GenerateDefaultRegion.GetValue(TaggedValues, false);
			// Locking default precedence: start from the type-system tag or TimeStamp. A
			// non-implicit superclass's mode replaces it; otherwise the package tag may override
			// it. The class's own tag at the next step wins over all of these.
			OptimisticLockingMode defaultOptimisticLockingMode = EcoTaggedValues.OptimisticLocking.GetValue(this.TypeSystem.TaggedValues, OptimisticLockingMode.TimeStamp);
			if (SuperClass != null && !SuperClass.IsImplicit)
				defaultOptimisticLockingMode = SuperClass.OptimisticLockingMode;
			else if (this.Package != null)
				defaultOptimisticLockingMode = EcoTaggedValues.OptimisticLocking.GetValue(this.Package.TaggedValues, defaultOptimisticLockingMode);

			// Effective Persistence and opt. locking calculation before ecoifying features
			m_Persistent = UmlRtSupport.IsEffectivePersistent(this);
			m_OptimisticLockingMode = EcoTaggedValues.OptimisticLocking.GetValue(TaggedValues, defaultOptimisticLockingMode);

			// Compute normal list of structural features
			if (SuperClass != null)
			{
				// Inherited features are copied in the superclass's order, so they keep their
				// positions in this class.
				m_FirstOwnStructuralFeatureIndex = ((IFeaturedType)SuperClass).AllStructuralFeatures.Count;
				foreach (IStructuralFeature sf in ((IFeaturedType)SuperClass).AllStructuralFeatures)
					AddToAllStructralFeatures(sf);
				foreach (IMethod method in SuperClass.AllMethods)
				{
					// An own method with the same name replaces the inherited one in the same
					// slot, which keeps the method order aligned with the superclass.
					IMethod newMethod = Features.GetItemByName(method.Name) as IMethod;
					m_AllMethods.Add(newMethod != null ? newMethod : method);
					if (method.IsTrigger)
						HasTriggers = true;
				}
			}
			else
				m_FirstOwnStructuralFeatureIndex = 0;

			foreach (IFeature feature in Features)
			{
				if (feature.FeatureType == FeatureType.Attribute)
					AddToAllStructralFeatures((IStructuralFeature)feature);
				else if (feature.FeatureType == FeatureType.AssociationEnd)
				{
					AssociationEndNormal end = (AssociationEndNormal)feature;
					// Ends of derived associations are listed only if navigable. Non-navigable
					// derived ends get -1 in EcoifyAllMembers instead.
					if (end.IsNavigable || !end.Association.IsDerived)
					{
						AddToAllStructralFeatures(end);
						if (end.Association.AssociationClass != null && !end.Association.IsDerived)
						{
							string assocName;
							// When the two owners are related by inheritance, the end name is
							// prefixed to keep the generated names apart. For example, end Parent
							// and association class Link give ParentLink; otherwise the result is
							// just Link.
							if (end.Owner.IsA(end.OppositeEnd.Owner) || ((AssociationEndNormal)end.OppositeEnd).Owner.IsA(end.Owner))
								assocName = end.Name + end.Association.AssociationClass.Name;
							else
								assocName = end.Association.AssociationClass.Name;
							AddToAllStructralFeatures(new AssociationEndToLinkObject(assocName, end, this));
						}
					}
				}
				else if (feature.FeatureType == FeatureType.Method)
				{
					// Skips own methods already placed through the override step above, so no
					// method appears twice.
					if (!m_AllMethods.Contains((IMethod)feature))
					{
						m_AllMethods.Add((IMethod)feature);
						if (((IMethod)feature).IsTrigger)
							HasTriggers = true;
					}
				}
			}

			// An association class also gets one inner-link end for each association end, adding
			// end 1 before end 0.
			if (Association != null)
			{
				AddToAllStructralFeatures(new AssociationEndInnerLink(this, Association, Association[1]));
				AddToAllStructralFeatures(new AssociationEndInnerLink(this, Association, Association[0]));
			}

			m_IsEcoified = true;
		}

		public string Presentation
		{
			get
			{
				string result = EcoTaggedValues.Presentation.GetValue(TaggedValues, "");
				if( string.IsNullOrEmpty(result) )
					result = ModeledName;
				return result;
			}
		}

		/// <summary>
		/// Hands each own structural feature its position as its index, so the order built by
		/// Ecoify must not change in between. Derived non-navigable ends, which are absent from the
		/// list, receive -1.
		/// </summary>
		public void EcoifyAllMembers()
		{
			// Note! The index of of the feature in the
			// AllStructuralFeatures-collection HAS to be 
			// the same as the LoopbackIndex
			for( int i = FirstOwnStructuralFeatureIndex; i < AllStructuralFeatures.Count; i++ )
				(AllStructuralFeatures[i] as StructuralFeature).Ecoify( i );
			foreach (IFeature feature in Features)
			{
				IAssociationEnd ae = feature as IAssociationEnd;
				if( ae != null && ae.Association.IsDerived && !ae.IsNavigable )
					(ae as AssociationEndBase).Ecoify( -1 );
			}
		}
		/// <summary>
		/// Relies on both end owners having Versioned already computed, so it must run after they
		/// are ecoified.
		/// </summary>
		public void FixupVersioned()
		{
			// Let the OCL-Link object be Versioned if both association ends are
			if (IsImplicit && this.Association != null && 
				((IClass)(object)this.Association[0].Owner).Versioned && ((IClass)(object)this.Association[1].Owner).Versioned)
				m_Versioned = true;
		}

		/// <summary>
		/// Each entry has the form name=expression. Splitting on only the first '=' keeps later
		/// ones, so "a = x = y" maps a to "x = y". Entries without '=' are reported.
		/// </summary>
		public void InitializeDerivationExpressions()
		{
			IList<string> exprList = CommaTextSupport.CommaTextToStringCollection(EcoTaggedValues.DerivationExpressions.GetValue(TaggedValues, ""));
			Dictionary<string, string> exprOverrides = new Dictionary<string, string>();
			foreach (string s in exprList)
			{
				string trimmed = s.Trim();
				string[] parts = trimmed.Split(new char[1] { '=' }, 2);
				if (parts.Length == 2)
					exprOverrides[parts[0].Trim()] = parts[1].Trim();
				else
					InitializationError(true, InterfacesStringRes.sNotValidOclDerivationOverride(s));
			}

			// A superclass with an empty array gives -1 here, so the scan then starts at position
			// 0.
			int lastSuperClassDerivExprIndex = SuperClass == null ? -1 : m_SuperClassImpl.m_DerivationExpressions.Length - 1;
			int lastDerivExprIndex = lastSuperClassDerivExprIndex;
			for (int i = lastSuperClassDerivExprIndex + 1; i < AllStructuralFeatures.Count; i++)
				if (AllStructuralFeatures[i].IsDerived)
					lastDerivExprIndex = i;
			// For example, a superclass array of length 3 and own derived features at positions 4
			// and 6 give length 7, with slots 3 and 5 left null.
			m_DerivationExpressions = new string[lastDerivExprIndex + 1];
			// Requires the superclass's array to exist already, so superclasses must be
			// initialized first.
			if (m_SuperClassImpl != null)
				m_SuperClassImpl.m_DerivationExpressions.CopyTo(m_DerivationExpressions, 0);
			for (int i = lastSuperClassDerivExprIndex + 1; i <= lastDerivExprIndex; i++)
				if (AllStructuralFeatures[i].IsDerived)
					m_DerivationExpressions[i] = EcoTaggedValues.DerivationOCL.GetValue(AllStructuralFeatures[i].TaggedValues, "");
			// Overrides may replace inherited derived expressions as well. Names that are unknown
			// or not derived are ignored.
			foreach (string name in exprOverrides.Keys)
			{
				IStructuralFeature feature = m_AllStructuralFeatures.GetItemByName(name);
				if (feature != null && feature.IsDerived)
					m_DerivationExpressions[feature.IndexInAllStructuralFeatures] = exprOverrides[name];
			}
		}

		/// <summary>
		/// Throws InvalidOperationException when a loopback index is at or past the feature count,
		/// or when two features claim the same index.
		/// </summary>
		public void InitializeLoopBackIndexLookup()
		{
			int count = AllStructuralFeatures.Count;
			this.m_MemberIndexByLoopbackIndex = new int[count];
			for(int i = 0; i < count; i++)
				m_MemberIndexByLoopbackIndex[i] = -1;
			for (int i = 0; i < count; i++)
			{
				IStructuralFeature feature = m_AllStructuralFeatures[i];
				int liIndex = feature.LoopbackIndex;
				if (liIndex >= 0)
				{
					if (liIndex >= count)
						throw new InvalidOperationException(InterfacesStringRes.sInvalidLoopbackIndex(Name, feature.Name, liIndex, m_MemberIndexByLoopbackIndex.Length));
					if (m_MemberIndexByLoopbackIndex[liIndex] != -1)
						throw new InvalidOperationException(InterfacesStringRes.sConflictingLoopbackIndexes(feature.Name, m_AllStructuralFeatures[m_MemberIndexByLoopbackIndex[liIndex]].Name, Name, liIndex));
					m_MemberIndexByLoopbackIndex[liIndex] = i;
				}
			}
		}

		/// <summary>
		/// For role items, fragment &lt;= and limit 10, the OCL becomes self.items-&gt;size &lt;=
		/// 10.
		/// </summary>
		private void AddMultiplicityConstraint(IAssociationEnd Role, string exprFragment, string moreless, int limit)
		{
			string modelName = InterfacesStringRes.sAutoMultiplicityConstraintModelName(Role.Name) +
				" [" + exprFragment + "]";
			IConstraint constraint = new Constraint(modelName,
				string.Format(System.Globalization.CultureInfo.InvariantCulture, "self.{0}->size {1} {2}", Role.Name, exprFragment, limit),
				InterfacesStringRes.sAutoMultiplicityConstraintDesc(Role.Name, moreless, limit, Role.Type_.Name), true);
			AddConstraint(constraint, this);
		}
		private void AddMandatoryConstraint(IAssociationEnd Role)
		{
			string modelName = InterfacesStringRes.sAutoMultiplicityConstraintModelName(Role.Name);
			IConstraint constraint = new Constraint(modelName,
				string.Format(System.Globalization.CultureInfo.InvariantCulture, "self.{0}->notEmpty", Role.Name),
				InterfacesStringRes.sAutoMandatoryConstraintDesc(Role.Name), true);
			AddConstraint(constraint, this);
		}

		/// <summary>
		/// Only own navigable ends get constraints. An upper bound from 2 up to Int32.MaxValue - 1
		/// adds an at-most check, 1..1 adds notEmpty, and any other positive lower bound adds an
		/// at-least check. For example, 2..5 gets both &lt;= 5 and &gt;= 2, while 0..* gets none.
		/// </summary>
		public void AddMultiplicityConstraints()
		{
			for (int i = FirstOwnStructuralFeatureIndex; i < AllStructuralFeatures.Count; i++)
			{
				IAssociationEnd Role = AllStructuralFeatures[i] as IAssociationEnd;
				if (Role != null && Role.IsNavigable)
				{
					int Upper = Role.Multiplicity.Upper;
					int Lower = Role.Multiplicity.Lower;
					if (Upper > 1 && Upper < Int32.MaxValue)
						AddMultiplicityConstraint(Role, "<=", InterfacesStringRes.sAtMost, Upper);
					if (Lower == 1 && Upper == 1)
						AddMandatoryConstraint(Role);
					else if (Lower > 0)
						AddMultiplicityConstraint(Role, ">=", InterfacesStringRes.sAtLeast, Lower);
				}
			}
		}

		/// <summary>
		/// A method sharing a name with an existing method becomes its overload. Any other name
		/// clash is reported through InitializationError.
		/// </summary>
		public void AddFeature(IFeature feature)
		{
			IFeature previousFeature = m_Features.GetItemByName(feature.Name);
			if (previousFeature == null) 
				m_Features.Add(feature);
			else if (feature is Method && previousFeature is Method)
				(previousFeature as Method).AddOverload(feature as Method);
			else
				InitializationError(true, InterfacesStringRes.sMultipleClassFeaturesSameName(Name, feature.Name));
		}
		/// <summary>
		/// Also registers this class in the parent's subclass list, which SubTypes and the
		/// persistence checks read.
		/// </summary>
		public void SetSuperClass(UmlClass SuperClass)
		{
			m_SuperClassImpl = SuperClass;
			if (m_SuperClassImpl != null)
				SuperClass.m_SubClasses.Add(this);
		}

		/// <summary>
		/// Features are appended in name order, so the checksum does not depend on insertion order.
		/// The guarded getters and the loop over m_DerivationExpressions require Ecoify and
		/// InitializeDerivationExpressions to have run.
		/// </summary>
		public override void CollectCheckSumData(StringBuilder sb)
		{
			base.CollectCheckSumData(sb);
			foreach (Feature feature in m_Features.OrderedByName())
				feature.CollectCheckSumData(sb);
			if (SuperClass != null)
				sb.Append(" SuperClass=" + SuperClass.Name);
			sb.Append(" DefaultStringRepresentation=" + DefaultStringRepresentation);
			foreach (string expr in m_DerivationExpressions)
				sb.Append(" DerivExpr=" + expr);
			sb.Append(" GenerateDefaultRegion=" + GenerateDefaultRegion.ToString());
			sb.Append(" IsAbstract=" + IsAbstract.ToString());
			sb.Append(" OptimisticLockingMode=" + this.OptimisticLockingMode.ToString());
			sb.Append(" Persistent=" + Persistent.ToString());
			sb.Append(" Versioned=" + Versioned.ToString());
			sb.Append(" IsLinkClass=" + IsLinkClass.ToString());
		}
	}

	/// <summary>
	/// A placeholder class, ecoified at construction with internal index -1, that conforms to every
	/// class of its own type system.
	/// </summary>
	internal sealed class NullType : UmlClass
	{
		public NullType(EcoTypeSystem typeSystem)
			: base("<nil>", typeSystem)
		{
			Ecoify(-1);
		}

		public override bool IsA(IClassifier C2)
		{
			return (C2.ClassifierType == ClassifierType.Class) && (C2.TypeSystem == TypeSystem);
		}
	}

	public abstract class UmlRtSupport
	{
		/// <summary>
		/// Accepts value types, string, arrays whose element type is valid (checked recursively, so
		/// int[][] passes), and registered types.
		/// </summary>
		public static bool IsValidEcoAttributeType(Type type)
		{
			if (type == null)
				return false;
			if (type.IsValueType) return true; // Value types are known types
			if (type == typeof(string)) return true;
			if (type.IsArray)
			{
				// Fixed length arrays are OK if the element type is a valid type.
				return IsValidEcoAttributeType(type.GetElementType());
			}
			if (validAttributeTypes.ContainsKey(type))
				return true;
			return false;
		}

		public static void RegisterValidEcoAttributeType(Type type)
		{
			// Registering the same type again simply overwrites its entry.
			validAttributeTypes[type] = type;
		}

		/// <summary>
		/// A static registry shared by all type systems in the process.
		/// </summary>
		private static Dictionary<Type, Type> validAttributeTypes = new Dictionary<Type, Type>();

		[Obsolete("Use the method in Eco.Support.TypeSupport instead")]
		public static bool IsNullable(Type type)
		{
			return Eco.Support.TypeSupport.IsNullable(type);
		}

		[Obsolete("Use the method in Eco.Support.TypeSupport instead")]
		public static Type GetNullableParameterType(Type type)
		{
			return Eco.Support.TypeSupport.GetNullableParameterType(type);
		}

		/// <summary>
		/// An association is effectively persistent only if it is tagged persistent, is not
		/// derived, and both end classes are effectively persistent.
		/// </summary>
		public static bool IsEffectivePersistent(IAssociation a)
		{
			return UmlTaggedValues.Persistence.GetIsPersistent(a.TaggedValues) &&
				!a.IsDerived &&
				IsEffectivePersistent(a[0].Class_) && IsEffectivePersistent(a[1].Class_);
		}

		/// <summary>
		/// An abstract class counts as persistent only through some persistent subclass. An
		/// association class also needs its association to be persistent.
		/// </summary>
		public static bool IsEffectivePersistent(IClass @class)
		{
			return
				UmlTaggedValues.Persistence.GetIsPersistent(@class.TaggedValues) &&
				(@class.Association == null || IsEffectivePersistent(@class.Association)) &&
				(!@class.IsAbstract || HasPersistentSubClass(@class));
		}

		/// <summary>
		/// Classifiers that are not classes are never persistent.
		/// </summary>
		public static bool IsEffectivePersistent(IClassifier classifier)
		{
			IClass class_ = classifier as IClass;
			if (class_ == null) 
				return false;
			return IsEffectivePersistent(class_);
		}

		/// <summary>
		/// Returns true as soon as any direct subclass is effectively persistent, which in turn may
		/// recurse into that subclass's own subclasses.
		/// </summary>
		private static bool HasPersistentSubClass(IClass @class)
		{
			foreach (IClass subClass in @class.SubTypes)
				if (IsEffectivePersistent(subClass))
					return true;
			return false;
		}
	}
}
