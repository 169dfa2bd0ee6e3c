/*
 * Marks a state as final through IsFinalState; RegionImpl's sanity check then requires an
 * untriggered exit from any enclosing state.
 */
namespace Eco.UmlRt.Impl
{
	public class FinalStateImpl : StateImpl, IFinalState
	{
		#region Constructors and initializers

		public FinalStateImpl(RegionImpl container, string name, IErrorLogger errorLogger)
			: base(container, name, errorLogger)
        {
        }
		#endregion

		#region IVertex Members

		public override bool IsFinalState
		{
			get { return true; }
		}

		#endregion
	}
}
