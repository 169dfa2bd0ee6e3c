using System.Collections.Generic;
using System.IO;
using System.Reflection;
using App.Codegen;
using BranoMex.Prirara.PERWAPI;
using Xunit;
using ڄ;

/// <summary>A project's source type handed to the back end by the module emitter's walk, written and run.</summary>
public class ModuleEmitterTests
{
    [Fact]
    public void ASourceClassWithTwoFunctionsIsWrittenAndRuns()
    {
        var project = new ᅂ.CompilerProject();
        var importer = new ᅂ.AssemblyImporter(project);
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

        var emitter = new ModuleEmitter(project, null);
        emitter.SelectGenerator("DotNet");
        emitter.Initialize();
        emitter.IsLibrary = true;
        var mscorlib = new BranoMex.Prirara.Output.DotNet.CompileReference();
        mscorlib.LoadAssemblyName(typeof(object).Assembly.GetName());
        emitter.SetCompilationParameter("References", new[] { mscorlib });
        emitter.SetCompilationParameter("DebugMDB", false);
        emitter.SetCompilationParameter("DebugPDB", false);
        emitter.OutputName = Path.Combine(Path.GetTempPath(), "ModuleEmitterTests.dll");
        Assert.True(emitter.Generator.Begin(emitter));
        Assert.True(emitter.EmitTypes(new List<TypeReference> { type }));
        // Generate's own strong-name check stands between here and the file; the image is written directly.
        var file = (PEFile)emitter.Generator.GetModule();
        var image = new MemoryStream();
        file.SetOutputStream(image);
        file.WritePEFile(false);
        emitter.Dispose();

        System.Type written = Assembly.Load(image.ToArray()).GetType("Sample.Numbers");
        Assert.True(written.IsPublic);
        Assert.NotNull(System.Activator.CreateInstance(written));
        Assert.True(written.IsDefined(typeof(System.ObsoleteAttribute), false));
        Assert.Equal(14, written.GetMethod("Twice").Invoke(null, new object[] { 7 }));
        Assert.Equal(12, written.GetMethod("Quad").Invoke(null, new object[] { -3 }));
        Assert.Equal(8, written.GetProperty("Eight").GetValue(null));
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
