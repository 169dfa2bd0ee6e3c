using System;
using System.IO;
using System.Linq;
using ParseTree;
using Xunit;

namespace Tests009
{
  public class CompletionProviderTests
  {
    private const string Source =
      "namespace Demo;\n" +
      "\n" +
      "interface\n" +
      "\n" +
      "type\n" +
      "  Counter = public class\n" +
      "  public\n" +
      "    fNext: Counter;\n" +
      "    fLast: Demo.;\n" +
      "    method Add(aValue: Integer): Integer;\n" +
      "  end;\n" +
      "\n" +
      "implementation\n" +
      "\n" +
      "method Counter.Add(aValue: Integer): Integer;\n" +
      "begin\n" +
      "  a;\n" +
      "  fNext.\n" +
      "end;\n" +
      "\n" +
      "end.\n";

    private static string[] Names(BranoMex.Prirara.CodeModel.IDEListItemCollection aList)
    {
      return aList.ToArray().Select(i => i.Name).ToArray();
    }

    /// <summary>The source as a document of the provider (read from a file, its model updated), handed to check.</summary>
    private static void WithDocument(CodeCompletion.CodeCompletionProvider aProvider, string aSource, Action<CodeDocument> aCheck)
    {
      string lPath = Path.Combine(Path.GetTempPath(), "Demo" + Guid.NewGuid().ToString("N") + ".pas");
      File.WriteAllText(lPath, aSource);
      try
      {
        CodeDocument lDocument = aProvider.AddDocument(lPath, false);
        lDocument.ReadSource(0);
        lDocument.Update();
        lDocument.Close();
        aCheck(lDocument);
      }
      finally
      {
        File.Delete(lPath);
      }
    }

    [Fact]
    public void CompletionListsTypesAndMembers()
    {
      var lProvider = new CodeCompletion.CodeCompletionProvider("Prirara", null);
      WithDocument(lProvider, Source, lDocument =>
      {
        // Positions are zero-based. Right after "Demo." on a field's type, the namespace's types
        // are listed by their names as declared.
        Assert.Equal(new[] { "Counter" }, Names(lProvider.GetCompletions(lDocument, new SourcePosition(8, 16))));

        // On a name in the method's body: its parameter, its class's members and the types.
        string[] lInBody = Names(lProvider.GetCompletions(lDocument, new SourcePosition(16, 3)));
        Assert.Contains("aValue", lInBody);
        Assert.Contains("fNext", lInBody);
        Assert.Contains("Counter", lInBody);

        // After "fNext." the members of fNext's type (Counter) are listed.
        Assert.Equal(new[] { "Add", "fLast", "fNext" }, Names(lProvider.GetCompletions(lDocument, new SourcePosition(17, 8))).OrderBy(n => n, StringComparer.Ordinal).ToArray());
      });

      // A body still being written, its "end;" not yet typed (the unit's "end." follows): the
      // body's missing ";" is reported on the body, every message has a place, and the class is
      // still there for the list after "fNext.".
      var lUnfinished = new CodeCompletion.CodeCompletionProvider("Prirara", null);
      WithDocument(lUnfinished, Source.Replace("  fNext.\nend;\n", "  fNext.\n\n"), lDocument =>
      {
        Assert.All(lDocument.Unit.Messages.Cast<CompilerMessage>(), m => m.Element.GetStartPoint());
        Assert.Equal(new[] { "Add", "fLast", "fNext" }, Names(lUnfinished.GetCompletions(lDocument, new SourcePosition(17, 8))).OrderBy(n => n, StringComparer.Ordinal).ToArray());
      });

      // A property without its type (the ":" is missing): reported on the property, with a place,
      // and the class is still there for the list after "Demo.".
      var lNoType = new CodeCompletion.CodeCompletionProvider("Prirara", null);
      WithDocument(lNoType, Source.Replace("    method Add", "    property Last read fLast;\n    method Add"), lDocument =>
      {
        Assert.All(lDocument.Unit.Messages.Cast<CompilerMessage>(), m => m.Element.GetStartPoint());
        Assert.Equal(new[] { "Counter" }, Names(lNoType.GetCompletions(lDocument, new SourcePosition(8, 16))));
      });

      // A buffer that ends right after "constructor" in the implementation (no class name yet):
      // the caret there gets the list the same text gets with the unit's "end." after it.
      string lCut = Source.Substring(0, Source.IndexOf("method Counter.Add")) + "constructor";
      string[] lMidFile = null;
      var lMid = new CodeCompletion.CodeCompletionProvider("Prirara", null);
      WithDocument(lMid, lCut + "\n\nend.\n", lDocument => lMidFile = Names(lMid.GetCompletions(lDocument, new SourcePosition(14, 11))));
      var lAtEnd = new CodeCompletion.CodeCompletionProvider("Prirara", null);
      WithDocument(lAtEnd, lCut, lDocument => Assert.Equal(lMidFile, Names(lAtEnd.GetCompletions(lDocument, new SourcePosition(14, 11)))));
    }

