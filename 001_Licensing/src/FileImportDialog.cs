/// <summary>
/// A modal dialog that lets the user pick a file, choose whether it serves this application only or
/// all applications, copy it into the matching folder, and then pass the copied path to
/// AppResources.ImportFile. The constructor fills the side panel with support details and
/// translates the controls. Browse writes the chosen path into the location box. OK checks the
/// path, works out the target, settles any existing file by overwriting, renaming or cancelling,
/// then copies and imports. DialogResult becomes OK only after both the copy and the import
/// succeed.
/// </summary>
internal class FileImportDialog : System.Windows.Forms.Form {
    private System.Windows.Forms.Panel sidePanel;

    private System.Windows.Forms.LinkLabel supportUrlLink;

    private System.Windows.Forms.Label supportPhoneLabel;

    private System.Windows.Forms.LinkLabel supportEmailLink;

    private System.Windows.Forms.Label supportEmailCaption;

    private System.Windows.Forms.Label supportPhoneCaption;

    private System.Windows.Forms.Label supportUrlCaption;

    private System.Windows.Forms.LinkLabel protectedByLink;

    private System.Windows.Forms.Button okButton;

    private System.Windows.Forms.Label titleLabel;

    private System.Windows.Forms.Label messageLabel;

    private System.Windows.Forms.TextBox locationTextBox;

    private System.Windows.Forms.Label fileLocationLabel;

    private System.Windows.Forms.Button browseButton;

    private System.Windows.Forms.Button cancelButton;

    private System.Windows.Forms.RadioButton thisAppOnlyRadioButton;

    /// <summary>
    /// Set by the constructor; OK uses it to pick the target folder and to import the copied file.
    /// </summary>
    private AppResources appResources;

    private System.Windows.Forms.RadioButton allAppsRadioButton;

    private System.Windows.Forms.OpenFileDialog openFileDialog;

    private System.Windows.Forms.SaveFileDialog saveFileDialog;

    private System.ComponentModel.Container components;

    public FileImportDialog() {
        // Building the dialog without AppResources fails at once with NotSupportedException, so
        // only the other overload yields a usable dialog.
        throw new System.NotSupportedException(ResourceStrings.a("ᒷᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒗᒉᒾᓜᓎᒉᒼᓎᓕᓎᓌᓝᒮᓡᓒᓜᓝᓒᓗᓐᒵᓒᓌᓎᓗᓜᓎᒯᓘᓛᓖᒑᒉᒽᓢᓙᓎᒉᒒᒉᓒᓗᓜᓝᓎᓊᓍᒗ"));
    }

    public FileImportDialog(AppResources resources) {
        this.InitializeComponent();
        // Runs after InitializeComponent so the panel exists; the image is looked up relative to
        // the AppResources type.
        this.sidePanel.BackgroundImage = (System.Drawing.Image)LicenseBase.LoadImage(LicenseBase.y(ResourceStrings.a("ᓊᓌᓝᓒᓟᓊᓝᓒᓘᓗᒗᓓᓙᓐ"), typeof(AppResources)), null, new string[0]);
        // Translation runs after the controls exist, so captions set in InitializeComponent can be
        // replaced with localized text.
        Localizer.GetDefault().TranslateControl(this);
        // Support details come from resources.X(); fields b, c and d fill the URL, phone and email
        // texts in that order.
        AboutInfo aboutInfo = SupportInfoAttribute.GetSupportInfo(resources.X());
        this.supportUrlLink.Text = aboutInfo.b;
        this.supportPhoneLabel.Text = aboutInfo.c;
        this.supportEmailLink.Text = aboutInfo.d;
        this.appResources = resources;
        // When R() returns true, the text of the link docked at the bottom of the side panel is
        // replaced.
        if (resources.R()) {
            this.protectedByLink.Text = ResourceStrings.a("");
        }
    }

