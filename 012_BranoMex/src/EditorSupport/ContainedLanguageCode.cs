/*
 * Bridges a host document (the primary buffer) and the Prirara code embedded in it (the secondary
 * buffer), with positions mapped through an IVsTextBufferCoordinator. The constructor loads a
 * background code model named after the host document and rebuilds the code-block list each time
 * that model raises Parsed. It also registers a breakpoint handler, and Disconnect removes both
 * subscriptions. Refresh copies the whole secondary buffer into the model and recolors the primary
 * buffer; ScheduleRefresh postpones Refresh through a 350 ms timer. EnsureEventHandler stores a
 * position in afq, which GetMemberNavigationPoint later reads.
 */
namespace EditorSupport {
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.TextManager.Interop;
    using BranoMex.Prirara.VisualStudio.Language;
    using BranoMex.Prirara.VisualStudio.Utilities;
    using System;
    using System.Runtime.InteropServices;
    using CoreModel;
    using Microsoft.VisualStudio.Shell.Interop;
    using System.Windows.Forms;
    using LanguageService;
    
    public partial class ContainedLanguage : App.Interop.ITextLinesFilter, IVsContainedLanguage, IVsContainedLanguageCodeSupport, IVsContainedLanguageHostEvents, IVsContainedCode {
        /// <summary>
        /// Replaced on every parse, not updated in place; it stays null until the model has been
        /// loaded or parsed once.
        /// </summary>
        private CodeBlockEnumerator codeBlocks;
        private IVsTextBufferCoordinator bufferCoordinator;
        private IVsHierarchy ownerHierarchy;
        private IVsContainedLanguageHost languageHost;
        private uint itemId;
        /// <summary>
        /// The insertion item id from the latest EnsureEventHandler call; GetMemberNavigationPoint
        /// returns it as the navigation item.
        /// </summary>
        private uint handlerItemId;
        private IntellisenseProject owner;
        /// <summary>
        /// A Windows Forms timer used as a one-shot delay; its tick handler disables it before
        /// refreshing.
        /// </summary>
        private Timer refreshTimer;

        [DllImportAttribute("kernel32", EntryPoint = "lstrcpyn")]
        protected static extern System.IntPtr










                lstrcpyn(
                    out System.IntPtr destination,
                    System.IntPtr source,
                    int maxLength);

        private void RebuildCodeBlocks(ParseTree.CompilationUnit tree) {
            codeBlocks = new CodeBlockEnumerator(tree);
        }

        /// <summary>
        /// Both names are upper-cased before lookup. The result is the type of the first parameter
        /// of the first event procedure found, or null when the class or any procedure is not
        /// found.
        /// </summary>
        private CoreModel.TypeReference GetEventArgumentType(string className, string eventName) {
            eventName = CoreModel.Helpers.ToUpperFast(eventName);
            CoreModel.TypeReference classElement = owner.Session.Services.FindType(CoreModel.Helpers.ToUpperFast(className));

            if (classElement != null) {
                CoreModel.MethodList handlers = new CoreModel.MethodList();
                classElement.GetEventProcs(default(CoreModel.TypeFindMethodsMask), eventName, default(CoreModel.EventProcKind), handlers);

                if (handlers.Count > 0) {
                    ElementKey handler = handlers.Get(0);
                    CoreModel.ParameterSymbol parameter = ((CoreModel.IParameterizedMember)(handler)).GetParameter(0);

                    return parameter.Type;
                } else {
                    return null;
                }
            } else {
                return null;
            }
        }

        /// <summary>
        /// Allocates one pointer-sized slot per string in COM task memory and fills each slot with
        /// a newly allocated BSTR. Nothing here frees the block or the strings, so the receiver
        /// owns both.
        /// </summary>
        protected static System.IntPtr









            BuildBstrArray(string[] values) {
            System.IntPtr result = System.Runtime.InteropServices.Marshal.AllocCoTaskMem((System.IntPtr.Size * values.Length));

            for (int index = 0; index <= ((values.Length - 1));
                ) {
                System.IntPtr bstr = System.Runtime.InteropServices.Marshal.StringToBSTR(values[index]);

                System.Runtime.InteropServices.Marshal.WriteIntPtr(result, (index * System.IntPtr.Size), bstr);
                index = (index + 1);
            }
            return result;
        }

