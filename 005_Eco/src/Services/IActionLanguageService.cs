using System.Runtime.InteropServices;
namespace Eco.Services {
	using System;
	using Eco.ObjectRepresentation;
	using Eco.UmlRt;
	
	/// <summary>
	/// Runs action language expressions, which may change objects. The Execute overloads discard
	/// the result, and the Evaluate overloads return it. A root object, if given, is the context
	/// that members are read from. An external variable list gives names the expression can use.
	/// </summary>
	[ComVisible(true)]
	[Guid("C414A3EB-2B7B-42DE-B3AD-62F2A7D26662")]
	public interface IActionLanguageService : IActionLanguageTypeService, ITypeService {
		/// <summary>Executes an action language expression.</summary>
		void Execute (string expression);
		
		/// <summary>Executes an action language expression.</summary>
		void Execute (string expression, IExternalVariableList variableList);
		
		/// <summary>Executes an action language expression. 
		/// The root vertex of the expression is initiated with the specified 
		/// object. This can be seen as the object which is the main object of 
		/// the expression e.g. the object that member functions and attributes are accessed from.</summary>
		void Execute (IElement root, string expression);
		
		/// <summary>Executes an action language expression. 
		/// The root vertex of the expression is initiated with the specified 
		/// object. This can be seen as the object which is the main object of 
		/// the expression e.g. the object that member functions and attributes are accessed from.</summary>
		void Execute (IElement root, string expression, IExternalVariableList variableList);
		
		
		/// <summary>Executes an expression and returns its result.</summary>
		IElement Evaluate (string expression);
		
		/// <summary>Executes an expression and returns its result.</summary>
		IElement Evaluate (string expression, IExternalVariableList variableList);
		
		/// <summary>Executes an expression and returns its result.
		/// The root vertex of the expression is initiated with the specified 
		/// object. This can be seen as the object which is the main object of 
		/// the expression e.g. the object that member functions and attributes are accessed from.</summary>
		IElement Evaluate (IElement root, string expression);
		
		/// <summary>Executes an expression and returns its result.
		/// The root vertex of the expression is initiated with the specified 
		/// object. This can be seen as the object which is the main object of 
		/// the expression e.g. the object that member functions and attributes are accessed from.</summary>
		IElement Evaluate (IElement root, string expression, IExternalVariableList variableList);
	}
}
