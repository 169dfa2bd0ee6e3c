using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;
using CoreModel;

/// <summary>
/// A source unit compiled behind the key checks (InitializeSystemTypes' and Generate's stay in
/// force): parsed, resolved, bound, handed to the back end, written and run.
/// </summary>
public class UnitCompileTests
{
    [Fact]
    public void AHelloUnitIsCompiledAndItsMainPrintsHello()
    {
        // ModuleEmitterTests.Compile runs InitializeSystemTypes behind its check and what ValidateProject
        // runs on each unit: its interface, then (out of the interface) the types, the implementation's
        // bodies and the member signatures.
        FrontEnd.CompilerProject project = ModuleEmitterTests.Compile("namespace Hello;\ninterface\ntype\n  ConsoleApp = public class\n  public\n    class method Twice(n: System.Int32): System.Int32;\n    class method Main;\n  end;\n" +
            "implementation\nclass method ConsoleApp.Twice(n: System.Int32): System.Int32;\nbegin\n  result := n + n;\nend;\n" +
            "class method ConsoleApp.Main;\nbegin\n  if Twice(21) > 40 then\n    System.Console.WriteLine('Hel' + System.String.Empty + 'lo')\n  else\n    System.Console.WriteLine('small');\nend;\nend.");
        Assert.Empty(project.Messages);
        ClassSymbol app = (ClassSymbol)project.FindTypeByName("HELLO.CONSOLEAPP");

        System.Type written = ModuleEmitterTests.Write(project, new List<TypeReference> { app }, "UnitCompileTests").GetType("Hello.ConsoleApp");
        Assert.Equal(42, written.GetMethod("Twice").Invoke(null, new object[] { 21 }));
        MethodInfo main = written.GetMethod("Main");
        var output = new StringWriter();
        TextWriter console = System.Console.Out;
        System.Console.SetOut(output);
        try { main.Invoke(null, null); }
        finally { System.Console.SetOut(console); }
        Assert.Equal("Hello" + System.Environment.NewLine, output.ToString());
    }
}
