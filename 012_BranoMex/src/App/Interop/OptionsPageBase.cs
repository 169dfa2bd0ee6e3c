/*
 * Base user control for options pages that answers the notifications sent to its window. WndProc
 * reads the header of each WM_NOTIFY message and ignores the activate codes. On the two save codes
 * it writes a value into the notifying window's user data with SetWindowLong, and on the cancelled
 * code it also calls the overridable DoSave, which derived pages use to store their settings. The
 * constructor builds the empty layout and then hands the page to LanguageService.Setup.
 */
namespace App.Interop
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	using Microsoft.VisualStudio.TextManager.Interop;
	using Microsoft.VisualStudio.OLE.Interop;

    using BranoMex.Prirara.VisualStudio.Language;

	public class OptionsPageBase : System.Windows.Forms.UserControl
	{
		#region DllImports
		private const int GWL_USERDATA = (0);
		private const int WM_NOTIFY = 0x004E;

		// values passed to SetWindowLong.
		private const int SAVEOPTIONS_CANCELLED = ((int)-202);
		private const int SAVEOPTIONS_PENDING = ((int)-201);
		private const int ACTIVATE_INITIALIZE = ((int)-203);
		private const int ACTIVATE_TERMINATE = ((int)-200);
		
		[DllImport("user32.dll", EntryPoint="SetWindowLong")]
		private extern static IntPtr SetWindowLongPtr( int hWnd, int nIndex, int dwNewLong );

        /// <summary>
        /// Convert.ToInt32(true) is 1, so this is the user-data value written back for the pending
        /// save code.
        /// </summary>
        private int fundado = Convert.ToInt32(true);
        #endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code

		/// <summary>
		/// Filled by Marshal.PtrToStructure from the notification's LParam as three 32-bit fields
		/// in this order, so reordering the fields changes which value lands in Code.
		/// </summary>
		public struct NotifyHeader {
			public int WindowHandle;
			public int IdFrom;
			public int Code;
		};
		private System.ComponentModel.Container components = null;

        protected virtual void DoSave() { }

		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand , UnmanagedCode=true)]
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			if (m.Msg == WM_NOTIFY)
			{
				NotifyHeader nmhdr = (NotifyHeader)Marshal.PtrToStructure(m.LParam, typeof(NotifyHeader));

				switch (nmhdr.Code)
				{
					// Activate codes are consumed here and never reach base.WndProc; any other
					// code, and any other message, falls through to the base call below.
					case ACTIVATE_TERMINATE:
					case ACTIVATE_INITIALIZE:
						return;
					case SAVEOPTIONS_CANCELLED:
						SetWindowLongPtr(nmhdr.WindowHandle, GWL_USERDATA, 0);
						DoSave();
						return;
					case SAVEOPTIONS_PENDING:
						SetWindowLongPtr(nmhdr.WindowHandle, GWL_USERDATA, fundado);
						return;
				}
			}
			base.WndProc (ref m);
		}

		public OptionsPageBase()
		{
			InitializeComponent();

            BranoMex.Prirara.VisualStudio.Language.LanguageService.Setup(this);
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsPageBase));
            this.SuspendLayout();

            resources.ApplyResources(this, "$this");
            this.Name = "OptionsPageBase";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
