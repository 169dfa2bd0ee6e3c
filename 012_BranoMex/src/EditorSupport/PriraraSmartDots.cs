using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using BranoMex.Prirara.VisualStudio.Utilities;
using Microsoft.VisualStudio.OLE.Interop;
using System.Runtime.InteropServices;
using System.Diagnostics;
using App.Interop;
using SyntaxTree;

namespace EditorSupport
{
    /// <summary>
    /// Keeps the smart tag markers of one code window. Each code window gets its own
    /// instance; the instances are tracked in a static list.
    /// </summary>
    public partial class TextMarkerClient : EditorBase, IVsTextMarkerClient, IVsTextMarkerClientEx
    {
        // The text view of the code window
        private IVsTextView textView;
        private CodeWindowFilter filter;

        // List of current active markers is kept to support
        // the required invalidations and quick refreshes
        private SmartTagMarkerList markers;

        static private List<TextMarkerClient> instances;
        // This is the smart tag currently being displayed if any
        private IVsSmartTagTipWindow tipWindow;

        private NotifyEventHandler markerHover;
        private static ErrorCallback created;

        /// <summary>
        /// When the code window is closed we release our references.
        /// </summary>
        /// <param name="sender">Object triggering this event</param>
        /// <param name="e">Event information</param>
        private void OnFilterClosed(object sender, EventArgs e)
        {
            // The handlers are unhooked and the references dropped by OnBufferClosed.
            OnBufferClosed(sender, e);
        }
        /// <summary>
        /// Private constructor; instances are created through Attach.
        /// </summary>
        /// <param name="window"></param>
        private TextMarkerClient(CodeWindowFilter window)
        {
            markers = new SmartTagMarkerList();
            tipWindow = null;

            filter = window;
            textView = filter.TextView;
            BufferUtil2 = filter.TextBuffer;
            // Hook the close event from the buffer 
            BufferUtil2.Changed += new EventHandler(OnBufferClosed);
            // Hook parse complete for updating markers
            BufferUtil2.Document.Parsed += new EventHandler<ParseTree.CompilationUnitEventArgs>(OnParseCompleted);
            filter.CaretMoved += new FileChangedHandler(OnCaretMoved);
            filter.SessionChanged += new EventHandler(OnSessionChanged);
            // The InstanceCreated handlers run here, before the client is added to the instances
            // list in Attach, and before the Closed handler is hooked.
            RaiseCreated(this);
            CommandRouter.ju(this, null, false);
            filter.Closed += new EventHandler(OnFilterClosed);
        }
        /// <summary>
        /// Forwards the new code hierarchy to the command router.
        /// </summary>
        /// <param name="sender">Object calling this method.</param>
        /// <param name="args">Event arguments holding the code hierarchy.</param>
        private void OnParseCompleted(object sender, ParseTree.CompilationUnitEventArgs args)
        {
            CommandRouter.ju(this, args.CompilationUnit, false);
        }
        /// <summary>
        /// Handler for the our buffers close event. We simply close ourselves in this case.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnBufferClosed(object sender, EventArgs e)
        {
            // This unhooks in the reverse of the constructor's order, including the Closed handler
            // of the filter, so it runs only once.
            Detach(this);
            textView = null;
            BufferUtil2.Document.Parsed -= new EventHandler<ParseTree.CompilationUnitEventArgs>(OnParseCompleted);
            BufferUtil2.Changed -= new EventHandler(OnBufferClosed);
            BufferUtil2 = null;
            filter.CaretMoved -= new FileChangedHandler(OnCaretMoved);
            filter.SessionChanged -= new EventHandler(OnSessionChanged);
            filter.Closed -= new EventHandler(OnFilterClosed);
            filter = null;
        }

        private void OnCaretMoved(object sender, CaretPositionEventArgs e)
        {
            // Moving the caret while a tip is shown hides the tip window (command 4) and rebuilds
            // the markers.
            if (tipWindow != null)
            {
                ((IVsTextViewEx)textView).UpdateSmartTagWindow(tipWindow, 4);
                tipWindow = null;
                ReloadMarkers(BufferUtil2.Tree);
            }
        }

