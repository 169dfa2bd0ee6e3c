using System.Collections.Generic;

namespace BranoMex.Prirara.VisualStudio.Utilities
{
	/// <summary>
	/// How a related file's name is built from its parent's (the RelationType value of a
	/// RelatedFiles registry entry); other values replace the parent's extension.
	/// </summary>
	public enum Scope
	{
		/// <summary>The extension is appended to the parent's: "a.pas" → "a.pas.resx".</summary>
		Compound = 2,
	}

	/// <summary>
	/// One related-file rule read from the project's RelatedFiles registry key: files ending in
	/// ExtensionTo belong to a parent ending in one of the m_From extensions.
	/// </summary>
	public class ProjectReferenceEntry
	{
		public string ExtensionTo;
		public List<string> m_From = new List<string>();
		public Scope m_RelationType;
		public bool m_Extra;

		public ProjectReferenceEntry(string extensionTo, string extensionFrom, int relationType, bool extra)
		{
			ExtensionTo = extensionTo;
			m_From.Add(extensionFrom);
			m_RelationType = (Scope)relationType;
			m_Extra = extra;
		}
	}

	/// <summary>
	/// How LoadTypeLibEx treats the library it loads (the REGKIND values).
	/// </summary>
	public enum Kind
	{
		/// <summary>Loaded without being registered.</summary>
		Secondary = 2,
	}
}
