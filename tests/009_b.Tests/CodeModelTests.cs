using System;
using System.Linq;
using Xunit;

namespace CodeModel.Tests
{
  // The code model's job: a document's text is parsed (as the update thread does it), its types
  // are taken into the project's model, and a name lookup finds a declared class with its members
  // and the implementation of its method.
  public class CodeModelTests
  {
    private const string Source =
      "namespace Demo;\n" +
      "\n" +
      "interface\n" +
      "\n" +
      "type\n" +
      "  TFoo = public class\n" +
      "  private\n" +
      "    fCount: Integer;\n" +
      "  public\n" +
      "    method Bar(x: Integer): String;\n" +
      "    property Count: Integer read fCount;\n" +
      "  end;\n" +
      "\n" +
      "implementation\n" +
      "\n" +
      "method TFoo.Bar(x: Integer): String;\n" +
      "begin\n" +
      "  result := 'a';\n" +
      "end;\n" +
      "\n" +
      "end.\n";

    [Fact]
    public void ParsedClassIsFoundByNameWithItsMembersAndImplementation()
    {
      var provider = new CodeCompletion.CodeCompletionProvider("Pascal", null);
      ParseTree.CodeDocument document = provider.AddDocument("Demo.pas", false);
      document.Text = Source;
      var parse = System.Threading.Tasks.Task.Run(() => document.Update());
      Assert.True(parse.Wait(20000), "the parse did not end");

      Assert.NotNull(document.Unit);
      Assert.Empty(document.Unit.Messages);
      // Where a new type is inserted: the interface's type section, whose last child is TFoo.
      Assert.True(document.Unit.TypeSection != null, "no type section");

      CoreModel.TypeReference type = provider.FindType(null, null, document, "TFOO");
      Assert.NotNull(type);
      Assert.Equal("Demo.TFoo", type.FullName);

      CoreModel.MemberEntry[] members = null;
      type.GetMembers(ref members);
      Assert.Equal(new[] { "fCount", "Bar", "Count" }, members.Select(m => m.Name).ToArray());
      Assert.Equal(System.Reflection.MemberTypes.Property, members[2].MemberType);

      CoreModel.MethodSymbol bar = (CoreModel.MethodSymbol)members[1].Target;
      Assert.Equal(1, bar.ParameterCount);
      ParseTree.MethodDeclaration implementation = ((CodeCompletion.ICodeElement)bar).Scope;
      Assert.NotNull(implementation);
      Assert.Equal("TFoo.Bar", implementation.Header.Name.GetString(false));

      // A comment and a blank line before "namespace" (the code provider writes such a header) are no error.
      document.Text = "// Demo unit\n\n" + Source;
      Assert.True(System.Threading.Tasks.Task.Run(() => document.Update()).Wait(20000), "the parse did not end");
      Assert.Empty(document.Unit.Messages);

      // A field declaration of two names ("fCount, fSize: Integer;"): each name is a member, the comma none.
      document.Text = Source.Replace("fCount: Integer;", "fCount, fSize: Integer;");
      Assert.True(System.Threading.Tasks.Task.Run(() => document.Update()).Wait(20000), "the parse did not end");
      provider.FindType(null, null, document, "TFOO").GetMembers(ref members);
      Assert.Equal(new[] { "fCount", "fSize", "Bar", "Count" }, members.Select(m => m.Name).ToArray());

      // An event of the class: a member, its type after the colon read as the event's (no field of that name).
      document.Text = Source.Replace("    method Bar", "    event Changed: EventHandler;\n    method Bar");
      Assert.True(System.Threading.Tasks.Task.Run(() => document.Update()).Wait(20000), "the parse did not end");
      Assert.Empty(document.Unit.Messages);
      provider.FindType(null, null, document, "TFOO").GetMembers(ref members);
      Assert.Equal(new[] { "fCount", "Changed", "Bar", "Count" }, members.Select(m => m.Name).ToArray());

      // A property whose name is not typed yet ("property : Integer ..."): reported, and still a member, with no name.
      document.Text = Source.Replace("property Count:", "property :");
      Assert.True(System.Threading.Tasks.Task.Run(() => document.Update()).Wait(20000), "the parse did not end");
      Assert.NotEmpty(document.Unit.Messages);
      provider.FindType(null, null, document, "TFOO").GetMembers(ref members);
      Assert.Equal(new[] { "fCount", "Bar", null }, members.Select(m => m.Name).ToArray());

      // A type alias before the class (Total = Integer;): no error, and the class is still found.
      document.Text = Source.Replace("type\n", "type\n  Total = Integer;\n");
      Assert.True(System.Threading.Tasks.Task.Run(() => document.Update()).Wait(20000), "the parse did not end");
      Assert.Empty(document.Unit.Messages);
      Assert.NotNull(provider.FindType(null, null, document, "TFOO"));

      // A class named with a soft keyword (Order) before it: no error, and both are found.
      document.Text = Source.Replace("type\n", "type\n  Order = public class\n  end;\n");
      Assert.True(System.Threading.Tasks.Task.Run(() => document.Update()).Wait(20000), "the parse did not end");
      Assert.Empty(document.Unit.Messages);
      Assert.NotNull(provider.FindType(null, null, document, "ORDER"));
      Assert.NotNull(provider.FindType(null, null, document, "TFOO"));

      // An attribute section whose last attribute is not named yet ([Obsolete, ]): a lookup by name passes over it.
      document.Text = Source.Replace("  TFoo = public class", "  [Obsolete, ]\n  TFoo = public class");
      Assert.True(System.Threading.Tasks.Task.Run(() => document.Update()).Wait(20000), "the parse did not end");
      ParseTree.AttributeSectionCollection attributes = document.Unit.FindSymbol("tfoo").Attributes;
      Assert.NotNull(attributes.FindAttribute("Obsolete"));
      Assert.Null(attributes.FindAttribute("System.ComponentModel.EditorBrowsable"));
      Assert.Null(attributes.FindAttributes("Conditional"));

      // A type section in the class body ends at the soft keyword after it (event, public): no error, the event is one,
      // and the members after "public" are public.
      document.Text = Source.Replace("    fCount: Integer;\n", "    fCount: Integer;\n    type Grain = Integer;\n    event Changed: EventHandler;\n    type Seed = Integer;\n");
      Assert.True(System.Threading.Tasks.Task.Run(() => document.Update()).Wait(20000), "the parse did not end");
      Assert.Empty(document.Unit.Messages);
      provider.FindType(null, null, document, "TFOO").GetMembers(ref members);
      Assert.Equal(new[] { "fCount", "Changed", "Bar", "Count" }, members.Select(m => m.Name).ToArray());
      Assert.Equal(System.Reflection.MemberTypes.Event, members[1].MemberType);
      Assert.Equal(CoreModel.AccessLevel.Public, members[2].Access);

      // A generic class before it (TG<T> = public class ... end;): no error, it is found by its name and arity with its
      // members, TFoo after it too, and a variable of an instance (lBox: TG<TFoo>) completes with the members.
      string generic = Source.Replace("type\n", "type\n  TG<T> = public class\n  public\n    Item: T;\n    method Put(aItem: T);\n  end;\n");
      document.Text = generic;
      Assert.True(System.Threading.Tasks.Task.Run(() => document.Update()).Wait(20000), "the parse did not end");
      Assert.Empty(document.Unit.Messages);
      provider.FindType(null, null, document, "TG`1").GetMembers(ref members);
      Assert.Equal(new[] { "Item", "Put" }, members.Select(m => m.Name).ToArray());
      Assert.NotNull(provider.FindType(null, null, document, "TFOO"));
      document.Text = generic.Replace("begin\n  result := 'a';", "var\n  lBox: TG<TFoo>;\nbegin\n  lBox.");
      Assert.True(System.Threading.Tasks.Task.Run(() => document.Update()).Wait(20000), "the parse did not end");
      Assert.Equal(new[] { "Item", "Put" }, provider.GetCompletions(document, new ParseTree.SourcePosition(24, 7)).ToArray().Select(i => i.Name).ToArray());

      // Its method's implementation before TFoo's (method TG<T>.Put(aItem: T);): no error, and TFoo.Bar's is still found.
      document.Text = generic.Replace("implementation\n", "implementation\n\nmethod TG<T>.Put(aItem: T);\nbegin\nend;\n");
      Assert.True(System.Threading.Tasks.Task.Run(() => document.Update()).Wait(20000), "the parse did not end");
      Assert.Empty(document.Unit.Messages);
      provider.FindType(null, null, document, "TFOO").GetMembers(ref members);
      Assert.Equal("TFoo.Bar", ((CodeCompletion.ICodeElement)members[1].Target).Scope.Header.Name.GetString(false));
      // and the generic class's method finds its own, whose class is written with its type parameters.
      provider.FindType(null, null, document, "TG`1").GetMembers(ref members);
      Assert.Equal("TG<T>.Put", ((CodeCompletion.ICodeElement)members[1].Target).Scope.Header.Name.GetString(false));

      // Two type parameters (TG<K, V>): known by its arity 2, so a variable of TG<TFoo, TFoo> completes with its members.
      document.Text = generic.Replace("TG<T>", "TG<K, V>").Replace("begin\n  result := 'a';", "var\n  lBox: TG<TFoo, TFoo>;\nbegin\n  lBox.");
      Assert.True(System.Threading.Tasks.Task.Run(() => document.Update()).Wait(20000), "the parse did not end");
      Assert.NotNull(provider.FindType(null, null, document, "TG`2"));
      Assert.Equal(new[] { "Item", "Put" }, provider.GetCompletions(document, new ParseTree.SourcePosition(24, 7)).ToArray().Select(i => i.Name).ToArray());

      // An indexed property of two indexes in one group (Cells[x, y: Integer]): after "Cells[0, 0]." its type's members
      // (the framework's types give the indexes' type).
      provider.RebuildAssemblies();
      document.Text = Source.Replace("    property Count", "    method GetCell(x, y: Integer): TFoo;\n    property Cells[x, y: Integer]: TFoo read GetCell;\n    property Count")
        .Replace("  result := 'a';", "  Cells[0, 0].");
      Assert.True(System.Threading.Tasks.Task.Run(() => document.Update()).Wait(20000), "the parse did not end");
      Assert.Equal(new[] { "Bar", "Cells", "Count", "fCount", "GetCell" }, provider.GetCompletions(document, new ParseTree.SourcePosition(19, 14)).ToArray().Select(i => i.Name).ToArray());
    }