        private void OnSessionChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Disposes the current markers and processes the marker sets of the
        /// given code hierarchy.
        /// </summary>
        protected void ReloadMarkers(ParseTree.CompilationUnit hierarchy)
        {
            try
            {
                // Old markers are always disposed first, so a null hierarchy leaves the view with
                // no markers.
                markers.DisposeAll();

                ParseTree.CompilationUnit current = hierarchy;
                if (current == null)
                    return;

                if (current.Namespace != null && current.Namespace.InterfaceSection != null)
                {
                    List<ParseTree.TypeSection> markerSets = ((MarkerListHolder)current.Namespace.InterfaceSection).UsesClauses;

                    if (markerSets != null)
                        foreach (ParseTree.TypeSection markerSet in markerSets)
                            ProcessMarkerSet(markerSet);
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Statically construct the collection and register the internal handlers.
        /// </summary>
        static TextMarkerClient()
        {
            // The built-in handlers are registered once per process, before any instance exists,
            // so every client sees them at creation.
            instances = new List<TextMarkerClient>();
            // Register our internal handlers
            InstanceCreated += new ErrorCallback(SmartTags.AddParentConstraintAction.Register);
            InstanceCreated += new ErrorCallback(SmartTags.ImplementAbstractAction.Register);
            InstanceCreated += new ErrorCallback(SmartTags.ImplementInterfaceAction.Register);
        }
        /// <summary>
        /// Raises the marker event for every marker item of the set.
        /// </summary>
        /// <param name="markerSet"></param>
        protected void ProcessMarkerSet(ParseTree.TypeSection markerSet)
        {
            if (markerSet != null)
            {
                foreach (SyntaxNode node in (SyntaxNode)markerSet)
                {
                    // Only MarkerItem nodes raise the event; other nodes in the set are skipped.
                    if (node is MarkerItem)
                        RaiseMarkerHover((MarkerItem)node);
                }
            }
        }

        /// <summary>
        /// Creates a marker client for the code window and adds it to the static list
        /// </summary>
        /// <param name="window">Code window to attach to</param>
        public static void Attach(CodeWindowFilter window)
        {
            {
                // The constructor raises InstanceCreated before the client is added to the list.
                TextMarkerClient client = new TextMarkerClient(window);
                instances.Add(client);
            }
        }
        /// <summary>
        /// Specific method for unregistering a marker client from our internal list
        /// </summary>
        /// <param name="client"></param>
        public static void Detach(TextMarkerClient client)
        {
            instances.Remove(client);
        }

        /// <summary>
        /// No marker commands are offered.
        /// </summary>
        /// <param name="pMarker"></param>
        /// <param name="iItem"></param>
        /// <returns></returns>
        public int ExecMarkerCommand(IVsTextMarker pMarker, int iItem)
        {
            return 0;
        }

        /// <summary>
        /// No marker command info is offered.
        /// </summary>
        /// <param name="pMarker"></param>
        /// <param name="iItem"></param>
        /// <param name="pbstrText"></param>
        /// <param name="pcmdf"></param>
        /// <returns></returns>
        public int GetMarkerCommandInfo(IVsTextMarker pMarker, int iItem,
            string[] pbstrText, uint[] pcmdf)
        {
            return 0;
        }

        /// <summary>
        /// No tip text is supplied through the marker client.
        /// </summary>
        /// <param name="pMarker"></param>
        /// <param name="pbstrText"></param>
        /// <returns></returns>
        public int GetTipText(IVsTextMarker pMarker, string[] pbstrText)
        {
            return 0;
        }

        /// <summary>
        /// Removes the invalidated marker from the list, unless the list itself
        /// is disposing its markers.
        /// </summary>
        /// <param name="pTextLines"></param>
        /// <param name="pMarker"></param>
        /// <returns></returns>
        public int MarkerInvalidated(IVsTextLines pTextLines,
            IVsTextMarker pMarker)
        {
            // If we are doing the invalidation, then remove the marker here.
            if (!markers.IsDisposing)
            {
                // Markers are matched by their current span, so two markers with the same span
                // resolve to the first one.
                SmartTag marker = markers.FindMarker(pMarker);
                if (marker != null)
                {
                    marker.Dispose();
                    markers.Remove(marker);
                }
            }
            return 0;
        }

        public void MarkerInvalidated()
        {
        }

        /// <summary>
        /// Called whenever a marker changes the span it labels.
        /// </summary>
        /// <param name="pMarker"></param>
        /// <returns></returns>
        public int OnAfterMarkerChange(IVsTextMarker pMarker)
        {
            // None needed.
            return 0;
        }

        /// <summary>
        /// Called after a file has been reloaded from within the environment (e.g. user did a refresh)
        /// </summary>
        public void OnAfterSpanReload()
        {
        }

        /// <summary>
        /// Called before a buffer is closed.
        /// </summary>
        public void OnBeforeBufferClose()
        {
        }

        /// <summary>
        /// Called when the file is saved
        /// </summary>
        /// <param name="fileName">File name that was saved</param>
        public void OnBufferSave(string fileName)
        {
        }

        /// <summary>
        /// Shows the smart tag window of the marker the mouse hovers over.
        /// </summary>
        /// <param name="view">View being notified</param>
        /// <param name="pMarker">The marker hovered over</param>
        /// <param name="showUI">Whether UI is to be shown</param>
        /// <returns></returns>
        public int OnHoverOverMarker(IVsTextView view, IVsTextMarker pMarker,
            int showUI)
        {
            SmartTag marker = markers.FindMarker(pMarker);
            if (marker != null)
            {
                // The reference is kept so that OnCaretMoved can hide the window later; OnDismiss
                // clears it.
                tipWindow = marker.TipWindow;    // Hold on to this while we need it
                ((IVsTextViewEx)textView).UpdateSmartTagWindow(marker.TipWindow, 0);
            }
            return 0;
        }

        /// <summary>
        /// Raises the HoverMarker event for the given marker item.
        /// </summary>
        /// <param name="item"></param>
        public void RaiseMarkerHover(MarkerItem item)
        {

            if (markerHover != null)
            {
                SmartTagEventArgs args = new SmartTagEventArgs();
                args.Marker = item;
                markerHover(this, args);
            }
        }
        /// <summary>
        /// Raises the InstanceCreated event for a new marker client.
        /// </summary>
        public static void RaiseCreated(TextMarkerClient client)
        {
            if (created != null)
            {
                TextMarkerClientEventArgs args = new TextMarkerClientEventArgs();
                args.Owner = client;
                created(args);
            }
        }
        /// <summary>
        /// Reads the current span of a marker for debugging purposes.
        /// </summary>
        /// <param name="marker">Marker to query information from</param>
        /// <param name="message">Message describing the marker</param>
        [Conditional("DebugSmartTags")]
        public static void TraceMarkerSpan(IVsTextMarker marker, string message)
        {
            TextSpan[] spans = new TextSpan[1];
            ((IVsTextLineMarker)marker).GetCurrentSpan(spans);
        }
        /// <summary>
        /// Reloads the markers from the given code hierarchy, or from the
        /// hierarchy of the buffer if none is given.
        /// </summary>
        /// <param name="hierarchy">The hierarchy for this parse request</param>
        /// <returns>Always false</returns>
        bool EditorBase.ProcessDocument(CompilationResult result) { return RefreshMarkers(result); }
        public bool RefreshMarkers(ParseTree.CompilationUnit hierarchy)
        {
            bool result = false;
            if (BufferUtil2 != null)
            {
                if (hierarchy == null)
                    hierarchy = BufferUtil2.Tree;
                ReloadMarkers(hierarchy);
            }
            return result;
        }

        public IVsTextLines TextLines
        {
            get
            {
                return (IVsTextLines)BufferUtil2.Host.BufferObject;
            }
        }

        public IVsTextView TextView
        {
            get
            {
                return textView;
            }
        }

        public IVsSmartTagTipWindow TipWindow
        {
            get
            {
                return tipWindow;
            }
            set
            {
                tipWindow = value;
            }
        }

        public BufferUtil Buffer
        {
            get
            {
                return BufferUtil2;
            }
        }

        public SmartTagMarkerList Markers
        {
            get
            {
                return markers;
            }
        }

        // Event declarations
        public event NotifyEventHandler HoverMarker
        {
            // The delegates are combined by hand, so the invokers read the fields directly and see
            // null when nothing is subscribed.
            add { markerHover = Delegate.Combine(markerHover, value) as NotifyEventHandler; }
            remove { markerHover = Delegate.Remove(markerHover, value) as NotifyEventHandler; }
        }

        public static event ErrorCallback InstanceCreated
        {
            add { created = Delegate.Combine(created, value) as ErrorCallback; }
            remove { created = Delegate.Remove(created, value) as ErrorCallback; }
        }
    }

    /// <summary>
    /// Carries the marker item of a HoverMarker event.
    /// </summary>
    public partial class SmartTagEventArgs
    {
        public SmartTagEventArgs()
        {
        }

        public MarkerItem Marker
        {
            get
            {
                return marker;
            }
            set
            {
                marker = value;
            }
        }
    }

    /// <summary>
    /// Carries the marker client of an InstanceCreated event.
    /// </summary>
    public class TextMarkerClientEventArgs
    {
        TextMarkerClient owner;

        public TextMarkerClientEventArgs()
        { }

        /// <summary>
        /// Marker client that was created
        /// </summary>
        public TextMarkerClient Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
            }
        }
    }

