using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

/// <summary>
/// Shows why a licence was refused, with the product's support details, while debugging.
/// </summary>
internal class AboutDialog : Form
{
    private readonly TextBox messageBox = new TextBox();
    private readonly Label supportLabel = new Label();
    private readonly Button okButton = new Button();

    public AboutDialog(AboutInfo info, string message)
    {
        Text = info.ProductName;
        ClientSize = new Size(480, 300);
        StartPosition = FormStartPosition.CenterScreen;
        supportLabel.Dock = DockStyle.Top;
        supportLabel.Height = 60;
        supportLabel.Text = info.Company + Environment.NewLine + info.Phone + Environment.NewLine + info.Website;
        messageBox.Multiline = true;
        messageBox.ReadOnly = true;
        messageBox.ScrollBars = ScrollBars.Vertical;
        messageBox.Dock = DockStyle.Fill;
        messageBox.Text = message;
        okButton.Dock = DockStyle.Bottom;
        okButton.Text = "OK";
        okButton.DialogResult = DialogResult.OK;
        AcceptButton = okButton;
        Controls.Add(messageBox);
        Controls.Add(supportLabel);
        Controls.Add(okButton);
    }

    /// <summary>
    /// The message of the exception and of each inner exception, one a line.
    /// </summary>
    public static string GetErrorMessage(Exception e)
    {
        StringBuilder text = new StringBuilder();
        for (; e != null; e = e.InnerException)
        {
            if (text.Length > 0)
            {
                text.Append(Environment.NewLine);
            }
            text.Append(e.Message);
        }
        return text.ToString();
    }

    /// <summary>
    /// No dialog when nobody can answer it.
    /// </summary>
    public static bool SuppressDialog()
    {
        return AppResources.IsUnattended();
    }

    public static void ShowLicensedAbout(LicenseContext context, Type type, object instance, string message)
    {
        using (AboutDialog dialog = new AboutDialog(SupportInfoAttribute.GetSupportInfo(type), message))
        {
            dialog.ShowDialog();
        }
    }
}
