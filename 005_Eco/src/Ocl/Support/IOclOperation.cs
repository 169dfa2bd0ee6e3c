/*
 * Describes one OCL operation: its formal parameters and repeat count, its result type and how
 * that type is deduced or calculated from actual parameters, its notation and other traits such as
 * whether it modifies its source, and methods to initialize it with support services, check it
 * semantically and evaluate it against an IOclOperationParameters.
 */
using Eco.Subscription;

namespace Eco.Ocl.Support
{
	public interface IOclOperation
	{
		IOclType[] FormalParameters
		{ get; }
		int RepeatParameters
		{ get; }
		IOclType ResultType
		{ get; }
		OclResultTypeDeduceMethod DeduceMethod
		{ get; }
		IOclType CalculateReturnType(IOclOperationParameters oclParameters);
		string Name
		{ get; }
		bool IsDotNotation
		{ get; }
		bool IsPostFix
		{ get; }
		bool ModifiesSource
		{ get; }
		bool ResultIsReadOnly(bool[] args);

		bool ArgsNeedCommonType
		{ get; }
		bool IsTypeOperation
		{ get; }

		void SemanticCheck(IOclOperationParameters oclParameters);
		void Evaluate(IOclOperationParameters oclParameters);
		void Initialize(IOclOperationSupport support);
	}
}
