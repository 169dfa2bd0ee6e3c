using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BranoMex.Prirara.Cirrus;
using Xunit;
using CoreModel;

/// <summary>
/// The compile job behind the key checks, as ProjectCompiler joins it: CompilerProject.Compile
/// (InitializeSystemTypes, then ValidateProject, each run on from behind its check) and the
/// module emitter's walk; grouped by what each test holds to.
/// </summary>
public class CompileJobTests
{
    private const string Counting = "namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Main;\n  end;\n" +
        "implementation\nclass method Program.Main;\nvar i: Integer;\n    w: NativeUInt;\nbegin\n  for i := 1 to 3 do\n    System.Console.Write(i);\n  System.Console.WriteLine;\nend;\nend.";

    // 1. Each system-type slot InitializeSystemTypes fills is named after the type it holds
    // (FByteTypeDef System.Byte, ...; SequenceType, the language's sequence, IEnumerable<T>).
    [Fact]
    public void EachSystemTypeSlotIsNamedAfterTheTypeItHolds()
    {
        FrontEnd.CompilerProject project = CompileBehindChecks(Counting);
        var wrong = new List<string>();
        foreach (PropertyInfo slot in typeof(OverloadResolver).GetProperties())
        {
            TypeReference type = slot.PropertyType == typeof(TypeReference) && System.Text.RegularExpressions.Regex.IsMatch(slot.Name, "Type|Def|Class|Exception|^I[A-Z]") && slot.Name != "SequenceType" ? slot.GetValue(project) as TypeReference : null;
            string held = type == null ? "" : System.Text.RegularExpressions.Regex.Replace(type.NameWithCase, @"^.*\.(I(?=[A-Z]))?|`1|Attribute", "");
            if (held.Length > 0 && slot.Name.ToUpperInvariant().IndexOf(held.Substring(0, System.Math.Min(6, held.Length)).ToUpperInvariant()) < 0)
                wrong.Add(slot.Name + " holds " + type.NameWithCase);
        }
        Assert.Empty(wrong);
    }

    // 2. Behind the checks the system types and the aliases are registered to the end (NativeUInt
    // is System.UIntPtr) and the unit resolves without a message about the imported types.
    [Fact]
    public void BehindTheChecksTheSystemTypesAndAliasesAreRegisteredToTheEnd()
    {
        FrontEnd.CompilerProject project = CompileBehindChecks(Counting);
        Assert.Equal(new[] { "demo.pas(11) : msgStringWarning : (PW5) ewLocalVariableNotUsed w" }, Messages(project));
        Assert.NotNull(project.FindTypeByName(Helpers.PriraraSystemUpper + ".NATIVEUINT"));
        // The same with the project's UseXmlDoc on, which ProjectCompiler hands on as IsCaseSensitive.
        Assert.Equal(Messages(project), Messages(CompileBehindChecks(new FrontEnd.CompilerProject { IsCaseSensitive = true }, new[] { Counting })));
    }

    // 3. What Generate emits: the unit's ordinary class, which runs.
    [Fact]
    public void GenerateEmitsTheUnitsOrdinaryClass()
    {
        Assert.Equal("123\n", Run(CompileBehindChecks(Counting), "CompileJobTests3"));
    }

