#region using directives
using System.Runtime.InteropServices;
using Eco.UmlRt;
#endregion

namespace Eco.ObjectRepresentation
{
	/// <summary>
	/// Interface to a variable list to which variables can be added. Must be used by the components that provide the variables, hosting the variables (such as a blackbox OclExpression),
	/// and must be implemented the modifiable variable list (such as OclEvaluator).
	/// </summary>
	[Guid("4829986A-8730-481B-91EE-5810F23BAB02")]
    [ComVisible(true)]
    public interface IModifiableVariableList : IExternalVariableList
	{
		/// <summary>
		/// Adds another variable to this list. 
		/// </summary>
		/// <param name="name">The name of the variable.</param>
		/// <param name="element">Initial value.</param>
		void Add(string name, IElement element);

		/// <summary>
		/// Adds another variable to this list. 
		/// </summary>
		/// <param name="name">The name of the variable.</param>
		/// <param name="umlType">The UML type.</param>
		void Add(string name, IClassifier umlType);

		/// <summary>
		/// Adds another variable to this list. 
		/// </summary>
		/// <param name="name">The name of the variable.</param>
		/// <param name="t">The .Net type</param>
		void Add(string name, System.Type t);

		/// <summary>
		/// Adds another externalvariable to this list. 
		/// </summary>
		/// <param name="variable">The variable.</param>
		void Add(IExternalVariable variable);

		/// <summary>
		/// Adds another variable to this list. It has an undeclared .Net type. Should preferably not be used.
		/// </summary>
		/// <param name="name">The name of the variable.</param>
		/// <param name="value">Initial value.</param>
		void AddConstant(string name, object value);

		/// <summary>
		/// Removes a variable from the list. No-op if the variable doesn't exist.
		/// </summary>
		/// <param name="name">The name of the variable.</param>
		void Remove(string name);

		/// <summary>
		/// Removes the variable with the specific index from the list.
		/// </summary>
		/// <param name="i">The variable index.</param>
		void RemoveAt(int i);
	}
}
