using Xunit;
using CoreModel;
using TypeResolver = BranoMex.Prirara.Compiler.TypeResolver;

/// <summary>
/// How a unit's scope finds a name (BranoMex.Prirara.Compiler.TypeResolver): a project type,
/// a nested class after a dotted prefix, and a generic method's own type parameter while its
/// signature is parsed (the ClassContainer the parser puts in the scope); and a documentation
/// comment's crefs rewritten to documentation ids (DocCommentResolver).
/// </summary>
public class NameResolutionTests
{
    private static ClassSymbol Declare(FrontEnd.CompilerProject project, Session unit, string name)
    {
        ClassSymbol type = new ClassSymbol(unit, project);
        type.SetNames(name, name.ToUpperInvariant());
        return type;
    }

    [Fact]
    public void NamesResolveToProjectTypesNestedClassesAndMethodTypeParameters()
    {
        FrontEnd.CompilerProject project = new FrontEnd.CompilerProject();
        project.Resolver = new FrontEnd.AssemblyImporter(project);
        Session unit = new Session(project);
        unit.NamespaceKey = "";
        ClassSymbol outer = Declare(project, unit, "Outer");
        ClassSymbol inner = Declare(project, unit, "Inner");
        inner.DeclaringType = outer;
        outer.NestedTypes.Add(inner);
        project.RegisterType(outer);

        ScopeContext scope = ScopeContext.Create(unit);
        Assert.Same(outer, TypeResolver.LookupTypeByName(scope, "Outer", "OUTER", null));
        Assert.Same(inner, TypeResolver.LookupTypeByName(scope, "Outer.Inner", "OUTER.INNER", null));
        Assert.Null(TypeResolver.LookupTypeByName(scope, "Outer.Missing", "OUTER.MISSING", null));

        // method Outer.Map<T, U>(...): while its signature is read, U names the second parameter.
        ClassContainer typeParameters = new ClassContainer();
        typeParameters.Names.Add("T"); typeParameters.UpperNames.Add("T");
        typeParameters.Names.Add("U"); typeParameters.UpperNames.Add("U");
        typeParameters.Owner = outer;
        TypeReference u = TypeResolver.LookupTypeByName(scope.Derive(outer, typeParameters), "U", "U", null);
        Assert.IsType<FieldReference>(u);
        Assert.Equal(TypeKind.GenericParameter, u.Kind);
        Assert.Equal("U", u.Name);
    }

    [Fact]
    public void DocCommentCrefsBecomeDocumentationIds()
    {
        FrontEnd.CompilerProject project = new FrontEnd.CompilerProject();
        project.Resolver = new FrontEnd.AssemblyImporter(project);
        project.IsCaseSensitive = true;
        Session unit = new Session(project);
        unit.NamespaceKey = "";
        ClassSymbol outer = Declare(project, unit, "Outer");
        ClassSymbol inner = Declare(project, unit, "Inner");
        inner.DeclaringType = outer;
        outer.NestedTypes.Add(inner);
        MethodDefinition run = outer.AddMethod();
        run.SetNames("Run", "RUN");
        run.IsStatic = true;
        project.RegisterType(outer);

        string doc = "<summary>See <see cref=\"Outer.Inner\"/> and <see cref=\"Outer.Run\"/>.</summary>";
        BranoMex.Prirara.Compiler.DocCommentResolver.ResolveDocComment(ScopeContext.Create(unit), ref doc, outer, null);
        Assert.Equal("<summary>See <see cref=\"T:Outer.Inner\"/> and <see cref=\"M:Outer.Run\"/>.</summary>", doc);
    }

    private static MethodDefinition Method(ClassSymbol owner, string name, MethodFlags virtuality)
    {
        MethodDefinition method = owner.AddMethod();
        method.SetNames(name, name.ToUpperInvariant());
        method.MethodKind = MethodKind2.Method;
        method.Visibility = AccessLevel.Public;
        method.Virtuality = virtuality;
        return method;
    }

    [Fact]
    public void AnOverrideNeedsAVirtualInheritedMethod()
    {
        FrontEnd.CompilerProject project = new FrontEnd.CompilerProject();
        project.Resolver = new FrontEnd.AssemblyImporter(project);
        Session unit = new Session(project);
        ClassSymbol shape = Declare(project, unit, "Shape");
        ClassSymbol square = Declare(project, unit, "Square");
        square.ParentType = shape;
        Method(shape, "Area", MethodFlags.Virtual);
        Method(shape, "Name", MethodFlags.None);
        MethodDefinition area = Method(square, "Area", MethodFlags.Override);
        MethodDefinition name = Method(square, "Name", MethodFlags.Override);
        MethodDefinition draw = Method(square, "Draw", MethodFlags.Override);

        Assert.True(BranoMex.Prirara.Compiler.MemberResolver.ValidateMethodImplementation(project, square, area));
        Assert.False(BranoMex.Prirara.Compiler.MemberResolver.ValidateMethodImplementation(project, square, name));
        Assert.False(BranoMex.Prirara.Compiler.MemberResolver.ValidateMethodImplementation(project, square, draw));
        // Both are reported as ecCannotOverride (42), naming the method.
        System.Collections.Generic.List<string> reported = new System.Collections.Generic.List<string>();
        foreach (object message in project.Messages)
            if (message is ErrorMessage && ((ErrorMessage)message).ErrorCode == Metadata.OpCode.CannotOverrideNonVirtual)
                reported.Add(((ErrorMessage)message).Text);
        Assert.Equal(new[] { "Name", "Draw" }, reported);
    }

