using System;
using System.ComponentModel;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using PropPageStatus = Microsoft.VisualStudio.OLE.Interop.PROPPAGESTATUS;

namespace BranoMex.Prirara.VisualStudio.PropertyPages
{
	[Obfuscation(Exclude = true)]
	[ComVisible(true)]
	public class PropertyPage : UserControl, IPropertyPage
	{
		#region Nested Type: WindowsMessageIds

		/// <summary>
		/// Window message ranges for keyboard and mouse input.
		/// </summary>
		private static class WindowsMessageIds
		{
			public const uint WM_KEYFIRST = 0x0100;
			public const uint WM_KEYLAST = 0x0108;
			public const uint WM_MOUSEFIRST = 0x0200;
			public const uint WM_MOUSELAST = 0x020A;
		}

		#endregion

		#region API

		[DllImport("user32.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
		private static extern Boolean IsDialogMessageA(IntPtr hwnd, ref MSG pThis);

		#endregion

		#region Instance Variables

		#region Private

		private bool mIsPageInitialized = false;

		private IPropertyPageSite mPropertyPageSite;
		private bool mDirty;

		// Required designer variable.
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// A height of zero marks the size as not yet set, so the constructor can fall back to the
		/// control size from InitializeComponent.
		/// </summary>
		private Size mSize = new Size(0, 0);

		#endregion

		#region Protected

		protected bool binding = false;
		private string mPageTitle;

		#endregion

		#endregion

		#region Constructors

		public PropertyPage()
		{
			mSize.Height = 0;
			InitializeComponent();
			if (mSize.Height == 0)
				mSize = Size;

			BranoMex.Prirara.VisualStudio.Language.LanguageService.Setup(this);
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));

			Name = "PropertyPage";
			Size = new Size(640, 440);
			Load += new EventHandler(OnLoad);
			ResumeLayout(false);
		}

		#endregion

		#region IPropertyPage methods

		/// <summary>
		/// S_FALSE tells the host that the page did not handle the message.
		/// </summary>
		public int TranslateAccelerator(MSG[] pMsg)
		{
			return VSConstants.S_FALSE;
		}

		public void Show(uint nCmdShow)
		{
			Visible = true;
			base.Show();
		}

		public void SetPageSite(IPropertyPageSite pPageSite)
		{
			mPropertyPageSite = pPageSite;
		}

		/// <summary>
		/// Only the first object accepted by SetObject initializes the page; the rest are ignored,
		/// and the page stays uninitialized when none is accepted.
		/// </summary>
		public void SetObjects(uint nObjects, object[] ppunk)
		{
			for (uint i = 0; i < nObjects; ++i)
				if (SetObject(ppunk[i]))
				{
					mIsPageInitialized = true;
					RebindIfNeeded();
					break;
				}
		}

		public void Move(RECT[] pr)
		{
			// Only the position of the first rectangle is used; the page size is not changed here.
			RECT rn = pr[0];
			Location = new Point(rn.left, rn.top);
		}

		public int IsPageDirty()
		{
			// Indicates whether the property page is dirty, that is, the user
			// has changed one or more values, but has not yet saved them.
			//
			// Possible Return Values
			// If the page is dirty, return S_OK, otherwise return S_FALSE.
			int retVal;
			retVal = Dirty ? VSConstants.S_OK : VSConstants.S_FALSE;
			return retVal;
		}

		public void Help(string pszHelpDir)
		{
		}

		public void GetPageInfo(PROPPAGEINFO[] pPageInfo)
		{
			// Retrieves information about this property page, in particular
			// its title and how big the page is.

			PROPPAGEINFO ppi;
			ppi = new PROPPAGEINFO();
			PROPPAGEINFO[] temp = new PROPPAGEINFO[] { ppi };
			// The cb field must hold the structure size for the host to accept the returned info.
			temp[0].cb = (uint)Marshal.SizeOf(typeof(PROPPAGEINFO));
			temp[0].dwHelpContext = 0;
			temp[0].pszDocString = null;
			temp[0].pszHelpFile = null;
			temp[0].pszTitle = mPageTitle;
			// The size reported is PageSize, which defaults to the control size at construction.
			temp[0].SIZE.cx = mSize.Width;
			temp[0].SIZE.cy = mSize.Height;
			pPageInfo[0] = temp[0];
		}

		public void Deactivate()
		{
		}

		/// <summary>
		/// Changes are applied only after an object was accepted; S_OK is returned even when
		/// nothing was applied.
		/// </summary>
		public int Apply()
		{
			// Applies the changes made in the property page to the object
			// being tracked by the property page.

			if (Dirty && mIsPageInitialized)
			{
				ApplyChanges();
				Dirty = false;
			}

			return VSConstants.S_OK;
		}

		public void Activate(IntPtr hWndParent, RECT[] pRect, int bModal)
		{
			// Creates the window for the page and places it in the parent window.

			Visible = false;
			// The page is created hidden and reparented into the host window; Show makes it
			// visible later.
			CreateControl();
			Win32Methods.SetParent(Handle, hWndParent);

			RebindIfNeeded();
		}

		#endregion

		#region Messages

		private void OnLoad(object sender, EventArgs e)
		{
		}

		#endregion

		#region Instance Methods

		/// <summary>
		/// The binding flag stays set while BindProperties fills the controls, so setting Dirty
		/// during binding does not notify the host; finally clears it even when binding throws.
		/// </summary>
		protected void RebindIfNeeded()
		{
			if (mIsPageInitialized)
			{
				binding = true;
				try
				{
					BindProperties();
				}
				finally
				{
					binding = false;
				}
			}
		}

		protected virtual void BindProperties()
		{
		}

		private void SetDirty(bool value)
		{
			mDirty = value;
			// The site is told of every change in the dirty state except those made while binding.
			if (mPropertyPageSite != null && !binding)
				mPropertyPageSite.OnStatusChange((uint)(mDirty ? PropPageStatus.PROPPAGESTATUS_DIRTY : PropPageStatus.PROPPAGESTATUS_CLEAN));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#endregion

		#region Required Overrides

		/// <summary>
		/// Called by Apply only when the page is dirty and initialized; overrides write the control
		/// values back.
		/// </summary>
		protected virtual void ApplyChanges()
		{
		}

		// this method should be overriden to 
		//  (a) get the object has been passed (via some parameter)
		//  (b) query specific interface of the object
		//  (c) check if the object is valid 
		//  (d) receive initial property values from the selected object
		// to bind the controls
		protected virtual bool SetObject(object pUnk)
		{
			return false;
		}

		#endregion

		#region Properties
		[Localizable(true)]
		public string PageTitle
		{
			get { return mPageTitle; }
			set { mPageTitle = value; }
		}

		public Size PageSize
		{
			get { return mSize; }
			set { mSize = value; }
		}

		[Browsable(false)]
		public bool Dirty
		{
			get { return mDirty; }
			set { SetDirty(value); }
		}
		#endregion
	}
}
