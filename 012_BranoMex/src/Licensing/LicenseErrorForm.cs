/*
 * A modal dialog for license-load errors. ShowError sets the message and opens the dialog with
 * ShowDialog, which blocks until OK closes it. Clicking the link label passes that link's LinkData
 * to Process.Start.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Resources;

namespace Licensing
{
	[StructLayout(LayoutKind.Auto, Pack = 0, CharSet = CharSet.Auto)]
	internal class LicenseErrorForm : Form
	{
		private void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// LinkData must be a string, otherwise the cast throws InvalidCastException.
			string target = (string) e.Link.LinkData;
			Process.Start(target);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}


		private Container components = null;
		private Label label1;
		private LinkLabel linkLabel1;

		private Label errLabel;
		private Button okButton;

		public LicenseErrorForm()
		{
			InitializeComponent();
		}
		public void ShowError(string message)
		{
			// Links[0] exists because the LinkArea set in InitializeComponent defines one link.
			// Its target is assigned here, before each display.
			linkLabel1.Links[0].LinkData = "http://beta.vendor.example";
			errLabel.Text = message;
			this.ShowDialog();
		}

		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(LicenseErrorForm));
			this.label1 = new Label();
			this.linkLabel1 = new LinkLabel();
			this.errLabel = new Label();
			this.okButton = new Button();
			this.SuspendLayout();

			this.label1.Location = new Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new Size(240, 24);
			this.label1.TabIndex = 0;
			this.label1.Text = "There was an error loading your license file:";

			this.linkLabel1.LinkArea = new LinkArea(95, 26);
			this.linkLabel1.Location = new Point(16, 80);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new Size(336, 32);
			this.linkLabel1.TabIndex = 1;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "Please contact BranoMex Software for assistance. To download your license file, please visit http://beta.vendor.example.";
			this.linkLabel1.LinkClicked += OnLinkClicked;

			this.errLabel.Location = new Point(16, 40);
			this.errLabel.Name = "ErrLabel";
			this.errLabel.Size = new Size(240, 32);
			this.errLabel.TabIndex = 0;
			this.errLabel.Text = "There was an error loading your license file:";

			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(144, 128);
			this.okButton.Name = "OKbtn";
			this.okButton.TabIndex = 2;
			this.okButton.Text = "OK";
			this.AcceptButton = okButton;
			this.AutoScaleBaseSize = new Size(5, 13);
			this.ClientSize = new Size(362, 168);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.errLabel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Icon = resources.GetObject("$self.Icon") as Icon;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LicenseErrForm";
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "License Error";
			this.ResumeLayout(false);
		}
	}
}
