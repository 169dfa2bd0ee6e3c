namespace CoreModel
{
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// A member of an anonymous-type creation: its name (null until TypeSynthesizer takes it from
    /// the value), the value, its type (null until inferred) and, once the type is generated, the
    /// read-only property that holds it.
    /// </summary>
    public class LambdaClause
    {
        public string Name { get; set; }

        /// <summary>The upper-case lookup name (the query parser calls it Key).</summary>
        public string UpperName { get; set; }

        public string Key { get { return UpperName; } set { UpperName = value; } }

        public ExpressionNode Value { get; set; }

        public TypeReference Type { get; set; }

        /// <summary>Set on a query's transparent identifier: the member's names stay reachable through nesting.</summary>
        public bool IsTransparent { get; set; }

        public Prirara.Compiler.PropertyDefinition Property { get; set; }
    }

    /// <summary>
    /// The call site of an anonymous-type creation (an object initializer, or the pair a query
    /// clause carries forward): its members in source order and, after TypeSynthesizer has run,
    /// the cache key of its shape and the type generated for it. It is the entry the owner's
    /// AnonymousTypes cache stores, and the generated type's Origin.
    /// </summary>
    public class CallSite : TypeCacheEntry
    {
        private readonly List<LambdaClause> clauses = new List<LambdaClause>();
        private readonly List<TypeReference> genericParameters = new List<TypeReference>();

        public CallSite(IEnumerable<LambdaClause> clauses)
        {
            if (clauses != null)
                this.clauses.AddRange(clauses);
        }

        public List<LambdaClause> Clauses { get { return clauses; } }

        /// <summary>The members as the expression-tree builder reads them (the same list as Clauses).</summary>
        public List<LambdaClause> Members { get { return clauses; } }

        /// <summary>The generic parameters in scope at the site (the owner's, then the method's).</summary>
        public List<TypeReference> GenericParameters { get { return genericParameters; } }

        /// <summary>Set when the generated type is a value type (a "record" initializer).</summary>
        public bool IsValueType { get; set; }

        /// <summary>
        /// Sets Key from the shape: each member's name and type, the generic parameters in scope and
        /// whether it is a value type, so sites of one shape share the generated type.
        /// </summary>
        public void BuildKey()
        {
            StringBuilder key = new StringBuilder();
            key.Append(IsValueType ? "S(" : "C(");
            for (int i = 0; i < clauses.Count; i++)
            {
                if (i > 0)
                    key.Append(';');
                key.Append(clauses[i].UpperName).Append(':');
                if (clauses[i].Type != null)
                    key.Append(clauses[i].Type.FullName);
            }
            key.Append(")<");
            for (int i = 0; i < genericParameters.Count; i++)
            {
                if (i > 0)
                    key.Append(',');
                key.Append(genericParameters[i].FullName);
            }
            key.Append('>');
            Key = key.ToString();
        }
    }

    /// <summary>An anonymous-type creation expression; Site holds its members.</summary>
    public class LambdaBlock : ExpressionNode
    {
        public override ValueKind ValueKind { get { return ValueKind.Anonymous; } }

        public CallSite Site { get; set; }
    }

    /// <summary>
    /// A deferred value (future / async): Body is evaluated when the future is read. The parser
    /// builds it in built mode; ValueResolver.CreateProcCallValue builds it with Type, the future
    /// type, and DeclaredType, the value's type.
    /// </summary>
    public class ClosureExpression : TypedNode
    {
        public ClosureExpression(ExpressionNode body)
        {
            Body = body;
        }

        public override ValueKind ValueKind { get { return ValueKind.Future; } }

        public ExpressionNode Body { get; set; }

        public bool IsAsync { get; set; }

        public TypeReference DeclaredType { get; set; }
    }
}