    [Fact]
    public void AClassMustImplementItsInterfacesMethods()
    {
        FrontEnd.CompilerProject project = new FrontEnd.CompilerProject();
        project.Resolver = new FrontEnd.AssemblyImporter(project);
        Session unit = new Session(project);
        ClassSymbol shape = Declare(project, unit, "IShape");
        shape.IsInterface = true;
        MethodDefinition area = Method(shape, "Area", MethodFlags.Abstract);
        area.IsAbstract = true;
        ClassSymbol square = Declare(project, unit, "Square");
        square.AddInterface(shape);
        MethodDefinition squareArea = Method(square, "area", MethodFlags.None);
        ClassSymbol circle = Declare(project, unit, "Circle");
        circle.AddInterface(shape);

        BranoMex.Prirara.Compiler.MemberResolver.CheckAbstractMemberImplementation(project, square, shape, new MethodList());
        Assert.Empty(project.Messages);
        // The implementation takes the interface method's spelling and becomes virtual and final.
        Assert.Equal("Area", squareArea.Name);
        Assert.True(squareArea.IsVirtual);
        Assert.True(squareArea.IsSealed);

        BranoMex.Prirara.Compiler.MemberResolver.CheckAbstractMemberImplementation(project, circle, shape, new MethodList());
        Assert.Single(project.Messages);
        Assert.Equal(Metadata.OpCode.MethodNotImplemented, ((ErrorMessage)project.Messages[0]).ErrorCode);
        Assert.True(project.HasFatalError);
    }

    [Fact]
    public void AUnitsInterfaceDeclaresItsTypesUnderTheirQualifiedNames()
    {
        // What InitializeSystemTypes does after the system types: the interface of each added
        // source is parsed.
        FrontEnd.CompilerProject project = new FrontEnd.CompilerProject();
        project.Resolver = new FrontEnd.AssemblyImporter(project);
        ((FrontEnd.AssemblyImporter)project.Resolver).LoadAssembly(typeof(object).Assembly.Location, false, null);
        project.AddDefines("System.Collections");   // the project's default uses (DefaultUses)
        Assert.True(project.AddSource("hello.pas",
            "namespace Hello;\ninterface\ntype\n  ConsoleApp = public class\n  public\n    class method Main;\n  end;\n" +
            "implementation\nclass method ConsoleApp.Main;\nbegin\nend;\nend."));
        Assert.True(FrontEnd.ParseHelpers.TryParseCompilationUnit(project.SourceFiles[0].RootScope));
        // Each unit uses the default namespaces (not the conditional defines, which its engine
        // keeps apart), and every one of them is known.
        Assert.Contains("System.Collections", project.SourceFiles[0].Namespaces);
        Assert.True(project.ExpandSourceNamespaces());

        Assert.Empty(project.Messages);
        ClassSymbol app = Assert.IsType<ClassSymbol>(project.FindTypeByName("HELLO.CONSOLEAPP"));
        Assert.Equal("Hello.ConsoleApp", app.FullName);
        MethodDefinition main = app.GetMethod(0);
        Assert.Equal("Main", main.Name);
        Assert.True(main.IsStatic);
    }

    [Fact]
    public void AMethodBodyDeclaresATypedLocal()
    {
        FrontEnd.CompilerProject project = new FrontEnd.CompilerProject();
        project.Resolver = new FrontEnd.AssemblyImporter(project);
        project.Resolver.LoadAssembly(typeof(object).Assembly.Location, false, null);
        project.ResolvePrimitiveTypes();
        Assert.True(project.RegisterSystemTypes());
        project.AddSource("locals.pas", "namespace Hello;\ninterface\ntype\n  App = public class\n  public\n    class method Main;\n  end;\n" +
            "implementation\nclass method App.Main;\nbegin\n  var x: System.Int32 := 42;\nend;\nend.");
        Session unit = project.SourceFiles[0];
        Assert.True(FrontEnd.ParseHelpers.TryParseCompilationUnit(unit.RootScope));
        unit.IsInterfaceSection = false;
        Assert.True(project.ResolveTypes());
        Assert.True(FrontEnd.ParseHelpers.TryParseMemberList(unit.RootScope));
        Assert.Empty(project.Messages);
    }
}