    /// <summary>
    /// List of smart tag markers for a single buffer
    /// </summary>
    public class SmartTagMarkerList : List<SmartTag>
    {
        /// <summary>
        /// The lookup compares all four span coordinates; the array is reused for each item's span.
        /// </summary>
        public SmartTag FindMarker(IVsTextMarker mrk)
        {
            TextSpan[] tsa = new TextSpan[1];
            ((IVsTextLineMarker)mrk).GetCurrentSpan(tsa);
            TextSpan ts = tsa[0];
            TextSpan tsx;
            if (this != null)
                foreach (SmartTag item in this)
                {
                    ((IVsTextLineMarker)item.Marker).GetCurrentSpan(tsa);
                    tsx = tsa[0];
                    if (tsx.iStartLine == ts.iStartLine && tsx.iStartIndex == ts.iStartIndex &&
                        tsx.iEndLine == ts.iEndLine && tsx.iEndIndex == ts.iEndIndex)
                        return item;
                }

            return null;
        }
        /// <summary>
        /// Disposes all markers and clears the list.
        /// </summary>
        public void DisposeAll()
        {
            // The flag tells MarkerInvalidated to leave the list alone while the markers are
            // invalidated; the finally block resets it even when a Dispose throws.
            disposing = true;
            try
            {
                if (this != null)
                    foreach (SmartTag item in this)
                    {
                        item.Dispose();
                    }
                // clear existing markers from the list
                Clear();
            }
            finally
            {
                disposing = false;
            }
        }

