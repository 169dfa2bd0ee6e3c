using Xunit;

/// <summary>Issue 27, item 5: new, over a framework class and over a class of the unit.</summary>
public class ConstructorCallTests
{
    [Fact]
    public void NewMakesFrameworkAndSourceObjects()
    {
        Assert.Equal("clicks, xy\n", Run(
            "namespace Demo;\ninterface\ntype\n  Counter = public class\n  public\n    fName: System.String;\n    constructor(aName: System.String);\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "constructor Counter(aName: System.String);\nbegin\n  fName := aName;\nend;\n" +
            "class method Program.Main;\nvar c: Counter;\n    e: System.Exception;\nbegin\n  c := new Counter('clicks');\n  e := new System.Exception('xy');\n" +
            "  System.Console.WriteLine(c.fName + ', ' + e.Message);\nend;\nend."));
    }

    [Fact]
    public void NewMakesAnObjectOfAClassThatDeclaresNoConstructor()
    {
        Assert.Equal("Demo.Box", Run("namespace Demo;\ninterface\ntype\n  Box = public class\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Main;\nbegin\n  System.Console.Write(new Box().ToString);\nend;\nend."));
    }

    /// <summary>The unit compiled and run as CompileJobTests do, without a message; what it printed.</summary>
    internal static string Run(string source, params System.Reflection.Assembly[] references)
    {
        ᅂ.CompilerProject project = CompileJobTests.CompileBehindChecks(source, references);
        Assert.Empty(CompileJobTests.Messages(project));
        return CompileJobTests.Run(project, "Run" + (uint)source.GetHashCode());
    }
}
