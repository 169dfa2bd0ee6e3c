using BranoMex.Prirara.Cirrus;
using BranoMex.Prirara.Cirrus.Statements;
using BranoMex.Prirara.Cirrus.Values;
using Xunit;
using CoreModel;

/// <summary>
/// What an aspect asks of the compiler through its host (AspectBinding.CompilerHost): a type by
/// name (IServices.GetType / FindContextType hand the name to ResolveTypeName), a new method
/// body from the aspect's statement tree (IMethodDefinition.ReplaceMethodBody, as SetBody calls it),
/// and a compiled body as code that builds it again (MethodBodyToStatementAnonymous).
/// </summary>
public class AspectBindingTests
{
    private static ClassSymbol Box(FrontEnd.CompilerProject project)
    {
        Session unit = new Session(project);
        unit.NamespaceKey = "";
        ClassSymbol box = new ClassSymbol(unit, project);
        box.SetNames("Box", "BOX");
        project.RegisterType(box);
        return box;
    }

    // !n is the target class's n-th type parameter, !!n the target method's, a plain name a type of
    // the project. (A type's Name in the model is its upper-case key.)
    [Fact]
    public void TypeParameterReferencesAndProjectTypesResolve()
    {
        FrontEnd.CompilerProject project = new FrontEnd.CompilerProject();
        project.Resolver = new FrontEnd.AssemblyImporter(project);
        ClassSymbol box = Box(project);
        box.AddGenericParameter().SetNames("TItem", "TITEM");
        box.AddGenericParameter().SetNames("TKey", "TKEY");
        MethodDefinition map = box.AddMethod();
        map.SetNames("Map", "MAP");
        map.AddGenericParameter().SetNames("TResult", "TRESULT");

        AspectBinding.CompilerHost host = new AspectBinding.CompilerHost(project);
        IType second = host.ResolveTypeName(box, map, "!2");
        Assert.Equal(BranoMex.Prirara.Cirrus.TypeKind.GenericParameter, second.Kind);
        Assert.Equal("TKey", second.Name, ignoreCase: true);
        Assert.Equal("TResult", host.ResolveTypeName(box, map, "!!1").Name, ignoreCase: true);
        Assert.Equal("Box", host.ResolveTypeName(box, map, "Box").Name, ignoreCase: true);
        Assert.Throws<System.IndexOutOfRangeException>(() => host.ResolveTypeName(box, map, "!3"));

        // An imported type's property is found through its accessors, with its owner and type.
        project.Resolver.LoadAssembly(typeof(object).Assembly.Location, false, null);
        BranoMex.Prirara.Cirrus.IProperty length = Assert.Single(host.GetType(box, map, "System.String").GetProperties("Length"));
        Assert.Equal("System.String", length.Owner.Fullname);
        Assert.Equal("System.Int32", length.Type.Fullname);
    }

    // begin exit 5 end (5 typed by the type the aspect asked for) given for a function returning
    // Integer: a block holding an exit of the Int32 constant 5.
    [Fact]
    public void AnAspectsStatementTreeBecomesTheMethodBody()
    {
        FrontEnd.CompilerProject project = new FrontEnd.CompilerProject();
        FrontEnd.AssemblyImporter importer = new FrontEnd.AssemblyImporter(project);
        project.Resolver = importer;
        importer.LoadAssembly(typeof(object).Assembly.Location, false, null);
        ClassSymbol box = Box(project);
        MethodDefinition count = box.AddMethod();
        count.SetNames("Count", "COUNT");
        count.MethodKind = MethodKind2.Method;
        TypeReference int32 = importer.ResolveType("SYSTEM.INT32");
        count.Parameters.ResultType = int32;

        AspectBinding.CompilerHost host = new AspectBinding.CompilerHost(project);
        IMethodDefinition target = (IMethodDefinition)host.WrapMethod(count);
        IType integer = host.GetType(box, count, "System.Int32");
        target.ReplaceMethodBody(new BeginStatement(new Statement[] { new ExitStatement(new DataValue(integer, 5)) }));

        BlockNode2 body = Assert.IsType<BlockNode2>(count.Body);
        Assert.Equal(1, body.Count);
        ReferenceTemp exit = Assert.IsType<ReferenceTemp>(body[0]);
        CodeModel.ConstantInitializer value = Assert.IsType<CodeModel.ConstantInitializer>(exit.Value);
        Assert.Equal(5, value.Value.AsInt32);
        Assert.Same(int32, value.Value.DeclaredType);

        // An on clause's variable (ExceptLocalValue) is found from its handler's body: on E: Exception do raise E.
        ExceptStatementItem handler = new ExceptStatementItem(null, null, "E", host.GetType(box, count, "System.Exception"));
        handler.Body = new RaiseStatement(new ExceptLocalValue(handler));
        target.ReplaceMethodBody(new TryStatement(new ExitStatement(new DataValue(integer, 5)), null, new ExceptStatement(handler)));
        global::ExceptItem on = Assert.IsType<PairNode>(count.Body).Symbol[0];
        Assert.Same(on.ExceptionVariable, Assert.IsType<ExprNodeD>(on.Code).Exception);
    }

