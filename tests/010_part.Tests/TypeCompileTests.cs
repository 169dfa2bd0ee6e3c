using Xunit;

/// <summary>Instance properties, a record's method, enums and sets, compiled from source and run.</summary>
public class TypeCompileTests
{
    // A class constant read from another class is evaluated first (its type is its value's).
    [Fact]
    public void AnInstancePropertyOverAFieldIsReadAndWrittenFromAnotherClass()
    {
        Assert.Equal("12", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Counter = public class\n  private\n    fCount: System.Int32;\n  public\n    const Start = 2;\n" +
            "    constructor;\n    property Count: System.Int32 read fCount write fCount;\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\n" +
            "implementation\nconstructor Counter;\nbegin\nend;\nclass method Program.Main;\nvar c: Counter;\nbegin\n  c := new Counter;\n  c.Count := Counter.Start;\n  c.Count := c.Count + 10;\n" +
            "  System.Console.Write(c.Count);\nend;\nend."));
        // A class property is static (its IsStatic overrides the member's); a property read through a virtual, abstract method dispatches on self.
        Assert.Equal("3cat", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Animal = public abstract class\n  public\n    class var fCount: Int32;\n    class property Count: Int32 read fCount write fCount;\n" +
            "    property Name: String read GetName;\n    method GetName: String; virtual; abstract;\n  end;\n  Cat = public class(Animal)\n  public\n    method GetName: String; override;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nmethod Cat.GetName: String;\nbegin\n  result := 'cat';\nend;\n" +
            "class method Program.Main;\nvar a: Animal := new Cat;\nbegin\n  Animal.Count := 3;\n  System.Console.Write(Animal.Count.ToString + a.Name);\nend;\nend."));
        // A property overriding an imported parent's abstract one (TextWriter's Encoding) meets it.
        Assert.Equal("utf-8", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Writer = public class(System.IO.TextWriter)\n  public\n    property Encoding: System.Text.Encoding read System.Text.Encoding.UTF8; override;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nclass method Program.Main;\nbegin\n  System.Console.Write(new Writer().Encoding.WebName);\nend;\nend."));
        // as one overriding a source parent's abstract property (read; abstract) does, read and written through the parent
        Assert.Equal("leaf!3", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Base = public abstract class\n  public\n    property Name: String read write; abstract;\n    property Size: Integer read; abstract;\n  end;\n" +
            "  Leaf = public class(Base)\n  private\n    fName: String := 'leaf';\n  public\n    property Name: String read fName write fName; override;\n    property Size: Integer read 3; override;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nclass method Program.Main;\nvar b: Base := new Leaf;\nbegin\n  b.Name := b.Name + '!';\n  System.Console.Write(b.Name + b.Size.ToString);\nend;\nend."));
        // inherited V reads and writes the parent's virtual property on self without dispatch (call, not callvirt: fIn shows a re-entry).
        Assert.Equal("41", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Base = public class\n  public\n    fV: Int32;\n    property V: Int32 read fV write fV; virtual;\n  end;\n" +
            "  Leaf = public class(Base)\n  public\n    fIn: Boolean;\n    method GetV: Int32;\n    method SetV(x: Int32);\n    property V: Int32 read GetV write SetV; override;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nmethod Leaf.GetV: Int32;\nbegin\n  if fIn then exit -100;\n  fIn := true;\n  result := inherited V + 1;\n  fIn := false;\nend;\n" +
            "method Leaf.SetV(x: Int32);\nbegin\n  if fIn then exit;\n  fIn := true;\n  inherited V := x * 10;\n  fIn := false;\nend;\n" +
            "class method Program.Main;\nvar b: Base := new Leaf;\nbegin\n  b.V := 4;\n  System.Console.Write(b.V);\nend;\nend."));
        // x[i] reads a class's default indexed property, declared before the class's properties are built.
        Assert.Equal("b", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Bag = public class\n  private\n    method GetItem(i: Int32): String;\n  public\n    property Items[i: Int32]: String read GetItem; default;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nmethod Bag.GetItem(i: Int32): String;\nbegin\n  result := 'ab'.Substring(i, 1);\nend;\n" +
            "class method Program.Main;\nbegin\n  System.Console.Write(new Bag()[1]);\nend;\nend."));
        // so does a descendant's (Sack's, its parent's) and an interface's whose ancestor declares it (IBox = interface(IBag)).
        Assert.Equal("ba", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  IBag = public interface\n    property Items[i: Int32]: String read; default;\n  end;\n  IBox = public interface(IBag)\n  end;\n" +
            "  Bag = public class(IBox)\n  private\n    method GetItem(i: Int32): String;\n  public\n    property Items[i: Int32]: String read GetItem; default;\n  end;\n  Sack = public class(Bag)\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nmethod Bag.GetItem(i: Int32): String;\nbegin\n  result := 'ab'.Substring(i, 1);\nend;\n" +
            "class method Program.Main;\nvar s: Sack := new Sack;\n    b: IBox := s;\nbegin\n  System.Console.Write(s[1] + b[0]);\nend;\nend."));
        // A read clause that is an expression reads the properties and methods it names as values (fItems.Count = 0, Count * 2, GetIt * 3), not as the getter's name.
        Assert.Equal("True 0 3 False", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Bag = public class\n  private\n    fItems: System.Collections.Generic.List<String> := new System.Collections.Generic.List<String>;\n" +
            "    method GetIt: Int32;\n  public\n    method Add(s: String);\n    property Count: Int32 read fItems.Count;\n    property IsEmpty: Boolean read fItems.Count = 0;\n    property Twice: Int32 read Count * 2;\n    property Thrice: Int32 read GetIt * 3;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nmethod Bag.GetIt: Int32;\nbegin\n  result := 1;\nend;\nmethod Bag.Add(s: String);\nbegin\n  fItems.Add(s);\nend;\n" +
            "class method Program.Main;\nvar b: Bag := new Bag;\nbegin\n  System.Console.Write(b.IsEmpty.ToString + ' ' + b.Twice.ToString + ' ' + b.Thrice.ToString);\n  b.Add('x');\n  System.Console.Write(' ' + b.IsEmpty.ToString);\nend;\nend."));
        // so does a call's argument in it (Math.Abs(fItems.Count), String.Join('|', fItems.ToArray)), not a reference to the getter or the method.
        Assert.Equal("2 a|b", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Bag = public class\n  public\n    fItems: System.Collections.Generic.List<String> := new System.Collections.Generic.List<String>;\n" +
            "    property Count: Int32 read Math.Abs(fItems.Count);\n    property Text: String read String.Join('|', fItems.ToArray);\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nclass method Program.Main;\nvar b: Bag := new Bag;\nbegin\n  b.fItems.Add('a');\n  b.fItems.Add('b');\n  System.Console.Write(b.Count.ToString + ' ' + b.Text);\nend;\nend."));
        // A read clause naming a property of a class declared later (Shape's Size) calls its getter, built first.
        Assert.Equal("7", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Holder = public class\n  private\n    fShape: Shape := new Shape;\n  public\n    property Area: Integer read fShape.Size;\n  end;\n" +
            "  Shape = public class\n  public\n    property Size: Integer read 7;\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nclass method Program.Main;\nbegin\n  System.Console.Write(new Holder().Area);\nend;\nend."));
        // one naming an array field's Length calls it on System.Array, where it was found
        Assert.Equal("3", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Holder = public class\n  private\n    fItems: array of String := new String[3];\n  public\n    property Count: Integer read fItems.Length;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nclass method Program.Main;\nbegin\n  System.Console.Write(new Holder().Count);\nend;\nend."));
        // an indexed property's clauses name its index (fItems[i]), the parameter of the getter and setter built from them
        Assert.Equal("zbBX", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Bag = public class\n  private\n    fItems: array of String := ['a', 'b'];\n    method Get(i: Integer; s: String): String;\n  public\n" +
            "    property Items[i: Integer]: String read fItems[i] write fItems[i]; default;\n    property Up[i: Integer]: String read Get(i, 'x').ToUpper;\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\n" +
            "implementation\nmethod Bag.Get(i: Integer; s: String): String;\nbegin\n  result := fItems[i] + s;\nend;\nclass method Program.Main;\nvar b: Bag := new Bag;\nbegin\n  b[0] := 'z';\n  System.Console.Write(b[0] + b.Items[1] + b.Up[1]);\nend;\nend."));
        // and call a member on it (i.ToString, i.CompareTo(0)), typed as the property's parameter
        Assert.Equal("12cm -1", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Ruler = public class\n  public\n    property Mark[i: Integer]: String read i.ToString + 'cm';\n" +
            "    property Sign[i: Integer]: Integer read i.CompareTo(0);\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Main;\nvar r: Ruler := new Ruler;\nbegin\n  System.Console.Write(r.Mark[12] + ' ' + r.Sign[-5].ToString);\nend;\nend."));
    }

    // and writes them (its self is the record's address)
    [Fact]
    public void ARecordsMethodReadsItsFieldsThroughSelf()
    {
        // with p do Y := 5 writes p's own field (a source record's with item is held by its address).
        Assert.Equal("9", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Point = public record\n  public\n    X: System.Int32;\n    Y: System.Int32;\n    method Sum: System.Int32;\n    method Grow;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nmethod Point.Sum: System.Int32;\nbegin\n  result := X + Y;\nend;\nmethod Point.Grow;\nbegin\n  X := X + 1;\nend;\n" +
            "class method Program.Main;\nvar p: Point;\nbegin\n  p.X := 3;\n  p.Y := 4;\n  p.Grow;\n  with p do Y := 5;\n  System.Console.Write(p.Sum);\nend;\nend."));
        // A with over a record with no place of its own (a call's result) keeps its temp through the body: a field read of another
        // call's result there takes a temp of its own.
        Assert.Equal("2 1", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Point = public record\n  public\n    X: System.Int32;\n  end;\n  Program = public class\n  public\n    class method Make(x: System.Int32): Point;\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Make(x: System.Int32): Point;\nbegin\n  result.X := x;\nend;\n" +
            "class method Program.Main;\nbegin\n  with q := Make(1) do\n    System.Console.Write(Make(2).X.ToString + ' ' + q.X.ToString);\nend;\nend."));
        // A class operator declared as Add and Equal is implemented and used as + and =.
        Assert.Equal("5True", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Money = public record\n  public\n    Cents: Int32;\n    class operator Add(a, b: Money): Money;\n    class operator Equal(a, b: Money): Boolean;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nclass operator Money.Add(a, b: Money): Money;\nbegin\n  result.Cents := a.Cents + b.Cents;\nend;\n" +
            "class operator Money.Equal(a, b: Money): Boolean;\nbegin\n  result := a.Cents = b.Cents;\nend;\n" +
            "class method Program.Main;\nvar m1, m2, m3: Money;\nbegin\n  m1.Cents := 2;\n  m2.Cents := 3;\n  m3 := m1 + m2;\n  m1.Cents := 5;\n  System.Console.Write(m3.Cents.ToString + (m3 = m1).ToString);\nend;\nend."));
        // An implicit operator (a record's own, Decimal's from Int32) takes an Int32 where its type is expected: as an argument, as an operator's operand (d * 2).
        Assert.Equal("700 6", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Money = public record\n  public\n    Cents: Int64;\n    class operator Implicit(i: Int32): Money;\n  end;\n" +
            "  Program = public class\n  public\n    class method Show(m: Money; d: Decimal): String;\n    class method Main;\n  end;\nimplementation\nclass operator Money.Implicit(i: Int32): Money;\nbegin\n  result.Cents := i * 100;\nend;\n" +
            "class method Program.Show(m: Money; d: Decimal): String;\nbegin\n  result := m.Cents.ToString + ' ' + (d * 2).ToString;\nend;\nclass method Program.Main;\nbegin\n  System.Console.Write(Show(7, 3));\nend;\nend."));
    }

    [Fact]
    public void AnEnumsElementsHaveItsTypeAndItsValues()
    {
        // its one instance field, value__, is written once (4 public fields with its elements)
        Assert.Equal("Blue True 4", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Color = public enum (Red, Green, Blue);\n  Program = public class\n  public\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Main;\nvar c: Color;\nbegin\n  c := Color.Blue;\n" +
            "  System.Console.Write(c.ToString + ' ' + (c = Color.Blue).ToString + ' ' + typeOf(Color).GetFields.Length.ToString);\nend;\nend."));
        // A flags enum's values are its bits (1, 2, 4), which or joins and in tests.
        Assert.Equal("5 True False 8", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Perm = public flags (Read, Write, Exec, Admin);\n  Program = public class\n  public\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Main;\nvar p: Perm := Perm.Read or Perm.Exec;\nbegin\n  System.Console.Write(Integer(p).ToString + ' ' + (Perm.Read in p).ToString + ' ' + (Perm.Write in p).ToString + ' ' + Integer(Perm.Admin).ToString);\nend;\nend."));
        // An element as a parameter's default and as a constant's value: a constant, not a field read.
        Assert.Equal("Green Blue ", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Color = public enum (Red, Green, Blue);\n  Program = public class\n  public\n    class method Main;\n    class method Paint(c: Color := Color.Green);\n  end;\n" +
            "const Last = Color.Blue;\nimplementation\nclass method Program.Paint(c: Color);\nbegin\n  System.Console.Write(c.ToString + ' ');\nend;\nclass method Program.Main;\nbegin\n  Paint;\n  Paint(Last);\nend;\nend."));
        // A for loop counts over an enum (its SubType, Int32, is the counter's code), and Integer(c) casts one to its value.
        Assert.Equal("Red0 Green1 ", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Color = public enum (Red, Green, Blue);\n  Program = public class\n  public\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Main;\nvar c: Color;\nbegin\n  for c := Color.Red to Color.Green do\n    System.Console.Write(c.ToString + Integer(c).ToString + ' ');\nend;\nend."));
        // low and high of an enum are its lowest and highest values (the unit's, with explicit values, an imported one), over which a for loop counts.
        Assert.Equal("Red Green Blue 10 40 Saturday", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Color = public enum (Red, Green, Blue);\n  Level = public enum (Low = 10, Mid, High = 40);\n  Program = public class\n  public\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Main;\nvar c: Color;\nbegin\n  for c := low(Color) to high(Color) do\n    System.Console.Write(c.ToString + ' ');\n" +
            "  System.Console.Write(Integer(low(Level)).ToString + ' ' + Integer(high(Level)).ToString + ' ' + high(System.DayOfWeek).ToString);\nend;\nend."));
        // An element named in a field's initializer (the unit's enum, an imported one) is its value, not a static field's load.
        Assert.Equal("Green Friday", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Color = public enum (Red, Green, Blue);\n  Box = public class\n  public\n    fColor: Color := Color.Green;\n    fDay: System.DayOfWeek := System.DayOfWeek.Friday;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nclass method Program.Main;\nvar b: Box := new Box;\nbegin\n  System.Console.Write(b.fColor.ToString + ' ' + b.fDay.ToString);\nend;\nend."));
    }

    [Fact]
    public void ASetOfAnInterfaceEnumOrARangeHoldsTheElementsOfItsLiteralsAndUnion()
    {
        // <= is a subset of, >= a superset of (op_LessThanOrEqual, op_GreaterThanOrEqual), as a constant's are folded.
        Assert.Equal("True False False True", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Small = public set of 0..31;\n  Program = public class\n  public\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Main;\nvar a, b: Small;\nbegin\n  a := [1];\n  b := [1, 2];\n  System.Console.Write((a <= b).ToString + ' ' + (b <= a).ToString + ' ' + (a >= b).ToString + ' ' + (b >= a).ToString);\nend;\nend."));
        Assert.Equal("red green-out green-in 157", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Color = public enum (Red, Green, Blue);\n  Colors = public set of Color;\n  Small = public set of 0..31;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nclass method Program.Main;\nvar s: Colors;\n    n: Small;\n    i: System.Int32;\nbegin\n" +
            "  s := [Color.Red, Color.Blue];\n  if Color.Red in s then System.Console.Write('red ');\n  if not (Color.Green in s) then System.Console.Write('green-out ');\n" +
            "  s := s + [Color.Green];\n  if Color.Green in s then System.Console.Write('green-in ');\n" +
            "  n := [1, 5, 7];\n  for i := 0 to 9 do\n    if i in n then System.Console.Write(i);\nend;\nend."));
    }

    // A plain attribute (the unit's own, with a named argument; an imported one) is bound to its constructor and emitted on a class, a field, a method, a property and an event.
    [Fact]
    public void ATypesAndItsMembersAttributesAreEmittedWithTheirArguments()
    {
        Assert.Equal("cls:n fld True 1ev", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  TagAttribute = public class(System.Attribute)\n  public\n    Note: String;\n    Name: String;\n" +
            "    constructor(aName: String);\n  end;\n  [Tag('cls', Note := 'n')]\n  Program = public class\n  public\n    [Tag('fld')] F: Integer;\n    [Tag('prop')] property P: Integer read F;\n    [Tag('ev')] event E: System.EventHandler;\n" +
            "    [System.Obsolete('m', true)] class method Old;\n    class method Main;\n  end;\nimplementation\nconstructor TagAttribute(aName: String);\nbegin\n  Name := aName;\nend;\n" +
            "class method Program.Old;\nbegin\nend;\nclass method Program.Main;\nvar t: TagAttribute := TagAttribute(typeOf(Program).GetCustomAttributes(typeOf(TagAttribute), false)[0]);\nbegin\n" +
            "  System.Console.Write(t.Name + ':' + t.Note + ' ' + TagAttribute(typeOf(Program).GetField('F').GetCustomAttributes(false)[0]).Name + ' ' +\n" +
            "    System.ObsoleteAttribute(typeOf(Program).GetMethod('Old').GetCustomAttributes(false)[0]).IsError.ToString + ' ' + typeOf(Program).GetProperty('P').GetCustomAttributes(false).Length.ToString +\n    TagAttribute(typeOf(Program).GetEvent('E').GetCustomAttributes(false)[0]).Name);\nend;\nend."));
        // a section with the source: target (a soft keyword) holds the assembly's attributes; an attribute class and a variable named Source stay names
        Assert.Equal("titled 1 2", ConstructorCallTests.Run("namespace Demo;\ninterface\n[source: System.Reflection.AssemblyTitle('titled')]\ntype\n  SourceAttribute = public class(System.Attribute)\n  end;\n  [Source]\n  Program = public class\n  public\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Main;\nvar source: Integer := 2;\nbegin\n  System.Console.Write(System.Reflection.AssemblyTitleAttribute(typeOf(Program).Assembly.GetCustomAttributes(typeOf(System.Reflection.AssemblyTitleAttribute), false)[0]).Title + ' ' +\n" +
            "    typeOf(Program).GetCustomAttributes(typeOf(SourceAttribute), false).Length.ToString + ' ' + source.ToString);\nend;\nend."));
    }

    // A property found on a parent is called on it (an array's Length is System.Array's).
    [Fact]
    public void AnArraysLengthIsSystemArrays()
    {
        Assert.Equal("3", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Main;\nvar a: array of System.Int32;\nbegin\n  a := new System.Int32[3];\n  System.Console.Write(a.Length);\nend;\nend."));
    }

    // An anonymous type's Equals and GetHashCode call its fields' own (virtually): two instances with equal fields are equal;
    // a nil field equals only a nil one, on either side; an object of another type is not equal.
    [Fact]
    public void AnAnonymousTypesEqualsComparesItsFieldsValues()
    {
        Assert.Equal("True True False False True False False True", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Main;\nvar s: String;\n    t: String := 'x';\nbegin\n  var a := new class(Name := s, N := 1);\n  var b := new class(Name := 'xy', N := 1);\n  var c := new class(Name := t + 'y', N := 1);\n" +
            "  var r := new record(N := 2);\n  var q := new record(N := 2);\n  System.Console.Write(b.Equals(c).ToString + ' ' + (b.GetHashCode = c.GetHashCode).ToString + ' ' + a.Equals(b).ToString + ' ' + b.Equals(a).ToString + ' ' +\n" +
            "    a.Equals(a).ToString + ' ' + b.Equals('xy').ToString + ' ' + b.Equals(nil).ToString + ' ' + r.Equals(q).ToString);\nend;\nend."));
    }

    // An interface's property accessor is called virtually (callvirt), as its methods are.
    [Fact]
    public void APropertyIsReadThroughAnInterface()
    {
        Assert.Equal("ab", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nclass method Program.Main;\n" +
            "var l: System.Collections.ArrayList;\n    e: System.Collections.IEnumerator;\nbegin\n  l := new System.Collections.ArrayList;\n  l.Add('a');\n  l.Add('b');\n" +
            "  e := l.GetEnumerator;\n  while e.MoveNext do\n    System.Console.Write(e.Current);\nend;\nend."));
    }

    // The declaration's array of Int32 (its element a forward name until bound) matches the implementation's, a field's array of String is bound; for each takes
    // the array's GetEnumerator from System.Array, and each item, an object, is unboxed into the Int32 variable; length(a) is System.Array's Length.
    [Fact]
    public void AnArrayParameterMatchesItsDeclarationAndForEachAndLengthReadIt()
    {
        Assert.Equal("40 4 3", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Digits(a: array of Int32): Int32;\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Digits(a: array of Int32): Int32;\nbegin\n  for each x in a do\n    result := result * 10 + x;\nend;\n" +
            "class method Program.Main;\nvar a: array of Int32;\nbegin\n  a := new Int32[3];\n  a.SetValue(4, 1);\n" +
            "  System.Console.Write(Digits(a).ToString + ' ' + a[1].ToString + ' ' + length(a).ToString);\nend;\nend."));
        // so does an array of arrays (its element an array whose element is a forward name)
        Assert.Equal("21", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Last(m: array of array of Int32): Int32;\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Last(m: array of array of Int32): Int32;\nbegin\n  result := m[length(m) - 1][1];\nend;\n" +
            "class method Program.Main;\nvar m: array of array of Int32 := new array of Int32[3];\nbegin\n  m[2] := new Int32[2];\n  m[2][1] := 21;\n  System.Console.Write(Last(m));\nend;\nend."));
        // a default repeated in the implementation is compared with the declared one, evaluated first
        Assert.Equal("03", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Foo(a: Integer := 0);\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Foo(a: Integer := 0);\nbegin\n  System.Console.Write(a);\nend;\nclass method Program.Main;\nbegin\n  Foo;\n  Foo(3);\nend;\nend."));
        Assert.Equal("x", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Box = public class\n  public\n    fItems: array of String;\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\n" +
            "implementation\nclass method Program.Main;\nvar b: Box := new Box;\nbegin\n  b.fItems := new String[2];\n  b.fItems[0] := 'x';\n  System.Console.Write(b.fItems[0]);\nend;\nend."));
    }

    // An interface's method is abstract, called virtually (also as a statement); its implementation takes the slot (virtual, final),
    // its parameters' types matched once the interface section's names are bound; an interface's value is an Object; an abstract class's abstract method leaves a warning of two arguments.
    [Fact]
    public void AClassMethodIsCalledThroughItsInterface()
    {
        Assert.Equal("hello!", ConstructorCallTests.Run(
            "namespace Demo;\ninterface\ntype\n  IGreeter = public interface\n    method Hello: String;\n    method Say(s: String);\n  end;\n  Polite = public class(IGreeter)\n  public\n    method Hello: String;\n    method Say(s: String);\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nmethod Polite.Hello: String;\nbegin\n  result := 'hello';\nend;\nmethod Polite.Say(s: String);\nbegin\n  System.Console.Write(s);\nend;\n" +
            "class method Program.Main;\nvar g: IGreeter := new Polite;\n    o: Object;\nbegin\n  System.Console.Write(g.Hello);\n  o := g;\n  if o is IGreeter then g.Say('!');\nend;\nend."));
        // A method of an interface's ancestor (IB = interface(IA)) takes its slot too; a class implements a generic interface's instance (IComparable<Item>, a unit's IHolder<Integer>).
        Assert.Equal("ab 3 1", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  IA = public interface\n    method Foo: String;\n  end;\n  IB = public interface(IA)\n    method Bar: String;\n  end;\n" +
            "  IHolder<T> = public interface\n    method Get: T;\n  end;\n  Item = public class(IComparable<Item>, IB, IHolder<Integer>)\n  public\n    N: Integer;\n    method Foo: String;\n    method Bar: String;\n    method CompareTo(other: Item): Integer;\n    method Get: Integer;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nmethod Item.Foo: String;\nbegin\n  result := 'a';\nend;\nmethod Item.Bar: String;\nbegin\n  result := 'b';\nend;\n" +
            "method Item.CompareTo(other: Item): Integer;\nbegin\n  result := N - other.N;\nend;\nmethod Item.Get: Integer;\nbegin\n  result := N;\nend;\n" +
            "class method Program.Main;\nvar b: IB := new Item;\n    l: System.Collections.Generic.List<Item> := new System.Collections.Generic.List<Item>;\n    h: IHolder<Integer>;\nbegin\n" +
            "  l.Add(new Item);\n  l.Add(new Item);\n  l[0].N := 3;\n  l[1].N := 1;\n  h := l[0];\n  l.Sort;\n  System.Console.Write(b.Foo + b.Bar + ' ' + h.Get.ToString + ' ' + l[0].N.ToString);\nend;\nend."));
        // an interface's generic method (Map<T>) is met by the class's of the same generic parameters
        Assert.Equal("m3", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  IA = public interface\n    method Map<T>(x: T): T;\n  end;\n  Item = public class(IA)\n  public\n    method Map<T>(x: T): T;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nmethod Item.Map<T>(x: T): T;\nbegin\n  result := x;\nend;\n" +
            "class method Program.Main;\nvar a: IA := new Item;\nbegin\n  System.Console.Write(a.Map<String>('m') + a.Map(3).ToString);\nend;\nend."));
        // a default parameter of an interface's method (of an abstract one: no body evaluates it) fills an argument left out through the interface
        Assert.Equal("1d2x", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  IA = public interface\n    method Foo(a: Integer; b: String := 'd'): String;\n  end;\n  Item = public class(IA)\n  public\n    method Foo(a: Integer; b: String := 'd'): String;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nmethod Item.Foo(a: Integer; b: String): String;\nbegin\n  result := a.ToString + b;\nend;\n" +
            "class method Program.Main;\nvar i: IA := new Item;\nbegin\n  System.Console.Write(i.Foo(1) + i.Foo(2, 'x'));\nend;\nend."));
        // The ancestor's method left out is reported as a listed interface's is (by both checks), once though the class lists the ancestor too.
        Assert.Equal(new[] { "demo.pas(9) : msgStringError : (PE48) ecMethodNotImplemented Demo.IA.Foo", "demo.pas(9) : msgStringError : (PE48) ecMethodNotImplemented Demo.IA.Foo: System.String" },
            CompileJobTests.Messages(CompileJobTests.CompileBehindChecks("namespace Demo;\ninterface\ntype\n  IA = public interface\n    method Foo: String;\n  end;\n  IB = public interface(IA)\n  end;\n  Item = public class(IB, IA)\n  end;\nimplementation\nend.")));
        // an interface among its own ancestors is refused, as a class among its parents (each walk up them would not end)
        Assert.Equal(new[] { "demo.pas(4) : msgStringError : (PE25) ecRecursivelyUsedType2 Demo.IA" }, CompileJobTests.Messages(CompileJobTests.CompileBehindChecks(
            "namespace Demo;\ninterface\ntype\n  IA = public interface(IB)\n  end;\n  IB = public interface(IA)\n  end;\nimplementation\nend.")));
        Assert.Equal(new[] { "demo.pas(7) : msgStringWarning : (PW13) ewNonAbstractClassDoesNotImplementMethod Demo.IGreeter.Hello Demo.Base" }, CompileJobTests.Messages(CompileJobTests.CompileBehindChecks(
            "namespace Demo;\ninterface\ntype\n  IGreeter = public interface\n    method Hello: String;\n  end;\n  Base = public abstract class(IGreeter)\n  public\n    method Hello: String; virtual; abstract;\n  end;\nimplementation\nend.")));
    }

    // A class method named through a value (a call, an array's element) runs the value first, then the method on the type.
    [Fact]
    public void AClassMethodNamedThroughAValueEvaluatesTheValue()
    {
        Assert.Equal("mhm22", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Make: Program;\n" +
            "    class method Hello;\n    class method Two: Int32;\n    class method Main;\n  end;\nimplementation\nclass method Program.Make: Program;\nbegin\n" +
            "  System.Console.Write('m');\n  result := new Program;\nend;\nclass method Program.Hello;\nbegin\n  System.Console.Write('h');\nend;\n" +
            "class method Program.Two: Int32;\nbegin\n  result := 2;\nend;\nclass method Program.Main;\nvar a: array of Program := new Program[1];\nbegin\n" +
            "  Make.Hello;\n  System.Console.Write(Make.Two.ToString + a[0].Two.ToString);\nend;\nend."));
    }

    // A virtual class method is its class's metaclass's: its override runs when called through the descendant's name, a Base's metaclass, or a class of Base holding Derived;
    // a class only a class of names has its metaclass too, whose New runs the descendant's virtual constructor; an abstract class's New raises "Abstract Class".
    [Fact]
    public void AVirtualClassMethodsOverrideRunsThroughTheDescendant()
    {
        const string main = "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nclass method Program.Main;\nvar c: BaseClass := Derived;\nbegin\n  System.Console.Write(";
        Assert.Equal("abbb", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Base = public class\n  public\n    class method Make: String; virtual;\n  end;\n  BaseClass = class of Base;\n" +
            "  Derived = public class(Base)\n  public\n    class method Make: String; override;\n  end;\n" + main + "Base.Make + Derived.Make + new Derived().GetMetaClass.Make + c.Make);\nend;\n" +
            "class method Base.Make: String;\nbegin\n  result := 'a';\nend;\nclass method Derived.Make: String;\nbegin\n  result := 'b';\nend;\nend."));
        Assert.Equal("b", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Base = public class\n  public\n    constructor; virtual;\n    method Name: String; virtual;\n  end;\n  BaseClass = class of Base;\n" +
            "  Derived = public class(Base)\n  public\n    constructor; override;\n    method Name: String; override;\n  end;\n" + main + "c.New.Name);\nend;\n" +
            "constructor Base;\nbegin\nend;\nconstructor Derived;\nbegin\nend;\nmethod Base.Name: String;\nbegin\n  result := 'a';\nend;\nmethod Derived.Name: String;\nbegin\n  result := 'b';\nend;\nend."));
        Assert.Equal("bAbstract Class", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Base = public abstract class\n  public\n    constructor; virtual;\n    method Name: String; virtual;\n  end;\n  BaseClass = class of Base;\n" +
            "  Derived = public class(Base)\n  public\n    constructor; override;\n    method Name: String; override;\n  end;\n" + main + "c.New.Name);\n  c := Base;\n" +
            "  try\n    System.Console.Write(c.New.Name);\n  except\n    on E: Exception do System.Console.Write(E.Message);\n  end;\nend;\n" +
            "constructor Base;\nbegin\nend;\nconstructor Derived;\nbegin\nend;\nmethod Base.Name: String;\nbegin\n  result := 'a';\nend;\nmethod Derived.Name: String;\nbegin\n  result := 'b';\nend;\nend."));
    }

    // An interface's property accessor is abstract (an imported interface's too); the class's getter takes its slot (virtual, final), or is reported missing.
    [Fact]
    public void AClassPropertyIsReadThroughItsInterface()
    {
        const string head = "namespace Demo;\ninterface\ntype\n  INamed = public interface\n    property Name: String read;\n  end;\n  Person = public class(INamed)\n  private\n    fName: String;\n  public\n    constructor;\n";
        Assert.Equal(new[] { "demo.pas(7) : msgStringError : (PE67) ecPropertyGetterNotImplemented Demo.INamed.Name" },
            CompileJobTests.Messages(CompileJobTests.CompileBehindChecks(head + "  end;\nimplementation\nconstructor Person;\nbegin\nend;\nend.")));
        Assert.Equal("Ann", ConstructorCallTests.Run(head +
            "    property Name: String read fName;\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "constructor Person;\nbegin\n  fName := 'Ann';\nend;\nclass method Program.Main;\nvar g: INamed := new Person;\nbegin\n  System.Console.Write(g.Name);\nend;\nend."));
        // an imported interface's property left out is reported once, as a source interface's
        Assert.Equal(new[] { "demo.pas(4) : msgStringError : (PE67) ecPropertyGetterNotImplemented System.Collections.IEnumerator.Current" },
            CompileJobTests.Messages(CompileJobTests.CompileBehindChecks("namespace Demo;\ninterface\ntype\n  Walker = public class(System.Collections.IEnumerator)\n  public\n    method MoveNext: Boolean;\n    method Reset;\n  end;\nimplementation\n" +
            "method Walker.MoveNext: Boolean;\nbegin\nend;\nmethod Walker.Reset;\nbegin\nend;\nend.")));
        // so does the property of an interface's ancestor (IVessel = interface(INamed)), read through each, or reported missing
        const string fleet = "namespace Demo;\ninterface\ntype\n  INamed = public interface\n    property Caption: String read;\n    method Rank: Integer;\n  end;\n" +
            "  IVessel = public interface(INamed)\n    method Tons: Integer;\n  end;\n  Ferry = public class(IVessel)\n  public\n    method Rank: Integer;\n    method Tons: Integer;\n";
        const string bodies = "method Ferry.Rank: Integer;\nbegin\n  result := 2;\nend;\nmethod Ferry.Tons: Integer;\nbegin\n  result := 900;\nend;\n";
        Assert.Equal(new[] { "demo.pas(11) : msgStringError : (PE67) ecPropertyGetterNotImplemented Demo.INamed.Caption" },
            CompileJobTests.Messages(CompileJobTests.CompileBehindChecks(fleet + "  end;\nimplementation\n" + bodies + "end.")));
        Assert.Equal("Skye 2 900", ConstructorCallTests.Run(fleet + "    property Caption: String read 'Skye';\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" + bodies +
            "class method Program.Main;\nvar v: IVessel := new Ferry;\n    n: INamed := v;\nbegin\n  if v.Caption = n.Caption then System.Console.Write(n.Caption + ' ' + n.Rank.ToString + ' ' + v.Tons.ToString);\nend;\nend."));
        // so does a generic interface's (IBox<String> = interface(IHas<String>)), read through each, or reported missing
        const string pantry = "namespace Demo;\ninterface\ntype\n  IHas<T> = public interface\n    property Value: T read;\n  end;\n  IBox<T> = public interface(IHas<T>)\n    method Count: Integer;\n  end;\n" +
            "  Jar = public class(IBox<String>)\n  public\n    method Count: Integer;\n";
        Assert.Equal(new[] { "demo.pas(10) : msgStringError : (PE67) ecPropertyGetterNotImplemented Demo.IHas`1.Value" },
            CompileJobTests.Messages(CompileJobTests.CompileBehindChecks(pantry + "  end;\nimplementation\nmethod Jar.Count: Integer;\nbegin\nend;\nend.")));
        Assert.Equal("jar: jam jam 4", ConstructorCallTests.Run(pantry + "    property Value: String read 'jam';\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "method Jar.Count: Integer;\nbegin\n  result := 4;\nend;\nclass method Program.Main;\nvar b: IBox<String> := new Jar;\n    h: IHas<String> := b;\nbegin\n  System.Console.Write('jar: ' + b.Value + ' ' + h.Value + ' ' + b.Count.ToString);\nend;\nend."));

        // A property written through an interface (the unit's, IList's indexer) calls its abstract setter virtually, as a statement too.
        Assert.Equal("9 5", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  IValue = public interface\n    property Value: Integer read write;\n  end;\n  Cell = public class(IValue)\n  private\n    fV: Integer;\n  public\n    property Value: Integer read fV write fV;\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nclass method Program.Main;\nvar v: IValue := new Cell;\n    l: System.Collections.IList := new System.Collections.ArrayList;\nbegin\n" +
            "  v.Value := 9;\n  l.Add(1);\n  l[0] := 5;\n  System.Console.Write(v.Value.ToString + ' ' + l[0].ToString);\nend;\nend."));
        // A write-only property's setter takes the property's visibility (no PW10 that no accessor matches it).
        Assert.Empty(CompileJobTests.Messages(CompileJobTests.CompileBehindChecks("namespace Demo;\ninterface\ntype\n  Cell = public class\n  private\n    method SetName(s: String);\n  public\n    property Name: String write SetName;\n  end;\n" +
            "implementation\nmethod Cell.SetName(s: String);\nbegin\nend;\nend.")));
        // an interface's getter and method are met by those an imported parent declares (ArrayList's Count; Object's ToString, spelt otherwise: a forwarding stub)
        Assert.Equal("Demo.Bag 1", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  IShow = public interface\n    method tostring: String;\n    property Count: Integer read;\n  end;\n" +
            "  Bag = public class(System.Collections.ArrayList, IShow)\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Main;\nvar b: Bag := new Bag;\n    s: IShow := b;\nbegin\n  b.Add(1);\n  System.Console.Write(s.tostring + ' ' + s.Count.ToString);\nend;\nend."));
        // an imported interface's getter (IEnumerator.get_Current) is met by the class's property
        Assert.Equal("one", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Once = public class(System.Collections.IEnumerator)\n  public\n    method MoveNext: Boolean;\n    method Reset;\n    property Current: Object read 'one';\n  end;\n" +
            "  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\nmethod Once.MoveNext: Boolean;\nbegin\nend;\nmethod Once.Reset;\nbegin\nend;\n" +
            "class method Program.Main;\nvar e: System.Collections.IEnumerator := new Once;\nbegin\n  System.Console.Write(e.Current);\nend;\nend."));
    }

    // An event is found on its class (HasEvent); += and -= are scanned as such and call its add_ and remove_ (built when first used);
    // inside its class it is read and raised through its private storage field; a handler named (+= OnClick) or taken (-= @OnClick) is the method as the event's delegate.
    [Fact]
    public void AnEventIsAddedToRaisedAndRemovedFrom()
    {
        Assert.Equal("clicked;", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Notify = public delegate(msg: String);\n  Button = public class\n  public\n    event Clicked: Notify;\n    method Click;\n  end;\n" +
            "  Program = public class\n  public\n    class method OnClick(msg: String);\n    class method Main;\n  end;\nimplementation\nmethod Button.Click;\nbegin\n  if assigned(Clicked) then\n    Clicked('clicked');\nend;\n" +
            "class method Program.OnClick(msg: String);\nbegin\n  System.Console.Write(msg + ';');\nend;\nclass method Program.Main;\nvar b: Button := new Button;\nbegin\n" +
            "  b.Click;\n  b.Clicked += OnClick;\n  b.Click;\n  b.Clicked -= @OnClick;\n  b.Click;\nend;\nend."));
        // A class's event takes the slots of an interface's (IRinger's, an ancestor of IBell), to which += and -= through the interface are virtual calls.
        Assert.Equal("ding", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  IRinger = public interface\n    event Rang: EventHandler;\n  end;\n  IBell = public interface(IRinger)\n  end;\n" +
            "  Doorbell = public class(IBell)\n  public\n    event Rang: EventHandler;\n    method Press;\n  end;\n  Program = public class\n  public\n    class method Ding(sender: Object; e: EventArgs);\n    class method Main;\n  end;\nimplementation\n" +
            "method Doorbell.Press;\nbegin\n  if Rang <> nil then Rang(self, EventArgs.Empty);\nend;\nclass method Program.Ding(sender: Object; e: EventArgs);\nbegin\n  System.Console.Write('ding');\nend;\n" +
            "class method Program.Main;\nvar d: Doorbell := new Doorbell;\n    b: IBell := d;\nbegin\n  b.Rang += Ding;\n  d.Press;\n  b.Rang -= Ding;\n  d.Press;\nend;\nend."));
        // An interface's event is abstract, as its methods are: its accessors have no body and no storage.
        Assert.Equal("True 0", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  INotifier = public interface\n    event Fired: EventHandler;\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Main;\nbegin\n  System.Console.Write(typeOf(INotifier).GetEvent('Fired').GetAddMethod.IsAbstract.ToString + ' ' + typeOf(INotifier).GetFields(System.Reflection.BindingFlags.NonPublic or System.Reflection.BindingFlags.Instance).Length.ToString);\nend;\nend."));
        // An event's accessors take its section's visibility, as a property's do (a private one's add_ is private).
        Assert.Equal("True True", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Box = public class\n  private\n    event Hidden: EventHandler;\n  public\n    event Shown: EventHandler;\n  end;\n  Program = public class\n  public\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Main;\nbegin\n  System.Console.Write(typeOf(Box).GetMethod('add_Hidden', System.Reflection.BindingFlags.NonPublic or System.Reflection.BindingFlags.Instance).IsPrivate.ToString + ' ' + typeOf(Box).GetMethod('add_Shown').IsPublic.ToString);\nend;\nend."));
        // A generic instance's event (Box<Double>'s Changed: Action<T>) takes a handler for its delegate in the instance's arguments.
        Assert.Equal("now 21.5;", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Box<T> = public class\n  public\n    event Changed: System.Action<T>;\n    method Put(v: T);\n  end;\n" +
            "  Program = public class\n  public\n    class method Show(v: Double);\n    class method Main;\n  end;\nimplementation\nmethod Box<T>.Put(v: T);\nbegin\n  if Changed <> nil then Changed(v);\nend;\n" +
            "class method Program.Show(v: Double);\nbegin\n  System.Console.Write('now ' + v.ToString + ';');\nend;\nclass method Program.Main;\nvar b: Box<Double> := new Box<Double>;\nbegin\n" +
            "  b.Changed += Show;\n  b.Put(21.5);\n  b.Changed -= Show;\n  b.Put(30);\nend;\nend."));
        // A framework class's event (Component.Disposed) is added to and removed from as a source class's is.
        Assert.Equal("gone;", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Program = public class\n  public\n    class method Gone(sender: Object; e: EventArgs);\n    class method Main;\n  end;\nimplementation\n" +
            "class method Program.Gone(sender: Object; e: EventArgs);\nbegin\n  System.Console.Write('gone;');\nend;\nclass method Program.Main;\nvar c: System.ComponentModel.Component := new System.ComponentModel.Component;\n    d: System.ComponentModel.Component := new System.ComponentModel.Component;\nbegin\n" +
            "  c.Disposed += Gone;\n  d.Disposed += Gone;\n  d.Disposed -= Gone;\n  c.Dispose;\n  d.Dispose;\nend;\nend.", typeof(System.ComponentModel.Component).Assembly));
        // A class's event takes a framework interface's slots (INotifyPropertyChanged's); one left out is refused once, as a source interface's.
        const string notify = "namespace Demo;\ninterface\ntype\n  Person = public class(System.ComponentModel.INotifyPropertyChanged)\n  public\n    event PropertyChanged: System.ComponentModel.PropertyChangedEventHandler;\n    method Rename;\n  end;\n" +
            "  Program = public class\n  public\n    class method Changed(sender: Object; e: System.ComponentModel.PropertyChangedEventArgs);\n    class method Main;\n  end;\nimplementation\nmethod Person.Rename;\nbegin\n  if PropertyChanged <> nil then PropertyChanged(self, new System.ComponentModel.PropertyChangedEventArgs('Name'));\nend;\n" +
            "class method Program.Changed(sender: Object; e: System.ComponentModel.PropertyChangedEventArgs);\nbegin\n  System.Console.Write(e.PropertyName + ';');\nend;\nclass method Program.Main;\nvar p: Person := new Person;\n    n: System.ComponentModel.INotifyPropertyChanged := p;\nbegin\n  n.PropertyChanged += Changed;\n  p.Rename;\n  n.PropertyChanged -= Changed;\n  p.Rename;\nend;\nend.";
        Assert.Equal("Name;", ConstructorCallTests.Run(notify, typeof(System.ComponentModel.Component).Assembly));
        Assert.Equal(new[] { "demo.pas(4) : msgStringError : (PE68) ecEventAddMethodNotImplemented System.ComponentModel.INotifyPropertyChanged.PropertyChanged", "demo.pas(4) : msgStringError : (PE69) ecEventRemoveMethodNotImplemented System.ComponentModel.INotifyPropertyChanged.PropertyChanged" },
            CompileJobTests.Messages(CompileJobTests.CompileBehindChecks(notify.Replace("event PropertyChanged", "event Changed"), typeof(System.ComponentModel.Component).Assembly)).FindAll(m => m.StartsWith("demo.pas(4)")));
        // A class event is added to and removed from through its type's name (Base.Ping, Console.CancelKeyPress), the handler named as for an instance's; raised inside a class method, it calls the handler until removed.
        Assert.Equal("ping;ping;end", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Base = public class\n  public\n    class event Ping: EventHandler;\n    class method Fire;\n  end;\n  Program = public class\n  public\n    class method Cancel(sender: Object; e: System.ConsoleCancelEventArgs);\n    class method Heard(sender: Object; e: EventArgs);\n    class method Main;\n  end;\nimplementation\n" +
            "class method Base.Fire;\nbegin\n  if Ping <> nil then Ping(nil, EventArgs.Empty);\nend;\nclass method Program.Cancel(sender: Object; e: System.ConsoleCancelEventArgs);\nbegin\nend;\nclass method Program.Heard(sender: Object; e: EventArgs);\nbegin\n  System.Console.Write('ping;');\nend;\n" +
            "class method Program.Main;\nbegin\n  System.Console.CancelKeyPress += Cancel;\n  System.Console.CancelKeyPress -= Cancel;\n  Base.Fire;\n  Base.Ping += Heard;\n  Base.Fire;\n  Base.Fire;\n  Base.Ping -= Heard;\n  Base.Fire;\n  System.Console.Write('end');\nend;\nend."));
        // Behind a type binding of the implementation section (unsafe class Button;) an event (event and class event are soft keywords) is declared on that class as in its interface.
        Assert.Equal("heard;ping;", ConstructorCallTests.Run("namespace Demo;\ninterface\ntype\n  Button = public class\n  public\n    method Click;\n  end;\n  Program = public class\n  public\n    class method Heard(sender: Object; e: EventArgs);\n    class method Main;\n  end;\n" +
            "implementation\nunsafe class Button;\nevent Clicked: EventHandler;\nclass event Ping: EventHandler;\nmethod Button.Click;\nbegin\n  if Clicked <> nil then Clicked(self, EventArgs.Empty);\n  if Ping <> nil then Ping(nil, EventArgs.Empty);\nend;\n" +
            "class method Program.Heard(sender: Object; e: EventArgs);\nbegin\n  System.Console.Write(iif(sender = nil, 'ping;', 'heard;'));\nend;\nclass method Program.Main;\nvar b: Button := new Button;\nbegin\n  b.Click;\n  b.Clicked += Heard;\n  b.Click;\n  b.Clicked -= Heard;\n  Button.Ping += Heard;\n  b.Click;\nend;\nend."));
    }
}
