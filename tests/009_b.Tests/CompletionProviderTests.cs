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
      "  end;\n" +
      "\n" +
      "implementation\n" +
      "\n" +
      "end.\n";

    [Fact]
    public void QualifiedTypeNameListsTheNamespacesTypes()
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

        // The caret right after "Demo." on the field's type (line 7, column 16, zero-based); the list
        // names a type by its key (TypeReference.Name, upper-case).
        var lList = lProvider.GetCompletions(lDocument, new SourcePosition(7, 16));

        Assert.Equal(new[] { "COUNTER" }, lList.ToArray().Select(i => i.Name).ToArray());
      }
      finally
      {
        File.Delete(lPath);
      }
    }
  }
}
