/*
 * Named method parameter whose direction kind and type are settable; the kind starts at the enum
 * default and the type at null.
 */
using Eco.Support;

namespace Eco.UmlRt.Impl
{
	public sealed class Parameter : SimpleUmlRtElement, IParameter
	{
		ParameterDirectionKind m_Kind;
		IClassifier m_Type;

		public Parameter( string name ) : base( name )
		{
		}

		#region IParameter Members

		public ParameterDirectionKind Kind
		{
			get { return m_Kind; }
			set { m_Kind = value; }
		}

		public IClassifier Type
		{
			get { return m_Type; }
			set { m_Type = value; }
		}
		#endregion

	}
}
