/*
 * Provides typed collections of model elements, most of them empty subclasses of
 * ModelElementCollectionBaseY or CollectionBaseY that only attach the matching interface. Several
 * also expose the typed GetItemByName and indexer through explicit implementations of wider
 * interfaces such as IClassifierCollection, IFeatureCollection and IStructuralFeatureCollection. A
 * caller holding the general interface therefore gets the same elements, typed as the wider
 * element. Some classes keep one shared static Empty instance. Two comparers order elements by
 * name: packages with culture-sensitive string.Compare, and classes with
 * EcoSupport.CaseIndependentCompare.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Eco.Support;

namespace Eco.UmlRt.Impl

{
  /// <summary>
  /// The T : IClassifier constraint is what lets the typed results of the base collection be
  /// returned as IClassifier without a cast.
  /// </summary>
  public class ClassifierCollectionBase<T>: ModelElementCollectionBaseY<T>, IClassifierCollection where T: IClassifier
  {
    #region IClassifierIterator Members
	  /// <summary>
	  /// Forwards to the typed base lookup. The result is the same element, widened to IClassifier.
	  /// </summary>
	  IClassifier IClassifierCollection.GetItemByName(string Name)
	  {
		  return GetItemByName(Name);
	  }

	  IClassifier IClassifierCollection.this[int index]
	  {
	    get { return this[index]; } 
	  }

    #endregion IClassifierIterator Members
  }


	public sealed class ClassifierCollection: ClassifierCollectionBase<IClassifier>
	{
		/// <summary>
		/// Created once when the type is initialized. Every read of Empty returns this same object,
		/// so anything added to it is seen by all callers.
		/// </summary>
		private static ClassifierCollection m_Empty = new ClassifierCollection();
		public static ClassifierCollection Empty 
		{
			get{ return m_Empty;}
		}
	}

	/// <summary>
	/// Implements IClassifierCollection through its own explicit members instead of deriving from
	/// ClassifierCollectionBase, alongside IClassCollection.
	/// </summary>
	public class ClassCollection: ModelElementCollectionBaseY<IClass>, IClassifierCollection, IClassCollection
	{
		#region IClassifierIterator Members
		IClassifier IClassifierCollection.GetItemByName(string Name)
		{
			return GetItemByName(Name);
		}

		IClassifier IClassifierCollection.this[int index]
		{
			get { return this[index]; } 
		}

		#endregion IClassifierIterator Members

		/// <summary>
		/// A single shared instance. UmlClass.SuperTypes returns it for classes without a
		/// superclass.
		/// </summary>
		private static ClassCollection m_Empty = new ClassCollection();

		public static ClassCollection Empty 
		{
			get{ return m_Empty;}
		}
	}

	public class PackageCollection: ModelElementCollectionBaseY<IPackage>, IPackageCollection
	{
		/// <summary>
		/// Copies the elements into a new list and sorts that list, so the collection itself keeps
		/// its original order.
		/// </summary>
		public IList<IPackage> OrderedByName()
		{
			List<IPackage> result = new List<IPackage>();
			foreach(IPackage p in this)
				result.Add(p);
			// List.Sort is not stable, so packages with equal names have no guaranteed relative
			// order.
			result.Sort(new NameComparer());
			return result;
		}

		#region Private class NameComparer
		private class NameComparer: IComparer<IPackage>
		{
			[SuppressMessage("Microsoft.Globalization", "CA1309:UseOrdinalStringComparison", MessageId = "System.String.Compare(System.String,System.String)",
				Justification = @"Suppression is OK here.")]
			public int Compare(IPackage x, IPackage y)
			{
				// string.Compare without a comparison argument uses the current culture, and a
				// null name sorts before any non-null name.
				return string.Compare(x.Name, y.Name);
			}
		}
		#endregion
	}

  /// <summary>Collections of UML <c>uml::Attribute</c>.</summary>
  public class StructuralFeatureCollection: ModelElementCollectionBaseY<IStructuralFeature>, IStructuralFeatureCollection
  {
	/// <summary>
	/// Shared empty instance, returned to every caller.
	/// </summary>
	private static StructuralFeatureCollection m_Empty = new StructuralFeatureCollection();
	public static StructuralFeatureCollection Empty 
	{
	  get{ return m_Empty;}
	}
	#region IFeatureIterator Members

	/// <summary>
	/// Explicit IFeatureCollection access forwards to the typed lookup and indexer, returning the
	/// same element as IFeature.
	/// </summary>
	IFeature IFeatureCollection.GetItemByName(string Name)
	{
		return GetItemByName( Name );
	}

	IFeature IFeatureCollection.this[int index]
	{
		get { return this[index]; } 
	}


    #endregion IFeatureIterator Members
  }

  public class MethodCollection: ModelElementCollectionBaseY<IMethod>, IMethodCollection 
  {
    #region IFeatureIterator Members
	/// <summary>
	/// Same forwarding pattern as the other collections, so methods can be read as plain features.
	/// </summary>
	IFeature IFeatureCollection.GetItemByName(string Name)
	{
		return GetItemByName( Name );
	}

	IFeature IFeatureCollection.this[int index]
	{
		get { return this[index]; } 
	}

	#endregion IFeatureIterator Members
  }

  /// <summary>
  /// Implements both the feature and the structural-feature views, each forwarding to the single
  /// typed lookup and indexer.
  /// </summary>
  public class AttributeCollection: ModelElementCollectionBaseY<IAttribute>, IAttributeCollection
  {
	#region IFeatureIterator Members
	IFeature IFeatureCollection.GetItemByName(string Name)
	{
		return GetItemByName( Name );
	}

	IFeature IFeatureCollection.this[int index]
	{
	  get { return this[index]; } 
	}

	#endregion IFeatureIterator Members

	#region IStructuralFeatureIterator Members
	IStructuralFeature IStructuralFeatureCollection.GetItemByName(string Name)
	{
		return GetItemByName(Name);
	}

	IStructuralFeature IStructuralFeatureCollection.this[int index]
	{
	  get { return this[index]; } 
	}

	#endregion IStructuralFeatureIterator Members
  }

	#region AssociationCollection
	public class AssociationCollection : ModelElementCollectionBaseY<IAssociation>, IAssociationCollection
	{
	}
	#endregion

  #region StateNamedCollection
	public sealed class StateNamedCollection : ModelElementCollectionBaseY<IState>, IStateNamedCollection
	{
	}
  #endregion

  #region RegionCollection
	public sealed class RegionCollection : ModelElementCollectionBaseY<IRegion>, IRegionCollection
	{
	}
  #endregion

  #region VertexCollection
	public sealed class VertexCollection : ModelElementCollectionBaseY<IVertex>, IVertexCollection
	{
	}
  #endregion

  #region StateCollection
	/// <summary>
	/// The collections from here on derive from CollectionBaseY rather than
	/// ModelElementCollectionBaseY.
	/// </summary>
	public sealed class StateCollection : CollectionBaseY<IState>, IStateCollection
	{
	}
  #endregion

  #region TriggerCollection
  public sealed class TriggerCollection : CollectionBaseY<ITrigger>, ITriggerCollection
  {
  }
  #endregion

  #region TransitionCollection
  public class TransitionCollection : CollectionBaseY<ITransition>, ITransitionCollection
  {
  }
  #endregion

  #region StateRepresentationPartCollection
  public class StateRepresentationPartCollection : CollectionBaseY<IStateRepresentationPart>, IStateRepresentationPartCollection
  {
  }
  #endregion

	/// <summary>
	/// Orders classes by name, ignoring case.
	/// </summary>
	public sealed class ClassNameComparer : IComparer<IClass>
	{
		#region IComparer<IClass> Members
		[SuppressMessage("Microsoft.Globalization", "CA1309:UseOrdinalStringComparison", MessageId = "Eco.Support.EcoSupport.CaseIndependentCompare(System.String,System.String)",
			Justification = @"The suppression is OK here.")]
		public int Compare(IClass x, IClass y)
		{
			// Names that differ only in case compare as equal, so such classes keep no defined
			// relative order in a sort.
			return EcoSupport.CaseIndependentCompare(x.Name, y.Name);
		}
		#endregion

		#region IModelElement comparison
		/// <summary>
		/// Casts both arguments to IClass, so any non-null argument that is not a class raises
		/// InvalidCastException.
		/// </summary>
		public int Compare(IModelElement x, IModelElement y)
		{
			return Compare((IClass)x, (IClass)y);
		}

		#endregion
	}

}
