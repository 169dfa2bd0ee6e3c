using System;
using Microsoft.VisualStudio.Shell.Interop;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using BranoMex.Prirara.VisualStudio.Utilities;
using Editing;
using SyntaxTree;
using EditorSupport;

namespace App.Interop
{
    /// <summary>
    /// Task provider for the task list associated with a text buffer. The messages
    /// of a parsed code hierarchy are turned into task list items, and changes made
    /// to the buffer are passed on to the line tokenizer.
    /// </summary>
    [ComVisible(false)]
    public partial class BufferTaskProvider : TaskProviderBase, EditorBase, IVsTextLinesEvents, IVsTaskListEvents
    {
        private IVsTextLines textLines;

        private int lastChangedLine;      // last changed line via a typing event
        private string fileName;  // Simple caching of the file name

        private bool firstChange;      // first change event after registering should be skipped

        private bool initialized;
        private LineTokenizer tokenizer;
        private TaskItemList taskItems;
        private TaskItemEnumerator enumerator;
        private uint cookie;
        private NotifyHandler lineChanged;
        private char separatorChar;

        /// <summary>
        /// Forwards the new code hierarchy to the command router.
        /// </summary>
        /// <param name="sender">Object calling this method.</param>
        /// <param name="args">Event arguments holding the code hierarchy.</param>
        private void OnParseCompleted(object sender, ParseTree.CompilationUnitEventArgs args)
        {
            CommandRouter.ju(this, args.CompilationUnit, true);
        }
        /// <summary>
        /// Accesses the filename for the file (including path), caching the name.
        /// </summary>
        /// <returns>The filename for the buffer</returns>
        private string GetFileName()
        {
            // The empty string marks "not yet looked up"; once a non-empty name is cached it is
            // never refreshed, so a rename of the buffer's file is not picked up here.
            if (fileName == "")
                fileName = FileUtils.FileNameOf(textLines);
            return fileName;
        }
        /// <summary>
        /// Notifies the listener when lines change
        /// </summary>
        /// <param name="change">Reference of the original change.</param>
        private void RaiseLineChanged(TextLineChange change)
        {
            // No listener is registered by default, so the change is dropped silently when
            // lineChanged is null.
            if (lineChanged != null)
                lineChanged(new TextLineChangeArgs(change));
        }
        /// <summary>
        /// Creates a task provider for a buffer and registers it for the
        /// change events of that buffer.
        /// </summary>
        /// <param name="lines">Instance of the IVsTextLines interface for the buffer to monitor</param>
        /// <param name="lineTokenizer">Tokenizer that is updated when lines change</param>
        /// <param name="outputFile">Source of the parse results</param>
        public BufferTaskProvider(IVsTextLines lines, LineTokenizer lineTokenizer, ItemKind outputFile)
        {
            // -1 means no single-line edit has been seen yet; valid line numbers start at 0.
            lastChangedLine = -1;
            fileName = "";
            // The buffer reports its initial load as a change, and OnChangeLineText uses this flag
            // to ignore that one event.
            firstChange = true;
            // Stays false until registration and the first refresh finish, so change events that
            // arrive during construction are ignored.
            initialized = false;

            textLines = lines;        // Keep the needed references
            tokenizer = lineTokenizer;
            document = outputFile;

            // Register for text change events.
            IConnectionPointContainer container = textLines as IConnectionPointContainer;
            IConnectionPoint connectionPoint;
            Guid eventsGuid = typeof(IVsTextLinesEvents).GUID;
            // The buffer is cast without a check; a buffer that is not a connection point
            // container makes this line throw, and the constructor fails.
            container.FindConnectionPoint(ref eventsGuid, out connectionPoint);
            // The cookie is kept so Close can unadvise; a zero cookie is treated by Close as "not
            // registered".
            connectionPoint.Advise(this, out cookie);
            // The list and its enumerator must exist before RefreshTasks below, which fills the
            // list.
            taskItems = new TaskItemList();
            enumerator = new TaskItemEnumerator(taskItems);

            // Listen for new parse results.
            if (document != null)
            {
                document.Parsed += new EventHandler<ParseTree.CompilationUnitEventArgs>(OnParseCompleted);
                // If a parse result is already available, tasks are built at once instead of
                // waiting for the next parse event.
                if (document.HasCompileResult) RefreshTasks(document.Unit);
            }

            initialized = true;
        }
        /// <summary>
        /// Method being called when the project itself is unloaded or reloaded.
        /// </summary>
        public void Close()
        {
            try
            {
                // The cookie is reset to zero after unadvising, so calling Close twice never
                // unadvises twice.
                if (cookie != 0)
                {
                    IConnectionPointContainer container = textLines as IConnectionPointContainer;
                    IConnectionPoint connectionPoint;
                    Guid eventsGuid = typeof(IVsTextLinesEvents).GUID;
                    container.FindConnectionPoint(ref eventsGuid, out connectionPoint);
                    connectionPoint.Unadvise(cookie);
                    cookie = 0;
                }
                // This runs before the references are cleared because it may still need the
                // buffer.
                Unregister();
                if (document != null)
                {
                    // Without this unsubscription the parse source keeps this provider alive and
                    // keeps calling it after the project closes.
                    document.Parsed -= new EventHandler<ParseTree.CompilationUnitEventArgs>(OnParseCompleted);
                    document = null;
                }
                // With the buffer cleared, RefreshTasks returns early, so later parse results
                // produce no tasks.
                textLines = null;

            }
            catch
            {
            }
        }
        /// <summary>
        /// Rebuilds the task list from the messages of the code hierarchy. Existing
        /// tasks are flagged first, then added or updated, and stale ones are removed.
        /// </summary>
        /// <param name="hierarchy">The code hierarchy for the current file</param>
        public void RefreshTasks(ParseTree.CompilationUnit hierarchy)
        {
            //no buffer, no work to be done.
            if (textLines == null) return;

            bool changed = false;

            // Every existing task is flagged here; AddOrUpdateTask unflags the ones it matches,
            // and RemoveStaleTasks removes the ones still flagged.
            ResetTaskFlags();

            ParseTree.ItemsCollection messages = ((SyntaxNode)hierarchy).Notifications;
            int count = messages.Count;
            // A positive limit caps the number of reported messages, for example 200 messages with
            // a limit of 50 gives 50 tasks; zero or a negative value means no cap.
            if (SettingsStore.LimitCmErrors > 0 && SettingsStore.LimitCmErrors < count) count = SettingsStore.LimitCmErrors;

            // These are declared outside the loop, so a message whose kind matches no case reuses
            // the previous message's span.
            int startLine = 0;
            int startColumn = 0;
            int endLine = 0;
            int endColumn = 0;

            for (int i = 0; i < count; i++)
            {
                ParseTree.CompilerMessage message = messages[i];

                switch ((int)message.Severity)
                {
                    // Kind 2 carries both a start and an end position.
                    case 2:
                        message.Element.StartPoint(out startLine, out startColumn);
                        message.Element.EndPoint(out endLine, out endColumn, true);
                        // A zero-width span is widened by one column so the marker stays visible;
                        // start 5:10 and end 5:10 become 5:10 to 5:11.
                        if (endLine == startLine && endColumn == startColumn)
                            endColumn = endColumn + 1;
                        break;
                    // Kind 0 has only a start position, so a one-character span starting there is
                    // used.
                    case 0:
                        message.Element.StartPoint(out startLine, out startColumn);
                        endColumn = startColumn + 1;
                        endLine = startLine;
                        break;
                    // Kind 1 has only an end position, which is used as the start of a
                    // one-character span.
                    case 1:
                        message.Element.EndPoint(out startLine, out startColumn, true);
                        endLine = startLine;
                        endColumn = startColumn + 1;
                        break;
                }

                // This uses the cached field, not the FileName property, so the name is empty
                // unless GetFileName ran earlier.
                if (AddOrUpdateTask(this, MARKERTYPE.MARKER_CODESENSE_ERROR, true,
                    VSTASKPRIORITY.TP_NORMAL, startLine, startColumn, endLine, endColumn,
                    message.Message,
                    false,
                    fileName,
                    textLines,
                    (VSTASKCATEGORY)30,
                    0, "", document.Host.ProjectFileName, true))
                    changed = true;

            } // end for

            if (RemoveStaleTasks()) changed = true;

            // The task list is only notified when something was added, updated or removed, which
            // avoids needless redraws.
            if (changed) TasksRefresh();
        }

