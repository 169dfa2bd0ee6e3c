namespace ParseTree
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using BranoMex.Prirara.TokenWrapper;

    /// <summary>
    /// One source file of the code model: its text, the unit parsed from it, the types it
    /// declares and the namespaces it uses. The completion provider (Host) owns it; UpdateQueue
    /// reparses it on its background thread once DueDate has passed.
    /// </summary>
    public partial class CodeDocument
    {
        private readonly CodeCompletion.CodeCompletionProvider host;
        private string filePath;
        private string source;
        private CompilationUnit unit;
        private ConstantKind state;
        private DateTime dueDate;
        private CompilerDirective[] directives;
        private readonly List<TypeReference> items = new List<TypeReference>();
        private readonly List<string> usings = new List<string>();
        private StringCollection interfaceUses = new StringCollection();
        private StringCollection implementationUses = new StringCollection();

        public CodeDocument(CodeCompletion.CodeCompletionProvider host, string filePath)
        {
            this.host = host;
            this.filePath = filePath;
        }

        public CodeCompletion.CodeCompletionProvider Host
        {
            get { return host; }
        }

        /// <summary>
        /// The extension methods the document sees: the provider's project-wide table
        /// (GlobalScope; a document keeps none of its own). Every caller passes true; null
        /// without a provider.
        /// </summary>
        public CodeCompletion.SymbolTable GetSymbolTable(bool useProjectScope)
        {
            return host != null ? host.GlobalScope : null;
        }

        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        /// <summary>The source file's path (as FilePath).</summary>
        public string FileName
        {
            get { return filePath; }
        }

        /// <summary>The namespace the unit names (as Namespace).</summary>
        public string NamespaceName
        {
            get { return Namespace; }
        }

        /// <summary>The namespace the unit names, or "" before the first parse.</summary>
        public string Namespace
        {
            get
            {
                if (unit == null || unit.Namespace == null)
                    return "";
                return unit.Namespace.NameText;
            }
        }

        /// <summary>The unit's namespace as written (Namespace): what a name is qualified with for display.</summary>
        public string SourceText
        {
            get { return Namespace; }
        }

        /// <summary>The namespaces a name is looked up in from outside the implementation: the interface uses.</summary>
        public List<string> SearchList
        {
            get
            {
                List<string> list = new List<string>();
                foreach (string name in interfaceUses)
                    list.Add(name);
                return list;
            }
        }

        /// <summary>The namespaces a name is looked up in inside the implementation: all uses (Usings).</summary>
        public List<string> InternalSearchList
        {
            get { return usings; }
        }

        /// <summary>Whether the document has been parsed once (it has a unit).</summary>
        public bool IsLoaded
        {
            get { return unit != null; }
        }

        /// <summary>Closes the document: a reparse still queued for it is dropped.</summary>
        public void Close()
        {
            UpdateQueue.Remove(this);
        }

        /// <summary>Interface uses first, then implementation uses, in source order.</summary>
        public List<string> Usings
        {
            get { return usings; }
        }

        public StringCollection InterfaceUses
        {
            get { return interfaceUses; }
        }

        public StringCollection ImplementationUses
        {
            get { return implementationUses; }
        }

        /// <summary>The generic parameters in scope while a generic method's header is resolved.</summary>
        public CompilerDirective[] Directives
        {
            get { return directives; }
            set { directives = value; }
        }

        /// <summary>The types this document declares (the completion provider's global entries).</summary>
        public List<TypeReference> Items
        {
            get { return items; }
        }

        public ConstantKind State
        {
            get { return state; }
            set { state = value; }
        }

        public DateTime DueDate
        {
            get { return dueDate; }
            set { dueDate = value; }
        }

        public CompilationUnit Unit
        {
            get { return unit; }
        }

        public CompilationUnit Tree
        {
            get { return unit; }
        }

        /// <summary>
        /// Takes a freshly parsed unit: the unit points back at this document and the uses lists
        /// are read from its interface and implementation sections.
        /// </summary>
        public void SetUnit(CompilationUnit unit)
        {
            this.unit = unit;
            hasChanged = true;
            needsDropdownRefresh = true;
            usings.Clear();
            interfaceUses = new StringCollection();
            implementationUses = new StringCollection();
            if (unit == null)
                return;
            unit.UnitOptions = this;
            NamespaceDeclaration main = unit.Namespace;
            if (main == null)
                return;
            if (main.InterfaceSection != null && main.InterfaceSection.NameList != null)
                interfaceUses = main.InterfaceSection.NameList.Names;
            if (main.ImplementationSection != null && main.ImplementationSection.NameList != null)
                implementationUses = main.ImplementationSection.NameList.Names;
            if (host != null)
                usings.AddRange(host.DefaultUsesList);
            foreach (string name in interfaceUses)
                usings.Add(name);
            foreach (string name in implementationUses)
                usings.Add(name);
            EventHandler<CompilationUnitEventArgs> parsed = Parsed;
            if (parsed != null)
                parsed(this, new CompilationUnitEventArgs(unit));
        }

        /// <summary>
        /// Makes the source types of a freshly parsed unit (CodeCompletion.SourceClass, one per declared type;
        /// a type written in parts in this document gets its parts joined) and lists them as the
        /// document's Items. A top-level one is registered with the host by its full name, unless
        /// another document already holds that name; every one is added to pending, where the host
        /// links the nested ones to their outer type.
        /// </summary>
        public void CollectTypes(CompilationUnit unit, List<TypeReference> pending)
        {
            items.Clear();
            if (unit == null)
                return;
            List<NamedSymbol> declarations = new List<NamedSymbol>();
            CollectDeclarations(unit, declarations);
            foreach (NamedSymbol declaration in declarations)
            {
                CodeCompletion.SourceClass type = new CodeCompletion.SourceClass(this, declaration, host);
                CodeCompletion.SourceClass existing = null;
                foreach (TypeReference item in items)
                    if (string.Equals(item.FullName, type.FullName, StringComparison.OrdinalIgnoreCase))
                        existing = item as CodeCompletion.SourceClass;
                if (existing != null)
                {
                    existing.AddDeclaration(declaration);
                    continue;
                }
                items.Add(type);
                // A type declared in another type's body or nested in one is no global type: the
                // host attaches it to its outer type from the pending list.
                if (host != null && declaration.GetEnclosingSymbol() == null && declaration.NestedInName == null)
                {
                    lock (host.GlobalTypes)
                    {
                        TypeReference known;
                        if (!host.GlobalTypes.TryGetValue(type.UniqueName, out known) || (known is CodeCompletion.SourceClass && ((CodeCompletion.SourceClass)known).Document == this))
                            host.GlobalTypes[type.UniqueName] = type;
                    }
                }
                if (pending != null)
                    pending.Add(type);
            }
        }

        /// <summary>The type declarations below node, in source order (nested ones after their outer one).</summary>
        private static void CollectDeclarations(SyntaxNode node, List<NamedSymbol> declarations)
        {
            foreach (object item in node)
            {
                SyntaxNode child = item as SyntaxNode;
                if (child == null)
                    continue;
                if (child is NamedSymbol)
                    declarations.Add((NamedSymbol)child);
                CollectDeclarations(child, declarations);
            }
        }

        /// <summary>Reads the file's text now and schedules the parse after the delay (milliseconds).</summary>
        public void ReadSource(int delay)
        {
            lock (this)
            {
                source = File.Exists(filePath) ? File.ReadAllText(filePath) : "";
                state = ConstantKind.Dirty;
            }
            UpdateQueue.Enqueue(this, DateTime.Now.AddMilliseconds(delay));
        }

        /// <summary>Schedules a new parse of the text already read (the defines changed).</summary>
        public void ScheduleLoad(int delay)
        {
            if (source == null)
            {
                ReadSource(delay);
                return;
            }
            lock (this)
                state = ConstantKind.Dirty;
            UpdateQueue.Enqueue(this, DateTime.Now.AddMilliseconds(delay));
        }

        /// <summary>
        /// Called by UpdateQueue with State set to Updating: scans and parses the text and hands
        /// the unit to the host, which registers the document's types.
        /// </summary>
        public void Update()
        {
            string text;
            lock (this)
                text = source ?? "";
            TokenItemCollection tokens = new Tokenizer().Tokenize(filePath, text, true, false, true);
            CompilationUnit parsed = new CompilationUnit(new TokenList(tokens));
            host.AddDocument(this, parsed);
            lock (this)
            {
                if (state == ConstantKind.Updating)
                    state = ConstantKind.Value0;
            }
            EventHandler<CompilationUnitEventArgs> finished = CompilationFinished;
            if (finished != null)
                finished(this, new CompilationUnitEventArgs(parsed));
        }

        // The editor's names (012) for the document's state.

        private bool hasChanged;

        /// <summary>Raised when a new parse of the text is set (SetUnit), with the parsed unit.</summary>
        public event EventHandler<CompilationUnitEventArgs> Parsed;

        /// <summary>Raised when a parse has been taken into the code model (the host registered its types), with the unit.</summary>
        public event EventHandler<CompilationUnitEventArgs> CompilationFinished;

        /// <summary>The notice that the document's code model was built (CompilationFinished).</summary>
        public event EventHandler<CompilationUnitEventArgs> Notify
        {
            add { CompilationFinished += value; }
            remove { CompilationFinished -= value; }
        }

        /// <summary>The types the document declares (Items).</summary>
        public List<TypeReference> Types
        {
            get { return items; }
        }

        /// <summary>The last parse of the text (Unit): the document's compile result.</summary>
        public CompilationUnit Root
        {
            get { return unit; }
        }

        /// <summary>The last parse of the text (Unit).</summary>
        public CompilationUnit RootNode
        {
            get { return unit; }
        }

        /// <summary>The source file's path (FilePath); a renamed file's new path is set here.</summary>
        public string Filename
        {
            get { return filePath; }
            set { filePath = value; }
        }

        /// <summary>The source text (Text): setting it schedules a parse of it.</summary>
        public string Source
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>Reads the file's text again and parses it after the delay (ReadSource).</summary>
        public void ReloadSource(int delay)
        {
            ReadSource(delay);
        }

        /// <summary>Reads the file's text again and parses it at once (a file no editor holds open may have changed on disk).</summary>
        public void Refresh()
        {
            ReadSource(0);
        }

        /// <summary>The code model that resolves the document's names (Host).</summary>
        public CodeCompletion.CodeCompletionProvider Resolver
        {
            get { return host; }
        }

        /// <summary>The last parse of the text (Unit).</summary>
        public CompilationUnit LatestCompileResult
        {
            get { return unit; }
        }

        /// <summary>
        /// The parse of the text as it is now (Unit): a text handed over and not parsed yet (Dirty)
        /// is taken off the parse queue and parsed here first, as the code model reads the unit
        /// right after it has edited the text.
        /// </summary>
        public CompilationUnit ParsedUnit
        {
            get
            {
                lock (this)
                {
                    if (state != ConstantKind.Dirty || IsHeld)
                        return unit;
                    state = ConstantKind.Updating;
                }
                UpdateQueue.Remove(this);
                Update();
                return unit;
            }
        }

        /// <summary>Whether the text has been parsed once (IsLoaded).</summary>
        public bool HasCompileResult
        {
            get { return unit != null; }
        }

        /// <summary>Whether the text has been parsed once (IsLoaded).</summary>
        public bool Compiled
        {
            get { return unit != null; }
        }

        /// <summary>Whether the text has been parsed once (IsLoaded).</summary>
        public bool IsInitialized
        {
            get { return unit != null; }
        }

        /// <summary>Whether a parse is running now.</summary>
        public bool IsUpdating
        {
            get { return state == ConstantKind.Updating; }
            // The buffer's batch edit (BufferUtil.BeginUpdate/EndUpdate) holds the state at Updating, which UpdateQueue skips;
            // an edit of the batch handed over as Text makes it Dirty, so the batch also holds the document in the queue
            // (IsHeld): its edits find their places in the tree the batch began with.
            set { lock (this) { state = value ? ConstantKind.Updating : ConstantKind.Value0; IsHeld = value; } }
        }

        /// <summary>Whether a batch edit holds the document: UpdateQueue keeps it queued, unparsed, until the batch ends.</summary>
        public bool IsHeld { get; private set; }

        /// <summary>Whether a parse came in since the reader last cleared the flag (the editor refreshes its lists then).</summary>
        public bool HasChanged
        {
            get { return hasChanged; }
            set { hasChanged = value; }
        }

        /// <summary>
        /// The source text. Setting it (an editor's buffer) replaces what was read from the file
        /// and schedules a parse of it at once.
        /// </summary>
        public string Text
        {
            get { lock (this) return source ?? ""; }
            set
            {
                lock (this)
                {
                    source = value;
                    state = ConstantKind.Dirty;
                }
                UpdateQueue.Enqueue(this, DateTime.Now);
            }
        }
    }
}
