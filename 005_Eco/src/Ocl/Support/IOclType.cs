/*
 * Describes an OCL type: its name, the UML classifier behind it, predicates for its kind,
 * conformance and sameness checks, a least common type, and the bag, set, sequence and ordered set
 * types built from it.
 */
namespace Eco.Ocl.Support {
	using Eco.UmlRt;
	
	public interface IOclType {
		string Name();
		IClassifier UMLType { get; }
		bool IsListType();
		bool IsObjectListType();
		bool IsObjectType();
		bool IsFeaturedType();
		bool IsPrimitiveType();
		bool IsEnumType();
		bool IsSimpleType();
		bool IsSameType(IOclType oclType);
		bool ConformsTo(IOclType oclType);
		bool HasUmlType();
		IOclType BagType();
		IOclType SetType();
		IOclType SequenceType();
		IOclType OrderedSetType();
		IOclType CollectionType { get; }
		IOclType ElementType { get; }
		IOclType LeastCommonType(IOclType oclType);
	}
}
