using System.Diagnostics;
using Xunit;

namespace CodeModel.Tests
{
  // What the Visual Studio package keeps on a document (named services, the external mark, the
  // link to its provider) and the project's default uses a parsed document picks up.
  public class DocumentServicesTests
  {
    [Fact]
    public void ServicesAreRegisteredReadAndCleared()
    {
      var provider = new CodeCompletion.CodeCompletionProvider("Pascal", null);
      ParseTree.CodeDocument document = provider.AddDocument("Demo.pas", false);
      object generator = new object();
      document.SetService("cfinfo", generator);
      Assert.Same(generator, document.GetProperty("cfinfo"));
      Assert.Null(document.GetProperty("other"));
      document.SetService("cfinfo", null);
      Assert.Null(document.GetProperty("cfinfo"));
      document.SetService("cfinfo", generator);
      document.ClearAttributes();
      Assert.Null(document.GetProperty("cfinfo"));

      Assert.False(document.IsExternal);
      document.IsExternal = true;
      Assert.True(document.IsExternal);

      Assert.Same(provider, document.mParent);
      document.mParent = null;
      Assert.Null(document.mParent);
    }

    [Fact]
    public void DefaultUsesComeBeforeTheDocumentsOwn()
    {
      var provider = new CodeCompletion.CodeCompletionProvider("Pascal", null);
      provider.DefaultUses = "System.Text; System.IO";
      Assert.Equal(new[] { "System.Text", " System.IO" }, provider.DefaultUsesList);
      provider.DefaultUses = "System.Text;System.IO";
      ParseTree.CodeDocument document = provider.AddDocument("Demo.pas", false);
      ParseTree.UpdateQueue.Start();
      try
      {
        document.Text = "namespace Demo;\ninterface\nuses System.Xml, System.Linq;\nimplementation\nend.\n";
        Stopwatch watch = Stopwatch.StartNew();
        while (document.Unit == null && watch.ElapsedMilliseconds < 20000)
          System.Threading.Thread.Sleep(20);
      }
      finally
      {
        ParseTree.UpdateQueue.Stop();
      }
      Assert.Equal(new[] { "System.Text", "System.IO", "System.Xml", "System.Linq" }, document.Usings);
    }

    // The buffer's batch edit (BufferUtil.BeginUpdate .. EndUpdate sets IsUpdating) holds the
    // document's parse: an edit of the batch handed over as its text is parsed after the batch.
    [Fact]
    public void ABatchEditHoldsTheParseUntilItEnds()
    {
      var provider = new CodeCompletion.CodeCompletionProvider("Pascal", null);
      ParseTree.CodeDocument document = provider.AddDocument("Demo.pas", false);
      ParseTree.UpdateQueue.Start();
      try
      {
        document.IsUpdating = true;
        document.Text = "namespace Demo;\ninterface\nimplementation\nend.\n";
        System.Threading.Thread.Sleep(500);
        Assert.Null(document.Unit);
        document.IsUpdating = false;
        Stopwatch watch = Stopwatch.StartNew();
        while (document.Unit == null && watch.ElapsedMilliseconds < 20000)
          System.Threading.Thread.Sleep(20);
        Assert.NotNull(document.Unit);
      }
      finally
      {
        ParseTree.UpdateQueue.Stop();
      }
    }
  }
}
