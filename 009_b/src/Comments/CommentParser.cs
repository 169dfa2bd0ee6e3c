namespace Comments
{
    using System.Xml;
    using BranoMex.Prirara.CodeModel;

    /// <summary>
    /// Reads the documentation comment written in the source before a declaration (its "///"
    /// lines joined, XML such as "&lt;summary&gt;Adds.&lt;/summary&gt;") into the entry the XML
    /// documentation files give for compiled members.
    /// </summary>
    public static class CommentParser
    {
        /// <summary>
        /// The entry of the comment; null when it is not well-formed XML. Text outside any element
        /// is the summary when no summary element is written.
        /// </summary>
        public static XmlMemberDoc Parse(string docComment)
        {
            XmlDocument document = new XmlDocument();
            try
            {
                document.LoadXml("<doc>" + docComment + "</doc>");
            }
            catch (XmlException)
            {
                return null;
            }
            XmlMemberDoc result = new XmlMemberDoc("");
            XmlNode summary = document.DocumentElement.SelectSingleNode("summary");
            result.Summary = summary != null ? summary.InnerXml : document.DocumentElement.InnerText;
            return result;
        }
    }
}
