/*
 * Two expression nodes for the code-completion model: one carries a type reference and reports the
 * TypeReference value kind, the other carries an error message and reports the Error value kind.
 */
namespace CodeCompletion {
    using BranoMex.Prirara.Compiler;

public class TypeValue : CoreModel.ExpressionNode {
    private TypeReference type;
    public TypeValue(TypeReference type)
    {
        this.type = type;
    }

    public TypeReference Type
    {
        get
        {
            return this.type;
        }
        set
        {
            this.type = value;
        }
    }

    public override CoreModel.ValueKind ValueKind
    {
        get
        {
            return CoreModel.ValueKind.TypeReference;
        }
    }
} // endclass TypeValue

public class ErrorValue : CoreModel.ExpressionNode {
    private string message;
    public ErrorValue(ParseTree.SyntaxNode node)
    {
        string text;
        if (node != null) text = node.GetString(false); else
        {
            text = null;
        }
        // With a null node the text is null, and concatenating null adds nothing, so the message
        // is just the prefix.
        this.message = "Error in expression: " + text;
    }

    public ErrorValue(string message)
    {
        this.message = message;
    }

    public override CoreModel.ValueKind ValueKind
    {
        get
        {
            return CoreModel.ValueKind.Error;
        }
    }

    public string Message
    {
        get
        {
            return this.message;
        }
    }
} // endclass ErrorValue

}
