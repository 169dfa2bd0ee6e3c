/*
 * Drives the caret, the selection and scrolling in one Visual Studio text view through IVsTextView
 * calls. Each call goes through ErrorHandler.ThrowOnFailure, so a failing HRESULT becomes an
 * exception. A syntax node in the same file as the view is reached by moving the caret in place. A
 * node in any other file goes through the static NavigateToSpan, which finds the file in the
 * running document table and asks the text manager to open the file and position the caret.
 * Position and Range read and write the caret and the selection directly on the held view.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Runtime.InteropServices;
using BranoMex.Prirara.VisualStudio.Utilities;
using SyntaxTree;
using Editing;

namespace BuildNotifier {
  public partial class TextViewNavigator : ITextNavigator {
    IVsTextView view;
    public TextViewNavigator(IVsTextView view) {
      this.view = view;
    }

    public void CenterOnCaret() {
      TextPosition point = this.Position;
      ErrorHandler.ThrowOnFailure(view.CenterLines(point.Line, 1));
    }

    public void Navigate() {
      Navigate(this.Position);
    }

    public void Navigate(TextPosition point) {

    }

    public void NavigateTo(SyntaxNode point) {
      // The paths are compared without regard to case, so two paths that differ only in letter
      // case count as this view's file. ClearSelection runs before SetCaretPos so that no earlier
      // selection is left around the new caret.
      if (string.Compare(point.File.Path, FileUtils.FileNameOf(this.view), StringComparison.InvariantCultureIgnoreCase) == 0) {
        var pos = point.GetStartPoint();
        ErrorHandler.ThrowOnFailure(view.ClearSelection(0));
        ErrorHandler.ThrowOnFailure(view.SetCaretPos(pos.Line, pos.LinePos)); 
        ErrorHandler.ThrowOnFailure(view.CenterLines(pos.Line, 1));
      }
      else 
        NavigateToSpan(point);
    }

    public void SelectRange(TextSelection range) {
      ErrorHandler.ThrowOnFailure(view.ClearSelection(0));
      ErrorHandler.ThrowOnFailure(view.SetCaretPos(range.StartLine, range.StartPos));
      // When Extend is set, the whole extent is scrolled into view instead of centring the start
      // line. In both cases the caret stays at the start of the range.
      if (range.Extend)
        ErrorHandler.ThrowOnFailure(view.EnsureSpanVisible(DocumentHolder.ToTextSpan(range.Extent)));
      else
        ErrorHandler.ThrowOnFailure(view.CenterLines(range.StartLine, 1));
    }

    public static void NavigateToSpan(SyntaxNode code) {
      var pos = code.GetStartPoint();
      var file = code.File;
      FileUtils.CheckForReadOnly(file.Path);
      IVsRunningDocumentTable rdt = Package.GetGlobalService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
      IVsHierarchy hier;
      IntPtr docData;
      uint cookie;
      uint itemID;
      // RDT_NoLock looks the document up without taking a lock, so nothing here has to release
      // one. If docData comes back zero, the exception below is thrown.
      ErrorHandler.ThrowOnFailure(rdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, file.Path, out hier, out cookie, out docData, out itemID));
      if (docData == IntPtr.Zero)
        throw new Exception("Failed to get doc data object");
      IVsTextBuffer buffer = (IVsTextBuffer)Marshal.GetObjectForIUnknown(docData); // GetObjectForIUnknown => AddRef. We get the object, but do not release...
      var viewType = VSConstants.LOGVIEWID_TextView;
      var textMgr = Package.GetGlobalService(typeof(SVsTextManager)) as IVsTextManager;
      ErrorHandler.ThrowOnFailure(textMgr.NavigateToLineAndColumn(buffer, ref viewType, pos.Line, pos.LinePos, pos.Line, pos.LinePos));
    }

    public TextPosition Position {
      get {
        int line;
        int pos;
        ErrorHandler.ThrowOnFailure(view.GetCaretPos(out line, out pos));

        return new TextPosition(line, pos);
      }
      set {
        ErrorHandler.ThrowOnFailure(view.SetCaretPos(value.Line, value.LinePos));
      }
    }

    public TextRange Range {
      get {
        int anchorLine;
        int anchorCol;
        int endLine;
        int endCol;
        ErrorHandler.ThrowOnFailure(view.GetSelection(out anchorLine, out anchorCol, out endLine, out endCol));

        return new TextRange(anchorLine, anchorCol, endLine, endCol);
      }
      set {
        // The old selection is cleared first, then the anchor and end of the new range are set
        // from StartLine/StartPos and EndLine/EndPos.
        ErrorHandler.ThrowOnFailure(view.ClearSelection(0));
        ErrorHandler.ThrowOnFailure(view.SetSelection(value.StartLine, value.StartPos, value.EndLine, value.EndPos));
      }
    }

    public object CodeView {
      get { return view; }
    }
  }
}
