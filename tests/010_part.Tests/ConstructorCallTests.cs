using Xunit;

/// <summary>new, over a framework class and over a class of the unit.</summary>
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
        Assert.Equal("Demo.Box+Lid", Run("namespace Demo;\ninterface\ntype\n  Box = public class\n  end;\n  Lid nested in Box = public class\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Main;\nbegin\n  System.Console.Write(new Box.Lid().ToString);\nend;\nend."));
        // not of an abstract one: it is made only as a descendant's part
        Assert.Equal(new[] { "demo.pas(13) : msgStringError : (PE44) ecCannotCreateAbstractClass Demo.Box" }, CompileJobTests.Messages(CompileJobTests.CompileBehindChecks("namespace Demo;\ninterface\ntype\n  Box = public abstract class\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nclass method Program.Main;\nbegin\n  System.Console.Write(new Box().ToString);\nend;\nend.")));
        // a nested class's fields and parameters have their declared types (Integer, String) when the bodies read them
        Assert.Equal("A12", Run("namespace Demo;\ninterface\ntype\n  Box = public class\n  end;\n  Lid nested in Box = public class\n  public\n    Value: Integer;\n    Name: String;\n    method Show(n: Integer): String;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nmethod Box.Lid.Show(n: Integer): String;\nbegin\n  result := Name.ToUpper + Value.ToString + n.ToString;\nend;\n" +
            "class method Program.Main;\nvar l: Box.Lid := new Box.Lid;\nbegin\n  l.Value := 1;\n  l.Name := 'a';\n  System.Console.Write(l.Show(l.Value.CompareTo(0) + 1));\nend;\nend."));
        // its constructor (and a declared one) begins with the fields' initializers
        Assert.Equal("box/lid", Run("namespace Demo;\ninterface\ntype\n  Box = public class\n  public\n    fName: String := 'box';\n  end;\n  Lid = public class\n  public\n    fName: String := 'lid';\n    constructor;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nconstructor Lid;\nbegin\nend;\nclass method Program.Main;\nbegin\n  System.Console.Write(new Box().fName + '/' + new Lid().fName);\nend;\nend."));
        // a generic new (its arguments named as the body's are, a generic class's own among them)
        Assert.Equal("1/0", Run("namespace Demo;\ninterface\ntype\n  Box = public class\n  public\n    fItems: System.Collections.Generic.List<String> := new System.Collections.Generic.List<String>;\n  end;\n" +
            "  Bag<T> = public class\n  public\n    fItems: System.Collections.Generic.List<T> := new System.Collections.Generic.List<T>;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nclass method Program.Main;\nvar b: Box;\nbegin\n  b := new Box;\n  b.fItems.Add('x');\n" +
            "  System.Console.Write(b.fItems.Count.ToString + '/' + new Bag<Int32>().fItems.Count.ToString);\nend;\nend."));
        // a class field's initializer runs in the class constructor (an implicit one, or the one written, once; new takes the implicit instance one)
        Assert.Equal("Demo.Lid 5/7 1", Run("namespace Demo;\ninterface\ntype\n  Box = public class\n  public\n    class var Count: Integer := 5;\n  end;\n" +
            "  Lid = public class\n  public\n    class var Count: Integer := 6;\n    class var Names: System.Collections.Generic.List<String> := new System.Collections.Generic.List<String>;\n    class constructor;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nclass constructor Lid;\nbegin\n  Count := Count + 1;\n  Names.Add('x');\nend;\n" +
            "class method Program.Main;\nbegin\n  System.Console.Write(new Lid().ToString + ' ' + Box.Count.ToString + '/' + Lid.Count.ToString + ' ' + Lid.Names.Count.ToString);\nend;\nend."));
    }

    // inherited constructor(...) and inherited M run the parent's, on self (not self's own again, nor a new object).
    [Fact]
    public void InheritedCallsTheParentsConstructorAndMethod()
    {
        Assert.Equal("rex 4 a<woof>", Run("namespace Demo;\ninterface\ntype\n  Animal = public class\n  public\n    fName: System.String;\n    fLegs: System.Int32;\n" +
            "    constructor(aName: System.String; aLegs: System.Int32);\n    method Sound: System.String; virtual;\n  end;\n" +
            "  Dog = public class(Animal)\n  public\n    constructor(aName: System.String);\n    method Sound: System.String; override;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "constructor Animal(aName: System.String; aLegs: System.Int32);\nbegin\n  fName := aName;\n  fLegs := aLegs;\nend;\n" +
            "method Animal.Sound: System.String;\nbegin\n  result := 'woof';\nend;\n" +
            "constructor Dog(aName: System.String);\nbegin\n  inherited constructor(aName, 4);\nend;\n" +
            "method Dog.Sound: System.String;\nbegin\n  result := 'a<' + inherited Sound + '>';\nend;\n" +
            "class method Program.Main;\nvar a: Animal;\nbegin\n  a := new Dog('rex');\n  System.Console.Write(a.fName + ' ' + a.fLegs.ToString + ' ' + a.Sound);\nend;\nend."));
        // so does an imported parent's (StringWriter's), whose members name types not yet registered (Char[], ...)
        Assert.Equal("A", Run("namespace Demo;\ninterface\ntype\n  Writer = public class(System.IO.StringWriter)\n  public\n    method Write(c: Char); override;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nmethod Writer.Write(c: Char);\nbegin\n  inherited Write(Char.ToUpper(c));\nend;\n" +
            "class method Program.Main;\nvar w: Writer := new Writer;\nbegin\n  w.Write('a');\n  System.Console.Write(w.ToString);\nend;\nend."));
        // a reintroduced method hides the parent's on purpose: no warning, and the parent's runs through a Base
        Assert.Equal("lb", Run("namespace Demo;\ninterface\ntype\n  Base = public class\n  public\n    method Foo: String; virtual;\n  end;\n  Leaf = public class(Base)\n  public\n    method Foo: String; reintroduce;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nmethod Base.Foo: String;\nbegin\n  result := 'b';\nend;\nmethod Leaf.Foo: String;\nbegin\n  result := 'l';\nend;\n" +
            "class method Program.Main;\nvar l: Leaf := new Leaf;\n    b: Base := l;\nbegin\n  System.Console.Write(l.Foo + b.Foo);\nend;\nend."));
        // an empty method's body is empty: it runs (a function gives its result type's default), and so does an override's inherited call of it
        Assert.Equal("0 5", Run("namespace Demo;\ninterface\ntype\n  Base = public class\n  public\n    method Hook; virtual; empty;\n    method Val: Int32; virtual; empty;\n  end;\n" +
            "  Leaf = public class(Base)\n  public\n    method Val: Int32; override;\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "method Leaf.Val: Int32;\nbegin\n  result := inherited Val + 5;\nend;\nclass method Program.Main;\nvar b: Base := new Base;\nbegin\n  b.Hook;\n" +
            "  System.Console.Write(b.Val.ToString + ' ' + new Leaf().Val.ToString);\nend;\nend."));
        // so does a nested routine's and a routine's of the implementation section (empty is a soft keyword)
        Assert.Equal("ok True", Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nmethod Glob; empty;\n" +
            "class method Program.Main;\n  method Inner; empty;\n  method Val: String; empty;\nbegin\n  Inner;\n  Glob;\n  System.Console.Write('ok ' + (Val = nil).ToString);\nend;\nend."));
        // inherited of an abstract method has nothing to run: refused (not left to fail as bad IL)
        Assert.Equal(new[] { "demo.pas(15) : msgStringError : (PE165) ecCannotCallAbstractMethod" }, CompileJobTests.Messages(CompileJobTests.CompileBehindChecks("namespace Demo;\ninterface\ntype\n  Base = public abstract class\n  public\n" +
            "    method Foo: String; virtual; abstract;\n  end;\n  Leaf = public class(Base)\n  public\n    method Foo: String; override;\n  end;\nimplementation\nmethod Leaf.Foo: String;\nbegin\n  result := inherited Foo;\nend;\nend.")));
        // a constructor that writes no inherited call runs the parent's (here the one without parameters) first
        Assert.Equal("base1", Run("namespace Demo;\ninterface\ntype\n  Base = public class\n  public\n    fTag: System.String;\n    constructor;\n  end;\n" +
            "  Leaf = public class(Base)\n  public\n    constructor(n: System.Int32);\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "constructor Base;\nbegin\n  fTag := 'base';\nend;\nconstructor Leaf(n: System.Int32);\nbegin\n  fTag := fTag + n.ToString;\nend;\n" +
            "class method Program.Main;\nbegin\n  System.Console.Write(new Leaf(1).fTag);\nend;\nend."));
        // a finalizer (finalizer is a soft keyword) implemented in the implementation section runs once the object is collected: its body, then the parent's finalizer
        Assert.Equal("[leaf][base] done", Run("namespace Demo;\ninterface\ntype\n  Base = public class\n  public\n    finalizer;\n  end;\n  Leaf = public class(Base)\n  public\n    finalizer;\n  end;\n" +
            "  Program = public class\n  public\n    class method Make;\n    class method Main;\n  end;\nimplementation\nfinalizer Base;\nbegin\n  System.Console.Write('[base]');\nend;\n" +
            "finalizer Leaf;\nbegin\n  System.Console.Write('[leaf]');\nend;\nclass method Program.Make;\nbegin\n  new Leaf;\nend;\n" +
            "class method Program.Main;\nbegin\n  Make;\n  System.GC.Collect;\n  System.GC.WaitForPendingFinalizers;\n  System.GC.Collect;\n  System.GC.WaitForPendingFinalizers;\n  System.Console.Write(' done');\nend;\nend."));
    }

    /// <summary>The unit compiled and run as CompileJobTests do, without a message; what it printed.</summary>
    internal static string Run(string source, params System.Reflection.Assembly[] references)
    {
        FrontEnd.CompilerProject project = CompileJobTests.CompileBehindChecks(source, references);
        Assert.Empty(CompileJobTests.Messages(project));
        return CompileJobTests.Run(project, "Run" + (uint)source.GetHashCode(), references);
    }
}
