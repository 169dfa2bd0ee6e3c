/*
 * Constraint collection with one shared static empty instance that hides the base Empty.
 */
namespace Eco.UmlRt.Impl {
	public class ConstraintCollection : ModelElementCollectionBaseY<IConstraint>, IConstraintCollection {
		static ConstraintCollection m_Empty = new ConstraintCollection();

		public static new ConstraintCollection Empty {
			get { return m_Empty; }
		}
	}
}
