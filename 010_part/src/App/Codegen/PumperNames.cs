namespace App.Codegen;

using CoreModel;
using Prirara.Compiler;

/// <summary>
/// ExpressionPumper's names for the type a node or parameter carries (ԛ): the typeof operand of a
/// ParameterExpression, the type of a ReturnExpression, a parameter's declared type. The node
/// classes are sealed and not partial, so the names are extension properties.
/// </summary>
internal static class PumperNames
{
	extension(ParameterExpression expression)
	{
		public TypeReference ԛ { get { return expression.Type; } }
	}

	extension(ReturnExpression expression)
	{
		public TypeReference ԛ { get { return expression.Type; } }
	}

	extension(CodeModel.SymbolDefinition parameter)
	{
		public TypeReference ԛ { get { return parameter.Type; } }
	}

	/// <summary>ExpressionPumper's name for EmitNull (the nil literal).</summary>
	public static void ァ(this IStackBuilder builder) { builder.EmitNull(); }
}
