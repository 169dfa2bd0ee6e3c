/*
 * A dialog that shows a read-only message with an optional link. When the message text itself
 * begins with one of three fixed prefixes, an embedded browser covers the text box and navigates
 * to that text. ExpiryNoticeForm derives from it through the parameterless constructor, which
 * builds none of the base controls, so that form adds only its own label.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

internal class HelpDialog : Form {
	TextBox textBox1;
	Button button1;
	LinkLabel linkLabel1;
	String _url;
	private System.Windows.Forms.Timer timer1;
	private WebBrowserHost axWebBrowser1;
	private System.ComponentModel.IContainer components;

	public HelpDialog() {
	}
	public HelpDialog(string message, string url) {
		InitializeComponent();
		Localizer.GetDefault().TranslateControl(this);

		textBox1.Text = message;
		textBox1.SelectionLength = 0;
		textBox1.ReadOnly = true;
		textBox1.BackColor = Color.FromKnownColor(KnownColor.Window);

		// With no url the link is hidden, so linkLabel1_LinkClicked can only run when _url is set.
		if (url != null && url.Length > 0) {
			_url = url;
		} else {
			linkLabel1.Visible = false;
		}
	}

	protected override void Dispose(bool disposing) {
		if (disposing && components != null) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent() {
		this.components = new System.ComponentModel.Container();
		System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HelpDialog));
		this.textBox1 = new System.Windows.Forms.TextBox();
		this.button1 = new System.Windows.Forms.Button();
		this.linkLabel1 = new System.Windows.Forms.LinkLabel();
		this.timer1 = new System.Windows.Forms.Timer(this.components);
		this.axWebBrowser1 = new WebBrowserHost();
		((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
		this.SuspendLayout();
		// 
		// textBox1
		// 
		this.textBox1.Location = new System.Drawing.Point(8, 8);
		this.textBox1.Multiline = true;
		this.textBox1.Name = ResourceStrings.Get("ᓈᓝᓎᓡᓝ");
		this.textBox1.Size = new System.Drawing.Size(440, 240);
		this.textBox1.TabIndex = 0;
		this.textBox1.Text = "";
		// 
		// button1
		// 
		this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.button1.FlatStyle = System.Windows.Forms.FlatStyle.System;
		this.button1.Location = new System.Drawing.Point(344, 256);
		this.button1.Name = ResourceStrings.Get("ᓈᓘᓔ");
		this.button1.Size = new System.Drawing.Size(104, 23);
		this.button1.TabIndex = 1;
		this.button1.Text = ResourceStrings.Get("ᒌᒾᒲᓈᒸᒴ");
		// 
		// linkLabel1
		// 
		this.linkLabel1.Location = new System.Drawing.Point(8, 256);
		this.linkLabel1.Name = ResourceStrings.Get("ᓈᓕᓒᓗᓔ");
		this.linkLabel1.Size = new System.Drawing.Size(312, 32);
		this.linkLabel1.TabIndex = 2;
		this.linkLabel1.TabStop = true;
		this.linkLabel1.Text = ResourceStrings.Get("ᒌᒾᒲᒪᒲᓈᒸᓗᓕᓒᓗᓎ");
		this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
		// 
		// timer1
		// 
		this.timer1.Enabled = true;
		this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
		// 
		// axWebBrowser1
		// 
		this.axWebBrowser1.Enabled = true;
		this.axWebBrowser1.Location = new System.Drawing.Point(8, 8);
		this.axWebBrowser1.Name = ResourceStrings.Get("ᓈᓋᓛᓘᓠᓜᓎᓛ");
		this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject(ResourceStrings.Get("ᓈᓋᓛᓘᓠᓜᓎᓛᒗᒸᓌᓡᒼᓝᓊᓝᓎ"))));
		this.axWebBrowser1.Size = new System.Drawing.Size(440, 240);
		this.axWebBrowser1.TabIndex = 3;
		this.axWebBrowser1.Visible = false;
		// 
		// HelpDialog
		// 
		this.AcceptButton = this.button1;
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.ClientSize = new System.Drawing.Size(456, 296);
		this.Controls.AddRange(new System.Windows.Forms.Control[] {
																	  this.axWebBrowser1,
																	  this.linkLabel1,
																	  this.button1,
																	  this.textBox1});
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = ResourceStrings.Get("ᒲᓗᓏᓘᒯᓘᓛᓖ");
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = ResourceStrings.Get("ᒌᒾᒲᒪᒲᓈᒽᓒᓝᓕᓎ");
		((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
		this.ResumeLayout(false);

	}

	private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
		// new Uri throws when _url is not an absolute URI.
		System.Diagnostics.Process.Start(new Uri(_url).ToString());
	}

	protected override void OnLoad(EventArgs e) {
		base.OnLoad (e);
		Show();
		BringToFront();
		Activate();
	}

	private void timer1_Tick(object sender, System.EventArgs e) {
		// Disabling the timer first makes this check run only once, on the first tick after the
		// form appears.
		timer1.Enabled = false;
		string txt = this.textBox1.Text.ToLower(CultureInfo.InvariantCulture);
		if (txt != null) {
			// The prefixes are checked against a lower-cased copy, so case does not matter. The
			// browser receives the original text and sits at the text box's location and size.
			if (txt.StartsWith(ResourceStrings.Get("ᓑᓝᓝᓙᒣᒘᒘ")) ||
				txt.StartsWith(ResourceStrings.Get("ᓑᓝᓝᓙᓜᒣᒘᒘ")) ||
				txt.StartsWith(ResourceStrings.Get("ᓏᓒᓕᓎᒣᒘᒘ"))) {
				axWebBrowser1.Visible = true;

				object null1 = null;
				object null2 = null;
				object null3 = null;
				object null4 = null;
				axWebBrowser1.Navigate(textBox1.Text, ref null1, ref null2, ref null3, ref null4);
			}
		}
	}
}

internal class ExpiryNoticeForm : HelpDialog {
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.Label label1;

	public ExpiryNoticeForm() {
		InitializeComponent();
	}

	protected override void Dispose(bool disposing) {
		if (disposing && components != null) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}
	private void InitializeComponent() {
		this.label1 = new System.Windows.Forms.Label();
		this.SuspendLayout();
		// 
		// label1
		// 
		this.label1.Location = new System.Drawing.Point(8, 256);
		this.label1.Name = ResourceStrings.Get("ᓈᓗᓘᓝᓒᓌᓎ");
		this.label1.Size = new System.Drawing.Size(312, 48);
		this.label1.TabIndex = 3;
		// 
		// ExpiryNoticeForm
		// 
		this.Controls.AddRange(new System.Windows.Forms.Control[] {
																	  this.label1});
		this.ResumeLayout(false);

	}
}
