namespace BranoMex.Prirara.VisualStudio.Utilities
{
  using System;
  using System.Collections.Generic;
  using SyntaxTree;

  /// <summary>
  /// The ranges of a buffer that one rename touches (BufferUtil.RenameClass), by key ("c:" and
  /// the lower-case class name): Add files a range under its key; reading a key gives its ranges.
  /// </summary>
  public class RangeMap : Dictionary<string, List<KeyedRange>>
  {
    public void Add(string key, KeyedRange range)
    {
      List<KeyedRange> ranges;
      if (!TryGetValue(key, out ranges))
      {
        ranges = new List<KeyedRange>();
        base.Add(key, ranges);
      }
      ranges.Add(range);
    }
  }

  /// <summary>
  /// One range of a RangeMap, from Start to End; ranges sort by their start (line, then column),
  /// so the renaming can replace them from the last to the first.
  /// </summary>
  public class KeyedRange : IComparable<KeyedRange>
  {
    private readonly TextPosition start;
    private readonly TextPosition end;

    public KeyedRange(TextPosition start, TextPosition end)
    {
      this.start = start;
      this.end = end;
    }

    public TextPosition Start
    {
      get { return start; }
    }

    public TextPosition End
    {
      get { return end; }
    }

    public int CompareTo(KeyedRange other)
    {
      if (start.Line != other.start.Line)
        return start.Line.CompareTo(other.start.Line);
      return start.Column.CompareTo(other.start.Column);
    }
  }
}
