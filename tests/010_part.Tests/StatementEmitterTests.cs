using System.IO;
using System.Reflection;
using App.Codegen;
using BranoMex.Prirara.PERWAPI;
using Xunit;
using CoreModel;
using BackEnd;
using Constant = CodeModel.ConstantInitializer;

/// <summary>Method bodies made of the compiler's model (statements and expressions), emitted by the code generator, written and run.</summary>
public class StatementEmitterTests
{
    private readonly FrontEnd.CompilerProject project = new FrontEnd.CompilerProject();
    private readonly TypeReference int32;
    private readonly TypeReference boolean;

    public StatementEmitterTests()
    {
        var importer = new FrontEnd.AssemblyImporter(project);
        project.Resolver = importer;
        importer.LoadAssembly(typeof(object).Assembly.Location, false, null);
        int32 = importer.ResolveType("SYSTEM.INT32");
        boolean = importer.ResolveType("SYSTEM.BOOLEAN");
        project.ResolvePrimitiveTypes();
        Assert.True(project.RegisterSystemTypes());
    }

    [Fact]
    public void AWhileLoopCountsUpToTheArgument()
    {
        // i := 0; while i < n do i := i + 1; exit i
        var body = new BlockNode2(null);
        body.Add(new AssignNode(body, Local(0), new Constant(int32, 0)));
        var loop = new WrappedOperand(body) { Value = new BinaryNode(Local(0), new ArgumentLoad(0), boolean, OperatorKind.Less) };
        loop.Statement = new AssignNode(loop, Local(0), Add(Local(0), 1));
        body.Add(loop);
        body.Add(new ReferenceTemp(body, Local(0)));

        MethodInfo count = Emit(body, 1);
        Assert.Equal(7, count.Invoke(null, new object[] { 7 }));
        Assert.Equal(0, count.Invoke(null, new object[] { -3 }));
    }

    [Fact]
    public void AForLoopRunsACaseStatementForEachCounterValue()
    {
        // r := 0; for i := 1 to n do case i of 1: r := r + 10; 2..3: r := r + 1 else r := r + 100 end; exit r
        var body = new BlockNode2(null);
        body.Add(new AssignNode(body, Local(1), new Constant(int32, 0)));
        var loop = new ConditionalNode(body) { Right = Local(0), Condition = new Constant(int32, 1), Left = new ArgumentLoad(0) };
        var select = new ExprNodeF(loop) { Selector = Local(0) };
        CaseBranch one = select.Add();
        one.Add().Low = new Constant(int32, 1);
        one.Body = new AssignNode(select, Local(1), Add(Local(1), 10));
        CaseBranch range = select.Add();
        CaseClause twoToThree = range.Add();
        twoToThree.Low = new Constant(int32, 2);
        twoToThree.High = new Constant(int32, 3);
        range.Body = new AssignNode(select, Local(1), Add(Local(1), 1));
        select.ElseStatement = new AssignNode(select, Local(1), Add(Local(1), 100));
        loop.Statement = select;
        body.Add(loop);
        body.Add(new ReferenceTemp(body, Local(1)));

        MethodInfo sum = Emit(body, 2);
        Assert.Equal(212, sum.Invoke(null, new object[] { 5 }));
        Assert.Equal(0, sum.Invoke(null, new object[] { 0 }));
    }

    [Fact]
    public void ABreakOutOfATryBlockRunsItsFinallyPart()
    {
        // r := 0; while r < n do try r := r + 1; break finally r := r * 10 end; exit r
        var body = new BlockNode2(null);
        body.Add(new AssignNode(body, Local(0), new Constant(int32, 0)));
        var loop = new WrappedOperand(body) { Value = new BinaryNode(Local(0), new ArgumentLoad(0), boolean, OperatorKind.Less) };
        var tryNode = new PairNode(loop);
        var protectedPart = new BlockNode2(tryNode);
        protectedPart.Add(new AssignNode(protectedPart, Local(0), Add(Local(0), 1)));
        protectedPart.Add(new BreakStatement(protectedPart));
        tryNode.Statements = protectedPart;
        tryNode.Second = new AssignNode(tryNode, Local(0), new BinaryNode(Local(0), new Constant(int32, 10), int32, OperatorKind.Multiply));
        loop.Statement = tryNode;
        body.Add(loop);
        body.Add(new ReferenceTemp(body, Local(0)));

        Assert.Equal(10, Emit(body, 1).Invoke(null, new object[] { 100 }));
    }

