/*
 * XML shape of a region, with vertices and transitions as arrays and the state attribute's name as
 * an XML attribute.
 */
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace Eco.UmlRt.Impl
{
	[XmlType("Region")]
	public class RegionTransport : NamedTransportElement
	{
		#region Instance fields

		/// <summary>
		/// Arrays start empty rather than null, so a newly built instance can be iterated directly.
		/// </summary>
		private TransitionTransport[] m_Transitions = new TransitionTransport[0];
		private VertexTransport[] m_Vertexes = new VertexTransport[0];
		private string m_StateAttribute = string.Empty;

		#endregion

		#region Constructors and initializers

		public RegionTransport()
		{
		}

		#endregion

        #region Instance properties
        public TransitionTransport[] Transitions
        {
            get { return m_Transitions; }
            set { m_Transitions = value; }
        }

        public VertexTransport[] Vertexes
        {
            get { return m_Vertexes; }
            set { m_Vertexes = value; }
        }

        /// <summary>
        /// DefaultValue lets XmlSerializer omit the attribute when it is empty.
        /// </summary>
        [XmlAttribute()]
        [DefaultValueAttribute("")]
        public string StateAttribute
        {
            get { return m_StateAttribute; }
            set { m_StateAttribute = value; }
        }
        #endregion
    }
}