    private const string StringSource =
      "namespace Demo;\n" +
      "\n" +
      "interface\n" +
      "\n" +
      "uses\n" +
      "  System;\n" +
      "\n" +
      "type\n" +
      "  Counter = public class\n" +
      "  public\n" +
      "    fName: String;\n" +
      "    method Add(aValue: Integer): Integer;\n" +
      "    class method Make: Counter;\n" +
      "    method Other;\n" +
      "  end;\n" +
      "\n" +
      "implementation\n" +
      "\n" +
      "method Counter.Add(aValue: Integer): Integer;\n" +
      "begin\n" +
      "  fName.\n" +
      "end;\n" +
      "\n" +
      "class method Counter.Make: Counter;\n" +
      "begin\n" +
      "  var s: String;\n" +
      "  s.\n" +
      "end;\n" +
      "\n" +
      "method Counter.Other;\n" +
      "begin\n" +
      "  Counter.\n" +
      "end;\n" +
      "\n" +
      "end.\n";

    /// <summary>Parameter hints after a call's "(": the kinds the walk reads are the parser's (ParenthesisNode, ArgumentList).</summary>
    [Fact]
    public void ParameterHintsAfterTheOpeningParenthesisOfACall()
    {
      var lProvider = new CodeCompletion.CodeCompletionProvider("Prirara", null);
      WithDocument(lProvider, Source.Replace("  a;\n", "  Add(\n"), lDocument =>
      {
        var lHints = lProvider.GetParameterHints(lDocument, new SourcePosition(16, 6));
        Assert.Equal(1, lHints.Count);
      });
      // A var parameter of a source method: its hint says so.
      var lVar = new CodeCompletion.CodeCompletionProvider("Prirara", null);
      WithDocument(lVar, Source.Replace("aValue: Integer", "var aValue: Integer").Replace("  a;\n", "  Add(\n"), lDocument =>
        Assert.StartsWith("var aValue: ", lVar.GetParameterHints(lDocument, new SourcePosition(16, 6)).Cast<MethodSignature>().Single().Parameters[0].Text));
      // A call that is the value of a local whose type it gives ("var n := fTitle.Substring("): each overload once.
      lProvider.RebuildAssemblies();
      WithDocument(lProvider, BookSource.Replace("%s", "var n := fTitle.Substring("), lDocument =>
      {
        Assert.Equal(2, lProvider.GetParameterHints(lDocument, new SourcePosition(19, 28)).Count);
      });
    }

