namespace ڄ
{
    /// <summary>
    /// What a scope (ScopeContext.Kind / Context) is parsing or resolving: the parsers set it as they
    /// enter a body, block or clause, and the resolvers test it to decide what a name may mean
    /// there. The names are the callers'; AttributeArgument is CompilerProject's name for the
    /// parser's AttributeArguments.
    /// </summary>
    public enum ContextKind
    {
        Default,
        Nested,
        Expression,
        Statement,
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
        Property,
        ClassProperty,
        EventHandler,
        StaticEventHandler,
        AttributeArguments,
        Invariant,
        Precondition,
        Postcondition,
        ImplementsClause,
        TypeName,
        TypeLookup,
        TypeOf,
        GenericArguments,
        GenericMethodCall,
        MemberReference,
        MethodReference,
        StaticMethodReference,
        ExtensionLookup,
        ExtensionCall,
        AttributeArgument = AttributeArguments,
    }
}
