namespace CoreModel
{
	// What the IDE code model (009) asks of the helpers beyond the compiler's own use.
	public sealed partial class Helpers
	{
		/// <summary>
		/// A generic type's name without its arity: "List`1" gives "List"; a name without a
		/// backtick is returned as it is.
		/// </summary>
		public static string StripGenericSuffix(string name)
		{
			if (name == null) return null;
			int index = name.IndexOf('`');
			return index < 0 ? name : name.Substring(0, index);
		}

		/// <summary>
		/// Whether two methods show the same signature (the code model's completion list drops the
		/// second of two such entries): as MethodSymbol.HasSameSignature, with the parameter types
		/// seen from contextType when one is given (the resolver's InstantiateGenerics), compared by
		/// OverloadResolver.Compare (a generic parameter matching its constraint when couldBeConstraint is set), and with the result types too when
		/// withResult is set.
		/// </summary>
		public static bool IsIdenticalSignature(OverloadResolver resolver, TypeReference contextType, MethodSymbol first, MethodSymbol second, bool couldBeConstraint, bool withResult)
		{
			if (first == null || second == null) return false;
			if (first.ParameterCount != second.ParameterCount || first.GenericParameterCount != second.GenericParameterCount) return false;
			for (int i = 0; i < first.ParameterCount; i++)
				if (!OverloadResolver.Compare(InContext(resolver, contextType, first.GetParameter(i).Type), InContext(resolver, contextType, second.GetParameter(i).Type), couldBeConstraint)) return false;
			if (withResult)
			{
				TypeReference firstResult = first.Result != null ? first.Result.Type : null;
				TypeReference secondResult = second.Result != null ? second.Result.Type : null;
				if (firstResult != null || secondResult != null)
					return firstResult != null && secondResult != null && OverloadResolver.Compare(InContext(resolver, contextType, firstResult), InContext(resolver, contextType, secondResult), couldBeConstraint);
			}
			return true;
		}

		private static TypeReference InContext(OverloadResolver resolver, TypeReference contextType, TypeReference type)
		{
			return resolver != null && contextType != null ? resolver.InstantiateGenerics(contextType, type) : type;
		}
	}
}
