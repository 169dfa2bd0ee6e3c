/*
 * Specializes the base property page so it binds only to selected objects that implement the
 * project configuration properties interface, keeping the first match in configProperties for
 * derived pages to use.
 */
using System.Runtime.InteropServices;
using System.Reflection;
using BranoMex.Prirara.VisualStudio.PropertyPages;
using BranoMex.Prirara.VisualStudio.Utilities;

namespace Controls
{
	[ComVisible(true)]
	[Obfuscation(Exclude = true)]
	public class ProjectConfigPropertyPage : PropertyPage
	{
		protected IPriraraProjectConfigProperties configProperties;
		#region Logic

		/// <summary>
		/// Accepts the selected object when it exposes the project configuration properties.
		/// </summary>
		protected override bool SetObject(object pUnk)
		{
			if (pUnk is IPriraraProjectConfigProperties)
			{
				configProperties = (IPriraraProjectConfigProperties)pUnk;
				return true;
			}

			return false;
		}

		#endregion

		public ProjectConfigPropertyPage()
		{
		}
	}
}
