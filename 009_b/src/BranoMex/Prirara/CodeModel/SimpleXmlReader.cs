namespace BranoMex.Prirara.CodeModel
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Text;

  /// <summary>What the reader stands on.</summary>
  public enum XmlTokenType
  {
    None,
    Tag,
    Text,
    Comment,
    EndOfFile,
  }

  /// <summary>The form of a tag: &lt;a&gt;, &lt;/a&gt; or &lt;a/&gt;.</summary>
  public enum XmlTagKind
  {
    Open,
    Close,
    Empty,
  }

  /// <summary>One attribute of a tag, its value with the entities decoded.</summary>
  public struct TagAttribute
  {
    public string Name;
    public string Value;

    public TagAttribute(string name, string value)
    {
      Name = name;
      Value = value;
    }
  }

  /// <summary>
  /// A forward-only reader over an XML fragment held in a string, as the documentation comments
  /// are: it splits the text into tags, text runs and comments without checking that the tags
  /// match. A new reader (or Reset) stands on the first token; Read moves to the next one and
  /// ends on EndOfFile. For a tag Value is its name, for text the decoded text, for a comment its
  /// content; RawText is the token as written.
  /// </summary>
  public class SimpleXmlReader
  {
    private string text;
    private int position;
    private int tokenStart;
    private XmlTokenType nodeType;
    private XmlTagKind tagKind;
    private string value;

    public SimpleXmlReader(string xml)
    {
      Reset(xml);
    }

    public void Reset(string xml)
    {
      text = xml ?? "";
      position = 0;
      nodeType = XmlTokenType.None;
      Read();
    }

    public XmlTokenType NodeType { get { return nodeType; } }

    public XmlTagKind TagKind { get { return tagKind; } }

    public string Value { get { return value; } }

    public string RawText
    {
      get { return nodeType == XmlTokenType.EndOfFile ? "" : text.Substring(tokenStart, position - tokenStart); }
    }

    public bool Read()
    {
      tokenStart = position;
      if (position >= text.Length)
      {
        nodeType = XmlTokenType.EndOfFile;
        value = null;
        return false;
      }
      if (text[position] != '<')
      {
        int end = text.IndexOf('<', position);
        if (end < 0) end = text.Length;
        nodeType = XmlTokenType.Text;
        value = Decode(text.Substring(position, end - position));
        position = end;
      }
      else if (string.CompareOrdinal(text, position, "<!--", 0, 4) == 0)
        ReadDelimited("<!--", "-->", XmlTokenType.Comment);
      else if (string.CompareOrdinal(text, position, "<![CDATA[", 0, 9) == 0)
        ReadDelimited("<![CDATA[", "]]>", XmlTokenType.Text);
      else if (position + 1 < text.Length && (text[position + 1] == '?' || text[position + 1] == '!'))
        ReadDelimited(text.Substring(position, 2), ">", XmlTokenType.Comment);
      else
        ReadTag();
      return true;
    }

    /// <summary>The attributes of the tag the reader stands on (none for other tokens).</summary>
    public TagAttribute[] GetAttributes()
    {
      List<TagAttribute> result = new List<TagAttribute>();
      if (nodeType != XmlTokenType.Tag || tagKind == XmlTagKind.Close) return result.ToArray();
      string raw = RawText;
      int i = 1 + value.Length;
      int end = raw.Length - (tagKind == XmlTagKind.Empty ? 2 : 1);
      while (i < end)
      {
        while (i < end && char.IsWhiteSpace(raw[i])) i++;
        int nameStart = i;
        while (i < end && raw[i] != '=' && !char.IsWhiteSpace(raw[i])) i++;
        if (i == nameStart) break;
        string name = raw.Substring(nameStart, i - nameStart);
        while (i < end && char.IsWhiteSpace(raw[i])) i++;
        string attributeValue = null;
        if (i < end && raw[i] == '=')
        {
          i++;
          while (i < end && char.IsWhiteSpace(raw[i])) i++;
          if (i < end && (raw[i] == '"' || raw[i] == '\''))
          {
            char quote = raw[i++];
            int valueStart = i;
            while (i < end && raw[i] != quote) i++;
            attributeValue = Decode(raw.Substring(valueStart, i - valueStart));
            i++;
          }
          else
          {
            int valueStart = i;
            while (i < end && !char.IsWhiteSpace(raw[i])) i++;
            attributeValue = Decode(raw.Substring(valueStart, i - valueStart));
          }
        }
        result.Add(new TagAttribute(name, attributeValue));
      }
      return result.ToArray();
    }

    private void ReadDelimited(string open, string close, XmlTokenType type)
    {
      int contentStart = position + open.Length;
      int end = text.IndexOf(close, contentStart, StringComparison.Ordinal);
      int contentEnd = end < 0 ? text.Length : end;
      nodeType = type;
      value = text.Substring(contentStart, contentEnd - contentStart);
      position = end < 0 ? text.Length : end + close.Length;
    }

    private void ReadTag()
    {
      int i = position + 1;
      tagKind = XmlTagKind.Open;
      if (i < text.Length && text[i] == '/')
      {
        tagKind = XmlTagKind.Close;
        i++;
      }
      int nameStart = i;
      while (i < text.Length && text[i] != '>' && text[i] != '/' && !char.IsWhiteSpace(text[i])) i++;
      value = text.Substring(nameStart, i - nameStart);
      // Quoted attribute values may hold '>' and '/'.
      char quote = '\0';
      while (i < text.Length && (quote != '\0' || text[i] != '>'))
      {
        if (quote != '\0') { if (text[i] == quote) quote = '\0'; }
        else if (text[i] == '"' || text[i] == '\'') quote = text[i];
        i++;
      }
      if (tagKind == XmlTagKind.Open && i > nameStart && text[i - 1] == '/') tagKind = XmlTagKind.Empty;
      nodeType = XmlTokenType.Tag;
      position = i < text.Length ? i + 1 : text.Length;
    }

    private static string Decode(string s)
    {
      if (s.IndexOf('&') < 0) return s;
      StringBuilder result = new StringBuilder(s.Length);
      int i = 0;
      while (i < s.Length)
      {
        int semicolon = s[i] == '&' ? s.IndexOf(';', i) : -1;
        if (semicolon < 0)
        {
          result.Append(s[i++]);
          continue;
        }
        string entity = s.Substring(i + 1, semicolon - i - 1);
        string decoded = null;
        switch (entity)
        {
          case "lt": decoded = "<"; break;
          case "gt": decoded = ">"; break;
          case "amp": decoded = "&"; break;
          case "quot": decoded = "\""; break;
          case "apos": decoded = "'"; break;
          default:
            int code;
            if (entity.StartsWith("#x", StringComparison.OrdinalIgnoreCase) && int.TryParse(entity.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
              decoded = char.ConvertFromUtf32(code);
            else if (entity.StartsWith("#", StringComparison.Ordinal) && int.TryParse(entity.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
              decoded = char.ConvertFromUtf32(code);
            break;
        }
        if (decoded == null)
        {
          result.Append(s[i++]);
          continue;
        }
        result.Append(decoded);
        i = semicolon + 1;
      }
      return result.ToString();
    }
  }
}