    // What AutoInjectIntoTargetAttribute asks of a compiled method: its body as a StatementDelegate
    // over a new method of the owner. That method, emitted and run with another project's services,
    // gives the body's statement, which becomes the body of a method there and runs as the original
    // (loops, for each, case, try with finally and except, with, a class field, a unary minus, a local
    // of an array type, new Integer[2], iif, length, assigned, coalesce, a between, typeOf, a local
    // of a delegate type and one of a generic instance given @M, default, a nil-safe read x:M, a lambda
    // built as an expression tree: its parameter's local, typeOf, methodof, constructorof,
    // Expression.Lambda<T> of a generic instance).
    [Fact]
    public void AMethodsBodyBecomesAStatementDelegate()
    {
        const string source = "namespace Demo;\ninterface\ntype\n  Counter = public method(x: Integer): Integer;\n  Greeter = public class\n  public\n    class fCount: Integer;\n    class method Hello(aName: String): Integer;\n" +
            "    class method Copy(aName: String): Integer;\n  end;\nimplementation\nclass method Greeter.Hello(aName: String): Integer;\nvar i: Integer; a: array of Integer; f: Counter; g: System.Func<Integer, Integer>; tree: System.Linq.Expressions.Expression<System.Func<String, Integer>>;\nbegin\n" +
            "  i := 0;\n  while i < 3 do\n    i := i + 1;\n  repeat\n    i := i - 1;\n    if i = 1 then break;\n  until i <= 0;\n" +
            "  if aName = nil then raise new System.Exception('none');\n" +
            "  if assigned(aName) then i := i + coalesce(aName, 'xy').Length - 1 else exit 0;\n  for j: Integer := 1 to 3 do\n    i := i + j;\n  for each c in aName do\n    i := i + 1;\n" +
            "  case i of\n    8: i := -i;\n  else\n    i := 0;\n  end;\n  try\n    i := i - 1;\n  finally\n    fCount := i;\n  end;\n" +
            "  try\n    raise new System.Exception('xy');\n  except\n    on E: System.Exception do\n      i := i + E.Message.Length;\n  end;\n" +
            "  with k := fCount do\n    i := i - k;\n  a := new Integer[2];\n  i := i + iif(i > 100, 1, 0) + a[0] + sizeof(Integer) - 4 + length(a) - 2;\n" +
            "  f := @System.Math.Abs;\n  g := @System.Math.Abs;\n  i := i + iif(0 <= i < 100, f(-g(-typeOf(Integer).Name.Length)), 0) - 5;\n" +
            "  i := i + default(System.DateTime).Year - 1 + coalesce(aName:Length, 9) - 1;\n" +
            "  tree := s -> s.Length + new System.Exception(s).Message.Length;\n  exit (i + tree.Compile()(aName) - 2) * 2;\nend;\nclass method Greeter.Copy(aName: String): Integer;\nbegin\nend;\nend.";
        System.Reflection.Assembly core = typeof(System.Linq.Expressions.Expression).Assembly;
        FrontEnd.CompilerProject aspect = CompileJobTests.CompileBehindChecks(source, typeof(Statement).Assembly, core), target = CompileJobTests.CompileBehindChecks(source, typeof(Statement).Assembly, core);
        var host = new AspectBinding.CompilerHost(aspect);
        NewValue block = Assert.IsType<NewValue>(((IMethodDefinition)host.WrapMethod(((ClassSymbol)aspect.FindTypeByName("DEMO.GREETER")).GetMethod(0))).MethodBodyToStatementAnonymous());
        Assert.Equal("BranoMex.Prirara.Cirrus.StatementDelegate", block.Type.Fullname);
        IMethod builder = Assert.IsType<ProcPtrValue>(Assert.Single(block.Parameters)).Method;
        Assert.Empty(CompileJobTests.Messages(aspect));
        System.Type greeter = ModuleEmitterTests.Write(aspect, null, "AspectBindingTests", true, typeof(Statement).Assembly, core).GetType("Demo.Greeter");
        var targetHost = new AspectBinding.CompilerHost(target);
        var copy = (IMethodDefinition)targetHost.WrapMethod(((ClassSymbol)target.FindTypeByName("DEMO.GREETER")).GetMethod(1));
        copy.ReplaceMethodBody((Statement)greeter.GetMethod(builder.Name).Invoke(System.Activator.CreateInstance(greeter), new object[] { targetHost, copy }));
        Assert.Empty(CompileJobTests.Messages(target));
        System.Reflection.MethodInfo copied = ModuleEmitterTests.Write(target, null, "AspectBindingTests2", true, core).GetType("Demo.Greeter").GetMethod("Copy");
        Assert.Equal(4, copied.Invoke(null, new object[] { "a" }));
        Assert.Equal("none", Assert.Throws<System.Reflection.TargetInvocationException>(() => copied.Invoke(null, new object[] { null })).InnerException.Message);
    }

