/*
 * XML shape of a transition, whose fields are all strings serialized as attributes and starting
 * empty.
 */
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace Eco.UmlRt.Impl
{
	[XmlType("Transition")]
	public class TransitionTransport
	{
		#region Instance fields

		private string m_Guard = string.Empty;
		private string m_Source = string.Empty;
		private string m_Target = string.Empty;
		private string m_Trigger = string.Empty;
		private string m_Effect = string.Empty;
		
		#endregion

		#region Constructors and initializers

		public TransitionTransport()
		{
		}

		#endregion
		#region Instance properties

		/// <summary>
		/// Guard, Trigger and Effect carry DefaultValue, so XmlSerializer leaves them out when
		/// empty. Source and Target have none and are always written.
		/// </summary>
		[XmlAttribute]
		[DefaultValueAttribute("")]
		public string Guard
		{
			get { return m_Guard; }
			set { m_Guard = value; }
		}

		[XmlAttribute]
		public string Source
		{
			get { return m_Source; }
			set { m_Source = value; }
		}

		[XmlAttribute]
		public string Target
		{
			get { return m_Target; }
			set { m_Target = value; }
		}

		[XmlAttribute]
		[DefaultValueAttribute("")]
		public string Trigger
		{
			get { return m_Trigger; }
			set { m_Trigger = value; }
		}

		[XmlAttribute]
        [DefaultValueAttribute("")]
		public string Effect
		{
			get { return m_Effect; }
			set { m_Effect = value; }
		}

		#endregion
	}
}
