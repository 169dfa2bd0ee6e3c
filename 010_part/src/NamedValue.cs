/// <summary>
/// A name bound in a scope to a value the parser built (a with-clause, a query variable, a for-each
/// variable or index). ScopeContext.Children holds them; a null Name makes the value's members
/// visible unqualified (with).
/// </summary>
public partial class NamedValue
{
    private readonly string name;
    private readonly CoreModel.ExpressionNode value;

    public NamedValue(string name, CoreModel.ExpressionNode value)
    {
        this.name = name;
        this.value = value;
    }

    public string Name
    {
        get
        {
            return name;
        }
    }

    public CoreModel.ExpressionNode Value
    {
        get
        {
            return value;
        }
    }
}
