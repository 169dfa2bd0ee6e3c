using System;
using System.IO;
using System.Linq;
using b;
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
      "    fNext: Demo.;\n" +
      "    method Add(aValue: Integer): Integer;\n" +
      "  end;\n" +
      "\n" +
      "implementation\n" +
      "\n" +
      "method Counter.Add(aValue: Integer): Integer;\n" +
      "begin\n" +
      "  a\n" +
      "end;\n" +
      "\n" +
      "end.\n";

    private static string[] Names(BranoMex.Prirara.CodeModel.IDEListItemCollection aList)
    {
      return aList.ToArray().Select(i => i.Name).ToArray();
    }

    [Fact]
    public void CompletionListsTheTypesAndMembersInScope()
    {
      var lProvider = new a.CodeCompletionProvider("Prirara", null);
      string lPath = Path.Combine(Path.GetTempPath(), "Demo" + Guid.NewGuid().ToString("N") + ".pas");
      File.WriteAllText(lPath, Source);
      try
      {
        CodeDocument lDocument = lProvider.AddDocument(lPath, false);
        lDocument.ReadSource(0);
        lDocument.Update();
        lDocument.Close();

        // Positions are zero-based. Right after "Demo." on the field's type, the namespace's
        // types are listed (by their key, TypeReference.Name, upper-case).
        Assert.Equal(new[] { "COUNTER" }, Names(lProvider.GetCompletions(lDocument, new SourcePosition(7, 16))));

        // In the method's body, the members of its class come first, then the types in scope.
        string[] lInBody = Names(lProvider.GetCompletions(lDocument, new SourcePosition(15, 3)));
        Assert.Equal("Add", lInBody[0]);
        Assert.Contains("COUNTER", lInBody);
      }
      finally
      {
        File.Delete(lPath);
      }
    }
  }
}