    // A class whose methods carry directives (as 010's compiler reads them after a routine's
    // signature), parsed as the update thread does it: no error, the directives are the methods'
    // modifiers, and a caret in an implementation's body takes the class's method as its member
    // (the unit's FindDeclaration, through the type's FindMember).
    private const string DirectiveSource =
      "namespace Demo;\n" +
      "interface\n" +
      "type\n" +
      "  TShape = public abstract class\n" +
      "  public\n" +
      "    method Area: Double; virtual; abstract;\n" +
      "    method Draw; virtual;\n" +
      "    class method Make: TShape; static;\n" +
      "  end;\n" +
      "  TCircle = public class(TShape)\n" +
      "  public\n" +
      "    method Area: Double; override;\n" +
      "    method Draw; override; final; sealed;\n" +
      "    method Grow(aBy: Integer); reintroduce;\n" +
      "    method Nothing; empty;\n" +
      "  end;\n" +
      "implementation\n" +
      "method TCircle.Grow(aBy: Integer);\n" +      // line 17 (from 0)
      "begin\n" +
      "  Draw;\n" +                                   // line 19
      "end;\n" +
      "end.\n";

    [Fact]
    public void ClassWithMethodDirectivesParsesAndItsMethodsAreFound()
    {
      var provider = new CodeCompletion.CodeCompletionProvider("Pascal", null);
      ParseTree.CodeDocument document = provider.AddDocument("Demo.pas", false);
      document.Text = DirectiveSource;
      var parse = System.Threading.Tasks.Task.Run(() => document.Update());
      Assert.True(parse.Wait(20000), "the parse did not end");
      Assert.Empty(document.Unit.Messages.Cast<ParseTree.CompilerMessage>().Select(m => m.Message + " at line " + (m.Element.GetStartPoint().Line + 1)));

      CoreModel.TypeReference circle = provider.FindType(null, null, document, "TCIRCLE");
      CoreModel.MemberEntry[] members = null;
      circle.GetMembers(ref members);
      Assert.Equal(new[] { "Area", "Draw", "Grow", "Nothing" }, members.Select(m => m.Name).ToArray());
      ParseTree.MethodNode draw = ((ParseTree.Scope)document.Unit.FindSymbol("tcircle")).Members.OfType<ParseTree.MethodNode>().ElementAt(1);
      Assert.True(draw.HasModifier(Tokens.TokenKind.Override) && draw.HasModifier(Tokens.TokenKind.Final), "Draw's directives");

      CodeCompletion.SymbolContext context = provider.GetContext(document, new ParseTree.SourcePosition(19, 3), true, true);
      Assert.Same(members[2].Target, context.Member);
      // A virtual or overriding method is listed like any other.
      var items = new BranoMex.Prirara.CodeModel.IDEListItemCollection();
      provider.GetMembersOf(context, circle, false, items, false);
      var names = items.Cast<ParseTree.CompletionItem>().Select(i => i.Name).ToList();
      Assert.True(names.Contains("Area") && names.Contains("Draw"), "listed: " + string.Join(",", names));
    }

