using Xunit;

/// <summary>Generic instances in signatures, calls on them, generic static members and lambdas.</summary>
public class GenericCompileTests
{
    [Fact]
    public void AListOfInt32ParameterMatchesItsDeclarationAndItsMethodsRunOnTheInstance()
    {
        Assert.Equal("2", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Total(l: System.Collections.Generic.List<System.Int32>): System.Int32;\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Total(l: System.Collections.Generic.List<System.Int32>): System.Int32;\nbegin\n  result := l.Count;\nend;\n" +
            "class method Program.Main;\nvar l: System.Collections.Generic.List<System.Int32>;\nbegin\n  l := new System.Collections.Generic.List<System.Int32>;\n" +
            "  l.Add(5);\n  l.Add(6);\n  System.Console.Write(Total(l));\nend;\nend."));
        // Called on an interface instance, a method its ancestor declares is the ancestor's as the instance names it (ICollection<Int32>.Add on an IList<Int32>, IEnumerator.MoveNext).
        Assert.Equal("1True", ConstructorCallTests.Run("namespace Demo;\ninterface\nuses System.Collections.Generic;\ntype\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Main;\nvar l: IList<Int32> := new List<Int32>;\nbegin\n  l.Add(5);\n  System.Console.Write(l.Count.ToString + l.GetEnumerator.MoveNext.ToString);\nend;\nend."));
        // Inside an array or a sequence (a field's, a parameter's, a result's) such an instance is bound to what it names, an array's forward element too (List<array of String>): the implementation matches its declaration, members are found on the elements.
        Assert.Equal("x2 y", ConstructorCallTests.Run("namespace Demo;\ninterface\nuses System.Collections.Generic;\ntype\n  Program = public class\n  public\n    class F: array of List<String>;\n    class L: List<array of String>;\n" +
            "    class method Firsts(a: array of List<String>): sequence of List<String>;\n    class method Main;\n  end;\nimplementation\nclass method Program.Firsts(a: array of List<String>): sequence of List<String>;\nbegin\n  result := a;\nend;\n" +
            "class method Program.Main;\nbegin\n  F := [new List<String>];\n  F[0].Add('x');\n  L := new List<array of String>;\n  L.Add(['y']);\n  for each s in Firsts(F) do\n    System.Console.Write(s[0] + (F[0].Count + 1).ToString + ' ' + L[0][0]);\nend;\nend."));
    }

    // l[i] is the imported type's default property (List`1's [DefaultMember] Item), read and written.
    [Fact]
    public void AnImportedTypesDefaultIndexerIsReadAndWritten()
    {
        Assert.Equal("8", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nclass method Program.Main;\n" +
            "var l: System.Collections.Generic.List<System.Int32>;\nbegin\n  l := new System.Collections.Generic.List<System.Int32>;\n  l.Add(4);\n  l.Add(7);\n" +
            "  l[1] := l[1] + 1;\n  System.Console.Write(l[1]);\nend;\nend."));
        // Named, an imported indexed property takes its index in brackets (String.Chars[i], List<T>.Item[i]).
        Assert.Equal("e4", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nclass method Program.Main;\n" +
            "var l: System.Collections.Generic.List<System.Int32>;\n    t: String;\nbegin\n  l := new System.Collections.Generic.List<System.Int32>;\n  l.Add(4);\n  t := 'hello';\n  System.Console.Write(t.Chars[1].ToString + l.Item[0].ToString);\nend;\nend."));
    }

    // Default's type is Comparer<Int32>, and the abstract Compare is dispatched on it.
    [Fact]
    public void AStaticMemberOfAGenericInstanceHasTheInstancesTypes()
    {
        Assert.Equal("-1", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Main;\nbegin\n  System.Console.Write(System.Collections.Generic.Comparer<System.Int32>.Default.Compare(1, 2));\nend;\nend."));
        // A generic method's type arguments inferred from its argument (Count<TSource> takes List<Int32> as is), and given with no call on System.Array (array is a soft keyword).
        Assert.Equal("2 0", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nclass method Program.Main;\n" +
            "var l: System.Collections.Generic.List<System.Int32>;\nbegin\n  l := new System.Collections.Generic.List<System.Int32>;\n  l.Add(4);\n  l.Add(7);\n" +
            "  System.Console.Write(System.Linq.Enumerable.Count(l).ToString + ' ' + System.Array.Empty<System.Int32>.Length.ToString);\nend;\nend.", typeof(System.Linq.Enumerable).Assembly));
        // Extension methods called on an array: its Int32[] is taken as IEnumerable<TSource>, TSource as Int32.
        Assert.Equal("2 3", ConstructorCallTests.Run("namespace Demo;\ninterface\nuses System.Linq;\ntype\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nclass method Program.Main;\n" +
            "var a: array of Int32 := [3, 1, 2];\nbegin\n  System.Console.Write(a.Where(x -> x > 1).Count().ToString + ' ' + a.First().ToString);\nend;\nend.", typeof(System.Linq.Enumerable).Assembly));
        // So are the unit's own ([Extension] on a static class and its methods), on String with arguments, on IEnumerable<T> (a List<String>, an array) and on the unit's class.
        Assert.Equal("ab-ab-ab y 5 22", ConstructorCallTests.Run("namespace Demo;\ninterface\nuses System.Runtime.CompilerServices, System.Collections.Generic;\ntype\n  Box = public class\n  public\n    Value: Integer;\n  end;\n" +
            "  [Extension]\n  Helpers = public static class\n  public\n    [Extension]\n    class method Times(s: String; n: Integer; sep: String): String;\n    [Extension]\n    class method Second<T>(e: IEnumerable<T>): T;\n" +
            "    [Extension]\n    class method Plus(b: Box; k: Integer): Integer;\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "class method Helpers.Times(s: String; n: Integer; sep: String): String;\nbegin\n  result := s;\n  for i: Integer := 2 to n do\n    result := result + sep + s;\nend;\n" +
            "class method Helpers.Second<T>(e: IEnumerable<T>): T;\nvar k: Integer := 0;\nbegin\n  for each x in e do begin\n    inc(k);\n    if k = 2 then exit x;\n  end;\nend;\n" +
            "class method Helpers.Plus(b: Box; k: Integer): Integer;\nbegin\n  result := b.Value + k;\nend;\n" +
            "class method Program.Main;\nvar l: List<String> := new List<String>;\n    b: Box := new Box;\n    a: array of Int32 := [4, 5, 6];\nbegin\n  l.Add('x');\n  l.Add('y');\n  b.Value := 21;\n" +
            "  System.Console.Write('ab'.Times(3, '-') + ' ' + l.Second + ' ' + a.Second.ToString + ' ' + b.Plus(1).ToString);\nend;\nend."));
        // n := 5 is Nullable<Int32>'s op_Implicit, which the emitter's conversion names through its owner (CallNode.InstanceType).
        Assert.Equal("6", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Main;\nvar n: nullable Int32;\nbegin\n  n := 5;\n  System.Console.Write(n + 1);\nend;\nend."));
        // A member of a nullable declared in the interface section (a parameter, a method's result) is its underlying type's, read through Value (get_Value on a call's result in a temp of the nullable type).
        Assert.Equal("5 7", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Show(n: nullable Integer): String;\n    class method Get: nullable Integer;\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Show(n: nullable Integer): String;\nbegin\n  result := n.ToString;\nend;\nclass method Program.Get: nullable Integer;\nbegin\n  result := 7;\nend;\n" +
            "class method Program.Main;\nbegin\n  System.Console.Write(Show(5) + ' ' + Get.ToString);\nend;\nend."));
    }

    // A generic method's parameter of its own type parameter (Array.Sort<T>(T[]), Array.IndexOf<T>(T[], T)) takes the call's type arguments.
    [Fact]
    public void AGenericMethodsParametersTakeTheCallsTypeArguments()
    {
        Assert.Equal("12", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Main;\nvar a: array of Int32;\nbegin\n  a := [3, 1, 2];\n  &Array.Sort(a);\n  System.Console.Write(a[0].ToString + &Array.IndexOf(a, 3).ToString);\nend;\nend."));
        // So does one of a type read with the system types, before System.Object was known (String.Join<T>(String, IEnumerable<T>)): its T has no class constraint.
        Assert.Equal("3--1", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Main;\nvar a: array of Int32 := [3, 1];\nbegin\n  System.Console.Write(String.Join('--', a));\nend;\nend."));
        // A generic method of the unit: its T (declaration and implementation) is its own parameter, given or inferred at the call.
        Assert.Equal("33", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method First<T>(a: array of T): T;\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.First<T>(a: array of T): T;\nbegin\n  result := a[0];\nend;\nclass method Program.Main;\nvar a: array of Int32 := [3, 1];\nbegin\n  System.Console.Write(First<Int32>(a).ToString + First(a).ToString);\nend;\nend."));
        // or inferred from an array literal, its elements' type (Int32, String: the result's Length).
        Assert.Equal("5 2", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method First<T>(a: array of T): T;\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.First<T>(a: array of T): T;\nbegin\n  result := a[0];\nend;\nclass method Program.Main;\nbegin\n  System.Console.Write(First([5, 1]).ToString + ' ' + First(['ab', 'cd']).Length.ToString);\nend;\nend."));
        // An Object cast to its T is unboxed as T (unbox.any), which holds for a class (String) as for a value type (Int32).
        Assert.Equal("ab7", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Pick<T>(o: Object): T;\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Pick<T>(o: Object): T;\nbegin\n  result := T(o);\nend;\nclass method Program.Main;\nvar o: Object := 'ab';\n    n: Object := 7;\nbegin\n" +
            "  System.Console.Write(Pick<String>(o) + Pick<Int32>(n).ToString);\nend;\nend."));
        // Its constraint (where T is IComparable<T>) gives its body T's CompareTo, and Int32 and Char meet it.
        Assert.Equal("57b", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Largest<T>(a, b: T): T; where T is IComparable<T>;\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Largest<T>(a, b: T): T;\nbegin\n  if a.CompareTo(b) > 0 then\n    result := a\n  else\n    result := b;\nend;\nclass method Program.Main;\nbegin\n  System.Console.Write(Largest<Int32>(3, 5).ToString + Largest(7, 2).ToString + Largest('a', 'b'));\nend;\nend."));
        // Each of two type parameters has its own number: B is inferred and given as the second.
        Assert.Equal("1x2y", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Two<A, B>(a: A; b: B): String;\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Two<A, B>(a: A; b: B): String;\nbegin\n  result := a.ToString + b.ToString;\nend;\nclass method Program.Main;\nbegin\n  System.Console.Write(Two(1, 'x') + Two<Int32, String>(2, 'y'));\nend;\nend."));
        // Two methods' List<R> and List<T> are two instances: Largest's x is its own T, not Last's R.
        Assert.Equal("83", ConstructorCallTests.Run("namespace Demo;\ninterface\nuses System.Collections.Generic;\ntype\n  Program = public class\n  public\n    class method Last<R>(l: List<R>): R;\n" +
            "    class method Largest<T>(l: List<T>): T; where T is IComparable<T>;\n    class method Main;\n  end;\nimplementation\nclass method Program.Last<R>(l: List<R>): R;\nbegin\n  result := l[l.Count - 1];\nend;\n" +
            "class method Program.Largest<T>(l: List<T>): T;\nbegin\n  for each x in l do\n    if x.CompareTo(result) > 0 then result := x;\nend;\n" +
            "class method Program.Main;\nvar l: List<Int32> := new List<Int32>;\nbegin\n  l.Add(8);\n  l.Add(3);\n  System.Console.Write(Largest(l).ToString + Last(l).ToString);\nend;\nend."));
    }

    // x -> x * 2 takes Func<Int32, Int32>'s parameter type; the anonymous method reads the local k through its closure.
    [Fact]
    public void ALambdasParameterHasTheDelegatesTypeAndAClosureReadsTheOuterLocal()
    {
        Assert.Equal("42 15", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Apply(f: System.Func<System.Int32, System.Int32>; v: System.Int32): System.Int32;\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Apply(f: System.Func<System.Int32, System.Int32>; v: System.Int32): System.Int32;\nbegin\n  result := f(v);\nend;\n" +
            "class method Program.Main;\nvar k: System.Int32;\n    add: System.Func<System.Int32, System.Int32>;\nbegin\n  k := 10;\n" +
            "  add := method(x: System.Int32): System.Int32 begin result := x + k; end;\n  System.Console.Write(Apply(x -> x * 2, 21).ToString + ' ' + add(5).ToString);\nend;\nend."));
        // Given as an Expression<...>, the lambda is built as a tree (Parameter's typeOf, Field's fieldof, New's constructorof, Property's methodof, the generic Lambda<T>) and compiled.
        Assert.Equal("12", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Box = public class\n  public\n    fValue: System.Int32;\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Main;\nvar e: System.Linq.Expressions.Expression<System.Func<Box, System.Int32>>;\n    b: Box;\nbegin\n  b := new Box;\n  b.fValue := 4;\n" +
            "  e := x -> x.fValue + new System.Exception(x.ToString).Message.Length;\n  System.Console.Write(e.Compile()(b));\nend;\nend.", typeof(System.Linq.Expressions.Expression).Assembly));
        // x -> begin ... end has its body's types inferred once x has its type: a for each there runs over its own collection, into its own variable (not the closure's); a call is a statement, a for's counter has its declared type, a var is found by its name.
        Assert.Equal("3124", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Main;\nvar a: System.Action<Int32>;\n    k: Int32;\n    l: array of Int32 := [4, 5];\nbegin\n  a := x -> begin var y := 1; for each m in l do k := m + y; System.Console.Write(x); for i: Int32 := 1 to x do k := k + i; end;\n  a(3);\n  System.Console.Write(k.ToString + l[0].ToString);\nend;\nend."));
        // A collection of no type is reported at its line, and the body is left (it took the type's members on a null type).
        Assert.Equal(new[] { "demo.pas(14) : msgStringError : (PE352) ecgTypeMismatch  " }, CompileJobTests.Messages(CompileJobTests.CompileBehindChecks("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Main;\nvar a: System.Action<Int32>;\n    k: Int32;\n    l: array of Int32 := [4, 5];\nbegin\n  a := x -> begin for each m: Int32 in nil do k := m; end;\n  a(3);\n  System.Console.Write(k.ToString + l[0].ToString);\nend;\nend.")));
        // A lambda whose body does not parse is reported, and the method after it is still resolved: its unknown name is reported too.
        Assert.Equal(new[] { "demo.pas(13) : msgStringError : (PE16) ecSyntaxError", "demo.pas(17) : msgStringError : (PE339) ecUnknownIdentifier Unknown" }, CompileJobTests.Messages(CompileJobTests.CompileBehindChecks("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Main;\n    class method Other;\n  end;\n" +
            "implementation\nclass method Program.Main;\nvar a: System.Func<Int32, Int32>;\nbegin\n  a := x -> x + ;\nend;\nclass method Program.Other;\nbegin\n  Unknown;\nend;\nend.")));
        // A comparison of a nullable Int32 with an Int64 in a tree converts the nullable side to a nullable Int64 (a nil compares unequal), on either side.
        Assert.Equal("True False True False", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Main;\nvar e: System.Linq.Expressions.Expression<System.Func<nullable Int32, Int64, Boolean>>;\n    f: System.Linq.Expressions.Expression<System.Func<Int64, nullable Int32, Boolean>>;\nbegin\n" +
            "  e := (a, b) -> a = b;\n  f := (a, b) -> a < b;\n  System.Console.Write(e.Compile()(5, 5).ToString + ' ' + e.Compile()(nil, 5).ToString + ' ' + f.Compile()(4, 5).ToString + ' ' + f.Compile()(4, nil).ToString);\nend;\nend.", typeof(System.Linq.Expressions.Expression).Assembly));
        // The anonymous method stores into what it captured (tally := tally + 1, inc(tally), the parameter start): each store is into the closure's field, its receiver pushed first.
        Assert.Equal("9 12 8", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Counter(start: Integer): String;\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Counter(start: Integer): String;\nvar bump: System.Action;\n    tally: Integer;\nbegin\n  tally := start;\n" +
            "  bump := method begin tally := tally + 1; end;\n  bump();\n  bump();\n  result := tally.ToString;\n" +
            "  bump := method begin inc(tally); inc(tally, 2); start := start + 1; end;\n  bump();\n  result := result + ' ' + tally.ToString + ' ' + start.ToString;\nend;\n" +
            "class method Program.Main;\nbegin\n  System.Console.Write(Counter(7));\nend;\nend."));
        // In a generic method of two type parameters the display class takes both, each numbered by its place: the anonymous method reads a: A and b: B.
        Assert.Equal("1x", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Pair<A, B>(a: A; b: B): String;\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Pair<A, B>(a: A; b: B): String;\nvar f: System.Func<String>;\nbegin\n  f := method: String begin result := a.ToString + b.ToString; end;\n  result := f();\nend;\n" +
            "class method Program.Main;\nbegin\n  System.Console.Write(Pair(1, 'x'));\nend;\nend."));
        // A method named for a generic instance's delegate parameter (List<Int32>.FindAll's Predicate<T>) is made a delegate of the instance (Predicate<Int32>::.ctor).
        Assert.Equal("2", ConstructorCallTests.Run("namespace Demo;\ninterface\nuses System.Collections.Generic;\ntype\n  Program = public class\n  public\n    class method IsEven(x: Int32): Boolean;\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.IsEven(x: Int32): Boolean;\nbegin\n  result := x mod 2 = 0;\nend;\n" +
            "class method Program.Main;\nvar l: List<Int32> := new List<Int32>;\nbegin\n  l.Add(4);\n  l.Add(1);\n  l.Add(6);\n  System.Console.Write(l.FindAll(@IsEven).Count);\nend;\nend."));
    }

    // A generic class of the unit: its bodies use its fields on its instance over its own parameters (Box`1<!0>::fValue),
    // and a property read on an instance of it (Box<String>.Count) has its accessor built as on the class; its generic method is called on the instance (Box`1<string>::Pair<int32>).
    [Fact]
    public void AGenericClassOfTheUnitUsesItsFieldsAndPropertiesOnItsInstance()
    {
        Assert.Equal("x1x2", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Box<T> = public class\n  private\n    fValue: T;\n    fCount: Int32;\n  public\n" +
            "    constructor(v: T);\n    method Get: T;\n    method Pair<U>(u: U): String;\n    property Count: Int32 read fCount;\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "constructor Box<T>(v: T);\nbegin\n  fValue := v;\n  fCount := 1;\nend;\nmethod Box<T>.Get: T;\nbegin\n  result := fValue;\nend;\nmethod Box<T>.Pair<U>(u: U): String;\nbegin\n  result := fValue.ToString + u.ToString;\nend;\n" +
            "class method Program.Main;\nvar b: Box<String> := new Box<String>('x');\nbegin\n  System.Console.Write(b.Get + b.Count.ToString + b.Pair<Int32>(2));\nend;\nend."));
        // In its bodies self is a Box<T>: a method returning its own class returns self.
        Assert.Equal("q", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Box<T> = public class\n  public\n    Val: T;\n    method Me: Box<T>;\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "method Box<T>.Me: Box<T>;\nbegin\n  result := self;\nend;\nclass method Program.Main;\nvar b: Box<String> := new Box<String>;\nbegin\n  b.Val := 'q';\n  System.Console.Write(b.Me.Val);\nend;\nend."));
        // Its constraint (where T is IComparable<T>) gives its bodies T's CompareTo, and Int32 meets it (no class constraint is written).
        Assert.Equal("5", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Box<T> = public class where T is IComparable<T>;\n  public\n    method Max(a, b: T): T;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nmethod Box<T>.Max(a, b: T): T;\nbegin\n  if a.CompareTo(b) > 0 then\n    result := a\n  else\n    result := b;\nend;\n" +
            "class method Program.Main;\nbegin\n  System.Console.Write((new Box<Int32>).Max(3, 5));\nend;\nend."));
        // A constructor constraint (where T has constructor) is met by a class with only its implicit constructor, named as a parent's argument too (class(Repo<Person>)).
        Assert.Equal("x", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Person = public class\n  public\n    Name: String := 'x';\n  end;\n  Repo<T> = public class where T has constructor;\n  public\n    method Make: T;\n  end;\n" +
            "  PersonRepo = public class(Repo<Person>)\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nmethod Repo<T>.Make: T;\nbegin\n  result := new T;\nend;\n" +
            "class method Program.Main;\nbegin\n  System.Console.Write(new PersonRepo().Make.Name);\nend;\nend."));
        // A class of an instance of it (IntBox = class(Box<Integer>)) or of an imported one (List<Integer>) reaches the inherited members on that instance
        // (Box`1<int32>::Get, ::fValue, ::get_Value, List`1<int32>::Add), its implicit constructor and its inherited constructor calls too (Box`1<int32>::.ctor).
        Assert.Equal("6 2 5", ConstructorCallTests.Run("namespace Demo;\ninterface\nuses System.Collections.Generic;\ntype\n  Box<T> = public class\n  public\n    fValue: T;\n    constructor;\n    constructor(v: T);\n" +
            "    method Get: T;\n    property Value: T read fValue write fValue;\n  end;\n  IntBox = public class(Box<Integer>)\n  public\n    method Sum: Integer;\n  end;\n" +
            "  TwoBox = public class(Box<Integer>)\n  public\n    constructor(a, b: Integer);\n  end;\n  IntList = public class(List<Integer>)\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "constructor Box<T>;\nbegin\nend;\nconstructor Box<T>(v: T);\nbegin\n  fValue := v;\nend;\nmethod Box<T>.Get: T;\nbegin\n  result := fValue;\nend;\n" +
            "method IntBox.Sum: Integer;\nbegin\n  result := Get + fValue + Value;\nend;\nconstructor TwoBox(a, b: Integer);\nbegin\n  inherited constructor(a + b);\nend;\n" +
            "class method Program.Main;\nvar b: IntBox := new IntBox;\n    l: IntList := new IntList;\nbegin\n  b.fValue := 1;\n  b.Value := b.Value + 1;\n  l.Add(4);\n  l.Add(new TwoBox(2, 3).Get);\n" +
            "  System.Console.Write(b.Sum.ToString + ' ' + l.Count.ToString + ' ' + l[1].ToString);\nend;\nend."));
        // Its method named where a System.Delegate is wanted gets a delegate type nested in it, generic over its T and instantiated with the instance's (Invoke takes Int32, not an unbound !0).
        Assert.Equal("<5> System.Int32", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Box<T> = public class\n  public\n    method Show(x: T): String;\n    method Make: System.Delegate;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nmethod Box<T>.Show(x: T): String;\nbegin\n  result := '<' + x.ToString + '>';\nend;\n" +
            "method Box<T>.Make: System.Delegate;\nbegin\n  result := @Show;\nend;\nclass method Program.Main;\nvar d: System.Delegate := new Box<Int32>().Make;\nbegin\n" +
            "  System.Console.Write(d.DynamicInvoke([5]).ToString + ' ' + d.GetType.GetMethod('Invoke').GetParameters()[0].ParameterType.ToString);\nend;\nend."));
        // So does an anonymous type made in its method: its field of type T is the instance's Int32.
        Assert.Equal("51", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Box<T> = public class\n  public\n    fValue: T;\n    method Pair: String;\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "method Box<T>.Pair: String;\nbegin\n  var a := new class(V := fValue, N := 1);\n  result := a.V.ToString + a.N.ToString;\nend;\n" +
            "class method Program.Main;\nvar b: Box<Int32> := new Box<Int32>;\nbegin\n  b.fValue := 5;\n  System.Console.Write(b.Pair);\nend;\nend."));
    }
}
