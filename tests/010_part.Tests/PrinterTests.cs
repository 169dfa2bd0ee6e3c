using Compiler.Printing;
using Xunit;
using CoreModel;

public class PrinterTests
{
    static CodeModel.ConstantInitializer Int32Literal(int value)
    {
        CodeModel.ConstantInitializer literal = new CodeModel.ConstantInitializer();
        literal.Value = new ConstantValue();
        literal.Value.Kind = 7;
        literal.Value.AsInt32 = value;
        return literal;
    }

    [Fact]
    public void FormatsAnExpressionAsMessagesShowIt()
    {
        // not ((local 0 + 1) in [2, param 1]) with no scope: locals and parameters print by position
        ArrayExpression set = new ArrayExpression();
        set.Add(Int32Literal(2));
        set.Add(new ArgumentLoad { Index = 1 });
        Prirara.Compiler.MemberAccessExpression test = new Prirara.Compiler.MemberAccessExpression();
        test.Target = new BinaryNode(new ConstantHandle { LocalIndex = 0 }, Int32Literal(1), null, OperatorKind.Add);
        test.Member = set;
        UnaryNode negation = new UnaryNode(test, null, OperatorKind.Not);

        Assert.Equal("not ((LocalVar0 + 1) in [2, Param1])", Printer.Format(null, negation));
        Assert.Equal("self", Printer.Format(null, new Prirara.Compiler.NullExpression()));
        // a range test prints each of its two operators: 0 <= local 0 < 100
        Assert.Equal("(0 <= LocalVar0 < 100)", Printer.Format(null, new Prirara.Compiler.ConditionalExpression2(Int32Literal(0), new ConstantHandle { LocalIndex = 0 }, Int32Literal(100), OperatorKind.LessOrEqual, OperatorKind.Less)));
        // a call with no target and no bound method prints by its name, after its owner type (none here)
        CallNode unbound = new CallNode();
        unbound.MethodName = "Foo";
        Assert.Equal("<unknown type>.Foo", Printer.Format(null, unbound));
    }
}