    [Fact]
    public void CompletionListsMembersOfAnImportedType()
    {
      var lProvider = new CodeCompletion.CodeCompletionProvider("Prirara", null);
      // Loads the framework's types (mscorlib), so String is found through "uses System".
      lProvider.RebuildAssemblies();
      WithDocument(lProvider, StringSource, lDocument =>
      {
        // After "fName." String's public instance members are listed, without its constructors
        // and accessor methods.
        string[] lNames = Names(lProvider.GetCompletions(lDocument, new SourcePosition(20, 8)));
        Assert.Contains("Substring", lNames);
        Assert.Contains("Length", lNames);
        Assert.DoesNotContain(".ctor", lNames);
        Assert.DoesNotContain("get_Length", lNames);
        Assert.DoesNotContain("Format", lNames);

        // A local of a var statement: its type's members.
        Assert.Contains("Substring", Names(lProvider.GetCompletions(lDocument, new SourcePosition(26, 4))));

        // After the class's name only its class (static) members: "class method Make".
        Assert.Equal(new[] { "Make" }, Names(lProvider.GetCompletions(lDocument, new SourcePosition(31, 10))));

        // The type of a field and of a local as expressions (ResolveExpressionType), as declaring
        // a method from a call types its arguments.
        foreach (var lAt in new[] { new SourcePosition(20, 3), new SourcePosition(26, 3) })
        {
          SyntaxNode lName = lDocument.Unit.Find(lAt);
          Assert.Equal("System.String", lProvider.ResolveExpressionType(lProvider.GetContext(lDocument, lName, false, false), (ParseNode)lName.Parent, null)?.FullName);
        }
      });

      // A constant of the method's const section: its type's members.
      WithDocument(lProvider, StringSource.Replace("begin\n  var s: String;", "const s = 'abc';\nbegin"), lDocument =>
        Assert.Contains("Substring", Names(lProvider.GetCompletions(lDocument, new SourcePosition(26, 4)))));

      // In the uses clause after "System.": System's namespaces.
      WithDocument(lProvider, StringSource.Replace("  System;", "  System.;"), lDocument =>
        Assert.Contains("Collections", Names(lProvider.GetCompletions(lDocument, new SourcePosition(5, 9)))));

      // The methods of a type that fit a delegate: a type name that names no type has none.
      Assert.NotNull(lProvider.FindType("SYSTEM.EVENTHANDLER"));
      Assert.Empty(lProvider.GetCompatibleMethods("NoSuchType", "System", "EventHandler"));
    }

    /// <summary>A reference's XML documentation (loaded beside it) is read on the work queue, with no UI culture set, and its summaries are found by id.</summary>
    [Fact]
    public void ReferenceDocumentationIsReadInTheBackground()
    {
      string lPath = Path.Combine(Path.GetTempPath(), "Doc" + Guid.NewGuid().ToString("N") + ".xml");
      File.WriteAllText(lPath, "<?xml version=\"1.0\"?>\n<doc>\n  <members>\n    <member name=\"M:Demo.Counter.Add(System.Int32)\">\n      <summary>Adds a value.</summary>\n    </member>\n  </members>\n</doc>\n");
      var lCache = BranoMex.Prirara.CodeModel.XmlDocCache.GetInstance();
      try
      {
        lCache.PreloadDocs(lPath);
        var lWatch = System.Diagnostics.Stopwatch.StartNew();
        string lSummary = "";
        while (lSummary == "" && lWatch.ElapsedMilliseconds < 10000)
        {
          System.Threading.Thread.Sleep(20);
          lSummary = lCache.GetSummary("M:Demo.Counter.Add(System.Int32)");
        }
        Assert.Equal("Adds a value.", lSummary.Trim());
      }
      finally
      {
        lCache.Clear();
        File.Delete(lPath);
      }
    }

    private const string BookSource =
      "namespace Books;\n" +
      "\n" +
      "interface\n" +
      "\n" +
      "uses\n" +
      "  System;\n" +
      "\n" +
      "type\n" +
      "  Book = public class\n" +
      "  private\n" +
      "    fTitle: String;\n" +
      "  public\n" +
      "    method Describe(aPrefix: String): String;\n" +
      "  end;\n" +
      "\n" +
      "implementation\n" +
      "\n" +
      "method Book.Describe(aPrefix: String): String;\n" +
      "begin\n" +
      "  %s\n" +
      "end;\n" +
      "\n" +
      "end.\n";

