/*
 * Bundles what an OCL operation needs at run time: the predefined OCL types for primitives and
 * lists, access to the framework services, and helpers that build, write and read values held in
 * IOclValue nodes. An operation reads its arguments with the GetAs methods, writes its result into
 * a node with the MakeNew methods or TransferOrClone, and uses the type properties to declare or
 * compare result types.
 */
namespace Eco.Ocl.Support {
	using System;
	using Eco.ObjectRepresentation;
	using Eco.Services;
	using Eco.UmlRt;
	
	public interface IOclOperationSupport {
		IEcoTypeSystem Model { get; }
		IOclType BooleanType { get; }
		IOclType ByteType { get; }
		IOclType SByteType { get; }
		IOclType Int64Type { get; }
		IOclType Int16Type { get; }
		IOclType UInt16Type { get; }
		IOclType IntegerType { get; }
		IOclType RealType { get; }
		IOclType DecimalType { get; }
		IOclType TimeSpanType { get; }
		IOclType DateTimeType { get; }
		IOclType StringType { get; }
		IOclType ListType { get; }
		IOclType ObjectType { get; }
		IOclType TypeType { get; }
		IOclType AnyType { get; }
		/// <summary>The type of a variable parameter (e.g. the one of "let"): any type.</summary>
		IOclType VariableType { get; }
		IOclType OclSortDirection { get; }
		IOclType EnumLiteralType { get; }
		
		/// <summary>
		/// List forms of the element types above, for operations whose source or result is a
		/// collection of that kind.
		/// </summary>
		IOclType NumericListType { get; }
		IOclType IntegerListType { get; }
		IOclType DecimalListType { get; }
		IOclType Int64ListType { get; }
		IOclType TimeSpanListType { get; }
		IOclType DateTimeListType { get; }
		IOclType StringListType { get; }
		IOclType ConstraintListType { get; }
		IOclType ObjectListType { get; }
		
		IVariableFactoryService VariableFactory { get; }
		IExternalIdService ExternalIdService { get; }
		IOclService OclService { get; }
		IExtentService ExtentService { get; }
		IVersionService VersionService { get; }
		IObjectFactoryService ObjectFactory { get; }
		IUndoService UndoService { get; }
		IPersistenceService PersistenceService { get; }
		IAutoSubscriptionService AutoSubscriptionService { get; }
		IEcoServiceProvider ServiceProvider { get; }
		
		/// <summary>
		/// Three ways to build a fresh element: a constant holding initialValue, or a variable
		/// typed either by an OCL type or directly by a simple type.
		/// </summary>
		IElement CreateNewConstant(IOclType type, Object initialValue);
		IElement CreateNewVariable(IOclType type);
		IElement CreateNewSimpleVariable(ISimpleType type);
		/// <summary>
		/// Each MakeNew method stores a value of one primitive kind into the given node, so an
		/// operation sets its result in place and returns nothing.
		/// </summary>
		void MakeNewNumeric(IOclValue node, Double value);
		void MakeNewDecimal(IOclValue node, Decimal value);
		void MakeNewTimeSpan(IOclValue node, TimeSpan value);
		void MakeNewDateTime(IOclValue node, DateTime value);
		void MakeNewBoolean(IOclValue node, Boolean value);
		void MakeNewInteger(IOclValue node, int value);
		void MakeNewInt64(IOclValue node, long value);
		void MakeNewString(IOclValue node, String value);
		/// <summary>
		/// Several readers come in pairs, taking either a node or a bare element, so a value can be
		/// read whether or not it is still wrapped in a node.
		/// </summary>
		bool GetAsBoolean(IOclValue node);
		int GetAsInteger(IOclValue node);
		int GetAsInteger(IElement element);
		long GetAsInt64(IOclValue Node);
		long GetAsInt64(IElement element);
		DateTime GetAsDateTime(IOclValue node);
		TimeSpan GetAsTimeSpan(IOclValue node);
		TimeSpan GetAsTimeSpan(IElement element);
		Double GetAsNumeric(IOclValue node);
		Double GetAsNumeric(IElement element);
		Decimal GetAsDecimal(IOclValue node);
		Decimal GetAsDecimal(IElement element);
		String GetAsString(IOclValue node);
		IElementCollection GetAsList(IOclValue node);
		IClassifier GetAsType(IOclValue bode);
		void TransferOrClone(IOclValue source, IOclValue dest);
		Object ConvertElement(IOclType toType, IElement Element);
		/// <summary>
		/// Maps a UML classifier to its OCL type; IOclType.UMLType gives the classifier back from
		/// the OCL side.
		/// </summary>
		IOclType GetOclTypeFor(IClassifier classifier);
	}
}