    // 4. Parse, resolve and assignment mistakes are reported at their lines, with their argument.
    [Fact]
    public void MistakesAreReportedAtTheirLinesWithTheirArgument()
    {
        const string head = "namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Main;\nvar x: Integer;\n    s: String;\nbegin\n  s := 'abc';\n";
        Assert.Contains("demo.pas(14) : msgStringError : (PE16) ecSyntaxError", Messages(CompileBehindChecks(head + "  if then\n    x := 1;\nend;\nend.")));
        Assert.Contains("demo.pas(14) : msgStringError : (PE339) ecUnknownIdentifier y", Messages(CompileBehindChecks(head + "  y := s;\nend;\nend.")));
        Assert.Contains("demo.pas(14) : msgStringError : (PE220) ecUnknownMember System.String Lenght s.Lenght", Messages(CompileBehindChecks(head + "  x := s.Lenght;\nend;\nend.")));
        // so is one in a property's read clause
        Assert.Contains("demo.pas(8) : msgStringError : (PE220) ecUnknownMember array of System.String Lenght fBooks.Lenght", Messages(CompileBehindChecks("namespace Demo;\ninterface\ntype\n  Shelf = public class\n  private\n    fBooks: array of String;\n  public\n    property Slots: Integer read fBooks.Lenght;\n  end;\nimplementation\nend.")));
        // An instance method named in a class method: its own message, no syntax error beside it.
        Assert.Equal(new[] { "demo.pas(15) : msgStringError : (PE208) ecCannotCallInstanceMemberOnType Inst" }, Messages(CompileBehindChecks(head.Replace("Main;\n  end;", "Main;\n    method Inst: Integer;\n  end;") + "  x := Inst;\nend;\nmethod Program.Inst: Integer;\nbegin\nend;\nend.")).FindAll(m => m.Contains("msgStringError")));
        // An intrinsic's node (default(String), ord, chr) stands at its line, so a message about it does too.
        Assert.Contains(Messages(CompileBehindChecks(head + "  if assigned(default(String)) then\n    x := 1;\nend;\nend.")), m => m.StartsWith("demo.pas(14) : msgStringError : (PE353)"));
        // A declared operator with no such operator's name is reported once, at its declaration.
        Assert.Equal(new[] { "demo.pas(6) : msgStringError : (PE91) ecOperatorInvalidName" }, Messages(CompileBehindChecks("namespace Demo;\ninterface\ntype\n  Vec = public class\n  public\n    class operator Plux(a, b: Vec): Vec;\n  end;\nimplementation\nend.")).FindAll(m => m.Contains("PE91")));
        // A missing semicolon is reported where the statement before it ends, not at the next one.
        Assert.Contains("demo.pas(14) : msgStringError : (PE3) ecSemiColonExpected", Messages(CompileBehindChecks(head + "  x := 1\n  s := 'b';\nend;\nend.")));
        // not takes an ordinal or a Boolean, not a Double.
        Assert.Contains("demo.pas(15) : msgStringError : (PE353) ecgTypeMismatchAssign System.Double msgCOOrdinalType", Messages(CompileBehindChecks(head + "  var d: Double := 2.5;\n  s := (not d).ToString;\nend;\nend.")));
        // A Char constant and an Integer one have no common type, as a Char variable and an Integer have none.
        Assert.Contains("demo.pas(14) : msgStringError : (PE353) ecgTypeMismatchAssign System.Char +", Messages(CompileBehindChecks(head + "  s := ('x' + 1).ToString;\nend;\nend.")));
        // A quotient of a UInt32 and an Integer has no type, as their comparison has none (not a signed one, a large UInt32 read as negative); nor has a remainder.
        Assert.Equal(new[] { "demo.pas(15) : msgStringError : (PE353) ecgTypeMismatchAssign System.UInt32 /", "demo.pas(16) : msgStringError : (PE353) ecgTypeMismatchAssign System.UInt32 mod" },
            Messages(CompileBehindChecks(head + "  var u: UInt32 := 4000000000;\n  s := (u div x).ToString;\n  s := (u mod x).ToString;\nend;\nend.")).FindAll(m => m.Contains("msgStringError")));
        // A const parameter is not assigned.
        Assert.Contains("demo.pas(11) : msgStringError : (PE20) ecVariableExpected", Messages(CompileBehindChecks("namespace Demo;\ninterface\ntype\n  Box = public class\n  public\n    method Take(const s: String);\n  end;\nimplementation\nmethod Box.Take(const s: String);\nbegin\n  s := 'x';\nend;\nend.")));
        // A type name not found: the unknown type's message with the name (not ecgUnknownError).
        Assert.Contains("demo.pas(6) : msgStringError : (PE172) ecUnknownType STRIN", Messages(CompileBehindChecks("namespace Demo;\ninterface\ntype\n  Box = public class\n  public\n    X: Strin;\n  end;\nimplementation\nend.")));
        // so is one named as an array's element or a generic argument inside a sequence, once each, at its line.
        Assert.Equal(new[] { "demo.pas(7) : msgStringError : (PE172) ecUnknownType STRIN", "demo.pas(8) : msgStringError : (PE172) ecUnknownType STRIN" }, Messages(CompileBehindChecks("namespace Demo;\ninterface\nuses System.Collections.Generic;\ntype\n  Box = public class\n  public\n    Bad: array of Strin;\n    Bad2: sequence of List<Strin>;\n  end;\nimplementation\nend.")).FindAll(m => m.Contains("msgStringError")));
        // A namespace in uses that no unit or reference holds: the unknown namespace's message with the name (not ecgUnknownError).
        Assert.Contains("demo.pas(3) : msgStringError : (PE17) ecUnknownNamespace Demo.Nothing", Messages(CompileBehindChecks("namespace Demo;\ninterface\nuses Demo.Nothing;\ntype\n  Box = public class\n  end;\nimplementation\nend.")));
        // assert with its class (System.Diagnostics.Debug, in System.dll) not referenced: the assert class's message with the name.
        Assert.Contains("(0) : msgStringError : (PE232) ecAssertClassNotFound System.Diagnostics.Debug", Messages(CompileBehindChecks(head + "  assert(s = 'abc');\nend;\nend.")));
        // A class declared forward and never completed: the unsatisfied class forward's message with its name (not ecgUnknownError).
        Assert.Contains("demo.pas(4) : msgStringError : (PE345) ecUnsatifiedClassForward DEMO.LATER", Messages(CompileBehindChecks("namespace Demo;\ninterface\ntype\n  Later = class;\n  Box = public class\n  end;\nimplementation\nend.")));
        // A modifier after a unit-level method begins no declaration: the declaration-expected message (not ecgUnknownError).
        Assert.Contains("demo.pas(3) : msgStringError : (PE28) ecFunctionDeclarationExpected", Messages(CompileBehindChecks("namespace Demo;\ninterface\nmethod Twice(x: Integer): Integer; public;\nimplementation\nmethod Twice(x: Integer): Integer;\nbegin\n  result := x * 2;\nend;\nend.")));
        // Two indices on an array of arrays: the wrong-number-of-indices message with the array's rank (not ecgUnknownError).
        Assert.Contains("demo.pas(15) : msgStringError : (PE432) ecgWrongNumberOfIndices 1", Messages(CompileBehindChecks(head + "  var m: array of array of Integer;\n  x := m[1, 2];\nend;\nend.")));
        // A call no overload takes: beside the error, the hint on the argument that did not match (the method-match message with the method, the argument's number and both types).
        Assert.Contains("demo.pas(14) : msgStringHint : (PH2) ehMethodMatchError System.Int32.Parse(s: System.String): System.Int32 1 System.Int32 System.String", Messages(CompileBehindChecks(head + "  x := Integer.Parse(5);\nend;\nend.")));
        // new of an interface or of a type with no constructor: the messages of the first commit's numbers (Value190, Value167), as MemberResolver2 reports them.
        List<string> made = Messages(CompileBehindChecks(head + "  var d := new System.IDisposable;\n  var m := new System.Math;\nend;\nend."));
        Assert.Contains("demo.pas(14) : msgStringError : (PE187) ecCannotCreateInterface System.IDisposable", made);
        Assert.Contains("demo.pas(15) : msgStringError : (PE164) ecNoConstructor System.Math", made);
        FrontEnd.CompilerProject mismatch = CompileBehindChecks(head + "  x := s;\n  x := 'text';\nend;\nend.");
        Assert.Null(ModuleEmitterTests.Write(mismatch, null, "CompileJobTests4", false));
        Assert.Equal(new[] { "demo.pas(14) : msgStringError : (PE353) ecgTypeMismatchAssign System.String System.Int32",
            "demo.pas(15) : msgStringError : (PE353) ecgTypeMismatchAssign System.String System.Int32" }, Messages(mismatch));
        // A default value written only in the implementation, reported at the declared parameter.
        Assert.Contains("demo.pas(7) : msgStringError : (PE257) ecDefaultParametersHaveToBeDefinedInTheInterfaceSection", Messages(CompileBehindChecks(head.Replace("Main;\n  end;", "Main;\n    class method Greet(n: Integer);\n  end;") + "end;\nclass method Program.Greet(n: Integer := 5);\nbegin\nend;\nend.")));
        // Constant folding's faults: a division by zero, an overflow.
        Assert.Equal(new[] { "demo.pas(14) : msgStringError : (PE391) ecgMathError", "demo.pas(15) : msgStringError : (PE390) ecgMathOverflowError" },
            Messages(CompileBehindChecks(head + "  x := 1 div 0;\n  x := 2147483647 * 3;\nend;\nend.")).FindAll(m => m.Contains("msgStringError")));
        List<string> more = Messages(CompileBehindChecks(head + "  for each x in new Integer[1] do\n    x := 1;\n  new System.Exception('a', 'b', 'c');\n  x := length(5);\nend;\nend."));
        Assert.Contains("demo.pas(14) : msgStringWarning : (PW34) ecDuplicateIdentifier x", more);
        Assert.Contains("demo.pas(16) : msgStringError : (PE340) ecNoOverloadedConstructorWithTheseParameters2 System.Exception 3", more);
        Assert.Equal(new[] { "demo.pas(17) : msgStringError : (PE352) ecgTypeMismatch System.Int32 String/Array/ICollection" }, more.FindAll(m => m.StartsWith("demo.pas(17)")));
        // An index on a type with no default property; the back end's: a constant out of its type's range, operands of a value and a reference type, a String compared by reference, a cast it cannot make.
        FrontEnd.CompilerProject back = CompileBehindChecks(head + "  var o: Object := s;\n  var d: Double := 1.5;\n  var b: Byte := 300;\n  if (o = 1) or (s = o) or (o = s) then\n    x := Integer(d);\n  x := o[1];\nend;\nend.");
        Assert.Null(ModuleEmitterTests.Write(back, null, "CompileJobTests5", false));
        Assert.Equal(new[] { "demo.pas(19) : msgStringError : (PE406) ecCannotFindDefaultProperty", "demo.pas(16) : msgStringError : (PE289) ecgOutOfTypeRange 300 0 255",
            "demo.pas(17) : msgStringError : (PE369) ecgTypeMismatchCalc System.Object = System.Int32", "demo.pas(17) : msgStringWarning : (PW38) echRefCompareStringRightSide string",
            "demo.pas(17) : msgStringWarning : (PW37) echRefCompareStringLeftSide string", "demo.pas(18) : msgStringError : (PE359) ecCannotCast System.Double System.Int32" }, Messages(back));
        // The emitter's: an array literal of another length, exit with a value where there is no result (or one of another type), break outside a loop.
        FrontEnd.CompilerProject emitted = CompileBehindChecks(head + "  x := 0;\n  var a: array[0..1] of Integer := [1, 2, 3];\n  exit 5;\n  break;\nend;\nend.");
        Assert.Null(ModuleEmitterTests.Write(emitted, null, "CompileJobTests6", false));
        Assert.Equal(new[] { "demo.pas(15) : msgStringError : (PE365) ecgArrayDimsDoNotMatch 1 3 2", "demo.pas(16) : msgStringError : (PE139) ecMethodDoesNotHaveAResult",
            "demo.pas(17) : msgStringError : (PE361) ecgNotInLoop" }, Messages(emitted));
        FrontEnd.CompilerProject function = CompileBehindChecks(head.Replace("Main;", "Main: Integer;") + "  exit 'text';\nend;\nend.");
        Assert.Null(ModuleEmitterTests.Write(function, null, "CompileJobTests7", false));
        Assert.Contains("demo.pas(14) : msgStringError : (PE353) ecgTypeMismatchAssign System.String System.Int32", Messages(function));
        // A case label of another type than its selector: the back end's mismatch at the label's line.
        FrontEnd.CompilerProject label = CompileBehindChecks(head + "  case s of\n    'a': x := 1;\n    5: x := 2;\n  end;\nend;\nend.");
        Assert.Null(ModuleEmitterTests.Write(label, null, "CompileJobTests8", false));
        Assert.Contains("demo.pas(16) : msgStringError : (PE369) ecgTypeMismatchCalc System.String = System.Int32", Messages(label));
        // A dynamic value converted to two types in one method: a call site each, so each conversion is reported as the binder's (not an internal error at the second).
        Assert.DoesNotContain(Messages(CompileBehindChecks(new FrontEnd.CompilerProject { EnableDynamicTypes = true }, new[] { head + "  var d: dynamic := 5;\n  var l: Int64 := d;\n  x := d;\nend;\nend." },
            typeof(System.Runtime.CompilerServices.CallSite).Assembly)), m => m.Contains("(PE344)"));
    }

