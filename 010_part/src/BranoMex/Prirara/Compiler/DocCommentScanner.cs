using Core;
using System;
using System.Collections.Generic;
using System.Text;

namespace BranoMex.Prirara.Compiler;

/// <summary>
/// Reads a documentation comment's XML piece by piece for DocCommentResolver: Current is the kind
/// of the piece it stands on (None at the end), Mode the form of a tag, Name the tag's name and
/// RawData the piece as written. ReadElement gives the current tag's attributes, which can be
/// changed and written back with ToString.
/// </summary>
internal class DocCommentScanner {
  private readonly string text;
  private int position;
  private int end;

  public DocCommentScanner(string text) {
    this.text = text ?? "";
    MoveNext();
  }

  public DocNodeKind Current { get; private set; }
  public DocNodeType Mode { get; private set; }
  public string Name { get; private set; }
  public string RawData { get { return text.Substring(position, end - position); } }

  /// <summary>Moves to the next piece: a tag, a run of text, a comment or another markup.</summary>
  public void MoveNext() {
    position = end;
    Name = null;
    if (position >= text.Length) {
      Current = DocNodeKind.None;
      return;
    }
    if (text[position] != '<') {
      int next = text.IndexOf('<', position);
      end = next < 0 ? text.Length : next;
      Current = DocNodeKind.Text;
      return;
    }
    if (string.CompareOrdinal(text, position, "<!--", 0, 4) == 0) {
      end = Until("-->", position + 4);
      Current = DocNodeKind.Comment;
      return;
    }
    if (string.CompareOrdinal(text, position, "<![CDATA[", 0, 9) == 0) {
      end = Until("]]>", position + 9);
      Current = DocNodeKind.Other;
      return;
    }
    if (position + 1 < text.Length && (text[position + 1] == '?' || text[position + 1] == '!')) {
      end = Until(">", position + 2);
      Current = DocNodeKind.Other;
      return;
    }
    end = TagEnd(position + 1);
    Current = DocNodeKind.Element;
    int start = position + 1;
    Mode = DocNodeType.Opening;
    if (start < end && text[start] == '/') {
      Mode = DocNodeType.Closing;
      start++;
    }
    else if (end - 2 > position && text[end - 1] == '>' && text[end - 2] == '/')
      Mode = DocNodeType.SelfClosing;
    int nameEnd = start;
    while (nameEnd < end && !char.IsWhiteSpace(text[nameEnd]) && text[nameEnd] != '>' && text[nameEnd] != '/')
      nameEnd++;
    Name = text.Substring(start, nameEnd - start);
  }

  /// <summary>The current tag with its attributes (their values as written).</summary>
  public DocElement ReadElement() {
    var element = new DocElement(Name, Mode);
    int index = position + 1 + (Mode == DocNodeType.Closing ? 1 : 0) + (Name ?? "").Length;
    int last = end - (Mode == DocNodeType.SelfClosing ? 2 : 1);
    while (index < last) {
      while (index < last && char.IsWhiteSpace(text[index])) index++;
      int nameStart = index;
      while (index < last && text[index] != '=' && !char.IsWhiteSpace(text[index])) index++;
      if (index == nameStart) { index++; continue; }
      string name = text.Substring(nameStart, index - nameStart);
      while (index < last && char.IsWhiteSpace(text[index])) index++;
      if (index >= last || text[index] != '=') {
        element.Attributes.Add(new DocAttribute(name, null, '"'));
        continue;
      }
      index++;
      while (index < last && char.IsWhiteSpace(text[index])) index++;
      char quote = index < last ? text[index] : '"';
      if (quote == '"' || quote == '\'') {
        int close = text.IndexOf(quote, index + 1);
        if (close < 0 || close > last) close = last;
        element.Attributes.Add(new DocAttribute(name, text.Substring(index + 1, close - index - 1), quote));
        index = close + 1;
      }
      else {
        int valueStart = index;
        while (index < last && !char.IsWhiteSpace(text[index])) index++;
        element.Attributes.Add(new DocAttribute(name, text.Substring(valueStart, index - valueStart), '"'));
      }
    }
    return element;
  }

  // The offset just after the tag's closing '>' (quoted values may hold '>'); the text's end when there is none.
  private int TagEnd(int index) {
    char quote = '\0';
    for (; index < text.Length; index++) {
      char c = text[index];
      if (quote != '\0') {
        if (c == quote) quote = '\0';
      }
      else if (c == '"' || c == '\'') quote = c;
      else if (c == '>') return index + 1;
    }
    return text.Length;
  }

  private int Until(string terminator, int index) {
    int found = text.IndexOf(terminator, index, StringComparison.Ordinal);
    return found < 0 ? text.Length : found + terminator.Length;
  }
}

/// <summary>A documentation tag read by DocCommentScanner.ReadElement: its name, form and attributes.</summary>
internal class DocElement {
  private readonly string name;
  private readonly DocNodeType mode;
  public readonly List<DocAttribute> Attributes = new List<DocAttribute>();

  public DocElement(string name, DocNodeType mode) {
    this.name = name;
    this.mode = mode;
  }

  /// <summary>The attribute of that name; null when the tag has none.</summary>
  public DocAttribute this[string attributeName] {
    get {
      foreach (var attribute in Attributes)
        if (attribute.Name == attributeName) return attribute;
      return null;
    }
  }

  /// <summary>The value of the attribute of that name; null when the tag has none.</summary>
  public string GetValue(string attributeName) {
    var attribute = this[attributeName];
    return attribute == null ? null : attribute.RawData;
  }

  /// <summary>The tag written out again with its attributes' current values.</summary>
  public override string ToString() {
    var result = new StringBuilder("<");
    if (mode == DocNodeType.Closing) result.Append('/');
    result.Append(name);
    foreach (var attribute in Attributes) {
      result.Append(' ').Append(attribute.Name);
      if (attribute.RawData != null) result.Append('=').Append(attribute.Quote).Append(attribute.RawData).Append(attribute.Quote);
    }
    result.Append(mode == DocNodeType.SelfClosing ? "/>" : ">");
    return result.ToString();
  }
}

/// <summary>An attribute of a documentation tag: its name and its value as written (RawData).</summary>
internal class DocAttribute {
  public DocAttribute(string name, string rawData, char quote) {
    Name = name;
    RawData = rawData;
    Quote = quote;
  }

  public string Name { get; private set; }
  public string RawData { get; set; }
  public char Quote { get; private set; }
}