    /// <summary>In an expression of a method body (after "result := "): what is in scope there, no statement keywords; after "self." the class's members.</summary>
    [Fact]
    public void CompletionInAnExpressionListsWhatIsInScope()
    {
      var lProvider = new CodeCompletion.CodeCompletionProvider("Prirara", null);
      lProvider.RebuildAssemblies();
      foreach (string lLine in new[] { "result := aPrefix + fTitle;", "result := " })
        WithDocument(lProvider, BookSource.Replace("%s", lLine), lDocument =>
        {
          string[] lNames = Names(lProvider.GetCompletions(lDocument, new SourcePosition(19, 12)));
          foreach (string lName in new[] { "aPrefix", "result", "self", "fTitle", "Describe" })
            Assert.Contains(lName, lNames);
          foreach (string lKeyword in new[] { "begin", "case", "for", "var" })
            Assert.DoesNotContain(lKeyword, lNames);
        });
      // A statement's place (a blank line of a nested begin ... end, after "then ", after a bare "with "): the statement keywords, then what is in scope.
      WithDocument(lProvider, BookSource.Replace("%s", "var n: Integer; begin\n    \n  end; if aPrefix = '' then with "), lDocument =>
      {
        foreach (SourcePosition lAt in new[] { new SourcePosition(20, 4), new SourcePosition(21, 28), new SourcePosition(21, 33) })
          Assert.Empty(new[] { "begin", "case", "aPrefix", "n", "result", "self", "fTitle", "Describe" }.Except(Names(lProvider.GetCompletions(lDocument, lAt))));
      });
      // A local's type half typed ("var q: St"): the types, not the class's members.
      WithDocument(lProvider, BookSource.Replace("%s", "var q: St"), lDocument =>
      {
        string[] lNames = Names(lProvider.GetCompletions(lDocument, new SourcePosition(19, 11)));
        Assert.Contains("Book", lNames);
        Assert.DoesNotContain("fTitle", lNames);
      });
      WithDocument(lProvider, BookSource.Replace("%s", "result := self."), lDocument =>
      {
        Assert.Equal(new[] { "Describe", "fTitle" }, Names(lProvider.GetCompletions(lDocument, new SourcePosition(19, 17))).OrderBy(n => n, StringComparer.Ordinal).ToArray());
      });
      // A generic method's body (Heavier<T>(a, b: T): T where T is IComparable): after "a." the members of a T (its constraint's and
      // Object's), after "result := " its parameters and T; its parameters are of type T.
      string lGeneric = BookSource.Replace("Book", "Scale").Replace("Describe(aPrefix: String): String;", "Heavier<T>(a, b: T): T;").Replace("T): T;\n  end;", "T): T; where T is IComparable;\n  end;");
      WithDocument(lProvider, lGeneric.Replace("%s", "if a.CompareTo(b) >= 0 then result := a else result := b;"), lDocument =>
      {
        Assert.Equal(new[] { "CompareTo", "Equals", "GetHashCode", "GetType", "ToString" }, Names(lProvider.GetCompletions(lDocument, new SourcePosition(19, 7))).OrderBy(n => n, StringComparer.Ordinal).ToArray());
        string[] lNames = Names(lProvider.GetCompletions(lDocument, new SourcePosition(19, 40)));
        foreach (string lName in new[] { "a", "b", "result", "self", "T", "fTitle" })
          Assert.Contains(lName, lNames);
        CoreModel.MemberEntry[] lMembers = null;
        lProvider.FindType(null, null, lDocument, "SCALE").GetMembers(ref lMembers);
        var lHeavier = (CoreModel.MethodSymbol)lMembers.Single(m => m.Name == "Heavier<T>").Target;
        Assert.Equal(new[] { "T", "T" }, Enumerable.Range(0, lHeavier.ParameterCount).Select(i => lHeavier.GetParameter(i).Type.Name).ToArray());
      });
      // A generic class's body (Box<T>): its own T types its field, parameters and result, after "aItem." a T's members (Object's).
      string lBox = BookSource.Replace("Book = ", "Box<T> = ").Replace("fTitle: String;", "Item: T;").Replace("method Describe(aPrefix: String): String;", "method Put(aItem: T); method Take: T;").Replace("method Book.Describe(aPrefix: String): String;", "method Box<T>.Put(aItem: T);");
      WithDocument(lProvider, lBox.Replace("%s", "aItem."), lDocument =>
      {
        Assert.Equal(new[] { "Equals", "GetHashCode", "GetType", "ToString" }, Names(lProvider.GetCompletions(lDocument, new SourcePosition(19, 8))).OrderBy(n => n, StringComparer.Ordinal).ToArray());
        CoreModel.TypeReference lBoxType = lProvider.FindType(null, null, lDocument, "BOX`1");
        CoreModel.MemberEntry[] lMembers = null;
        lBoxType.GetMembers(ref lMembers);
        CoreModel.TypeReference[] lTypes = { ((CodeCompletion.FieldMember)lMembers.Single(m => m.Name == "Item").Target).ResolvedType, ((CoreModel.MethodSymbol)lMembers.Single(m => m.Name == "Put").Target).GetParameter(0).Type, ((CoreModel.MethodSymbol)lMembers.Single(m => m.Name == "Take").Target).Result.Type };
        Assert.All(lTypes, t => Assert.Same(lBoxType.GetGenericParameter(0), t));
        Assert.Equal(new[] { "T", "GenericParameter" }, new[] { lTypes[0].Name, lTypes[0].Kind.ToString() });
      });
      // A type nested in the class (Tail nested in Zoo), on a name and at the start of an empty line: by its own name.
      string lZoo = BookSource.Replace("Book", "Zoo").Replace("  end;\n\nimplementation", "  end;\n  Tail nested in Zoo = public class end;\nimplementation");
      foreach (string lLine in new[] { "T", "" })
        WithDocument(lProvider, lZoo.Replace("%s", lLine), lDocument =>
        {
          string[] lNames = Names(lProvider.GetCompletions(lDocument, new SourcePosition(19, 2 + lLine.Length)));
          Assert.Contains("Tail", lNames);
          Assert.DoesNotContain("Zoos.Tail", lNames);
        });
    }

