/*
 * Sits in a Visual Studio text view's command chain, between the view and the previous command
 * target, and handles editor commands itself: completion, method tips, snippet sessions,
 * commenting, outlining and a custom command set. The constructor registers the filter with
 * AddCommandFilter and advises the view's event connection point before setting _initialized;
 * QueryStatus and Exec refuse all work until that flag is set. Exec dispatches by command group.
 * Custom commands go straight to BufferUtil operations, and standard 97 and 2K commands go to the
 * doCommand overloads. Anything not marked handled is passed on to _nextCommandTarget. Parse
 * notifications refresh the command router and any open method tip, and Close undoes the
 * subscriptions the constructor made.
 */
namespace App.Interop
{
  using System;
  using System.Runtime.InteropServices;
  using BranoMex.Prirara.VisualStudio.Language;
  using BranoMex.Prirara.VisualStudio.Utilities;
  using Microsoft.VisualStudio;
  using Microsoft.VisualStudio.OLE.Interop;
  using Microsoft.VisualStudio.Shell.Interop;
  using Microsoft.VisualStudio.TextManager.Interop;
  using SyntaxTree;
  using BuildNotifier;
  using Editing;

  /// <summary>
  /// Each instance filters one text view over one buffer. It answers IOleCommandTarget for that
  /// view and receives the view's IVsTextViewEvents through a connection point.
  /// </summary>
  [ComVisible(false)]
  public class CodeWindowFilter : EditorBase, IVsTextViewEvents, IVsTextViewFilter, IOleCommandTarget
  {
    /// <summary>
    /// These are mutable statics rather than readonly because doCommand passes
    /// StandardCommandSet2KGuid by ref to the next target's Exec, and C# does not allow a static
    /// readonly field to be passed by ref outside the static constructor.
    /// </summary>
    public static Guid StandardCommandSet97Guid = VSConstants.GUID_VSStandardCommandSet97;
    public static Guid StandardCommandSet2KGuid = VSConstants.VSStd2K;
    public static Guid CodeWindowCommandSetGuid = new Guid("9b4ce5f9-4943-4776-bc33-c74154f7018c");
    public static Guid PriraraCommandSetGuid = new Guid("571bc518-f103-437c-a111-36b5e862fa24");

    /// <summary>
    /// Command IDs within PriraraCommandSetGuid, matched against prgCmds[0].cmdID in QueryStatus
    /// and nCmdID in Exec. IDs that QueryStatus does not list keep its default flags: supported,
    /// invisible and hidden on context menus.
    /// </summary>
    private const uint cmdCompleteClass = 257;
    private const uint cmdSyncSignatures = 258;
    private const uint cmdToggleDeclaration = 259;
    private const uint cmdNavigateBack = 260;
    private const uint cmdNavigateForward = 261;
    private const uint cmdToggleOption = 262;
    private const uint cmdShowRegions = 263;
    private const uint cmdFormatDocument = 265;
    private const uint cmdCleanUpUses = 266;
    private const uint cmdCollectGarbage = 267;
    private const uint cmdSelectNode = 269;
    private const uint cmdSelectBlock = 271;
    private const uint cmdExtractMethod = 273;
    private const uint cmdPriraraSelectScope = 1537;
    private const uint cmdPriraraShowOptions = 1538;
    private const uint cmdPriraraRenameClass = 1539;

    /// <summary>
    /// cmdInsertSnippet is cast into the VSStd2K group in both QueryStatus and doCommand.
    /// cmdHiddenStd97 is compared inside the VSStd97 group.
    /// </summary>
    private const uint cmdInsertSnippet = 323;
    private const int cmdHiddenStd97 = 400;

    /// <summary>
    /// Virtual-key codes for the left and right Shift keys, read through GetKeyState.
    /// </summary>
    private const int VK_LSHIFT = 0xA0;
    private const int VK_RSHIFT = 0xA1;

    /// <summary>
    /// Returned from GetDataTipText in place of S_OK whenever the debugger supplied no value.
    /// </summary>
    private const int TipNoDefaultTip = 0x00044001;

    private IVsTextView _view;
    private IVsTextLines _buffer;
    private CompletionSet _completionSet;
    /// <summary>
    /// True while a ContextStore expansion or snippet session is running. Tab expansion and
    /// InsertSnippet set it, and ending the session clears it. While it is set, Tab, Shift+Tab,
    /// Enter and Escape are routed to the session.
    /// </summary>
    private bool _currentlyCompleting;
    private LanguageService _package;
    private MethodTipSession _methodData;
    private IVsMethodTipWindow _methodTipWindow;
    /// <summary>
    /// Filled by AddCommandFilter with the target that was next in the view's chain; every command
    /// this filter does not handle is forwarded there.
    /// </summary>
    private IOleCommandTarget _nextCommandTarget;
    /// <summary>
    /// Mirrors whether the method tip window is currently shown; it gates the tip refresh after
    /// parses and after edits.
    /// </summary>
    private bool _tipVisible;
    private BufferUtil _utilBuffer;
    /// <summary>
    /// Set only after both the command filter and the event sink are registered, so a constructor
    /// that failed earlier leaves QueryStatus and Exec returning E_UNEXPECTED.
    /// </summary>
    private bool _initialized;
    private CodeWindowManager _manager;
    private BufferTaskProvider _taskProvider;
    /// <summary>
    /// Cookie returned by Advise; Close needs the same value for Unadvise.
    /// </summary>
    private uint _eventCookie;

