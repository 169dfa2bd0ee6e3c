namespace CoreModel
{
    /// <summary>
    /// A member with a type of its own, as the code model's lookups read a found member: a field or
    /// constant (its field type), an event (its delegate type), a method (its result's type).
    /// </summary>
    public interface TypedSymbol
    {
        TypeReference Type { get; }
        bool IsStatic { get; }
    }

    public partial class FieldSymbol : TypedSymbol
    {
    }

    public partial class MethodSymbol : TypedSymbol
    {
        TypeReference TypedSymbol.Type { get { return Result == null ? null : Result.Type; } }
    }
}
