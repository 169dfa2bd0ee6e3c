/*
 * An ordinary state that adds nothing to StateImpl beyond its constructor.
 */
namespace Eco.UmlRt.Impl
{
	public class RegularStateImpl : StateImpl
	{
		#region Constructors and initializers

		public RegularStateImpl(RegionImpl Container, string Name, IErrorLogger ErrorLogger)
			: base(Container, Name, ErrorLogger)
		{
		}

		#endregion
	}
}