        // While the list disposes its markers, the invalidation callbacks
        // must not remove them from the list.
        private bool disposing = false;

        public SmartTagMarkerList()
        { }

        public SmartTagMarkerList(int capacity)
            : base(capacity)
        { }

        public SmartTagMarkerList(IEnumerable<SmartTag> collection)
            : base(collection)
        { }

        public bool IsDisposing
        {
            get
            {
                return disposing;
            }
            set
            {
                disposing = value;
            }
        }
    }

    /// <summary>
    /// Smart tag data for a text marker. It supplies the tip text and the context
    /// menu of the smart tag window and executes the menu commands.
    /// </summary>
    public class SmartTag : IDisposable, IOleCommandTarget, IVsSmartTagData
    {
        private IVsSmartTagTipWindow tipWindow;
        private TextMarkerClient owner;
        private IVsTextMarker marker;
        private int contextStart;
        private int contextEnd;
        private string tipText;
        /// <summary>
        /// Creates the smart tag window on first use and hands it this object
        /// as its data.
        /// </summary>
        /// <returns>Pointer to a smart tag object</returns>
        private IVsSmartTagTipWindow GetTipWindow()
        {
            Guid clsSmartTagGuid = new Guid("5A46C6DE-1FE4-43b8-8E1E-598AE65F184A");
            IVsSmartTagTipWindow smart = null;

            try
            {
                if (tipWindow == null)
                {
                    // The window is created only once and reused until OnDismiss clears it.
                    tipWindow = (IVsSmartTagTipWindow)FileUtils.GetLocalInstance(clsSmartTagGuid);
                    // Now make the circular data assignment
                    int pX = tipWindow.SetSmartTagData((IVsSmartTagData)this);
                    int[] p = new int[0];
                    // A failure here is swallowed below, and null is returned, so callers must
                    // handle a missing window.
                    ErrorHandler.ThrowOnFailure(pX, p);
                }
                smart = tipWindow;
            }
            catch (Exception)
            {
            }

            return smart;
        }
        // Counter for the context menu id
        private int nextCommandId = 0x3000;
        // List of the individual context menu commands
        private Dictionary<uint, SmartTagCommand> commands
            = new Dictionary<uint, SmartTagCommand>();

