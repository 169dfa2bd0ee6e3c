// Part of the Visual Studio host stand-in (stubs/VsHost): the editor's jobs of the language mode
// (see LanguageRun), each done on the file opened last as the user does it, printing what the
// editor shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.TextManager.Interop;

namespace VsHost
{
    public static partial class LanguageJobs
    {
        /// <summary>The colour of each token of each line, as the editor paints it (ColorizeLine).</summary>
        public static void Colours(LanguageSession session)
        {
            HostEditor editor = session.Editors.Last();
            for (int line = 0; line < editor.Buffer.Lines.Count; line++)
            {
                string text = editor.Buffer.Lines[line];
                uint[] attributes = new uint[text.Length + 1];
                IntPtr chars = Marshal.StringToCoTaskMemUni(text);
                try
                {
                    editor.Colorizer.ColorizeLine(line, text.Length, chars, 0, attributes);
                }
                finally
                {
                    Marshal.FreeCoTaskMem(chars);
                }
                List<string> tokens = new List<string>();
                for (int start = 0, end; start < text.Length; start = end)
                {
                    for (end = start + 1; end < text.Length && attributes[end] == attributes[start]; end++) { }
                    if (text.Substring(start, end - start).Trim().Length > 0)
                        tokens.Add(string.Format("{0}:{1}", text.Substring(start, end - start).Trim(), attributes[start]));
                }
                session.Out.WriteLine("{0,3}: {1}", line + 1, string.Join(" ", tokens));
            }
        }

        /// <summary>
        /// Typing "." after the unit's first field (see FirstField), then the member-list command (Ctrl+J):
        /// the list the view shows each time, on a new line after the first "begin".
        /// </summary>
        public static void Completion(LanguageSession session)
        {
            HostEditor editor = session.Editors.Last();
            string field = FirstField(session, editor);
            if (field == null)
                return;
            int line = editor.CaretAfterFirstBegin();
            editor.View.Type("\n  " + field);
            session.Wait(editor);
            editor.View.Type(".");
            session.Wait(editor);
            PrintCompletion(session, editor, "after \"" + editor.Buffer.Lines[line + 1].Trim() + "\"");
            editor.View.Completion = null;
            editor.View.Exec(Microsoft.VisualStudio.VSConstants.VSStd2KCmdID.SHOWMEMBERLIST);
            PrintCompletion(session, editor, "member list");
        }

        static void PrintCompletion(LanguageSession session, HostEditor editor, string what)
        {
            IVsCompletionSet set = editor.View.Completion;
            if (set == null)
            {
                session.Out.WriteLine("{0}: no list shown", what);
                return;
            }
            List<string> entries = new List<string>();
            for (int i = 0; i < set.GetCount(); i++)
            {
                string text;
                set.GetDisplayText(i, out text, new int[1]);
                entries.Add(text);
            }
            session.Out.WriteLine("{0}: {1} entries: {2}", what, entries.Count, string.Join(", ", entries.Take(30)));
        }

        /// <summary>
        /// The method tip after typing a call's "(" (the unit's first method with parameters, on a new line after the first
        /// "begin"): the filter asks at once, on the tree parsed before the "(", so the user asks again (Ctrl+Shift+Space,
        /// PARAMINFO) once the parse is done.
        /// </summary>
        public static void Tips(LanguageSession session)
        {
            HostEditor editor = session.Editors.Last();
            ParseTree.MethodNode method = Nodes(editor.Document.Root).OfType<ParseTree.MethodNode>().FirstOrDefault(m => m.Header != null
                && new[] { ParseTree.MethodKind.Method, ParseTree.MethodKind.Function, ParseTree.MethodKind.Procedure }.Contains(m.Header.Kind)
                && m.Header.Parameters != null && m.Header.Parameters.GetCount() > 0);
            if (method == null)
            {
                session.Out.WriteLine("no method with parameters in the unit");
                return;
            }
            int line = editor.CaretAfterFirstBegin();
            editor.View.Type("\n  " + method.Name);
            session.Wait(editor);
            editor.View.Type("(");
            session.Wait(editor);
            editor.View.Exec(Microsoft.VisualStudio.VSConstants.VSStd2KCmdID.PARAMINFO);
            HostMethodTipWindow window = session.Services.TipWindows.FirstOrDefault(w => editor.View.Tip != null && StandIn.ModelOf(editor.View.Tip) == w);
            if (window == null)
                session.Out.WriteLine("after \"{0}\": no tip shown", editor.Buffer.Lines[line + 1].Trim());
            else
                foreach (string tip in window.Lines())
                    session.Out.WriteLine("after \"{0}\": tip {1}", editor.Buffer.Lines[line + 1].Trim(), tip);
        }