    [Fact]
    public void TheUsesOfAWithItemReadItsValue()
    {
        // with v := n + 1 do r := v * v; exit r
        var body = new BlockNode2(null);
        var with = new StatementBlock(body);
        var item = new CodeModel.ArgumentItem { Type = int32, Value = Add(new ArgumentLoad(0), 1) };
        with.Add(item);
        with.Statement = new AssignNode(with, Local(0), new BinaryNode(new ExpressionWrapper(item), new ExpressionWrapper(item), int32, OperatorKind.Multiply));
        body.Add(with);
        body.Add(new ReferenceTemp(body, Local(0)));

        Assert.Equal(16, Emit(body, 1).Invoke(null, new object[] { 3 }));
    }

    [Fact]
    public void ACallStatementCallsAFrameworkMethod()
    {
        // exit Math.Max(n, 3)
        TypeReference math = ((FrontEnd.AssemblyImporter)project.Resolver).ResolveType("SYSTEM.MATH");
        var candidates = new MethodList();
        math.GetMethods(TypeFindMethodsMask.None, "MAX", candidates);
        MethodSymbol max = null;
        for (int i = 0; i < candidates.Count; i++)
            if (candidates.GetItem(i).GetParameter(0).Type == int32) max = candidates.GetItem(i);
        var call = new CallNode { Method = max, Kind = CallKind.Static, ResolvedType = int32, OwnerType = math };
        call.Arguments.Add(new ArgumentLoad(0), int32, ParameterMode.Positional);
        call.Arguments.Add(new Constant(int32, 3), int32, ParameterMode.Positional);
        var body = new BlockNode2(null);
        body.Add(new ReferenceTemp(body, call));

        MethodInfo f = Emit(body, 0);
        Assert.Equal(3, f.Invoke(null, new object[] { 1 }));
        Assert.Equal(8, f.Invoke(null, new object[] { 8 }));
    }

    [Fact]
    public void AForEachLoopWalksAStringsCharactersWithTheirIndex()
    {
        // r := 0; for each c in 'abcd' index i do r := r + i; exit r
        TypeReference text = ((FrontEnd.AssemblyImporter)project.Resolver).ResolveType("SYSTEM.STRING");
        TypeReference character = ((FrontEnd.AssemblyImporter)project.Resolver).ResolveType("SYSTEM.CHAR");
        var body = new BlockNode2(null);
        body.Add(new AssignNode(body, Local(0), new Constant(int32, 0)));
        var loop = new NegatedConditional(body) { Guard = new Constant(text, "abcd"), Body = new CodeModel.ArgumentItem { Type = character } };
        loop.Right = new ExpressionWrapper(loop.Body);
        loop.Tail = new CodeModel.ArgumentItem { Type = int32 };
        loop.Alternative = new ExpressionWrapper(loop.Tail);
        loop.Statement = new AssignNode(loop, Local(0), new BinaryNode(Local(0), loop.Alternative, int32, OperatorKind.Add));
        body.Add(loop);
        body.Add(new ReferenceTemp(body, Local(0)));

        Assert.Equal(6, Emit(body, 1).Invoke(null, new object[] { 0 }));
    }

    [Fact]
    public void AnIntegerCastToObjectAndBackIsBoxedAndUnboxed()
    {
        // exit Integer(Object(n))
        TypeReference objectType = ((FrontEnd.AssemblyImporter)project.Resolver).ResolveType("SYSTEM.OBJECT");
        var boxed = new UnaryNode(new ArgumentLoad(0), objectType, OperatorKind.ExplicitCast);
        var body = new BlockNode2(null);
        body.Add(new ReferenceTemp(body, new UnaryNode(boxed, int32, OperatorKind.ExplicitCast)));

        Assert.Equal(42, Emit(body, 0).Invoke(null, new object[] { 42 }));
    }

