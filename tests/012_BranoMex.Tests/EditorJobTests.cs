using System;
using System.IO;
using System.Linq;
using App.Interop;
using BuildNotifier;
using Editing;
using Eco.VsWizards.Tests;
using Microsoft.VisualStudio;
using VsHost;
using Xunit;

namespace BranoMex.Prirara.VisualStudio.Tests
{
    /// <summary>
    /// The language loaded once in the Visual Studio stand-in (its start and the shell's global
    /// services hold for the process, as in Visual Studio): one session for every fixture of the
    /// "Language" collection; each editor test opens its own copy of a sample and closes it after.
    /// </summary>
    public sealed class LanguageHost : IDisposable
    {
        static readonly StringWriter output = new StringWriter();
        static LanguageSession session;
        static int users;

        public StringWriter Output { get { return output; } }
        public LanguageSession Session { get { return session; } }

        public LanguageHost()
        {
            lock (output)
            {
                if (session == null)
                    session = new LanguageSession(output);
                users++;
            }
        }

        /// <summary>Opens a fresh copy of the sample in the editor.</summary>
        public HostEditor Open(string sample)
        {
            string dir = Path.Combine(Path.GetTempPath(), "LanguageTest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, sample);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samples", sample), file);
            return Session.Open(file);
        }

        /// <summary>Opens the sample, runs the job on it, closes it and returns what the job printed.</summary>
        public string Run(string sample, string job)
        {
            HostEditor editor = Open(sample);
            Output.GetStringBuilder().Clear();
            Assert.True(LanguageRun.RunJob(Session, job));
            Session.Editors.Remove(editor);
            return Output.ToString();
        }