    // A class block of the implementation section ("default class TFoo; ... default;"): read to its
    // closing keyword, which stands once in the tree (after the opening one).
    [Fact]
    public void ClassBlockHoldsItsClosingKeywordOnce()
    {
      var provider = new CodeCompletion.CodeCompletionProvider("Pascal", null);
      ParseTree.CodeDocument document = provider.AddDocument("Demo.pas", false);
      document.Text = "namespace Demo;\ninterface\nimplementation\ndefault class TFoo;\ndefault;\nend.\n";
      Assert.True(System.Threading.Tasks.Task.Run(() => document.Update()).Wait(20000), "the parse did not end");
      Assert.Empty(document.Unit.Messages);
      ParseTree.ClassBlockNode block = FindNodes<ParseTree.ClassBlockNode>(document.Unit).Single();
      Assert.NotNull(block.ClosingKeyword);
      Assert.Equal(2, Enumerable.Range(0, block.ChildCount).Count(i => block[i].GetString(false) == "default"));
    }

    private static System.Collections.Generic.IEnumerable<T> FindNodes<T>(ParseTree.SyntaxNode node) where T : ParseTree.SyntaxNode
    {
      if (node is T found) yield return found;
      for (int i = 0; i < node.ChildCount; i++)
        foreach (T inner in FindNodes<T>(node[i])) yield return inner;
    }

