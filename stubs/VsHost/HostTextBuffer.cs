// Part of the Visual Studio host stand-in (stubs/VsHost): the editor's text buffer for a language
// service (IVsTextLines with IVsUserData, its text-change events through a connection point,
// compound actions, edit points and line markers). It keeps the text as lines; an edit replaces
// a span and tells the buffer's listeners which lines changed. See StandIn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace VsHost
{
    public class HostTextBuffer
    {
        /// <summary>The buffer's moniker in its user data (the file it holds).</summary>
        static readonly Guid MonikerGuid = new Guid("978A8E17-4DF8-432A-9623-D530A26452BC");

        public readonly string FileName;
        public readonly List<string> Lines;
        public readonly IVsTextLines Proxy;
        public readonly HostConnectionPoint Events = new HostConnectionPoint(typeof(IVsTextLinesEvents));
        readonly string newLine;

        /// <summary>The compound actions opened and closed (undo units), by name; Depth is the number open now.</summary>
        public readonly List<string> UndoUnits = new List<string>();
        public int Depth;

        /// <summary>The line markers created on the buffer (type and span).</summary>
        public readonly List<string> Markers = new List<string>();

        public HostTextBuffer(string fileName, string text)
        {
            FileName = fileName;
            newLine = text.Contains("\r\n") ? "\r\n" : "\n";
            Lines = text.Replace("\r\n", "\n").Split('\n').ToList();
            Proxy = StandIn.Of<IVsTextLines>(this, typeof(IVsTextBuffer), typeof(IVsUserData), typeof(IConnectionPointContainer), typeof(IVsCompoundAction), typeof(Microsoft.VisualStudio.Shell.Interop.IVsPersistDocData));
        }

        public string Text
        {
            get { return string.Join(newLine, Lines); }
        }

        public int GetLineCount(out int piLineCount)
        {
            piLineCount = Lines.Count;
            return 0;
        }

        public int GetLengthOfLine(int iLine, out int piLength)
        {
            piLength = iLine >= 0 && iLine < Lines.Count ? Lines[iLine].Length : 0;
            return iLine >= 0 && iLine < Lines.Count ? 0 : unchecked((int)0x80070057);
        }

        public int GetLastLineIndex(out int piLine, out int piIndex)
        {
            piLine = Lines.Count - 1;
            piIndex = Lines[piLine].Length;
            return 0;
        }

        public int GetSize(out int piLength)
        {
            piLength = Text.Length;
            return 0;
        }

        public int GetPositionOfLineIndex(int iLine, int iIndex, out int piPosition)
        {
            piPosition = Lines.Take(iLine).Sum(l => l.Length + newLine.Length) + iIndex;
            return 0;
        }

        public int GetLineIndexOfPosition(int iPosition, out int piLine, out int piColumn)
        {
            piLine = 0;
            while (piLine < Lines.Count - 1 && iPosition > Lines[piLine].Length)
                iPosition -= Lines[piLine++].Length + newLine.Length;
            piColumn = iPosition;
            return 0;
        }

        public int GetLineText(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, out string pbstrBuf)
        {
            int start, end;
            GetPositionOfLineIndex(iStartLine, iStartIndex, out start);
            GetPositionOfLineIndex(iEndLine, iEndIndex, out end);
            pbstrBuf = Text.Substring(start, end - start);
            return 0;
        }

        public int ReplaceLines(int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IntPtr pszText, int iNewLen, TextSpan[] pChangedSpan)
        {
            TextSpan span = Replace(iStartLine, iStartIndex, iEndLine, iEndIndex, pszText == IntPtr.Zero ? "" : Marshal.PtrToStringUni(pszText, iNewLen));
            if (pChangedSpan != null && pChangedSpan.Length > 0)
                pChangedSpan[0] = span;
            return 0;
        }

        /// <summary>Replaces the text between the two positions and tells the listeners (OnChangeLineText); the new text's span.</summary>
        public TextSpan Replace(int startLine, int startIndex, int endLine, int endIndex, string text)
        {
            string[] inserted = text.Replace("\r\n", "\n").Split('\n');
            string before = Lines[startLine].Substring(0, startIndex);
            string after = Lines[endLine].Substring(endIndex);
            Lines.RemoveRange(startLine, endLine - startLine + 1);
            inserted[0] = before + inserted[0];
            int newEndIndex = inserted[inserted.Length - 1].Length;
            inserted[inserted.Length - 1] += after;
            Lines.InsertRange(startLine, inserted);
            TextLineChange change = new TextLineChange
            {
                iStartLine = startLine, iStartIndex = startIndex, iOldEndLine = endLine, iOldEndIndex = endIndex,
                iNewEndLine = startLine + inserted.Length - 1, iNewEndIndex = newEndIndex
            };
            foreach (IVsTextLinesEvents sink in Events.Sinks.Values.ToList())
                sink.OnChangeLineText(new[] { change }, 0);
            return new TextSpan { iStartLine = startLine, iStartIndex = startIndex, iEndLine = change.iNewEndLine, iEndIndex = newEndIndex };
        }

        public int GetData(ref Guid riidKey, out object pvtData)
        {
            pvtData = riidKey == MonikerGuid ? FileName : null;
            return pvtData != null ? 0 : unchecked((int)0x80004005);
        }

        public int FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            ppCP = riid == Events.Interface.GUID ? Events.Proxy : null;
            return ppCP != null ? 0 : unchecked((int)0x80040200);
        }

        public int OpenCompoundAction(string pszDescription)
        {
            UndoUnits.Add(pszDescription);
            Depth++;
            return 0;
        }

        public int CloseCompoundAction()
        {
            Depth--;
            return 0;
        }

        public int AbortCompoundAction()
        {
            Depth--;
            UndoUnits.Add("(aborted)");
            return 0;
        }

        public int CreateEditPoint(int iLine, int iIndex, out object ppEditPoint)
        {
            ppEditPoint = StandIn.Of<EnvDTE.EditPoint>(new HostEditPoint(this, iLine, iIndex), typeof(EnvDTE.TextPoint));
            return 0;
        }

        public int CreateTextPoint(int iLine, int iIndex, out object ppTextPoint)
        {
            return CreateEditPoint(iLine, iIndex, out ppTextPoint);
        }

        public int CreateLineMarker(int iMarkerType, int iStartLine, int iStartIndex, int iEndLine, int iEndIndex, IVsTextMarkerClient pClient, IVsTextLineMarker[] ppMarker)
        {
            Markers.Add(string.Format("marker {0} at {1}:{2}-{3}:{4}", iMarkerType, iStartLine, iStartIndex, iEndLine, iEndIndex));
            if (ppMarker != null && ppMarker.Length > 0)
                ppMarker[0] = StandIn.Of<IVsTextLineMarker>(new HostMarker(iStartLine, iStartIndex, iEndLine, iEndIndex), typeof(IVsTextMarker));
            return 0;
        }
    }

    /// <summary>A line marker: its span, and whether it was taken off the buffer.</summary>
    public class HostMarker
    {
        TextSpan span;
        public bool Invalid;

        public HostMarker(int startLine, int startIndex, int endLine, int endIndex)
        {
            span = new TextSpan { iStartLine = startLine, iStartIndex = startIndex, iEndLine = endLine, iEndIndex = endIndex };
        }

        public int GetCurrentSpan(TextSpan[] pSpan)
        {
            pSpan[0] = span;
            return 0;
        }

        public int Invalidate()
        {
            Invalid = true;
            return 0;
        }

        public int UnadviseClient()
        {
            return 0;
        }
    }

    /// <summary>
    /// An edit point of the automation model (EnvDTE.EditPoint) on a buffer: lines and columns as
    /// the automation model counts them (from 1).
    /// </summary>
    public class HostEditPoint
    {
        readonly HostTextBuffer buffer;
        public int Line, Index;

        public HostEditPoint(HostTextBuffer buffer, int line, int index)
        {
            this.buffer = buffer;
            Line = line;
            Index = index;
        }

        public int get_Line() { return Line + 1; }
        public int get_LineCharOffset() { return Index + 1; }
        public int get_DisplayColumn() { return Index + 1; }
        public int get_AbsoluteCharOffset() { int p; buffer.GetPositionOfLineIndex(Line, Index, out p); return p + 1; }

        /// <summary>Replaces the text between this point and the other with text (the flags only format it).</summary>
        public void ReplaceText(object PointOrCount, string Text, int Flags)
        {
            HostEditPoint other = (HostEditPoint)StandIn.ModelOf(PointOrCount);
            bool first = Line < other.Line || Line == other.Line && Index <= other.Index;
            HostEditPoint start = first ? this : other, end = first ? other : this;
            TextSpan span = buffer.Replace(start.Line, start.Index, end.Line, end.Index, Text);
            Line = span.iEndLine;
            Index = span.iEndIndex;
        }

        public void Insert(string Text)
        {
            TextSpan span = buffer.Replace(Line, Index, Line, Index, Text);
            Line = span.iEndLine;
            Index = span.iEndIndex;
        }

        /// <summary>Fills the line with spaces up to the column (from 1).</summary>
        public void PadToColumn(int Column)
        {
            if (Index < Column - 1)
                Insert(new string(' ', Column - 1 - Index));
        }
    }

    /// <summary>A connection point for one events interface: the sinks advised, by cookie.</summary>
    public class HostConnectionPoint
    {
        public readonly Type Interface;
        public readonly IConnectionPoint Proxy;
        public readonly Dictionary<uint, object> Sinks = new Dictionary<uint, object>();
        uint next;

        public HostConnectionPoint(Type events)
        {
            Interface = events;
            Proxy = StandIn.Of<IConnectionPoint>(this);
        }

        public void Advise(object pUnkSink, out uint pdwCookie)
        {
            pdwCookie = ++next;
            Sinks[pdwCookie] = pUnkSink;
        }

        public void Unadvise(uint dwCookie)
        {
            Sinks.Remove(dwCookie);
        }
    }
}
