using Xunit;
using CoreModel;

/// <summary>
/// A class invariant (InvariantRewriter.RewriteTypeInvariants) becomes its checking method: a
/// private "@@PrivateInvariants" whose body leaves at once while its "…Running" flag is set, sets
/// the flag, and in a try block asserts each clause with its printed condition as the message.
/// </summary>
public class InvariantRewriterTests
{
    [Fact]
    public void APrivateInvariantBecomesAGuardedCheckingMethod()
    {
        FrontEnd.CompilerProject project = new FrontEnd.CompilerProject();
        FrontEnd.AssemblyImporter importer = new FrontEnd.AssemblyImporter(project);
        project.Resolver = importer;
        importer.LoadAssembly(typeof(object).Assembly.Location, false, null);
        importer.LoadAssembly(typeof(System.Diagnostics.Debug).Assembly.Location, false, null);
        project.ResolvePrimitiveTypes();
        Assert.True(project.RegisterSystemTypes());
        Session unit = new Session(project);
        unit.NamespaceKey = "";
        ClassSymbol box = new ClassSymbol(unit, project);
        box.SetNames("Box", "BOX");
        box.ParentType = project.FObjectTypeDef;
        project.RegisterType(box);
        FieldSymbol count = box.CreateField();
        count.SetNames("FCount", "FCOUNT");
        count.Type = importer.ResolveType("SYSTEM.INT32");

        // invariants FCount >= 0;
        ParamRefNode read = new ParamRefNode();
        read.Field = count;
        read.Instance = new Prirara.Compiler.NullExpression();
        BinaryNode condition = new BinaryNode();
        condition.Operator = OperatorKind.GreaterOrEqual;
        condition.Left = read;
        condition.Right = new CodeModel.ConstantInitializer(count.Type, 0);
        box.PrivateInvariants.Add(condition, null, new SourcePosition());

        Assert.True(FrontEnd.InvariantRewriter.RewriteTypeInvariants(project, box));
        Assert.False(project.HasFatalError);
        MethodDefinition check = box.PrivateInvariantMethod;
        Assert.Equal("@@PrivateInvariants", check.Name);
        Assert.Equal("private invariant (FCount >= 0)", ((CodeModel.ConstantInitializer)box.PrivateInvariants[0].Message).Value.AsString);

        BlockNode2 body = Assert.IsType<BlockNode2>(check.Body);
        Assert.Equal(3, body.Count);
        ExprNodeC guard = Assert.IsType<ExprNodeC>(body[0]);
        Assert.IsType<ReferenceTemp>(guard.ThenStatement);
        FieldSymbol running = Assert.IsType<ParamRefNode>(guard.Condition).Field as FieldSymbol;
        Assert.Equal("@@PrivateInvariantsRunning", running.Name);
        Assert.True(((CodeModel.ConstantInitializer)Assert.IsType<AssignNode>(body[1]).Source).Value.AsBoolean);
        PairNode frame = Assert.IsType<PairNode>(body[2]);
        CallNode assert = Assert.IsType<CallNode>(((AssignNode)((BlockNode2)frame.First)[0]).Source);
        Assert.Same(condition, assert.Arguments[0].Value);
        Assert.Same(box.PrivateInvariants[0].Message, assert.Arguments[1].Value);
        Assert.False(((CodeModel.ConstantInitializer)Assert.IsType<AssignNode>(frame.Second).Source).Value.AsBoolean);
    }

    // method Run(n: Integer); require n > 0; — the precondition is asserted ahead of the body.
    [Fact]
    public void APreconditionIsAssertedBeforeTheBody()
    {
        FrontEnd.CompilerProject project = new FrontEnd.CompilerProject();
        FrontEnd.AssemblyImporter importer = new FrontEnd.AssemblyImporter(project);
        project.Resolver = importer;
        importer.LoadAssembly(typeof(object).Assembly.Location, false, null);
        importer.LoadAssembly(typeof(System.Diagnostics.Debug).Assembly.Location, false, null);
        TypeReference int32 = importer.ResolveType("SYSTEM.INT32"), boolean = importer.ResolveType("SYSTEM.BOOLEAN");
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
        run.Visibility = AccessLevel.Public;
        FrontEnd.CompilerProject.AddParameter(run, "n", "N", int32, ParameterMode.Positional);
        BlockNode2 body = new BlockNode2(null);
        ReferenceTemp exit = new ReferenceTemp(body);
        body.Add(exit);
        run.Body = body;
        BinaryNode positive = new BinaryNode();
        positive.Left = new ArgumentLoad(0);
        positive.Operator = OperatorKind.Greater;
        positive.Right = new CodeModel.ConstantInitializer(int32, 0);
        positive.Type = boolean;
        run.Contract = new MethodContracts();
        run.Contract.Requires = new ContractList();
        run.Contract.Requires.Add(positive, new CodeModel.ConstantInitializer(importer.ResolveType("SYSTEM.STRING"), "n > 0"), new SourcePosition());

        Assert.True(FrontEnd.InvariantRewriter.RewriteMethodInvariants(project, ScopeContext.Resolve(project, box, run), box, run));
        Assert.Equal(2, body.Count);
        CallNode assert = Assert.IsType<CallNode>(Assert.IsType<AssignNode>(body[0]).Source);
        Assert.Equal("System.Diagnostics.Debug", assert.Method.DeclaringType.FullName);
        Assert.Same(positive, assert.Arguments[0].Value);
        Assert.Same(exit, body[1]);
        Assert.False(project.HasErrors);
    }

    // Parsed from source: a require section (soft keyword) is read into the method's contract, and
    // ValidateProject's contracts pass (RewriteContracts) asserts it ahead of the body.
    [Fact]
    public void ARequireSectionFromSourceIsAssertedAheadOfTheBody()
    {
        FrontEnd.CompilerProject project = ModuleEmitterTests.Parse("namespace Hello;\ninterface\ntype\n  Box = public class\n  public\n    class method Run;\n  end;\n" +
            "implementation\nclass method Box.Run;\nrequire\n  System.Environment.ProcessorCount > 0;\nbegin\n  System.Console.WriteLine('run');\nend;\nend.", typeof(System.Diagnostics.Debug).Assembly);
        Assert.True(project.RewriteContracts());

        Assert.Empty(project.Messages);
        MethodDefinition run = ((ClassSymbol)project.FindTypeByName("HELLO.BOX")).GetMethod(0);
        Assert.Single(run.Contract.Requires);
        BlockNode2 body = Assert.IsType<BlockNode2>(run.Body);
        CallNode assert = Assert.IsType<CallNode>(((AssignNode)body[0]).Source);
        Assert.Equal("System.Diagnostics.Debug", assert.Method.DeclaringType.FullName);
        Assert.Equal("WriteLine", Assert.IsType<CallNode>(((AssignNode)body[1]).Value).Method.Name);
        // an ensure section (soft keyword too) may follow the last statement without a semicolon, as end may; it is checked after the body
        Assert.Equal("ensured 8 8", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Seen(n: Integer): Boolean;\n    class method Twice(n: Integer): Integer;\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Seen(n: Integer): Boolean;\nbegin\n  System.Console.Write('ensured ' + n.ToString + ' ');\n  result := true;\nend;\n" +
            "class method Program.Twice(n: Integer): Integer;\nbegin\n  result := n * 2\nensure\n  Seen(result);\nend;\nclass method Program.Main;\nbegin\n  System.Console.Write(Twice(4).ToString);\nend;\nend.", typeof(System.Diagnostics.Debug).Assembly));
    }
}
