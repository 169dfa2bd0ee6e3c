/*
 * A Windows Forms dialog that hosts an embedded web browser under a header, with a toolbar, status
 * bar and progress bar. Browser events update the status text, the progress bar and the
 * back/forward buttons, and toolbar clicks go to the navigation, stop, refresh and print commands.
 * Navigations to an "httpdownload:" address are handled by the form itself: it fetches the target,
 * parses it as XML into a ConfigCollection, saves it next to the file the resources collection
 * reports, imports it, and sets DialogResult to OK. The downloading flag is shared by that
 * download loop, StopLoading and the status text handler. The link label offers a FileImportDialog
 * as a second way to finish with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Resources;
using System.Windows.Forms;
using SHDocVw;

internal partial class BrowserForm : Form
{
    private StatusBarPanel statusPanel;
    private StatusBarPanel infoPanel;
    private AppResources resources;
    private string startAddress;
    private StatusBar statusBar;
    private WebBrowserHost browser;
    private Panel browserPanel;
    private ProgressBar progressBar;
    private StatusBarPanel browserModePanel;
    private Icon browserIcon;
    private SaveFileDialog saveFileDialog;
    private WebBrowserClass browserObject;
    /// <summary>
    /// True only while OnBeforeNavigate is waiting on or handling a download; clearing it from
    /// elsewhere ends that wait.
    /// </summary>
    private bool downloading;
    private Panel headerPanel;
    private Panel logoPanel;
    private Label titleLabel;
    private Label subtitleLabel;
    private Label detailLabel;
    private Timer progressTimer;
    private ImageList toolBarImages;
    private ToolBarButton backButton;
    private ToolBarButton forwardButton;
    private ToolBarButton separator1;
    private ToolBarButton stopButton;
    private ToolBarButton refreshButton;
    private ToolBarButton separator2;
    private ToolBarButton printButton;
    private ToolBar toolBar;
    private System.ComponentModel.IContainer components;
    private Bitmap headerBitmap;
    private LinkLabel linkLabel;
    private Bitmap logoBitmap;

    static BrowserForm()
    {
        WebBrowserHost.browserClassId.GetType("AxSHDocVw.AxWebBrowser");
    }

    /// <summary>
    /// Always throws NotSupportedException, so no field is initialized on this path.
    /// </summary>
    public BrowserForm()
    {
        throw new NotSupportedException("無効な構造体が作成されました。このタイプの構造体には、システム アセンブリで定義されている既定のコンストラクタが必要です。");
    }

    /// <summary>
    /// Creates every control, then sets properties between the BeginInit/SuspendLayout and
    /// EndInit/ResumeLayout pairs so the ActiveX host and panels apply them as one batch. The
    /// browser icon and the control's saved OcxState come from the form's ResourceManager, and the
    /// three browser event handlers plus the toolbar, timer and link handlers are wired here.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        ResourceManager manager = new ResourceManager(typeof(BrowserForm));
        this.statusBar = new StatusBar();
        this.statusPanel = new StatusBarPanel();
        this.infoPanel = new StatusBarPanel();
        this.browserModePanel = new StatusBarPanel();
        this.browser = new WebBrowserHost();
        this.browserPanel = new Panel();
        this.toolBar = new ToolBar();
        this.backButton = new ToolBarButton();
        this.forwardButton = new ToolBarButton();
        this.separator1 = new ToolBarButton();
        this.stopButton = new ToolBarButton();
        this.refreshButton = new ToolBarButton();
        this.separator2 = new ToolBarButton();
        this.printButton = new ToolBarButton();
        this.toolBarImages = new ImageList(this.components);
        this.progressBar = new ProgressBar();
        this.saveFileDialog = new SaveFileDialog();
        this.headerPanel = new Panel();
        this.subtitleLabel = new Label();
        this.titleLabel = new Label();
        this.logoPanel = new Panel();
        this.detailLabel = new Label();
        this.progressTimer = new Timer(this.components);
        this.linkLabel = new LinkLabel();
        this.statusPanel.BeginInit();
        this.infoPanel.BeginInit();
        this.browserModePanel.BeginInit();
        this.browser.BeginInit();
        this.browserPanel.SuspendLayout();
        this.headerPanel.SuspendLayout();
        this.SuspendLayout();
        this.statusBar.Location = new Point(0, 0x1af);
        this.statusBar.Name = "statusBar";
        StatusBar.StatusBarPanelCollection panels = this.statusBar.Panels;
        StatusBarPanel[] pnls = new StatusBarPanel[] { this.statusPanel, this.infoPanel, this.browserModePanel };
        panels.AddRange(pnls);
        this.statusBar.ShowPanels = true;
        this.statusBar.Size = new Size(0x278, 0x16);
        this.statusBar.TabIndex = 3;
        this.statusPanel.AutoSize = StatusBarPanelAutoSize.Spring;
        this.statusPanel.MinWidth = 300;
        this.statusPanel.Width = 0x1bc;
        this.infoPanel.MinWidth = 150;
        this.infoPanel.Width = 150;
        this.browserModePanel.Icon = (Icon) manager.GetObject("statusBarPanel3.Icon");
        this.browserModePanel.MinWidth = 0x10;
        this.browserModePanel.ToolTipText = "IEを使うにはクリックしてください";
        this.browserModePanel.Width = 0x16;
        this.browser.ContainingControl = this;
        this.browser.Dock = DockStyle.Fill;
        this.browser.Enabled = true;
        this.browser.Location = new Point(0, 0x24);
        this.browser.Name = "ie";
        this.browser.OcxState = (AxHost.State) manager.GetObject("ie.OcxState");
        this.browser.Size = new Size(0x278, 0x13b);
        this.browser.TabIndex = 4;
        this.browser.AddEventHandler(new WebBrowserHost.StatusTextChangeEventHandler(this.OnStatusTextChange));
        this.browser.AddEventHandler(new WebBrowserHost.ProgressChangeEventHandler(this.OnProgressChange));
        this.browser.AddEventHandler(new WebBrowserHost.CommandStateChangeEventHandler(this.OnCommandStateChange));
        this.browserPanel.Controls.Add(this.browser);
        this.browserPanel.Controls.Add(this.toolBar);
        this.browserPanel.Dock = DockStyle.Fill;
        this.browserPanel.Location = new Point(0, 80);
        this.browserPanel.Name = "panel2";
        this.browserPanel.Size = new Size(0x278, 0x15f);
        this.browserPanel.TabIndex = 6;
        this.toolBar.Appearance = ToolBarAppearance.Flat;
        ToolBar.ToolBarButtonCollection buttons = this.toolBar.Buttons;
        ToolBarButton[] buttons2 = new ToolBarButton[] { this.backButton, this.forwardButton, this.separator1, this.stopButton, this.refreshButton, this.separator2, this.printButton };
        buttons.AddRange(buttons2);
        this.toolBar.DropDownArrows = true;
        this.toolBar.ImageList = this.toolBarImages;
        this.toolBar.Location = new Point(0, 0);
        this.toolBar.Name = "toolbar";
        this.toolBar.ShowToolTips = true;
        this.toolBar.Size = new Size(0x278, 0x24);
        this.toolBar.TabIndex = 5;
        this.toolBar.TextAlign = ToolBarTextAlign.Right;
        this.toolBar.ButtonClick += new ToolBarButtonClickEventHandler(this.OnToolBarButtonClick);
        this.backButton.Text = "戻る";
        this.backButton.ToolTipText = "戻る";
        this.forwardButton.ToolTipText = "進む";
        this.separator1.Style = ToolBarButtonStyle.Separator;
        this.stopButton.ToolTipText = "中止";
        this.refreshButton.ToolTipText = "ページ更新";
        this.separator2.Style = ToolBarButtonStyle.Separator;
        this.printButton.ToolTipText = "ファイルを開く";
        this.toolBarImages.ColorDepth = ColorDepth.Depth32Bit;
        this.toolBarImages.ImageSize = new Size(0x18, 0x18);
        this.toolBarImages.TransparentColor = Color.Transparent;
        this.progressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.progressBar.Location = new Point(0x1c0, 0x1b3);
        this.progressBar.Name = "progressBar";
        this.progressBar.Size = new Size(0x91, 0x10);
        this.progressBar.TabIndex = 9;
        this.saveFileDialog.DefaultExt = "htm";
        this.saveFileDialog.FileName = "document";
        this.saveFileDialog.Filter = "ページのみ|*.htm;*.html|すべてのファイル|*.*";
        this.saveFileDialog.Title = "上書き尾保存";
        this.headerPanel.Controls.Add(this.subtitleLabel);
        this.headerPanel.Controls.Add(this.titleLabel);
        this.headerPanel.Controls.Add(this.logoPanel);
        this.headerPanel.Controls.Add(this.detailLabel);
        this.headerPanel.Dock = DockStyle.Top;
        this.headerPanel.Location = new Point(0, 0);
        this.headerPanel.Name = "headerPanel";
        this.headerPanel.Size = new Size(0x278, 80);
        this.headerPanel.TabIndex = 10;
        this.subtitleLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
        this.subtitleLabel.BackColor = Color.Transparent;
        this.subtitleLabel.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.subtitleLabel.ForeColor = Color.White;
        this.subtitleLabel.Location = new Point(0x158, 0x20);
        this.subtitleLabel.Name = "label3";
        this.subtitleLabel.Size = new Size(0x110, 0x10);
        this.subtitleLabel.TabIndex = 2;
        this.titleLabel.BackColor = Color.Transparent;
        this.titleLabel.Font = new Font("Arial", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
        this.titleLabel.ForeColor = Color.White;
        this.titleLabel.Location = new Point(0x158, 0x10);
        this.titleLabel.Name = "label1";
        this.titleLabel.Size = new Size(0x90, 0x10);
        this.titleLabel.TabIndex = 1;
        this.titleLabel.Text = "永遠に続く螺旋の中で、私は何を思う";
        this.logoPanel.Dock = DockStyle.Left;
        this.logoPanel.Location = new Point(0, 0);
        this.logoPanel.Name = "panel1";
        this.logoPanel.Size = new Size(0x138, 80);
        this.logoPanel.TabIndex = 0;
        this.detailLabel.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
        this.detailLabel.BackColor = Color.Transparent;
        this.detailLabel.Font = new Font("Arial", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
        this.detailLabel.ForeColor = Color.White;
        this.detailLabel.Location = new Point(0x158, 0x30);
        this.detailLabel.Name = "label2";
        this.detailLabel.Size = new Size(0x110, 0x10);
        this.detailLabel.TabIndex = 2;
        this.progressTimer.Tick += new EventHandler(this.OnTimerTick);
        this.linkLabel.BackColor = Color.Transparent;
        this.linkLabel.Location = new Point(0x1a8, 0x5b);
        this.linkLabel.Name = "label4";
        this.linkLabel.Size = new Size(200, 0x10);
        this.linkLabel.TabIndex = 15;
        this.linkLabel.TabStop = true;
        this.linkLabel.Text = "それを受け取れるよう手を広げて待っているのか(binary artさん)";
        this.linkLabel.TextAlign = ContentAlignment.MiddleRight;
        this.linkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnLinkClicked);
        this.AutoScale = false;
        base.AutoScaleBaseSize = new Size(5, 13);
        this.ClientSize = new Size(0x278, 0x1c5);
        Control.ControlCollection controls = this.Controls;
        Control[] controls2 = new Control[] { this.linkLabel, this.progressBar, this.browserPanel, this.statusBar, this.headerPanel };
        controls.AddRange(controls2);
        this.MinimizeBox = false;
        this.MinimumSize = new Size(0x280, 480);
        this.Name = "Form1";
        this.SizeGripStyle = SizeGripStyle.Hide;
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = "永遠に続く螺旋の中で、私は何を思う";
        this.statusPanel.EndInit();
        this.infoPanel.EndInit();
        this.browserModePanel.EndInit();
        this.browser.EndInit();
        this.browserPanel.ResumeLayout(false);
        this.headerPanel.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Only the two bitmaps are released here, each guarded against null; the rest go through
    /// base.Dispose.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.headerBitmap != null))
        {
            this.headerBitmap.Dispose();
        }
        if (disposing && (this.logoBitmap != null))
        {
            this.logoBitmap.Dispose();
        }
        base.Dispose(disposing);
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        // Translation through the default Localizer runs after base.OnLoad has raised the Load
        // event.
        Localizer.GetDefault().TranslateControl(this);
    }

    private void GoBack(object sender, EventArgs e)
    {
        try
        {
            // If the browser throws, for example with no history, the button is disabled rather
            // than the error reaching the caller.
            this.browser.GoBack();
        }
        catch
        {
            this.backButton.Enabled = false;
        }
    }

    private void GoForward(object sender, EventArgs e)
    {
        try
        {
            this.browser.GoForward();
        }
        catch
        {
            this.forwardButton.Enabled = false;
        }
    }

    private void RefreshPage(object sender, EventArgs e)
    {
        try
        {
            // Refresh2 takes its level as a by-ref object, so the value is boxed first; any
            // failure is ignored.
            object objArg = 3;
            this.browser.Refresh2(ref objArg);
        }
        catch
        {
        }
    }

    private void StopLoading(object sender, EventArgs e)
    {
        this.browser.Stop();
        // Clearing the flag lets the wait loop in OnBeforeNavigate stop on its next pass, because
        // that loop pumps messages and so can process this click.
        this.downloading = false;
    }

    private void PrintPage(object sender, EventArgs e)
    {
        object objArg = null;
        object objArg2 = null;
        // Both in and out arguments are null; the browser shows its own print prompt.
        this.browser.ExecWB(SHDocVw.OLECMDID.OLECMDID_PRINT, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_PROMPTUSER, ref objArg, ref objArg2);
    }

    private void OnCommandStateChange(object sender, WebBrowserHost.CommandStateChangeEvent e)
    {
        switch (e.Command)
        {
            // Command 1 drives the forward button and 2 the back button; other commands are
            // ignored.
            case 1:
                this.forwardButton.Enabled = e.Enable;
                return;
            case 2:
                this.backButton.Enabled = e.Enable;
                return;
        }
    }

    private void OnProgressChange(object sender, WebBrowserHost.ProgressChangeEvent e)
    {
        // A Progress of -1 or a ProgressMax of 0 hides and resets the bar. Otherwise Maximum is
        // set before Value so Value stays in range: Progress 50 with ProgressMax 200 shows the bar
        // a quarter full.
        if ((e.Progress != -1) && (e.ProgressMax > 0))
        {
            this.progressBar.Maximum = e.ProgressMax;
            this.progressBar.Value = e.Progress;
            this.progressBar.Visible = true;
            return;
        }
        this.progressBar.Value = 0;
        this.progressBar.Visible = false;
    }

    private void OnStatusTextChange(object sender, WebBrowserHost.StatusTextChangeEvent e)
    {
        this.statusPanel.Text = e.Text;
        // During a download, empty browser status text is replaced by a localized message so the
        // panel is not blanked.
        if (this.downloading)
        {
            if ((e.Text == null) || (e.Text.Length == 0))
            {
                this.statusPanel.Text = Localizer.GetDefault().GetStringUsingAttribute("ブラウザで個人情報維持(検索履歴とか入力中の文章とか)はしません");
            }
        }
    }

    private void OnBrowserModeChange(object sender, WebBrowserHost.BrowserModeChangeEvent e)
    {
        // Any non-zero mode shows browserIcon with one tooltip; zero clears the icon and uses the
        // other tooltip.
        if (e.Mode != 0)
        {
            this.browserModePanel.Icon = this.browserIcon;
            this.browserModePanel.ToolTipText = Localizer.GetDefault().GetStringUsingAttribute("IEでwebをブラウズ");
            return;
        }
        this.browserModePanel.Icon = null;
        this.browserModePanel.ToolTipText = Localizer.GetDefault().GetStringUsingAttribute("ブラウザでwebをブラウズ");
    }

    private void OnBeforeNavigate(string url, int flags, string targetFrameName, ref object postData, string headers, ref bool cancel)
    {
        // Only addresses starting with "httpdownload:" (case-insensitive) are taken over, and only
        // when no download is already running.
        if ((url != null) && !this.downloading && url.ToLower(CultureInfo.InvariantCulture).StartsWith("httpdownload:"))
        {
            cancel = true;
            // The first 16 characters are dropped and the rest is resolved against the current
            // page address, so relative targets work.
            Uri requestUri = new Uri(new Uri(this.browser.GetLocationUrl()), url.Substring(16));
            WebRequest request = WebRequest.Create(requestUri);
            // A 60000 ms timeout, the same limit the wait loop enforces by hand.
            request.Timeout = 0xea60;
            object asyncState = new object();
            this.progressBar.Visible = true;
            this.progressBar.Maximum = 100;
            this.progressBar.Value = 0;
            // The timer moves the bar as an indeterminate indicator, because no real progress is
            // known until the response arrives.
            this.progressTimer.Enabled = true;
            this.downloading = true;
            this.statusPanel.Text = Localizer.GetDefault().GetStringUsingAttribute("ブラウザで個人情報維持(検索履歴とか入力中の文章とか)はしません");
            try
            {
                try
                {
                    DateTime utcNow = DateTime.UtcNow;
                    IAsyncResult result = request.BeginGetResponse(null, asyncState);
                    // Polls the response every 10 ms while pumping messages so the UI stays
                    // responsive, and stops early if StopLoading clears the flag.
                    while (!result.AsyncWaitHandle.WaitOne(0, false) && this.downloading)
                    {
                        Application.DoEvents();
                        if (DateTime.UtcNow.Subtract(utcNow).TotalMilliseconds > 60000)
                        {
                            throw new ConfigException("ダウンロードに失敗しました");
                        }
                        System.Threading.Thread.Sleep(10);
                    }
                    this.progressBar.Value = 100;
                    this.progressTimer.Enabled = false;
                    // After a stop, EndGetResponse is skipped and nothing is saved.
                    if (this.downloading)
                    {
                        WebResponse response = request.EndGetResponse(result);
                        try
                        {
                            StreamReader reader = new StreamReader(response.GetResponseStream());
                            string text = reader.ReadToEnd();
                            ConfigCollection config = new ConfigCollection();
                            config.LoadFromXml(text);
                            int index = -1;
                            string s = response.Headers["Content-Disposition"];
                            string fileName = null;
                            // Takes the filename from Content-Disposition. For `attachment;
                            // filename="a b.xml"` the index moves past "filename=" and the quote
                            // and ends at the next quote, giving "a b.xml"; for `filename=x.xml;
                            // size=3` it ends at the semicolon, giving "x.xml"; with no terminator
                            // it runs to the end of the header.
                            if ((s != null) && (s.Length > 0))
                            {
                                index = s.IndexOf("filename=");
                                int num4 = -1;
                                if (index > -1)
                                {
                                    index += 9;
                                    if (s[index] == '"')
                                    {
                                        index++;
                                        num4 = s.IndexOf('"', index);
                                    }
                                    else
                                    {
                                        num4 = s.IndexOf(';', index);
                                    }
                                    if (num4 == -1)
                                    {
                                        num4 = s.Length;
                                    }
                                    fileName = s.Substring(index, num4 - index);
                                }
                            }
                            // Without a usable header, the last segment of the current page's path
                            // is used.
                            if (fileName == null)
                            {
                                fileName = Path.GetFileName(new Uri(this.browser.GetLocationUrl()).AbsolutePath);
                            }
                            // GetFileName drops any directory part, so "../x.xml" becomes "x.xml";
                            // empty, "." and ".." fall back to the page's file name.
                            fileName = Path.GetFileName(fileName.Trim());
                            if ((fileName.Length == 0) || (fileName == ".") || (fileName == ".."))
                            {
                                fileName = Path.GetFileName(new Uri(this.browser.GetLocationUrl()).AbsolutePath);
                            }
                            // The file goes into the directory of the path that the resources
                            // collection reports.
                            fileName = Path.Combine(Path.GetDirectoryName(this.resources.GetCollection().GetFilePath()), fileName);
                            fileName = fileName.Replace("/", "");
                            if (File.Exists(fileName))
                            {
                                switch (MessageBox.Show(this, Localizer.GetDefault().FormatString("ファイル[{0}]は既に存在しますが、上書きしますか？", new object[] { fileName }), Localizer.GetDefault().GetStringUsingAttribute("上書きを確認しています"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
                                {
                                    case DialogResult.Cancel:
                                    {
                                        // Cancel abandons the save; the finally blocks still
                                        // dispose the response and reset the UI, and DialogResult
                                        // is left unchanged.
                                        return;
                                    }
                                    case DialogResult.No:
                                    {
                                        // No lets the user pick another path, and closing the
                                        // dialog without OK abandons the save. Yes falls through
                                        // and overwrites the existing file.
                                        if (this.saveFileDialog.ShowDialog(this) == DialogResult.OK)
                                        {
                                            fileName = this.saveFileDialog.FileName;
                                            break;
                                        }
                                        return;
                                    }
                                }
                            }
                            // The file is written first and then imported into the resources from
                            // that same path.
                            config.SaveToFileWithFallback(fileName, true);
                            this.resources.ImportFile(fileName);
                            if (MessageBox.Show(this, Localizer.GetDefault().FormatString("ファイル[{0}]をブラウザで開きますか？", new object[] { fileName }), Localizer.GetDefault().GetStringUsingAttribute("ファイルを開く、ばい"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                try
                                {
                                    string path = fileName;
                                    // On Yes, the save dialog is shown again, and a different
                                    // chosen path receives a copy, replacing any file already
                                    // there. Copy errors are only reported, so the form still
                                    // finishes with OK.
                                    if ((this.saveFileDialog.ShowDialog(this) == DialogResult.OK) && (this.saveFileDialog.FileName != path))
                                    {
                                        File.Copy(path, this.saveFileDialog.FileName, true);
                                    }
                                }
                                catch (Exception exception)
                                {
                                    MessageBox.Show(this, Localizer.GetDefault().FormatString("ファイルのコピーに失敗しました。\n{0}", new object[] { exception.Message }), "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                }
                            }
                            // Setting DialogResult closes the form when it was shown modally.
                            this.DialogResult = DialogResult.OK;
                        }
                        finally
                        {
                            if (response != null)
                            {
                                ((IDisposable) response).Dispose();
                            }
                        }
                    }
                }
                catch (Exception exception3)
                {
                    // A timeout, a request error, bad XML or a failed save all end here with one
                    // message; DialogResult stays unchanged.
                    this.progressTimer.Enabled = false;
                    MessageBox.Show(this, Localizer.GetDefault().FormatString("ファイルのダウンロードに失敗しました。\n{0}", new object[] { exception3.Message }), "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            finally
            {
                // Runs on every path, including the early returns, so the next download link is
                // accepted and the bar is hidden.
                this.statusPanel.Text = "";
                this.downloading = false;
                this.progressBar.Visible = false;
                this.progressTimer.Enabled = false;
            }
        }
    }

    private void OnTimerTick(object sender, EventArgs e)
    {
        // Steps the bar by one per tick and wraps to 0 at Maximum, which is 100 during a download.
        this.progressBar.Increment(1);
        if (this.progressBar.Value == this.progressBar.Maximum)
        {
            this.progressBar.Value = 0;
        }
    }

    private void OnToolBarButtonClick(object sender, ToolBarButtonClickEventArgs e)
    {
        // Matches by button reference; separators and any other button do nothing.
        if (e.Button == this.refreshButton)
        {
            this.RefreshPage(sender, e);
        }
        else if (e.Button == this.stopButton)
        {
            this.StopLoading(sender, e);
        }
        else if (e.Button == this.printButton)
        {
            this.PrintPage(sender, e);
        }
        else if (e.Button == this.backButton)
        {
            this.GoBack(sender, e);
        }
        else if (e.Button == this.forwardButton)
        {
            this.GoForward(sender, e);
        }
    }

    private void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        // The dialog shares this form's resources, and OK from it closes this form with OK as
        // well.
        using (FileImportDialog dialog = new FileImportDialog(this.resources))
        {
            dialog.Owner = this;
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                this.DialogResult = DialogResult.OK;
            }
        }
    }
}
