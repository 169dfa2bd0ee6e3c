/*
 * Base for the XML transport classes, holding a Name serialized as an attribute that starts as an
 * empty string.
 */
using System.Xml;
using System.Xml.Serialization;

namespace Eco.UmlRt.Impl
{
	public abstract class NamedTransportElement
	{
		#region Instance fields

		private string m_Name = string.Empty;

		#endregion
			

		#region Constructors and initializers

		protected NamedTransportElement()
		{
		}
		#endregion
		#region Instance properties

		[XmlAttribute]
		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}


        #endregion
    }
}