    // A class carrying an aspect of an aspect assembly (this one, as the importer reads it) gets it
    // applied as the unit compiles: the interface pass gives the class a method the bodies call,
    // the implementation pass that method's body.
    [Fact]
    public void AClassesAspectIsAppliedWhenTheUnitCompiles()
    {
        Assert.Equal("applied", ConstructorCallTests.Run("namespace Demo;\ninterface\nuses AspectTests;\ntype\n" +
            "  [aspect: Greet]\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nclass method Program.Main;\nbegin\n  Greet;\nend;\nend.",
            typeof(Statement).Assembly, typeof(AspectTests.GreetAttribute).Assembly));
        // An aspect's constructor gets its arguments as its parameters' types: 'x' (a Char constant) as a String.
        Assert.Equal("x", ConstructorCallTests.Run("namespace Demo;\ninterface\nuses AspectTests;\ntype\n  Program = public class\n  public\n" +
            "    [aspect: Said('x')] class method Main;\n  end;\nimplementation\nclass method Program.Main;\nbegin\nend;\nend.",
            typeof(Statement).Assembly, typeof(AspectTests.GreetAttribute).Assembly));
        // A call's argument is resolved before the call is bound: Write(iif(2 > 1, 'yes', 'no')) takes Write(String).
        Assert.Equal("yes", ConstructorCallTests.Run("namespace Demo;\ninterface\nuses AspectTests;\ntype\n  Program = public class\n  public\n" +
            "    [aspect: Chosen] class method Main;\n  end;\nimplementation\nclass method Program.Main;\nbegin\nend;\nend.", typeof(Statement).Assembly, typeof(AspectTests.GreetAttribute).Assembly));
        // An operator the interface pass adds (AddOperator, named op_Addition) is the class's + operator.
        Assert.Equal("7", ConstructorCallTests.Run("namespace Demo;\ninterface\nuses AspectTests;\ntype\n  [aspect: Added]\n  Program = public class\n  public\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Main;\nbegin\n  System.Console.Write(new Program + new Program);\nend;\nend.", typeof(Statement).Assembly, typeof(AspectTests.GreetAttribute).Assembly));
        // A parameterless constructor the interface pass adds (AddConstructor) is the one new Program calls, not one beside the implicit one.
        Assert.Equal("made", ConstructorCallTests.Run("namespace Demo;\ninterface\nuses AspectTests;\ntype\n  [aspect: Made]\n  Program = public class\n  public\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Main;\nbegin\n  new Program;\nend;\nend.", typeof(Statement).Assembly, typeof(AspectTests.GreetAttribute).Assembly));
        // An aspect's Divide is the language's / (printed so): 7.0 / 2.0 * 4 on Doubles, not a div, which takes no Double.
        Assert.Equal("14", ConstructorCallTests.Run("namespace Demo;\ninterface\nuses AspectTests;\ntype\n  Program = public class\n  public\n" +
            "    [aspect: Halved] class method Main;\n  end;\nimplementation\nclass method Program.Main;\nbegin\nend;\nend.", typeof(Statement).Assembly, typeof(AspectTests.GreetAttribute).Assembly));
        // The interface pass's constructor runs as one declared without inherited: the parent's, the fields' initializers, then its body; its class constructor runs the class fields' initializers.
        Assert.Equal("base;ctor;40;5", ConstructorCallTests.Run("namespace Demo;\ninterface\nuses AspectTests;\ntype\n  Base = public class\n  public\n    constructor;\n  end;\n" +
            "  [aspect: Built]\n  Program = public class(Base)\n  public\n    fWeight: Integer := 40;\n    class fTally: Integer := 5;\n    class method Main;\n  end;\nimplementation\n" +
            "constructor Base;\nbegin\n  System.Console.Write('base;');\nend;\nclass method Program.Main;\nbegin\n  System.Console.Write(new Program().fWeight);\n  System.Console.Write(';');\n  System.Console.Write(fTally);\nend;\nend.",
            typeof(Statement).Assembly, typeof(AspectTests.GreetAttribute).Assembly));
        // An aspect's warning and hint are the aspect's own messages, with its text (ASPW, ASPH), at the aspect.
        Assert.Equal(new[] { "demo.pas(5) : msgStringWarning : (ASPW) look", "demo.pas(5) : msgStringHint : (ASPH) here" }, CompileJobTests.Messages(CompileJobTests.CompileBehindChecks("namespace Demo;\ninterface\nuses AspectTests;\ntype\n" +
            "  [aspect: Noted]\n  Program = public class\n  end;\nimplementation\nend.", typeof(Statement).Assembly, typeof(AspectTests.GreetAttribute).Assembly)));
    }

