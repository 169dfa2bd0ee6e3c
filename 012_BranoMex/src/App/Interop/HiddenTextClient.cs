/*
 * Answers Visual Studio's hidden-region callbacks for one text view. Only GetTipText does real
 * work: it reads the collapsed region's span and returns that text from the view's buffer. The
 * other callbacks do nothing and return 0.
 */
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.TextManager.Interop;


namespace App.Interop
{
  [ComVisible(false)]
  public class HiddenTextClient : IVsHiddenTextClient
  {
    private IVsTextView m_view;
    public HiddenTextClient(IVsTextView vp)
    {
      m_view = vp;
    }
    public void OnHiddenRegionChange(IVsHiddenRegion pRegion, HIDDEN_REGION_EVENT dwEvent, int iManager)
    {
    }
    public void OnBeforeSessionEnd()
    {
    }
    public int MakeBaseSpanVisible(IVsHiddenRegion pRegion, TextSpan[] ptsBaseSpan)
    {
      return 0;
    }
    /// <summary>
    /// Fills only the first slot of pbstrText, and does nothing when the array is empty.
    /// </summary>
    public int GetTipText(IVsHiddenRegion pRegion, string[] pbstrText)
    {
      if (pbstrText.Length > 0)
      {
        IVsTextLines vT;
        m_view.GetBuffer(out vT);
        string regionText = "";
        TextSpan[] TS = new TextSpan[1];
        pRegion.GetSpan(TS);
        int lines = TS[0].iEndLine - TS[0].iStartLine;
        if (lines > 25)
        {
          int lineLength;
          // The full length of the last kept line is used as its end index, so that line is
          // included whole.
          vT.GetLengthOfLine(TS[0].iStartLine + 25, out lineLength);
          vT.GetLineText(TS[0].iStartLine, TS[0].iStartIndex, TS[0].iStartLine + 25, lineLength, out regionText);
          regionText += "...";
        }
        else
          vT.GetLineText(TS[0].iStartLine, TS[0].iStartIndex, TS[0].iEndLine, TS[0].iEndIndex, out regionText);
        pbstrText[0] = regionText;
      }
      return 0;
    }
    public int GetMarkerCommandInfo(IVsHiddenRegion pRegion, int iMarker, string[] pbstrCommandText, uint[] pcmdf)
    {
      return 0;
    }
    public int ExecMarkerCommand(IVsHiddenRegion pRegion, int iMarker)
    {
      return 0;
    }
  }
}