    // 10. What an aspect reads of a compiled property and event through the host: the implicit
    // fields MemberBuilder made, a read clause as a value; a field given to an event as its storage.
    [Fact]
    public void AnAspectReadsAPropertysAndAnEventsStorage()
    {
        FrontEnd.CompilerProject project = CompileBehindChecks("namespace Demo;\ninterface\ntype\n  Box = public class\n  private\n    fName: String;\n  public\n" +
            "    property Count: Integer;\n    property Name: String read fName;\n    event Changed: System.EventHandler;\n    fGrid: array[0..1, 0..2] of Integer;\n    method Take(var x);\n  end;\nimplementation\nend.");
        var box = (ClassSymbol)project.FindTypeByName("DEMO.BOX");
        var host = new AspectBinding.CompilerHost(project);
        var count = (IPropertyDefinition)host.WrapProperty(box.GetProperty(0));
        var name = (IPropertyDefinition)host.WrapProperty(box.GetProperty(1));
        var changed = (IEventDefinition)host.WrapEvent(box.GetEvent(0));
        Assert.True(count.ImplicitField);
        Assert.Equal("@p_Count", count.GetImplicitField().Name);
        Assert.False(name.ImplicitField);
        Assert.Equal("fName", ((BranoMex.Prirara.Cirrus.Values.FieldValue)name.ReadExpression).Field.Name);
        Assert.Null(name.WriteExpression);
        Assert.True(changed.ImplicitField);
        Assert.Equal("@e_Changed", changed.GetImplicitField().Name);
        changed.SetMember(count.GetImplicitField(), true);
        Assert.Same(((AspectBinding.MemberBase)count.GetImplicitField()).field, ((NamedTypedNode)box.GetEvent(0).EventBody).Target);
        // A field's type of two dimensions is of the kind whose interface its adapter has (IMultiDimArrayType, not ISimpleArrayType).
        Assert.Equal(BranoMex.Prirara.Cirrus.TypeKind.MultiDimArray, Assert.IsAssignableFrom<IMultiDimArrayType>(host.WrapType(box).GetField("fGrid").Type).Kind);
        // So are a source class (ITypeDefinition) and an untyped parameter's type (IModifiedType), not TypeReference.
        Assert.Equal(new[] { BranoMex.Prirara.Cirrus.TypeKind.TypeDefinition, BranoMex.Prirara.Cirrus.TypeKind.TypeModifier },
            new[] { Assert.IsAssignableFrom<ITypeDefinition>(host.WrapType(box)).Kind, Assert.IsAssignableFrom<IModifiedType>(host.WrapType(box).GetMethods("Take")[0].GetParameter(0).Type).Kind });
        // A parameter an aspect adds as const (AddParameter with Const) reads back as Const, not In.
        Assert.Equal(BranoMex.Prirara.Cirrus.ParameterModifier.Const, ((IMethodDefinition)host.WrapType(box).GetMethods("Take")[0]).AddParameter("c", BranoMex.Prirara.Cirrus.ParameterModifier.Const, host.GetType("System.Int32")).Mode);
    }

