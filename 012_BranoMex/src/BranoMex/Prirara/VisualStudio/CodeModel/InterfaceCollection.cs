/*
 * Lists a type's interfaces as code elements. Count is 0 when Interfaces is null. GetItem uses the
 * element FindElement returns for an interface, or creates one with CreateElementFor and records
 * it in Model.Members.
 */
using EnvDTE;
using BranoMex.Prirara.CodeModel;

namespace BranoMex.Prirara.VisualStudio.CodeModel {
	public class InterfaceCollection : ElementsBase {
		ITypeDeclaration type;
		public InterfaceCollection(ProjectNode aParent, object parent, ITypeDeclaration type) : base(aParent, parent) { this.type = type; }

		protected override CodeElement GetItem(int index) {
			var type = this.type.Interfaces[index];
			var item = Model.FindElement<CodeElement>(type);
			if (item == null) {
				item = CodeTypeElement.CreateElementFor(type, Model, false, null);
				Model.Members[type] = (BaseElement)item;
			}
			return item;
		}

		public override int Count {
			get { return (type.Interfaces == null) ? 0 : type.Interfaces.Length; }
		}
	}
}
