/*
 * A list of editor text spans that can also be filled from syntax nodes, turning each node's start
 * and end points into a TextSpan.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.TextManager.Interop;
using SyntaxTree;

namespace App.Interop
{
  public class MatchSpanList : List<TextSpan>
  {
    /// <summary>
    /// Copies the node's start and end line and column into the span's four fields unchanged, then
    /// appends the span.
    /// </summary>
    public void AddProgramElement(SyntaxNode loc)
    {
      TextPosition start = loc.GetStartPoint();
      TextPosition end = loc.GetEndPoint(true);
      TextSpan tspan;
      tspan.iStartLine = start.line;
      tspan.iStartIndex = start.column;
      tspan.iEndLine = end.line;
      tspan.iEndIndex = end.column;
      base.Add(tspan);
    }
    public MatchSpanList()
    {
    }
    public MatchSpanList(int capacity) : base(capacity)
    {
    }
    public MatchSpanList(IEnumerable<TextSpan> collection) : base(collection)
    {
    }
  }
}