    // A class's aspect that decorates methods (the Flags its list hands on to theirs) takes each
    // method's pass: each body but Main's becomes a write of the method's name.
    [Fact]
    public void AClassesAspectDecoratesEachMethod()
    {
        Assert.Equal("A;B;", ConstructorCallTests.Run("namespace Demo;\ninterface\nuses AspectTests;\ntype\n  [aspect: Named]\n  Program = public class\n  public\n" +
            "    class method Main;\n    class method A;\n    class method B;\n  end;\nimplementation\nclass method Program.Main;\nbegin\n  A;\n  B;\nend;\n" +
            "class method Program.A;\nbegin\nend;\nclass method Program.B;\nbegin\nend;\nend.", typeof(Statement).Assembly, typeof(AspectTests.GreetAttribute).Assembly));
    }

    // A field's, a property's and an event's own aspects are bound and take their interface pass:
    // each gives the class a method writing the member's name, which Main calls.
    [Fact]
    public void AFieldsAPropertysAndAnEventsAspectsAreApplied()
    {
        Assert.Equal("fCount;Count;Changed;", ConstructorCallTests.Run("namespace Demo;\ninterface\nuses AspectTests;\ntype\n  Program = public class\n  public\n" +
            "    [aspect: Shown] class fCount: Integer;\n    [aspect: Shown] class property Count: Integer read fCount;\n    [aspect: Shown] class event Changed: System.EventHandler;\n" +
            "    class method Main;\n  end;\nimplementation\nclass method Program.Main;\nbegin\n  ShowfCount;\n  ShowCount;\n  ShowChanged;\nend;\nend.",
            typeof(Statement).Assembly, typeof(AspectTests.GreetAttribute).Assembly));
    }

