using Xunit;
using CoreModel;

/// <summary>
/// Operator trees as the parser builds them, resolved as values (ValueResolver → ExpressionResolver2):
/// a name operand is bound first, two constants fold into one, and "and" of two booleans becomes a
/// conditional so its right side runs only when needed.
/// </summary>
public class OperatorResolutionTests
{
    private static Prirara.Compiler.StringExpression Name(string text) => NameChainTests.Name(text);

    private static BinaryNode Binary(ExpressionNode left, OperatorKind op, ExpressionNode right)
    {
        BinaryNode node = new BinaryNode();
        node.Left = left;
        node.Operator = op;
        node.Right = right;
        return node;
    }

    [Fact]
    public void NamesBindConstantsFoldAndAndShortCircuits()
    {
        FrontEnd.CompilerProject project = new FrontEnd.CompilerProject();
        FrontEnd.AssemblyImporter importer = new FrontEnd.AssemblyImporter(project);
        project.Resolver = importer;
        importer.LoadAssembly(typeof(object).Assembly.Location, false, null);
        TypeReference int32 = importer.ResolveType("SYSTEM.INT32"), str = importer.ResolveType("SYSTEM.STRING"), boolean = importer.ResolveType("SYSTEM.BOOLEAN");
        project.ResolvePrimitiveTypes();
        Assert.True(project.RegisterSystemTypes());
        Session unit = new Session(project);
        unit.NamespaceName = "";
        unit.NamespaceKey = "";
        ClassSymbol box = new ClassSymbol(unit, project);
        box.SetNames("Box", "BOX");
        project.RegisterType(box);
        MethodDefinition run = box.AddMethod();
        run.SetNames("Run", "RUN");
        FrontEnd.CompilerProject.AddParameter(run, "n", "N", int32, ParameterMode.Positional);
        ScopeContext scope = ScopeContext.Resolve(project, box, run);

        ExpressionNode sum = Binary(Name("n"), OperatorKind.Add, new CodeModel.ConstantInitializer(int32, 1));
        Assert.True(FrontEnd.ValueResolver.ResolveValueRef(project, scope, ref sum));
        Assert.IsType<ArgumentLoad>(((BinaryNode)sum).Left);
        Assert.Same(int32, project.GetArgumentType(run, sum));

        ExpressionNode product = Binary(new CodeModel.ConstantInitializer(int32, 2), OperatorKind.Multiply, new CodeModel.ConstantInitializer(int32, 3));
        Assert.True(FrontEnd.ValueResolver.ResolveValueRef(project, scope, ref product));
        Assert.Equal(6, Assert.IsType<CodeModel.ConstantInitializer>(product).Value.AsInt32);

        ExpressionNode text = Binary(new CodeModel.ConstantInitializer(str, "a"), OperatorKind.Add, new CodeModel.ConstantInitializer(str, "b"));
        Assert.True(FrontEnd.ValueResolver.ResolveValueRef(project, scope, ref text));
        Assert.Equal("ab", Assert.IsType<CodeModel.ConstantInitializer>(text).Value.AsString);

        ExpressionNode between = Binary(Binary(Name("n"), OperatorKind.Greater, new CodeModel.ConstantInitializer(int32, 1)), OperatorKind.And, Binary(Name("n"), OperatorKind.Less, new CodeModel.ConstantInitializer(int32, 5)));
        Assert.True(FrontEnd.ValueResolver.ResolveValueRef(project, scope, ref between));
        ConditionalExpression shortCircuit = Assert.IsType<ConditionalExpression>(between);
        Assert.False(Assert.IsType<CodeModel.ConstantInitializer>(shortCircuit.WhenFalse).Value.AsBoolean);
        Assert.Same(boolean, project.GetArgumentType(run, between));
        Assert.False(project.HasErrors);
    }
}
