/*
 * Stores a package's classes, associations and subpackages in typed collections, plus one
 * owned-elements collection kept unique by name. Each Add method refuses an element that already
 * belongs to a package. It then records the element, adds it to the owned elements and sets the
 * element's Package back-reference. Checksum data comes from the base element followed by every
 * owned element in name order.
 */
using System.Text;

using Eco.Interfaces;
using Eco.Support;

namespace Eco.UmlRt.Impl
{
	public class Package : UmlRtElementWithSystem, IEcoPackage {
		readonly AssociationCollection m_Associations = new AssociationCollection();
		readonly ClassCollection m_Classes = new ClassCollection();
		readonly ModelElementNamedCollectionBase m_OwnedElements = new ModelElementNamedCollectionBase();
		readonly PackageCollection m_Packages = new PackageCollection();

		public Package( string name, IEcoTypeSystem typeSystem) : base( name, typeSystem ) {
		}

		#region IPackage Members

		public IModelElementCollection OwnedElements {
			get { return m_OwnedElements; }
		}

		#endregion
		#region IEcoPackage Members

		public IEcoPackage EcoPackage {
			get { return this; }
		}

		public IClassCollection Classes { get { return m_Classes; } }

		public IPackageCollection Packages {
			get { return m_Packages; }
		}
		#endregion
		#region IEcoModel Members

		public IAssociationCollection Associations {
			get { return m_Associations; }
		}

		void AddOwnedElement(IModelElement element) {
			// On a duplicate name the element is not added and an initialization error is raised.
			// By then the caller has already put the element in its typed collection.
			if(m_OwnedElements.GetItemByName(element.Name) == null) {
				m_OwnedElements.Add( element );
			} else {
				InitializationError( true, InterfacesStringRes.sMultiplePackageElementsSameName( this.Name, element.Name ) );
			}
		}
		///<summary>Override this abstract method in each subclass and return its UML metamodel class</summary>
		protected override string GetUmlClassName() {
			return "Package";
		}


		public void AddClass( UmlClass class_ ) {
			// Precondition: the class must not yet belong to any package, otherwise
			// ArgumentException naming both the class and its current package.
			if(class_.Package != null)
				throw new System.ArgumentException( InterfacesStringRes.sClassAlreadyBelongsToPackage( class_.Name, class_.Package.Name ) );
			m_Classes.Add( class_ );
			AddOwnedElement( class_ );
			class_.Package = this;
		}

		public void AddAssociation( UmlAssociation Association ) {
			if(Association.Package != null)
				throw new System.ArgumentException( InterfacesStringRes.sAssociationAlreadyBelongsToPackage( Association.Name, Association.Package.Name ) );
			m_Associations.Add( Association );
			// An association whose association class carries the same name is kept out of the
			// owned elements, which keeps the pair from clashing there under one name.
			if(Association.AssociationClass == null || Association.AssociationClass.Name != Association.Name)
				AddOwnedElement( Association );
			Association.Package = this;
		}

		/// <summary>
		/// Besides the usual steps, the subpackage is registered with the type system's list of all
		/// packages; the cast throws InvalidCastException if the type system is not an
		/// EcoTypeSystem.
		/// </summary>
		public void AddPackage( Package package ) {
			if(package.Package != null)
				throw new System.ArgumentException( InterfacesStringRes.sPackageAlreadyBelongsToPackage( package.Name, package.Package.Name ) );
			m_Packages.Add( package );
			AddOwnedElement( package );
			package.Package = this;
			( (EcoTypeSystem)TypeSystem ).AddToAllPackages( package );
		}		
		#endregion

		/// <summary>
		/// Concatenates lines to build up the checksum for this package
		/// </summary>
		public override void CollectCheckSumData( StringBuilder sb ) {
			base.CollectCheckSumData( sb );
			// Ordering by name keeps the checksum independent of insertion order; an owned element
			// that is not a UmlRtElementBase makes the foreach cast throw InvalidCastException.
			foreach(UmlRtElementBase item in m_OwnedElements.OrderedByName()) {
				item.CollectCheckSumData( sb );
			}
		}
	}
}
