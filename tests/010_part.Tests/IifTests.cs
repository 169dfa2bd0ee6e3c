using Xunit;
using CoreModel;

/// <summary>
/// The iif intrinsic (IntrinsicResolver.ResolveIntrinsicCall → ExpressionBinder.ResolveConditional):
/// a conditional value whose type the branches share, a missing false branch being the default
/// value, and a condition that is not boolean reported.
/// </summary>
public class IifTests
{
    private readonly FrontEnd.CompilerProject project = new FrontEnd.CompilerProject();
    private readonly FrontEnd.AssemblyImporter importer;
    private readonly ScopeContext scope;

    public IifTests()
    {
        importer = new FrontEnd.AssemblyImporter(project);
        project.Resolver = importer;
        importer.LoadAssembly(typeof(object).Assembly.Location, false, null);
        project.ResolvePrimitiveTypes();
        Assert.True(project.RegisterSystemTypes());
        Session unit = new Session(project);
        unit.NamespaceKey = "";
        ClassSymbol box = new ClassSymbol(unit, project);
        box.SetNames("Box", "BOX");
        project.RegisterType(box);
        MethodDefinition run = box.AddMethod();
        run.SetNames("Run", "RUN");
        scope = ScopeContext.Resolve(project, box, run);
    }

    private TypeReference Type(string name) { return importer.ResolveType(name); }

    private ExpressionNode Iif(out ResolveResult result, params ExpressionNode[] arguments)
    {
        Prirara.Compiler.LambdaExpression parameters = new Prirara.Compiler.LambdaExpression();
        parameters.Parameters = new ArgumentList();
        foreach (ExpressionNode argument in arguments)
            parameters.Parameters.Add(argument, null, ParameterMode.Positional);
        ExpressionNode expression = null;
        result = FrontEnd.IntrinsicResolver.ResolveIntrinsicCall(project, scope, ref expression, "IIF", null, parameters);
        return expression;
    }

    [Fact]
    public void IifTakesTheTypeItsBranchesShare()
    {
        ResolveResult result;
        CodeModel.ConstantInitializer yes = new CodeModel.ConstantInitializer(Type("SYSTEM.BOOLEAN"), true);
        ConditionalExpression both = Assert.IsType<ConditionalExpression>(Iif(out result, yes, new CodeModel.ConstantInitializer(Type("SYSTEM.INT32"), 1), new CodeModel.ConstantInitializer(Type("SYSTEM.INT32"), 2)));
        Assert.Equal(ResolveResult.Resolved, result);
        Assert.Equal("System.Int32", both.Type.FullName);

        ConditionalExpression mixed = (ConditionalExpression)Iif(out result, yes, new CodeModel.ConstantInitializer(Type("SYSTEM.INT32"), 1), new CodeModel.ConstantInitializer(Type("SYSTEM.DOUBLE"), (object)2.5));
        Assert.Equal("System.Double", mixed.Type.FullName);

        ConditionalExpression half = (ConditionalExpression)Iif(out result, yes, new CodeModel.ConstantInitializer(Type("SYSTEM.INT32"), 1));
        Assert.Equal(ResolveResult.Resolved, result);
        Assert.IsType<NullableExpr>(half.WhenFalse);
        Assert.False(project.HasErrors);

        Iif(out result, new CodeModel.ConstantInitializer(Type("SYSTEM.INT32"), 1), new CodeModel.ConstantInitializer(Type("SYSTEM.INT32"), 1), new CodeModel.ConstantInitializer(Type("SYSTEM.INT32"), 2));
        Assert.Equal(ResolveResult.Failed, result);
        ErrorMessage reported = Assert.IsType<ErrorMessage>(Assert.Single(project.Messages));
        Assert.Equal(Metadata.OpCode.TypeMismatchAssign, reported.ErrorCode);
        Assert.Equal("System.Int32|Boolean", reported.Text);
    }

    // Parsed from source: System.Console.WriteLine(iif(...)) — the intrinsic is known whatever the
    // case it is written in, its condition is resolved before its type is read, and the conditional
    // is typed by its branches (String), so WriteLine(String) is chosen.
    [Fact]
    public void AnIifInABodyIsTypedAndPicksTheOverload()
    {
        FrontEnd.CompilerProject parsed = ModuleEmitterTests.Parse("namespace Hello;\ninterface\ntype\n  Box = public class\n  public\n    class method Run;\n  end;\n" +
            "implementation\nclass method Box.Run;\nbegin\n  System.Console.WriteLine(iif(System.Environment.ProcessorCount > 1, 'many', 'one'));\nend;\nend.");

        Assert.Empty(parsed.Messages);
        MethodDefinition run = ((ClassSymbol)parsed.FindTypeByName("HELLO.BOX")).GetMethod(0);
        CallNode call = Assert.IsType<CallNode>(((AssignNode)((BlockNode2)run.Body)[0]).Value);
        Assert.Equal("System.String", call.Method.GetParameter(0).Type.FullName);
        ConditionalExpression choice = Assert.IsType<ConditionalExpression>(call.Arguments[0].Value);
        Assert.Equal("System.String", choice.Type.FullName);
    }
}
