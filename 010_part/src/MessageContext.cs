using System.Collections.Generic;
using CoreModel;

/// <summary>
/// The hidden class that holds a method's dynamic call sites (ExpressionBuilder.GetSiteContainer):
/// the class itself (Scope), the type its fields are read through (Source: the class, or its
/// instance over the generic parameters in scope) and one site field access per key (Messages).
/// </summary>
public class MessageContext
{
    private readonly Dictionary<string, FieldAccessExpression> messages = new Dictionary<string, FieldAccessExpression>();

    public ClassSymbol Scope { get; set; }
    public TypeReference Source { get; set; }
    public Dictionary<string, FieldAccessExpression> Messages { get { return messages; } }
}