        /// <summary>
        /// The navigation bar: its types and the members of the type selected, following the caret
        /// (put on the last method declared before the implementation), and choosing the first and the last member moves the caret to
        /// it (a method to its implementation).
        /// </summary>
        public static void Navigation(LanguageSession session)
        {
            HostEditor editor = session.Editors.Last();
            PrintBar(session, editor, "opened");
            int line = editor.CaretOnLastMethodDeclaration();
            session.Services.Idle();
            PrintBar(session, editor, "caret on line " + (line + 1));
            List<string> members = editor.Window.Bar == null ? new List<string>() : editor.Window.Bar.Entries(1);
            foreach (int index in new[] { 0, members.Count - 1 }.Where(i => i >= 0 && i < members.Count).Distinct())
            {
                editor.Window.Bar.Choose(1, index);
                session.Out.WriteLine("chose member \"{0}\": caret on line {1}", members[index], editor.View.CaretLine + 1);
            }
        }

        static void PrintBar(LanguageSession session, HostEditor editor, string when)
        {
            HostDropdownBar bar = editor.Window.Bar;
            if (bar == null)
            {
                session.Out.WriteLine("{0}: no navigation bar", when);
                return;
            }
            for (int combo = 0; combo < bar.Selection.Length; combo++)
            {
                List<string> entries = bar.Entries(combo);
                session.Out.WriteLine("{0}: {1} [{2}] selected {3}", when, combo == 0 ? "types" : "members",
                    string.Join(", ", entries), bar.Selection[combo] >= 0 && bar.Selection[combo] < entries.Count ? "\"" + entries[bar.Selection[combo]] + "\"" : "none");
            }
        }

        /// <summary>The hidden (outlining) regions of the parsed unit, then toggling them all (Ctrl+M, Ctrl+L).</summary>
        public static void Outlining(LanguageSession session)
        {
            HostEditor editor = session.Editors.Last();
            PrintRegions(session, editor, "region");
            editor.View.Exec(Microsoft.VisualStudio.VSConstants.VSStd2KCmdID.OUTLN_TOGGLE_ALL);
            PrintRegions(session, editor, "toggled");
        }

        static void PrintRegions(LanguageSession session, HostEditor editor, string what)
        {
            HostHiddenTextSession hidden;
            if (!session.Services.Sessions.TryGetValue(editor.Buffer.Proxy, out hidden))
            {
                session.Out.WriteLine("{0}: no outlining session", what);
                return;
            }
            if (!hidden.Regions.Any(r => r.Valid))
                session.Out.WriteLine("{0}: none", what);
            foreach (HostHiddenRegion region in hidden.Regions.Where(r => r.Valid))
            {
                TextSpan span = region.Region.tsHiddenText;
                session.Out.WriteLine("{0} {1}:{2}-{3}:{4} {5} \"{6}\"", what, span.iStartLine + 1, span.iStartIndex, span.iEndLine + 1, span.iEndIndex,
                    region.Expanded ? "expanded" : "collapsed", region.Region.pszBanner);
            }
        }

        /// <summary>
        /// The task list: the parse's errors and the comment tasks, after an edit that adds a
        /// comment with a TODO and an unfinished statement (on the unit's first field) at the start of the first method.
        /// </summary>
        public static void Tasks(LanguageSession session)
        {
            HostEditor editor = session.Editors.Last();
            PrintTasks(session, "opened");
            string field = FirstField(session, editor);
            if (field == null)
                return;
            editor.CaretAfterFirstBegin();
            editor.View.Type(string.Format("\n  // TODO check the name\n  {0} := {0} +", field));
            session.Wait(editor);
            PrintTasks(session, "edited");
        }

        /// <summary>The first field of the unit's first class, from the opened unit's parse; null (said so) when there is none.</summary>
        static string FirstField(LanguageSession session, HostEditor editor)
        {
            ParseTree.Scope type = Nodes(editor.Document.Root).OfType<ParseTree.Scope>().FirstOrDefault(t => t.NodeType == ParseTree.MessageCode.ClassDeclaration && t.Members != null);
            ParseTree.VariableField field = type == null ? null : type.Members.SelectMany(m => m is ParseTree.FieldListNode ? ((ParseTree.FieldListNode)m).Fields.Cast<ParseTree.SyntaxNode>() : new[] { m })
                .OfType<ParseTree.VariableField>().FirstOrDefault();
            if (field == null)
                session.Out.WriteLine("no field in the unit's first class");
            return field == null ? null : field.GetName(0).GetString(false).Trim();
        }

