using System.Runtime.InteropServices;
namespace Eco.Services {
	using Eco.ObjectRepresentation;
	using Eco.Subscription;
	using Eco.UmlRt;
	using Eco.Ocl.Support;
	
	/// <summary>
	/// Evaluates OCL queries. The EvaluateAndSubscribe overloads also set up subscriptions for
	/// changes that affect the result.
	/// </summary>
	[Guid("0688C213-5A24-4691-982D-6936BE8C83A4")]
	[ComVisible(true)]
	public interface IOclService : IOclTypeService, ITypeService {
		IElement Evaluate(string expression);
		
		IElement Evaluate(string expression, IExternalVariableList variableList);
		
		IElement Evaluate(IElement root, string expression);
		
		IElement Evaluate(IElement root, string expression, IExternalVariableList variableList);
		
		/// <summary>
		/// reevaluateSubscriber fires when the value may have changed. resubscribeSubscriber fires
		/// when the set of objects the expression depends on has changed.
		/// </summary>
		IElement EvaluateAndSubscribe(IElement root, string expression, ISubscriber reevaluateSubscriber, ISubscriber resubscribeSubscriber);
		
		IElement EvaluateAndSubscribe(IElement root, IExternalVariableList variableList, string expression, ISubscriber reevaluateSubscriber, ISubscriber resubscribeSubscriber);

		/// <summary>Evaluates an OCL expression and subscribes to the changes that could affect the value of the expression.</summary>
		/// <remarks>
		/// The matter is a little bit complicated when regarding expressions and types. When evaluating expressions it is sometimes
		/// required to have a static object at hand that represents the type in some abstract manner. Sometimes this type is there already,
		/// but more often it is neccessary to infer the type from the syntax and semantic of the expression. It it is not possible 
		/// to to infer the type from the syntax and semantic you must be able to supply the required 
		/// type info as a parameter. This is what the 'rootType' parameter is about. The idea here is that the service tries to infer the type, but
		/// if there already is a 'rootType' supplied by the caller it ignores any inferred type.
		/// </remarks>
		IElement EvaluateAndSubscribe(IElement root, IClassifier rootType, string expression, ISubscriber reevaluateSubscriber, ISubscriber resubscribeSubscriber);

		/// <overload>
		/// <summary>Evaluates an OCL expression and subscribes to the changes that could affect the value of the expression.</summary>
		/// </overload>
		/// <summary>Evaluates an OCL expression and subscribes to the changes that could affect the value of the expression.</summary>
		/// <param name="resubscribeSubscriber">Is triggered when the subscription should be redone. This is necessary in case some
		/// objects, on which the expression relies, has changed in such a way that they will no longer take part in the evaluation
		/// of the expression. An example may be an expression like 'self->select(name = 'Fido' or owner.name = 'Rex')'.</param>
		/// <remarks>
		/// The matter is a little bit complicated when regarding expressions and types. When evaluating expressions it is sometimes
		/// required to have a static object at hand that represents the type in some abstract manner. Sometimes this type is there already,
		/// but more often it is neccessary to infer the type from the syntax and semantic of the expression. It it is not possible 
		/// to to infer the type from the syntax and semantic you must be able to supply the required 
		/// type info as a parameter. This is what the 'rootType' parameter is about. The idea here is that the service tries to infer the type, but
		/// if there already is a 'rootType' supplied by the caller it ignores any inferred type.
		/// </remarks>
		IElement EvaluateAndSubscribe(IElement root, IClassifier rootType, IExternalVariableList variableList, string expression, ISubscriber reevaluateSubscriber, ISubscriber resubscribeSubscriber);
		
		/// <summary>Returns the derived value object of an expression.</summary>
		/// <param name="root">The context object of the expression (the self variable if property is derived in the UML-model).</param>
		/// <param name="expression">An OCL expression claiming to be a derived property.</param>
		/// <returns>The evaluated expression as a calculated (i.e. derived) value.</returns>
		/// <remarks>The expression must be valid as a derived property.</remarks>
		IElement GetDerivedElement(IElement root, string expression);
	}
}
