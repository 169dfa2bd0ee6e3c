namespace CoreModel
{
    /// <summary>
    /// What a scope (ScopeContext.Kind / Context) is parsing or resolving: the parsers set it as they
    /// enter a body, block or clause, and the resolvers test it to decide what a name may mean
    /// there. The names are the callers'; AttributeArgument is CompilerProject's name for the
    /// parser's AttributeArguments. The parser in FrontEnd/ExpressionParser.cs sets and tests some kinds by
    /// number (Expression 4, Postcondition 9, MethodReference 11, StaticMethodReference 12,
    /// Statement 14, and 3 for a statement that does not begin with a name), so those keep them.
    /// </summary>
    public enum ContextKind
    {
        Default,
        Nested,
        Expression = 4,
        Postcondition = 9,
        MethodReference = 11,
        StaticMethodReference = 12,
        Statement = 14,
        Block,
        MainBlock,
        Method,
        MethodBody,
        InstanceBody,
        StaticBody,
        AnonymousMethod,
        AsyncBlock,
        IfBranch,
        LoopBody,
        RepeatBody,
        TryBody,
        ExceptBody,
        FieldInitializer,
        ClassFieldInitializer,
        EventHandler,
        StaticEventHandler,
        AttributeArguments,
        Invariant,
        Precondition,
        ImplementsClause,
        TypeName,
        TypeLookup,
        TypeOf,
        GenericArguments,
        GenericMethodCall,
        MemberReference,
        ExtensionLookup,
        ExtensionCall,
        AttributeArgument = AttributeArguments,
        // a property's read or write clause (MemberBuilder) names a field or a method to take as
        // its accessor, as a method reference does
        Property = MethodReference,
        ClassProperty = StaticMethodReference,
    }
}