    [DllImport("user32.dll", EntryPoint = "GetKeyState")]
    private static extern short GetKeyState(int nVirtKey);

    /// <summary>
    /// GetKeyState sets the high bit of its short result while a key is down, so a negative value
    /// means pressed; both Shift keys are checked.
    /// </summary>
    private static bool IsShiftPressed()
    {
      return GetKeyState(VK_LSHIFT) < 0 || GetKeyState(VK_RSHIFT) < 0;
    }

    #region Construction

    /// <summary>
    /// Everything after the field assignments runs inside a try whose failures are discarded, so
    /// construction never throws to the caller.
    /// </summary>
    public CodeWindowFilter(BufferUtil buffer, CodeWindowManager manager, LanguageService package, BufferTaskProvider taskProvider)
    {
      _view = (IVsTextView)buffer.Cursor.View;
      _manager = manager;
      _package = package;
      _taskProvider = taskProvider;
      try
      {
        _buffer = (IVsTextLines)buffer.Host.TextLines;
        IVsUserData vsUserData = (IVsUserData)this._buffer;
        _utilBuffer = buffer;
        _completionSet = new CompletionSet(_utilBuffer);

        try
        {
          // The method tip window has its own try, so a failure to create it does not stop command
          // filter and event registration.
          _methodTipWindow = (IVsMethodTipWindow)FileUtils.GetLocalInstance(typeof(VsMethodTipWindowClass).GUID);
          _methodData = new MethodTipSession(this._methodTipWindow, _utilBuffer.Host.Item);
          ErrorHandler.ThrowOnFailure(_methodTipWindow.SetMethodData((IVsMethodData)_methodData));
        }
        catch (Exception)
        {
        }

        // Inserts this object at the head of the view's command chain; the out parameter receives
        // the previous head, which later gets every unhandled command.
        _view.AddCommandFilter(this, out _nextCommandTarget);

        // Subscribes to IVsTextViewEvents so OnSetFocus and OnKillFocus are called; Close must
        // look up the same connection point to unadvise.
        IConnectionPointContainer cpc = _view as IConnectionPointContainer;

        Guid sinkGuid = typeof(IVsTextViewEvents).GUID;
        IConnectionPoint sinkConnection;
        cpc.FindConnectionPoint(ref sinkGuid, out  sinkConnection);
        sinkConnection.Advise(this, out _eventCookie);

        _initialized = true;

        // When the buffer has no Document, the Parsed subscription is skipped and parse results
        // never reach CommandRouter.
        if (_utilBuffer.Document != null)
          _utilBuffer.Document.Parsed += new ParsedEventHandler(handleDocumentParsed);

        TextMarkerClient.Attach(this);
        TaskProviderBase.CreateAllMarkers();
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Runs on every Parsed event of the document and hands the new syntax root to
    /// CommandRouter.Refresh.
    /// </summary>
    private void handleDocumentParsed(object sender, ParsedEventArgs e)
    {
      CommandRouter.Refresh(this, e.Root, false);
    }

    public void Close()
    {
      // This must run before _utilBuffer is cleared below, because it reads _utilBuffer.Document.
      // Removing a newly built delegate works because delegates compare equal by target and
      // method.
      if (_utilBuffer.Document != null)
        _utilBuffer.Document.Parsed -= new ParsedEventHandler(handleDocumentParsed);

      IConnectionPointContainer cpc = _view as IConnectionPointContainer;

      Guid sinkGuid = typeof(IVsTextViewEvents).GUID;
      IConnectionPoint sinkConnection;
      cpc.FindConnectionPoint(ref sinkGuid, out sinkConnection);
      // Uses the cookie saved by the constructor's Advise, so the view stops calling OnSetFocus
      // and OnKillFocus on this object.
      sinkConnection.Unadvise(_eventCookie);

      // After this, Exec returns E_UNEXPECTED for custom-set commands because of its null check on
      // _utilBuffer.
      _utilBuffer = null;

      if (this._completionSet != null)
      {
        this._completionSet.ClearState();
        this._completionSet = null;
      }

      _manager = null;

      // Detaches the method data from the tip window before the reference is dropped.
      _methodTipWindow.SetMethodData(null);
      _methodData = null;
      if (Closed != null)
        Closed(this, new EventArgs());
    }

    /// <summary>
    /// Works only on a fully parsed item. It looks up the node at the position and, if that node is
    /// not a PairedNode, repeats the lookup with the second argument true. The output list holds
    /// the node first and then its partners. For a paired node with one partner, the list has two
    /// entries: the node at index 0 and the partner at index 1, which GetPairExtents reads. In
    /// every other case the list is empty and PairKind.None is returned.
    /// </summary>
    public PairKind CollectPairSpans(int line, int col, out MatchSpanList spans)
    {
      spans = new MatchSpanList();
      ItemKind item = _utilBuffer.Host.Item;
      ParseState state = item.State;
      if (state == ParseState.Parsed)
      {
        FileNode root = item.Root;
        SyntaxNode node = ((SyntaxNode)root).Find(new TextPosition(line, col), false);
        if (node != null && !(node is PairedNode))
          node = ((SyntaxNode)root).Find(new TextPosition(line, col), true);

        PairedNode paired = node as PairedNode;
        if (paired != null && paired.Pairs.Count > 0)
        {
          spans.Add(node);
          for (int i = 0; i < paired.Pairs.Count; i++)
            spans.Add(paired.Pairs[i]);
          return paired.Kind;
        }
      }
      return PairKind.None;
    }

    /// <summary>
    /// Arguments are column first, then line, the same order that CaretPositionEventArgs expects.
    /// </summary>
    public void RaiseCaretPositionChanged(int col, int line)
    {
      if (CaretMoved != null)
        CaretMoved(this, new CaretPositionEventArgs(col, line));
    }

    public void RaiseSessionChanged()
    {
      if (SessionChanged != null)
        SessionChanged(this, new EventArgs());
    }

    /// <summary>
    /// Sends each parse result into RefreshMethodTipAfterParse, so an open method tip is recomputed
    /// against the newly parsed tree.
    /// </summary>
    bool EditorBase.ProcessDocument(CompilationResult result) { return RefreshMethodTipAfterParse(result); }
    /// <summary>
    /// Acts only while a tip is shown. It asks _methodData to rebuild the tip from the parsed root.
    /// On success it updates the window with no flags, which keeps it open; otherwise it dismisses
    /// the window and clears _tipVisible. Exceptions are discarded.
    /// </summary>
    public bool RefreshMethodTipAfterParse(FileNode root)
    {
      bool result = false;

      try
      {
        if (_tipVisible)
        {
          if (_methodData.ShowMethodTip(root, _view, true, false, false))
          {
            _view.UpdateTipWindow((IVsTipWindow)_methodTipWindow, 0);
            _tipVisible = true;
          }
          else
          {
            _view.UpdateTipWindow((IVsTipWindow)_methodTipWindow, (uint)TipWindowFlags.UTW_DISMISS);
            _tipVisible = false;
          }
        }
      }
      catch (Exception)
      {
      }

      return result;
    }

    /// <summary>
    /// Reads the live keyboard state on every access rather than caching it.
    /// </summary>
    private static bool isShiftDown
    {
      get { return IsShiftPressed(); }
    }
    #endregion

    #region Properties and events

    public BufferUtil TextBuffer
    {
      get { return _utilBuffer; }
    }

    /// <summary>
    /// The setter changes only the flag; it neither shows nor dismisses the tip window.
    /// </summary>
    public bool TipVisible
    {
      get { return _tipVisible; }
      set { _tipVisible = value; }
    }

    public IVsTextView TextView
    {
      get { return _view; }
    }

    public event EventHandler Closed;
    public event FileChangedHandler CaretMoved;
    public event EventHandler SessionChanged;

    #endregion

    #region IOleCommandTarget Members

    /// <summary>
    /// Custom-set queries are answered entirely here. Std97 and Std2K queries are answered here
    /// only for the commands this filter handles itself; every other query reaches
    /// _nextCommandTarget.
    /// </summary>
    public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
    {
      if (!_initialized)
        return VSConstants.E_UNEXPECTED;

      // The custom set accepts exactly one command per query. Its default flags make a command
      // supported but invisible, and the cases below overwrite those flags to enable individual
      // commands.
      if (PriraraCommandSetGuid == pguidCmdGroup)
      {
        if (cCmds != 1 || prgCmds.Length != 1)
          throw new Exception("Invalid commands");

        prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE | OLECMDF.OLECMDF_DEFHIDEONCTXTMENU);
        switch (prgCmds[0].cmdID)
        {
          case cmdCompleteClass:
          case cmdSyncSignatures:
          case cmdToggleDeclaration:
          case cmdNavigateBack:
          case cmdShowRegions:
          case cmdFormatDocument:
          case cmdCleanUpUses:
          case cmdCollectGarbage:
          case cmdSelectNode:
          case cmdSelectBlock:
          case cmdPriraraSelectScope:
          case cmdPriraraRenameClass:
            prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED);
            break;
          case cmdToggleOption:
            // The latched flag shows the command as checked exactly when OptionState.Enabled is
            // true.
            if (OptionState.Enabled)
              prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_LATCHED);
            else
              prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED);
            break;
          // Enabled only when the innermost node found at the caret is a Method node; otherwise
          // the command keeps the invisible default flags.
          case cmdExtractMethod:
            {
              int line;
              int col;
              int hr = _view.GetCaretPos(out line, out col);
              // A failing HRESULT from GetCaretPos is returned as is, ending the query without
              // flags.
              if (hr < 0)
                return hr;
              TextPosition pos = new TextPosition(line, col);
              SyntaxNode node = ((SyntaxNode)_utilBuffer.Root).Find(pos, false);
              if (node.NodeType == NodeKind.Method)
                prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED);
              break;
            }
        }
        return VSConstants.S_OK;
      }

      // GotoDefn is enabled because doCommand handles it. GotoDecl, GotoRef and cmdHiddenStd97 are
      // reported supported but invisible and answered here.
      if (typeof(VSConstants.VSStd97CmdID).GUID == pguidCmdGroup)
      {
        VSConstants.VSStd97CmdID cmd97 = (VSConstants.VSStd97CmdID)prgCmds[0].cmdID;
        if (cmd97 == VSConstants.VSStd97CmdID.GotoDefn)
        {
          prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED);
          return VSConstants.S_OK;
        }
        if (cmd97 == VSConstants.VSStd97CmdID.GotoDecl || cmd97 == VSConstants.VSStd97CmdID.GotoRef || (int)cmd97 == cmdHiddenStd97)
        {
          prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE);
          return VSConstants.S_OK;
        }
        // Other Std97 commands get these flags, but they still fall through to the next target,
        // which can overwrite them.
        prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_INVISIBLE | OLECMDF.OLECMDF_DEFHIDEONCTXTMENU);
      }
      else if (typeof(VSConstants.VSStd2KCmdID).GUID == pguidCmdGroup)
      {
        VSConstants.VSStd2KCmdID cmd2K = (VSConstants.VSStd2KCmdID)prgCmds[0].cmdID;
        // These Std2K commands are answered as enabled without consulting the next target;
        // unlisted ones fall through.
        switch (cmd2K)
        {
          case (VSConstants.VSStd2KCmdID)cmdInsertSnippet:
          case VSConstants.VSStd2KCmdID.FORMATSELECTION:
          case VSConstants.VSStd2KCmdID.PARAMINFO:
          case VSConstants.VSStd2KCmdID.GOTOBRACE:
          case VSConstants.VSStd2KCmdID.SHOWMEMBERLIST:
          case VSConstants.VSStd2KCmdID.COMPLETEWORD:
          case VSConstants.VSStd2KCmdID.COMMENTBLOCK:
          case VSConstants.VSStd2KCmdID.UNCOMMENTBLOCK:
          case VSConstants.VSStd2KCmdID.COMMENT_BLOCK:
          case VSConstants.VSStd2KCmdID.UNCOMMENT_BLOCK:
          case VSConstants.VSStd2KCmdID.OUTLN_TOGGLE_ALL:
          case VSConstants.VSStd2KCmdID.OUTLN_COLLAPSE_TO_DEF:
            prgCmds[0].cmdf = (uint)(OLECMDF.OLECMDF_SUPPORTED | OLECMDF.OLECMDF_ENABLED);
            return VSConstants.S_OK;
        }
      }
      return _nextCommandTarget.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
    }

    /// <summary>
    /// commandHandled decides the outcome. Commands this filter fully handles return S_OK, and
    /// everything else is passed to _nextCommandTarget, including commands that threw before being
    /// marked handled, since the catch leaves the flag unchanged.
    /// </summary>
    public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
    {
      bool commandHandled = false;
      try
      {
        if (!_initialized)
          return VSConstants.E_UNEXPECTED;

        // Clears any pending shell error info before running a command.
        ShellServices.ClearErrorInfo();
        // Commands in CodeWindowCommandSetGuid skip all local handling and, with commandHandled
        // still false, go straight to the next target.
        if (CodeWindowCommandSetGuid != pguidCmdGroup)
        {
          // Custom-set commands always return S_OK here and are never forwarded, even when an ID
          // has no case below.
          if (PriraraCommandSetGuid == pguidCmdGroup)
          {
            if (_utilBuffer == null)
              return VSConstants.E_UNEXPECTED;

            switch (nCmdID)
            {
              case cmdCompleteClass:
                _utilBuffer.completeClass();
                break;
              case cmdSyncSignatures:
                _utilBuffer.syncSignatures();
                break;
              case cmdToggleDeclaration:
                _utilBuffer.toggleDeclaration();
                break;
              case cmdFormatDocument:
                _utilBuffer.formatDocument();
                break;
              case cmdCleanUpUses:
                _utilBuffer.cleanUpUses();
                break;
              case cmdCollectGarbage:
                ShellServices.TraceMessage("Running GC");
                GC.Collect(GC.MaxGeneration);
                break;
              case cmdSelectBlock:
                _utilBuffer.selectBlock();
                break;
              case cmdExtractMethod:
                _utilBuffer.extractMethod();
                break;
              case cmdPriraraSelectScope:
                _utilBuffer.selectScope();
                break;
              case cmdPriraraRenameClass:
                {
                  TextPosition caret = _utilBuffer.Cursor.Position;
                  // Finds the container of the node at the caret; nothing happens when there is no
                  // node, no container or an empty name.
                  SyntaxNode node = ((SyntaxNode)_utilBuffer.Root).Find(caret, false);
                  ContainerNode container = node != null ? node.GetContainer() : null;
                  if (container != null)
                  {
                    string oldName = container.Name;
                    if (!string.IsNullOrEmpty(oldName))
                    {
                      string newName = InputBox.Show("Rename Class", "New name for class:", oldName);
                      // The comparison ignores case, so keeping the name, or changing only its
                      // case (for example "foo" to "Foo"), does not call renameClass.
                      if (string.Compare(oldName, newName, StringComparison.InvariantCultureIgnoreCase) != 0)
                        _utilBuffer.renameClass(oldName, newName);
                    }
                  }
                  break;
                }
            }
            return VSConstants.S_OK;
          }

          if (StandardCommandSet97Guid == pguidCmdGroup)
            doCommand((VSConstants.VSStd97CmdID)nCmdID, ref commandHandled);
          else if (StandardCommandSet2KGuid == pguidCmdGroup)
            doCommand((VSConstants.VSStd2KCmdID)nCmdID, ref commandHandled, nCmdexecopt, pvaIn, pvaOut);
        }
      }
      catch (Exception)
      {
      }

      if (commandHandled)
        return VSConstants.S_OK;
      return _nextCommandTarget.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
    }

    /// <summary>
    /// Only GotoDefn is handled; any other Std97 command leaves commandHandled false and is
    /// forwarded.
    /// </summary>
    void doCommand(VSConstants.VSStd97CmdID cmd, ref bool commandHandled)
    {
      if (cmd != VSConstants.VSStd97CmdID.GotoDefn)
        return;
      _utilBuffer.gotoDefinition();
      commandHandled = true;
    }

    void doCommand(VSConstants.VSStd2KCmdID cmd, ref bool commandHandled, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
    {
      switch (cmd)
      {
        // The keystroke is forwarded first, so the character is already in the buffer when the
        // triggers below run. Marking it handled stops Exec from inserting it a second time.
        case VSConstants.VSStd2KCmdID.TYPECHAR:
          {
            _nextCommandTarget.Exec(ref StandardCommandSet2KGuid, (uint)cmd, nCmdexecopt, pvaIn, pvaOut);
            commandHandled = true;

            LineTokenizer tokenizer;
            // A tokenizer cached for this document title is reused; otherwise a new one is built
            // for this call only, without being added to Instances.
            if (!LineTokenizer.Instances.TryGetValue(_utilBuffer.Host.Title, out tokenizer))
              tokenizer = new LineTokenizer(_utilBuffer.Host);

            TextPosition pos = _utilBuffer.Cursor.Position;
            if (tokenizer.Lines[pos.Line].Tokens[pos.Column] != 4u)
            {
              // pvaIn carries the typed character as a VARIANT. Processing stops when it is absent
              // or does not unmarshal to a ushort.
              if (pvaIn == IntPtr.Zero)
                return;
              Object o = Marshal.GetObjectForNativeVariant(pvaIn);
              if (!(o is ushort))
                return;
              char ch = Convert.ToChar(o);
              _taskProvider.SeparatorChar = ch;

              // A comma typed while a tip is open re-evaluates the method tip before completion
              // handling runs.
              if (ch == ',' && _tipVisible)
                handleIntellisenseTrigger(true, true);

              if (_utilBuffer.Document != null)
              {
                // Separator characters go to HandleIdentifierChar and then return, so they never
                // reach the parenthesis check below. For example, typing '.' calls
                // HandleIdentifierChar('.', 0).
                if (ch == ' ' || ch == ',' || ch == '.' || ch == ':' || ch == '[')
                {
                  if (_completionSet != null && !_completionSet.UpdatingStatus)
                  {
                    uint showNamespaces = 0;
                    _completionSet.HandleIdentifierChar(ch, showNamespaces);
                  }
                  return;
                }

                // With automatic completion enabled, letters, digits and '_' feed HandleCharTyped
                // and return. With it disabled, they fall through to StopTimer.
                if (SettingsStore.AutoCc && (char.IsLetterOrDigit(ch) || (ch == '_')))
                {
                  if (_completionSet != null && !_completionSet.UpdatingStatus)
                  {
                    uint dwCommandFlags = 8u;
                    _completionSet.HandleCharTyped(ch, dwCommandFlags);
                  }
                  return;
                }

                if (_completionSet != null)
                  _completionSet.StopTimer();
              }

              // Reached only by characters that did not return above, or by any character when
              // there is no Document. Typing '(' with a Document stops the timer and then opens or
              // refreshes the method tip.
              if (ch == '(' || ch == ')')
                handleIntellisenseTrigger(true, true);
            }
            return;
          }
        // The tip is re-evaluated while commandHandled is still false, so Exec forwards the
        // deletion afterward and the refresh sees the text from before the character is removed.
        case VSConstants.VSStd2KCmdID.BACKSPACE:
        case VSConstants.VSStd2KCmdID.DELETE:
          if (_tipVisible)
            handleIntellisenseTrigger(true, false);
          break;
        case VSConstants.VSStd2KCmdID.RETURN:
          {
            // Inside a snippet session, Enter moves to the next field. If MoveNext succeeds, the
            // key is consumed and the session ends with false. If it fails, the session ends with
            // true and Enter goes on to insert a newline below. Enter while no ContextStore
            // session is active is left to the next target.
            if (_currentlyCompleting)
            {
              if (_package.ContextStore.IsActive)
              {
                _currentlyCompleting = false;
                if (_package.ContextStore.MoveNext())
                {
                  commandHandled = true;
                  _package.ContextStore.EndSession(false);
                  return;
                }
                _package.ContextStore.EndSession(true);
              }
              else
              {
                commandHandled = false;
                return;
              }
            }

            commandHandled = true;
            // The completion status is captured before the newline is forwarded, because
            // UpdatingStatus is checked again afterward and may have changed.
            bool wasActive = (_completionSet != null && _completionSet.UpdatingStatus);
            _nextCommandTarget.Exec(ref StandardCommandSet2KGuid, (uint)cmd, nCmdexecopt, pvaIn, pvaOut);

            if (_completionSet != null && _completionSet.UpdatingStatus)
              _completionSet.StopTimer();

            // Shift+Enter passes false as the first argument, and a plain Enter passes true.
            _utilBuffer.requestEditModeCheck(!isShiftDown, wasActive);
            break;
          }
        case VSConstants.VSStd2KCmdID.TAB:
          {
            // An active completion list has its end position updated and the view is told its
            // names changed before Tab is considered for anything else.
            if (_completionSet != null)
            {
              _completionSet.StopTimer();

              if (_completionSet.UpdatingStatus)
              {
                _completionSet.updateCompletionEndPosition();
                uint dwFlags = (uint)UpdateCompletionFlags.UCS_NAMESCHANGED;
                _view.UpdateCompletionStatus((IVsCompletionSet)_completionSet, dwFlags);
              }
            }
            if (_currentlyCompleting)
            {
              if (_package.ContextStore.MoveNext())
              {
                commandHandled = true;
                return;
              }

              _package.ContextStore.EndSession(true);
              _currentlyCompleting = false;
            }
            TextPosition pos = _utilBuffer.Cursor.Position;
            string name = _utilBuffer.getNameBeforeCursor(pos);
            string line = _utilBuffer.getLineText(pos, _utilBuffer.Host.GetIndex(pos.Line));

            // A non-empty name before the caret with an empty getLineText result starts a snippet
            // expansion over that name. With name "for" and the caret at column 10, the span runs
            // from column 7 to column 10 on the caret line. _currentlyCompleting then keeps
            // Expand's result.
            if (name != "" && line == "")
            {
              TextSpan span;
              span.iStartLine = pos.Line;
              span.iStartIndex = pos.Column - name.Length;
              span.iEndLine = pos.Line;
              span.iEndIndex = pos.Column;

              _currentlyCompleting = _package.ContextStore.Expand((IVsTextLines)_utilBuffer.Host.TextLines, _view, span, span);
              commandHandled = true;
              return;
            }

            int startLine;
            int startIndex;
            int endLine;
            int endIndex;

            _view.GetSelection(out startLine, out startIndex, out endLine, out endIndex);

            // A zero-width selection with Smart indenting lets openScopeInWindow consume Tab. A
            // real selection or any other indent style leaves Tab to the next target.
            bool hasSelection = !(startIndex == endIndex && startLine == endLine);
            if (!hasSelection && EditorOptions.IndentStyle == LoadState.Smart)
            {
              _utilBuffer.openScopeInWindow();
              commandHandled = true;
            }
            return;
          }
        case VSConstants.VSStd2KCmdID.BACKTAB:
          if (_completionSet != null)
            _completionSet.StopTimer();
          // Shift+Tab steps back a field; when there is no previous field the session ends and the
          // key is forwarded.
          if (_currentlyCompleting)
          {
            if (_package.ContextStore.MovePrevious())
              commandHandled = true;
            else
            {
              _package.ContextStore.EndSession(true);
              _currentlyCompleting = false;
            }
          }
          break;
        case VSConstants.VSStd2KCmdID.LEFT:
        case VSConstants.VSStd2KCmdID.RIGHT:
          // The caret is moved by the next target first, so the method tip is re-evaluated at the
          // new position.
          commandHandled = true;
          _nextCommandTarget.Exec(ref StandardCommandSet2KGuid, (uint)cmd, nCmdexecopt, pvaIn, pvaOut);
          if (_completionSet != null)
            _completionSet.StopTimer();
          if (_tipVisible)
            handleIntellisenseTrigger(false, false);
          break;
        case VSConstants.VSStd2KCmdID.UP:
        case VSConstants.VSStd2KCmdID.DOWN:
        case VSConstants.VSStd2KCmdID.PAGEUP:
        case VSConstants.VSStd2KCmdID.PAGEDN:
          _nextCommandTarget.Exec(ref StandardCommandSet2KGuid, (uint)cmd, nCmdexecopt, pvaIn, pvaOut);
          if (_completionSet != null)
            _completionSet.StopTimer();
          // The tip is dismissed only when it shows a single overload; with several overloads it
          // stays open.
          if (_tipVisible && _methodData.MethodOverloads.Count == 1)
          {
            _view.UpdateTipWindow((IVsTipWindow)_methodTipWindow, (uint)TipWindowFlags.UTW_DISMISS);
            _tipVisible = false;
          }
          commandHandled = true;
          break;
        // Both outlining commands leave commandHandled false, so the next target also receives
        // them after the manager has acted.
        case VSConstants.VSStd2KCmdID.OUTLN_TOGGLE_ALL:
          _manager.ToggleMethodRegions(_view);
          break;
        case VSConstants.VSStd2KCmdID.OUTLN_COLLAPSE_TO_DEF:
          _manager.HideMethodRegions(_view);
          break;
        case VSConstants.VSStd2KCmdID.COMMENT_BLOCK:
        case VSConstants.VSStd2KCmdID.COMMENTBLOCK:
          {
            TextSpan[] span = new TextSpan[1];
            _view.GetSelectionSpan(span);
            _view.ClearSelection(1);

            TextRange oldSelection = DocumentHolder.FromTextSpan(span[0]);
            _utilBuffer.commentSelection(ref oldSelection);
            _view.SetSelection(oldSelection.StartLine, oldSelection.StartIndex, oldSelection.EndLine + 1, 0);
            commandHandled = true;
            break;
          }
        case VSConstants.VSStd2KCmdID.UNCOMMENT_BLOCK:
        case VSConstants.VSStd2KCmdID.UNCOMMENTBLOCK:
          {
            TextSpan[] span = new TextSpan[1];
            _view.GetSelectionSpan(span);
            _view.ClearSelection(1);

            TextRange oldSelection = DocumentHolder.FromTextSpan(span[0]);
            _utilBuffer.uncommentSelection(ref oldSelection);
            _view.SetSelection(oldSelection.StartLine, oldSelection.StartIndex, oldSelection.EndLine + 1, 0);
            commandHandled = true;
            break;
          }
        // Complete Word and Show Member List share showCompletion and differ only in its
        // completeWord argument.
        case VSConstants.VSStd2KCmdID.COMPLETEWORD:
          commandHandled = true;
          showCompletion(true);
          break;
        case VSConstants.VSStd2KCmdID.SHOWMEMBERLIST:
          commandHandled = true;
          showCompletion(false);
          break;
        case VSConstants.VSStd2KCmdID.CANCEL:
          // Escape always clears the tip flag without touching the window. Inside a snippet it
          // ends the session and is consumed; otherwise SessionChanged is raised and Escape is
          // forwarded.
          _tipVisible = false;
          if (_currentlyCompleting)
          {
            _package.ContextStore.EndSession(false);
            _currentlyCompleting = false;
            commandHandled = true;
          }
          else
            RaiseSessionChanged();
          break;
        case VSConstants.VSStd2KCmdID.PARAMINFO:
          commandHandled = true;
          // The current parameter is reset to -1 before the tip is shown.
          _methodData.CurrentParameter = -1;
          handleIntellisenseTrigger(true, true);
          break;
        case (VSConstants.VSStd2KCmdID)cmdInsertSnippet:
          // The flag is set before InsertSnippet so the following Tab, Enter and Escape keys are
          // routed to the snippet session.
          _currentlyCompleting = true;
          _package.ContextStore.InsertSnippet((IVsTextLines)_utilBuffer.Host.TextLines, _view);
          commandHandled = true;
          break;
      }
    }
    #endregion

    /// <summary>
    /// Passes a null root, unlike the refresh after a parse, and then shows or dismisses the window
    /// so that _tipVisible always matches the window's state.
    /// </summary>
    private bool handleIntellisenseTrigger(bool triggerMethodTip, bool triggerOnFollowing)
    {
      bool shown = _methodData.ShowMethodTip(null, _view, triggerMethodTip, triggerOnFollowing, true);
      if (shown)
      {
        _view.UpdateTipWindow((IVsTipWindow)_methodTipWindow, 0);
        _tipVisible = true;
      }
      else
      {
        _view.UpdateTipWindow((IVsTipWindow)_methodTipWindow, (uint)TipWindowFlags.UTW_DISMISS);
        _tipVisible = false;
      }
      return shown;
    }

    /// <summary>
    /// Does nothing without a Document and a completion set. Complete Word sets bit 8 in the flags,
    /// which BeginCompletion receives by ref, and any exception is discarded.
    /// </summary>
    private void showCompletion(bool completeWord)
    {
      uint flags = 0;
      try
      {
        if (_utilBuffer.Document != null && _completionSet != null)
        {
          if (completeWord)
            flags |= 8u;
          _completionSet.BeginCompletion(ref flags);
        }
      }
      catch (Exception)
      {
      }
    }

    #region IVsTextViewEvents Members
    public void OnSetFocus(IVsTextView pView)
    {
      // The focused window's manager becomes the active one; OnKillFocus resets it to null.
      ViewRegistry.ActiveManager = _manager;
    }

    public void OnSetBuffer(IVsTextView view, IVsTextLines buffer)
    {
    }

    /// <summary>
    /// When the editor loses focus, the document's project item is looked up through its hierarchy.
    /// Its custom tool is run whenever the CustomTool property holds any non-null value other than
    /// an empty string, including non-string values.
    /// </summary>
    public void OnKillFocus(IVsTextView pView)
    {
      IVsHierarchy hierarchy = ((DocumentHolder)_utilBuffer.Host).Hierarchy;

      uint itemId;
      hierarchy.ParseCanonicalName(_utilBuffer.Host.Title, out itemId);

      object pvar;
      hierarchy.GetProperty(itemId, (int)__VSHPROPID.VSHPROPID_ExtObject, out pvar);

      EnvDTE.ProjectItem vsProjectItem = pvar as EnvDTE.ProjectItem;

      EnvDTE.Properties properties = vsProjectItem.Properties;
      if (properties != null)
      {
        EnvDTE.Property customTool = properties.Item("CustomTool");
        if (customTool != null)
        {
          object o = customTool.Value;
          if (o != null && o as string != "")
            ((VSLangProj.VSProjectItem)vsProjectItem.Object).RunCustomTool();
        }
      }

      ViewRegistry.ActiveManager = null;
    }

    public void OnChangeScrollInfo(IVsTextView pView, int iBar, int iMinUnit, int iMaxUnits, int iVisibleUnits, int iFirstVisibleUnit)
    {
    }

    public void OnChangeCaretLine(IVsTextView pView, int iNewLine, int iOldLine)
    {
    }

    #endregion

    #region IVsTextViewFilter Members

    public int GetWordExtent(int iLine, int iIndex, uint dwFlags, TextSpan[] pSpan)
    {
      return VSConstants.E_NOTIMPL;
    }

    public int GetPairExtents(int iLine, int iIndex, TextSpan[] pSpan)
    {
      MatchSpanList span;
      if (CollectPairSpans(iLine, iIndex, out span) == PairKind.None)
        return VSConstants.E_FAIL;

      // Index 0 of the list is the node at the position, so index 1 is its first partner, which is
      // reported as the matching extent.
      pSpan[0] = span[1];
      return VSConstants.S_OK;
    }

    public int GetDataTipText(TextSpan[] pSpan, out string ppbstrText)
    {
      // A copy is kept because the debugger path can rewrite pSpan[0], while the fallback below
      // needs the span as first requested.
      TextSpan originalSpan = pSpan[0];
      Microsoft.VisualStudio.Shell.Interop.IVsDebugger d = (Microsoft.VisualStudio.Shell.Interop.IVsDebugger)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(Microsoft.VisualStudio.Shell.Interop.IVsDebugger));
      if (d != null)
      {
        string tmpAnswer;
        int hr;
        // For a zero-width span, the identifier before the position is found and the widened span
        // is written back into pSpan, so the debugger evaluates the whole name.
        if (pSpan[0].iStartLine == pSpan[0].iEndLine && pSpan[0].iStartIndex == pSpan[0].iEndIndex)
        {
          int c;
          TextRange spanUtils = DocumentHolder.FromTextSpan(pSpan[0]);
          TextBuffer.getPriorIdentifierPosition(new TextPosition(pSpan[0].iStartLine, pSpan[0].iStartIndex), out ppbstrText,
            out c, ref spanUtils);
          pSpan[0] = DocumentHolder.ToTextSpan(spanUtils);
        }
        else
          ppbstrText = TextBuffer.Host.GetNameOf(DocumentHolder.FromTextSpan(pSpan[0]));

        hr = d.GetDataTipValue((IVsTextLines)TextBuffer.Host.TextLines, pSpan, ppbstrText, out tmpAnswer);
        // A successful debugger answer is returned with the debugger's own HRESULT; every other
        // path ends with TipNoDefaultTip.
        if (hr >= 0 && tmpAnswer != null)
        {
          ppbstrText = tmpAnswer;
          return hr;
        }
      }
      ppbstrText = "";

      // The fallback first tries the text at the position for zero-width spans, ignoring
      // exceptions, and falls back to GetNameOf on the original span only if that leaves an empty
      // string.
      if (originalSpan.iStartLine == originalSpan.iEndLine && originalSpan.iStartIndex == originalSpan.iEndIndex)
        try
        {
          ppbstrText = TextBuffer.getTextAtRowCol(new TextPosition(originalSpan.iStartLine, originalSpan.iStartIndex));
        }
        catch
        {
        }

      if (ppbstrText == "")
        ppbstrText = TextBuffer.Host.GetNameOf(DocumentHolder.FromTextSpan(originalSpan));
      return TipNoDefaultTip;
    }
    #endregion
  }
}

/// <summary>
/// Carries the caret position for CaretMoved. Its constructor takes the column before the line,
/// matching RaiseCaretPositionChanged.
/// </summary>
public class CaretPositionEventArgs : System.EventArgs
{
  private int _line;
  private int _col;

  public CaretPositionEventArgs(int col, int line)
  {
    _col = col;
    _line = line;
  }

  public int Line
  {
    get { return _line; }
  }

  public int Column
  {
    get { return _col; }
  }
}
