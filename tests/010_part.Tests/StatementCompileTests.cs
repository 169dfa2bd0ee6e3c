using Xunit;

/// <summary>case, repeat … until and on E: T do, compiled from source and run.</summary>
public class StatementCompileTests
{
    private const string Head = "namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n";

    [Fact]
    public void CaseLabelsAreValuesRangesAndListsNotMemberAccess()
    {
        Assert.Equal("zero few few few some some many ", ConstructorCallTests.Run(Head +
            "class method Program.Main;\nvar i: System.Int32;\nbegin\n  for i := 0 to 6 do\n    case i of\n" +
            "      0: System.Console.Write('zero ');\n      1..3: System.Console.Write('few ');\n      4, 5: System.Console.Write('some ');\n" +
            "    else\n      System.Console.Write('many ');\n    end;\nend;\nend."));
        // A String selector against a one-letter label (a Char, made a String where it is compared).
        Assert.Equal("b", ConstructorCallTests.Run(Head + "class method Program.Main;\nbegin\n  case 'b' + '' of\n    'a', 'ab': System.Console.Write('a');\n    'b': System.Console.Write('b');\n  end;\nend;\nend."));
        // case x type of tests the selector against each label's type (is).
        Assert.Equal("int str other ", ConstructorCallTests.Run(Head + "class method Program.Main;\nvar a: array of Object := new Object[3];\nbegin\n  a[0] := 1;\n  a[1] := 'two';\n" +
            "  for each x in a do\n    case x type of\n      Int32: System.Console.Write('int ');\n      String: System.Console.Write('str ');\n    else\n      System.Console.Write('other ');\n    end;\nend;\nend."));
        // x in [a, b] (a list of no type of its own) tests x against each value, in a condition and as an argument.
        Assert.Equal("179True", ConstructorCallTests.Run(Head + "class method Program.Main;\nvar i: Int32;\nbegin\n  for i := 0 to 9 do\n    if i in [1, 7, 9] then System.Console.Write(i);\n  i := 7;\n  System.Console.Write(i in [1, 7, 9]);\nend;\nend."));
        // A range in the list (a..b) tests low <= x <= high.
        Assert.Equal("13459", ConstructorCallTests.Run(Head + "class method Program.Main;\nvar i: Int32;\nbegin\n  for i := 0 to 9 do\n    if i in [1, 3..5, 9] then System.Console.Write(i);\nend;\nend."));
    }

    [Fact]
    public void RepeatRunsItsBodyUntilTheCondition()
    {
        Assert.Equal("3", ConstructorCallTests.Run(Head +
            "class method Program.Main;\nvar x: System.Int32;\nbegin\n  x := 0;\n  repeat\n    x := x + 1;\n  until x >= 3;\n  System.Console.Write(x);\nend;\nend."));
        // inc and dec take an Int32 (any integer kind) and an Int32 step; so does a for loop's step that is not a constant.
        Assert.Equal("0369", ConstructorCallTests.Run(Head + "class method Program.Main;\nvar i, k: Int32;\nbegin\n  k := 3;\n  for i := 0 to 10 step k do\n    System.Console.Write(i);\nend;\nend."));
        // A for loop ends at its last value, also one its counter's type cannot step past (a Byte's 255, Int32.MaxValue); the guard stops a loop that wraps.
        Assert.Equal("254 255 2147483647 ", ConstructorCallTests.Run(Head + "class method Program.Main;\nvar b: Byte;\n    i, k: Int32;\nbegin\n" +
            "  for b := 254 to 255 do begin\n    System.Console.Write(b.ToString + ' ');\n    inc(k);\n    if k > 3 then break;\n  end;\n" +
            "  for i := Int32.MaxValue to Int32.MaxValue do begin\n    System.Console.Write(i.ToString + ' ');\n    inc(k);\n    if k > 5 then break;\n  end;\nend;\nend."));
        Assert.Equal("3", ConstructorCallTests.Run(Head + "class method Program.Main;\nvar x: Int32;\nbegin\n  x := 0;\n  repeat\n    inc(x, 2);\n    dec(x);\n  until x >= 3;\n  System.Console.Write(x);\nend;\nend."));
    }

