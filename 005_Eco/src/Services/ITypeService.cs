/*
 * Answers static questions about an expression without evaluating it: its result type, the
 * structural feature it refers to, and whether it is read-only, each against a context classifier
 * and optionally external variables; it also lists and installs OCL operations.
 */
using System.Runtime.InteropServices;
namespace Eco.Services {
	using Eco.ObjectRepresentation;
	using Eco.UmlRt;
	using Eco.Ocl.Support;
	
	[Guid("621D7076-EB41-40A9-9D82-D7B42E1B122E")]
	[ComVisible(true)]
	public interface ITypeService {
		IClassifier ExpressionType(string expression, IClassifier context, bool reRaise);
		
		IClassifier ExpressionType(string expression, IClassifier context, bool reRaise, IExternalVariableList variableList);
		
		IStructuralFeature ExpressionModelInfo(string expression, IClassifier context, bool reRaise);
		
		IStructuralFeature ExpressionModelInfo(string expression, IClassifier context, bool reRaise, IExternalVariableList variableList);
		
		bool ExpressionIsReadOnly(string expression, IClassifier context, bool reRaise);
		
		bool ExpressionIsReadOnly(string expression, IClassifier context, bool reRaise, IExternalVariableList variableList);
		
		IOclOperation[] InstalledOclOperations { get; }
		
		void InstallOperation(IOclOperation operation);
	}
}
