/*
 * Exposes a lookup's custom attributes as a code-element collection: Count is the lookup's Length,
 * and each indexed read wraps that entry in a new AttributeElement.
 */
using EnvDTE;
using BranoMex.Prirara.CodeModel;

namespace BranoMex.Prirara.VisualStudio.CodeModel {
	public class AttributeCollection : ElementsBase {
		IIndexedLookup lookup;
		public AttributeCollection( ProjectNode aParent, object parent, IIndexedLookup source ) : base( aParent, parent ) { lookup = source; }
		protected override CodeElement GetItem( int index ) { 
			return new AttributeElement( Model, Parent, lookup.GetEntry( index ) ); }
		public override int Count { get { return lookup.Length; } }
	}
}