        protected void OnDocumentChanged(object sender, ParseTree.CompilationUnitEventArgs e) {
            RebuildCodeBlocks(e.CompilationUnit);
        }

        /// <summary>
        /// The timer is disabled before Refresh, so each ScheduleRefresh leads to at most one
        /// refresh.
        /// </summary>
        protected void OnRefreshTimerTick(object sender, System.EventArgs e) {
            refreshTimer.Enabled = false;
            Refresh(1);
        }










        public ContainedLanguage
            (IntellisenseProject project, IVsHierarchy hierarchy, uint item, IVsTextBufferCoordinator coordinator) {
            owner = project;
            ownerHierarchy = hierarchy;
            itemId = item;
            bufferCoordinator = coordinator;

            string documentName;
            ((IVsProject)ownerHierarchy).GetMkDocument(itemId, out documentName);
            // Appending this suffix gives the background model a name distinct from the host
            // document's; for example, "Default.aspx" becomes "Default.aspx.$$background$$.pas".
            documentName = (documentName + ".$$background$$.pas");

            // The Parsed handler is attached before the IsLoaded check. If the model is already
            // loaded, the blocks are built now; otherwise codeBlocks stays null until a parse is
            // reported.
            afs = project.Session.ProjectInfoRef.GetFileModel(documentName, false);
            afs.Parsed += new EventHandler<ParseTree.CompilationUnitEventArgs>(OnDocumentChanged);
            afs.HasChanged = false;
            if (afs.IsLoaded)
                RebuildCodeBlocks(afs.Unit);

            // A delay of 350 ms means a burst of ScheduleRefresh calls within that span produces a
            // single refresh after the last one.
            refreshTimer = new Timer();
            refreshTimer.Interval = 350;
            refreshTimer.Enabled = false;
            refreshTimer.Tick += new System.EventHandler(OnRefreshTimerTick);

            // Paired with RemoveBreakpointHandler in Disconnect.
            LanguageService.AddBreakpointHandler(this);
        }

        public void Disconnect() {
            afs.Parsed -= new EventHandler<ParseTree.CompilationUnitEventArgs>(OnDocumentChanged);
            LanguageService.RemoveBreakpointHandler(this);
        }

        public int FindLineInPrimary(int line, string text) {
            TextSpan primarySpan = default(TextSpan);
            TextSpan[] secondarySpans = new TextSpan[1];

            int lastLength;
            int[] expected = new int[0];
            IVsTextLines primary;

            ErrorHandler.ThrowOnFailure(bufferCoordinator.GetPrimaryBuffer(out primary), expected);

            int length;
            primary.GetLengthOfLine(line, out length);

            string lineText;
            primary.GetLineText(line, 0, line, length, out lineText);

            int start = 0;

            while (true) {
                int found = lineText.IndexOf(text, start);

                if ((found == -1))
                    break;

                primarySpan.iStartLine = line;
                primarySpan.iStartIndex = found;
                primarySpan.iEndLine = line;
                primarySpan.iEndIndex = found;

                bufferCoordinator.MapPrimaryToSecondarySpan(primarySpan, secondarySpans);

                // The next search starts one character after the hit, so overlapping occurrences
                // are also tried.
                start = (found + 1);

                if ((secondarySpans[0].iStartLine != 0))
                    break;
            }

            // A secondary line of 0 is taken to mean no usable mapping, which triggers the
            // end-of-line fallback.
            if ((secondarySpans[0].iStartLine == 0)) {
                bufferCoordinator.GetPrimaryBuffer(out primary);
                primary.GetLengthOfLine(line, out lastLength);

                primarySpan.iStartLine = line;
                primarySpan.iEndLine = line;
                primarySpan.iStartIndex = (lastLength - 1);
                primarySpan.iEndIndex = (lastLength - 1);

                bufferCoordinator.MapPrimaryToSecondarySpan(primarySpan, secondarySpans);
            }

            return secondarySpans[0].iStartLine;
        }

