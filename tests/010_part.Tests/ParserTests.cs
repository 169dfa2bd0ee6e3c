using System.Collections.Generic;
using Xunit;
using CoreModel;
using FrontEnd;

/// <summary>A unit read by the parsers: its interface section (types and their members), then the bodies of its implementation section.</summary>
public class ParserTests
{
    [Fact]
    public void AUnitsDeclarationsAndImplementationsParseOntoItsClasses()
    {
        var project = new CompilerProject();
        // As the build sets it: the unit's member list is indexed for the lookups.
        project.TraceEnabled = true;
        project.Resolver = new AssemblyImporter(project);
        project.Resolver.LoadAssembly(typeof(object).Assembly.Location, false, null);
        var messages = new List<string>();
        project.MessageReceived += message => messages.Add(message.MessageToString());
        const string source =
            "namespace Demo;\n" +
            "interface\n" +
            "type\n" +
            "  Shape = public class\n" +
            "  private\n" +
            "    fName: String;\n" +
            // After a field, a soft keyword of the body (event, assembly) starts a member or a section.
            "    event Renamed: System.EventHandler;\n" +
            "  assembly\n" +
            "    fTag: String;\n" +
            "  public\n" +
            "    constructor;\n" +
            "    method Draw; virtual;\n" +
            "    method Paint;\n" +
            "    method Scale(factor: System.Object): System.Double;\n" +
            "    property Name: String read fName write fName;\n" +
            "  end;\n" +
            "  Handler = public delegate(sender: Object);\n" +
            "  Box<T> = public class\n" +
            "    where T is class;\n" +
            "  public\n" +
            "    Value: T;\n" +
            "    property First: T read Value;\n" +
            "  end;\n" +
            "implementation\n" +
            "constructor Shape;\n" +
            "begin\n" +
            "end;\n" +
            "method Shape.Draw;\n" +
            "var\n" +
            "  f: System.Object;\n" +
            "begin\n" +
            // A call binds to a method whose parameter types were forward references when its
            // declaration was read.
            "  Scale(f);\n" +
            "  self.Paint;\n" +
            "  Paint;\n" +
            "  try\n" +
            "    Paint;\n" +
            "  except\n" +
            "    on E: System.Exception do\n" +
            "      Paint;\n" +
            "  end;\n" +
            "  exit;\n" +
            "end;\n" +
            "method Shape.Paint;\n" +
            "begin\n" +
            "end;\n" +
            // The declaration's types were forward references when it was read; the
            // implementation's are resolved, and the two still match.
            "method Shape.Scale(factor: System.Object): System.Double;\n" +
            "begin\n" +
            "end;\n" +
            "end.\n";

        Assert.True(project.AddSource("demo.pas", source));
        Session unit = project.FindSourceFile("demo.pas");
        Assert.True(ParseHelpers.TryParseCompilationUnit(unit.RootScope));
        // As the project's validation does before it reads the implementations.
        unit.IsInterfaceSection = false;
        Assert.True(ParseHelpers.TryParseMemberList(unit.RootScope));

        Assert.Empty(messages);
        var shape = (ClassSymbol)project.FindTypeByName("DEMO.SHAPE");
        var draw = new MethodList();
        shape.GetMethods(TypeFindMethodsMask.All, "DRAW", draw);
        Assert.Equal(1, draw.Count);
        // The calls (to Scale, on self and on the implied self), the try with its handler and the
        // exit are the statements of Draw's body.
        var body = (BlockNode2)((MethodDefinition)draw.GetItem(0)).Body;
        Assert.Equal(5, body.Count);
        Assert.True(shape.HasEvent(TypeFindMethodsMask.All, "RENAMED"));
        Assert.Equal(MemberVisibility.Assembly, shape.GetVar(TypeFindMethodsMask.All, "FTAG").Visibility);
        Assert.True(project.FindTypeByName("DEMO.HANDLER").IsDelegate);
        // A generic type gets the parameters its name declares, with their constraints.
        TypeReference box = project.FindTypeByName("DEMO.BOX`1");
        Assert.Equal(1, box.GenericParameterCount);
        Assert.True(box.GetGenericParameter(0).IsReference);
    }
}
