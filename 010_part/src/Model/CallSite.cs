namespace ڄ
{
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// The shape of an anonymous object (new class (Name := value, ...), a query's transparent
    /// identifier): its member clauses in order and, once TypeSynthesizer has resolved them, the
    /// generic parameters in scope and the cache key the owner's anonymous types are looked up by.
    /// It is the cache entry too: the type generated for the shape is its GeneratedType.
    /// </summary>
    public class CallSite : TypeCacheEntry
    {
        private readonly List<LambdaClause> clauses = new List<LambdaClause>();
        private readonly List<TypeReference> genericParameters = new List<TypeReference>();

        public CallSite(IList<LambdaClause> clauses)
        {
            if (clauses != null)
            {
                this.clauses.AddRange(clauses);
            }
        }

        /// <summary>The members, in the order written.</summary>
        public List<LambdaClause> Clauses { get { return clauses; } }

        /// <summary>The same list as Clauses, as the expression-tree converter names it.</summary>
        public List<LambdaClause> Members { get { return clauses; } }

        /// <summary>A record (value type) rather than a class.</summary>
        public bool IsValueType { get; set; }

        /// <summary>The owner's and then the method's generic parameters the members' types may use.</summary>
        public List<TypeReference> GenericParameters { get { return genericParameters; } }

        /// <summary>
        /// Sets Key from the kind, each member's upper-case name and type, and the generic
        /// parameters, so that one shape under one generic context maps to one type.
        /// </summary>
        public void BuildKey()
        {
            StringBuilder key = new StringBuilder(IsValueType ? "R" : "C");
            foreach (LambdaClause clause in clauses)
            {
                key.Append('|').Append(clause.UpperName).Append(':').Append(clause.Type == null ? "" : Helpers.GetDisplayTypeName(clause.Type));
            }
            key.Append('<');
            foreach (TypeReference parameter in genericParameters)
            {
                key.Append(parameter == null ? "" : parameter.Name).Append(',');
            }
            Key = key.Append('>').ToString();
        }
    }

    /// <summary>One member of an anonymous object: its name, value and type, and the property made for it.</summary>
    public class LambdaClause
    {
        public string Name { get; set; }
        public string UpperName { get; set; }

        /// <summary>The upper-case name (the same as UpperName).</summary>
        public string Key { get { return UpperName; } set { UpperName = value; } }

        public ExpressionNode Value { get; set; }

        /// <summary>The declared type, or the value's once resolved.</summary>
        public TypeReference Type { get; set; }

        /// <summary>A query's transparent identifier: its members are reached by their own names.</summary>
        public bool IsTransparent { get; set; }

        /// <summary>The generated type's property for the member.</summary>
        public Prirara.Compiler.PropertyDefinition Property { get; set; }
    }
}
