namespace CoreModel
{
    /// <summary>
    /// The names DocCommentResolver reads: a method's parameters and result, and the "documented"
    /// mark (Element) it sets on a parameter, the result or a type parameter for each param,
    /// returns or typeparam tag and clears after its completeness check.
    /// </summary>
    public partial class MethodSymbol
    {
        public ParameterSymbol Parameter(int index) { return GetParameter(index); }
    }

    public partial class MethodDefinition
    {
        /// <summary>The method's result (Result).</summary>
        public ParameterSymbol Returns { get { return Result; } }
    }

    public partial class ParameterSymbol
    {
        /// <summary>The member whose documentation comment documents this parameter; null when none does.</summary>
        public object Element { get; set; }
    }

    public abstract partial class GenericParameterSymbol
    {
        /// <summary>The member whose documentation comment documents this type parameter; null when none does.</summary>
        public object Element { get; set; }
    }

    public partial class MethodList
    {
        public void RemoveChildAt(int index) { RemoveAt(index); }
    }

    public partial class OverloadResolver
    {
        /// <summary>Compares two types structurally (Compare), as DocCommentResolver names it.</summary>
        public static bool SequenceEqual(TypeReference left, TypeReference right, bool couldBeConstraint)
        {
            return Compare(left, right, couldBeConstraint);
        }
    }
}
