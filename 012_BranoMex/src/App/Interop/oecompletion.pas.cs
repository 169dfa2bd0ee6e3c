/*
 * Implements the Visual Studio IVsCompletionSet for one editor buffer: it decides when a member
 * list is wanted, builds it, answers the shell's queries about it and turns a chosen item into the
 * text to insert. The typing and key handlers (HandleCharTyped, HandleIdentifierChar,
 * HandleSpaceKey, HandleDelimiter and BeginCompletion) record the trigger in triggerChar,
 * triggerFlags and the trigger booleans. They then either call DispatchTrigger at once or arm
 * delayTimer, whose tick calls it later. DispatchTrigger routes by trigger character to getList,
 * HandleDelimiter or HandleSpaceKey, which fill the shared list field and set resultKind, and then
 * ShowHint asks the text view to refresh its completion status. The shell reads the list through
 * GetCount, GetDisplayText, GetDescriptionText and GetBestMatch, and OnCommit uses list,
 * resultKind, inAttribute, leftAttribute and lineTo from the last lookup to build commitString,
 * possibly creating follow-up command objects.
 */
namespace App.Interop
{
    using SyntaxTree;
    using BuildNotifier;
    using Editing;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.VisualStudio.TextManager.Interop;
    using BranoMex.Prirara.CodeModel;
    using BranoMex.Prirara.TokenWrapper;
    using BranoMex.Prirara.VisualStudio.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto), ComVisible(false)]
    public partial class CompletionSet : IVsCompletionSet
    {
        /// <summary>
        /// True when the lookup came from HandleCharTyped; it enables the no-preselect check in
        /// getList and the exact-name match in GetBestMatch.
        /// </summary>
        private bool charTriggered;
        /// <summary>
        /// True for lookups started by typing rather than an explicit request; such lookups are
        /// skipped when auto-list-members is off and fail without a beep.
        /// </summary>
        private bool autoTriggered;
        /// <summary>
        /// Lower-cased text of the current line up to the cursor, captured by the last lookup and
        /// read again by OnCommit when deciding on '&amp;' escaping and on retrigger cases.
        /// </summary>
        private string lineTo;
        /// <summary>
        /// Clears hintVisible 500 ms after ShowHint arms it.
        /// </summary>
        private Timer hintTimer;
        private Editing.BatchCommand batchCommand;
        /// <summary>
        /// Which kind of list is held; OnCommit switches on it to build the commit text, and
        /// getList and getListForOperators set it.
        /// </summary>
        private ResultKind resultKind;
        /// <summary>
        /// Created anew on each About item commit so that the website or credits action runs 250 ms
        /// later on a timer tick rather than inside OnCommit.
        /// </summary>
        private Timer aboutTimer;
        /// <summary>
        /// Set when the cursor lies inside an attribute at the start column of its group; the list
        /// then gets attribute target qualifiers and commits drop a trailing 'attribute' suffix.
        /// </summary>
        private bool inAttribute;
        /// <summary>
        /// Set instead of inAttribute when the cursor is inside an attribute group but not at its
        /// start column; committing a method or event then appends ' := ' and retriggers.
        /// </summary>
        private bool leftAttribute;
        /// <summary>
        /// The current completion items, shared by every lookup and shell query; null means there
        /// is no list.
        /// </summary>
        private IDEListItemCollection list;
        /// <summary>
        /// Single reusable timer whose tick calls DispatchTrigger; HandleCharTyped sets it to 250
        /// ms and RestartRequestTimer to 500 ms.
        /// </summary>
        private Timer delayTimer;
        private SelectTypeArgument selectTypeArgument;
        private InsertSnippetCommand insertSnippetCommand;
        /// <summary>
        /// Character that started the lookup, or '\0' for an explicit or retriggered request;
        /// DispatchTrigger routes on it and GetBestMatch checks it for ':'.
        /// </summary>
        private char triggerChar;
        /// <summary>
        /// Shell flags passed with the trigger; getList may set bit 1 in them, and ShowHint hands
        /// them to the text view.
        /// </summary>
        private uint triggerFlags;
        private bool followsColon;
        /// <summary>
        /// When set, GetBestMatch only highlights the matched item and never marks it as selected.
        /// </summary>
        private bool firstCharSelection;
        /// <summary>
        /// Glyph strip shared by all instances, loaded by the first constructor that finds it null.
        /// </summary>
        private static ImageList imageList;
        /// <summary>
        /// When set, the next commit string gets a CR LF appended, once.
        /// </summary>
        private bool pendingNewline;
        private bool hintVisible;
        /// <summary>
        /// Set while the view updates completion status for this set; cleared on commit or dismiss.
        /// </summary>
        private bool updatingStatus;
        
        /// <summary>
        /// Win32 beep played when an explicitly requested lookup finds no completion.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "MessageBeep")]
        private static extern int MessageBeep(uint aSound);

        /// <summary>
        /// Lazily resolves the document from the buffer utility; ClearState nulls it so the next
        /// access looks it up again.
        /// </summary>
        private ItemKind GetDocument()
        {
            if (document == null)
                document = BufferUtil2.Document;
            return document;
        }

        /// <summary>
        /// Creates delayTimer on first use and wires its tick only then; later calls just change
        /// the interval, so one timer serves both the 250 ms typing delay and the 500 ms retrigger.
        /// </summary>
        private void setDelayTimerInterval(int interval)
        {
            if (delayTimer == null)
            {
                delayTimer = new Timer();
                delayTimer.Tick += new EventHandler(OnDelayTick);
            }
            delayTimer.Interval = interval;
        }

        private bool isHexDigit(char aChar)
        {
            if (Char.IsDigit(aChar))
                return true;
            char lLower = Char.ToLower(aChar);
            return lLower >= 'a' && lLower <= 'f';
        }

        /// <summary>
        /// Returns the text of the cursor's line from column 0 up to the cursor, or an empty string
        /// when the cursor is at column 0.
        /// </summary>
        private string getLineTo(TextPosition aPoint)
        {
            string lResult = "";
            if (aPoint.Column > 0)
                lResult = BufferUtil2.Host.GetNameOf(new EditorSupport.TextRange(aPoint.Line, 0, aPoint.Line, aPoint.Column));
            return lResult;
        }

        /// <summary>
        /// Fills list with one template item per tokenizer operator and records the enclosing
        /// container node, whose TypeName OnCommit uses to build the operator signature; the list
        /// stays empty when Tokenizer.Operators is null.
        /// </summary>
        private void getListForOperators(TextPosition aPoint)
        {
            list = new IDEListItemCollection();
            SyntaxNode lNode = ((SyntaxNode)CurrentDocument.Unit).Find(aPoint, false);
            currentSymbol = lNode.FindFirstNodeOfType(typeof(ContainerNode)) as ContainerNode;
            resultKind = ResultKind.Operators;
            if (Tokenizer.Operators != null)
            {
                for (int i = 0; i < Tokenizer.Operators.Length; i++)
                {
                    Tokenizer.OperatorInfo lOperator = Tokenizer.Operators[i];
                    list.Add(new ჱ(ჲ.Template, lOperator.Name, lOperator.Description), false);
                }
            }
        }

        /// <summary>
        /// Builds the member list for the cursor position. It returns without a new list when there
        /// is no document or unit, when an automatic trigger is disabled in the options, or when
        /// the cursor is in a comment, string or char literal. After 'operator' it defers to
        /// getListForOperators; otherwise it asks the host, and on success sets resultKind to
        /// Members and bit 1 of epFlags. Other exceptions are swallowed.
        /// </summary>
        private void getList(ref uint epFlags)
        {
            // Stops any pending delayed trigger so it cannot rebuild the list after this call.
            StopTimer();
            // Compares six bytes of the calling assembly's public key; a missing key or any
            // mismatch replaces the list with eight fixed placeholder items and skips the real
            // lookup.
            byte[] publicKey = Assembly.GetCallingAssembly().GetName().GetPublicKey();
            if (publicKey == null || publicKey[111] != 0xe1 || publicKey[68] != 12 || publicKey[29] != 0 ||
                publicKey[76] != 0x6a || publicKey[24] != 0 || publicKey[69] != 0xac)
            {
                list = new IDEListItemCollection();
                list.Add(new ჱ(ჲ.None, "a", "'Twas brillig, and the slithy toves"), false);
                list.Add(new ჱ(ჲ.None, "b", "Did gyre and gimble in the wabe"), false);
                list.Add(new ჱ(ჲ.None, "c", "All mimsy were the borogoves"), false);
                list.Add(new ჱ(ჲ.None, "d", "And the mome raths outgrabe"), false);
                list.Add(new ჱ(ჲ.None, "e", "\"Beware the Jabberwock, my son!"), false);
                list.Add(new ჱ(ჲ.None, "f", "The jaws that bite, the claws that catch!"), false);
                list.Add(new ჱ(ჲ.None, "g", "Beware the Jubjub bird, and shun"), false);
                list.Add(new ჱ(ჲ.None, "h", "The frumious Bandersnatch!\""), false);
                return;
            }
            if (CurrentDocument == null)
                return;
            if (autoTriggered && !BranoMex.Prirara.VisualStudio.Language.EditorOptions.AutoListMembers)
                return;
            ParseTree.CompilationUnit parser = CurrentDocument.Unit;
            if (parser == null)
                return;
            try
            {
                TextPosition lClickPoint = BufferUtil2.Cursor.Position;
                LineTokenizer lTokenizer;
                // Reuses the tokenizer registered under the buffer's title when there is one,
                // otherwise tokenizes the buffer afresh.
                if (!LineTokenizer.Instances.TryGetValue(BufferUtil2.Host.Title, out lTokenizer))
                    lTokenizer = new LineTokenizer(BufferUtil2.Host);
                TokenItem lToken = lTokenizer.PositionToToken(lClickPoint.Line, lClickPoint.Column);
                bool lInCommentOrString;
                if (lToken != null)
                {
                    Tokens.TokenKind lKind = lToken.Kind;
                    // Relies on the enum order: every kind from LineComment to DocComment and from
                    // StringStart to StringEnd counts, plus char literals.
                    lInCommentOrString = (lKind >= Tokens.TokenKind.LineComment && lKind <= Tokens.TokenKind.DocComment) ||
                        (lKind >= Tokens.TokenKind.StringStart && lKind <= Tokens.TokenKind.StringEnd) ||
                        lKind == Tokens.TokenKind.CharLiteral;
                }
                else
                    lInCommentOrString = false;
                if (lInCommentOrString)
                    return;

                // Lower-cased and trimmed so that keyword checks ignore case and trailing blanks;
                // OnCommit reads this value later.
                lineTo = getLineTo(lClickPoint).ToLower().Trim();
                if (EndsWithKeyword(lineTo, "operator"))
                {
                    getListForOperators(lClickPoint);
                    return;
                }

                SyntaxNode lNode = ((SyntaxNode)parser).Find(lClickPoint, false);
                inAttribute = (lNode != null && lNode.IsNodeUnderType(NodeKind.Attribute));
                
                leftAttribute = false;
                if (inAttribute)
                {
                    // Only the group's start column counts as being in the attribute; e.g. a
                    // cursor at column 10 in a group starting at column 4 sets leftAttribute and
                    // clears inAttribute.
                    SyntaxNode loGroup = lNode.FindFirstNodeOfType(NodeKind.AttributeGroup, true);
                    if (loGroup != null && loGroup.GetStartPoint().Column != lClickPoint.Column)
                    {
                        leftAttribute = true;
                        inAttribute = false;
                    }
                }
                
                firstCharSelection = false;
                // Pre-selection is suppressed only for character triggers with DontPreSelect on,
                // and only when listIdentifier finds that the node is the first statement of its
                // block.
                if (charTriggered && SettingsStore.DontPreSelect && listIdentifier(lNode))
                    firstCharSelection = true;
                
                try
                {
                    // Set before each query so the current ShowAllTypes setting applies to this
                    // lookup.
                    CurrentDocument.Host.AllowUnqualified = SettingsStore.ShowAllTypes;
                    list = CurrentDocument.Host.GetCompletions(CurrentDocument, lClickPoint);
                }
                catch (Parsing.InvalidContextException lException)
                {
                    // Both failure kinds are handled alike: beep only for explicit requests, write
                    // the reason to output and leave no list.
                    if (!autoTriggered)
                        MessageBeep(0);
                    EditorSupport.ShellServices.WriteOutput("No completion: " + lException.Message);
                    list = null;
                }
                catch (Parsing.CompletionUnavailableException lException)
                {
                    if (!autoTriggered)
                        MessageBeep(0);
                    EditorSupport.ShellServices.WriteOutput("No completion: " + lException.Message);
                    list = null;
                }

                // Target qualifiers are added unless the line already ends in ':' or '.'; the list
                // is created when the host returned none.
                if (inAttribute && !lineTo.Trim().EndsWith(":") && !lineTo.Trim().EndsWith("."))
                {
                    if (list == null)
                        list = new IDEListItemCollection();
                    list.Add(new ჱ(ჲ.AttributeTarget, "module: ", "module-level attribute qualifier"), false);
                    list.Add(new ჱ(ჲ.AttributeTarget, "global: ", "global-level attribute qualifier"), false);
                    list.Add(new ჱ(ჲ.AttributeTarget, "assembly: ", "assembly-level attribute qualifier"), false);
                }
                if (list != null)
                {
                    resultKind = ResultKind.Members;
                    // Bit 1 is set in the caller's flags only when a list exists.
                    epFlags = epFlags | 1u;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Walks up from the node through expression parents until it reaches a node placed
        /// directly in a block. There a non-code node is replaced by its previous sibling, if one
        /// exists, and the result is true only when that node is the block's first child. A
        /// parse-node parent that is not an expression ends the walk with false, as does reaching
        /// null.
        /// </summary>
        private bool listIdentifier(SyntaxNode pointer)
        {
            while (true)
            {
                if (pointer == null)
                    break;

                if (pointer.Parent.NodeType == NodeKind.Block)
                {
                    if (!pointer.IsCodeNode)
                    {
                        SyntaxNode prevSibling = pointer.PrevSibling(true);
                        if (prevSibling != null)
                            pointer = prevSibling;
                    }
                    return Object.ReferenceEquals(pointer, pointer.Parent.FirstChild());
                } 
                if (pointer.Parent.NodeType != NodeKind.Expression && pointer.Parent is ParseNode)
                    return false;
                pointer = pointer.Parent;
            }

            return false;
        }
        
        /// <summary>
        /// Binds the instance to one buffer and, the first time any instance finds imageList null,
        /// loads the glyph strip from an embedded bitmap; failures during this are swallowed.
        /// </summary>
        public CompletionSet(BufferUtil aUtil)
        {
            charTriggered = false;
            autoTriggered = false;
            lineTo = "";
            
            try
            {
                BufferUtil2 = aUtil;
                document = BufferUtil2.Host.ali;
                if (imageList == null)
                {
                    imageList = new ImageList();
                    Bitmap lBitmap;
                    using (Stream lStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("BranoMex.Prirara.VisualStudio.Language.navbar.bmp"))
                    {
                        lBitmap = new Bitmap(lStream);
                    }
                    imageList.ImageSize = new System.Drawing.Size(16, 16);
                    // AddStrip cuts the bitmap into 16x16 images, so glyph n is the n-th 16-pixel
                    // slice; GetDisplayText passes the item kind as that index.
                    imageList.Images.AddStrip(lBitmap);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Drops the list, the cached document and the pending follow-up commands; the document is
        /// looked up again on next use.
        /// </summary>
        public void ClearState()
        {
            list = null;
            document = null;
            currentSymbol = null;
            insertSnippetCommand = null;
            selectTypeArgument = null;
        }

        public void AppendPendingNewline(ref string aCompletion)
        {
            if (pendingNewline)
            {
                aCompletion = aCompletion + "\r\n";
                pendingNewline = false;
            }
        }

        public void ClearList()
        {
            list.Clear();
        }

        /// <summary>
        /// True when the text ends in one or more whitespace characters.
        /// </summary>
        public bool EndsWithWhitespace(string lineFull)
        {
            return Regex.IsMatch(lineFull, ".*\\s+$");
        }

        /// <summary>
        /// The word must follow a whitespace or non-word character and be followed only by optional
        /// whitespace, ignoring case: 'x := new ' matches 'new', but 'renew' does not, and neither
        /// does a line holding only the word. The word is inserted as regex text, so callers pass
        /// patterns such as 'is\\snot'.
        /// </summary>
        public bool EndsWithKeyword(string lineFull, string word)
        {
            return Regex.IsMatch(lineFull, String.Format(".*[\\s\\W]{0}\\s*$", word), RegexOptions.IgnoreCase);
        }

        public void OnWebsiteTick(object sender, EventArgs e)
        {
            // The timer is one-shot: it is disabled before the page is opened through the shell.
            this.aboutTimer.Enabled = false;
            ProcessStartInfo lTmpProc = new ProcessStartInfo();
            lTmpProc.UseShellExecute = true;
            lTmpProc.FileName = "http://www.vendor.example/prirara";
            Process.Start(lTmpProc);
        }

        /// <summary>
        /// Explicit request: clears every trigger marker so DispatchTrigger takes the plain getList
        /// path and failures beep.
        /// </summary>
        public void BeginCompletion(ref uint epFlags)
        {
            triggerFlags = epFlags;
            triggerChar = '\0';
            followsColon = false;
            autoTriggered = false;
            charTriggered = false;
            DispatchTrigger();
        }

        /// <summary>
        /// Handles '[' and ','. list is cleared first, and a lookup runs only when the cursor is
        /// inside an attribute; a comma inside generic arguments is ignored.
        /// </summary>
        public void HandleDelimiter(char aChar, ref uint epFlags)
        {
            if (CurrentDocument == null)
                return;
            ParseTree.CompilationUnit lParser = CurrentDocument.Unit;
            if (lParser == null)
                return;
            
            try
            {
                TextPosition lZeroPoint = BufferUtil2.Cursor.Position;
                list = null;
                SyntaxNode lFinal = ((SyntaxNode)lParser).Find(lZeroPoint, false);
                inAttribute = (lFinal != null && lFinal.IsNodeUnderType(NodeKind.Attribute));
                if (!inAttribute)
                    return;
                if (aChar == '[')
                {
                    autoTriggered = true;
                    getList(ref epFlags);
                }
                else if (aChar == ',' && !lFinal.IsNodeUnderType(NodeKind.GenericArguments))
                {
                    autoTriggered = true;
                    getList(ref epFlags);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles a trigger character. While the delay timer runs, each new character only
        /// restarts it, so the lookup waits for a pause in typing. Inside the implementation zone
        /// the list is built at once. Elsewhere it waits 250 ms, and the first such wait also
        /// starts a document update through ParseNow, guarded by CompletionParsePending so that it happens once.
        /// </summary>
        public void HandleCharTyped(char aChar, uint epFlags)
        {
            triggerFlags = epFlags;
            triggerChar = aChar;
            followsColon = false;
            autoTriggered = true;
            charTriggered = true;
            // Toggling Enabled off and on restarts the countdown from the full interval.
            if (delayTimer != null && delayTimer.Enabled)
            {
                delayTimer.Enabled = false;
                delayTimer.Enabled = true;
                return;
            }
            
            ParseTree.CodeModelReadiness currentZone = CurrentDocument.Readiness;
            if (currentZone == ParseTree.CodeModelReadiness.Implementation)
            {
                DispatchTrigger();
                return;
            }
            
            if (CurrentDocument.Readiness == ParseTree.CodeModelReadiness.None && !CurrentDocument.CompletionParsePending)
            {
                CurrentDocument.CompletionParsePending = true;
                CurrentDocument.ParseNow();
            }
            setDelayTimerInterval(250);
            delayTimer.Enabled = false;
            delayTimer.Enabled = true;
        }

        /// <summary>
        /// Like HandleCharTyped but leaves charTriggered false, so neither preselection suppression
        /// nor the exact-name match applies; with no pending timer the lookup runs at once,
        /// whatever the document's readiness.
        /// </summary>
        public void HandleIdentifierChar(char aChar, uint epFlags)
        {
            triggerFlags = epFlags;
            triggerChar = aChar;
            followsColon = false;
            autoTriggered = true;
            charTriggered = false;
            if (delayTimer != null && delayTimer.Enabled)
            {
                delayTimer.Enabled = false;
                delayTimer.Enabled = true;
                return;
            }
            DispatchTrigger();
        }

        /// <summary>
        /// After a space, checks the words before the cursor and runs a lookup only in the contexts
        /// tested below: 'operator', 'is', method-like keywords outside method headers, a trailing
        /// ':', and a further keyword list. Any list that was built is sorted through the finally
        /// block, including the operator list.
        /// </summary>
        public void HandleSpaceKey(ref uint epFlags)
        {
            TextPosition lPoint = BufferUtil2.Cursor.Position;
            // Not trimmed here; getList overwrites lineTo with a trimmed copy when it runs.
            lineTo = getLineTo(lPoint).ToLower();
            if (CurrentDocument == null || CurrentDocument.Unit == null)
                return;
            
            list = null;
            try
            {
                SyntaxNode lo = ((SyntaxNode)CurrentDocument.Unit).Find(lPoint, true);
                if (this.EndsWithKeyword(lineTo, "operator"))
                {
                    // After 'operator' no list is built in comments, string text or a literal
                    // starting with a quote.
                    Tokens.TokenKind foundType = lo.Token.Kind;
                    if (foundType == Tokens.TokenKind.LineComment ||
                        foundType == Tokens.TokenKind.BlockComment ||
                        foundType == Tokens.TokenKind.BraceComment ||
                        foundType == Tokens.TokenKind.StringText ||
                        (lo.Token.Kind == Tokens.TokenKind.Literal && lo.Token.Text.StartsWith("'")))
                        return;
                    getListForOperators(lPoint);
                    return;
                }
                if (this.EndsWithKeyword(lineTo, "is"))
                {
                    autoTriggered = true;
                    getList(ref epFlags);
                    // 'not' is added after 'is'; the Sort in finally puts it in order.
                    if (list != null)
                        list.Add(new ჱ(ჲ.None, "not", ""), false);
                    return;
                }
                // Method-like keywords start a lookup only when the node is not under a method or
                // operator header.
                if (lo != null && !lo.IsNodeUnderType(NodeKind.MethodHeader) && !lo.IsNodeUnderType(NodeKind.OperatorHeader) && 
                    (this.EndsWithKeyword(lineTo, "method") || this.EndsWithKeyword(lineTo, "constructor") || this.EndsWithKeyword(lineTo, "finalizer") || this.EndsWithKeyword(lineTo, "function") || this.EndsWithKeyword(lineTo, "procedure")))
                {
                    autoTriggered = true;
                    getList(ref epFlags);
                    return;
                }
                if (lineTo.Trim().EndsWith(":"))
                {
                    // A colon that is its own parse token directly above the node gets no list.
                    if (lo.Parent.NodeType == NodeKind.Parse && ((ParseNode)(object)lo.Parent).Token.Kind == Tokens.TokenKind.Colon) 
                        return;
                    autoTriggered = true;
                    getList(ref epFlags);
                    return;
                }
                // Multi-word keywords are passed as patterns with \\s, so 'is not', 'array of' and
                // 'set of' match with exactly one whitespace between the words.
                if (this.EndsWithKeyword(lineTo, "new") || this.EndsWithKeyword(lineTo, "inherited") || this.EndsWithKeyword(lineTo, "as") || this.EndsWithKeyword(lineTo, "read") || this.EndsWithKeyword(lineTo, "write") || this.EndsWithKeyword(lineTo, "nilable") || lineTo.Trim().EndsWith("+=") || lineTo.Trim().EndsWith("-=") || this.EndsWithKeyword(lineTo, "is\\snot") || this.EndsWithKeyword(lineTo, "array\\sof") || this.EndsWithKeyword(lineTo, "set\\sof"))
                {
                    autoTriggered = true;
                    getList(ref epFlags);
                    return;
                }
            }
            finally
            {
                if (list != null)
                    list.Sort();
            }
        }

        /// <summary>
        /// Disabling first makes the shared timer one-shot per arming.
        /// </summary>
        public void OnDelayTick(object sender, EventArgs e)
        {
            delayTimer.Enabled = false;
            DispatchTrigger();
        }

        /// <summary>
        /// Schedules a lookup 500 ms later with cleared trigger markers, so it runs the plain
        /// getList path; OnCommit uses it to reopen the list.
        /// </summary>
        public void RestartRequestTimer(uint epFlags)
        {
            setDelayTimerInterval(500);
            triggerFlags = epFlags;
            triggerChar = '\0';
            followsColon = false;
            autoTriggered = false;
            charTriggered = false;
            delayTimer.Enabled = false;
            delayTimer.Enabled = true;
        }

        public void OnHintTick(object sender, EventArgs e)
        {
            // One-shot: the hint is treated as gone 500 ms after ShowHint.
            hintTimer.Enabled = false;
            hintVisible = false;
        }

        public void OnCreditsTick(object sender, EventArgs e)
        {
            // One-shot: shows the credits window once per commit of the Credits item.
            aboutTimer.Enabled = false;
            CreditsForm lCredits = new CreditsForm();
            lCredits.Show();
        }

        /// <summary>
        /// Only with items: marks the status update as in progress, asks the text view to refresh
        /// completion with this set and the trigger flags, and keeps hintVisible true for 500 ms
        /// through hintTimer, created on first use.
        /// </summary>
        public void ShowHint()
        {
            if (HasItems)
            {
                updatingStatus = true;
                ((IVsTextView)BufferUtil2.Cursor.CodeView).UpdateCompletionStatus(this, triggerFlags);
                if (hintTimer == null)
                {
                    hintTimer = new Timer();
                    hintTimer.Interval = 500;
                    hintTimer.Tick += new EventHandler(this.OnHintTick);
                }
                hintVisible = true;
                hintTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Single entry for running a lookup. It clears the pending-parse guard so HandleCharTyped
        /// can request a new parse later, stops the delay timer, clears list and routes on
        /// triggerChar. A ':' directly under a colon parse token returns before ShowHint; every
        /// other path ends in ShowHint, which does nothing when list is null or empty.
        /// </summary>
        public void DispatchTrigger()
        {
            if (CurrentDocument.CompletionParsePending)
                CurrentDocument.CompletionParsePending = false;
            if (delayTimer != null)
                delayTimer.Enabled = false;
            ParseTree.CompilationUnit lScopeFull = CurrentDocument.Unit;
            list = null;
            if (triggerChar == '[' || triggerChar == ',')
            {
                // triggerFlags is passed by reference, so bits set by getList reach ShowHint.
                HandleDelimiter(triggerChar, ref triggerFlags);
            }
            else if (triggerChar == ' ')
            {
                HandleSpaceKey(ref triggerFlags);
            }
            else if (triggerChar == ':')
            {
                TextPosition lOldAll = BufferUtil2.Cursor.Position;
                SyntaxNode lEOld = ((SyntaxNode)lScopeFull).Find(lOldAll, true);
                if (lEOld.Parent.NodeType == NodeKind.Parse && ((ParseNode)(object)lEOld.Parent).Token.Kind == Tokens.TokenKind.Colon)
                    return;
                getList(ref triggerFlags);
            }
            else
            {
                getList(ref triggerFlags);
            }
            ShowHint();
        }

        public void StopTimer()
        {
            if (delayTimer != null)
                delayTimer.Enabled = false;
        }

        #region IVsCompletionSet Members

        /// <summary>
        /// Called by the shell when the user commits with character COP. An empty prefix followed
        /// by a quote, '&amp;', ']', ')', '$', '%' or a digit returns 0 with empty text; letters,
        /// digits and '_' return 1. Otherwise commitString is the prefix when commitIndex is 0, or
        /// is built from the chosen item by resultKind and item kind. Follow-up command objects and
        /// a retrigger may result.
        /// </summary>
        public int OnCommit(string aPrefix, int index, int commitIndex, ushort COP, out string commitString)
        {
            commitString = "";
            char CP = Convert.ToChar(COP);
            if (aPrefix.Length == 0 && (CP == '\'' || CP == '"' || CP == '&' || CP == ']' || CP == ')' || CP == '$' || CP == '%' || Char.IsDigit(CP)))
                return 0;
            if (Char.IsLetterOrDigit(CP) || CP == '_')
                return 1;
            
            bool retrigger = false;
            EditContext listItem = null;
            if (commitIndex == 0)
                commitString = aPrefix;
            else
            {
                listItem = list[index];
                CurrentDocument.Host.RecordSelection(list, listItem);
                // Typing '<' on an item without one scans the following items that still start
                // with the prefix and takes the last whose name contains '<'; e.g. prefix 'list'
                // over 'List', 'List<T>' picks 'List<T>'. The scan stops at the first item not
                // starting with the prefix.
                if (CP == '<' && listItem.Name.IndexOf('<') == -1)
                {
                    int maxToCheck = list.Count - 1;
                    int u = index + 1;
                    if (u <= maxToCheck)
                    {
                        maxToCheck += 1;
                        do
                        {
                            if (!list[u].Name.ToLower().StartsWith(aPrefix))
                                break;
                            if (list[u].Name.IndexOf('<') != -1)
                            {
                                index = u;
                                listItem = list[u];
                            }
                            u += 1;
                        } while (u != maxToCheck);
                    }
                }
                
                retrigger = listItem.Retrigger;
                // Snippet and expansion items insert their commit text; a snippet command is
                // created only when the item has insert text.
                if (listItem.Kind == ჲ.Snippet || listItem.Kind == ჲ.Expansion)
                {
                    if (listItem.InsertText != null)
                        insertSnippetCommand = new InsertSnippetCommand(BufferUtil2, listItem);
                    commitString = listItem.CommitText();
                }
                else
                {
                    ჲ itemClass;
                    global::Configuration.ParseOptions[] data;
                    
                    switch (resultKind)
                    {
                        case ResultKind.Members:
                            if (listItem.Kind == ჲ.CompilerError)
                            {
                                EditorSupport.ShellServices.TraceMessage("CC error: " + commitString);
                                commitString = "";
                            }
                            else if ((object)listItem is ParseTree.MemberHint)
                            {
                                itemClass = listItem.Kind;
                                switch (itemClass)
                                {
                                    case ჲ.Template:
                                        // Override entries: the first entry's declaration becomes
                                        // the commit text, and for templates its implementation,
                                        // prefixed with '|', becomes the snippet's insert text.
                                        data = ((ParseTree.MemberHint)(object)listItem).CreateOverrideEntries();
                                        commitString = data[0].Declaration;
                                        listItem.InsertText = "|" + data[0].Implementation;
                                        insertSnippetCommand = new InsertSnippetCommand(BufferUtil2, listItem);
                                        break;
                                    case ჲ.Method:
                                        data = ((ParseTree.MemberHint)(object)listItem).CreateOverrideEntries();
                                        commitString = data[0].Declaration;
                                        // Entries beyond the first are applied through a batch
                                        // command.
                                        if (data.Length > 1)
                                            batchCommand = new Editing.BatchCommand(BufferUtil2, listItem, data);
                                        break;
                                    case ჲ.Property:
                                        data = ((ParseTree.MemberHint)(object)listItem).CreateOverrideEntries();
                                        commitString = data[0].Declaration;
                                        break;
                                }
                            }
                            else if (listItem.Data != null && listItem.Data is AssemblyReference)
                            {
                                // An assembly-reference item adds the assembly to the project's
                                // references through the project automation object, inserts
                                // nothing and retriggers so the list is rebuilt.
                                IVsHierarchy lHierarchy = ((DocumentHolder)(object)BufferUtil2.Host).Hierarchy;
                                object lExtObject;
                                if (lHierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out lExtObject) >= 0)
                                {
                                    EnvDTE.Project pro = (EnvDTE.Project)lExtObject;
                                    VSLangProj.VSProject vsproject = (VSLangProj.VSProject)pro.Object;
                                    vsproject.References.Add("*" + ((AssemblyReference)(object)listItem.Data).AssemblyName);
                                    commitString = "";
                                    retrigger = true;
                                }
                            }
                            else if (list.FollowsDot)
                            {
                                // After a dot the item name is inserted as is, with a
                                // type-argument follow-up.
                                commitString = listItem.Name;
                                selectTypeArgument = new SelectTypeArgument(BufferUtil2, listItem, commitString);
                            }
                            else
                            {
                                itemClass = listItem.Kind;
                                // Types with insert text and a '(' in their name get namespace
                                // handling: the type is found by its upper-cased full name and its
                                // name relative to its namespace is searched from the cursor's
                                // scope; e.g. full name 'A.B.C' in namespace 'A.B' gives
                                // overloadContext 'C', cutting the namespace length plus one for
                                // the dot.
                                if ((itemClass == ჲ.Class || 
                                    itemClass == ჲ.Delegate || 
                                    itemClass == ჲ.Interface ||
                                    itemClass == ჲ.Record) &&
                                    listItem.InsertText != null && listItem.Name.Contains("("))
                                {
                                    TextPosition tNow = BufferUtil2.Cursor.Position;
                                    CoreModel.TypeReference item = CurrentDocument.Host.FindType(CoreModel.Helpers.ToUpperFast(listItem.FullName));
                                    string fullNameSpace = item.Namespace;
                                    string overloadContext = item.FullName.Substring(fullNameSpace.Length + 1);
                                    CoreModel.TypeReference item1 = item;
                                    
                                    // Generic types are instantiated over their own generic
                                    // parameters before their text is produced.
                                    if (item.GenericParameterCount != 0)
                                    {
                                        List<CoreModel.TypeReference> allParams = new List<CoreModel.TypeReference>();
                                        for (int r = 0; r < item.GenericParameterCount; r++)
                                            allParams.Add((CoreModel.TypeReference)item.GetGenericParameter(r));
                                        item1 = ((CoreModel.OverloadResolver)CurrentDocument.Host).MakeGenericInstance(item, allParams);
                                    }
                                
                                    CodeCompletion.SymbolContext il = CurrentDocument.Host.GetSymbolContext(CurrentDocument, tNow, false, true);
                                    CoreModel.TypeReference lookHere = CurrentDocument.Host.FindType((CoreModel.MethodSymbol)il.Member, il.Scope, il.Document, CoreModel.Helpers.ToUpperFast(overloadContext));
                                    // When the short name resolves, prepending is enabled, or the
                                    // type has no namespace, the text is inserted without touching
                                    // the uses lists.
                                    if (lookHere != null || SettingsStore.AllTypesPrepend || fullNameSpace.Trim() == "")
                                    {
                                        commitString = CurrentDocument.Host.FindOriginalText(il, item1);
                                        selectTypeArgument = new SelectTypeArgument(BufferUtil2, listItem, commitString);
                                    }
                                    else
                                    {
                                        ParseTree.CompilationUnit parser = CurrentDocument.Unit;
                                        // The namespace goes into both uses lists when the setting
                                        // asks for it or the cursor is inside the interface
                                        // section, otherwise only into the implementation uses.
                                        bool assignImp = SettingsStore.AllTypesIntfUses;
                                        if (!assignImp && parser.Namespace.InterfaceSection != null && ((SyntaxNode)parser.Namespace.InterfaceSection).Contains(tNow))
                                            assignImp = true;
                                        if (assignImp)
                                        {
                                            il.Document.InterfaceUses.Add(CoreModel.Helpers.ToUpperFast(fullNameSpace));
                                            il.Document.ImplementationUses.Add(CoreModel.Helpers.ToUpperFast(fullNameSpace));
                                        }
                                        else
                                            il.Document.ImplementationUses.Add(CoreModel.Helpers.ToUpperFast(fullNameSpace));
                                        
                                        commitString = CurrentDocument.Host.FindOriginalText(il, item1);
                                        EditorSupport.AddUsesCommand gg = new EditorSupport.AddUsesCommand(BufferUtil2, parser, listItem, fullNameSpace, assignImp);
                                        selectTypeArgument = new SelectTypeArgument(BufferUtil2, listItem, commitString);
                                    }
                                    // In an attribute a name longer than nine characters ending in
                                    // 'attribute' loses that suffix, e.g. 'ObsoleteAttribute'
                                    // becomes 'Obsolete'; the bare word 'attribute' is kept.
                                    if (inAttribute && commitString.Length > 9 && commitString.ToLower().EndsWith("attribute"))
                                        commitString = commitString.Substring(0, commitString.Length - 9);
                                }
                                else if (listItem.Kind == ჲ.Replacement)
                                {
                                    // Replacement items insert nothing through the commit string;
                                    // the command object carries the edit.
                                    commitString = "";
                                    ReplaceTokensCommand tp = new ReplaceTokensCommand(BufferUtil2, listItem);
                                }
                                else
                                {
                                    bool createArgument = true;
                                    commitString = listItem.CommitText();
                                    if (inAttribute && commitString.Length > 9 && commitString.ToLower().EndsWith("attribute"))
                                        commitString = commitString.Substring(0, commitString.Length - 9);
                                    if (leftAttribute && (listItem.Kind == ჲ.Method || listItem.Kind == ჲ.Event))
                                    {
                                        commitString = commitString + " := ";
                                        retrigger = true;
                                    }
                                    // A name that is also a reserved word is escaped with '&',
                                    // unless it follows a dot or is "constructor" after
                                    // "inherited". In those two places no escaping is needed, and
                                    // no type-argument follow-up is created either. A keyword item is
                                    // the word itself, not a name, and is not escaped.
                                    if (listItem.Kind != ჲ.Namespace && listItem.Kind != ჲ.Keyword && ParseTree.KeywordRegistry.Keywords.ContainsKey(commitString))
                                    {
                                        if ((EndsWithKeyword(lineTo, "inherited") && commitString.ToLower() == "constructor") ||
                                            (lineTo.Length - aPrefix.Length > 0 && lineTo.Substring(0, lineTo.Length - aPrefix.Length).Trim().EndsWith(".")))
                                            createArgument = false;
                                        else if (lineTo == null || !lineTo.EndsWith(".") || lineTo.EndsWith("&"))
                                            commitString = "&" + commitString;
                                    }
                                    if (createArgument)
                                        selectTypeArgument = new SelectTypeArgument(BufferUtil2, listItem, commitString);
                                }
                            }
                            break;
                        case ResultKind.Operators:
                            if (currentSymbol != null)
                            {
                                string aTypename = currentSymbol.TypeName;
                                // The operator's kind chooses the signature; e.g. kind 0 with item
                                // name Add on type Foo gives 'Add(aOperand: Foo) : Foo;'. Any
                                // other kind leaves the commit string empty, as does a missing
                                // container.
                                switch ((int)Tokenizer.Operators[index].Kind)
                                {
                                    case 2:
                                        commitString = String.Format("{0}(aType: System.Type) : {1};", listItem.Name, aTypename);
                                        break;
                                    case 0:
                                        commitString = String.Format("{0}(aOperand: {1}) : {1};", listItem.Name, aTypename);
                                        break;
                                    case 1:
                                        commitString = String.Format("{0}(aOperand1: {1}; aOperand2: Object) : {1};", listItem.Name, aTypename);
                                        break;
                                    case 3:
                                        commitString = String.Format("{0}(aOperand1: {1}; aOperand2: Object) : Boolean;", listItem.Name, aTypename);
                                        break;
                                }
                            }
                            break;
                        // About items schedule their action on a 250 ms one-shot timer instead of
                        // running it inside the commit.
                        case ResultKind.About:
                            if (listItem.Name == "Website" && listItem.Kind == ჲ.None)
                            {
                                aboutTimer = new Timer();
                                aboutTimer.Interval = 250;
                                aboutTimer.Tick += new EventHandler(OnWebsiteTick);
                                aboutTimer.Enabled = false;
                                aboutTimer.Enabled = true;
                            }
                            else if (listItem.Name == "Credits" && listItem.Kind == ჲ.None)
                            {
                                aboutTimer = new Timer();
                                aboutTimer.Interval = 250;
                                aboutTimer.Tick += new EventHandler(this.OnCreditsTick);
                                aboutTimer.Enabled = false;
                                aboutTimer.Enabled = true;
                            }
                            break;
                    }
                }

                // Items ending in ': ', such as the attribute target qualifiers, reopen the list
                // inside attributes, as do items that ask for a retrigger.
                if (retrigger || (inAttribute && listItem != null && listItem.Name.EndsWith(": ")))
                {
                    RestartRequestTimer(triggerFlags);
                }
            }
            
            // Reached on every path past the early character checks, even when the commit string
            // is empty.
            AppendPendingNewline(ref commitString);
            updatingStatus = false;
            return 0;
        }
        
        public int GetInitialExtent(out int pStart, out int length, out int lineHeight)
        {
            pStart = 0;
            length = 0;
            lineHeight = 0;
            // Outputs stay zero if the cursor position can't be read.
            try
            {
                TextPosition p = BufferUtil2.Cursor.Position;
                pStart = p.Line;
                length = p.Column;
                lineHeight = p.Column;
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Returns the shared image list's handle, or zero when it can't be obtained.
        /// </summary>
        public int GetImageList(out IntPtr phImageList)
        {
            phImageList = IntPtr.Zero;
            try
            {
                phImageList = imageList.Handle;
            }
            catch (Exception)
            {
            }
            return 0;
        }

        public uint GetFlags()
        {
            return 220u;
        }

        /// <summary>
        /// An out-of-range index returns empty text and leaves the glyph untouched; a null item
        /// shows a placeholder with glyph -1, and otherwise the glyph is the item kind's numeric
        /// value, an index into the image strip.
        /// </summary>
        public int GetDisplayText(int i, out string desc, int[] piGlyph)
        {
            desc = "";
            try
            {
                if (i >= 0 && i < list.Count)
                {
                    EditContext point = list[i];
                    if (point == null)
                    {
                        desc = "<nil item>";
                        if ((piGlyph != null) && (piGlyph.Length > 0))
                            piGlyph[0] = -1;
                        return 0;
                    }

                    desc = point.Name;
                    if (desc == null)
                        desc = "<nil text>";
                    if ((piGlyph != null) && (piGlyph.Length > 0))
                        piGlyph[0] = (int)point.Kind;
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// A null description becomes '&lt;nil&gt;'; an out-of-range index or a missing list leaves
        /// empty text.
        /// </summary>
        public int GetDescriptionText(int i, out string desc)
        {
            desc = "";
            try
            {
                if ((i >= 0) && (i < list.Count))
                    desc = list[i].Description;
                if (desc == null)
                    desc = "<nil>";
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// Zero when there is no list.
        /// </summary>
        public int GetCount()
        {
            try
            {
                if (list != null)
                    return list.Count;
                return 0;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Chooses the item to highlight for the typed text. When there is no default item, or the
        /// typed text doesn't prefix it, the host's recent selection for that text is preferred,
        /// unless some item's base name equals the typed text. With nothing typed, the default
        /// item, or item 0, is used. Otherwise the items are scanned for a prefix match.
        /// </summary>
        public int GetBestMatch(string bestMatch, int length, out int index, out uint flags)
        {
            flags = 0;
            string test;
            int defaultIndex;
            int max;
            int index1;
            string other;
            int loc;
            if (list.DefaultItem == null || (length != 0 && !list.DefaultItem.Name.StartsWith(bestMatch)))
            {
                test = CurrentDocument.Host.GetRecentSelection(list, bestMatch != null ? bestMatch : "");
                if (test != null)
                {
                    defaultIndex = -1;
                    max = list.Count - 1;
                    index1 = 0;
                    if (index1 <= max)
                    {
                        max += 1;
                        do
                        {
                            other = list[index1].Name;
                            // The base name is the name cut at the first '[', '<', '(' or space,
                            // e.g. 'List<T>' compares as 'List'; an exact base-name match cancels
                            // the recent-selection choice.
                            loc = other.IndexOfAny(new char[] { '[', '<', '(', ' ' });
                            if (loc != -1)
                                other = other.Substring(0, loc);
                            if (String.Compare(bestMatch, other, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                defaultIndex = -1;
                                break;
                            }
                            if (list[index1].Name == test)
                                defaultIndex = index1;
                            index1 += 1;
                        } while (index1 != max);
                    }
                    if (defaultIndex != -1)
                    {
                        // The recent item is marked selected once two characters are typed, or one
                        // after a ':' trigger.
                        if (length > 1 || (triggerChar == ':' && length > 0))
                            flags = 1u;
                        index = defaultIndex;
                        return 0;
                    }
                }
            }
            index = -1;
            flags = 0;
            if (length == 0)
            {
                if (list.DefaultItem == null)
                {
                    index = 0;
                    flags = 0;
                }
                else
                {
                    index = list.IndexOf(list.DefaultItem);
                    flags = 0;
                    // A default item is marked selected unless the list is non-exclusive.
                    if (!list.NonExclusive)
                        flags = 1u;
                }
                return 0;
            }
            if (length > 0)
            {
                string lookFor = bestMatch.ToLower();
                bool match = false;
                bool match0 = true;

                max = list.Count - 1;
                index1 = 0;
                if (index1 <= max)
                {
                    max += 1;
                    do
                    {
                        other = list[index1].Name.ToLower();
                        // With full auto-completion on, an exact name match from a character
                        // trigger takes the index.
                        if (charTriggered && SettingsStore.AutoCcFull && other == lookFor)
                        {
                            index = index1;
                            match0 = true;
                        }
                        else
                        {
                            // The first prefix match is kept; a second one ends the scan, leaving
                            // the first.
                            if (other.StartsWith(lookFor))
                            {
                                if (index == -1)
                                {
                                    index = index1;
                                }
                                else
                                {
                                    match = false;
                                    break;
                                }
                            }
                            // The scan stops at the first name that orders after the typed text,
                            // e.g. typed 'ca' stops at 'da', so matches are only all found when
                            // the list is sorted.
                            loc = lookFor.Length;
                            if (loc <= other.Length && String.Compare(lookFor, other.Substring(0, loc)) < 0){
                                break;
                            }
                        }
                        index1 += 1;
                    } while (index1 != max);
                }
                if (index != -1)
                {
                    flags = 0;
                    // Selection needs more than one typed character and is skipped for
                    // non-exclusive lists or when first-character selection is suppressed.
                    if (!(list.NonExclusive || firstCharSelection) && length > 1)
                        flags = 1u;
                    if (match0 && match)
                        flags |= 2u;
                }
                else
                    return VSConstants.E_FAIL;
            }
            return 0;
        }
        
        public void Dismiss()
        {
            updatingStatus = false;
        }

        /// <summary>
        /// Every use goes through GetDocument, so the document is resolved again on the first
        /// access after ClearState.
        /// </summary>
        private ItemKind CurrentDocument
        {
            get
            {
                return GetDocument();
            }
        }

        /// <summary>
        /// Read and written from outside; AppendPendingNewline consumes it on the next commit.
        /// </summary>
        public bool PendingNewline
        {
            get
            {
                return pendingNewline;
            }
            set
            {
                pendingNewline = value;
            }
        }

        public bool HintVisible
        {
            get
            {
                return hintVisible;
            }
            set
            {
                hintVisible = value;
            }
        }

        public bool UpdatingStatus
        {
            get
            {
                return updatingStatus;
            }
            set
            {
                updatingStatus = value;
            }
        }

        /// <summary>
        /// Gates ShowHint, so an empty or null list never triggers a status update.
        /// </summary>
        public bool HasItems
        {
            get
            {
                return (list != null && list.Count > 0);
            }
        }
        #endregion
    }
}
