using CoreModel;

namespace FrontEnd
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

namespace FrontEnd
{
	/// <summary>LambdaRewriter's name for a display class's constructor.</summary>
	internal static class DisplayClassMembers
	{
		/// <summary>
		/// The class's constructor at index; a class without one (a display class just made) gets
		/// its parameterless public constructor first, whose body calls the inherited one, as the
		/// iterator's closure class gets it (FrontEnd/IteratorRewriter.cs).
		/// </summary>
		internal static MethodDefinition GetOrCreateConstructor(this ClassSymbol type, int index)
		{
			MethodList constructors = new MethodList();
			type.GetConstructors(TypeFindMethodsMask.All, constructors);
			if (index < constructors.Count)
				return constructors.GetItem(index) as MethodDefinition;
			CompilerProject project = (CompilerProject)type.Resolver;
			MethodDefinition constructor = CompilerProject.CreateMethod(type, ".ctor", ".CTOR", MethodKind2.Constructor, false, AccessLevel.Public);
			constructor.Body = new ScopeBlock2(null);
			constructor.Body.Position.CopyFrom(type.Position); // where a missing inherited constructor is reported
			ExpressionVerifier.CheckObjectCreation(project, (BlockNode2)constructor.Body, type, constructor);
			constructor.IsSynthetic = true;
			return constructor;
		}
	}
}
