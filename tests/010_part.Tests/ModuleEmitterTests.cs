using System.Collections.Generic;
using System.IO;
using System.Reflection;
using App.Codegen;
using BranoMex.Prirara.PERWAPI;
using Xunit;
using CoreModel;

/// <summary>A project's source type handed to the back end by the module emitter's walk, written and run.</summary>
public class ModuleEmitterTests
{
    [Fact]
    public void ASourceClassWithTwoFunctionsIsWrittenAndRuns()
    {
        var project = new FrontEnd.CompilerProject();
        var importer = new FrontEnd.AssemblyImporter(project);
        project.Resolver = importer;
        importer.LoadAssembly(typeof(object).Assembly.Location, false, null);
        TypeReference int32 = importer.ResolveType("SYSTEM.INT32");

        // type Numbers = public class
        //   class method Twice(n: Integer): Integer; begin Result := n + n end;
        //   class method Quad(n: Integer): Integer; begin Result := Math.Abs(Twice(Twice(n))) end;
        var type = new ClassSymbol(null, project);
        type.SetNames("Sample.Numbers", "SAMPLE.NUMBERS");
        type.ParentType = importer.ResolveType("SYSTEM.OBJECT");
        type.IsPublic = true;
        // [Obsolete] on the class
        var obsoleteConstructors = new MethodList();
        importer.ResolveType("SYSTEM.OBSOLETEATTRIBUTE").GetConstructors(TypeFindMethodsMask.All, obsoleteConstructors);
        for (int i = 0; i < obsoleteConstructors.Count; i++)
            if (obsoleteConstructors.GetItem(i).ParameterCount == 0) type.CustomAttributes.Add().Constructor = obsoleteConstructors.GetItem(i);
        MethodDefinition twice = AddFunction(type, "Twice", int32);
        ((BlockNode2)twice.Body).Add(new AssignNode(twice.Body, new DefaultValueNode(), new BinaryNode(new ArgumentLoad(0), new ArgumentLoad(0), int32, OperatorKind.Add)));
        MethodDefinition quad = AddFunction(type, "Quad", int32);
        var abs = new MethodList();
        importer.ResolveType("SYSTEM.MATH").GetStaticMethods(TypeFindMethodsMask.All, "ABS", abs);
        MethodSymbol absInt32 = null;
        for (int i = 0; i < abs.Count; i++)
            if (abs.GetItem(i).GetParameter(0).Type == int32) absInt32 = abs.GetItem(i);
        ((BlockNode2)quad.Body).Add(new AssignNode(quad.Body, new DefaultValueNode(), Call(absInt32, Call(twice, Call(twice, new ArgumentLoad(0))))));

        //   class property Eight: Integer read Quad(2);   (its read method get_Eight)
        MethodDefinition getEight = AddFunction(type, "get_Eight", int32);
        getEight.Parameters.Clear();
        ((BlockNode2)getEight.Body).Add(new AssignNode(getEight.Body, new DefaultValueNode(), Call(quad, new CodeModel.ConstantInitializer(int32, 2))));
        Prirara.Compiler.PropertyDefinition eight = type.CreateProperty();
        eight.SetName("Eight", "EIGHT");
        eight.IsStatic = true;
        eight.Parameters.ResultType = int32;
        eight.ContainingType = getEight;

        //   const Limit = 100;
        var limit = new ConstantSymbol();
        limit.SetName("Limit", "LIMIT");
        limit.FieldType = int32;
        limit.Visibility = MemberVisibility.Public;
        limit.Value = new CodeModel.ConstantInitializer(int32, 100).Value;
        type.AddField(limit);

        System.Type written = Write(project, new List<TypeReference> { type }).GetType("Sample.Numbers");
        Assert.True(written.IsPublic);
        Assert.NotNull(System.Activator.CreateInstance(written));
        Assert.True(written.IsDefined(typeof(System.ObsoleteAttribute), false));
        Assert.Equal(14, written.GetMethod("Twice").Invoke(null, new object[] { 7 }));
        Assert.Equal(12, written.GetMethod("Quad").Invoke(null, new object[] { -3 }));
        Assert.Equal(8, written.GetProperty("Eight").GetValue(null));
        Assert.Equal(100, written.GetField("Limit").GetRawConstantValue());
    }