        /// <summary>
        /// Creates the smart tag data for a marker of the given marker client.
        /// </summary>
        /// <param name="client"></param>
        /// <param name="textMarker"></param>
        public SmartTag(TextMarkerClient client, IVsTextMarker textMarker)
        {
            owner = client;
            marker = textMarker;
        }
        /// <summary>
        /// Invalidates the text marker.
        /// </summary>
        public void Dispose()
        {
            // Invalidating the marker makes the editor call MarkerInvalidated; calling Dispose a
            // second time throws because the marker is then null.
            marker.Invalidate();
            marker = null;
        }
        /// <summary>
        /// Add commands to the set to be rendered in the menu. Internally also
        /// assigns a unique command id.
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public void AddCommand(SmartTagCommand command)
        {
            try
            {
                // If the add throws, the counter is not advanced, so a failed add leaves no gap in
                // the ids.
                commands.Add((uint)nextCommandId, command);
                nextCommandId++;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// When the user has chosen a menu entry, this function
        /// will invoke the associated command.
        /// </summary>
        /// <param name="cmdGroup"></param>
        /// <param name="cmdId"></param>
        /// <param name="cmdExecOpt"></param>
        /// <param name="input"></param>
        /// <param name="output"></param>
        /// <returns></returns>
        public int Exec(ref Guid cmdGroup, uint cmdId, uint cmdExecOpt,
            IntPtr input, IntPtr output)
        {
            int result = 0;
            try
            {
                SmartTagCommand command;
                // Look for smart tag command group
                if (cmdGroup == new Guid("{0B914F39-F7F0-4679-8095-8004FA470A7B}") &&
                        commands.TryGetValue(cmdId, out command))
                {
                    command.Execute(this);
                    result = 0;
                }
                else
                    result = unchecked((int)0x8000FFFF); // E_UNEXPECTED
            }
            catch (Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// Update the menu status based on whether the menu entry was implemented.
        /// </summary>
        /// <param name="cmdGroup">Guid of the command group the user has chosen</param>
        /// <param name="cmdCount">The number of commands (must be one)</param>
        /// <param name="cmds">The commands themselves</param>
        /// <param name="cmdText">Descriptive name of the command</param>
        /// <returns>Returns 0 if successful</returns>
        public int QueryStatus(ref Guid cmdGroup, uint cmdCount,
            OLECMD[] cmds, IntPtr cmdText)
        {
            int result = 0;
            try
            {
                //re-check our guid.
                if (cmdGroup == new Guid("{0B914F39-F7F0-4679-8095-8004FA470A7B}"))
                {
                    // Only single-command queries are supported; others throw, and the catch turns
                    // that into a success return with nothing set.
                    if (cmdCount != 1 || cmds.Length != 1)
                        throw new Exception("Invalid commands");

                    SmartTagCommand command;
                    // To support the menu item, it must be in our dictionary!
                    if (commands.TryGetValue(cmds[0].cmdID, out command))
                    {
                        cmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED);
                        OleCommandText.WriteCommandText(cmdText, command.CommandText);
                    }
                    else
                    {
                        result = unchecked((int)0x80040100); // OLECMDERR_E_NOTSUPPORTED
                    }
                }

            }
            catch (Exception)
            {
            }
            return result;
        }
        /// <summary>
        /// Returns the context menu of the smart tag window; all menu input
        /// is directed to this object.
        /// </summary>
        /// <param name="menuGroup"></param>
        /// <param name="menuId"></param>
        /// <param name="commandTarget"></param>
        /// <returns></returns>
        public int GetContextMenuInfo(out Guid menuGroup, out int menuId,
            out IOleCommandTarget commandTarget)
        {
            // This guid must match the one checked in Exec and QueryStatus, or menu commands are
            // never dispatched.
            menuGroup = new Guid("{0B914F39-F7F0-4679-8095-8004FA470A7B}");
            menuId = 0x2000;
            commandTarget = this; // Directs all menu input to our Exec handler

            return 0;
        }
        /// <summary>
        /// Returns the context of the tag window display.
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public int GetContextStream(out int start, out int end)
        {
            start = contextStart;
            end = contextEnd;

            return 0;
        }
        /// <summary>
        /// Index of the image shown in the smart tag.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public int GetImageIndex(out int index)
        {
            index = 2;
            return 0;
        }
        /// <summary>
        /// Number of milliseconds between the mouse hovering and
        /// the popup appearing.
        /// </summary>
        /// <param name="interval"></param>
        /// <returns></returns>
        public int GetTimerInterval(out int interval)
        {
            interval = 500;
            return 0;
        }
        /// <summary>
        /// The tip text that renders inside the tip window.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public int GetTipText(out string text)
        {
            text = tipText;
            return 0;
        }
        /// <summary>
        /// The tip window is shown left justified.
        /// </summary>
        /// <param name="leftJustified">Whether the window is left justified or not</param>
        /// <returns></returns>
        public int IsLeftJustified(out int leftJustified)
        {
            leftJustified = 1;
            return 0;
        }

        /// <summary>
        /// Called when the tip window is dismissed; releases the window references.
        /// </summary>
        /// <returns></returns>
        public int OnDismiss()
        {
            // Reset the window pointer
            owner.TipWindow = null;
            // Both references are cleared so the next hover creates a fresh window.
            tipWindow = null;
            return 0; // Return S_OK;
        }
        /// <summary>
        /// Invocation handler of the tip window.
        /// </summary>
        /// <returns></returns>
        public int OnInvocation()
        {
                return 0; // S_OK
        }
        /// <summary>
        /// Simple function to ask the IDE to update the view of the
        /// tooltip.
        /// </summary>
        /// <returns></returns>
        public int UpdateView()
        {
            try
            {
                ((IVsTextViewEx)owner.TextView).UpdateSmartTagWindow(tipWindow, 2);
            }
            catch (Exception)
            {
            }
            return 0;
        }
        /// <summary>
        /// The marker client for this marker
        /// </summary>
        public TextMarkerClient Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
            }
        }
        /// <summary>
        /// The text marker that uses the tip window
        /// </summary>
        public IVsTextMarker Marker
        {
            get
            {
                return marker;
            }
            set
            {
                marker = value;
            }
        }
        /// <summary>
        /// Forces the creation of the smart tag window
        /// </summary>
        public IVsSmartTagTipWindow TipWindow
        {
            get
            {
                return GetTipWindow();
            }
        }
        /// <summary>
        /// Leading context for the tag window display
        /// </summary>
        public int ContextStart
        {
            get
            {
                return contextStart;
            }
            set
            {
                contextStart = value;
            }
        }
        /// <summary>
        /// Suffix context for the tag window display
        /// </summary>
        public int ContextEnd
        {
            get
            {
                return contextEnd;
            }
            set
            {
                contextEnd = value;
            }
        }
        /// <summary>
        /// Text to display in the tip window
        /// </summary>
        public string TipText
        {
            get
            {
                return tipText;
            }
            set
            {
                tipText = value;
            }
        }
    }

