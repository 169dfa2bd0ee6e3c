/*
 * A node holding one OCL value: its element and OCL type, whether it owns that element or only
 * references it, or a classifier when the node stands for a type, plus its position and model
 * name.
 */
namespace Eco.Ocl.Support {
	using Eco.ObjectRepresentation;
	using Eco.UmlRt;
	
	public interface IOclValue {
		IElement Element { get; }
		IOclType OclType { get; }
		void SetOwnedElement(IElement value);
		void SetReferenceElement(IElement value);
		void SetReferenceClassifier(IClassifier value);
		void SetDefaultValue(IOclOperationSupport support);
		bool IsTypeNode { get; }
		bool OwnsValue { get; }
		int Pos { get; }
		IClassifier ClassifierValue { get; }
		void TransferValue(IOclValue node);
		string ModelName { get; }
	}
}