    // Statement and expression forms a method body is made of: each used to hang the parse
    // (a keyword the designator does not read, "result" on the left of ":=") or crash it (a binary
    // expression), or broke it off (a generic type's arguments; the member after "inherited"; a
    // try's third statement), which left the unit unparsed; a using statement's variable left its
    // name out of the tree.
    [Theory]
    [InlineData("result := a + b * 2;")]
    [InlineData("x := new TFoo;")]
    [InlineData("x := typeof(a);")]
    [InlineData("x := String.Format('a');")]
    [InlineData("if not (a > 0) then exit 1 else exit 0;")]
    [InlineData("while result > 100 do result := result - 1;")]
    [InlineData("var l: List<Integer> := new List<Integer>;")]
    [InlineData("inherited constructor('circle');")]
    [InlineData("try a := 1; b := 2; result := a + b; finally a := 0; end;")]
    [InlineData("using l: TFoo := new TFoo do result := l.Sum(a, b);")]
    public void MethodBodyStatementParses(string statement)
    {
      string source =
        "namespace Demo;\ninterface\ntype\n  TFoo = public class\n  public\n    method Sum(a, b: Integer): Integer;\n  end;\n" +
        "implementation\nmethod TFoo.Sum(a, b: Integer): Integer;\nbegin\n  " + statement + "\nend;\nend.\n";
      var provider = new CodeCompletion.CodeCompletionProvider("Pascal", null);
      ParseTree.CodeDocument document = provider.AddDocument("Demo.pas", false);
      document.Text = source;
      var parse = System.Threading.Tasks.Task.Run(() => document.Update());
      Assert.True(parse.Wait(20000), "the parse did not end");
      Assert.Empty(document.Unit.Messages);
      Assert.Single(document.Items);
      // A variable a statement declares (using l: T := e) has its name in the tree, under the statement.
      foreach (ParseTree.Statement node in FindNodes<ParseTree.Statement>(document.Unit))
        if (node.LoopVariables != null)
          Assert.All(node.LoopVariables.Where(v => v.TypeRef != null), v => Assert.Same(node, v.TypeRef.Parent));
    }

