/*
 * XML shape of a vertex, with nested region transports so that a whole state hierarchy serializes
 * as a tree.
 */
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace Eco.UmlRt.Impl
{
	[XmlType("Vertex")]
	public class VertexTransport : NamedTransportElement
	{
		#region Instance fields

		/// <summary>
		/// A vertex defaults to RegularState, and Kind has no DefaultValue, so it is always
		/// written.
		/// </summary>
		private VertexKind m_Kind = VertexKind.RegularState;
		/// <summary>
		/// Starts as an empty array, so a vertex without regions can be iterated without a null
		/// check.
		/// </summary>
		private RegionTransport[] m_Regions = new RegionTransport[0];
		private string m_Entry = string.Empty;
		private string m_Exit = string.Empty;
		private string m_Representation = string.Empty;

		#endregion
	

		#region Constructors and initializers

		public VertexTransport()
		{
		}

		#endregion

		#region Instance properties
		[XmlAttribute]
		public VertexKind Kind
		{
			get { return m_Kind; }
			set { m_Kind = value; }
		}

        public RegionTransport[] Regions
        {
            get { return m_Regions; }
            set { m_Regions = value; }
        }

		/// <summary>
		/// Entry, Exit and Representation are omitted from the XML when empty.
		/// </summary>
		[XmlAttribute]
		[DefaultValueAttribute("")]
		public string Entry
        {
            get { return m_Entry; }
            set { m_Entry = value; }
        }

		[XmlAttribute]
		[DefaultValueAttribute("")]
		public string Exit
		{
			get { return m_Exit; }
			set { m_Exit = value; }
		}

		[XmlAttribute]
		[DefaultValueAttribute("")]
		public string Representation
		{
			get { return m_Representation; }
			set { m_Representation = value; }
		}
		#endregion
	}
}