    [Fact]
    public void AnExceptHandlerStoresTheExceptionInItsVariable()
    {
        Assert.Equal("caught boom", ConstructorCallTests.Run(Head +
            "class method Program.Main;\nbegin\n  try\n    raise new System.InvalidOperationException('boom');\n  except\n" +
            "    on E: System.ArgumentException do System.Console.Write('wrong');\n    on E: System.Exception do System.Console.Write('caught ' + E.Message);\n  end;\nend;\nend."));
        // A handler's where condition (a soft keyword, read as the for loop's step is) filters the exceptions it takes.
        Assert.Equal("filtered", ConstructorCallTests.Run(Head +
            "class method Program.Main;\nbegin\n  try\n    raise new System.FormatException('f');\n  except\n    on E: System.Exception where E is System.FormatException do System.Console.Write('filtered');\n  end;\nend;\nend."));
        // using (a soft keyword) disposes its item in a finally part, also when its statement raises; locking holds its item's monitor during its statement.
        Assert.Equal("a;close;b;close;caught;True False", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Res = public class(IDisposable)\n  public\n    method Dispose;\n  end;\n" + Head.Substring(Head.IndexOf("  Program")) +
            "method Res.Dispose;\nbegin\n  System.Console.Write('close;');\nend;\nclass method Program.Main;\nvar o: Object := new Object;\nbegin\n  using r := new Res do\n    System.Console.Write('a;');\n" +
            "  try\n    using new Res do begin\n      System.Console.Write('b;');\n      raise new System.Exception('x');\n    end;\n  except\n    System.Console.Write('caught;');\n  end;\n" +
            "  locking o do\n    System.Console.Write(System.Threading.Monitor.IsEntered(o));\n  System.Console.Write(' ' + System.Threading.Monitor.IsEntered(o).ToString);\nend;\nend."));
        // disposeAndNil calls the item's Dispose through the interface (a virtual call), then sets it to nil.
        Assert.Equal("close;False", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Res = public class(IDisposable)\n  public\n    method Dispose;\n  end;\n" + Head.Substring(Head.IndexOf("  Program")) +
            "method Res.Dispose;\nbegin\n  System.Console.Write('close;');\nend;\nclass method Program.Main;\nvar r: Res := new Res;\nbegin\n  disposeAndNil(r);\n  System.Console.Write(assigned(r));\nend;\nend."));
    }

    [Fact]
    public void AnInstanceMethodCallsAFrameworkClass()
    {
        Assert.Equal("hi", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    constructor;\n    method Greet;\n    class method Main;\n  end;\nimplementation\nconstructor Program;\nbegin\nend;\n" +
            "method Program.Greet;\nbegin\n  System.Console.Write('hi');\nend;\nclass method Program.Main;\nbegin\n  new Program().Greet;\nend;\nend."));
    }

    [Fact]
    public void ACharConstantIsPassedAsAString()
    {
        Assert.Equal("x\ny", ConstructorCallTests.Run(Head +
            "class method Program.Main;\nbegin\n  System.Console.WriteLine('x');\n  System.Console.Write(new System.Exception('y').Message);\nend;\nend."));
    }

    [Fact]
    public void AnArrayElementIsAssigned()
    {
        Assert.Equal("07", ConstructorCallTests.Run(Head +
            "class method Program.Main;\nvar a: array of System.Int32;\nbegin\n  a := new System.Int32[2];\n  a[1] := 7;\n  System.Console.Write(a[0].ToString + a[1].ToString);\nend;\nend."));
        // a record's element is stored in place (ldelema, stobj)
        Assert.Equal("5", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  P = public record\n  public\n    X: Int32;\n  end;\n" + Head.Substring(Head.IndexOf("  Program")) +
            "class method Program.Main;\nvar a: array of P := new P[2];\n    p: P;\nbegin\n  p.X := 5;\n  a[1] := p;\n  System.Console.Write(a[1].X);\nend;\nend."));
        // A local of an array type with bounds is created as the body begins (MemberBuilder.CaptureOuterVariables).
        Assert.Equal("z3", ConstructorCallTests.Run(Head + "class method Program.Main;\nvar c: array[1..3] of String;\nbegin\n  c[3] := 'z';\n  System.Console.Write(c[3] + length(c).ToString);\nend;\nend."));
        // So is one a var statement declares, as its block begins (ExpressionPumper's Block case).
        Assert.Equal("5", ConstructorCallTests.Run(Head + "class method Program.Main;\nbegin\n  var b: array[1..3] of Integer;\n  b[1] := 5;\n  System.Console.Write(b[1]);\nend;\nend."));
        // One of two dimensions is made by the array's constructor (a length each) and read and written through its Get and Set (an Int32 index each).
        Assert.Equal("32 11 0 6", ConstructorCallTests.Run(Head + "class method Program.Main;\nvar m: array[1..3, 1..2] of String;\n    n: array[0..2, 0..2] of Integer;\n    i, j: Integer;\nbegin\n" +
            "  for i := 1 to 3 do\n    for j := 1 to 2 do\n      m[i, j] := i.ToString + j.ToString;\n  System.Console.Write(m[3, 2] + ' ' + m[1, 1] + ' ' + n[1, 2].ToString + ' ' + length(m).ToString);\nend;\nend."));
        // A field's array type with bounds, named in the interface section, has them too: the field is created with the object.
        Assert.Equal("5 7", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Box = public class\n  public\n    fOne: array[1..3] of Integer;\n    fTwo: array[0..1, 0..2] of Integer;\n  end;\n" + Head.Substring(Head.IndexOf("  Program")) +
            "class method Program.Main;\nvar b: Box := new Box;\nbegin\n  b.fOne[3] := 5;\n  b.fTwo[1, 2] := 7;\n  System.Console.Write(b.fOne[3].ToString + ' ' + b.fTwo[1, 2].ToString);\nend;\nend."));
    }

    // A loop's, with's or handler's variable is found by its key (ex, not only E).
    [Fact]
    public void AHandlersLowerCaseVariableIsFound()
    {
        Assert.Equal("caught boom", ConstructorCallTests.Run(Head +
            "class method Program.Main;\nbegin\n  try\n    raise new System.Exception('boom');\n  except\n    on ex: System.Exception do System.Console.Write('caught ' + ex.Message);\n  end;\nend;\nend."));
    }

    // for each from c in a (the query's from clause) names the variable as for each c in a does; for each c from
    // <query> runs over the query, and a query is a value (Enumerable's Where and Select, found through uses);
    // with, a second from and join pair their range variables in an anonymous type read through its properties;
    // from x: T in casts each element (Cast<T>).
    [Fact]
    public void ForEachRunsOverAnArray()
    {
        const string array = "class method Program.Main;\nvar a: array of System.String;\nbegin\n  a := new System.String[2];\n  a[0] := 'a';\n  a[1] := 'bb';\n";
        Assert.Equal("a,bb,a.bb.", ConstructorCallTests.Run(Head + array +
            "  for each w in a do\n    System.Console.Write(w + ',');\n  for each from c in a do\n    System.Console.Write(c + '.');\nend;\nend."));
        Assert.Equal("bb;2;bb2;abb;bba;2;1;A;BB;", ConstructorCallTests.Run(Head.Replace("interface\n", "interface\nuses System.Linq;\n") + array +
            "  for each c from x in a where x.Length > 1 select x do\n    System.Console.Write(c + ';');\n" +
            "  var q := from x in a where x.Length > 1 select x.Length;\n  for each n in q do\n    System.Console.Write(n.ToString + ';');\n" +
            "  for each c from x in a with n := x.Length where n > 1 select x + n.ToString do\n    System.Console.Write(c + ';');\n" +
            "  for each c from x in a from y in a where x.Length < y.Length select x + y do\n    System.Console.Write(c + ';');\n" +
            "  for each c from x in a join y in a on x.Length equals y.Length + 1 select x + y do\n    System.Console.Write(c + ';');\n" +
            "  for each c from x in a order by x.Length desc select x.Length into n group by n into g select g.Key do\n    System.Console.Write(c.ToString + ';');\n" +
            "  for each c from x: String in new System.Collections.ArrayList(a) do\n    System.Console.Write(c.ToUpper + ';');\nend;\nend.", typeof(System.Linq.Enumerable).Assembly));
        // A with over a value of a generic value type (KeyValuePair<K, V>) holds it as a typed reference, a signature's own element type.
        Assert.Equal("a1", ConstructorCallTests.Run(Head + "class method Program.Main;\nvar d: System.Collections.Generic.Dictionary<String, Int32>;\nbegin\n  d := new System.Collections.Generic.Dictionary<String, Int32>;\n  d.Add('a', 1);\n" +
            "  for each kv in d do\n    with kv do\n      System.Console.Write(Key + Value.ToString);\nend;\nend."));
        // A matching with runs its body only when the value is of the item's type (a String, not 5, not nil).
        Assert.Equal("ab;", ConstructorCallTests.Run(Head + "class method Program.Main;\nvar o: Object := 'ab';\n    n: Object := 5;\nbegin\n" +
            "  with matching s: String := o do System.Console.Write(s + ';');\n  with matching t: String := n do System.Console.Write(t + '!');\nend;\nend."));
    }

    // The parser's codes are the first commit's numbers (ValueN), mapped onto the message each use reports; a query
    // that ends on a merged range variable, or goes on after its select.
    [Fact]
    public void AStatementsMistakeIsReportedWithTheMessageItsParserNames()
    {
        Assert.Equal(new[] { "demo.pas(13) : msgStringError : (PE226) ecCannotDeriveElementTypeFromIEnumerable",
            "demo.pas(15) : msgStringError : (PE416) ecSelectExpected", "demo.pas(16) : msgStringError : (PE417) ecNoItemsAfterLINQSelect",
            "demo.pas(20) : msgStringError : (PE180) ecSemicolonNotAllowedBeforeElse" }, CompileJobTests.Messages(CompileJobTests.CompileBehindChecks(Head.Replace("interface\n", "interface\nuses System.Linq;\n") +
            "class method Program.Main;\nvar i: System.Int32;\nbegin\n  for each x in new System.Collections.ArrayList do\n    System.Console.Write(x);\n" +
            "  var q := from x in new Int32[1] with n := x;\n  var r := from x in new Int32[1] select x where x > 0;\n  if i = 0 then\n    i := 1;\n  else\n    i := 2;\nend;\nend.",
            typeof(System.Linq.Enumerable).Assembly)));
        // A case whose selector is missing is skipped to its own end, past a branch's begin ... end block.
        Assert.Equal(new[] { "demo.pas(13) : msgStringError : (PE16) ecSyntaxError" }, CompileJobTests.Messages(CompileJobTests.CompileBehindChecks(Head +
            "class method Program.Main;\nvar i: System.Int32;\nbegin\n  i := 0;\n  case of\n    1: begin i := 1; end\n  end\nend;\nend.")));
    }

    // A cast node (here the Char a String is joined with, as the resolver wraps it) is emitted.
    [Fact]
    public void AStringAndACharAreJoined()
    {
        Assert.Equal("abb", ConstructorCallTests.Run(Head +
            "class method Program.Main;\nvar s: System.String;\n    c: System.Char;\nbegin\n  s := 'ab';\n  c := s[1];\n  System.Console.Write(s + c);\nend;\nend."));
        // A run of quoted parts and character codes, one token as scanned, is one String: 'a'#65'b', #66#67, 'it''s'.
        Assert.Equal("aAb BC it's 3", ConstructorCallTests.Run(Head + "class method Program.Main;\nbegin\n  System.Console.Write('a'#65'b' + ' ' + #66#$43 + ' ' + 'it''s' + ' ' + length('x'#9'y').ToString);\nend;\nend."));
        // Two string tokens in a row (written apart, as the scanner reads 'it''s' as one) are one String with a single quote between them.
        Assert.Equal("it's", ConstructorCallTests.Run(Head + "class method Program.Main;\nbegin\n  System.Console.Write('it' 's');\nend;\nend."));
        // ord and chr make a conversion node (Convert), emitted as a cast.
        Assert.Equal("65B", ConstructorCallTests.Run(Head + "class method Program.Main;\nbegin\n  System.Console.Write(ord('A').ToString + chr(66));\nend;\nend."));
        // A cast to Char keeps the value unsigned (conv.u2): Char(40000) is 40000 and above 'a', not -25536.
        Assert.Equal("40000 True", ConstructorCallTests.Run(Head + "class method Program.Main;\nvar i: Int32 := 40000;\nbegin\n  System.Console.Write(Integer(Char(i)).ToString + ' ' + (Char(i) > 'a').ToString);\nend;\nend."));
    }

    // A literal with a fraction is a Double (the scanner's RealLiteral); / on two integers divides them as integers.
    // typeOf(T) is a System.Type, -1 <= x < 6 a Boolean; @M and new D(M) a method as a delegate (ldftn, newobj); e:Message nil while e is.
    [Fact]
    public void ARealLiteralATypeOfABetweenAMethodPointerAndANilSafeReadAreValues()
    {
        Assert.Equal("3.5 3 3.5 Int32 False 3.5 Main nil m Main", ConstructorCallTests.Run(Head + "class method Program.Main;\nvar x: Int32;\n    d: Double;\n    f: System.Func<Double, Double>;\n    p: System.Action;\n" +
            "    e: System.Exception;\nbegin\n  x := 6;\n  d := x / 2 + 0.5;\n  f := @System.Math.Abs;\n  p := @Main;\n" +
            "  System.Console.Write((7.0 / 2).ToString + ' ' + (x / 2.0).ToString + ' ' + d.ToString + ' ' + typeOf(Int32).Name + ' ' + (-1 <= x < 6).ToString);\n" +
            "  System.Console.Write(' ' + f(-d).ToString + ' ' + p.&Method.Name + ' ' + coalesce(e:Message, 'nil'));\n  e := new System.Exception('m');\n  p := new System.Action(Main);\n  System.Console.Write(' ' + e:Message + ' ' + p.&Method.Name);\nend;\nend."));
        // Of overloads, @Show for a Converter<Int32, String> is the one taking Int32 as it is, not the one that would need it boxed.
        Assert.Equal("int5", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Show(x: Object): String;\n    class method Show(x: Int32): String;\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Show(x: Object): String;\nbegin\n  result := 'obj';\nend;\nclass method Program.Show(x: Int32): String;\nbegin\n  result := 'int' + x.ToString;\nend;\n" +
            "class method Program.Main;\nvar f: Converter<Int32, String>;\nbegin\n  f := @Show;\n  System.Console.Write(f(5));\nend;\nend."));
        // mod on two constants folds as on two values: a Double's remainder.
        Assert.Equal("1.5", ConstructorCallTests.Run(Head + "class method Program.Main;\nbegin\n  System.Console.Write((7.5 mod 2).ToString);\nend;\nend."));
        // A Single assigned to a Double and back is converted (conv.r8, conv.r4), not boxed.
        Assert.Equal("1.5 0.375", ConstructorCallTests.Run(Head + "class method Program.Main;\nvar d: Double;\n    s: Single := 1.5;\nbegin\n  d := s;\n  s := d / 4;\n  System.Console.Write(d.ToString + ' ' + s.ToString);\nend;\nend."));
        // A decimal literal above Int64.MaxValue is a UInt64 (as $FFFFFFFFFFFFFFFF is), not 0.
        Assert.Equal("18446744073709551615 9223372036854775808", ConstructorCallTests.Run(Head + "class method Program.Main;\nvar u: UInt64 := 18446744073709551615;\nbegin\n  System.Console.Write(u.ToString + ' ' + (9223372036854775808).ToString);\nend;\nend."));
        // A UInt32 widened to an Int64 or a Double keeps its value (conv.u8), a negative Int32 made a UInt64 its sign (conv.i8).
        Assert.Equal("4000000000 4000000000 8000000000 18446744073709551615", ConstructorCallTests.Run(Head + "class method Program.Main;\nvar u: UInt32 := 4000000000;\n    i: Int32 := -1;\n    l: Int64;\n    d: Double;\n    q: UInt64;\nbegin\n  l := u;\n  d := u;\n  q := UInt64(i);\n" +
            "  System.Console.Write(l.ToString + ' ' + d.ToString + ' ' + (u * Int64(2)).ToString + ' ' + q.ToString);\nend;\nend."));
        // not on a Byte (a Word) is a Byte (a Word) when it is widened too: 250 (65534), not -6 (-2).
        Assert.Equal("250 65534 True", ConstructorCallTests.Run(Head + "class method Program.Main;\nvar b: Byte := 5;\n    w: Word := 1;\n    i, k: Int32;\nbegin\n  i := not b;\n  k := not w;\n  System.Console.Write(i.ToString + ' ' + k.ToString + ' ' + ((not b) = 250).ToString);\nend;\nend."));
        // is not on a value (an Int32) boxes it before the type test, as is does.
        Assert.Equal("True False", ConstructorCallTests.Run(Head + "class method Program.Main;\nvar i: Int32 := 5;\nbegin\n  System.Console.Write((i is not String).ToString + ' ' + (i is not Int32).ToString);\nend;\nend."));
        // - over not is the complement negated (-(not 5) is 6), not the operand; - over - is the operand.
        Assert.Equal("6 5", ConstructorCallTests.Run(Head + "class method Program.Main;\nvar i: Int32 := 5;\nbegin\n  System.Console.Write((-(not i)).ToString + ' ' + (-(-i)).ToString);\nend;\nend."));
        // A value-type receiver with no place of its own (a new record, a sum) keeps its temp until its call, which an argument's receiver
        // of the same type does not take: 2000 plus 2010 years, 6 not equal to 7.
        Assert.Equal("4010 False", ConstructorCallTests.Run(Head + "class method Program.Main;\nvar i: Int32 := 5;\nbegin\n" +
            "  System.Console.Write(new System.DateTime(2000, 1, 1).AddYears(new System.DateTime(2010, 1, 1).Year).Year.ToString + ' ' + (i + 1).Equals((i + 2).GetHashCode).ToString);\nend;\nend."));
    }

    // A constant is evaluated when first named: a method's (ResolveField), a type's or the unit's (FindMemberInHierarchy).
    [Fact]
    public void AConstantOfAMethodATypeOrTheUnitHasItsValue()
    {
        Assert.Equal("10abc 13", ConstructorCallTests.Run("namespace Demo;\ninterface\nconst Limit = 7;\ntype\n  Program = public class\n  public\n    const Size = 3;\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Main;\nconst Max = 10;\n      Name = 'abc';\nbegin\n  System.Console.Write(Max.ToString + Name + ' ' + (Limit + Program.Size + Size).ToString);\nend;\nend."));
        // Constants compared by = and <> are folded to a Boolean (not started from the left operand's value).
        Assert.Equal("True False True True", ConstructorCallTests.Run(Head + "class method Program.Main;\nconst Max = 10;\nbegin\n" +
            "  System.Console.Write((Max = 10).ToString + ' ' + ('a' = 'b').ToString + ' ' + ('abc' <> 'abd').ToString + ' ' + (Max <> 2.5).ToString);\nend;\nend."));
        // A type's constant named bare in a field's initializer (beside a class var) or before a member (Max.ToString) is the constant, not an instance field.
        Assert.Equal("114", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Box = public class\n  public\n    const Max = 4;\n    class var Count: Integer := 7;\n    var fA: Integer := Max + Count;\n    method Show: String;\n  end;\n" +
            Head.Substring(Head.IndexOf("  Program")) + "method Box.Show: String;\nbegin\n  result := fA.ToString + Max.ToString;\nend;\nclass method Program.Main;\nbegin\n  System.Console.Write(new Box().Show);\nend;\nend."));
    }

    // A parameter is stored in its own slot (starg; an instance method's slot 0 is self), with locals or without, by := and inc; a var or out
    // parameter is stored through its address (PrepareNode); one of a generic instance's method is by reference (Dictionary<K, V>.TryGetValue).
    [Fact]
    public void AParameterIsStoredInItsSlotAVarOrOutOneThroughItsAddress()
    {
        Assert.Equal("a=1 b=102 x=10 y=20 6 76 9", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Calc = public class\n  public\n    method Gcd(a, b: Integer): Integer;\n" +
            "    method Add(a, b: Integer): Integer;\n  end;\n  Program = public class\n  public\n    class method Bump(a, b: Integer): String;\n    class method Twice(a: Integer): Integer;\n" +
            "    class method Main;\n  end;\nimplementation\nmethod Calc.Gcd(a, b: Integer): Integer;\nvar t: Integer;\nbegin\n  while b <> 0 do begin\n    t := a mod b;\n    a := b;\n    b := t;\n  end;\n" +
            "  result := a;\nend;\nmethod Calc.Add(a, b: Integer): Integer;\nbegin\n  inc(a, b);\n  inc(b);\n  result := a * 10 + b;\nend;\n" +
            "class method Program.Bump(a, b: Integer): String;\nvar x, y: Integer;\nbegin\n  x := 10;\n  y := 20;\n  b := b + 100;\n" +
            "  result := 'a=' + a.ToString + ' b=' + b.ToString + ' x=' + x.ToString + ' y=' + y.ToString;\nend;\n" +
            "class method Program.Twice(a: Integer): Integer;\nbegin\n  a := a * 2;\n  inc(a);\n  result := a;\nend;\n" +
            "class method Program.Main;\nbegin\n  System.Console.Write(Bump(1, 2) + ' ' + new Calc().Gcd(12, 18).ToString + ' ' + new Calc().Add(2, 5).ToString + ' ' + Twice(4).ToString);\nend;\nend."));
        Assert.Equal("8 2 1", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Twice(x: Integer; out y: Integer; var z: Integer);\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Twice(x: Integer; out y: Integer; var z: Integer);\nbegin\n  y := x * 2;\n  z := z + 1;\nend;\nclass method Program.Main;\nvar n, z: Integer;\n    d: System.Collections.Generic.Dictionary<String, Integer>;\nbegin\n  z := 1;\n  Twice(4, out n, var z);\n  System.Console.Write(n.ToString + ' ' + z.ToString);\n" +
            "  d := new System.Collections.Generic.Dictionary<String, Integer>;\n  d.Add('a', 1);\n  d.TryGetValue('a', out z);\n  System.Console.Write(' ' + z.ToString);\nend;\nend."));
        // A params parameter (the unit's own) takes the arguments after the others as its array, or none, or an array.
        Assert.Equal("a-b-c|x|y", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Join(sep: String; params items: array of String): String;\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Join(sep: String; params items: array of String): String;\nbegin\n  result := String.Join(sep, items);\nend;\nclass method Program.Main;\nvar a: array of String := new String[2];\nbegin\n  a[0] := 'x';\n  a[1] := 'y';\n" +
            "  System.Console.Write(Join('-', 'a', 'b', 'c') + '|' + Join('') + Join('|', a));\nend;\nend."));
        // A const parameter (a String, an Integer, a record, an array) declared and implemented so, given literals: the declaration keeps its const.
        Assert.Equal("lit 42 7 3", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Rec = public record\n  public\n    X: Integer;\n  end;\n  Box = public class\n  public\n" +
            "    method Take(const s: String; const i: Integer; const r: Rec; const a: array of Integer);\n    class method Main;\n  end;\nimplementation\n" +
            "method Box.Take(const s: String; const i: Integer; const r: Rec; const a: array of Integer);\nbegin\n  System.Console.Write(s + ' ' + i.ToString + ' ' + r.X.ToString + ' ' + a.Length.ToString);\nend;\n" +
            "class method Box.Main;\nvar r: Rec;\nbegin\n  r.X := 7;\n  new Box().Take('lit', 42, r, [1, 2, 3]);\nend;\nend."));
        // An instance's field stands for a var or out parameter (its address: ldflda).
        Assert.Equal("5 10", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Box = public class\n  public\n    fCount, fTotal: Integer;\n  end;\n  Program = public class\n  public\n    class method Bump(var n: Integer);\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Bump(var n: Integer);\nbegin\n  n := n + 10;\nend;\nclass method Program.Main;\nvar b: Box := new Box;\nbegin\n  Int32.TryParse('5', out b.fCount);\n  Bump(var b.fTotal);\n  System.Console.Write(b.fCount.ToString + ' ' + b.fTotal.ToString);\nend;\nend."));
        // A nested method's outer variables and parameters (one nesting down too) are parameters of its own after the declared ones, each call passing them,
        // one it writes by its address (Add's also after a default left out): Add and Once write Tzaeyv, Scaled reads Ceibut (not Tzaeyv, whose name's hash is the same under Mono).
        Assert.Equal("20 24 20 60", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Sum(Ceibut: Integer): String;\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Sum(Ceibut: Integer): String;\nvar Tzaeyv: Integer;\n    log: String := '';\n  method Add(x: Integer; times: Integer := 1);\n  begin\n    Tzaeyv := Tzaeyv + x * times;\n    if Tzaeyv > Ceibut * 100 then Tzaeyv := 0;\n  end;\n" +
            "  function Scaled(k: Integer): Integer;\n  begin\n    result := Ceibut * k + Tzaeyv;\n  end;\n  method Twice;\n    method Once;\n    begin\n      Add(Ceibut);\n      log := log + Scaled(1).ToString + ' ';\n    end;\n" +
            "  begin\n    Once;\n    Once;\n  end;\nbegin\n  Add(3);\n  Add(9);\n  Twice;\n  result := log + Tzaeyv.ToString + ' ' + Scaled(10).ToString;\nend;\n" +
            "class method Program.Main;\nbegin\n  System.Console.Write(Sum(4));\nend;\nend."));
        // A for loop whose counter is the outer method's variable writes it by its address too, as := does.
        Assert.Equal("123 3", ConstructorCallTests.Run(Head + "class method Program.Main;\nvar i: Integer;\n  method Count;\n  begin\n    for i := 1 to 3 do\n      System.Console.Write(i);\n  end;\n" +
            "begin\n  Count;\n  System.Console.Write(' ' + i.ToString);\nend;\nend."));
    }
}
