/*
 * Wraps a single base-class element as a collection: Count is always 1 and every index returns
 * that same element.
 */
using EnvDTE;

namespace BranoMex.Prirara.VisualStudio.CodeModel {
	public class BaseClassCollection : ElementsBase {
		public BaseClassCollection(ProjectNode aParent, object parent, CodeElement type) : base(aParent, parent) { this.baseElement = type; }

		CodeElement baseElement;
		protected override CodeElement GetItem(int index) { return baseElement; }
		public override int Count { get { return 1; } }
	}
}
