/*
 * Gathers what an expression needs before evaluation: the type system, the three expression type
 * services, external variables and a static UML type.
 */
namespace Eco.Services {
	using Eco.ObjectRepresentation;
	using Eco.UmlRt;
	
	public interface IStaticContext {
		IEcoTypeSystem TypeSystem { get; }
		IOclTypeService OclTypeService { get; }
		IOclPsTypeService OclPsTypeService { get; }
		IActionLanguageTypeService ActionLanguageTypeService { get; }
		IExternalVariableList VariableList { get; }
		
		IClassifier StaticUmlType { get; }
	}
}
