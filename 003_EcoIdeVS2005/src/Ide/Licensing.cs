using System;
using System.ComponentModel;
using System.Windows.Forms;
using Eco.Ide.Licensing;

namespace Eco.Ide.Licensing
{
	public enum IdeKind
	{
		VisualStudio2005
	}

	/// <summary>Tells the licence check which IDE it runs in.</summary>
	public interface IIdeKind
	{
		IdeKind GetKind();
	}

	/// <summary>Shows the licence check's verdict to the user of the IDE.</summary>
	public class LicensingGUI
	{
		public virtual void ShowNotLicensed(IdeKind kind, string message)
		{
			MessageBox.Show(message, "ECO licence (" + kind + ")", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}
	}
}

namespace Eco.Ide.VS2005
{
	/// <summary>
	/// The IDE side of the framework's licence handling, as Registration calls it. The product's
	/// licence keys and their check are not part of this code, so no licence is ever granted here:
	/// CheckLicense always refuses, tells the registered GUI, and throws.
	/// </summary>
	public static class LicenseHandler
	{
		static LicensingGUI m_Gui;
		static IIdeKind m_IdeKind;

		public static void RegisterGUI(LicensingGUI gui)
		{
			m_Gui = gui;
		}

		public static void RegisterIdeKind(IIdeKind ideKind)
		{
			m_IdeKind = ideKind;
		}

		public static void CheckLicense()
		{
			string message = "No valid ECO licence was found for the IDE integration.";
			if (m_Gui != null && m_IdeKind != null)
				m_Gui.ShowNotLicensed(m_IdeKind.GetKind(), message);
			throw new LicenseException(typeof(EcoVsPackage), null, message);
		}
	}
}
