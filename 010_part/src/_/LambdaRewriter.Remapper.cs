using ڄ;

namespace ᅂ
{
	/// <summary>
	/// LambdaRewriter's remapper: moves an anonymous method's body into its closure method. The types
	/// the body's values carry are put onto the closure's generic parameters the way its parameter
	/// types are (OverloadResolver.ApplyGenericOffset): a type parameter of the enclosing method goes
	/// to the closure method when one is given, otherwise to the host class shifted by offset.
	/// </summary>
	internal class sg : ExpressionRewriter
	{
		private readonly CompilerProject project;
		private readonly MethodDefinition method;
		private readonly TypeReference host;
		private readonly int offset;

		public sg(CompilerProject project, MethodDefinition method, TypeReference host, int offset) : base(true)
		{
			this.project = project;
			this.method = method;
			this.host = host;
			this.offset = offset;
		}

		public override ExpressionNode VisitValue(ExpressionNode value)
		{
			ExpressionNode result = base.VisitValue(value);
			if (result is TypedNode)
				((TypedNode)result).Type = Map(((TypedNode)result).Type);
			if (result is CallNode)
			{
				((CallNode)result).InstantiatedType = Map(((CallNode)result).InstantiatedType);
				((CallNode)result).OwnerType = Map(((CallNode)result).OwnerType);
			}
			return result;
		}

		private TypeReference Map(TypeReference type)
		{
			return project.ApplyGenericOffset(offset, type, host, method);
		}
	}
}
