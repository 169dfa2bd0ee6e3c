using Xunit;
using CoreModel;

/// <summary>
/// A name chain as the parser leaves it, bound when its value is resolved (ValueResolver →
/// MemberResolver3): a parameter's name, and System.Math.Abs(n) — a namespace, a type of a
/// referenced assembly, its static method, and the argument list whose own names are bound too,
/// the overload picked by the argument's type.
/// </summary>
public class NameChainTests
{
    /// <summary>A name as the parser leaves it in a chain: its text and upper-case form.</summary>
    internal static Prirara.Compiler.StringExpression Name(string text)
    {
        Prirara.Compiler.StringExpression name = new Prirara.Compiler.StringExpression();
        name.Text = text;
        name.Format = text.ToUpperInvariant();
        return name;
    }

    /// <summary>A project over mscorlib with a class Box (derived from System.Object) registered in it.</summary>
    private static ClassSymbol Box(out FrontEnd.CompilerProject project, out FrontEnd.AssemblyImporter importer)
    {
        project = new FrontEnd.CompilerProject();
        importer = new FrontEnd.AssemblyImporter(project);
        project.Resolver = importer;
        importer.LoadAssembly(typeof(object).Assembly.Location, false, null);
        Session unit = new Session(project);
        unit.NamespaceName = "";
        unit.NamespaceKey = "";
        ClassSymbol box = new ClassSymbol(unit, project);
        box.SetNames("Box", "BOX");
        box.ParentType = importer.ResolveType("SYSTEM.OBJECT");
        project.RegisterType(box);
        return box;
    }

    [Fact]
    public void NamesBindToAParameterAndAStaticMethodOfAnImportedType()
    {
        FrontEnd.CompilerProject project;
        FrontEnd.AssemblyImporter importer;
        ClassSymbol box = Box(out project, out importer);
        MethodDefinition run = box.AddMethod();
        run.SetNames("Run", "RUN");
        TypeReference int32 = importer.ResolveType("SYSTEM.INT32");
        FrontEnd.CompilerProject.AddParameter(run, "n", "N", int32, ParameterMode.Positional);
        ScopeContext scope = ScopeContext.Resolve(project, box, run);

        ExpressionNode n = Name("n");
        Assert.True(FrontEnd.ValueResolver.ResolveValueRef(project, scope, ref n));
        Assert.Equal(0, Assert.IsType<ArgumentLoad>(n).Index);

        // System.Math.Abs(n)
        Prirara.Compiler.StringExpression system = Name("System"), math = Name("Math"), abs = Name("Abs");
        Prirara.Compiler.LambdaExpression arguments = new Prirara.Compiler.LambdaExpression();
        arguments.Parameters = new ArgumentList();
        arguments.Parameters.Add(Name("n"), null, ParameterMode.Positional);
        system.Next = math;
        math.Next = abs;
        abs.Next = arguments;
        ExpressionNode call = system;
        Assert.True(FrontEnd.ValueResolver.ResolveValueRef(project, scope, ref call));
        CallNode bound = Assert.IsType<CallNode>(call);
        Assert.Equal("System.Math", bound.Method.DeclaringType.FullName);
        Assert.Same(int32, bound.Method.GetParameter(0).Type);
        Assert.IsType<ArgumentLoad>(bound.Arguments[0].Value);
        Assert.False(project.HasErrors);

        // BranoMex.Prirara.System.unquote<Int32>(n): the system namespace's intrinsic takes its type arguments before its arguments
        project.RegisterNamespace("BRANOMEX.PRIRARA.SYSTEM");
        Prirara.Compiler.StringExpression vendor = Name("BranoMex"), language = Name("Prirara"), runtime = Name("System"), unquote = Name("unquote");
        Prirara.Compiler.ArrayExpression2 typeArguments = new Prirara.Compiler.ArrayExpression2();
        typeArguments.Elements.Add(int32);
        Prirara.Compiler.LambdaExpression quoted = new Prirara.Compiler.LambdaExpression();
        quoted.Parameters = new ArgumentList();
        quoted.Parameters.Add(Name("n"), null, ParameterMode.Positional);
        vendor.Next = language;
        language.Next = runtime;
        runtime.Next = unquote;
        unquote.Next = typeArguments;
        typeArguments.Next = quoted;
        ExpressionNode intrinsic = vendor;
        Assert.True(FrontEnd.ValueResolver.ResolveValueRef(project, scope, ref intrinsic));
        Assert.Same(int32, Assert.IsType<TypeOfExpression>(intrinsic).Type);
        Assert.False(project.HasErrors);
    }

    // s.Length reads the property through its get accessor, FCount is the own class's field read
    // through self, and new System.Text.StringBuilder() calls the constructor.
    [Fact]
    public void APropertyAFieldAndAConstructionBind()
    {
        FrontEnd.CompilerProject project;
        FrontEnd.AssemblyImporter importer;
        ClassSymbol box = Box(out project, out importer);
        FieldSymbol count = box.CreateField();
        count.SetNames("FCount", "FCOUNT");
        count.Type = importer.ResolveType("SYSTEM.INT32");
        MethodDefinition run = box.AddMethod();
        run.SetNames("Run", "RUN");
        FrontEnd.CompilerProject.AddParameter(run, "s", "S", importer.ResolveType("SYSTEM.STRING"), ParameterMode.Positional);
        ScopeContext scope = ScopeContext.Resolve(project, box, run);

        Prirara.Compiler.StringExpression s = Name("s");
        s.Next = Name("Length");
        ExpressionNode length = s;
        Assert.True(FrontEnd.ValueResolver.ResolveValueRef(project, scope, ref length));
        Assert.Equal("get_Length", Assert.IsType<CallNode>(length).Method.Name);
        Assert.Same(count.Type, project.GetArgumentType(run, length));

        ExpressionNode field = Name("FCount");
        Assert.True(FrontEnd.ValueResolver.ResolveValueRef(project, scope, ref field));
        Assert.Same(count, Assert.IsType<ParamRefNode>(field).Field);

        DelegateReference creation = new DelegateReference();
        Prirara.Compiler.StringExpression system = Name("System"), text = Name("Text"), builder = Name("StringBuilder");
        Prirara.Compiler.LambdaExpression none = new Prirara.Compiler.LambdaExpression();
        none.Parameters = new ArgumentList();
        creation.Next = system;
        system.Next = text;
        text.Next = builder;
        builder.Next = none;
        ExpressionNode created = creation;
        Assert.True(FrontEnd.ValueResolver.ResolveValueRef(project, scope, ref created));
        CallNode constructor = Assert.IsType<CallNode>(created);
        Assert.True(constructor.Method.IsConstructor);
        Assert.Equal("System.Text.StringBuilder", project.GetArgumentType(run, created).FullName);
        Assert.False(project.HasErrors);
    }
}