    // A property an interface redeclares with new over a read-only one of its base
    // (IMemberDefinition.Visibility over IMember.Visibility) is written through the redeclaration,
    // in source and in the code AutoInjectIntoTarget's implementation pass builds (set_Visibility
    // on an IMethodDefinition): the class's emitted handlers inject the method into another
    // project's class, where it runs as the original.
    [Fact]
    public void AWriteFindsTheWritableRedeclaration()
    {
        Assert.Empty(CompileJobTests.Messages(CompileJobTests.CompileBehindChecks("namespace Demo;\ninterface\nuses BranoMex.Prirara.Cirrus;\ntype\n  Program = public class\n  public\n" +
            "    class method Hide(m: IMethodDefinition; v: Visibility);\n  end;\nimplementation\nclass method Program.Hide(m: IMethodDefinition; v: Visibility);\nbegin\n  m.Visibility := v;\nend;\nend.",
            typeof(Statement).Assembly)));
        FrontEnd.CompilerProject injecting = CompileJobTests.CompileBehindChecks("namespace Demo;\ninterface\nuses BranoMex.Prirara.Cirrus;\ntype\n  Helper = public class\n  public\n" +
            "    [aspect: AutoInjectIntoTarget] method Hello: Integer;\n  end;\nimplementation\nmethod Helper.Hello: Integer;\nbegin\n  exit 5;\nend;\nend.", typeof(Statement).Assembly);
        Assert.Empty(CompileJobTests.Messages(injecting));
        var helper = (IAutoGenMethodImplementationDecorator)System.Activator.CreateInstance(ModuleEmitterTests.Write(injecting, null, "AspectBindingTests3", true, typeof(Statement).Assembly).GetType("Demo.Helper"));
        FrontEnd.CompilerProject target = CompileJobTests.CompileBehindChecks("namespace Demo;\ninterface\ntype\n  Target = public class\n  end;\nimplementation\nend.", typeof(Statement).Assembly);
        var host = new AspectBinding.CompilerHost(target);
        var type = (ITypeDefinition)host.WrapType(target.FindTypeByName("DEMO.TARGET"));
        helper.AutoGenHandleInterface(host, type);
        helper.AutoGenHandleImplementation(host, type);
        System.Type injected = ModuleEmitterTests.Write(target, null, "AspectBindingTests4", true, typeof(Statement).Assembly).GetType("Demo.Target");
        Assert.Equal(5, injected.GetMethod("Hello").Invoke(System.Activator.CreateInstance(injected), null));
    }
}

namespace AspectTests
{
    public sealed class GreetAttribute : System.Attribute, ITypeInterfaceDecorator, ITypeImplementationDecorator
    {
        public void HandleInterface(IServices services, ITypeDefinition type) { type.AddMethod("Greet", null, true).ReplaceMethodBody(new BeginStatement()); }

        public void HandleImplementation(IServices services, ITypeDefinition type)
        {
            ((IMethodDefinition)type.GetMethods("Greet")[0]).ReplaceMethodBody(new BeginStatement(new StandaloneStatement(
                new ProcValue(new TypeValue((IType)services.GetType("System.Console")), "Write", new DataValue("applied")))));
        }
    }

    public sealed class ChosenAttribute : System.Attribute, IMethodImplementationDecorator
    {
        public void HandleImplementation(IServices services, IMethodDefinition method)
        {
            IType integer = (IType)services.GetType("System.Int32");
            method.ReplaceMethodBody(new StandaloneStatement(new ProcValue(new TypeValue((IType)services.GetType("System.Console")), "Write",
                new IIfValue(new BinaryValue(new DataValue(integer, 2), new DataValue(integer, 1), BinaryOperator.Greater), new DataValue("yes"), new DataValue("no")))));
        }
    }

