/*
 * Creates the values that expressions work with: typed variables and constants, typed or untyped
 * object lists and element collections with an allowDuplicates switch, external variable lists
 * seeded with one named value or type, null references and constraint checks.
 */
using System.Runtime.InteropServices;
namespace Eco.Services {
	using System;
	using Eco.ObjectRepresentation;
	using Eco.UmlRt;
	
	[Guid("7FC6BFD9-9845-427E-BA10-C72FE0D46C5D")]
	[ComVisible(true)]
	public interface IVariableFactoryService {
		IElement CreateVariable(IClassifier classifier);
		
		/// <summary>
		/// Overloads taking a CLR Type are marked hidden from COM; COM clients pass a classifier or
		/// a type name.
		/// </summary>
		[ComVisible(false)]
		IElement CreateVariable(Type type);
		
		IElement CreateVariable(string typeName);
		
		IElement CreateConstant(IClassifier classifier, object asObject);
		
		IElement CreateConstant(object asObject);
		
		IObjectList CreateUntypedObjectList(bool allowDuplicates);
		
		IObjectList CreateTypedObjectList(IClass umlClass, bool allowDuplicates);
		
		[ComVisible(false)]
		IObjectList CreateTypedObjectList(Type type, bool allowDuplicates);
		
		IElementCollection CreateUntypedElementCollection(bool allowDuplicates);
		
		IModifiableVariableList CreateVariableList();
		
		IModifiableVariableList CreateVariableList(string name, object valueAsObject);
		
		IModifiableVariableList CreateVariableList(string name, IElement value);
		
		IModifiableVariableList CreateVariableList(string name, IClassifier classifier);
		
		[ComVisible(false)]
		IModifiableVariableList CreateVariableList(string name, Type type);
		
		IExternalVariableList EmptyVariableList { get; }
		
		IObjectInstance NullReference { get; }
		
		/// <summary>
		/// Class-bound counterpart of the untyped NullReference property.
		/// </summary>
		IObjectInstance CreateTypedNullReference(IClass umlClass);
		
		IConstraintCheck CreateConstraintCheck(object initialValue, IConstraint constraint, IObjectInstance subject);
	}
}
