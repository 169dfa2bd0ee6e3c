using Xunit;

/// <summary>A method declared iterator (its yields bind in its enumerator's MoveNext) and one declared async (run on the thread pool).</summary>
public class IteratorCompileTests
{
    private const string Head = "namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Main;\n";

    [Fact]
    public void AnIteratorsBodyGoesIntoItsEnumeratorsMoveNextWhichRunsAndYieldOutsideOneIsReported()
    {
        FrontEnd.CompilerProject project = CompileJobTests.CompileBehindChecks(Head + "    class method Squares(n: Int32): sequence of Int32; iterator;\n  end;\nimplementation\n" +
            "class method Program.Squares(n: Int32): sequence of Int32;\nvar i: Int32;\nbegin\n  for i := 1 to n do\n    yield i * i;\nend;\n" +
            "class method Program.Main;\nbegin\nend;\nend.");
        Assert.Empty(CompileJobTests.Messages(project));
        var program = (CoreModel.ClassSymbol)project.FindTypeByName("DEMO.PROGRAM");
        CoreModel.MethodDefinition squares = null;
        for (int i = 0; i < program.MethodCount; i++)
            if (program.GetMethod(i).Name == "Squares") squares = program.GetMethod(i);
        CoreModel.MethodDefinition moveNext = squares.IteratorBody;
        Assert.Equal("MoveNext", moveNext.Name);
        Assert.Contains(moveNext.DeclaringType, program.NestedTypes);
        Assert.Same(squares, moveNext.Iterator.Owner);
        Assert.Single(moveNext.Iterator.YieldStatements);
        // for each (its variable x found in its body) runs MoveNext, which resumes after the yield it stopped at (a loop's counter and bound kept in fields).
        Assert.Equal("1 4 9 16 ; 10 20 ; ", ConstructorCallTests.Run(Head + "    class method Squares(n: Int32): sequence of Int32; iterator;\n" +
            "    class method Two: sequence of Int32; iterator;\n  end;\nimplementation\n" +
            "class method Program.Squares(n: Int32): sequence of Int32;\nvar i: Int32;\nbegin\n  for i := 1 to n do\n    yield i * i;\nend;\n" +
            "class method Program.Two: sequence of Int32;\nbegin\n  yield 10;\n  yield 20;\nend;\n" +
            "class method Program.Main;\nbegin\n  for each x in Squares(4) do\n    System.Console.Write(x.ToString + ' ');\n" +
            "  System.Console.Write('; ');\n  for each x in Two do\n    System.Console.Write(x.ToString + ' ');\n  System.Console.Write('; ');\nend;\nend."));
        // A generic iterator method (its enumerator class takes T after another iterator's) and an iterator of a generic class (its enumerator takes the class's K and T, in their places).
        Assert.Equal("1 2 ; a a ", ConstructorCallTests.Run(Head + "    class method Two: sequence of Int32; iterator;\n" +
            "    class method Gen<T>(a: array of T): sequence of T; iterator;\n  end;\n  Bag<K, T> = public class\n  public\n    Item: T;\n    method Items: sequence of T; iterator;\n  end;\nimplementation\n" +
            "class method Program.Two: sequence of Int32;\nbegin\n  yield 10;\nend;\n" +
            "class method Program.Gen<T>(a: array of T): sequence of T;\nbegin\n  for each x in a do\n    yield x;\nend;\n" +
            "method Bag<K, T>.Items: sequence of T;\nbegin\n  yield Item;\n  yield Item;\nend;\n" +
            "class method Program.Main;\nvar b: Bag<Int32, String>;\nbegin\n  for each x in Gen<Int32>([1, 2]) do\n    System.Console.Write(x.ToString + ' ');\n  System.Console.Write('; ');\n" +
            "  b := new Bag<Int32, String>;\n  b.Item := 'a';\n  for each x in b.Items do\n    System.Console.Write(x + ' ');\nend;\nend."));
        // Each of four iterators declared one after another is rewritten (the declaration that moves into its enumerator leaves the next one at its place).
        Assert.Equal("1234", ConstructorCallTests.Run(Head + "    class method A1: sequence of Int32; iterator;\n    class method A2: sequence of Int32; iterator;\n" +
            "    class method A3: sequence of Int32; iterator;\n    class method A4: sequence of Int32; iterator;\n  end;\nimplementation\n" +
            "class method Program.A1: sequence of Int32;\nbegin\n  yield 1;\nend;\nclass method Program.A2: sequence of Int32;\nbegin\n  yield 2;\nend;\n" +
            "class method Program.A3: sequence of Int32;\nbegin\n  yield 3;\nend;\nclass method Program.A4: sequence of Int32;\nbegin\n  yield 4;\nend;\n" +
            "class method Program.Main;\nbegin\n  for each x in A1 do\n    System.Console.Write(x);\n  for each x in A2 do\n    System.Console.Write(x);\n" +
            "  for each x in A3 do\n    System.Console.Write(x);\n  for each x in A4 do\n    System.Console.Write(x);\nend;\nend."));
        Assert.Contains("demo.pas(11) : msgStringError : (PE197) ecYieldOnlyWorksInIteratorMethod", CompileJobTests.Messages(CompileJobTests.CompileBehindChecks(Head +
            "  end;\nimplementation\nclass method Program.Main;\nbegin\n  yield 1;\nend;\nend.")));
    }

