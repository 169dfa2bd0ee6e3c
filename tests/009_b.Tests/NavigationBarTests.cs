using System.Diagnostics;
using System.Linq;
using Xunit;

namespace CodeModel.Tests
{
  // The editor's navigation bar over a parsed document: its types, the selected type's members,
  // and the entries the caret is in.
  public class NavigationBarTests
  {
    [Fact]
    public void TheCaretSelectsItsTypeAndMember()
    {
      var provider = new CodeCompletion.CodeCompletionProvider("Pascal", null);
      ParseTree.CodeDocument document = provider.AddDocument("Demo.pas", false);
      ParseTree.UpdateQueue.Start();
      try
      {
        document.Text =
          "namespace Demo;\n" +                          // line 0
          "interface\n" +
          "type\n" +
          "  TFoo = public class\n" +                    // line 3
          "  private\n" +
          "    fCount: Integer;\n" +                     // line 5
          "  public\n" +
          "    method Bar(x: Integer): String;\n" +      // line 7
          "  end;\n" +
          "implementation\n" +
          "method TFoo.Bar(x: Integer): String;\n" +   // line 10
          "begin\n" +
          "  result := 'a';\n" +                        // line 12
          "end;\n" +
          "end.\n";
        Stopwatch watch = Stopwatch.StartNew();
        while (document.Unit == null && watch.ElapsedMilliseconds < 20000)
          System.Threading.Thread.Sleep(20);
      }
      finally
      {
        ParseTree.UpdateQueue.Stop();
      }

      Assert.True(document.NeedsDropdownRefresh);
      document.CreateDropdownData();
      Assert.False(document.NeedsDropdownRefresh);
      Assert.Single(document.FTypesList);
      Assert.Contains("TFoo", document.FTypesList[0].Text);

      document.UpdateDropdowns(new ParseTree.SourcePosition(7, 10));   // in Bar (lines from 0, as the editor counts them)
      Assert.Equal(0, document.TypeIndex);
      Assert.Equal(2, document.FMembersList.Count);
      Assert.Equal(1, document.MemberIndex);
      Assert.Contains("Bar", document.FMembersList[1].Text);

      // In Bar's body in the implementation section: Bar's declaration and its type.
      document.UpdateDropdowns(new ParseTree.SourcePosition(4, 0));
      Assert.Equal(-1, document.MemberIndex);
      document.UpdateDropdowns(new ParseTree.SourcePosition(12, 4));
      Assert.Equal(0, document.TypeIndex);
      Assert.Equal(1, document.MemberIndex);

      // The same type as a record: the caret in its method's body selects the method too.
      document.Text = document.Text.Replace("public class", "public record");
      Assert.True(System.Threading.Tasks.Task.Run(() => document.Update()).Wait(20000), "the parse did not end");
      document.CreateDropdownData();
      document.UpdateDropdowns(new ParseTree.SourcePosition(12, 4));
      Assert.Equal(1, document.MemberIndex);
    }
  }
}
