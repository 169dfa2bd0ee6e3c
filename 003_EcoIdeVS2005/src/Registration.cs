/*
 * Registers the ECO IDE services for the package at most once per process. It marks the code as
 * running in the IDE, registers the IDE, feature and message services, and installs the licensing
 * GUI and IDE kind. It then checks the license and looks for updates.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.Samples.VisualStudio.GeneralOutputPane;
using IServiceProvider=System.IServiceProvider;
using Eco.Handles.Design;
using Eco.Support;
using Eco.Licensing;
using Eco.Ide.Licensing;
using Eco.Design.WebUpdate;
namespace Eco.Ide.VS2005
{
	public static class Registration
	{
		/// <summary>
		/// Static, so the guard covers all packages in the process.
		/// </summary>
		static bool m_ServicesRegistered = false;

		#region INI-registrering

		public static void IDERegister(EcoVsPackage package)
		{
			if (m_ServicesRegistered) return;
			TypeSupport.IsRunningInIDE = true;
			EcoIdeIntegration.RegisterService(typeof(IIdeService), new IdeServiceImpl(package));
			EcoIdeIntegration.RegisterService(typeof(IFeatureService), new FeatureServiceImpl());
			EcoIdeIntegration.RegisterService(typeof(IMessageService), new MessageServiceImpl(package));
			LicenseHandler.RegisterGUI(new LicensingGUI());
			LicenseHandler.RegisterIdeKind(new VsIdeKind());
			LicenseHandler.CheckLicense(); 
			UpdateManager.CheckForUpdates(false);
			// Set only after every step returns, so if any step throws, the next call repeats all
			// of them.
			m_ServicesRegistered = true;
		}

		/// <summary>
		/// Tells the license handler that the host is VisualStudio2005.
		/// </summary>
		class VsIdeKind : IIdeKind
		{
			public IdeKind GetKind()
			{
                return IdeKind.VisualStudio2005;
			}
		}
		#endregion
	}
}