    [Fact]
    public void ARecordAndADelegateAreWrittenSoTheRuntimeLoadsThem()
    {
        var project = new FrontEnd.CompilerProject();
        var importer = new FrontEnd.AssemblyImporter(project);
        project.Resolver = importer;
        importer.LoadAssembly(typeof(object).Assembly.Location, false, null);
        TypeReference int32 = importer.ResolveType("SYSTEM.INT32");

        // type Point = record X: Integer; end;
        var point = new ClassSymbol(null, project);
        point.SetNames("Sample.Point", "SAMPLE.POINT");
        point.IsPublic = true;
        point.IsValueType = true;
        FieldSymbol x = point.CreateField();
        x.SetName("X", "X");
        x.FieldType = int32;
        x.Visibility = MemberVisibility.Public;

        // type IntFunction = delegate(n: Integer): Integer;   (as TypeSynthesizer makes one: bodies empty)
        var function = new ClassSymbol(null, project);
        function.SetNames("Sample.IntFunction", "SAMPLE.INTFUNCTION");
        function.IsPublic = true;
        function.IsDelegate = true;
        function.IsSealed = true;
        function.ParentType = importer.ResolveType("SYSTEM.MULTICASTDELEGATE");
        MethodDefinition constructor = function.CreateMethod();
        constructor.SetName(".ctor", ".CTOR");
        constructor.Kind = MethodKind2.Constructor;
        constructor.Visibility = AccessLevel.Public;
        constructor.Parameters.AddItem("object", "OBJECT", importer.ResolveType("SYSTEM.OBJECT"), ParameterMode.Positional);
        constructor.Parameters.AddItem("method", "METHOD", importer.ResolveType("SYSTEM.INTPTR"), ParameterMode.Positional);
        constructor.Body = new BlockNode2(null);
        MethodDefinition invoke = function.CreateMethod();
        invoke.SetName("Invoke", "INVOKE");
        invoke.Flags = MethodFlags.Virtual;
        invoke.Visibility = AccessLevel.Public;
        invoke.Parameters.AddItem("n", "N", int32, ParameterMode.Positional);
        invoke.Parameters.ResultType = int32;
        invoke.Body = new BlockNode2(null);

        Assembly written = Write(project, new List<TypeReference> { point, function });
        System.Type pointType = written.GetType("Sample.Point");
        Assert.True(pointType.IsValueType && pointType.IsSealed);
        Assert.Equal(0, pointType.GetField("X").GetValue(System.Activator.CreateInstance(pointType)));
        System.Type functionType = written.GetType("Sample.IntFunction");
        System.Func<int, int> negate = n => -n;
        System.Delegate wrapped = System.Delegate.CreateDelegate(functionType, negate.Target, negate.Method);
        Assert.Equal(-5, wrapped.DynamicInvoke(5));
    }

    [Fact]
    public void AParsedClassPropertyOverAFieldGetsWorkingAccessors()
    {
        // The property's read and write methods are built by MemberBuilder when the type's bodies are validated.
        FrontEnd.CompilerProject project = Compile(
            "namespace Demo;\ninterface\ntype\n  Box = public class\n  private\n    class var fValue: System.Int32;\n" +
            "  public\n    class property Value: System.Int32 read fValue write fValue;\n  end;\nimplementation\nend.");
        Assert.Empty(project.Messages);

        System.Type box = Write(project, new List<TypeReference> { project.FindTypeByName("DEMO.BOX") }).GetType("Demo.Box");
        PropertyInfo value = box.GetProperty("Value");
        value.SetValue(null, 5);
        Assert.Equal(5, value.GetValue(null));
    }

    [Fact]
    public void AParsedFunctionsLocalStartsWithItsInitialValue()
    {
        FrontEnd.CompilerProject project = Compile(
            "namespace Demo;\ninterface\ntype\n  Calc = public class\n  public\n    class method Run: System.Int32;\n  end;\n" +
            "implementation\nclass method Calc.Run: System.Int32;\nvar x: System.Int32 := 20;\nbegin\n  result := x + 1;\nend;\nend.");
        // var x: Integer := 20 — the initial value is assigned first in the body (MemberBuilder).
        System.Type calc = Write(project, new List<TypeReference> { project.FindTypeByName("DEMO.CALC") }).GetType("Demo.Calc");
        Assert.Equal(21, calc.GetMethod("Run").Invoke(null, null));
    }

