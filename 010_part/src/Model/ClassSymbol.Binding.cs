namespace CoreModel
{
    /// <summary>
    /// What the type parser records on a declared type for the binder (TypeValidator): the
    /// "nested in" target named in the header (display name, upper-case name) and its position,
    /// and the abstract modifier.
    /// </summary>
    public partial class ClassSymbol
    {
        /// <summary>The target type's names ([0] as written, [1] upper case) until ResolveNestedTarget attaches the type; null when there is none.</summary>
        public string[] NestedInName { get; set; }

        public SourcePosition NestedInPosition { get; set; }

        /// <summary>Set for a class declared abstract.</summary>
        public bool AbstractFlag { get; set; }

        /// <summary>Whether the class is abstract (AbstractFlag).</summary>
        public bool IsAbstract { get { return AbstractFlag; } }

        /// <summary>The type this one is nested in, as the parser and TypeSynthesizer set it (NestedIn).</summary>
        public TypeReference DeclaringType { get { return NestedIn; } set { NestedIn = value; } }
    }

    public abstract partial class TypeReference
    {
        /// <summary>Replaces the interface at index (a forward reference by the type it names).</summary>
        public void SetInterface(int index, TypeReference type) { interfaces[index] = type; }
    }
}

namespace CoreModel
{
    public partial class IntegerSubrangeType
    {
        /// <summary>The bounds as the parser reads them; GenericBinder.BindSubrange evaluates them into LowValue/HighValue.</summary>
        public ExpressionNode LowConstant { get; set; }

        public ExpressionNode HighConstant { get; set; }
    }
}

namespace CoreModel
{
    using System.Collections.Generic;

    public partial class ArrayType
    {
        /// <summary>
        /// The bound expressions as the parser reads them, low/high per dimension (a null high bound
        /// leaves the dimension open); GenericBinder.BindArray evaluates them into LowBounds/HighBounds
        /// in Container, the scope they were parsed in.
        /// </summary>
        public List<ExpressionNode> Bounds { get { return bounds ?? (bounds = new List<ExpressionNode>()); } }

        private List<ExpressionNode> bounds;

        public ResolutionContext Container { get; set; }
    }
}

namespace CoreModel
{
    /// <summary>The generic parameters a "where" clause constrained (MemberParser.ParseTypeParameters).</summary>
    public class GenericParameterList : System.Collections.Generic.List<GenericParameterSymbol>
    {
    }

    public partial class ClassSymbol
    {
        /// <summary>The parameters the declaration's "where" clause constrained; null without one.</summary>
        public GenericParameterList GenericConstraints { get; set; }
    }
}
