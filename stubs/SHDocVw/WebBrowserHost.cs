// Stand-in for the ActiveX web browser control (the AxHost wrapper of SHDocVw's WebBrowser) that
// 001_Licensing's dialogs embed. It renders nothing: it keeps the address history, shows the
// current address as text and raises the browser's events, so the dialogs open and their
// buttons work on any platform. Compiled into 001_Licensing (see 001_Licensing.csproj).
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

public class WebBrowserHost : Control, ISupportInitialize
{
    /// <summary>The assembly the browser control classes are looked up in.</summary>
    public static readonly Assembly browserClassId = typeof(WebBrowserHost).Assembly;

    public delegate void StatusTextChangeEventHandler(object sender, StatusTextChangeEvent e);
    public delegate void ProgressChangeEventHandler(object sender, ProgressChangeEvent e);
    public delegate void CommandStateChangeEventHandler(object sender, CommandStateChangeEvent e);
    public delegate void BrowserModeChangeEventHandler(object sender, BrowserModeChangeEvent e);
    public delegate void BeforeNavigateEventHandler(string url, int flags, string targetFrameName, ref object postData, string headers, ref bool cancel);

    public class StatusTextChangeEvent : EventArgs
    {
        public string Text;
        public StatusTextChangeEvent(string text) { Text = text; }
    }

    public class ProgressChangeEvent : EventArgs
    {
        public int Progress;
        public int ProgressMax;
        public ProgressChangeEvent(int progress, int progressMax) { Progress = progress; ProgressMax = progressMax; }
    }

    public class CommandStateChangeEvent : EventArgs
    {
        public int Command;
        public bool Enable;
        public CommandStateChangeEvent(int command, bool enable) { Command = command; Enable = enable; }
    }

    public class BrowserModeChangeEvent : EventArgs
    {
        public int Mode;
        public BrowserModeChangeEvent(int mode) { Mode = mode; }
    }

    private readonly ArrayList history = new ArrayList();
    private int position = -1;

    public event StatusTextChangeEventHandler StatusTextChange;
    public event ProgressChangeEventHandler ProgressChange;
    public event CommandStateChangeEventHandler CommandStateChange;
    public event BeforeNavigateEventHandler BeforeNavigate;

    public Control ContainingControl { get; set; }

    public AxHost.State OcxState { get; set; }

    public void BeginInit()
    {
    }

    public void EndInit()
    {
    }

    public void AddEventHandler(StatusTextChangeEventHandler handler) { StatusTextChange += handler; }
    public void AddEventHandler(ProgressChangeEventHandler handler) { ProgressChange += handler; }
    public void AddEventHandler(CommandStateChangeEventHandler handler) { CommandStateChange += handler; }
    public void AddEventHandler(BeforeNavigateEventHandler handler) { BeforeNavigate += handler; }

    public string GetLocationUrl()
    {
        return position < 0 ? "about:blank" : (string)history[position];
    }

    public void Navigate(string url)
    {
        object none = null;
        Navigate(url, ref none, ref none, ref none, ref none);
    }

    public void Navigate(string url, ref object flags, ref object targetFrameName, ref object postData, ref object headers)
    {
        bool cancel = false;
        if (BeforeNavigate != null)
        {
            BeforeNavigate(url, 0, null, ref postData, null, ref cancel);
        }
        if (cancel)
        {
            return;
        }
        history.RemoveRange(position + 1, history.Count - position - 1);
        history.Add(url);
        position = history.Count - 1;
        Show();
    }

    public void GoBack()
    {
        if (position > 0)
        {
            position--;
            Show();
        }
    }

    public void GoForward()
    {
        if (position < history.Count - 1)
        {
            position++;
            Show();
        }
    }

    public void Stop()
    {
        if (ProgressChange != null) ProgressChange(this, new ProgressChangeEvent(-1, 0));
    }

    public void Refresh2(ref object level)
    {
        Show();
    }

    /// <summary>Commands (printing) are not carried out by the stand-in.</summary>
    public void ExecWB(SHDocVw.OLECMDID command, SHDocVw.OLECMDEXECOPT option, ref object input, ref object output)
    {
    }

    private new void Show()
    {
        Text = GetLocationUrl();
        Invalidate();
        if (CommandStateChange != null)
        {
            CommandStateChange(this, new CommandStateChangeEvent(1, position < history.Count - 1));
            CommandStateChange(this, new CommandStateChangeEvent(2, position > 0));
        }
        if (StatusTextChange != null) StatusTextChange(this, new StatusTextChangeEvent(Text));
        if (ProgressChange != null) ProgressChange(this, new ProgressChangeEvent(-1, 0));
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak);
    }
}