    [Fact]
    public void InstanceCallsTakeAValueTypeReceiversAddressAndAReferenceReceiversValue()
    {
        // exit n.ToString().Length
        TypeReference text = ((FrontEnd.AssemblyImporter)project.Resolver).ResolveType("SYSTEM.STRING");
        var toString = new CallNode { Method = Find(int32, "TOSTRING", 0), Kind = CallKind.Normal, Self = new ArgumentLoad(0), ResolvedType = text, OwnerType = int32 };
        var length = new CallNode { Method = Find(text, "GET_LENGTH", 0), Kind = CallKind.Normal, Self = toString, ResolvedType = int32, OwnerType = text };
        var body = new BlockNode2(null);
        body.Add(new ReferenceTemp(body, length));

        Assert.Equal(3, Emit(body, 0).Invoke(null, new object[] { 123 }));
        Assert.Equal(2, Emit(body, 0).Invoke(null, new object[] { -5 }));
    }

    [Fact]
    public void AnExceptionRaisedInATryBlockIsCaughtByItsHandler()
    {
        // r := 1; try raise new Exception('x') except on E: Exception do r := r + 6 end; exit r
        CallNode creation = NewException();
        TypeReference exception = creation.ResolvedType;
        var body = new BlockNode2(null);
        body.Add(new AssignNode(body, Local(0), new Constant(int32, 1)));
        var tryNode = new PairNode(body);
        tryNode.Statements = new ExprNodeD(tryNode) { Exception = creation };
        tryNode.Symbol = new Symbol2(tryNode);
        ExceptItem handler = tryNode.Symbol.Add();
        handler.ExceptionType = exception;
        handler.Variable = new ExpressionWrapper(new CodeModel.ArgumentItem { Type = exception });
        handler.Statement = new AssignNode(handler, Local(0), Add(Local(0), 6));
        body.Add(tryNode);
        body.Add(new ReferenceTemp(body, Local(0)));

        Assert.Equal(7, Emit(body, 1).Invoke(null, new object[] { 0 }));
    }

    [Fact]
    public void AnArrayIsCreatedWrittenAndRead()
    {
        // a := new Integer[n]; a[n - 1] := 5; exit a[n - 1] + n
        TypeReference array = int32.GetAsSimpleArray();
        var creation = new ArrayAccessNode { Type = array };
        creation.Dimensions.Add(new ArgumentLoad(0), int32, ParameterMode.Positional);
        var body = new BlockNode2(null);
        body.Add(new AssignNode(body, Local(0), creation));
        body.Add(new AssignNode(body, Element(), new Constant(int32, 5)));
        body.Add(new ReferenceTemp(body, new BinaryNode(Element(), new ArgumentLoad(0), int32, OperatorKind.Add)));

        Assert.Equal(8, Emit(body, new[] { array }).Invoke(null, new object[] { 3 }));
    }

    /// <summary>l0[n - 1]</summary>
    private ArgumentsNode Element()
    {
        var element = new ArgumentsNode { ArrayOperand = Local(0) };
        element.Add(new BinaryNode(new ArgumentLoad(0), new Constant(int32, 1), int32, OperatorKind.Subtract));
        return element;
    }

    [Fact]
    public void AnExitInsideATryBlockLeavesItThroughItsFinallyPart()
    {
        // r := 1; try exit 3 finally r := r + 10 end; exit r   (returns 3: the finally part runs after the exit's value is set)
        var body = new BlockNode2(null);
        body.Add(new AssignNode(body, Local(0), new Constant(int32, 1)));
        var tryNode = new PairNode(body);
        tryNode.Statements = new ReferenceTemp(tryNode, new Constant(int32, 3));
        tryNode.Second = new AssignNode(tryNode, Local(0), Add(Local(0), 10));
        body.Add(tryNode);
        body.Add(new ReferenceTemp(body, Local(0)));

        Assert.Equal(3, Emit(body, 1).Invoke(null, new object[] { 0 }));
    }

