/*
 * XML type "StateMachine", with exactly the shape of a region transport.
 */
using System.Xml.Serialization;

namespace Eco.UmlRt.Impl
{
	[XmlType("StateMachine")]
	public class StateMachineTransport : RegionTransport
	{
		#region Constructors and initializers

		public StateMachineTransport()
		{
		}
		#endregion
    }
}
