using Xunit;
using CoreModel;

/// <summary>
/// An anonymous method given for a delegate (ExpressionResolver.ResolveCall → LambdaRewriter) that
/// reads its method's parameter: once the method's closures are made (CreateClosureMethods, as
/// MemberBuilder calls it), the parameter lives in a field of a nested display class, the
/// anonymous method is that class's instance method, and the method body starts by creating the
/// display class and storing the parameter in it.
/// </summary>
public class LambdaRewriterTests
{
    [Fact]
    public void ACapturedParameterMovesIntoADisplayClass()
    {
        FrontEnd.CompilerProject project = new FrontEnd.CompilerProject();
        FrontEnd.AssemblyImporter importer = new FrontEnd.AssemblyImporter(project);
        project.Resolver = importer;
        importer.LoadAssembly(typeof(object).Assembly.Location, false, null);
        project.ResolvePrimitiveTypes();
        Assert.True(project.RegisterSystemTypes());
        Session unit = new Session(project);
        unit.NamespaceKey = "";
        ClassSymbol box = new ClassSymbol(unit, project);
        box.SetNames("Box", "BOX");
        box.ParentType = project.FObjectTypeDef;
        project.RegisterType(box);
        TypeReference int32 = importer.ResolveType("SYSTEM.INT32");
        MethodDefinition run = box.AddMethod();
        run.SetNames("Run", "RUN");
        run.MethodKind = MethodKind2.Method;
        FrontEnd.CompilerProject.AddParameter(run, "n", "N", int32, ParameterMode.Positional);
        run.Body = new BlockNode2(null);

        // method begin exit n end, given for a Func<Integer>
        TypeReference func = project.MakeGenericInstance(importer.ResolveType("SYSTEM.FUNC`1"), new System.Collections.Generic.List<TypeReference> { int32 });
        CodeModel.TypeSymbol lambda = new CodeModel.TypeSymbol(false, false, false);
        lambda.IsAbstract = true;
        BlockNode2 lambdaBody = new BlockNode2(null);
        ReferenceTemp exit = new ReferenceTemp(lambdaBody);
        exit.Value = new ArgumentLoad(0);
        lambdaBody.Add(exit);
        lambda.Origin = lambdaBody;
        ScopeContext scope = ScopeContext.Resolve(project, box, run);

        Assert.Same(lambda, ExpressionResolver.ResolveCall(project, scope, func, lambda, null, null));
        FrontEnd.LambdaRewriter.CreateClosureMethods(project, scope, box, run);
        Assert.False(project.HasFatalError);

        ClassSymbol display = Assert.IsType<ClassSymbol>(Assert.Single(box.NestedTypes));
        Assert.True(display.IsSealed);
        Assert.Equal(2, display.MethodCount);
        Assert.True(display.GetMethod(0).IsConstructor);
        Assert.Equal("<Run>b__0", display.GetMethod(1).Name);
        Assert.False(display.GetMethod(1).IsStatic);
        FieldSymbol captured = display.GetField(0);
        Assert.Equal("n", captured.Name);
        Assert.False(captured.IsStatic);

        BlockNode2 prologue = Assert.IsType<BlockNode2>(((BlockNode2)run.Body)[0]);
        CallNode creation = Assert.IsType<CallNode>(((AssignNode)prologue[0]).Value);
        Assert.Same(display.GetMethod(0), creation.Method);
        AssignNode store = Assert.IsType<AssignNode>(prologue[1]);
        Assert.Same(captured, Assert.IsType<ParamRefNode>(store.Target).Field);
        Assert.Equal(0, Assert.IsType<ArgumentLoad>(store.Value).Index);
    }
}