    protected override void Dispose(bool disposing) {
        if (disposing && this.components != null) {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Layout is suspended while properties are set and resumed at the end. Both radio buttons
    /// share the form as parent, so checking one clears the other, and this-application-only starts
    /// checked.
    /// </summary>
    private void InitializeComponent() {
        this.sidePanel = new System.Windows.Forms.Panel();
        this.supportUrlLink = new System.Windows.Forms.LinkLabel();
        this.supportPhoneLabel = new System.Windows.Forms.Label();
        this.supportEmailLink = new System.Windows.Forms.LinkLabel();
        this.supportEmailCaption = new System.Windows.Forms.Label();
        this.supportPhoneCaption = new System.Windows.Forms.Label();
        this.supportUrlCaption = new System.Windows.Forms.Label();
        this.protectedByLink = new System.Windows.Forms.LinkLabel();
        this.okButton = new System.Windows.Forms.Button();
        this.titleLabel = new System.Windows.Forms.Label();
        this.messageLabel = new System.Windows.Forms.Label();
        this.locationTextBox = new System.Windows.Forms.TextBox();
        this.fileLocationLabel = new System.Windows.Forms.Label();
        this.browseButton = new System.Windows.Forms.Button();
        this.cancelButton = new System.Windows.Forms.Button();
        this.thisAppOnlyRadioButton = new System.Windows.Forms.RadioButton();
        this.allAppsRadioButton = new System.Windows.Forms.RadioButton();
        this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
        this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
        this.sidePanel.SuspendLayout();
        this.SuspendLayout();
        this.sidePanel.Controls.Add(this.supportUrlLink);
        this.sidePanel.Controls.Add(this.supportPhoneLabel);
        this.sidePanel.Controls.Add(this.supportEmailLink);
        this.sidePanel.Controls.Add(this.supportEmailCaption);
        this.sidePanel.Controls.Add(this.supportPhoneCaption);
        this.sidePanel.Controls.Add(this.supportUrlCaption);
        this.sidePanel.Controls.Add(this.protectedByLink);
        this.sidePanel.Dock = System.Windows.Forms.DockStyle.Left;
        this.sidePanel.Location = new System.Drawing.Point(0, 0);
        this.sidePanel.Name = ResourceStrings.a("ᓈᓜᓒᓍᓎᒹᓊᓗᓎᓕ");
        this.sidePanel.Size = new System.Drawing.Size(176, 350);
        this.sidePanel.TabIndex = 10;
        this.supportUrlLink.BackColor = System.Drawing.Color.Transparent;
        this.supportUrlLink.Font = new System.Drawing.Font(ResourceStrings.a("ᒶᓒᓌᓛᓘᓜᓘᓏᓝᒉᒼᓊᓗᓜᒉᒼᓎᓛᓒᓏ"), 6.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
        this.supportUrlLink.LinkColor = System.Drawing.Color.White;
        this.supportUrlLink.Location = new System.Drawing.Point(8, 216);
        this.supportUrlLink.Name = ResourceStrings.a("ᓈᓜᓞᓙᓙᓘᓛᓝᒾᓛᓕ");
        this.supportUrlLink.Size = new System.Drawing.Size(205, 20);
        this.supportUrlLink.TabIndex = 10;
        this.supportUrlLink.TabStop = true;
        this.supportUrlLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.supportUrlLink_LinkClicked);
        this.supportPhoneLabel.BackColor = System.Drawing.Color.Transparent;
        this.supportPhoneLabel.Font = new System.Drawing.Font(ResourceStrings.a("ᒶᓒᓌᓛᓘᓜᓘᓏᓝᒉᒼᓊᓗᓜᒉᒼᓎᓛᓒᓏ"), 6.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
        this.supportPhoneLabel.ForeColor = System.Drawing.Color.White;
        this.supportPhoneLabel.Location = new System.Drawing.Point(8, 296);
        this.supportPhoneLabel.Name = ResourceStrings.a("ᓈᓜᓞᓙᓙᓘᓛᓝᒹᓑᓘᓗᓎ");
        this.supportPhoneLabel.Size = new System.Drawing.Size(205, 19);
        this.supportPhoneLabel.TabIndex = 7;
        this.supportEmailLink.BackColor = System.Drawing.Color.Transparent;
        this.supportEmailLink.Font = new System.Drawing.Font(ResourceStrings.a("ᒶᓒᓌᓛᓘᓜᓘᓏᓝᒉᒼᓊᓗᓜᒉᒼᓎᓛᓒᓏ"), 6.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte)0);
        this.supportEmailLink.LinkColor = System.Drawing.Color.White;
        this.supportEmailLink.Location = new System.Drawing.Point(8, 256);
        this.supportEmailLink.Name = ResourceStrings.a("ᓈᓜᓞᓙᓙᓘᓛᓝᒮᓖᓊᓒᓕ");
        this.supportEmailLink.Size = new System.Drawing.Size(205, 23);
        this.supportEmailLink.TabIndex = 10;
        this.supportEmailLink.TabStop = true;
        this.supportEmailLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.supportEmailLink_LinkClicked);
        this.supportEmailCaption.BackColor = System.Drawing.Color.Transparent;
        this.supportEmailCaption.Font = new System.Drawing.Font(ResourceStrings.a("ᒶᓒᓌᓛᓘᓜᓘᓏᓝᒉᒼᓊᓗᓜᒉᒼᓎᓛᓒᓏ"), 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)0);
        this.supportEmailCaption.ForeColor = System.Drawing.Color.White;
        this.supportEmailCaption.Location = new System.Drawing.Point(8, 240);
        this.supportEmailCaption.Name = ResourceStrings.a("ᓈᓜᓞᓙᓙᓘᓛᓝᒮᓖᓊᓒᓕᒵᓊᓋᓎᓕ");
        this.supportEmailCaption.Size = new System.Drawing.Size(205, 29);
        this.supportEmailCaption.TabIndex = 6;
        this.supportEmailCaption.Text = ResourceStrings.a("ᒌᒾᒲᓈᒼᒮ");
        this.supportPhoneCaption.BackColor = System.Drawing.Color.Transparent;
        this.supportPhoneCaption.Font = new System.Drawing.Font(ResourceStrings.a("ᒶᓒᓌᓛᓘᓜᓘᓏᓝᒉᒼᓊᓗᓜᒉᒼᓎᓛᓒᓏ"), 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)0);
        this.supportPhoneCaption.ForeColor = System.Drawing.Color.White;
        this.supportPhoneCaption.Location = new System.Drawing.Point(8, 280);
        this.supportPhoneCaption.Name = ResourceStrings.a("ᓈᓜᓞᓙᓙᓘᓛᓝᒹᓑᓘᓗᓎᒵᓊᓋᓎᓕ");
        this.supportPhoneCaption.Size = new System.Drawing.Size(205, 28);
        this.supportPhoneCaption.TabIndex = 6;
        this.supportPhoneCaption.Text = ResourceStrings.a("ᒌᒾᒲᓈᒼᒹ");
        this.supportUrlCaption.BackColor = System.Drawing.Color.Transparent;
        this.supportUrlCaption.Font = new System.Drawing.Font(ResourceStrings.a("ᒶᓒᓌᓛᓘᓜᓘᓏᓝᒉᒼᓊᓗᓜᒉᒼᓎᓛᓒᓏ"), 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)0);
        this.supportUrlCaption.ForeColor = System.Drawing.Color.White;
        this.supportUrlCaption.Location = new System.Drawing.Point(8, 200);
        this.supportUrlCaption.Name = ResourceStrings.a("ᓈᓜᓞᓙᓙᓘᓛᓝᒾᓛᓕᒵᓊᓋᓎᓕ");
        this.supportUrlCaption.Size = new System.Drawing.Size(205, 28);
        this.supportUrlCaption.TabIndex = 6;
        this.supportUrlCaption.Text = ResourceStrings.a("ᒌᒾᒲᓈᒼᒾ");
        this.protectedByLink.BackColor = System.Drawing.Color.Black;
        this.protectedByLink.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.protectedByLink.ForeColor = System.Drawing.Color.White;
        this.protectedByLink.LinkArea = new System.Windows.Forms.LinkArea(13, 14);
        this.protectedByLink.LinkColor = System.Drawing.Color.Yellow;
        this.protectedByLink.Location = new System.Drawing.Point(0, 326);
        this.protectedByLink.Name = ResourceStrings.a("ᓈᓕᓒᓗᓔ");
        this.protectedByLink.Size = new System.Drawing.Size(176, 24);
        this.protectedByLink.TabIndex = 14;
        this.protectedByLink.TabStop = true;
        this.protectedByLink.Text = ResourceStrings.a("ᒹᓛᓘᓝᓎᓌᓝᓎᓍᒉᒫᓢᒉᓁᒱᒮᒸᓥᒵᓒᓌᓎᓗᓜᓒᓗᓐ");
        this.protectedByLink.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.protectedByLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.protectedByLink_LinkClicked);
        this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.okButton.Location = new System.Drawing.Point(400, 312);
        this.okButton.Name = ResourceStrings.a("ᓈᓘᓔ");
        this.okButton.Size = new System.Drawing.Size(88, 23);
        this.okButton.TabIndex = 11;
        this.okButton.Text = ResourceStrings.a("ᒌᒾᒲᓈᒸᒴ");
        this.okButton.Click += new System.EventHandler(this.okButton_Click);
        this.titleLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.titleLabel.Font = new System.Drawing.Font(ResourceStrings.a("ᒶᓒᓌᓛᓘᓜᓘᓏᓝᒉᒼᓊᓗᓜᒉᒼᓎᓛᓒᓏ"), 15.75f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (byte)0);
        this.titleLabel.Location = new System.Drawing.Point(184, 8);
        this.titleLabel.Name = ResourceStrings.a("ᓈᓏᓘᓛᓖᒽᓒᓝᓕᓎ");
        this.titleLabel.Size = new System.Drawing.Size(266, 28);
        this.titleLabel.TabIndex = 12;
        this.titleLabel.Text = ResourceStrings.a("ᒌᒾᒲᒼᓈᒽᓒᓝᓕᓎ");
        this.messageLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.messageLabel.Location = new System.Drawing.Point(184, 40);
        this.messageLabel.Name = ResourceStrings.a("ᓕᓊᓋᓎᓕᒚ");
        this.messageLabel.Size = new System.Drawing.Size(400, 80);
        this.messageLabel.TabIndex = 13;
        this.messageLabel.Text = ResourceStrings.a("ᒌᒾᒲᒼᓈᒶᓎᓜᓜᓊᓐᓎ");
        this.locationTextBox.Location = new System.Drawing.Point(184, 160);
        this.locationTextBox.Name = ResourceStrings.a("ᓈᓕᓘᓌᓊᓝᓒᓘᓗ");
        this.locationTextBox.Size = new System.Drawing.Size(400, 20);
        this.locationTextBox.TabIndex = 14;
        this.locationTextBox.Text = ResourceStrings.a("");
        this.fileLocationLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.fileLocationLabel.Location = new System.Drawing.Point(184, 144);
        this.fileLocationLabel.Name = ResourceStrings.a("ᓈᓏᓒᓕᓎᒵᓘᓌᓊᓝᓒᓘᓗᒵᓊᓋᓎᓕ");
        this.fileLocationLabel.Size = new System.Drawing.Size(240, 16);
        this.fileLocationLabel.TabIndex = 15;
        this.fileLocationLabel.Text = ResourceStrings.a("ᒌᒾᒲᒼᓈᒵᓒᓌᓎᓗᓜᓎᒯᓒᓕᓎᒵᓊᓋᓎᓕ");
        this.browseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.browseButton.Location = new System.Drawing.Point(504, 184);
        this.browseButton.Name = ResourceStrings.a("ᓈᓋᓛᓘᓠᓜᓎ");
        this.browseButton.Size = new System.Drawing.Size(80, 23);
        this.browseButton.TabIndex = 16;
        this.browseButton.Text = ResourceStrings.a("ᒌᒾᒲᓈᒫᓛᓘᓠᓜᓎ");
        this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.cancelButton.Location = new System.Drawing.Point(496, 312);
        this.cancelButton.Name = ResourceStrings.a("ᓈᓌᓊᓗᓌᓎᓕ");
        this.cancelButton.Size = new System.Drawing.Size(88, 23);
        this.cancelButton.TabIndex = 11;
        this.cancelButton.Text = ResourceStrings.a("ᒌᒾᒲᓈᒬᓊᓗᓌᓎᓕ");
        this.thisAppOnlyRadioButton.Checked = true;
        this.thisAppOnlyRadioButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.thisAppOnlyRadioButton.Location = new System.Drawing.Point(208, 208);
        this.thisAppOnlyRadioButton.Name = ResourceStrings.a("ᓈᓝᓑᓒᓜᒪᓙᓙᒸᓗᓕᓢ");
        this.thisAppOnlyRadioButton.Size = new System.Drawing.Size(264, 24);
        this.thisAppOnlyRadioButton.TabIndex = 17;
        this.thisAppOnlyRadioButton.TabStop = true;
        this.thisAppOnlyRadioButton.Text = ResourceStrings.a("ᒌᒾᒲᒼᓈᒽᓑᓒᓜᒪᓙᓙ");
        this.allAppsRadioButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.allAppsRadioButton.Location = new System.Drawing.Point(208, 232);
        this.allAppsRadioButton.Name = ResourceStrings.a("ᓈᓊᓕᓕᒪᓙᓙᓜ");
        this.allAppsRadioButton.Size = new System.Drawing.Size(376, 48);
        this.allAppsRadioButton.TabIndex = 17;
        this.allAppsRadioButton.Text = ResourceStrings.a("ᒌᒾᒲᒼᓈᒪᓕᓕᒪᓙᓙᓜ");
        this.openFileDialog.Filter = ResourceStrings.a("ᒵᓒᓌᓎᓗᓜᓎᒉᒯᓒᓕᓎᓜᒉᒑᒓᒗᓕᓒᓌᒒᓥᒓᒗᓕᓒᓌᒤᒓᒗᓕᓒᓌᒗᓡᓖᓕᓥᒪᓕᓕᒉᒯᓒᓕᓎᓜᒉᒑᒓᒗᒓᒒᓥᒓᒗᒓ");
        this.openFileDialog.Title = ResourceStrings.a("ᒼᓎᓕᓎᓌᓝᒉᒵᓒᓌᓎᓗᓜᓎ");
        this.saveFileDialog.DefaultExt = ResourceStrings.a("ᓕᓒᓌ");
        this.saveFileDialog.FileName = ResourceStrings.a("ᒵᓒᓌᓎᓗᓜᓎᒗᓕᓒᓌ");
        this.saveFileDialog.Filter = ResourceStrings.a("ᒵᓒᓌᓎᓗᓜᓎᒉᒯᓒᓕᓎᓜᒉᒑᒓᒗᓕᓒᓌᒒᓥᒓᒗᓕᓒᓌᓥᒪᓕᓕᒉᒯᓒᓕᓎᓜᒉᒑᒓᒗᒓᒒᓥᒓᒗᒓ");
        this.saveFileDialog.Title = ResourceStrings.a("ᒼᓊᓟᓎᒉᒵᓒᓌᓎᓗᓜᓎᒉᒪᓜᒗᒗᒗ");
        this.AcceptButton = this.okButton;
        this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        this.CancelButton = this.cancelButton;
        this.ClientSize = new System.Drawing.Size(600, 350);
        this.Controls.Add(this.thisAppOnlyRadioButton);
        this.Controls.Add(this.browseButton);
        this.Controls.Add(this.fileLocationLabel);
        this.Controls.Add(this.locationTextBox);
        this.Controls.Add(this.messageLabel);
        this.Controls.Add(this.titleLabel);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.sidePanel);
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.allAppsRadioButton);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.Name = ResourceStrings.a("ᒼᓎᓕᓎᓌᓝᒮᓡᓒᓜᓝᓒᓗᓐᒵᓒᓌᓎᓗᓜᓎᒯᓘᓛᓖ");
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = ResourceStrings.a("ᒌᒾᒲᒼᓈᒽᓒᓝᓕᓎ");
        this.sidePanel.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Only forwards to the base handler.
    /// </summary>
    protected override void OnLoad(System.EventArgs eventArgs) {
        base.OnLoad(eventArgs);
    }

    private void browseButton_Click(object sender, System.EventArgs eventArgs) {
        // A cancelled picker leaves the location box unchanged.
        if (this.openFileDialog.ShowDialog(this) != System.Windows.Forms.DialogResult.OK) {
            return;
        }
        this.locationTextBox.Text = this.openFileDialog.FileName;
    }

    private void okButton_Click(object sender, System.EventArgs eventArgs) {
        // An empty path or a missing file shows an error and keeps the dialog open, with nothing
        // copied.
        if (this.locationTextBox.Text == null || this.locationTextBox.Text.Length == 0 || !System.IO.File.Exists(this.locationTextBox.Text)) {
            System.Windows.Forms.MessageBox.Show(this, Localizer.GetDefault().GetStringUsingAttribute(ResourceStrings.a("ᒮᒼᓈᒶᓞᓜᓝᒼᓎᓕᓎᓌᓝᒵᓘᓌᓊᓝᓒᓘᓗ")), ResourceStrings.a("ᒮᓛᓛᓘᓛ"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            return;
        }
        string targetPath = null;
        // This-application-only targets the base directory when Y() is true, otherwise the folder
        // of the collection's file; all-applications targets the application-data directory. The
        // file name is kept, so C:\in\a.dat with Y() true becomes BaseDirectory\a.dat.
        if (this.thisAppOnlyRadioButton.Checked) {
            if (this.appResources.Y()) {
                targetPath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, System.IO.Path.GetFileName(this.locationTextBox.Text));
            } else {
                targetPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(this.appResources.GetCollection().GetFilePath()), System.IO.Path.GetFileName(this.locationTextBox.Text));
            }
        } else {
            targetPath = System.IO.Path.Combine(AppResources.GetApplicationDataDirectory(), System.IO.Path.GetFileName(this.locationTextBox.Text));
        }
        // For an existing target, Cancel aborts. No opens the save dialog pre-filled with the
        // target, and cancelling that also aborts. Yes falls through to overwrite.
        if (System.IO.File.Exists(targetPath)) {
            switch (System.Windows.Forms.MessageBox.Show(this, Localizer.GetDefault().FormatString(ResourceStrings.a("ᒶᓈᒵᓒᓌᓎᓗᓜᓎᒮᓡᓒᓜᓝᓜᒸᓟᓎᓛᓠᓛᓒᓝᓎ"), new object[] {
        this.saveFileDialog.FileName
    }), Localizer.GetDefault().GetStringUsingAttribute(ResourceStrings.a("ᒶᓈᒵᓒᓌᓎᓗᓜᓎᒮᓡᓒᓜᓝᓜᒸᓟᓎᓛᓠᓛᓒᓝᓎᒽᓒᓝᓕᓎ")), System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Question)) {
            case System.Windows.Forms.DialogResult.Cancel: {
                    return;
                }

            case System.Windows.Forms.DialogResult.No: {
                    this.saveFileDialog.FileName = targetPath;
                    if (this.saveFileDialog.ShowDialog(this) != System.Windows.Forms.DialogResult.OK) {
                        return;
                    }
                    targetPath = this.saveFileDialog.FileName;

                    break;
                }

        }
        }
        try {
            // Creates the target folder if it is missing, as on a first import into the
            // application-data directory.
            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(targetPath))) {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(targetPath));
            }
            // Overwrites whatever the prompt above allowed; the import then reads this copy, not
            // the picked file.
            System.IO.File.Copy(this.locationTextBox.Text, targetPath, true);
            this.appResources.ImportFile(targetPath);
            // Reached only if the copy and the import both return. Otherwise the catch shows the
            // exception message and the dialog stays open.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        } catch (System.Exception exception) {
            System.Windows.Forms.MessageBox.Show(this, Localizer.GetDefault().FormatString(ResourceStrings.a("ᒮᒼᓈᒬᓘᓞᓕᓍᒷᓘᓝᒬᓘᓙᓢ"), new object[] {
        exception.Message
    }), ResourceStrings.a("ᒮᓛᓛᓘᓛ"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
        }
    }

    private void protectedByLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs linkLabelLinkClickedEventArgs) {
        // Starts a fixed resource-string address through the shell.
        System.Diagnostics.Process.Start(ResourceStrings.a("ᓑᓝᓝᓙᒣᒘᒘᓠᓠᓠᒗᓡᓑᓎᓘᒗᓌᓘᓖᒘᓙᓛᓘᓍᓞᓌᓝᓜᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐᒘ"));
    }

    private void supportUrlLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs linkLabelLinkClickedEventArgs) {
        // Passes the displayed support URL text straight to Process.Start.
        System.Diagnostics.Process.Start(this.supportUrlLink.Text);
    }

    private void supportEmailLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs linkLabelLinkClickedEventArgs) {
        // Prefixes the displayed email text with a fixed resource string and starts the result
        // through the shell.
        System.Diagnostics.Process.Start(ResourceStrings.a("ᓖᓊᓒᓕᓝᓘᒣ") + this.supportEmailLink.Text);
    }
}