    [Fact]
    public void AHandlersWhereConditionDecidesWhetherItTakesTheException()
    {
        // r := 0; try raise new Exception('x') except on E: Exception where n > 0 do r := 1 end; exit r
        var body = new BlockNode2(null);
        body.Add(new AssignNode(body, Local(0), new Constant(int32, 0)));
        var tryNode = new PairNode(body);
        tryNode.Statements = new ExprNodeD(tryNode) { Exception = NewException() };
        tryNode.Symbol = new Symbol2(tryNode);
        ExceptItem handler = tryNode.Symbol.Add();
        handler.ExceptionType = NewException().ResolvedType;
        handler.Variable = new ExpressionWrapper(new CodeModel.ArgumentItem { Type = handler.ExceptionType });
        handler.Value = new BinaryNode(new ArgumentLoad(0), new Constant(int32, 0), boolean, OperatorKind.Greater);
        handler.Statement = new AssignNode(handler, Local(0), new Constant(int32, 1));
        body.Add(tryNode);
        body.Add(new ReferenceTemp(body, Local(0)));

        MethodInfo f = Emit(body, 1);
        Assert.Equal(1, f.Invoke(null, new object[] { 1 }));
        Assert.IsType<System.Exception>(Assert.Throws<TargetInvocationException>(() => f.Invoke(null, new object[] { 0 })).InnerException);
    }

    /// <summary>new Exception('x')</summary>
    private CallNode NewException()
    {
        var importer = (FrontEnd.AssemblyImporter)project.Resolver;
        TypeReference exception = importer.ResolveType("SYSTEM.EXCEPTION");
        TypeReference text = importer.ResolveType("SYSTEM.STRING");
        var constructors = new MethodList();
        exception.GetConstructors(TypeFindMethodsMask.None, constructors);
        MethodSymbol withMessage = null;
        for (int i = 0; i < constructors.Count; i++)
            if (constructors.GetItem(i).ParameterCount == 1 && constructors.GetItem(i).GetParameter(0).Type == text) withMessage = constructors.GetItem(i);
        var creation = new CallNode { Method = withMessage, Kind = CallKind.Constructor, ResolvedType = exception, OwnerType = exception };
        creation.Arguments.Add(new Constant(text, "x"), text, ParameterMode.Positional);
        return creation;
    }

    [Fact]
    public void StringsAreComparedByTheirText()
    {
        // if n.ToString() = '12' then exit 1 else exit 2   (two equal strings, not the same object)
        TypeReference text = ((FrontEnd.AssemblyImporter)project.Resolver).ResolveType("SYSTEM.STRING");
        var toString = new CallNode { Method = Find(int32, "TOSTRING", 0), Kind = CallKind.Normal, Self = new ArgumentLoad(0), ResolvedType = text, OwnerType = int32 };
        var body = new BlockNode2(null);
        var ifNode = new ExprNodeC(body) { Condition = new BinaryNode(toString, new Constant(text, "12"), boolean, OperatorKind.Equal) };
        ifNode.ThenStatement = new ReferenceTemp(ifNode, new Constant(int32, 1));
        ifNode.ElseStatement = new ReferenceTemp(ifNode, new Constant(int32, 2));
        body.Add(ifNode);

        MethodInfo f = Emit(body, 0);
        Assert.Equal(1, f.Invoke(null, new object[] { 12 }));
        Assert.Equal(2, f.Invoke(null, new object[] { 13 }));
    }

    [Fact]
    public void ABlocksInlineVariableIsStoredInALocal()
    {
        // begin var x: Integer := n * 2; exit x + 1 end   (the parser's form: the item's Value is the initializer)
        var body = new BlockNode2(null);
        var initializer = new BinaryNode(new ArgumentLoad(0), new Constant(int32, 2), int32, OperatorKind.Multiply);
        LocalDeclaration x = body.Locals.Add();
        x.Name = "x";
        x.DeclaredType = int32;
        x.Declaration = new ExpressionWrapper(new CodeModel.ArgumentItem { Type = int32, Value = initializer });
        body.Add(new AssignNode(body, x.Declaration, initializer));
        body.Add(new ReferenceTemp(body, Add(x.Declaration, 1)));

        Assert.Equal(15, Emit(body, 0).Invoke(null, new object[] { 7 }));
    }

