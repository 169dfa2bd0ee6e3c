/*
 * Runs expressions that yield object lists, with overloads adding a root element, external
 * variables and maxAnswers and offset paging; GetValue takes the same inputs but returns a single
 * element.
 */
using System.Runtime.InteropServices;
namespace Eco.Services {
	using Eco.ObjectRepresentation;
	
	[Guid("86F79502-6257-40B4-868D-F867B16A7DFD")]
	[ComVisible(true)]
	public interface IOclPsService : IOclPsTypeService, ITypeService {
		IObjectList Execute(string expression);
	
		IObjectList Execute(string expression, int maxAnswers, int offset);
	
		IObjectList Execute(IElement root, string expression);
	
		IObjectList Execute(IElement root, IExternalVariableList variableList, string expression, int maxAnswers, int offset);
		
		IElement GetValue(IElement root, IExternalVariableList variableList, string expression, int maxAnswers, int offset);
	}
}
