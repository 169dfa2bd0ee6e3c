/*
 * Feature collection with a shared empty instance and a name-sorted copy of its items.
 */
using System.Collections.Generic;

namespace Eco.UmlRt.Impl {
	public class FeatureCollection : ModelElementCollectionBaseY<IFeature>, IFeatureCollection {
		static FeatureCollection m_Empty = new FeatureCollection();

		public static new FeatureCollection Empty {
			get { return m_Empty; }
		}

		class NameComparer : IComparer<IFeature> {
			#region IComparer<IFeature> Members
			/// <summary>
			/// string.Compare uses the current culture, and a null name sorts before any other.
			/// </summary>
			public int Compare(IFeature x, IFeature y) {
				return string.Compare(x.Name, y.Name);
			}
			#endregion
		}

		/// <summary>
		/// Builds and sorts a new list on each call, leaving the collection's own order untouched.
		/// </summary>
		public IList<IFeature> OrderedByName() {
			List<IFeature> orderedList = new List<IFeature>();
			foreach (IFeature feature in this) {
				orderedList.Add(feature);
			}
			orderedList.Sort(new NameComparer());
			return orderedList;
		}
	}
}