    private const string ChainSource =
      "namespace Demo;\n" +
      "\n" +
      "interface\n" +
      "\n" +
      "uses\n" +
      "  System;\n" +
      "\n" +
      "type\n" +
      "  Shape = public class\n" +
      "  public\n" +
      "    fName: String;\n" +
      "    fItems: array of String; const K = 'abc';\n" +
      "    property Name: String read fName;\n" +
      "    method Area: Double; virtual;\n" +
      "    method Get(i: Integer): String; class property Main: Shape read fMain;\n" +
      "  end;\n" +
      "  Circle = public class(Shape)\n" +
      "  public\n" +
      "    Radius: Integer;\n" +
      "    method Area: Double; override;\n" +
      "  end;\n" +
      "  Genre = enum (Novel, Poem); IShape = public interface method Size: Integer; end;\n" +
      "\n" +
      "implementation\n" +
      "\n" +
      "method Circle.Area: Double;\n" +
      "begin\n" +
      "  %s\n" +
      "end;\n" +
      "\n" +
      "end.\n";

    [Theory]
    // An inherited property's type; a call's result in a chain; an alias type (Integer = Int32); an array; a string literal's type (through a local, right before the dot); a generic instance;
    // an element of a local's and of a field's array; an enum value (its enum's members and System.Enum's);
    // a namespace-qualified type (its static members) and a value of it; a namespace (its types and namespaces);
    // a for-each loop's variable (its declared type); an intrinsic's result (assigned: a Boolean); a value of an interface (its members are public);
    // a class's name (its class property); a class constant (its type's members), and a class's name (its constant);
    // a cast written as a call (Shape(self): its instance members); the resource of a using statement.
    [InlineData("Name.", "Substring")]
    [InlineData("fName.Substring(1).", "Substring")]
    [InlineData("Name.Length.", "CompareTo")]
    [InlineData("Radius.", "CompareTo")]
    [InlineData("Get(1).", "Substring")]
    [InlineData("var a: array of Shape; a.", "Rank")]
    [InlineData("var s := 'abc'; s.", "Substring")]
    [InlineData("fName := 'abc'.", "Substring")]
    [InlineData("var l: System.Collections.Generic.List<Shape>; l.", "Add")]
    [InlineData("var a: array of Shape; a[0].", "Area")]
    [InlineData("fItems[0].", "Substring")]
    [InlineData("Genre.Novel.", "CompareTo")]
    [InlineData("System.String.", "Format")]
    [InlineData("System.DayOfWeek.Monday.", "CompareTo")]
    [InlineData("System.Collections.", "Generic")]
    [InlineData("for each s: String in fItems do s.", "Substring")]
    [InlineData("assigned(fName).", "CompareTo")]
    [InlineData("var s: IShape; s.", "Size")]
    [InlineData("Shape.", "Main")]
    [InlineData("K.", "Substring")]
    [InlineData("Shape.", "K")]
    [InlineData("Shape(self).", "Name")]
    [InlineData("using fName.", "Substring")]
    public void CompletionFollowsMemberChains(string aLine, string aExpected)
    {
      var lProvider = new CodeCompletion.CodeCompletionProvider("Prirara", null);
      lProvider.RebuildAssemblies();
      WithDocument(lProvider, ChainSource.Replace("%s", aLine), lDocument =>
      {
        Assert.Contains(aExpected, Names(lProvider.GetCompletions(lDocument, new SourcePosition(27, 2 + aLine.Length))));
      });
    }
  }
}
