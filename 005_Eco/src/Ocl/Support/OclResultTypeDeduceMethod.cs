namespace Eco.Ocl.Support {
	
	/// <summary>
	/// Tells how an operation's result type is found. Some members take the type from the source or
	/// the parameters, and others derive it from them.
	/// </summary>
	public enum OclResultTypeDeduceMethod {
		// Typstyrd
		ExplicitType, LoopVariableType,
		// Typ fron källa, param1, param2 etc
		TypeOfSource, ListElementTypeOfSource,
		TypeOfFirstParam, TypeOfSecondParam,
		// Gemensam typ av källa och param1, 
		LeastCommonType_SourceAndFirstParam,
		// Gemensam typ av param1 och param2
		LeastCommonType_FirstAndSecondParam,
		// Nextass param1: sekvensifierat resultat
		FirstParamAsSequence,
		// Nextass source men inte param 
		ObjectListFromSourceType, MetaType, 
		TypeCast, SourceAsBag, SourceAsSet,
		SourceAsSequence, SourceAsOrderedSet,
		ObjectListFromFirstParamType,
		// Källa och param1 måste dela owner.
		Boolean_TypesMustShareDomain,
		// Resultatet är en egen klass relaterad till källans klass.
		ObjectFromSourceType,
		// Created by query node execution
		SymbolCalculated
	}
}
