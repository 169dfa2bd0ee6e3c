#region Using directives


#endregion

namespace Eco.DesignTimeAttributes
{
	/// <summary>
	/// The Inspector class is the base class for component inspectors.
	/// </summary>
	public abstract class Inspector
	{
		protected Inspector()
		{
		}

		/// <summary>
		/// Returns the tooltip text shown for the given component.
		/// </summary>
		public abstract string RetrieveToolTip(object component);
	}
}
