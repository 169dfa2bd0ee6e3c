using System;
using System.ComponentModel;
using System.Windows.Forms;
using Eco.Ide.Licensing;

namespace Eco.Licensing
{
	public static class LicenseHandler
	{
		static LicensingGUI m_Gui;
		static IIdeKind m_IdeKind;

		public static bool IsFullyLicensed
		{
			get
			{
				return true;
			}
		}

		public static void CheckSeedLicenseClassLimit(object o, Eco.UmlRt.IEcoTypeSystem ts)
		{
		}

		public static void CheckLicense(Type t, object o)
		{
		}

		/// <summary>The IDE's way of telling the user the licence check's verdict.</summary>
		public static void RegisterGUI(LicensingGUI gui)
		{
			m_Gui = gui;
		}

		/// <summary>The IDE the design-time licence check runs in.</summary>
		public static void RegisterIdeKind(IIdeKind ideKind)
		{
			m_IdeKind = ideKind;
		}

		/// <summary>
		/// The design-time licence check of the IDE integration. The product's licence keys and the
		/// source that grants them are not part of this code, so no licence can be reached: the check
		/// refuses, tells the registered GUI (for the registered IDE kind) and throws.
		/// </summary>
		public static void CheckLicense()
		{
			string message = "No valid ECO licence was found for the IDE integration.";
			if (m_Gui != null && m_IdeKind != null)
				m_Gui.ShowNotLicensed(m_IdeKind.GetKind(), message);
			throw new LicenseException(typeof(LicenseHandler), null, message);
		}
	}

	public class EcoLicenseProvider
	{
		public EcoLicenseProvider()
		{
		}
	}
}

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