    // A program of two units, as a project's files: the second uses the first's namespace, implements its
    // interface, makes its class and reads its property (a private field); Main reads its arguments.
    [Fact]
    public void AProgramOfTwoUnitsUsesTheOthersClassAndInterface()
    {
        FrontEnd.CompilerProject project = CompileBehindChecks(new[] { "namespace Demo.Shapes;\ninterface\ntype\n  IShape = public interface\n    method Area: Integer;\n  end;\n" +
            "  Counter = public class\n  private\n    fCount: Integer;\n  public\n    method Add(n: Integer);\n    property Count: Integer read fCount;\n  end;\n" +
            "implementation\nmethod Counter.Add(n: Integer);\nbegin\n  fCount := fCount + n;\nend;\nend.",
            "namespace Demo.App;\ninterface\nuses Demo.Shapes;\ntype\n  Square = public class(IShape)\n  public\n    Side: Integer;\n    method Area: Integer;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main(args: array of String);\n  end;\nimplementation\nmethod Square.Area: Integer;\nbegin\n  result := Side * Side;\nend;\n" +
            "class method Program.Main(args: array of String);\nvar c: Counter;\n    s: IShape;\n    q: Square;\nbegin\n  c := new Counter;\n  c.Add(args.Length);\n  q := new Square;\n  q.Side := 3;\n  s := q;\n" +
            "  System.Console.Write(s.Area.ToString + ' ' + c.Count.ToString + ' ' + args[1]);\nend;\nend." });
        Assert.Empty(Messages(project));
        Assert.Equal("9 2 b", Run(project, "CompileJobTests5", new[] { "a", "b" }));
    }

