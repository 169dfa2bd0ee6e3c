using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Windows.Forms;

namespace Eco.Ide.VS2005
{
	/// <summary>
	/// Implements the IMessageService interface.
	/// </summary>
	public sealed class MessageServiceImpl : IMessageService
	{
		#region private members

		/// <summary>
		/// Header text of the eco output pane.
		/// </summary>
		const string EcoTabHeader = "ECO";

		/// <summary>
		/// Reference to the package we're servicing.
		/// </summary>
		Package package;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the MessageServiceImpl class.
		/// </summary>
		public MessageServiceImpl(Package package)
		{
			this.package = package;
		}
		#endregion
		/// <summary>
		/// Creates the pane on first use and then looks it up again, because CreatePane does not
		/// return the pane.
		/// </summary>
		private IVsOutputWindowPane GetEcoPane()
		{
			IVsOutputWindowPane p;
			IVsOutputWindow window = Package.GetGlobalService(typeof(SVsOutputWindow)) as IVsOutputWindow;
			window.GetPane(ref Guids.ecoTab, out p);
			if(p == null)
			{
				// The two 1 arguments make the pane initially visible and clear it when the
				// solution closes.
				window.CreatePane(ref Guids.ecoTab, EcoTabHeader, 1, 1);
				window.GetPane(ref Guids.ecoTab, out p);
			}
			return p;
		}

		/// <summary>
		/// Shows the IDE Output tool window if it exists; it is not created when missing.
		/// </summary>
		private void EnsureOutputWindow()
		{
			// find the Output window
			IVsUIShell shell = Package.GetGlobalService(typeof(SVsUIShell)) as IVsUIShell;
			IVsWindowFrame window = null;
			Guid windowFrameGuid = new Guid(EnvDTE.Constants.vsWindowKindOutput);
			ErrorHandler.ThrowOnFailure(shell.FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fFindFirst, ref windowFrameGuid, out window));
			// if it's not visible, show it
			if(window == null)
				return;
			ErrorHandler.ThrowOnFailure(window.Show());
		}

		#region IMessageService
		/// <summary>
		/// The error goes both to the Error List and to the ECO output pane.
		/// </summary>
		public void AddErrorMessage(string message) 
		{
			IServiceProvider p = package as IServiceProvider;
			if(p != null)
			{
				// A new ErrorListProvider is made on every call, so earlier tasks live in separate
				// providers and are not cleared here.
				ErrorListProvider provider = new ErrorListProvider(p);
				
				// Add new error task to the error list
				ErrorTask task = new ErrorTask();
				task.Text = message;
				task.ErrorCategory = TaskErrorCategory.Error;
				provider.Tasks.Add(task);
				provider.BringToFront();
				provider.Show();		
			}
			AddMessage(message);
		}
		/// <summary>
		/// Outputs a message string.
		/// </summary>
		public void AddMessage(string message) 
		{
			// ensure that the output window is visible
			EnsureOutputWindow();
			// activate it
			IVsOutputWindowPane p = GetEcoPane();
			// OutputStringThreadSafe lets this method be called from threads other than the UI
			// thread; a CRLF line ending is appended.
			p.OutputStringThreadSafe(message+"\r\n");
			p.Activate();
		}

		public void ClearEcoTab()
		{
			IVsOutputWindowPane p = GetEcoPane();
			p.Clear();		
		}

		/// <summary>
		/// Unlike ClearEcoTab, this does not create the pane when it is absent.
		/// </summary>
		public void CloseEcoTab()
		{
			IVsOutputWindowPane p;
			IVsOutputWindow window = Package.GetGlobalService(typeof(SVsOutputWindow)) as IVsOutputWindow;
			window.GetPane(ref Guids.ecoTab, out p);
			if(p != null)
			{
				p.Clear();
				p.Hide();
				window.DeletePane(ref Guids.ecoTab);
			}
		}
		#endregion
	}
}