        /// <summary>
        /// Turning Enabled off and then on restarts the interval, so each call pushes the pending
        /// refresh back by another 350 ms.
        /// </summary>
        public void ScheduleRefresh() {
            refreshTimer.Enabled = false;
            refreshTimer.Enabled = true;
        }

        /// <summary>
        /// Returns the first index of text in the given secondary line, or -1 when it is absent;
        /// failure to get the secondary buffer throws.
        /// </summary>
        public int IndexOfInSecondaryLine(int line, string text, int column) {
            IVsTextLines secondary;
            int result = ((IVsTextBufferCoordinator)(bufferCoordinator)).GetSecondaryBuffer(out secondary);

            int length;
            string lineText;
            int[] expected = new int[0];
            ErrorHandler.ThrowOnFailure(result, expected);

            secondary.GetLengthOfLine(line, out length);
            secondary.GetLineText(line, 0, line, length, out lineText);

            return lineText.IndexOf(text);
        }

        /// <summary>
        /// Joins object and event names with an underscore; for example, "Button1" and "Click" give
        /// "Button1_Click".
        /// </summary>
        public int CreateUniqueEventName
            (string className, string objectName, string eventName, out string handlerName) {
            handlerName = String.Format("{0}_{1}", objectName, eventName);
            return 0;
        }

        /// <summary>
        /// The insertion span is always zeroed, and the resulting position is kept in afq. If the
        /// services find an existing handler, its position is used. Otherwise a declaration and an
        /// empty implementation are inserted as a protected method into the class in the insertion
        /// item's buffer. Any exception is swallowed, and 0 is returned in every case.
        /// </summary>
        public int EnsureEventHandler
            (string className, string objectTypeName, string eventName,
            string handlerName, uint insertionItemId, out string uniqueMemberId, out string eventBody,
            TextSpan[] insertionSpan) {
            uniqueMemberId = className + "." + handlerName;
            eventBody = "";
            insertionSpan[0].iStartIndex = 0;
            insertionSpan[0].iStartLine = 0;
            insertionSpan[0].iEndIndex = 0;
            insertionSpan[0].iEndLine = 0;

            try {
                handlerItemId = insertionItemId;

                if (owner.Session.Services.FindEventHandlerPosition(className, objectTypeName, eventName, handlerName, out afq)) {
                    // Column -5000 becomes the indent size; any other negative column -c becomes c
                    // plus the indent size, so -4 with an indent of 2 gives 6.
                    if ((afq.Column == -5000))
                        afq.Column = EditorOptions.IndentSize;
                    else if ((afq.Column < 0))
                        afq.Column = (-afq.Column + EditorOptions.IndentSize);
                    return 0;
                }

                CoreModel.TypeReference eventType = owner.Session.Services.GetEventDelegateType(objectTypeName, eventName);
                string shortClassName = className;
                // Keeps only the last dotted segment; for example, "App.Forms.MainForm" becomes
                // "MainForm", the name used for the type lookup and in the implementation header.
                int dot = shortClassName.LastIndexOf('.');
                if (dot > -1)
                    shortClassName = shortClassName.Substring(dot + 1);
                BufferUtil buffer = GetBufferForItem(insertionItemId);
                MarkerItem classItem = ((MarkerItem)(buffer.Tree.FindTypeDeclaration(shortClassName)));
                string parameters = owner.Session.Services.GetHandlerParameterList(eventType);
                string declaration = String.Format("method {0}{1};", handlerName, parameters);
                // With handler H, class C and parameter text P, the body reads "method C.HP;"
                // followed by begin, an indented blank line and end.
                string implementation = String.Format("method {0}.{1}{2};\r\nbegin\r\n  \r\nend;", shortClassName, handlerName, parameters);

                // The finally block makes sure EndUpdate runs even when InsertMethod throws.
                buffer.BeginUpdate(classItem);
                try {
                    afq = buffer.InsertMethod(declaration, true, implementation, false, SyntaxTree.AccessLevel.Protected, false);
                } finally {
                    buffer.EndUpdate(false);
                }

            } catch (System.Exception) {
            }

            return 0;
        }

        public int GetBaseClassName(string className, out string baseClassName) {
            baseClassName = null;
            return 0;
        }

