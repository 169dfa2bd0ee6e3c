using System;
using System.Diagnostics;
using System.Linq;
using Xunit;

namespace CodeModel.Tests
{
  // The code model's job: a document's text is parsed on the update thread, its types are taken
  // into the project's model, and a name lookup finds a declared class with its members and the
  // implementation of its method.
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
      var provider = new a.CodeCompletionProvider("Pascal", null);
      b.CodeDocument document = provider.AddDocument("Demo.pas", false);
      b.UpdateQueue.Start();
      try
      {
        document.Text = Source;
        Stopwatch watch = Stopwatch.StartNew();
        while (document.Items.Count == 0 && watch.ElapsedMilliseconds < 20000)
          System.Threading.Thread.Sleep(20);
      }
      finally
      {
        b.UpdateQueue.Stop();
      }

      Assert.NotNull(document.Unit);
      Assert.Empty(document.Unit.Messages);

      ڄ.TypeReference type = provider.FindType(null, null, document, "TFOO");
      Assert.NotNull(type);
      Assert.Equal("Demo.TFoo", type.FullName);

      ڄ.MemberEntry[] members = null;
      type.GetMembers(ref members);
      Assert.Equal(new[] { "fCount", "Bar", "Count" }, members.Select(m => m.Name).ToArray());
      Assert.Equal(System.Reflection.MemberTypes.Property, members[2].MemberType);

      ڄ.MethodSymbol bar = (ڄ.MethodSymbol)members[1].Target;
      Assert.Equal(1, bar.ParameterCount);
      b.MethodDeclaration implementation = ((a.ICodeElement)bar).Scope;
      Assert.NotNull(implementation);
      Assert.Equal("TFoo.Bar", implementation.Header.Name.GetString(false));
    }
  }
}
