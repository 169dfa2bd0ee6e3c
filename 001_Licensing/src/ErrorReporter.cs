using System;
using System.Windows.Forms;

/// <summary>
/// Asks the user what to do about a failed licensing step.
/// </summary>
internal static class ErrorReporter
{
    /// <summary>
    /// True when the user asks to try the server again; false when unattended.
    /// </summary>
    public static bool AskRetry(IWin32Window owner, Exception error, string url)
    {
        if (AboutDialog.SuppressDialog())
        {
            return false;
        }
        string message = url + Environment.NewLine + AboutDialog.GetErrorMessage(error);
        return MessageBox.Show(owner, message, url, MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning) == DialogResult.Retry;
    }
}
