using System;
using System.Drawing;
using System.Windows.Forms;

namespace Eco.Ide.VS2005
{
	/// <summary>
	/// The About box of the Tools menu: product name and version, and a button that puts the
	/// product's components on the toolbox again (the handler the menu passes in).
	/// </summary>
	internal class AboutForm : Form
	{
		public AboutForm(EventHandler resetToolbox)
		{
			Text = "About " + Constants.ProductName;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(320, 120);

			Label label = new Label();
			label.Text = string.Format("{0} {1}\r\n{2}", Constants.ProductName, Constants.ProductVersion, Constants.CompanyName);
			label.SetBounds(12, 12, 296, 48);

			Button reset = new Button();
			reset.Text = "Reset toolbox";
			reset.SetBounds(12, 80, 120, 26);
			reset.Click += resetToolbox;

			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(228, 80, 80, 26);

			Controls.Add(label);
			Controls.Add(reset);
			Controls.Add(ok);
			AcceptButton = ok;
			CancelButton = ok;
		}
	}
}
