/*
 * Holds the classifiers of a UML model (classes, simple types, associations and packages) and
 * turns them into a runnable Eco type system. Loaders fill it through AddClass, AddPackage,
 * GetEnsuredSimpleType and InitializationError. Ecoify must then run before the name and type
 * lookups can be used, since they throw until it completes. Ecoify creates implicit link classes
 * and a single root, orders classes breadth-first, assigns indexes, and builds the lookup
 * dictionaries. Problems go into a log instead of being thrown: any entry makes the model
 * non-runnable, and an entry flagged not browsable also makes Ecoify stop early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Text;

using Eco.Exceptions;
using Eco.Interfaces;
using Eco.Support;


namespace Eco.UmlRt.Impl
{
	/// <summary>
	/// Container class for all types used in the UML model.
	/// </summary>
	/// <remarks>
	/// Types are simple types and classes.
	/// </remarks>
	public sealed class EcoTypeSystem : UmlRtElement, IEcoTypeSystem, IErrorLogger
	{
		/// <summary>
		/// Filled by AddToAllPackages, which silently skips a package whose name is already
		/// present.
		/// </summary>
		private PackageCollection m_AllPackages = new PackageCollection();

		private readonly AssociationCollection m_Associations = new AssociationCollection();
		/// <summary>
		/// Each InitializationError appends here; a non-empty log makes IsRunnable false, and
		/// NonRunnableReason and Errors expose its entries.
		/// </summary>
		private readonly List<string> m_InitializationLog = new List<string>();
		/// <summary>
		/// Cleared by any InitializationError with browsable set to false and never set back to
		/// true here; Ecoify tests it between phases and returns early once it is false.
		/// </summary>
		private bool m_IsBrowsable = true;
		private readonly PackageCollection m_Packages = new PackageCollection();
		private readonly SimpleTypeCollection m_SimpleTypes = new SimpleTypeCollection();
		/// <summary>
		/// Holds classes in the order they were added until Ecoify replaces it with a breadth-first
		/// ordering from the root. Each class's position in that ordering is the number passed to
		/// UmlClass.Ecoify.
		/// </summary>
		private ClassCollection m_TopSortedClasses = new ClassCollection();

		/// <summary>
		/// Full name to classifier; built by Ecoify and extended by GetTupleType.
		/// </summary>
		private Dictionary<string, IClassifier> m_AllClassifiersByName;
		private Dictionary<string, IClass> m_AllClassesById;
		/// <summary>
		/// Maps the last dotted segment of a name either to its classifier or, when two names share
		/// that segment, to C_AmbigousTypeMarker.
		/// </summary>
		private Dictionary<string, object> m_AllClassifiersByShortName;
		private bool m_IsEcoified;
		private IEcoPredefinedTypes m_PreDefinedTypes;
		private string m_RegionDefinitions;
		/// <summary>
		/// Sentinel stored for ambiguous short names; GetClassifierByName's "as IClassifier" cast
		/// turns it into null.
		/// </summary>
		static private object C_AmbigousTypeMarker = new object();
		static private char C_SpaceCharacter = ' ';
		private Dictionary<Type, IClassifier> m_TypeIndex;
		/// <summary>
		/// -1 means not yet computed; CheckSum fills it on first read.
		/// </summary>
		private int m_CheckSum = -1;

		public EcoTypeSystem(string name) : base(name)
		{
			m_PreDefinedTypes = new PredefinedTypes(this);
		}

		protected override string GetUmlClassName() {
			return "Model";
		}

		/// <summary>
		/// The message is always logged, so even a browsable error makes the model non-runnable.
		/// </summary>
		public void InitializationError(bool browsable, string message) {
			if (!browsable)
				m_IsBrowsable = false;
			m_InitializationLog.Add(message);
		}

		public void InitializationError(bool browsable, string message, params object[] args) {
			InitializationError(browsable, string.Format(CultureInfo.CurrentCulture, message, args));
		}

		/// <summary>
		/// The non-runnable reasons are appended to the message only when the model is also
		/// non-browsable.
		/// </summary>
		private void EnsureEcoified() {
			if (!m_IsEcoified) {
				string reason = InterfacesStringRes.sModelNotEcoified;
				if (!IsBrowsable)
					reason += Environment.NewLine + this.NonRunnableReason;
				throw new InvalidOperationException(reason);
			}
		}

		public IClass GetClassById(string id) {
			IClass result;
			m_AllClassesById.TryGetValue(id, out result);
			return result;
		}

		/// <summary>
		/// Tries the full name first, then the short name. For example, with "A.Person" and
		/// "B.Person" both registered, "Person" returns null because it is ambiguous, while
		/// "A.Person" still resolves.
		/// </summary>
		public IClassifier GetClassifierByName(string name) {
			EnsureEcoified();
			IClassifier result;
			if (m_AllClassifiersByName.TryGetValue(name, out result))
				return result;
			object result2;
			if (m_AllClassifiersByShortName.TryGetValue(name, out result2))
				return result2 as IClassifier;
			return null;
		}

		/// <summary>
		/// Generic List and IList of one argument resolve to the element's collection type, so
		/// List&lt;Person&gt; maps to Person's CollectionType, or to null if Person is unknown.
		/// Otherwise the type index is consulted.
		/// </summary>
		public IClassifier GetClassifierByType(Type t) {
			EnsureEcoified();
			if ((t.IsGenericType && (t.Name == "IList`1" || t.Name == "List`1"))) {
				Type[] args = t.GetGenericArguments();
				if (args.Length == 1) {
					IClassifier result = this.GetClassifierByType(args[0]);
					if (result != null)
						return result.CollectionType;
				}
				return null;
			}
			IClassifier result2;
			m_TypeIndex.TryGetValue(t, out result2);
			// An unindexed, non-array type outside the assembly with that public key token yields
			// a new TupleType built from its public properties. It is created afresh on each call
			// and is not registered.
			if (result2 == null && !t.IsArray && t.AssemblyQualifiedName != null && !t.AssemblyQualifiedName.EndsWith("PublicKeyToken=b77a5c561934e089")) {
				// ignore MSCorLib assembly
				// It's another class, let's see if there are any properties.
				PropertyInfo[] properties = t.GetProperties();
				if (properties.Length > 0) {
					return new TupleType(t.Name, t, this);
				}
			}
			return result2;
		}

		public IClass GetClassByType(Type t) {
			return GetClassifierByType(t) as IClass;
		}

		public bool IsRunnable {
			get { return (m_InitializationLog.Count == 0); }
		}

		public bool IsBrowsable {
			get { return m_IsBrowsable; }
		}

		public string NonRunnableReason {
			get { return m_InitializationLog.StringsToLines(); }
		}

		public string[] Errors {
			get { return m_InitializationLog.ToArray(); }
		}

		public ClassCollection TopSortedClasses {
			get { return m_TopSortedClasses; }
		}

		public IClassCollection AllClasses {
			get {
				EnsureEcoified();
				return this.TopSortedClasses;
			}
		}
		public SimpleTypeCollection SimpleTypes {
			get { return m_SimpleTypes; }
		}
		public IClassifierCollection AllDatatypes {
			get {
				EnsureEcoified();
				return this.SimpleTypes;
			}
		}
		public AssociationCollection Associations {
			get { return m_Associations; }
		}
		public IAssociationCollection AllAssociations {
			get { return m_Associations; }
		}
		public IEcoPredefinedTypes PredefinedTypes {
			get { return m_PreDefinedTypes; }
		}

		public bool GenerateDefaultRegions {
			get { return EcoTaggedValues.GenerateDefaultRegions.GetValue(this.TaggedValues, false); }
		}

		public string RegionDefinitions {
			get { return m_RegionDefinitions; }
		}

		public IPackageCollection Packages {
			get { return m_Packages; }
		}

		public IPackageCollection AllPackages {
			get { return m_AllPackages; }
		}

		/// <summary>
		/// A second package with the same name is rejected with a browsable error, which still
		/// makes the model non-runnable.
		/// </summary>
		public void AddPackage(IPackage package) {
			if (m_Packages.GetItemByName(package.Name) == null)
				m_Packages.Add(package);

			else
				this.InitializationError(true, InterfacesStringRes.sMultiplePacakgesSameName(package.Name));
		}

		public void AddToAllPackages(IPackage package) {
			if (m_AllPackages.GetItemByName(package.Name) == null)
				m_AllPackages.Add(package);
		}

		/// <summary>
		/// An association end whose Association is null is logged as non-browsable, so Ecoify later
		/// returns right after sorting classes.
		/// </summary>
		public void PreEcoifySanityCheck() {
			foreach (UmlClass c in m_TopSortedClasses) {
				foreach (IFeature f in c.Features)
					if (f.FeatureType == FeatureType.AssociationEnd && ((IAssociationEnd) f).Association == null) {
						this.InitializationError(false, InterfacesStringRes.sAssociationEndNotAssociation(c.Name, f.Name));
					}
			}
		}


		/// <summary>
		/// Runs at the end of Ecoify and only logs; it never throws.
		/// </summary>
		public void PostEcoifySanityCheck() {
			foreach (IClass c in m_TopSortedClasses) {
				int count = c.AllStructuralFeatures.Count;
				// Slot lb records which feature claimed loopback index lb. For example, with 5
				// features, a loopback of 7 is reported as invalid, and two features both claiming
				// 2 are reported as conflicting.
				int[] loopBackMembers = new int[count];
				for (int i = 0; i < count; i++)
					loopBackMembers[i] = -1;

				foreach (IStructuralFeature sf in c.AllStructuralFeatures) {
					int lb = sf.LoopbackIndex;
					if (lb != -1) {
						if (lb >= count)
							this.InitializationError(true, InterfacesStringRes.sInvalidLoopbackIndex(c.Name, sf.Name, lb,
							                                                                         count));
						else if (loopBackMembers[lb] == -1)
							loopBackMembers[lb] = sf.IndexInAllStructuralFeatures;
						else
							this.InitializationError(true, InterfacesStringRes.sConflictingLoopbackIndexes(sf.Name, c.AllStructuralFeatures[loopBackMembers[lb]].Name, c.Name, lb));
					}
				}
			}

			// An association needs two typed ends that see each other; a derived association may
			// lack opposite ends. A link class that inherits from either end type is also
			// rejected.
			foreach (IAssociation assoc in this.AllAssociations) {
				if (assoc[0] == null || assoc[1] == null || assoc[0].Type_ == null || assoc[1].Type_ == null ||
				    ((assoc[0].OppositeEnd == null || assoc[1].OppositeEnd == null) && !UmlTaggedValues.Derived.GetValue(assoc.TaggedValues, false))) {
					this.InitializationError(false, InterfacesStringRes.sNot2Ends(assoc.Name));
				}
				else if (assoc.AssociationClass != null && (assoc.AssociationClass.IsA(assoc[0].Type_) || assoc.AssociationClass.IsA(assoc[1].Type_))) {
					this.InitializationError(true, InterfacesStringRes.sLinkInherits(assoc.AssociationClass.Name));
				}

			}

			// Any own feature of a subclass whose name matches a structural feature of its
			// superclass is a non-browsable collision.
			foreach (IClass c in m_TopSortedClasses)
				if (c.SuperClass != null)
					foreach (IFeature f in c.Features) {
						if (c.SuperClass.AllStructuralFeatures.GetItemByName(f.Name) != null)
							this.InitializationError(false, InterfacesStringRes.sMemberNameCollision(c.Name, f.Name));
					}
		}

		/// <summary>
		/// True for a single-multiplicity end tagged Embed; such an end stops Ecoify from
		/// generating a link class.
		/// </summary>
		static private bool EmbedAndNotMulti(IAssociationEnd ae) {
			return ae.Multiplicity.IsSingle && EcoTaggedValues.Embed.GetValue(ae.TaggedValues);
		}

		private void AddClassifier(IClassifier classifier) {
			AddClassifier(classifier, true);
		}

		/// <summary>
		/// Dictionary.Add throws if the full name is already present. Only the first class with a
		/// given Id is indexed. Short names are recorded only for dotted names and only when
		/// addShortName is true.
		/// </summary>
		private void AddClassifier(IClassifier classifier, bool addShortName) {
			string name = classifier.Name;
			m_AllClassifiersByName.Add(name, classifier);
			IClass c = classifier as IClass;
			if (c != null && !string.IsNullOrEmpty(c.Id) && !m_AllClassesById.ContainsKey(c.Id)) {
				m_AllClassesById.Add(c.Id, c);
			}
			if (addShortName && name.IndexOf('.') != -1) {
				string shortName = name.Substring(name.LastIndexOf('.') + 1);
				if (m_AllClassifiersByShortName.ContainsKey(shortName))
					m_AllClassifiersByShortName[shortName] = C_AmbigousTypeMarker;
				else
					m_AllClassifiersByShortName.Add(shortName, classifier);
			}
		}


		/// <summary>
		/// The phases run in a fixed order: implicit link classes, single root, breadth-first sort,
		/// class ids, members, link-class loopbacks, lookups, constraints, validation, indexes.
		/// Each phase relies on the results of the one before it.
		/// </summary>
		public void Ecoify() {
			PreEcoifySanityCheck();

			m_RegionDefinitions = EcoTaggedValues.RegionDefinitions.GetValue(TaggedValues, "");

			// implement associations
			foreach (UmlAssociation association in this.AllAssociations) {
				bool isDerived = association.IsDerived;

				// if any end has embed=true and multiplcity=single,
				// we can't let the association have a link class.
				if (!isDerived &&
				    !EmbedAndNotMulti(association[0]) && !EmbedAndNotMulti(association[1]) &&
				    association.AssociationClass == null) {
					// So here is an association without a link class,
					// we will have to create one.
					UmlClass linkClass = new UmlClass(association.Name, this);
					association.AssociationClass = linkClass;
					linkClass.AssociationInfo = association;
					linkClass.TaggedValueImpl.SetValue(EcoTaggedValues.FormerNames.Tag,
					                                   EcoTaggedValues.FormerNames.GetValue(association.TaggedValues));
					linkClass.IsImplicit = true;
					if (this.TopSortedClasses.GetItemByName(linkClass.Name) == null)
						this.TopSortedClasses.Add(linkClass);
					else
						this.InitializationError(true, InterfacesStringRes.sMultipleClassesSameName(linkClass.Name));
				}
				// A derived association must not have a link class; this is logged as
				// non-browsable.
				if (isDerived && association.AssociationClass != null) {
					this.InitializationError(false,
					                         InterfacesStringRes.sDerivedAssociationWithLinkClass(association.Name,
					                                                                              association.
					                                                                              	AssociationClass.Name));
				}
			}
			//
			// the set of classifiers is complete at this point
			// check inheritance
			//
			UmlClass rootClass = null;
			// Counts classes without a superclass and remembers the first one.
			int rootCount = 0;
			foreach (UmlClass c in this.TopSortedClasses)
				if (c.SuperClass == null) {
					rootCount++;
					if (rootClass == null)
						rootClass = c;
				}

			//
			// Add an implicit root class if needed. It will act as superclass for all classes
			// at the top level of the hierarchy.
			//
			UmlClass theOnlyRootClass = rootClass;

			// With zero or several roots, an abstract implicit class "<ModelName>Root" is created.
			// For a model named Shop with root classes Customer and Order, "ShopRoot" becomes the
			// superclass of both. With exactly one root, that class is kept.
			if (rootCount != 1) {
				theOnlyRootClass = new UmlClass(string.Format(CultureInfo.InvariantCulture, "{0}Root", this.Name), this);
				theOnlyRootClass.IsImplicit = true;
				theOnlyRootClass.IsAbstract = true;
				this.TopSortedClasses.Add(theOnlyRootClass);
			}

			foreach (UmlClass c in this.TopSortedClasses)
				if (c.SuperClass == null && c != theOnlyRootClass)
					// Add implicit superclass.
					c.SetSuperClass(theOnlyRootClass);


			//
			// Handle Versioned tagged value
			//
			if (theOnlyRootClass.IsImplicit)
				foreach (UmlClass c in this.TopSortedClasses)
					if (EcoTaggedValues.Versioned.GetValue(c.TaggedValues, false)) {
						theOnlyRootClass.TaggedValueImpl.SetValue(EcoTaggedValues.Versioned.Tag, "True");
					}


			//
			// Sort topologically
			//
			m_TopSortedClasses = new ClassCollection();
			TopSortedClasses.Add(theOnlyRootClass);

			// Bread-First algorithm
			for (int i = 0; i < TopSortedClasses.Count; i++) {
				ClassCollection sortedList = ((UmlClass) TopSortedClasses[i]).SubClassesImpl;
				sortedList.Sort(new ClassNameComparer());
				foreach (UmlClass child in sortedList) {
					m_TopSortedClasses.Add(child);
				}
			}

			// Checked after each phase so later phases never run on a model already marked
			// non-browsable.
			if(this.IsBrowsable==false)
				return;

			// Added id's to classes needed for persistence
			for (int i = 0; i < m_TopSortedClasses.Count; i++) {
				((UmlClass) m_TopSortedClasses[i]).Ecoify(i);
			}
			if(this.IsBrowsable==false)
			  return;
			// Members are set up only after every class has its index, so features can refer to
			// classes anywhere in the list.
			foreach (UmlClass umlClass in m_TopSortedClasses) {
				umlClass.EcoifyAllMembers();
				umlClass.InitializeDerivationExpressions();
			}
			if(this.IsBrowsable==false)
				return;

			// Handle link classes. Handling them later, since some link classes might be generated.
			foreach (UmlClass cl in m_TopSortedClasses) {
				// A link class must end with its two association ends. They get loopback indexes
				// just past the largest among the other features. For example, loopbacks -1, 3, -1
				// give the ends 4 and 5; with none set, they get 0 and 1.
				if (cl.Association != null) { // A link class
					cl.FixupVersioned();
					int allStructuralFeaturesCount = cl.AllStructuralFeatures.Count;
					if ((allStructuralFeaturesCount < 2) ||
					    !(cl.AllStructuralFeatures[allStructuralFeaturesCount - 2] is AssociationEndBase) ||
					    !(cl.AllStructuralFeatures[allStructuralFeaturesCount - 1] is AssociationEndBase)) {
						throw new EcoInternalErrorException(string.Format("AssocClass {0}: innterlink error)", cl.Name));
					}
					int maxLoopback = -1;
					for (int i = 0; i < allStructuralFeaturesCount - 2; i++)
						if (cl.AllStructuralFeatures[i].LoopbackIndex > maxLoopback)
							maxLoopback = cl.AllStructuralFeatures[i].LoopbackIndex;

					((StructuralFeature) cl.AllStructuralFeatures[allStructuralFeaturesCount - 2]).LoopbackIndex = maxLoopback + 1;
					((StructuralFeature) cl.AllStructuralFeatures[allStructuralFeaturesCount - 1]).LoopbackIndex = maxLoopback + 2;
				}
			}
			if(this.IsBrowsable==false)
				return;
			foreach (UmlClass cl in m_TopSortedClasses) {
				// Built after the link-class loopbacks above are final.
				cl.InitializeLoopBackIndexLookup();
			}
			if(this.IsBrowsable==false)
				return;
			// Multiplicity constraints are generated only when the model's tagged value asks for
			// them.
			if (EcoTaggedValues.GenerateMultiplicityConstraints.GetValue(this.TaggedValues, false))
				foreach (UmlClass cl in m_TopSortedClasses) {
					cl.AddMultiplicityConstraints();
				}
			if(this.IsBrowsable==false)
				return;

			// Associations are validated only if nothing at all has been logged so far.
			if (this.IsRunnable) {
				foreach (UmlAssociation association in this.Associations) {
					association.Validate();
				}
			}

			#region name indexes

			// Classes without an ObjectType are left out. A second classifier with the same
			// ObjectType makes Add throw.
			m_TypeIndex = new Dictionary<Type, IClassifier>();
			foreach (IClassifier c in this.TopSortedClasses) {
				if (c.ObjectType != null)
					m_TypeIndex.Add(c.ObjectType, c);
			}
			foreach (IClassifier c in this.SimpleTypes) {
				m_TypeIndex.Add(c.ObjectType, c);
			}

			// The dictionaries are recreated here, so a repeated Ecoify starts from empty indexes.
			m_AllClassifiersByName = new Dictionary<string, IClassifier>();
			m_AllClassifiersByShortName = new Dictionary<string, object>();
			m_AllClassesById = new Dictionary<string, IClass>();
			foreach (IClassifier c in this.TopSortedClasses) {
				this.AddClassifier(c);
			}
			foreach (IClassifier c in this.SimpleTypes) {
				this.AddClassifier(c);
			}

			// Collection types are indexed after all element types, and their dotted names also
			// take part in short-name ambiguity.
			this.AddClassifier(this.PredefinedTypes.GenericCollectionType);
			foreach (IClassifier c in this.TopSortedClasses) {
				AddClassifier(c.CollectionType);
			}
			foreach (IClassifier c in this.SimpleTypes) {
				AddClassifier(c.CollectionType);
			}

			// m_IsEcoified is set even if this check logs errors, because those errors only change
			// the log and the browsable flag.
			PostEcoifySanityCheck();
			m_IsEcoified = true;

			#endregion
		}

		/// <summary>
		/// Depends on the breadth-first order from Ecoify, so a grandparent's regions or machine
		/// reach a grandchild in one pass. A class with its own machine gains its superclass's
		/// regions; a class without one shares its superclass's machine.
		/// </summary>
		public void PropagateStateMachines() {
			// If any of our ancestors has a state machine, then we
			// take over its regions, or link to it if we have none.
			foreach (UmlClass c in m_TopSortedClasses) {
				if (c.SuperClass != null)
					if (c.StateMachine != null && c.SuperClass.StateMachine != null) {
						// We have a state machine and our superclass also
						// has one. Merge our superclass' regions into ours.
						RegionCollection regions = c.StateMachine.Regions as RegionCollection;
						foreach (IRegion inheritedRegion in c.SuperClass.StateMachine.Regions) {
							if (regions.GetItemByName(inheritedRegion.Name) != null)
								InitializationError(true, InterfacesStringRes.sInheritedStateMachinesMustHaveUniqueNames(c.Name, inheritedRegion.Name));
							else
								regions.Add(inheritedRegion);
							// The inherited state attribute is looked up by index in the
							// subclass's own feature list and added even when the region's name
							// clashed.
							if (inheritedRegion.StateAttribute != null)
								(c.StateMachine.AllStateAttributes as AttributeCollection).Add(c.AllStructuralFeatures[inheritedRegion.StateAttribute.IndexInAllStructuralFeatures] as IAttribute);
						}
					}
					else if (c.StateMachine == null && c.SuperClass.StateMachine != null)
						// We have no state machine, but our superclass does.
						// Link to our superclass' state machine.
						c.StateMachine = c.SuperClass.StateMachine;
			}
		}

		/// <summary>
		/// The source type must be a registered PrimitiveType; the target may be any registered
		/// simple type.
		/// </summary>
		public void InstallAssignConverter(Type fromType, Type toType, ITypeConverter converter) {
			PrimitiveType t1 = m_SimpleTypes[fromType] as PrimitiveType;

			if (t1 == null)
				throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, InterfacesStringRes.sTypeNotFound(GetType().Name, "InstallAssignConverter", fromType.FullName)));

			ISimpleType t2 = m_SimpleTypes[toType];

			if (t2 == null)
				throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, InterfacesStringRes.sTypeNotFound(GetType().Name, "InstallAssignConverter", toType.FullName)));

			t1.AddAssignConversion(t2, converter);
		}

		/// <summary>
		/// Unlike InstallAssignConverter, the source may be any registered SimpleType.
		/// </summary>
		public void InstallConverter(Type fromType, Type toType, ITypeConverter converter) {
			SimpleType t1 = m_SimpleTypes[fromType] as SimpleType;

			if (t1 == null)
				throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, InterfacesStringRes.sTypeNotFound(GetType().Name, "InstallConverter", fromType.FullName)));

			ISimpleType t2 = m_SimpleTypes[toType];

			if (t2 == null)
				throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, InterfacesStringRes.sTypeNotFound(GetType().Name, "InstallConverter", toType.FullName)));

			t1.AddConversion(t2, converter);
		}


		/// <summary>
		/// Returns the registered simple type or creates one. The default values are an empty
		/// array, "", a space for char, or Activator's default. A type that fails those checks is
		/// logged as non-browsable and replaced by the Int32 type.
		/// </summary>
		public ISimpleType GetEnsuredSimpleType(Type type_) {
			ISimpleType ecoType = m_SimpleTypes[type_];
			if (ecoType != null)
				return ecoType;

			// Nullable types are named from their argument, for example "Nullable<System.Int32>".
			if (type_.IsNullable()) {
				ecoType = new PrimitiveType("Nullable<" + type_.GetGenericArguments()[0].FullName + ">", type_, this, null);
			}
			else {
				object defaultValue;
				if (type_.IsArray)
					defaultValue = Array.CreateInstance(type_.GetElementType(), 0);
				else if (type_ == typeof (string))
					defaultValue = "";
				else if (type_ == typeof (char))
					defaultValue = C_SpaceCharacter;
				else if (type_.IsValueType || UmlRtSupport.IsValidEcoAttributeType(type_))
					defaultValue = Activator.CreateInstance(type_);
				else {
					this.InitializationError(false, InterfacesStringRes.sTypeIsNotAValidSimpleType(type_));
					return GetEnsuredSimpleType(typeof (Int32));
				}

				if (type_.IsEnum)
					ecoType = new ReflectedEnumerationType(type_.FullName, type_, this, defaultValue);
				else
					ecoType = new PrimitiveType(type_.FullName, type_, this, defaultValue);

				m_SimpleTypes.Add(ecoType);
			}
			return ecoType;
		}

		/// <summary>
		/// Duplicate class names are logged as a browsable error, and the second class is dropped.
		/// </summary>
		public void AddClass(IClass class_) {
			if (m_TopSortedClasses.GetItemByName(class_.Name) == null)
				m_TopSortedClasses.Add(class_);
			else
				this.InitializationError(true, InterfacesStringRes.sMultipleClassesSameName(class_.Name));
		}

		/// <summary>
		/// Packages are visited in name order, so the result does not depend on the order they were
		/// added.
		/// </summary>
		public string GetCheckSumData() {
			StringBuilder sb = new StringBuilder();
			this.CollectCheckSumData(sb);
			foreach (Package package in m_Packages.OrderedByName())
				package.CollectCheckSumData(sb);
			return sb.ToString();
		}

		/// <summary>
		/// The hash is computed once and reused; later model changes do not alter it.
		/// </summary>
		public int CheckSum
		{
			get
			{
                if (m_CheckSum == -1)
                    m_CheckSum = Eco.Support.EcoSupport.GetHashCode(GetCheckSumData());
				return m_CheckSum;
			}
		}


		/// <summary>
		/// Gets or creates a new tuple type that has the given name.
		/// </summary>
		/// <param name="name">Name of the new type.</param>
		/// <param name="parts">List of parts of the tuple type. The parts of the tuple will appear
		/// in the same order as the parts in the types.</param>
		/// <returns></returns>
		public ITupleType GetTupleType(string name, IList<ClassifierNamePair> parts) {
			ITupleType host;
			if (m_AllClassifiersByName.ContainsKey(name)) {
				host = m_AllClassifiersByName[name] as ITupleType;
				if (host == null)
					throw new Exception(String.Format("Type {0} already exists, but it is not a tuple", name));

				for (int i = 0; i < parts.Count; i++) {
					if (parts[i].Name != host.AllStructuralFeatures[i].Name)
						throw new Exception(
							String.Format(
								"Type {0} already exists but name for part {1} does not match ({2} vs {3})",
								name,
								i,
								parts[i].Name,
								host.AllStructuralFeatures[i].Name));
					if (parts[i].Classifier != host.AllStructuralFeatures[i].Type_)
						throw new Exception(
							String.Format(
								"Type {0} already exists but type for part {1} does not match ({2} vs {3})",
								name,
								parts[i].Name,
								parts[i].Classifier.Name,
								host.AllStructuralFeatures[i].Type_.Name));
				}
				return host;
			}

			host = new TupleType(name, parts, this);
			AddClassifier(host, false);
			AddClassifier(host.CollectionType, false);
			return host;
		}

		/// <summary>
		/// Builds a name from the parts in order. For example, x of System.Int32 and y of
		/// System.String give "x:System.Int32+y:System.String", so the same parts in the same order
		/// always map to one tuple.
		/// </summary>
		public ITupleType GetTupleType(IList<ClassifierNamePair> parts) {
			StringBuilder nameparts = new StringBuilder();
			foreach (ClassifierNamePair part in parts) {
				if (nameparts.Length > 0)
					nameparts.Append("+");
				nameparts.Append(part.Name);
				nameparts.Append(":");
				nameparts.Append(part.Classifier.Name);
			}
			return GetTupleType(nameparts.ToString(), parts);
		}
	}
}