        /// <summary>The nodes of the parse under node, in the order of the text.</summary>
        static IEnumerable<ParseTree.SyntaxNode> Nodes(ParseTree.SyntaxNode node)
        {
            foreach (ParseTree.SyntaxNode child in node == null ? new List<ParseTree.SyntaxNode>() : node.Children.Where(c => c != null))
            {
                yield return child;
                foreach (ParseTree.SyntaxNode inner in Nodes(child))
                    yield return inner;
            }
        }

        static void PrintTasks(LanguageSession session, string when)
        {
            List<string> tasks = session.Dte.ErrorList.Tasks;
            session.Out.WriteLine("{0}: {1} task(s)", when, tasks.Count);
            foreach (string task in tasks)
                session.Out.WriteLine("    " + task);
        }

        /// <summary>The Prirara command set of the view's filter (format, extract method, rename class).</summary>
        static readonly Guid PriraraCommands = new Guid("571bc518-f103-437c-a111-36b5e862fa24");

        /// <summary>
        /// The smart tags the parse put on the buffer (line markers), then the refactoring commands
        /// of the view's filter: extract method on the first statement of the last method with one (then the
        /// lines from that method on: the call, and the new method below; nothing selected when no method has one),
        /// renaming the class the caret is in (the user answers "TRound" in its dialog),
        /// document formatting, and completing the class after the user declares a method "Check"
        /// below the extracted one (below the last method declared, when extract changed nothing);
        /// each prints the lines it changed.
        /// </summary>
        public static void Commands(LanguageSession session)
        {
            HostEditor editor = session.Editors.Last();
            session.Out.WriteLine("smart tags: {0}", editor.Buffer.Markers.Count == 0 ? "none" : string.Join("; ", editor.Buffer.Markers));
            // The user answers a dialog asking for a name: "TRound" for the class, "Compute" else.
            using (HostUser user = new HostUser(form =>
            {
                foreach (System.Windows.Forms.TextBox box in form.Controls.OfType<System.Windows.Forms.TextBox>())
                    box.Text = form.Text.Contains("Class") ? "TRound" : "Compute";
                return System.Windows.Forms.DialogResult.OK;
            }))
            {
                // The first statement of the last method body that has one (an empty body holds only its end); with none, nothing is selected.
                ParseTree.SyntaxNode statement = Nodes(editor.Document.Root).OfType<ParseTree.MethodDeclaration>().Where(m => m.Body != null && m.Body.LastMember != null).Select(m => m.Body.FirstMember).LastOrDefault();
                int line = statement == null ? 0 : statement.GetStartPoint().Line, last = statement == null ? 0 : statement.GetEndPoint().Line;
                editor.View.SetSelection(line, 0, last, statement == null ? 0 : editor.Buffer.Lines[last].Length);
                bool extracted = Command(session, editor, "extract method", 273) > 0;
                int method = editor.Buffer.Lines.FindLastIndex(line, l => l.StartsWith("method "));
                session.Out.WriteLine(extracted ? "  from the method on: " + string.Join(" | ", editor.Buffer.Lines.Skip(method).TakeWhile(l => l != "end.").Where(l => l.Trim() != "").Select(l => l.Trim())) : "  nothing extracted");
                editor.CaretOnLastMethodDeclaration();
                Command(session, editor, "rename class", 1539);
                Command(session, editor, "format document", 265);
                int declared = extracted ? editor.Buffer.Lines.FindIndex(l => l.Trim() == "method ExtractedMethod;") : editor.CaretOnLastMethodDeclaration();
                editor.View.SetCaretPos(declared, editor.Buffer.Lines[declared].Length);
                editor.View.Type("\nmethod Check;");
                session.Wait(editor);
                Command(session, editor, "complete class", 257);
                foreach (string dialog in user.Seen)
                    session.Out.WriteLine("user answered: " + dialog);
            }
        }

        static int Command(LanguageSession session, HostEditor editor, string name, uint id)
        {
            List<string> before = editor.Buffer.Lines.ToList();
            int hr = editor.View.Exec(PriraraCommands, id, IntPtr.Zero);
            session.Wait(editor);
            List<string> removed = before.Except(editor.Buffer.Lines).ToList(), added = editor.Buffer.Lines.Except(before).ToList();
            session.Out.WriteLine("{0}: 0x{1:x}, {2} line(s) changed", name, hr, Math.Max(removed.Count, added.Count));
            foreach (string text in removed)
                session.Out.WriteLine("  - " + text);
            foreach (string text in added)
                session.Out.WriteLine("  + " + text);
            return Math.Max(removed.Count, added.Count);
        }
    }
}