        /// <summary>
        /// Resolves the item id through the shared file list and shows that file before wrapping it
        /// in a new DocumentHolder. An id that FindById does not resolve makes the Name access
        /// throw.
        /// </summary>
        public BufferUtil GetBufferForItem(uint item) {
            string fileName = owner.Session.Files.FindById(item).Name;
            FileUtils.ShowThisFileFromProject(fileName);
            return new BufferUtil(new BuildNotifier.DocumentHolder(fileName, (IVsHierarchy)null));
        }

        public int GetColorizer(out IVsColorizer colorizer) {
            colorizer = new LineColorizer(this);
            return 0;
        }

        public int GetCompatibleEventHandlers
            (string className, string objectTypeName,
            string eventName, out int count, out System.IntPtr names, out System.IntPtr memberIds) {
            string[] result = new string[0];

            string[] handlers = owner.Session.Services.GetCompatibleHandlers(className, objectTypeName, eventName);

            names = System.IntPtr.Zero;
            count = handlers.Length;
            lstrcpyn(out memberIds, new System.IntPtr(0), 0);

            if (count > 0) {
                names = BuildBstrArray(result);
                count = result.Length;
            }
            return 0;
        }

        public int GetEventHandlerMemberID
            (string className, string objectTypeName,
            string eventName, string handlerName, out string uniqueMemberId) {
            uniqueMemberId = null;
            return 0;
        }

        /// <summary>
        /// The GUID comes from the Guid attribute on the LanguageService type.
        /// </summary>
        public int GetLanguageServiceID(out System.Guid serviceId) {
            serviceId = typeof(LanguageService).GUID;
            return 0;
        }

        /// <summary>
        /// Ignores its name arguments and reports the position left in afq by EnsureEventHandler. A
        /// column of 0 moves to the previous line at the tab-size column, so (10, 0) with a tab
        /// size of 4 becomes (9, 4); afq itself is changed.
        /// </summary>
        public int GetMemberNavigationPoint
            (string className, string uniqueMemberId,
            TextSpan[] navigationSpan, out uint navigationItemId) {
            if ((afq.Column == 0)) {
                afq.Line = (afq.Line - 1);
                afq.Column = EditorOptions.TabSize;
            }

            navigationSpan[0].iStartIndex = afq.Column;
            navigationSpan[0].iStartLine = afq.Line;
            navigationSpan[0].iEndIndex = afq.Column;
            navigationSpan[0].iEndLine = afq.Line;
            navigationItemId = handlerItemId;

            return 0;
        }

        public int GetMembers
            (string className, uint flags, out int count,
            out System.IntPtr names, out System.IntPtr memberIds) {
            count = 0;
            names = System.IntPtr.Zero;
            memberIds = System.IntPtr.Zero;

            return 0;
        }

        public int GetTextViewFilter
            (IVsIntellisenseHost host, Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget nextTarget, out IVsTextViewFilter filter) {
            filter = new CommandFilter(this, nextTarget);
            return 0;
        }

        public int IsValidID(string id, out bool valid) {
            valid = true;
            return 0;
        }

        public int OnRenamed
            (ContainedLanguageRenameType renameType,
            string oldName, string newName) {
            return 0;
        }

        /// <summary>
        /// Reads the secondary buffer from (0, 0) to the end of its last line, assigns that text to
        /// the background model, then recolors every primary line, which is what the -1 arguments
        /// select. A failure to get the secondary buffer throws, while failures in the recoloring
        /// step are swallowed.
        /// </summary>
        public int Refresh(uint flags) {
            IVsTextLines buffer;
            int result = ((IVsTextBufferCoordinator)(bufferCoordinator)).GetSecondaryBuffer(out buffer);

            int lineCount;
            int[] expected = new int[0];
            ErrorHandler.ThrowOnFailure(result, expected);

            buffer.GetLineCount(out lineCount);

            int lastLength;
            buffer.GetLengthOfLine((lineCount - 1), out lastLength);

            string text;
            buffer.GetLineText(0, 0, (lineCount - 1), lastLength, out text);

            buffer = null;

            // The buffer variable is cleared here and reused for the primary buffer below.
            afs.Text = text;

            try {
                int primaryResult = ((IVsTextBufferCoordinator)(bufferCoordinator)).GetPrimaryBuffer(out buffer);

                int[] primaryExpected = new int[0];
                ErrorHandler.ThrowOnFailure(primaryResult, primaryExpected);

                ((IVsTextColorState)(buffer)).ReColorizeLines(-1, -1);
            } catch {

            }

            return 0;
        }