    // A body cut off where the text ends, as an editor sees a file being typed (an argument, a
    // "using" with nothing after it, a case's else part, one left open before "until", a
    // repeat's body, a try whose second finally part took its "end", a try's body or part, one
    // left open before "until"): the parse reads to the end without an internal error.
    [Theory]
    [InlineData("inherited constructor('ci")]
    [InlineData("using")]
    [InlineData("begin begin")]
    [InlineData("case a of 1: b; else")]
    [InlineData("repeat case a of 1: b; else b; until a > 0;")]
    [InlineData("repeat a;")]
    [InlineData("try a; finally b; except c; finally d; end;")]
    [InlineData("try a;")]
    [InlineData("try a; finally b;")]
    [InlineData("try a; except on E: Exception do b; c;")]
    [InlineData("repeat try a; finally b; until a > 0;")]
    public void MethodBodyCutOffAtTheEndOfTheTextParses(string statement)
    {
      string source =
        "namespace Demo;\ninterface\ntype\n  TFoo = public class\n  public\n    method Sum(a, b: Integer): Integer;\n  end;\n" +
        "implementation\nmethod TFoo.Sum(a, b: Integer): Integer;\nbegin\n  " + statement;
      var provider = new CodeCompletion.CodeCompletionProvider("Pascal", null);
      ParseTree.CodeDocument document = provider.AddDocument("Demo.pas", false);
      document.Text = source;
      Assert.True(System.Threading.Tasks.Task.Run(() => document.Update()).Wait(20000), "the parse did not end");
      Assert.DoesNotContain(document.Unit.Messages.Cast<ParseTree.CompilerMessage>(), m => m.InnerException != null);
    }

    // The case-label state's chain (012 CaseLabelState) on a class: the resolver's context in a
    // document, a type's static members listed (as an enum's values are), and the type's name as
    // written there.
    [Fact]
    public void StaticMembersAreListedInTheResolverContext()
    {
      string source =
        "namespace Demo;\ninterface\ntype\n  TFoo = public class\n  public\n" +
        "    class method Make: TFoo;\n    method Bar: Integer;\n  end;\n" +
        "implementation\nend.\n";
      var provider = new CodeCompletion.CodeCompletionProvider("Pascal", null);
      ParseTree.CodeDocument document = provider.AddDocument("Demo.pas", false);
      document.Text = source;
      var parse = System.Threading.Tasks.Task.Run(() => document.Update());
      Assert.True(parse.Wait(20000), "the parse did not end");

      CoreModel.TypeReference foo = provider.FindType(null, null, document, "TFOO");
      Assert.True(foo != null, "TFoo not found");
      CodeCompletion.SymbolContext context = provider.GetCodeModel(document, document.Unit, false, false);
      Assert.True(context != null, "no context");

      var items = new BranoMex.Prirara.CodeModel.IDEListItemCollection();
      provider.GetMembersOf(context, foo, true, items, false);
      var names = items.Cast<ParseTree.CompletionItem>().Select(i => i.Name).ToList();
      Assert.Contains("Make", names);
      Assert.DoesNotContain("Bar", names);
      // The unit's own namespace is no used namespace, so the name stays qualified (and reads in
      // the model's upper case: the language ignores case).
      Assert.Equal("Demo.TFoo", provider.FindOriginalText(context, foo), ignoreCase: true);
    }

    // An enum's values, as the case-label state writes one label per value; with and without "enum", with its base type.
    [Theory]
    [InlineData("public enum (Red, Green, Blue) of Byte")]
    [InlineData("(Red, Green, Blue)")]
    public void EnumValuesAreListedForCaseLabels(string definition)
    {
      string source = "namespace Demo;\ninterface\ntype\n  TColor = " + definition + ";\n  TAfter = public class\n  end;\nimplementation\nend.\n";
      var provider = new CodeCompletion.CodeCompletionProvider("Pascal", null);
      ParseTree.CodeDocument document = provider.AddDocument("Demo.pas", false);
      document.Text = source;
      var parse = System.Threading.Tasks.Task.Run(() => document.Update());
      Assert.True(parse.Wait(20000), "the parse did not end");

      CoreModel.TypeReference color = provider.FindType(null, null, document, "TCOLOR");
      Assert.True(color != null, "TColor not found");
      Assert.True(color.IsEnum, "not an enum");
      Assert.True(provider.FindType(null, null, document, "TAFTER") != null, "TAfter not found");
      CodeCompletion.SymbolContext context = provider.GetCodeModel(document, document.Unit, false, false);
      var items = new BranoMex.Prirara.CodeModel.IDEListItemCollection();
      provider.GetMembersOf(context, color, true, items, false);
      var names = items.Cast<ParseTree.CompletionItem>().Select(i => i.Name).ToList();
      Assert.True(names.Contains("Red") && names.Contains("Blue"), "values: " + string.Join(",", names));
      // A value is a static constant of its enum, not an abstract member.
      CoreModel.MemberEntry[] members = null;
      color.GetMembers(ref members);
      var red = (CodeCompletion.EnumValueMember)members.Single(m => m.Name == "Red").Target;
      Assert.True(red.IsStatic);
      Assert.False(red.IsAbstract);
    }
  }
}
