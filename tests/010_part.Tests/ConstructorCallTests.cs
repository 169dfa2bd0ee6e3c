using System.Collections.Generic;
using System.IO;
using Xunit;
using ڄ;

/// <summary>Issue 27, item 5: new, over a framework class and over a class of the unit.</summary>
public class ConstructorCallTests
{
    [Fact]
    public void NewMakesFrameworkAndSourceObjects()
    {
        Assert.Equal("clicks, xy" + System.Environment.NewLine, Run(
            "namespace Demo;\ninterface\ntype\n  Counter = public class\n  public\n    fName: System.String;\n    constructor(aName: System.String);\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "constructor Counter(aName: System.String);\nbegin\n  fName := aName;\nend;\n" +
            "class method Program.Main;\nvar c: Counter;\n    e: System.Exception;\nbegin\n  c := new Counter('clicks');\n  e := new System.Exception('xy');\n" +
            "  System.Console.WriteLine(c.fName + ', ' + e.Message);\nend;\nend.", "Counter"));
    }

    /// <summary>
    /// The unit compiled as ModuleEmitterTests.Compile does, its Program and the other named types
    /// written, and what Program.Main prints.
    /// </summary>
    internal static string Run(string source, params string[] others)
    {
        ᅂ.CompilerProject project = ModuleEmitterTests.Compile(source);
        Assert.Empty(project.Messages);
        var types = new List<TypeReference> { project.FindTypeByName("DEMO.PROGRAM") };
        foreach (string name in others) types.Add(project.FindTypeByName("DEMO." + name.ToUpperInvariant()));
        System.Type program = ModuleEmitterTests.Write(project, types, "Run" + (uint)source.GetHashCode()).GetType("Demo.Program");
        var output = new StringWriter();
        TextWriter console = System.Console.Out;
        System.Console.SetOut(output);
        try { program.GetMethod("Main").Invoke(null, null); }
        finally { System.Console.SetOut(console); }
        return output.ToString();
    }
}
