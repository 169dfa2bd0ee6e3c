using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TextManager.Interop;
using BranoMex.Prirara.VisualStudio.Properties;

namespace BranoMex.Prirara.VisualStudio.Language
{
    /// <summary>
    /// Runs the snippet (expansion) sessions of the language's code windows; one instance serves
    /// every window (LanguageService.ContextStore). Expand inserts the snippet whose shortcut is
    /// the text of a span, InsertSnippet shows the shell's snippet picker; while a session is
    /// active, MoveNext and MovePrevious step through its fields and EndSession finishes it.
    /// </summary>
    [ComVisible(true)]
    public class SnippetExpansionClient : IVsExpansionClient
    {
        /// <summary>
        /// Snippets are registered under the language service's GUID (LanguageService.LanguageGuid).
        /// </summary>
        private static readonly Guid SnippetLanguage = new Guid("3991143c-c310-4777-9b44-74afbc9a407e");

        private IVsExpansionSession session;
        private IVsTextLines buffer;
        private IVsTextView view;

        public bool IsActive
        {
            get { return session != null; }
        }

        private static IVsExpansionManager GetExpansionManager()
        {
            IVsTextManager2 textManager = Package.GetGlobalService(typeof(SVsTextManager)) as IVsTextManager2;
            IVsExpansionManager manager = null;
            if (textManager != null)
                textManager.GetExpansionManager(out manager);
            return manager;
        }

        private bool InsertNamedExpansion(string title, string path, TextSpan insertAt)
        {
            IVsExpansion expansion = buffer as IVsExpansion;
            if (expansion == null)
                return false;
            IVsExpansionSession newSession;
            if (expansion.InsertNamedExpansion(title, path, insertAt, this, SnippetLanguage, 0, out newSession) != VSConstants.S_OK)
                return false;
            session = newSession;
            return true;
        }

        /// <summary>
        /// Replaces insertAt with the snippet whose shortcut is the text of shortcutSpan; false when
        /// no snippet has that shortcut.
        /// </summary>
        public bool Expand(IVsTextLines lines, IVsTextView textView, TextSpan shortcutSpan, TextSpan insertAt)
        {
            IVsExpansionManager manager = GetExpansionManager();
            string shortcut;
            if (manager == null || lines.GetLineText(shortcutSpan.iStartLine, shortcutSpan.iStartIndex, shortcutSpan.iEndLine, shortcutSpan.iEndIndex, out shortcut) != VSConstants.S_OK)
                return false;
            string path;
            string title;
            if (manager.GetExpansionByShortcut(this, SnippetLanguage, shortcut, textView, new TextSpan[] { shortcutSpan }, 0, out path, out title) != VSConstants.S_OK || path == null)
                return false;
            buffer = lines;
            view = textView;
            return InsertNamedExpansion(title, path, insertAt);
        }

        /// <summary>
        /// Shows the snippet picker; the chosen snippet goes in at the caret (OnItemChosen).
        /// </summary>
        public void InsertSnippet(IVsTextLines lines, IVsTextView textView)
        {
            IVsExpansionManager manager = GetExpansionManager();
            if (manager == null)
                return;
            buffer = lines;
            view = textView;
            manager.InvokeInsertionUI(textView, this, SnippetLanguage, null, 0, 1, null, 0, 1, Resources.strInsert_Snippet, ">");
        }

        public bool MoveNext()
        {
            return session != null && session.GoToNextExpansionField(0) == VSConstants.S_OK;
        }

        public bool MovePrevious()
        {
            return session != null && session.GoToPreviousExpansionField() == VSConstants.S_OK;
        }

        public void EndSession(bool leaveCaret)
        {
            if (session == null)
                return;
            IVsExpansionSession ending = session;
            session = null;
            ending.EndCurrentExpansion(leaveCaret ? 1 : 0);
        }

        #region IVsExpansionClient Members

        public int OnItemChosen(string pszTitle, string pszPath)
        {
            int line;
            int column;
            if (view == null || view.GetCaretPos(out line, out column) != VSConstants.S_OK)
                return VSConstants.E_FAIL;
            TextSpan caret;
            caret.iStartLine = line;
            caret.iStartIndex = column;
            caret.iEndLine = line;
            caret.iEndIndex = column;
            return InsertNamedExpansion(pszTitle, pszPath, caret) ? VSConstants.S_OK : VSConstants.E_FAIL;
        }

        public int EndExpansion()
        {
            session = null;
            return VSConstants.S_OK;
        }

        public int GetExpansionFunction(MSXML.IXMLDOMNode xmlFunctionNode, string bstrFieldName, out IVsExpansionFunction pFunc)
        {
            pFunc = null;
            return VSConstants.S_OK;
        }

        public int FormatSpan(IVsTextLines pBuffer, TextSpan[] ts)
        {
            return VSConstants.S_OK;
        }

        public int IsValidType(IVsTextLines pBuffer, TextSpan[] ts, string[] rgTypes, int iCountTypes, out int pfIsValidType)
        {
            pfIsValidType = 1;
            return VSConstants.S_OK;
        }

        public int IsValidKind(IVsTextLines pBuffer, TextSpan[] ts, string bstrKind, out int pfIsValidKind)
        {
            pfIsValidKind = 1;
            return VSConstants.S_OK;
        }

        public int OnBeforeInsertion(IVsExpansionSession pSession)
        {
            return VSConstants.S_OK;
        }

        public int OnAfterInsertion(IVsExpansionSession pSession)
        {
            return VSConstants.S_OK;
        }

        public int PositionCaretForEditing(IVsTextLines pBuffer, TextSpan[] ts)
        {
            return VSConstants.S_OK;
        }

        #endregion
    }
}