    private static MethodSymbol Find(TypeReference type, string name, int parameters)
    {
        var methods = new MethodList();
        type.GetMethods(TypeFindMethodsMask.None, name, methods);
        for (int i = 0; i < methods.Count; i++)
            if (methods.GetItem(i).ParameterCount == parameters) return methods.GetItem(i);
        return null;
    }

    private static ConstantHandle Local(int index)
    {
        return new ConstantHandle(index);
    }

    private BinaryNode Add(ExpressionNode left, int value)
    {
        return new BinaryNode(left, new Constant(int32, value), int32, OperatorKind.Add);
    }

    /// <summary>static function F(n: Integer): Integer with the given Integer locals, the last one Result, around body.</summary>
    private MethodInfo Emit(BlockNode2 body, int locals)
    {
        var types = new TypeReference[locals];
        for (int i = 0; i < locals; i++)
            types[i] = int32;
        return Emit(body, types);
    }

    /// <summary>static function F(n: Integer): Integer with locals of the given types, then Result, around body.</summary>
    private MethodInfo Emit(BlockNode2 body, TypeReference[] locals)
    {
        var method = new MethodDefinition();
        method.IsStatic = true;
        method.Parameters.AddItem("n", "N", int32, ParameterMode.Positional);
        for (int i = 0; i < locals.Length; i++)
            method.Locals.AddItem("l" + i, "L" + i, locals[i], ParameterMode.Positional);
        int result = method.Locals.Count;
        method.Locals.AddItem("Result", "RESULT", int32, ParameterMode.Positional);

        // the back end started on a scratch output, as the build starts it (the image is written below)
        string output = Path.GetTempFileName();
        var module = new ModuleEmitter(project, null) { OutputName = output, IsLibrary = true };
        module.SelectGenerator("DotNet");
        module.SetCompilationParameter("References", new[] { new BranoMex.Prirara.Output.DotNet.CompileReference { Name = "mscorlib" } });
        Assert.True(module.Generator.Begin(module));
        var file = (PEFile)module.Generator.GetModule();
        ValueTypeBuilder objectType = file.AddAssemblyRef("mscorlib").AddClass("System", "Object");
        ClassDefBuilder type = file.AddClass((TypeDefFlags)1, "Statements", "Body", objectType);
        MethodDef written = type.AddMethod(MethodDefFlags.Public | MethodDefFlags.Static | MethodDefFlags.HideBySig, MethodImplFlags.IL, "F", PrimitiveType.Int32,
            new[] { new ParameterTypeBuilder(LocalFlags.None, "n", PrimitiveType.Int32) }, false);
        var builder = new MethodDefinitionNode((AssemblyGenerator)module.Generator, written);
        var context = new EmitContext { Builder = builder, Resolver = project, Module = module, Scope = method, ResultNode = new ConstantHandle(result) };
        builder.BeginCode(context);
        // as ModuleEmitter.EmitBody: exit jumps to the end, where Result is returned
        context.ExitLabel = builder.GetCodeGen();
        Assert.True(StatementEmitter.EmitStatement(context, body));
        builder.SetCodeGen(context.ExitLabel);
        context.ExitLabel = null;
        Assert.True(StatementEmitter.EmitStatement(context, new ReferenceTemp(body, null)));
        builder.SetMaxStack(context.MaxStack);
        // the locals, with the temporaries the emitter declared
        var declared = new ParameterTypeBuilder[method.Locals.Count];
        for (int i = 0; i < declared.Length; i++)
            declared[i] = new ParameterTypeBuilder(LocalFlags.None, "l" + i, AssemblyGenerator.ResolveType(module.GetTypeRef(method.Locals[i].Type), true));
        written.AddLocals(declared);

        var image = new MemoryStream();
        file.SetOutputStream(image);
        file.WritePEFile(false);
        module.Dispose();
        File.Delete(output);
        return Assembly.Load(image.ToArray()).GetType("Statements.Body").GetMethod("F");
    }
}
