namespace ڄ
{
    using System;

    /// <summary>
    /// What the code model's symbol lookups give (GetSymbolAt): a type or a member of one, read by
    /// its name.
    /// </summary>
    public interface Symbol
    {
        string Name { get; }
    }

    public abstract partial class MemberDefinition : Symbol
    {
    }

    public abstract partial class TypeReference : Symbol
    {
    }
}