        /// <summary>
        /// Get the task provider guid for the BufferTaskProvider.
        /// </summary>
        /// <returns>Returns the GUID for the container.</returns>
        protected override Guid GetProviderGuid()
        {
            // The provider identity must stay constant, because the environment identifies this
            // task provider by this guid.
            return new Guid("{B3AF32A0-C7BC-4173-AA6B-93A5956BECDB}");
        }

        /// <summary>
        /// Get the task provider name for the BufferTaskProvider.
        /// </summary>
        /// <returns>Returns the name for the container.</returns>
        protected override string GetProviderName()
        {
            return "Prirara Buffer Task Provider";
        }

        /// <summary>
        /// Called when lines of the buffer change. The change is passed on to the
        /// line tokenizer and the output is marked for a rebuild.
        /// </summary>
        /// <param name="changes"></param>
        /// <param name="last"></param>
        public void OnChangeLineText(TextLineChange[] changes, int last)
        {
            try
            {
                // Changes that arrive before the constructor finishes are ignored.
                if (!initialized) return;

                if (firstChange)
                {
                    //first edit
                    firstChange = false;
                    int lineCount;
                    textLines.GetLineCount(out lineCount);
                    // A change that replaces an empty range at 0:0 with the whole buffer (ending
                    // at the last line) is taken to be the initial load, and no retokenizing is
                    // done.
                    if (changes[0].iNewEndLine == lineCount - 1 &&
                        changes[0].iStartLine == 0 &&
                        changes[0].iStartIndex == 0 &&
                        changes[0].iOldEndLine == 0 &&
                        changes[0].iOldEndIndex == 0)
                        return; // It's just a reload of the file

                }

                // The listener is notified before the tokenizer updates. This accesses changes[0]
                // before the length check below, so an empty array throws here and is swallowed by
                // the catch.
                RaiseLineChanged(changes[0]);
                tokenizer.NeedsRefresh = true;

                // Sanity check
                if (changes.Length > 0)
                {
                    // For an edit that stays on one line, the tokenizer can resume from that line;
                    // an edit that adds or removes lines makes it retokenize from scratch.
                    if (changes[0].iStartLine == changes[0].iOldEndLine &&
                        changes[0].iStartLine == changes[0].iNewEndLine)
                    {  // Mark only if it's a single line change
                        lastChangedLine = changes[0].iStartLine;
                        tokenizer.StartFromScratch = false;
                    }
                    else
                        tokenizer.StartFromScratch = true;


                    tokenizer.Cursor = changes[0].iStartLine;
                }
                tokenizer.UpdateTokens();

                // This flags the parse source so it reparses after the edit.
                document.ReparseAfterEdit = true;

            }
            catch (Exception)
            {

            }


        }
        /// <summary>
        /// Called when the attributes of lines change. Nothing to do here.
        /// </summary>
        /// <param name="startLine"></param>
        /// <param name="oldEndLine"></param>
        public void OnChangeLineAttributes(int startLine, int oldEndLine)
        {
        }
        /// <summary>
        /// Callback for when the comment task tokens changed. Nothing to do here.
        /// </summary>
        /// <returns>Return value</returns>
        public int OnCommentTaskInfoChanged()
        {
            int result = 0;
            return result;
        }
        /// <summary>
        /// Refreshes the tasks from the given code hierarchy.
        /// </summary>
        /// <param name="hierarchy">The code hierarchy of the completed parse</param>
        /// <returns>Always false</returns>
        bool EditorBase.ProcessDocument(CompilationResult result) { return RefreshRequested(result); }
        public bool RefreshRequested(ParseTree.CompilationUnit hierarchy)
        {
            bool result = false;
            // This always returns false, whatever RefreshTasks did.
            RefreshTasks(hierarchy);
            return result;
        }

        private string FileName
        {
            get
            {
                return GetFileName();
            }
        }

        public char SeparatorChar
        {
            get
            {
                return separatorChar;
            }
            set
            {
                separatorChar = value;
            }
        }
    }
}
