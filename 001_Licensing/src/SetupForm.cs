/*
 * Modal dialog for an ExternalResource license. It counts down from the resource's Order before
 * enabling the continue button, and offers buying, importing a license file, help and a website
 * link. Continue and cancel close it with OK and Cancel. Buying in an embedded browser, importing
 * through FileImportDialog, or copying and importing a file picked after buying in the system
 * browser all close it with Cancel. The countdown uses a System.Timers.Timer whose
 * SynchronizingObject is the form, so ticks run on the UI thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Runtime.Remoting;

internal class SetupForm : Form
{
    private Button continueButton;
    private Button cancelButton;
    private Button buyButton;
    /// <summary>
    /// Ticks once a second and is enabled in InitializeComponent, unless the constructor turns it
    /// off.
    /// </summary>
    private System.Timers.Timer countdownTimer;
    private LinkLabel websiteLink;
    private ExternalResource resource;
    /// <summary>
    /// Seconds still to wait; set from Order and lowered by each tick.
    /// </summary>
    private int secondsLeft;
    private PictureBox pictureBox;
    private LinkLabel helpLink;
    private SaveFileDialog saveLicenseDialog;
    private OpenFileDialog openLicenseDialog;
    private Panel defaultPanel;
    private Label warningLabel;
    private Label companyLabel;
    private Label titleLabel;
    private LinkLabel importLicenseLink;
    private Container components;

    public SetupForm()
    {
        // The parameterless constructor always throws; only the ExternalResource constructor
        // builds a usable form.
        throw new NotSupportedException(ResourceStrings.a("ᒾᓜᓎᒉᒰᓞᓒᒫᓛᓊᓗᓍᓎᓍᒵᓒᓖᓒᓝᒯᓘᓛᓖᒑᒉᒰᓞᓒᒫᓛᓊᓗᓍᓎᓍᒵᓒᓖᓒᓝᒉᒒᒉᓒᓗᓜᓝᓎᓊᓍᒗ"));
    }

    public SetupForm(ExternalResource externalResource)
    {
        InitializeComponent();
        // Runs after InitializeComponent, when the controls exist to be translated.
        Localizer.GetDefault().TranslateControl((Control)this);
        if (Form.ActiveForm != null)
        {
            Icon = Form.ActiveForm.Icon;
        }
        resource = externalResource;
        // An Order of zero or less skips the wait: the timer stops and continue is usable at once.
        // With Order 5, continue stays disabled for five ticks.
        if (externalResource.Order <= 0)
        {
            countdownTimer.Enabled = false;
            continueButton.Enabled = true;
        }
        else
        {
            secondsLeft = externalResource.Order;
        }
        // With no URL the buy button is hidden, so OnBuyClick only runs when a URL exists.
        if (externalResource.Url == null || externalResource.Url.Length == 0)
        {
            buyButton.Visible = false;
        }
        if (((LicenseBase)externalResource).GetLicense().R())
        {
            websiteLink.Text = ResourceStrings.a("kB[7#h$H=RK1,:Q8;");
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    protected override void OnLoad(EventArgs e)
    {
        AboutInfo info = SupportInfoAttribute.GetSupportInfo(((LicenseBase)resource).GetLicense().X());
        // With no picture supplied, the panel with its default background and labels shows
        // instead; the company label is filled only when info.a differs from one fixed value.
        if (pictureBox.Image == null)
        {
            pictureBox.SendToBack();
            defaultPanel.BackgroundImage = (Image)LicenseBase.LoadImage(ResourceStrings.a("ᓁᓑᓎᓘᒗᒵᓒᓌᓎᓗᓜᓒᓗᓐᒗᓐᓞᓒᓜᓙᓕᓊᓜᓑᒗᓓᓙᓐᒕᓁᓑᓎᓘᒗᒵᓒᓌᓎᓗᓜᓒᓗᓐ"), null, new string[0]);
            if (info.a != ResourceStrings.a("ᓝᓑᓎᒉᓖᓊᓗᓞᓏᓊᓌᓝᓞᓛᓎᓛ"))
            {
                companyLabel.Text = ResourceStrings.a("ᒫᓢᒉ") + info.a;
            }
        }
        // Both the title label and the window caption come from info.e on every load.
        titleLabel.Text = info.e;
        Text = titleLabel.Text;
    }

    /// <summary>
    /// Continue starts disabled and the timer starts enabled, and the constructor may change both
    /// afterwards. The picture box and default panel share the same bounds, and OnLoad decides
    /// which one is in front.
    /// </summary>
    private void InitializeComponent()
    {
        continueButton = new Button();
        cancelButton = new Button();
        buyButton = new Button();
        countdownTimer = new System.Timers.Timer();
        websiteLink = new LinkLabel();
        pictureBox = new PictureBox();
        helpLink = new LinkLabel();
        saveLicenseDialog = new SaveFileDialog();
        openLicenseDialog = new OpenFileDialog();
        defaultPanel = new Panel();
        warningLabel = new Label();
        companyLabel = new Label();
        titleLabel = new Label();
        importLicenseLink = new LinkLabel();

        ((ISupportInitialize)countdownTimer).BeginInit();
        defaultPanel.SuspendLayout();
        SuspendLayout();

        //
        // continueButton
        //
        continueButton.DialogResult = DialogResult.OK;
        continueButton.Enabled = false;
        continueButton.FlatStyle = FlatStyle.System;
        continueButton.Location = new Point(296, 312);
        continueButton.Name = ResourceStrings.a("ᓈᓌᓘᓗᓝᓒᓗᓞᓎ");
        continueButton.Size = new Size(80, 24);
        continueButton.TabIndex = 0;
        continueButton.Text = ResourceStrings.a("ᒌᒾᒲᓈᒬᓘᓗᓝᓒᓗᓞᓎ");
        //
        // cancelButton
        //
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.FlatStyle = FlatStyle.System;
        cancelButton.Location = new Point(384, 312);
        cancelButton.Name = ResourceStrings.a("ᓈᓌᓊᓗᓌᓎᓕ");
        cancelButton.Size = new Size(80, 24);
        cancelButton.TabIndex = 1;
        cancelButton.Text = ResourceStrings.a("ᒌᒾᒲᓈᒬᓊᓗᓌᓎᓕ");
        //
        // buyButton
        //
        buyButton.FlatStyle = FlatStyle.System;
        buyButton.Font = new Font(ResourceStrings.a("ᒶᓒᓌᓛᓘᓜᓘᓏᓝᒉᒼᓊᓗᓜᒉᒼᓎᓛᓒᓏ"), 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
        buyButton.Location = new Point(8, 312);
        buyButton.Name = ResourceStrings.a("ᓈᓋᓞᓢᒷᓘᓠ");
        buyButton.Size = new Size(96, 24);
        buyButton.TabIndex = 2;
        buyButton.Text = ResourceStrings.a("ᒌᒾᒲᓈᒫᓞᓢᒷᓘᓠ");
        buyButton.Click += new EventHandler(this.OnBuyClick);
        //
        // countdownTimer
        //
        countdownTimer.Enabled = true;
        countdownTimer.Interval = 1000;
        countdownTimer.SynchronizingObject = (ISynchronizeInvoke)this;
        countdownTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnTimerElapsed);
        //
        // websiteLink
        //
        websiteLink.LinkArea = new LinkArea(13, 14);
        websiteLink.Location = new Point(280, 8);
        websiteLink.Name = ResourceStrings.a("ᓈᓕᓒᓗᓔ");
        websiteLink.Size = new Size(184, 16);
        websiteLink.TabIndex = 4;
        websiteLink.TabStop = true;
        websiteLink.Text = ResourceStrings.a("ᒹᓛᓘᓝᓎᓌᓝᓎᓍᒉᒫᓢᒉᓁᒱᒮᒸᓥᒵᓒᓌᓎᓗᓜᓒᓗᓐ");
        websiteLink.TextAlign = ContentAlignment.TopRight;
        websiteLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnWebsiteLinkClicked);
        //
        // pictureBox
        //
        pictureBox.Location = new Point(8, 24);
        pictureBox.Name = ResourceStrings.a("ᓈᓋᓒᓝᓖᓊᓙ");
        pictureBox.Size = new Size(456, 280);
        pictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
        pictureBox.TabIndex = 6;
        pictureBox.TabStop = false;
        //
        // helpLink
        //
        helpLink.Location = new Point(104, 312);
        helpLink.Name = ResourceStrings.a("ᓈᓝᓎᓛᓖᓜ");
        helpLink.Size = new Size(184, 24);
        helpLink.TabIndex = 3;
        helpLink.TabStop = true;
        helpLink.Text = ResourceStrings.a("ᒌᒾᒲᒫᓈᒬᓘᓗᓝᓒᓗᓞᓎᒽᓎᓛᓖᓜ");
        helpLink.TextAlign = ContentAlignment.MiddleRight;
        helpLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnHelpLinkClicked);
        //
        // saveLicenseDialog
        //
        saveLicenseDialog.DefaultExt = ResourceStrings.a("ᓕᓒᓌ");
        saveLicenseDialog.Filter = ResourceStrings.a("ᒵᓒᓌᓎᓗᓜᓎᒉᒯᓒᓕᓎᓜᒉᒑᒓᒗᓕᓒᓌᒒᓥᒓᒗᓕᓒᓌᓥᒪᓕᓕᒉᒯᓒᓕᓎᓜᒉᒑᒓᒗᒓᒒᓥᒓᒗᒓ");
        saveLicenseDialog.Title = ResourceStrings.a("ᒼᓊᓟᓎᒉᒵᓒᓌᓎᓗᓜᓎ");
        //
        // openLicenseDialog
        //
        openLicenseDialog.DefaultExt = ResourceStrings.a("ᓕᓒᓌ");
        openLicenseDialog.Filter = ResourceStrings.a("ᒵᓒᓌᓎᓗᓜᓎᒉᒯᓒᓕᓎᓜᒉᒑᒓᒗᓕᓒᓌᒒᓥᒓᒗᓕᓒᓌᓥᒪᓕᓕᒉᒯᓒᓕᓎᓜᒉᒑᒓᒗᒓᒒᓥᒓᒗᒓ");
        openLicenseDialog.Title = ResourceStrings.a("ᒼᓎᓕᓎᓌᓝᒉᒵᓒᓌᓎᓗᓜᓎ");
        //
        // defaultPanel
        //
        defaultPanel.Controls.Add(warningLabel);
        defaultPanel.Controls.Add(companyLabel);
        defaultPanel.Controls.Add(titleLabel);
        defaultPanel.Location = new Point(8, 24);
        defaultPanel.Name = ResourceStrings.a("ᓈᓍᓎᓏᓊᓞᓕᓝᒹᓊᓗᓎᓕ");
        defaultPanel.Size = new Size(456, 280);
        defaultPanel.TabIndex = 13;
        //
        // warningLabel
        //
        warningLabel.BackColor = Color.Transparent;
        warningLabel.Font = new Font(ResourceStrings.a("ᒶᓒᓌᓛᓘᓜᓘᓏᓝᒉᒼᓊᓗᓜᒉᒼᓎᓛᓒᓏ"), 6.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
        warningLabel.ForeColor = Color.White;
        warningLabel.Location = new Point(6, 232);
        warningLabel.Name = ResourceStrings.a("ᓈᓠᓊᓛᓗᓒᓗᓐ");
        warningLabel.Size = new Size(448, 40);
        warningLabel.TabIndex = 20;
        warningLabel.Text = ResourceStrings.a("ᒌᒾᒲᓈᓀᓊᓛᓗᓒᓗᓐ");
        //
        // companyLabel
        //
        companyLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        companyLabel.BackColor = Color.Transparent;
        companyLabel.ForeColor = Color.White;
        companyLabel.Location = new Point(27, 76);
        companyLabel.Name = ResourceStrings.a("ᓈᓌᓘᓖᓙᓊᓗᓢ");
        companyLabel.Size = new Size(419, 27);
        companyLabel.TabIndex = 19;
        //
        // titleLabel
        //
        titleLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        titleLabel.BackColor = Color.Transparent;
        titleLabel.Font = new Font(ResourceStrings.a("ᒶᓒᓌᓛᓘᓜᓘᓏᓝᒉᒼᓊᓗᓜᒉᒼᓎᓛᓒᓏ"), 21.75f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
        titleLabel.ForeColor = Color.White;
        titleLabel.Location = new Point(8, 17);
        titleLabel.Name = ResourceStrings.a("ᓈᓝᓒᓝᓕᓎ");
        titleLabel.Size = new Size(438, 75);
        titleLabel.TabIndex = 18;
        //
        // importLicenseLink
        //
        importLicenseLink.Location = new Point(8, 8);
        importLicenseLink.Name = ResourceStrings.a("ᓈᓊᓕᓛᓎᓊᓍᓢᒱᓊᓟᓎᒵᓒᓗᓔ");
        importLicenseLink.Size = new Size(200, 16);
        importLicenseLink.TabIndex = 14;
        importLicenseLink.TabStop = true;
        importLicenseLink.Text = ResourceStrings.a("ᒌᒾᒲᓈᒪᓕᓛᓎᓊᓍᓢᒱᓊᓟᓎᒵᓒᓌᓎᓗᓜᓎ");
        importLicenseLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnImportLinkClicked);
        //
        // SetupForm
        //
        AutoScaleBaseSize = new Size(5, 13);
        ClientSize = new Size(474, 344);
        Controls.Add(importLicenseLink);
        Controls.Add(buyButton);
        Controls.Add(helpLink);
        Controls.Add(websiteLink);
        Controls.Add(continueButton);
        Controls.Add(cancelButton);
        Controls.Add(pictureBox);
        Controls.Add(defaultPanel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = ResourceStrings.a("ᒰᓞᓒᒫᓛᓊᓗᓍᓎᓍᒵᓒᓖᓒᓝᒯᓘᓛᓖ");
        StartPosition = FormStartPosition.CenterScreen;

        ((ISupportInitialize)countdownTimer).EndInit();
        defaultPanel.ResumeLayout(false);
        ResumeLayout(false);
    }

    public Image GetPicture()
    {
        return pictureBox.Image;
    }

    /// <summary>
    /// An image set before the form loads keeps the picture box in front; OnLoad only sends it back
    /// when no image is set.
    /// </summary>
    public void SetPicture(Image value)
    {
        pictureBox.Image = value;
    }

    private void OnWebsiteLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        Process.Start(ResourceStrings.a("ᓑᓝᓝᓙᒣᒘᒘᓠᓠᓠᒗᓡᓑᓎᓘᒗᓌᓘᓖᒘᓙᓛᓘᓍᓞᓌᓝᓜᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐ"));
    }

    private void OnBuyClick(object sender, EventArgs e)
    {
        string str = resource.Url;
        // Joins the query with & when the URL already has a query part, else with ?. A URL ending
        // in ?a=1 gets &, one without ? gets ?.
        if (str.IndexOf('?') > -1)
        {
            str = str + '&';
        }
        else
        {
            str = str + '?';
        }
        string text = str;
        CultureInfo invariantCulture = CultureInfo.InvariantCulture;
        string fmt = ResourceStrings.a("ᓜᓎᓛᓒᓊᓕᒷᓞᓖᓋᓎᓛᒦᓤᒙᓦᒏᓙᓛᓘᓏᓒᓕᓎᒱᓊᓜᓑᒦᓤᒚᓦᒏᓌᓞᓕᓝᓞᓛᓎᒦᓤᒛᓦ");
        BrowserForm dialog;
        object[] args = new object[3];
        // Two URL-encoded values and the UI culture name fill the format's placeholders 0, 1 and 2
        // in that order.
        args[0] = System.Web.HttpUtility.UrlEncode(((LicenseBase)resource).GetLicense().F());
        args[1] = System.Web.HttpUtility.UrlEncode(BuildInfo.GetInstance().f());
        args[2] = CultureInfo.CurrentUICulture.Name;
        str = text + string.Format(invariantCulture, fmt, args);
        // Required resources buy inside BrowserForm, and an OK from it closes this dialog with
        // Cancel.
        if (resource.IsRequired)
        {
            dialog = new BrowserForm(str, ((LicenseBase)resource).GetLicense());
            try
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    DialogResult = DialogResult.Cancel;
                }
            }
            finally
            {
                if (dialog != null) { ((IDisposable)dialog).Dispose(); }
            }
        }
        else
        {
            // Otherwise the system browser opens, and the user may then pick the license file they
            // obtained.
            Process.Start(str);
            if (MessageBox.Show(this, Localizer.GetDefault().GetStringUsingAttribute(ResourceStrings.a("ᒶᒽᓈᒫᒷᓀᓊᓛᓗᓒᓗᓐ")),
                Localizer.GetDefault().GetStringUsingAttribute(ResourceStrings.a("ᒶᒽᓈᒫᒷᓀᓊᓛᓗᓒᓗᓐᒽᓒᓝᓕᓎ")), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK
                && openLicenseDialog.ShowDialog(this) == DialogResult.OK)
            {
                // The target is the chosen file's name inside the folder of the owner's collection
                // file.
                saveLicenseDialog.FileName = Path.GetDirectoryName(((LicenseBase)resource).GetLicense().GetCollection().GetFilePath()) + ResourceStrings.a("ᓅ") + Path.GetFileName(openLicenseDialog.FileName);
                if (File.Exists(saveLicenseDialog.FileName))
                {
                    string msg = Localizer.GetDefault().FormatString(ResourceStrings.a("ᒶᓈᒵᓒᓌᓎᓗᓜᓎᒮᓡᓒᓜᓝᓜᒸᓟᓎᓛᓠᓛᓒᓝᓎ"), new object[] { saveLicenseDialog.FileName });
                    // Yes overwrites, No asks for another target, and Cancel stops without
                    // importing.
                    DialogResult answer = MessageBox.Show(this, msg, Localizer.GetDefault().GetStringUsingAttribute(ResourceStrings.a("ᒶᓈᒵᓒᓌᓎᓗᓜᓎᒮᓡᓒᓜᓝᓜᒸᓟᓎᓛᓠᓛᓒᓝᓎᒽᓒᓝᓕᓎ")), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    if (answer == DialogResult.Cancel)
                    {
                        return;
                    }
                    if (answer == DialogResult.No && saveLicenseDialog.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                }
                // The copy is skipped when source and target strings are equal; the import still
                // reads the chosen source file.
                if (openLicenseDialog.FileName != saveLicenseDialog.FileName)
                {
                    File.Copy(openLicenseDialog.FileName, saveLicenseDialog.FileName, true);
                }
                DialogResult = DialogResult.Cancel;
                ((LicenseBase)resource).GetLicense().ImportFile(openLicenseDialog.FileName);
            }
        }
    }

    private void OnImportLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        using (FileImportDialog dialog = new FileImportDialog(((LicenseBase)resource).GetLicense()))
        {
            dialog.Owner = this;
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                DialogResult = DialogResult.Cancel;
            }
        }
    }

    private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        // Example: starting at 3, ticks show 2 and then 1; the third tick reaches 0, which resets
        // the text, enables continue and stops the timer.
        secondsLeft--;
        continueButton.Text = Localizer.GetDefault().FormatString(ResourceStrings.a("ᒾᒲᒫᓈᒬᓘᓗᓝᓒᓗᓞᓒᓗᓐ"), new object[] { secondsLeft });
        if (secondsLeft < 1)
        {
            continueButton.Text = Localizer.GetDefault().GetStringUsingAttribute(ResourceStrings.a("ᒾᒲᓈᒬᓘᓗᓝᓒᓗᓞᓎ"));
            continueButton.Enabled = true;
            countdownTimer.Enabled = false;
        }
    }

    private void OnHelpLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        // Help is chosen by the resource's Id.
        using (HelpDialog dialog = new HelpDialog(resource.Id, null))
        {
            dialog.ShowDialog(this);
        }
    }
}
