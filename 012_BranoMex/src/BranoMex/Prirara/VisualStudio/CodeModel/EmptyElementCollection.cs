/*
 * A collection with no elements: Count is 0 and any index yields null.
 */
using EnvDTE;

namespace BranoMex.Prirara.VisualStudio.CodeModel {
  public class EmptyElementCollection : ElementsBase {
    protected override CodeElement GetItem(int index) { return null; }
    public EmptyElementCollection(ProjectNode aParent, object parent) : base(aParent, parent) { }
    public override int Count { get { return 0; } }
  }
}