    [Fact]
    public void AnIteratorStaysEndedAndTheTemporariesOfItsStatementsOutliveAYield()
    {
        // The end leaves @State -1: MoveNext again returns false without running the body again.
        // A for each's enumerator and variable, a with's value and a block's var are fields of the enumerator, as its locals are.
        Assert.Equal("start . . end False; ab ab! cd cd! 5 10 12 13 ", ConstructorCallTests.Run(Head + "    class method Two: sequence of Int32; iterator;\n" +
            "    class method Items(n: Int32): sequence of String; iterator;\n  end;\nimplementation\n" +
            "class method Program.Two: sequence of Int32;\nbegin\n  System.Console.Write('start ');\n  yield 10;\n  yield 20;\n  System.Console.Write('end ');\nend;\n" +
            "class method Program.Items(n: Int32): sequence of String;\nvar l: System.Collections.ArrayList;\nbegin\n  l := new System.Collections.ArrayList;\n" +
            "  l.Add('ab');\n  l.Add('cd');\n  for each s: String in l do begin\n    yield s;\n    yield s + '!';\n  end;\n" +
            "  with w := n + 1 do begin\n    yield w.ToString;\n    yield (w * 2).ToString;\n  end;\n" +
            "  begin\n    var k := n * 3;\n    yield k.ToString;\n    yield (k + 1).ToString;\n  end;\nend;\n" +
            "class method Program.Main;\nvar e: System.Collections.IEnumerator;\nbegin\n  e := Two.GetEnumerator;\n" +
            "  while e.MoveNext do\n    System.Console.Write('. ');\n  System.Console.Write(e.MoveNext);\n  System.Console.Write('; ');\n" +
            "  for each x in Items(4) do\n    System.Console.Write(x + ' ');\nend;\nend."));
    }

    // A yield inside try ... finally resumes there (MoveNext jumps to the try block's start, which goes on to the yield), and the finally part runs once, when the body ends;
    // yield of a whole sequence is a for each whose enumerator is disposed in a finally part.
    [Fact]
    public void AYieldInsideTryResumesThereAndItsFinallyRunsWhenTheBodyEnds()
    {
        Assert.Equal("1 2 f; 1 2 f; 3 ", ConstructorCallTests.Run(Head + "    class method Two: sequence of Int32; iterator;\n" +
            "    class method All: sequence of Int32; iterator;\n  end;\nimplementation\n" +
            "class method Program.Two: sequence of Int32;\nbegin\n  try\n    yield 1;\n    yield 2;\n  finally\n    System.Console.Write('f; ');\n  end;\nend;\n" +
            "class method Program.All: sequence of Int32;\nbegin\n  yield Two;\n  yield 3;\nend;\n" +
            "class method Program.Main;\nbegin\n  for each x in Two do\n    System.Console.Write(x.ToString + ' ');\n" +
            "  for each x in All do\n    System.Console.Write(x.ToString + ' ');\nend;\nend."));
    }

    [Fact]
    public void AnAsyncMethodRunsOnTheThreadPoolAndOneWithAResultIsReported()
    {
        Assert.Equal("42", ConstructorCallTests.Run(Head + "    class method Work(n: Int32); async;\n    class var Done: Int32;\n  end;\nimplementation\n" +
            "class method Program.Work(n: Int32);\nvar k: Int32;\nbegin\n  k := n * 2;\n  Done := k;\nend;\n" +
            "class method Program.Main;\nvar t: Int32;\nbegin\n  Work(21);\n  t := 0;\n  while (Done = 0) and (t < 500) do begin\n    System.Threading.Thread.Sleep(10);\n    t := t + 1;\n  end;\n" +
            "  System.Console.Write(Done);\nend;\nend."));
        Assert.Equal(new[] { "demo.pas(7) : msgStringError : (PE106) ecAsyncMethodCannotHaveResult" }, CompileJobTests.Messages(CompileJobTests.CompileBehindChecks(Head +
            "    class method Work: Int32; async;\n  end;\nimplementation\nclass method Program.Work: Int32;\nbegin\n  result := 1;\nend;\nclass method Program.Main;\nbegin\nend;\nend.")));
    }

    // The body, moved into the enumerator's MoveNext, still finds the owner's members by bare name: a class method's through the type, an instance field and a class method (its receiver run, then dropped) through @Self.
    [Fact]
    public void AnIteratorsBodyCallsItsOwnersMembersByBareName()
    {
        Assert.Equal("2 3 42 ", ConstructorCallTests.Run(Head + "    class method Two: Int32;\n    class method Items: sequence of Int32; iterator;\n" +
            "    fBase: Int32;\n    constructor;\n    method More: sequence of Int32; iterator;\n  end;\nimplementation\nconstructor Program;\nbegin\n  fBase := 40;\nend;\n" +
            "class method Program.Two: Int32;\nbegin\n  result := 2;\nend;\nclass method Program.Items: sequence of Int32;\nbegin\n  yield Two;\n  yield Two + 1;\nend;\n" +
            "method Program.More: sequence of Int32;\nbegin\n  yield fBase + Two;\nend;\n" +
            "class method Program.Main;\nbegin\n  for each x in Items do\n    System.Console.Write(x.ToString + ' ');\n" +
            "  for each x in new Program().More do\n    System.Console.Write(x.ToString + ' ');\nend;\nend."));
    }
}