    /// <summary>
    /// All menu commands for the smart tag windows in the editors
    /// need to be derived from this base class.
    /// </summary>
    public abstract class SmartTagCommand
    {
        private TextMarkerClient owner;

        private string commandText;

        /// <summary>
        /// Executes the command for the given smart tag
        /// </summary>
        /// <param name="tag"></param>
        public abstract void Execute(SmartTag tag);

        protected SmartTagCommand()
        {
        }
        /// <summary>
        /// The marker client the command belongs to
        /// </summary>
        public TextMarkerClient Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
            }
        }
        public string CommandText
        {
            get
            {
                return commandText;
            }
            set
            {
                commandText = value;
            }
        }
    }

    /// <summary>
    /// Internal helper class for reading and writing the command text
    /// structure. This is not a general purpose helper.
    /// </summary>
    internal static class OleCommandText
    {
        // Returns the type of the text parameter
        public static OLECMDTEXTF GetCommandTextFlags(IntPtr ipParam)
        {
            OLECMDTEXT ilsOT = (OLECMDTEXT)Marshal.PtrToStructure(ipParam, typeof(OLECMDTEXT));
            if ((ilsOT.cmdtextf & (uint)OLECMDTEXTF.OLECMDTEXTF_NAME) != 0)
                return OLECMDTEXTF.OLECMDTEXTF_NAME;
            if ((ilsOT.cmdtextf & (uint)OLECMDTEXTF.OLECMDTEXTF_STATUS) != 0)
                return OLECMDTEXTF.OLECMDTEXTF_STATUS;
            return OLECMDTEXTF.OLECMDTEXTF_NONE;
        }
        // Turns the param into a string
        public static string ReadCommandText(IntPtr ipParam)
        {
            OLECMDTEXT icpOCT = (OLECMDTEXT)Marshal.PtrToStructure(ipParam, typeof(OLECMDTEXT));
            // The text begins at the rgwz field offset inside the native structure.
            long icS = Marshal.OffsetOf(typeof(OLECMDTEXT), "rgwz").ToInt64();
            if (icpOCT.cwActual == 0) return String.Empty;

            // cwActual counts the terminating null, so one fewer character is copied; for example,
            // cwActual 6 gives a 5-character string.
            char[] icqC = new char[icpOCT.cwActual - 1];
            Marshal.Copy(new IntPtr(ipParam.ToInt64() + icS), icqC, 0, icqC.Length);
            StringBuilder b = new StringBuilder(icqC.Length);
            b.Append(icqC);

            return b.ToString();
        }
        // Pastes str into the param buffer
        public static void WriteCommandText(IntPtr ipi, string str)
        {
            OLECMDTEXT ilsOT = (OLECMDTEXT)Marshal.PtrToStructure(ipi, typeof(OLECMDTEXT));

            // Create the characters
            char[] vaC = str.ToCharArray();

            // Fetch the necessary buffer locations
            long iS = Marshal.OffsetOf(typeof(OLECMDTEXT), "rgwz").ToInt64();
            long iAL = Marshal.OffsetOf(typeof(OLECMDTEXT), "cwActual").ToInt64();

            // Possibly truncate the string to fit the buffer size if necessary
            int iL = Math.Min((int)ilsOT.cwBuf - 1, vaC.Length);

            // Copy over the existing data
            Marshal.Copy(vaC, 0, new IntPtr(ipi.ToInt64() + iS), iL);

            // Guarantee null termination on the string
            Marshal.WriteInt16(new IntPtr(ipi.ToInt64() + iS + iL * 2), 0);
            // Write the length, in order to mirror actual environment buffer
            Marshal.WriteInt32(new IntPtr(ipi.ToInt64() + iAL), iL + 1);
        }
    }
}