        /// <summary>The last fixture of the collection ends the session (the parse queue's thread).</summary>
        public void Dispose()
        {
            lock (output)
                if (--users == 0)
                    Session.Services.Shutdown();
        }
    }

    [CollectionDefinition("Language")]
    public class LanguageCollection : ICollectionFixture<Display>, ICollectionFixture<LanguageHost>, ICollectionFixture<ProjectSession>
    {
    }

    /// <summary>The editor's jobs, each through the language's start in the stand-in, as VsHost's language mode runs them.</summary>
    [Collection("Language")]
    public class EditorJobTests
    {
        readonly LanguageHost host;

        public EditorJobTests(LanguageHost host)
        {
            this.host = host;
        }

        [Fact]
        public void ColoursEachTokenByItsKind()
        {
            string output = host.Run("Shapes.pas", "Colours");
            Assert.Contains("  9: TShape:4 =:7 public:1 class:1", output);
            Assert.Contains(" 36: // TODO: every shape has an area:2", output);
            Assert.Contains(" 47: inherited:1 constructor:1 (:8 'circle':5 );:8", output);

            // Typing on a new line re-reads that line alone: the line below keeps its colours from its first column.
            HostEditor editor = host.Open("Shapes.pas");
            int line = editor.Buffer.Lines.FindIndex(l => l.Trim() == "result := 0;");
            editor.View.SetCaretPos(line, editor.Buffer.Lines[line].Length);
            editor.View.Type("\n  x := 1;");
            host.Session.Wait(editor);
            host.Output.GetStringBuilder().Clear();
            Assert.True(LanguageRun.RunJob(host.Session, "Colours"));
            host.Session.Editors.Remove(editor);
            Assert.Contains(" 39: end:1 ;:8", host.Output.ToString());
        }

        [Fact]
        public void CompletionStopsAtThePublicKeyCheckOfAnUnsignedBuild()
        {
            string output = host.Run("Shapes.pas", "Completion");
            Assert.Contains("after \"fName.\": no list shown", output);
            Assert.Contains("member list: no list shown", output);

            // On a unit of one's own, completion, the tip and the task list's edit type its names (its first class's
            // first field, its first method with parameters), not the sample's.
            HostEditor editor = host.Open("Orders.pas");
            host.Output.GetStringBuilder().Clear();
            foreach (string job in new[] { "Completion", "Tips", "Tasks" })
                Assert.True(LanguageRun.RunJob(host.Session, job));
            host.Session.Editors.Remove(editor);
            Assert.Contains("after \"fTotal.\": no list shown", host.Output.ToString());
            Assert.Contains("after \"Add(\": no tip shown", host.Output.ToString());
            Assert.Contains(editor.Buffer.Lines, l => l.Trim() == "fTotal := fTotal +");

            // A space typed after "new" asks for the list (HandleSpaceKey): the line up to the caret ends with that space.
            Assert.True(new CompletionSet(null).EndsWithKeyword("    x := new ", "new"));

            // Behind the check (getList's list is the provider's at the caret): committing a member after "fName." inserts
            // its name, and a type of a namespace not in uses ("StringBuilder (System.Text)") its name as the settings ask (in full),
            // a generic one with its parameters' names; a keyword on a new line after "interface" is inserted as it is, not escaped.
            editor = host.Open("Shapes.pas");
            int line = editor.Buffer.Lines.FindIndex(l => l.Trim() == "fRadius := aRadius;");
            editor.View.SetCaretPos(line, editor.Buffer.Lines[line].Length);
            foreach (var commit in new[] { new[] { "fName.", "Len", "Length" }, new[] { "fName.", "Sub", "Substring" },
                new[] { "var b := new ", "StringB", "System.Text.StringBuilder", "StringBuilder (System.Text)" },
                new[] { "var d := new ", "Concu", "System.Collections.Concurrent.ConcurrentDictionary<TKey,TValue>", "ConcurrentDictionary`2 (System.Collections.Concurrent)" },
                new[] { "", "con", "const" } })
            {
                if (commit[0] == "")
                    editor.View.SetCaretPos(editor.Buffer.Lines.IndexOf("interface"), "interface".Length);
                editor.View.Type("\n" + commit[0] + ";");
                host.Session.Wait(editor);
                editor.Document.CollectTypes(editor.Document.Unit, editor.Document.Items.GetRange(0, 0));
                editor.Document.Host.ResolvePendingTypes();
                var set = new CompletionSet(new Utilities.BufferUtil(new DocumentHolder(editor.Buffer.Proxy), new TextViewNavigator(editor.View.Proxy)));
                var list = editor.Document.Host.GetCompletions(editor.Document, new ParseTree.SourcePosition(editor.View.CaretLine, editor.View.CaretColumn - 1));
                typeof(CompletionSet).GetField("list", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(set, list);
                string inserted;
                Assert.Equal(0, ((Microsoft.VisualStudio.TextManager.Interop.IVsCompletionSet)set).OnCommit(commit[1], list.IndexOf(list.Find(commit.Last())), 1, '\t', out inserted));
                Assert.Equal(commit[2], inserted);
            }
            host.Session.Editors.Remove(editor);
        }

        /// <summary>A split window's second view gets the language's filter (OnNewView): Return there indents as in the first.</summary>
        [Fact]
        public void SplitViewTypesThroughTheLanguageFilter()
        {
            HostEditor editor = host.Open("Shapes.pas");
            int line = editor.Buffer.Lines.FindIndex(l => l.Trim() == "begin");
            foreach (HostTextView view in new[] { editor.View, editor.Split() })
            {
                view.SetCaretPos(line, editor.Buffer.Lines[line].Length);
                view.Exec(VSConstants.VSStd2KCmdID.RETURN);
            }
            Assert.Equal(editor.Buffer.Lines[line + 1], editor.Buffer.Lines[line + 2]);
            Assert.NotEqual("", editor.Buffer.Lines[line + 1]);
            // Return before a line's ";" puts the caret at the indent, past the ";" left on the new line; typing there fills the gap.
            int field = editor.Buffer.Lines.FindIndex(l => l.Trim() == "fName: String;");
            editor.View.SetCaretPos(field, editor.Buffer.Lines[field].Length - 1);
            editor.View.Type("\nx");
            Assert.Equal(";   x", editor.Buffer.Lines[field + 1]);
        }

        [Fact]
        public void NavigationBarFollowsTheCaretAndMovesIt()
        {
            string output = host.Run("Shapes.pas", "Navigation");
            Assert.Contains("caret on line 24: types [TShape, TCircle] selected \"TCircle\"", output);
            Assert.Contains("caret on line 24: members [fRadius, constructor, Area] selected \"Area\"", output);
            Assert.Contains("chose member \"fRadius\": caret on line 21", output);
            Assert.Contains("chose member \"Area\": caret on line 51", output);
            // Toggle declaration (the Prirara command 259) in a method's body goes to its declaration in the class.
            HostEditor editor = host.Open("Shapes.pas");
            editor.View.SetCaretPos(41, 4);
            editor.View.Exec(new Guid("571bc518-f103-437c-a111-36b5e862fa24"), 259, IntPtr.Zero);
            Assert.Equal(14, editor.View.CaretLine);
            // Behind the banner check (the rest of AddDocument done here): quick info over a field in a body names it.
            editor.Document.CollectTypes(editor.Document.Unit, editor.Document.Items.GetRange(0, 0));
            editor.Document.Host.ResolvePendingTypes();
            var buffer = new Utilities.BufferUtil(new DocumentHolder(editor.Buffer.Proxy), new TextViewNavigator(editor.View.Proxy));
            Assert.Equal("Shapes.TShape.fName : System.String", buffer.getTextAtRowCol(new SyntaxTree.TextPosition(41, 24)));
            host.Session.Editors.Remove(editor);
            // Go to definition on a field and a method in a body goes to its declaration (a unit whose types no other test adds).
            string unit = Path.Combine(Path.GetTempPath(), "LanguageTest" + Guid.NewGuid().ToString("N"), "Stock.pas");
            Directory.CreateDirectory(Path.GetDirectoryName(unit));
            File.WriteAllText(unit, "namespace Stock;\n\ninterface\n\ntype\n  TItem = public class\n  private\n    fCount: Integer;\n  public\n" +
                "    method Take(aCount: Integer);\n  end;\n\nimplementation\n\nmethod TItem.Take(aCount: Integer);\nbegin\n  fCount := fCount - aCount;\n  Take(1);\nend;\n\nend.\n");
            editor = host.Session.Open(unit);
            editor.Document.CollectTypes(editor.Document.Unit, editor.Document.Items.GetRange(0, 0));
            editor.Document.Host.ResolvePendingTypes();
            // Quick info over a call names the method with its parameters.
            var stock = new Utilities.BufferUtil(new DocumentHolder(editor.Buffer.Proxy), new TextViewNavigator(editor.View.Proxy));
            Assert.Equal("Stock.TItem.Take(aCount: System.Int32)", stock.getTextAtRowCol(new SyntaxTree.TextPosition(17, 3)));
            foreach (int line in new[] { 16, 17 })
            {
                editor.View.SetCaretPos(line, 3);
                editor.View.Exec(typeof(VSConstants.VSStd97CmdID).GUID, (uint)VSConstants.VSStd97CmdID.GotoDefn, IntPtr.Zero);
                Assert.Equal(line == 16 ? 7 : 9, editor.View.CaretLine);
            }
            host.Session.Editors.Remove(editor);

            // A unit with no method Area: the caret goes on its last method declared.
            output = host.Run("Customers.pas", "Navigation");
            Assert.Contains("caret on line 9: members [Name] selected \"Name\"", output);
            Assert.Contains("chose member \"Name\": caret on line 14", output);

            // The caret in the first column of a method's implementation selects that method, not the one before it.
            editor = host.Open("Shapes.pas");
            editor.View.SetCaretPos(50, 0);
            host.Session.Services.Idle();
            Assert.Equal("Area", editor.Window.Bar.Entries(1)[editor.Window.Bar.Selection[1]]);
            // Choosing the constructor (declared without a name) goes to its implementation, found by the class's name.
            editor.Window.Bar.Choose(1, 1);
            Assert.Equal(44, editor.View.CaretLine);
            host.Session.Editors.Remove(editor);

            // The caret in the body of a generic class's method (method Box<T>.Put) selects the class and the method.
            unit = Path.Combine(Path.GetDirectoryName(unit), "Store.pas");
            File.WriteAllText(unit, "namespace Store;\n\ninterface\n\ntype\n  Box<T> = public class\n  public\n    Item: T;\n    method Put(aItem: T);\n" +
                "    method Take: T;\n  end;\n\nimplementation\n\nmethod Box<T>.Put(aItem: T);\nbegin\n  Item := aItem;\nend;\n\nmethod Box<T>.Take: T;\nbegin\n  result := Item;\nend;\n\nend.\n");
            editor = host.Session.Open(unit);
            editor.View.SetCaretPos(16, 3);
            host.Session.Services.Idle();
            Assert.Equal("Box", editor.Window.Bar.Entries(0)[editor.Window.Bar.Selection[0]]);
            Assert.Equal("Put", editor.Window.Bar.Entries(1)[editor.Window.Bar.Selection[1]]);
            // Choosing its method Take goes to the implementation (method Box<T>.Take), not to the declaration.
            editor.Window.Bar.Choose(1, editor.Window.Bar.Entries(1).IndexOf("Take"));
            Assert.Equal(19, editor.View.CaretLine);
            host.Session.Editors.Remove(editor);
        }

        /// <summary>
        /// Behind the banner check (which throws on this unsigned build before the session is
        /// asked): the regions the manager builds, added to the buffer's session, and Toggle All
        /// Outlining through the view's filter.
        /// </summary>
        [Fact]
        public void OutliningRegionsToggle()
        {
            HostEditor editor = host.Open("Shapes.pas");
            Microsoft.VisualStudio.TextManager.Interop.IVsHiddenTextSession session;
            host.Session.Services.GetHiddenTextSession(editor.Buffer.Proxy, out session);
            HostHiddenTextSession hidden = (HostHiddenTextSession)StandIn.ModelOf(session);
            Assert.Empty(hidden.Regions);
            var regions = new HiddenRegionBuilder(editor.Document.Root, editor.Buffer.Proxy).HiddenRegions;
            Assert.NotEmpty(regions);
            session.AddHiddenRegions(0, regions.Length, regions, null);
            bool expanded = hidden.Regions[0].Expanded;

            editor.View.Exec(VSConstants.VSStd2KCmdID.OUTLN_TOGGLE_ALL);

            Assert.All(hidden.Regions, r => Assert.NotEqual(expanded, r.Expanded));

            // A method with an empty body (TSavings.Close, line 25) gets its region too.
            HostEditor savings = host.Open("Savings.pas");
            Assert.Contains(new HiddenRegionBuilder(savings.Document.Root, savings.Buffer.Proxy).HiddenRegions, r => r.tsHiddenText.iStartLine == 24);
            host.Session.Editors.Remove(savings);
        }

        /// <summary>
        /// Behind the banner check (the code window manager's parse handler throws first, so the
        /// buffer's task provider never hears the parse, nor the single-file generator the
        /// CompilationFinished after it): after an edit, a task provider made for the buffer lists
        /// the error of the edited text, not of the file on disk, and the language's comment scan
        /// (what the generator does on CompilationFinished) its new TODO comment.
        /// </summary>
        [Fact]
        public void TaskListShowsTheErrorAndTheCommentTaskOfTheEditedBuffer()
        {
            HostEditor editor = host.Open("Shapes.pas");
            editor.CaretAfterFirstBegin();
            editor.View.Type("\n  // TODO check the name\n  fName := ;");
            host.Session.Wait(editor);

            var provider = new BufferTaskProvider(editor.Buffer.Proxy, new LineTokenizer(new DocumentHolder(editor.Buffer.Proxy)), editor.Document);
            var comments = new CommentTaskProvider();
            try
            {
                Assert.Contains(host.Session.Dte.ErrorList.Tasks, t => t.Length > 0);
                Assert.Contains("fName := ;", File.ReadAllText(editor.Buffer.FileName) + editor.Document.Text);
                Assert.DoesNotContain("fName := ;", File.ReadAllText(editor.Buffer.FileName));
                SyntaxTree.CommandRouter.SetParentsForCodeModel(comments, editor.Document.Root, true);
                Assert.Contains("TODO check the name", host.Session.Dte.ErrorList.Tasks);
            }
            finally
            {
                provider.Close();
                comments.Unregister();
            }
        }

        /// <summary>
        /// Behind the banner check (it throws in SetUnit's Parsed event, before 009's AddDocument
        /// registers the unit's types): the rest of AddDocument done here, Ctrl+Shift+Space after
        /// "Describe(" shows Describe's parameters with their types in the tip window.
        /// </summary>
        [Fact]
        public void MethodTipShowsTheParametersOfTheCall()
        {
            HostEditor editor = host.Open("Shapes.pas");
            editor.CaretAfterFirstBegin();
            editor.View.Type("\n  Describe(");
            host.Session.Wait(editor);
            editor.Document.CollectTypes(editor.Document.Unit, editor.Document.Items.GetRange(0, 0));
            editor.Document.Host.ResolvePendingTypes();

            editor.View.Exec(VSConstants.VSStd2KCmdID.PARAMINFO);

            Assert.NotNull(editor.View.Tip);
            var window = (HostMethodTipWindow)StandIn.ModelOf(editor.View.Tip);
            Assert.Contains(window.Lines(), l => l.Contains("Describe(aPrefix: System.String, aCount: System.Int32)"));
            // The "(" or "," just before the caret counts: the first parameter, then the second, is current.
            Assert.Equal(0, window.Data.GetCurrentParameter(window.Data.GetCurMethod()));
            editor.View.Type("'a',");
            host.Session.Wait(editor);
            editor.View.Exec(VSConstants.VSStd2KCmdID.PARAMINFO);
            Assert.Equal(1, window.Data.GetCurrentParameter(window.Data.GetCurMethod()));

            // In a class's method, an inherited method it does not override: once, with the
            // types the compiler's aliases name (Double, Boolean).
            editor = host.Open("Savings.pas");
            int line = editor.Buffer.Lines.FindLastIndex(l => l.Trim() == "begin");
            editor.View.SetCaretPos(line, editor.Buffer.Lines[line].Length);
            editor.View.Type("\n  Withdraw(");
            host.Session.Wait(editor);
            editor.Document.CollectTypes(editor.Document.Unit, editor.Document.Items.GetRange(0, 0));
            editor.Document.Host.ResolvePendingTypes();

            editor.View.Exec(VSConstants.VSStd2KCmdID.PARAMINFO);

            window = (HostMethodTipWindow)StandIn.ModelOf(editor.View.Tip);
            Assert.Contains("Withdraw(aAmount: System.Double) : System.Boolean", Assert.Single(window.Lines(), l => l.Contains("Withdraw(")));
        }

        /// <summary>
        /// Behind the banner check (it throws in SetUnit's Parsed event, before the marker client's
        /// handler): with the rest of AddDocument done, the marker client's refresh puts a smart tag
        /// on the interface a class names among its ancestors (ImplementInterfaceAction), whose command writes the missing members.
        /// </summary>
        [Fact]
        public void SmartTagMarksTheInterfaceAClassImplements()
        {
            EditorSupport.TextMarkerClient client = null;
            EditorSupport.ErrorCallback created = e => client = e.Owner;
            EditorSupport.TextMarkerClient.InstanceCreated += created;
            HostEditor editor = host.Open("Shapes.pas");
            EditorSupport.TextMarkerClient.InstanceCreated -= created;
            int line = editor.Buffer.Lines.FindIndex(l => l.Contains("class(TShape)"));
            editor.View.SetCaretPos(line, editor.Buffer.Lines[line].Length - 1);
            editor.View.Type(", IShape");
            editor.View.SetCaretPos(line, 0);
            editor.View.Type("  IShape = public interface end;\n");
            host.Session.Wait(editor);
            editor.Document.CollectTypes(editor.Document.Unit, editor.Document.Items.GetRange(0, 0));
            editor.Document.Host.ResolvePendingTypes();

            client.RefreshMarkers(null);

            Assert.Contains(string.Format("marker 23 at {0}:{1}-", line + 1, editor.Buffer.Lines[line + 1].IndexOf("IShape")), string.Join("; ", editor.Buffer.Markers));

            // The tag's command on a class with no named base writes the interface's members into its declaration and implementation.
            string unit = Path.Combine(Path.GetTempPath(), "LanguageTest" + Guid.NewGuid().ToString("N"), "Garden.pas");
            Directory.CreateDirectory(Path.GetDirectoryName(unit));
            File.WriteAllText(unit, "namespace Garden;\n\ninterface\n\ntype\n  IPlant = public interface\n    method Water;\n    property Height: Integer read;\n  end;\n\n" +
                "  TPlant = public class(IPlant)\n  end;\n\nimplementation\n\nend.\n");
            EditorSupport.TextMarkerClient.InstanceCreated += created;
            editor = host.Session.Open(unit);
            EditorSupport.TextMarkerClient.InstanceCreated -= created;
            host.Session.Wait(editor);
            editor.Document.CollectTypes(editor.Document.Unit, editor.Document.Items.GetRange(0, 0));
            editor.Document.Host.ResolvePendingTypes();
            client.RefreshMarkers(null);
            Guid group = new Guid("{0B914F39-F7F0-4679-8095-8004FA470A7B}");
            client.Markers.Single().Exec(ref group, 0x3000, 0, IntPtr.Zero, IntPtr.Zero);
            host.Session.Editors.Remove(editor);
            // The class has no section: a public one is written before its end, and a protected one for the property's field.
            int plant = editor.Buffer.Lines.IndexOf("  TPlant = public class(IPlant)");
            Assert.Equal("public|method Water;|property Height: System.Int32 read fHeight;|protected|fHeight: System.Int32;|end;",
                string.Join("|", editor.Buffer.Lines.Skip(plant + 1).Take(6).Select(l => l.Trim())));
            Assert.Contains("method TPlant.Water;", editor.Buffer.Lines);

            // A field the interface lists (as typed: an interface holds none) that the class has is passed over, and the rest is written.
            unit = Path.Combine(Path.GetDirectoryName(unit), "Tree.pas");
            File.WriteAllText(unit, "namespace Garden;\n\ninterface\n\ntype\n  ITree = public interface\n    method Grow;\n    Age: Integer;\n  end;\n\n" +
                "  TTree = public class(ITree)\n    Age: Integer;\n  end;\n\nimplementation\n\nend.\n");
            EditorSupport.TextMarkerClient.InstanceCreated += created;
            editor = host.Session.Open(unit);
            EditorSupport.TextMarkerClient.InstanceCreated -= created;
            host.Session.Wait(editor);
            editor.Document.CollectTypes(editor.Document.Unit, editor.Document.Items.GetRange(0, 0));
            editor.Document.Host.ResolvePendingTypes();
            client.RefreshMarkers(null);
            client.Markers.Single().Exec(ref group, 0x3000, 0, IntPtr.Zero, IntPtr.Zero);
            host.Session.Editors.Remove(editor);
            Assert.Contains("method TTree.Grow;", editor.Buffer.Lines);
        }

        [Fact]
        public void ExtractMethodRenameClassAndFormatDocumentRewriteTheBuffer()
        {
            string output = host.Run("Shapes.pas", "Commands");
            Assert.Contains("extract method: 0x0, 3 line(s) changed", output);
            Assert.Contains("  +     method ExtractedMethod;", output);
            Assert.Contains("method on: method TCircle.Area: Double; | begin | ExtractedMethod; | end; | method TCircle.ExtractedMethod; | begin | result := 3.14159 * fRadius * fRadius; | end;", output);
            Assert.Contains("rename class: 0x0, 4 line(s) changed", output);
            Assert.Contains("  + method TRound.Area: Double;", output);
            Assert.Contains("  + constructor TRound(aRadius: Double);", output);
            Assert.Contains("format document: 0x0, 13 line(s) changed", output);
            // Format document reads each line's tokens: the words of a comment or a string count for nothing,
            // a class declared forward, a class with no body and a class reference open no level, and an interface
            // type opens one as a class does.
            string unit = Path.Combine(Path.GetTempPath(), "LanguageTest" + Guid.NewGuid().ToString("N"), "Nodes.pas");
            Directory.CreateDirectory(Path.GetDirectoryName(unit));
            File.WriteAllText(unit, "namespace Nodes;\n\ninterface\n\ntype\n  TNode = class;\n\n  EFineError = public class(Exception);\n\n  TShelfItemClass = class of TShelfItem;\n\n" +
                "  IVisitor = public interface\n    method Visit(aNode: TNode);\n  end;\n\n" +
                "  TNode = public class\n  private\n    fNext: TNode;\n  public\n    method Last: TNode;\n  end;\n\nimplementation\n\n" +
                "method TNode.Last: TNode;\nbegin\n  // we stop at the end of the list\n  result := self;\n  while result.fNext <> nil do begin\n    result := result.fNext;\n  end;\n" +
                "  Console.WriteLine('begin with a case');\nend;\n\nend.\n");
            HostEditor nodes = host.Session.Open(unit);
            new Utilities.BufferUtil(new DocumentHolder(nodes.Buffer.Proxy), new TextViewNavigator(nodes.View.Proxy)).formatDocument();
            Assert.Equal("namespace Nodes;||interface||type|TNode = class;||EFineError = public class(Exception);||TShelfItemClass = class of TShelfItem;||" +
                "IVisitor = public interface|  method Visit(aNode: TNode);|end;||" +
                "TNode = public class|  private|  fNext: TNode;|  public|  method Last: TNode;|end;||implementation||" +
                "method TNode.Last: TNode;|begin|  // we stop at the end of the list|  result := self;|  while result.fNext <> nil do begin|    result := result.fNext;|  end;|" +
                "  Console.WriteLine('begin with a case');|end;||end.|", string.Join("|", nodes.Buffer.Lines));
            host.Session.Editors.Remove(nodes);
            // On the class declared forward too, extract method finds the class's full declaration (the forward one has no members),
            // and rename class renames the class part of each method implementation once.
            string copy = Path.Combine(Path.GetTempPath(), "LanguageTest" + Guid.NewGuid().ToString("N"), "Nodes.pas");
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(unit, copy);
            nodes = host.Session.Open(copy);
            host.Output.GetStringBuilder().Clear();
            Assert.True(LanguageRun.RunJob(host.Session, "Commands"));
            Assert.Contains("extract method: 0x0, 3 line(s) changed", host.Output.ToString());
            Assert.Contains("  + method TRound.Last: TNode;\n  + method TRound.ExtractedMethod;\nformat document:", host.Output.ToString());
            Assert.Contains("complete class: 0x0, 1 line(s) changed\n  + method TRound.Check;\n", host.Output.ToString());
            // With the caret on the forward line, complete class completes the class's full declaration.
            int check = nodes.Buffer.Lines.FindIndex(l => l.Trim() == "method Check;");
            nodes.View.SetCaretPos(check, nodes.Buffer.Lines[check].Length);
            nodes.View.Type("\nmethod Archive;");
            host.Session.Wait(nodes);
            nodes.View.SetCaretPos(nodes.Buffer.Lines.IndexOf("TRound = class;"), 2);
            new Utilities.BufferUtil(new DocumentHolder(nodes.Buffer.Proxy), new TextViewNavigator(nodes.View.Proxy)).CompleteClass();
            Assert.Contains("method TRound.Archive;", nodes.Buffer.Lines);
            host.Session.Editors.Remove(nodes);
            // On a generic class, complete class knows the implementations qualified with its parameters (Box<T>.Put)
            // and writes the missing one so qualified.
            string box = Path.Combine(Path.GetDirectoryName(copy), "Box.pas");
            File.WriteAllText(box, "namespace Store;\n\ninterface\n\ntype\n  Box<T> = public class\n  public\n    method Put(aItem: T);\n    method Peek: T;\n    constructor(aItem: T);\n  end;\n\n" +
                "implementation\n\nmethod Box<T>.Put(aItem: T);\nbegin\n  aItem := aItem;\nend;\n\nconstructor Box<T>(aItem: T);\nbegin\nend;\n\nend.\n");
            nodes = host.Session.Open(box);
            nodes.View.SetCaretPos(7, 6);
            new Utilities.BufferUtil(new DocumentHolder(nodes.Buffer.Proxy), new TextViewNavigator(nodes.View.Proxy)).CompleteClass();
            Assert.Equal(new[] { "method Box<T>.Put(aItem: T);", "method Box<T>.Peek: T;" }, nodes.Buffer.Lines.Where(l => l.StartsWith("method ")));
            // Extract method there qualifies the new method's implementation so too.
            host.Session.Wait(nodes);
            nodes.View.SetSelection(16, 0, 16, nodes.Buffer.Lines[16].Length);
            nodes.View.Exec(new Guid("571bc518-f103-437c-a111-36b5e862fa24"), 273, IntPtr.Zero);
            Assert.Contains("method Box<T>.ExtractedMethod;", nodes.Buffer.Lines);
            // Rename class renames the generic class's implementations (Box<T>.Put) too; its constructor keeps its generic parameters (Crate<T>).
            host.Session.Wait(nodes);
            new Utilities.BufferUtil(new DocumentHolder(nodes.Buffer.Proxy), new TextViewNavigator(nodes.View.Proxy)).RenameClass("Box", "Crate");
            Assert.Equal(new[] { "  Crate<T> = public class", "method Crate<T>.Put(aItem: T);", "constructor Crate<T>(aItem: T);", "method Crate<T>.Peek: T;", "method Crate<T>.ExtractedMethod;" },
                nodes.Buffer.Lines.Where(l => l.Contains("Box") || l.Contains("Crate")));
            host.Session.Editors.Remove(nodes);
            // Extract method in a method of a class declared without a body finds no section to add to and changes nothing;
            // the batch it began does not hold the document, so its later edits are parsed.
            string loose = Path.Combine(Path.GetDirectoryName(copy), "Loose.pas");
            File.WriteAllText(loose, "namespace Loose;\n\ninterface\n\ntype\n  ELooseError = public class(Exception);\n\nimplementation\n\n" +
                "method ELooseError.Describe: String;\nbegin\n  result := 'loose';\nend;\n\nend.\n");
            nodes = host.Session.Open(loose);
            nodes.View.SetSelection(11, 0, 11, nodes.Buffer.Lines[11].Length);
            nodes.View.Exec(new Guid("571bc518-f103-437c-a111-36b5e862fa24"), 273, IntPtr.Zero);
            Assert.False(nodes.Document.IsHeld);
            host.Session.Editors.Remove(nodes);
            // Clean up uses keeps a namespace whose type only a declaration names (fText: StringBuilder), and a generic type's
            // (fNotes: List<TNote>, List`1), and drops the one no name resolves into.
            string note = Path.Combine(Path.GetDirectoryName(copy), "Note.pas");
            File.WriteAllText(note, "namespace Note;\n\ninterface\n\nuses\n  System.Text,\n  System.IO,\n  System.Collections.Generic;\n\ntype\n  TNote = public class\n  private\n    fText: StringBuilder;\n    fNotes: List<TNote>;\n  end;\n\nimplementation\n\nend.\n");
            nodes = host.Session.Open(note);
            nodes.View.Exec(new Guid("571bc518-f103-437c-a111-36b5e862fa24"), 266, IntPtr.Zero);
            Assert.Equal("uses System.Text, System.Collections.Generic;", nodes.Buffer.Lines[4]);
            host.Session.Editors.Remove(nodes);
            // Synchronize signatures on a declaration whose parameters changed gives them to its implementation.
            nodes = host.Open("Shapes.pas");
            int describe = nodes.Buffer.Lines.FindIndex(l => l.Contains("method Describe("));
            nodes.View.SetCaretPos(describe, nodes.Buffer.Lines[describe].IndexOf(")"));
            nodes.View.Type("; aWidth: Integer");
            host.Session.Wait(nodes);
            nodes.View.SetCaretPos(describe, 8);
            nodes.View.Exec(new Guid("571bc518-f103-437c-a111-36b5e862fa24"), 258, IntPtr.Zero);
            Assert.Contains("method TShape.Describe(aPrefix: String; aCount: Integer; aWidth: Integer): String;", nodes.Buffer.Lines);
            host.Session.Editors.Remove(nodes);
            // Shapes.pas parses ("inherited constructor(...)"), so complete class runs on it.
            Assert.Contains("complete class: 0x0, 1 line(s) changed\n  + method TRound.Check;\n", output);

            // A class with no private section gets one before its end, for the new method.
            output = host.Run("Customers.pas", "Commands");
            Assert.Contains("extract method: 0x0, 4 line(s) changed\n  +   private\n", output);
            Assert.Contains("method on: method TCustomer.Name: String; | begin | ExtractedMethod; | end; | method TCustomer.ExtractedMethod; | begin | result := 'Ann'; | end;", output);
            Assert.Contains("  + method TRound.Name: String;", output);
            // Complete class implements the new Check alone; the methods with both parts are not declared again.
            Assert.Contains("complete class: 0x0, 1 line(s) changed\n  + method TRound.Check;\n", output);

            // Declare method from a call (BufferUtil.AddMethod): the undeclared call in a statement is declared in the class,
            // its parameters typed as its arguments (a field, a parameter). The field's class is found behind the banner
            // check (it stops AddDocument in SetUnit's Parsed event, before the unit's types are collected).
            HostEditor editor = host.Open("Shapes.pas");
            int line = editor.CaretAfterFirstBegin() + 1;
            editor.View.Type("\n  Grow(fName, aName);");
            host.Session.Wait(editor);
            editor.Document.CollectTypes(editor.Document.Unit, editor.Document.Items.GetRange(0, 0));
            editor.Document.Host.ResolvePendingTypes();
            editor.View.SetCaretPos(line, editor.Buffer.Lines[line].IndexOf("Grow") + 1);
            new Utilities.BufferUtil(new DocumentHolder(editor.Buffer.Proxy), new TextViewNavigator(editor.View.Proxy)).AddMethod();
            Assert.Equal("    method Grow(fName: System.String; aName: System.String);", editor.Buffer.Lines[editor.Buffer.Lines.FindIndex(l => l.Contains("fName: String;")) + 1]);
        }

        /// <summary>A unit with a syntax error: its error reaches the task list, and the editor still colours it; a missing file is named.</summary>
        [Fact]
        public void SyntaxErrorIsListedAndTheEditorKeepsWorking()
        {
            HostEditor editor = host.Open("Broken.pas");
            var provider = new BufferTaskProvider(editor.Buffer.Proxy, new LineTokenizer(new DocumentHolder(editor.Buffer.Proxy)), editor.Document);
            try
            {
                Assert.NotEmpty(host.Session.Dte.ErrorList.Tasks);
            }
            finally
            {
                provider.Close();
            }
            host.Output.GetStringBuilder().Clear();
            LanguageRun.RunJob(host.Session, "Colours");
            Assert.Contains(" 15: result:1 :=:7 ;:8", host.Output.ToString());

            // A file that does not exist is named, and nothing opens.
            StringWriter missing = new StringWriter();
            Assert.Equal(1, LanguageRun.Run(new[] { "Missing.pas", "Colours" }, missing));
            Assert.Equal("no file \"Missing.pas\"", missing.ToString().Trim());
            // No file at all: the usage, and nothing opens.
            StringWriter none = new StringWriter();
            Assert.Equal(1, LanguageRun.Run(new[] { "Colours" }, none));
            Assert.StartsWith("usage: ", none.ToString());
        }
    }
}
