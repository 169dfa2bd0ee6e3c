namespace BranoMex.Prirara.CodeModel
{
  using System;
  using System.Collections.Generic;
  using System.Xml;

  /// <summary>
  /// The members of an XML documentation file (doc/members/member), read once: indexed by the
  /// member's name attribute ("M:N.T.Method", "T:N.T", ...), each giving the member's inner XML,
  /// which SimpleXmlReader then reads. An unknown name gives null.
  /// </summary>
  public class XmlDocFileIndex : IDisposable
  {
    private Dictionary<string, string> members = new Dictionary<string, string>(StringComparer.Ordinal);

    public XmlDocFileIndex(string path)
    {
      XmlReaderSettings settings = new XmlReaderSettings();
      settings.DtdProcessing = DtdProcessing.Prohibit;
      settings.XmlResolver = null;
      using (XmlReader reader = XmlReader.Create(path, settings))
      {
        reader.MoveToContent();
        while (!reader.EOF)
        {
          if (reader.NodeType == XmlNodeType.Element && reader.Name == "member")
          {
            string name = reader.GetAttribute("name");
            string inner = reader.ReadInnerXml();
            if (name != null) members[name] = inner;
          }
          else
            reader.Read();
        }
      }
    }

    public string this[string name]
    {
      get
      {
        string result;
        Dictionary<string, string> index = members;
        if (index == null || name == null || !index.TryGetValue(name, out result)) return null;
        return result;
      }
    }

    public void Dispose()
    {
      members = null;
    }
  }
}
