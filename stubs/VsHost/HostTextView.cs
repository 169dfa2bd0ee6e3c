// Part of the Visual Studio host stand-in (stubs/VsHost): the editor's view of a text buffer
// (IVsTextView) with its command-filter chain, caret and selection, the completion and tip
// windows it shows and its view events. A command goes to the top filter of the chain; the
// view's own handling ends the chain and does the plain editing (typing, return, delete, caret
// moves). See StandIn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace VsHost
{
    public class HostTextView
    {
        public readonly HostTextBuffer Buffer;
        public readonly IVsTextView Proxy;
        public readonly HostConnectionPoint Events = new HostConnectionPoint(typeof(IVsTextViewEvents));
        public int CaretLine, CaretColumn, AnchorLine, AnchorColumn;

        /// <summary>The top of the command-filter chain (the view's own handling until a filter is added).</summary>
        IOleCommandTarget top;

        /// <summary>The completion list last shown (null when dismissed), and its flags.</summary>
        public IVsCompletionSet Completion;
        public uint CompletionFlags;

        /// <summary>The tip window last shown (null when dismissed).</summary>
        public IVsTipWindow Tip;

        /// <summary>The spans last highlighted as matching braces or keywords.</summary>
        public TextSpan[] Braces = new TextSpan[0];

        public HostTextView(HostTextBuffer buffer)
        {
            Buffer = buffer;
            Proxy = StandIn.Of<IVsTextView>(this, typeof(IConnectionPointContainer));
            top = StandIn.Of<IOleCommandTarget>(new ViewCommands(this));
        }

        /// <summary>Runs a command as the shell does: through the view's filter chain.</summary>
        public int Exec(Guid group, uint id, IntPtr pvaIn)
        {
            return top.Exec(ref group, id, 0, pvaIn, IntPtr.Zero);
        }

        public int Exec(VSConstants.VSStd2KCmdID id)
        {
            return Exec(VSConstants.VSStd2K, (uint)id, IntPtr.Zero);
        }

        /// <summary>Types the text a character at a time (TYPECHAR with the character in a VARIANT); "\n" is Return.</summary>
        public void Type(string text)
        {
            foreach (char ch in text)
            {
                if (ch == '\n')
                {
                    Exec(VSConstants.VSStd2KCmdID.RETURN);
                    continue;
                }
                IntPtr variant = Marshal.AllocCoTaskMem(32);
                try
                {
                    Marshal.GetNativeVariantForObject((ushort)ch, variant);
                    Exec(VSConstants.VSStd2K, (uint)VSConstants.VSStd2KCmdID.TYPECHAR, variant);
                }
                finally
                {
                    Marshal.FreeCoTaskMem(variant);
                }
            }
        }

        public int AddCommandFilter(IOleCommandTarget pNewCmdTarg, out IOleCommandTarget ppNextCmdTarg)
        {
            ppNextCmdTarg = top;
            top = pNewCmdTarg;
            return 0;
        }

        public int RemoveCommandFilter(IOleCommandTarget pCmdTarg)
        {
            return 0;
        }

        public int FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            ppCP = riid == Events.Interface.GUID ? Events.Proxy : null;
            return ppCP != null ? 0 : unchecked((int)0x80040200);
        }

        /// <summary>Tells the view's listeners that it has the focus (OnSetFocus).</summary>
        public void Focus()
        {
            foreach (IVsTextViewEvents sink in Events.Sinks.Values.ToList())
                sink.OnSetFocus(Proxy);
        }

        public int GetBuffer(out IVsTextLines ppBuffer)
        {
            ppBuffer = Buffer.Proxy;
            return 0;
        }

        public int GetCaretPos(out int piLine, out int piColumn)
        {
            piLine = CaretLine;
            piColumn = CaretColumn;
            return 0;
        }

        public int SetCaretPos(int iLine, int iColumn)
        {
            CaretLine = AnchorLine = iLine;
            CaretColumn = AnchorColumn = iColumn;
            return 0;
        }

        public int GetSelection(out int piAnchorLine, out int piAnchorCol, out int piEndLine, out int piEndCol)
        {
            piAnchorLine = AnchorLine;
            piAnchorCol = AnchorColumn;
            piEndLine = CaretLine;
            piEndCol = CaretColumn;
            return 0;
        }

        public int SetSelection(int iAnchorLine, int iAnchorCol, int iEndLine, int iEndCol)
        {
            AnchorLine = iAnchorLine;
            AnchorColumn = iAnchorCol;
            CaretLine = iEndLine;
            CaretColumn = iEndCol;
            return 0;
        }

        public int GetSelectionSpan(TextSpan[] pSpan)
        {
            bool anchorFirst = AnchorLine < CaretLine || AnchorLine == CaretLine && AnchorColumn <= CaretColumn;
            pSpan[0] = anchorFirst
                ? new TextSpan { iStartLine = AnchorLine, iStartIndex = AnchorColumn, iEndLine = CaretLine, iEndIndex = CaretColumn }
                : new TextSpan { iStartLine = CaretLine, iStartIndex = CaretColumn, iEndLine = AnchorLine, iEndIndex = AnchorColumn };
            return 0;
        }

        public int ClearSelection(int fMoveToAnchor)
        {
            if (fMoveToAnchor != 0)
                SetCaretPos(AnchorLine, AnchorColumn);
            else
                SetCaretPos(CaretLine, CaretColumn);
            return 0;
        }

        public int GetNearestPosition(int iLine, int iCol, out int piPos, out int piVirtualSpaces)
        {
            piVirtualSpaces = 0;
            return Buffer.GetPositionOfLineIndex(iLine, iCol, out piPos);
        }

        public int CenterLines(int iTopLine, int iCount) { return 0; }
        public int EnsureSpanVisible(TextSpan span) { return 0; }

        public int HighlightMatchingBrace(uint dwFlags, uint cSpans, TextSpan[] rgBaseSpans)
        {
            Braces = rgBaseSpans.Take((int)cSpans).ToArray();
            return 0;
        }

        public int UpdateCompletionStatus(IVsCompletionSet pCompSet, uint dwFlags)
        {
            Completion = pCompSet;
            CompletionFlags = dwFlags;
            return 0;
        }

        public int UpdateTipWindow(IVsTipWindow pTipWindow, uint dwFlags)
        {
            Tip = (dwFlags & (uint)TipWindowFlags.UTW_DISMISS) != 0 ? null : pTipWindow;
            return 0;
        }
    }

    /// <summary>The view's own command handling, at the end of the filter chain: the plain editing.</summary>
    public class ViewCommands
    {
        readonly HostTextView view;

        public ViewCommands(HostTextView view)
        {
            this.view = view;
        }

        public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            return (int)Constants.OLECMDERR_E_NOTSUPPORTED;
        }

        public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (pguidCmdGroup != VSConstants.VSStd2K)
                return (int)Constants.OLECMDERR_E_NOTSUPPORTED;
            HostTextBuffer buffer = view.Buffer;
            int line = view.CaretLine, column = view.CaretColumn;
            TextSpan span;
            switch ((VSConstants.VSStd2KCmdID)nCmdID)
            {
                case VSConstants.VSStd2KCmdID.TYPECHAR:
                    // A caret past the line's end (virtual space, where the language's smart indent puts it) is filled with spaces first.
                    span = buffer.Replace(line, Math.Min(column, buffer.Lines[line].Length), line, Math.Min(column, buffer.Lines[line].Length), new string(' ', Math.Max(0, column - buffer.Lines[line].Length)) + ((char)(ushort)Marshal.GetObjectForNativeVariant(pvaIn)).ToString());
                    break;
                case VSConstants.VSStd2KCmdID.RETURN:
                    span = buffer.Replace(line, column, line, column, "\n");
                    break;
                case VSConstants.VSStd2KCmdID.BACKSPACE:
                    if (column == 0 && line == 0)
                        return 0;
                    span = column > 0 ? buffer.Replace(line, column - 1, line, column, "") : buffer.Replace(line - 1, buffer.Lines[line - 1].Length, line, 0, "");
                    break;
                case VSConstants.VSStd2KCmdID.LEFT:
                    return view.SetCaretPos(line, Math.Max(0, column - 1));
                case VSConstants.VSStd2KCmdID.RIGHT:
                    return view.SetCaretPos(line, Math.Min(buffer.Lines[line].Length, column + 1));
                case VSConstants.VSStd2KCmdID.UP:
                    return view.SetCaretPos(Math.Max(0, line - 1), column);
                case VSConstants.VSStd2KCmdID.DOWN:
                    return view.SetCaretPos(Math.Min(buffer.Lines.Count - 1, line + 1), column);
                default:
                    return (int)Constants.OLECMDERR_E_NOTSUPPORTED;
            }
            return view.SetCaretPos(span.iEndLine, span.iEndIndex);
        }
    }
}