    /// <summary>
    /// One unit parsed and resolved as UnitCompileTests does (behind the key checks, which stay in
    /// force).
    /// </summary>
    internal static FrontEnd.CompilerProject Compile(string source)
    {
        FrontEnd.CompilerProject project = Parse(source);
        Assert.True(project.ResolveMemberSignatures());
        return project;
    }

    /// <summary>
    /// One unit over mscorlib and the given assemblies, parsed with its types resolved and its member
    /// list read (the member signatures not yet bound).
    /// </summary>
    internal static FrontEnd.CompilerProject Parse(string source, params Assembly[] references)
    {
        FrontEnd.CompilerProject project = new FrontEnd.CompilerProject();
        project.Resolver = new FrontEnd.AssemblyImporter(project);
        project.Resolver.LoadAssembly(typeof(object).Assembly.Location, false, null);
        foreach (Assembly reference in references)
            project.Resolver.LoadAssembly(reference.Location, false, null);
        Assert.True(project.AddSource("demo.pas", source));
        Session unit = project.SourceFiles[0];
        project.ResolvePrimitiveTypes();
        Assert.True(project.RegisterSystemTypes()); // InitializeSystemTypes behind its check; parses the unit's interface
        unit.IsInterfaceSection = false;
        Assert.True(project.ResolveTypes());
        Assert.True(FrontEnd.ParseHelpers.TryParseMemberList(unit.RootScope));
        return project;
    }

    /// <summary>The types handed to the back end by the walk, written as an image and loaded; null after the back end's errors.</summary>
    internal static Assembly Write(FrontEnd.CompilerProject project, List<TypeReference> types, string name = "ModuleEmitterTests", bool library = true, params Assembly[] more)
    {
        var emitter = new ModuleEmitter(project, null);
        emitter.SelectGenerator("DotNet");
        emitter.Initialize();
        emitter.IsLibrary = library;
        var mscorlib = new BranoMex.Prirara.Output.DotNet.CompileReference();
        mscorlib.LoadAssemblyName(typeof(object).Assembly.GetName());
        var references = new List<BranoMex.Prirara.Output.DotNet.CompileReference> { mscorlib };
        foreach (Assembly assembly in more) { references.Add(new BranoMex.Prirara.Output.DotNet.CompileReference()); references[references.Count - 1].LoadAssemblyName(assembly.GetName()); }
        emitter.SetCompilationParameter("References", references.ToArray());
        emitter.SetCompilationParameter("DebugMDB", false);
        emitter.SetCompilationParameter("DebugPDB", false);
        emitter.OutputName = Path.Combine(Path.GetTempPath(), name + ".dll");
        Assert.True(emitter.Generator.Begin(emitter));
        if (!(types == null ? emitter.EmitProjectTypes() : emitter.EmitTypes(types))) // null: what Generate emits
            return null; // the back end reported errors (project.Messages)
        // Generate's own strong-name check stands between here and the file; the image is written directly.
        var file = (PEFile)emitter.Generator.GetModule();
        var image = new MemoryStream();
        file.SetOutputStream(image);
        file.WritePEFile(false);
        emitter.Dispose();
        return Assembly.Load(image.ToArray());
    }

    private static MethodDefinition AddFunction(ClassSymbol type, string name, TypeReference int32)
    {
        MethodDefinition method = type.CreateMethod();
        method.SetName(name, name.ToUpperInvariant());
        method.IsStatic = true;
        method.Visibility = AccessLevel.Public;
        method.Parameters.AddItem("n", "N", int32, ParameterMode.Positional);
        method.Parameters.ResultType = int32;
        method.Body = new BlockNode2(null);
        return method;
    }

    private static CallNode Call(MethodSymbol method, ExpressionNode argument)
    {
        var call = new CallNode();
        call.Method = method;
        call.CallKind = CallKind.Direct;
        call.Type = method.Result.Type;
        call.Arguments.Add().Value = argument;
        return call;
    }
}