        public int SetBufferCoordinator(IVsTextBufferCoordinator coordinator) {
            return VSConstants.E_NOTIMPL;
        }

        public int SetHost(IVsContainedLanguageHost host) {
            languageHost = host;
            return 0;
        }

        public int WaitForReadyState() {
            return 0;
        }

        public int OnViewChange(int change) {
            return 0;
        }

        /// <summary>
        /// When no blocks exist yet, it refreshes first. The blocks can still be null afterwards,
        /// and the same enumerator object is returned on each call, so callers share its cursor.
        /// Exceptions leave blocks null and still return 0.
        /// </summary>
        public int EnumOriginalCodeBlocks(out IVsEnumCodeBlocks blocks) {
            blocks = null;
            try {
                if ((codeBlocks == null) || (codeBlocks.Count == 0))
                    Refresh(1);

                blocks = codeBlocks;
                return 0;
            } catch (System.Exception) {
            }

            return 0;
        }

        public int HostSpansUpdated() {
            return 0;
        }

        /// <summary>
        /// Takes the position in secondary coordinates and converts the block range found in the
        /// model's Unit to a TextSpan. The span is overwritten even when the result is false.
        /// </summary>
        public bool TryGetMemberSpan(SyntaxTree.TextPosition position, ref TextSpan span) {
            IVsTextLines secondary;
            bufferCoordinator.GetSecondaryBuffer(out secondary);

            BufferUtil buffer = new BufferUtil(new BuildNotifier.DocumentHolder(secondary));

            TextRange range = default(TextRange);
            bool result = buffer.GetBlockRange(SourceBuffer.Unit, position, ref range);
            span = BuildNotifier.DocumentHolder.ToTextSpan(range);

            return result;
        }

        /// <summary>
        /// Highlighting is allowed only for the secondary buffer, while CanCollapse accepts only
        /// the primary buffer.
        /// </summary>
        public bool CanHighlight(IVsTextLines lines) {
            IVsTextLines secondary;
            bufferCoordinator.GetSecondaryBuffer(out secondary);
            return (secondary == lines);
        }

        /// <summary>
        /// Expects a primary-buffer position and maps it to the secondary buffer first; if that
        /// mapping returns nonzero, the result is false and span is left unchanged.
        /// </summary>
        public bool TryMapMemberSpan(SyntaxTree.TextPosition position, ref TextSpan span) {
            bool result = false;

            TextSpan primarySpan;
            primarySpan.iStartLine = position.Line;
            primarySpan.iStartIndex = position.Column;
            primarySpan.iEndLine = position.Line;
            primarySpan.iEndIndex = position.Column;

            TextSpan[] secondarySpans = new TextSpan[1];

            // The mapped start point becomes the position used to look up the block range in the
            // background model.
            if ((bufferCoordinator.MapPrimaryToSecondarySpan(primarySpan, secondarySpans) == 0)) {
                IVsTextLines secondary;
                bufferCoordinator.GetSecondaryBuffer(out secondary);

                BufferUtil buffer = new BufferUtil(new BuildNotifier.DocumentHolder(secondary));

                TextRange range = default(TextRange);
                result = buffer.GetBlockRange(SourceBuffer.Unit, new SyntaxTree.TextPosition(secondarySpans[0].iStartLine, secondarySpans[0].iStartIndex), ref range);
                span = BuildNotifier.DocumentHolder.ToTextSpan(range);
            }

            return result;
        }

        public bool CanCollapse(IVsTextLines lines) {
            IVsTextLines primary;
            bufferCoordinator.GetPrimaryBuffer(out primary);
            return (primary == lines);
        }

        public global::ParseTree.CodeDocument SourceBuffer {
            get {
                return afs;
            }
        }
    }
}