    public sealed class MadeAttribute : System.Attribute, ITypeInterfaceDecorator
    {
        public void HandleInterface(IServices services, ITypeDefinition type)
        {
            type.AddConstructor(false).ReplaceMethodBody(new StandaloneStatement(new ProcValue(new TypeValue((IType)services.GetType("System.Console")), "Write", new DataValue("made"))));
        }
    }

    public sealed class BuiltAttribute : System.Attribute, ITypeInterfaceDecorator
    {
        public void HandleInterface(IServices services, ITypeDefinition type)
        {
            type.AddConstructor(false).ReplaceMethodBody(new StandaloneStatement(new ProcValue(new TypeValue((IType)services.GetType("System.Console")), "Write", new DataValue("ctor;"))));
            type.AddConstructor(true).ReplaceMethodBody(new BeginStatement());
        }
    }

    public sealed class HalvedAttribute : System.Attribute, IMethodImplementationDecorator
    {
        public void HandleImplementation(IServices services, IMethodDefinition method)
        {
            method.ReplaceMethodBody(new StandaloneStatement(new ProcValue(new TypeValue((IType)services.GetType("System.Console")), "Write",
                new BinaryValue(new BinaryValue(new DataValue(7.0), new DataValue(2.0), BinaryOperator.Divide), new DataValue(4.0), BinaryOperator.Multiply))));
        }
    }

    public sealed class AddedAttribute : System.Attribute, ITypeInterfaceDecorator
    {
        public void HandleInterface(IServices services, ITypeDefinition type)
        {
            IType integer = (IType)services.GetType("System.Int32");
            type.AddOperator(BinaryOperator.Add, integer, type, type).ReplaceMethodBody(new ExitStatement(new DataValue(integer, 7)));
        }
    }

    public sealed class NotedAttribute : System.Attribute, ITypeInterfaceDecorator
    {
        public void HandleInterface(IServices services, ITypeDefinition type) { services.EmitWarning("look"); services.EmitHint("here"); }
    }

    public sealed class ShownAttribute : System.Attribute, IFieldInterfaceDecorator, IPropertyInterfaceDecorator, IEventInterfaceDecorator
    {
        private static void Show(IServices services, IMemberDefinition member)
        {
            member.Owner.AddMethod("Show" + member.Name, null, true).ReplaceMethodBody(new BeginStatement(new StandaloneStatement(
                new ProcValue(new TypeValue((IType)services.GetType("System.Console")), "Write", new DataValue(member.Name + ";")))));
        }

        public void HandleInterface(IServices services, IFieldDefinition field) { Show(services, field); }
        public void HandleInterface(IServices services, IPropertyDefinition property) { Show(services, property); }
        public void HandleInterface(IServices services, IEventDefinition @event) { Show(services, @event); }
    }

    public sealed class SaidAttribute : System.Attribute, IMethodImplementationDecorator
    {
        private readonly string text;
        public SaidAttribute(string text) { this.text = text; }

        public void HandleImplementation(IServices services, IMethodDefinition method)
        {
            method.ReplaceMethodBody(new BeginStatement(new StandaloneStatement(
                new ProcValue(new TypeValue((IType)services.GetType("System.Console")), "Write", new DataValue(text)))));
        }
    }

    public sealed class NamedAttribute : System.Attribute, ITypeInterfaceDecorator, IMethodImplementationDecorator
    {
        public void HandleInterface(IServices services, ITypeDefinition type) { }

        public void HandleImplementation(IServices services, IMethodDefinition method)
        {
            if (method.Name != "Main")
                method.ReplaceMethodBody(new BeginStatement(new StandaloneStatement(
                    new ProcValue(new TypeValue((IType)services.GetType("System.Console")), "Write", new DataValue(method.Name + ";")))));
        }
    }
}
