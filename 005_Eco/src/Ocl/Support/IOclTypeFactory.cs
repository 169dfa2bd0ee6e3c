/*
 * Supplies the OCL type of types and maps UML classifiers to OCL types.
 */
namespace Eco.Ocl.Support {
	using Eco.UmlRt;
	
	public interface IOclTypeFactory {
		IOclType TypeType { get; }
		IOclType TypeForClassifier(IClassifier classifier);
	}
}
