using System;
using System.Linq;
using ParseTree;
using BranoMex.Prirara.CodeModel;
using Xunit;

namespace Tests009
{
  public class CompletionListTests
  {
    private static string Names(IDEListItemCollection aList)
    {
      return string.Join(" ", aList.ToArray().Select(i => i.Name + ":" + i.Occurrences));
    }

    [Fact]
    public void SortedListMergesOverloadsAndPutsKeywordsFirst()
    {
      var lList = new IDEListItemCollection { Sorted = true };
      lList.Add(new CompletionItem2(Operator.Method, "Write", "first"), true);
      lList.Add(new CompletionItem2(Operator.Method, "Begin", ""), true);
      lList.Add(new CompletionItem2(Operator.Method, "write", "second"), true);
      lList.Add(new CompletionItem2(Operator.Keyword, "begin", ""), true);
      lList.Add(new CompletionItem2(Operator.Property, "Count", ""), true);
      Assert.Equal("begin:0 Begin:0 Count:0 Write:1", Names(lList));
      Assert.Equal("first", lList.Find("WRITE").Info);
      // A merged entry's description comes through the compiler's resources (010).
      Assert.False(string.IsNullOrEmpty(lList.Find("WRITE").Description));
      Assert.Null(lList.Find("Read"));
    }

    [Fact]
    public void OverloadsCannotBeCheckedOnAnUnsortedList()
    {
      var lList = new IDEListItemCollection { Sorted = false };
      lList.Add(new CompletionItem2(Operator.Method, "b", ""), false);
      lList.Add(new CompletionItem2(Operator.Method, "a", ""), false);
      Assert.Equal("b:0 a:0", Names(lList));
      Assert.Throws<Exception>(() => lList.Add(new CompletionItem2(Operator.Method, "a", ""), true));
      lList.Sort();
      Assert.Equal("a:0 b:0", Names(lList));
    }
  }
}