    /// <summary>Compile's steps, each begun right behind its key check.</summary>
    internal static FrontEnd.CompilerProject CompileBehindChecks(string source, params Assembly[] references)
    {
        return CompileBehindChecks(new[] { source }, references);
    }

    /// <summary>Several sources, added in order as ProjectCompiler adds a project's files (demo.pas, demo1.pas, ...).</summary>
    internal static FrontEnd.CompilerProject CompileBehindChecks(string[] sources, params Assembly[] references)
    {
        return CompileBehindChecks(new FrontEnd.CompilerProject(), sources, references);
    }

    /// <summary>As above, on a project already given its settings.</summary>
    internal static FrontEnd.CompilerProject CompileBehindChecks(FrontEnd.CompilerProject project, string[] sources, params Assembly[] references)
    {
        project.TraceEnabled = true; // as ProjectCompiler sets it: the unit's extension-method index
        project.Resolver = new FrontEnd.AssemblyImporter(project);
        project.TraceEnabled = true; // as ProjectCompiler sets them: extension methods are looked up, aspects
        project.Context = new CoreModel.ContextInfo(); // run in the context's domain
        project.AllowUnsafeCode = true; // as ProjectCompiler sets it
        project.Resolver.LoadAssembly(typeof(object).Assembly.Location, false, null);
        foreach (Assembly reference in references) project.Resolver.LoadAssembly(reference.Location, false, null);
        for (int i = 0; i < sources.Length; i++)
            Assert.True(project.AddSource(i == 0 ? "demo.pas" : "demo" + i + ".pas", sources[i]));
        project.ResolvePrimitiveTypes();
        if (project.RegisterSystemTypes())
        {
            project.RegisterPrimitiveAliases();
            project.RegisterOtherAliases();
            project.ValidateSources();
        }
        return project;
    }

    /// <summary>The project's messages as the build logs them.</summary>
    internal static List<string> Messages(FrontEnd.CompilerProject project)
    {
        var result = new List<string>();
        foreach (Compiler.CompilerMessage message in project.Messages)
            result.Add(Build.ProjectCompiler.FormatErrorForLog(message));
        return result;
    }

    /// <summary>Emits what Generate emits as an exe (referencing the given assemblies beside mscorlib), loads it and runs its entry point; what it printed.</summary>
    internal static string Run(FrontEnd.CompilerProject project, string name, params Assembly[] references)
    {
        return Run(project, name, null, references);
    }

    /// <summary>As Run, handing Main the given arguments (none: a Main without parameters).</summary>
    internal static string Run(FrontEnd.CompilerProject project, string name, string[] args, params Assembly[] references)
    {
        Assembly image = ModuleEmitterTests.Write(project, null, name, false, references);
        var output = new StringWriter();
        TextWriter console = System.Console.Out;
        System.Console.SetOut(output);
        try { image.EntryPoint.Invoke(null, args == null ? null : new object[] { args }); }
        finally { System.Console.SetOut(console); }
        return output.ToString().Replace(System.Environment.NewLine, "\n");
    }
}
