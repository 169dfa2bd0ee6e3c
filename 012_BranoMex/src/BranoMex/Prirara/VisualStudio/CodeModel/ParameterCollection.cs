/*
 * Exposes the parameters of an ElementKey, which must also implement IParametersProvider, as code
 * elements. Each item is looked up with FindElement first. A missing one is built as a
 * ParameterElement under this collection's Parent and recorded in Model.Members.
 */
using EnvDTE;
using BranoMex.Prirara.CodeModel;

namespace BranoMex.Prirara.VisualStudio.CodeModel {
	public class ParameterCollection : ElementsBase {
		ElementKey key;
		public ParameterCollection(ProjectNode aParent, object parent, ElementKey key) : base(aParent, parent) {
			this.key = key;
		}

		protected override CodeElement GetItem(int index) {
			CodeElement item;
			var parameter = ((IParametersProvider)key).GetParameter(index);
			item = Model.FindElement<CodeElement>(parameter);
			if (item == null) {
				var element = new ParameterElement(Model, Parent, parameter);
				Model.Members[parameter] = element;
				item = element;
			}
			return item;
		}

		public override int Count {
			get {
				return ((IParametersProvider)key).ParameterCount;
			}
		}
	}	
}
