// Example for the Visual Studio host stand-in (stubs/VsHost): does Visual Studio's part for the
// language's editor (012_BranoMex): writes the registry keys the language reads, offers the shell's
// editor services, loads the language (its start, LanguagePackage), opens each .pas file given in
// a code window as the shell does (the buffer in the running-document table, the language's
// colorizer and code window manager, AddAdornments, the view's focus), waits for the parse and
// gives the shell's idle time, then runs the jobs named (the methods of LanguageJobs; all the
// editor's jobs when none is named), each printing what the user would see.
//   mono VsHost.exe language <file.pas> [more.pas ...] [job ...]
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using BranoMex.Prirara.VisualStudio.Language;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.Win32;

namespace VsHost
{
    public static class LanguageRun
    {
        /// <summary>The jobs run when none is named.</summary>
        public static readonly string[] EditorJobs = { "Colours", "Completion", "Tips", "Navigation", "Outlining", "Tasks", "Commands" };

        public static int Run(string[] args, TextWriter output)
        {
            List<string> files = args.Where(a => a.EndsWith(".pas", StringComparison.OrdinalIgnoreCase)).ToList();
            List<string> jobs = args.Except(files).ToList();
            if (files.Count == 0)
            {
                output.WriteLine("usage: VsHost language <file.pas> [more.pas ...] [job ...]");
                return 1;
            }
            string missing = files.FirstOrDefault(f => !File.Exists(f));
            if (missing != null)
            {
                output.WriteLine("no file \"{0}\"", missing);
                return 1;
            }
            if (jobs.Count == 0)
                jobs.AddRange(EditorJobs);
            LanguageSession session = new LanguageSession(output);
            foreach (string file in files)
                session.Open(file);
            try
            {
                foreach (string job in jobs)
                    if (!RunJob(session, job))
                        return 1;
                return 0;
            }
            finally
            {
                session.Services.Shutdown();
            }
        }

        /// <summary>Runs the job of that name (a method of LanguageJobs) on the session; false when there is none.</summary>
        public static bool RunJob(LanguageSession session, string job)
        {
            MethodInfo method = typeof(LanguageJobs).GetMethod(job, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (method == null)
            {
                session.Out.WriteLine("no job \"{0}\"", job);
                return false;
            }
            session.Out.WriteLine("== " + method.Name);
            method.Invoke(null, new object[] { session });
            return true;
        }
    }

    /// <summary>The jobs of the language mode, one public static method each taking the session (LanguageJobs.*.cs).</summary>
    public static partial class LanguageJobs
    {
    }

    /// <summary>The shell with the language loaded and the files it opened.</summary>
    public class LanguageSession
    {
        public readonly TextWriter Out;
        public readonly HostDte Dte = new HostDte();
        public readonly HostEditorServices Services;
        public readonly LanguagePackage Package = new LanguagePackage();
        public readonly List<HostEditor> Editors = new List<HostEditor>();

        public LanguageSession(TextWriter output)
        {
            Out = output;
            WriteRegistry(Dte.get_RegistryRoot());
            Dte.OfferTaskContext();
            Services = new HostEditorServices(Dte);
            Package.Start((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)Dte.Proxy);
        }

        /// <summary>
        /// The keys the setup writes and the language reads: the language's project type with its
        /// related-file rules (none here), and the user's settings root.
        /// </summary>
        static void WriteRegistry(string root)
        {
            Registry.LocalMachine.CreateSubKey(root + @"\Projects\{656346D9-4656-40DA-A068-22D5425D4639}\RelatedFiles").Close();
            Registry.CurrentUser.CreateSubKey(root).Close();
        }

        /// <summary>Opens the file in a code window as the shell does, and waits for its first parse.</summary>
        public HostEditor Open(string file)
        {
            HostEditor editor = new HostEditor(this, Path.GetFullPath(file));
            Editors.Add(editor);
            Wait(editor);
            return editor;
        }

        /// <summary>Waits until the background parses are done, then gives the shell's idle time.</summary>
        public void Wait(HostEditor editor)
        {
            Stopwatch time = Stopwatch.StartNew();
            // (A parse whose notification threw keeps the document marked as updating: only the queue is watched.)
            while (time.ElapsedMilliseconds < 60000 && (!editor.Document.IsInitialized || ParseTree.UpdateQueue.Count > 0))
                System.Threading.Thread.Sleep(20);
            // The shell's idle loop runs again and again while the user waits.
            Services.Idle();
            Services.Idle();
        }
    }

    /// <summary>A file open in a code window: its buffer, view, window, and what the language gave for them.</summary>
    public class HostEditor
    {
        public readonly HostTextBuffer Buffer;
        public readonly HostTextView View;
        public readonly HostCodeWindow Window;
        public readonly IVsColorizer Colorizer;
        public readonly IVsCodeWindowManager Manager;

        public HostEditor(LanguageSession session, string file)
        {
            Buffer = new HostTextBuffer(file, File.ReadAllText(file));
            session.Services.Documents[file] = Buffer;
            View = new HostTextView(Buffer);
            Window = new HostCodeWindow(View, session.Dte);
            session.Services.Views[Buffer.Proxy] = View;
            BranoMex.Prirara.VisualStudio.Language.LanguageService language = session.Package.Service;
            IVsColorizer colorizer;
            language.GetColorizer(Buffer.Proxy, out colorizer);
            Colorizer = colorizer;
            IVsCodeWindowManager manager;
            language.GetCodeWindowManager(Window.Proxy, out manager);
            Manager = manager;
            Manager.AddAdornments();
            View.Focus();
        }

        /// <summary>The user splits the window: the shell makes a second view of the buffer and hands it to the manager (OnNewView).</summary>
        public HostTextView Split()
        {
            Window.Second = new HostTextView(Buffer);
            Manager.OnNewView(Window.Second.Proxy);
            return Window.Second;
        }

        /// <summary>The user puts the caret at the end of the first "begin" line; answers that line's index.</summary>
        public int CaretAfterFirstBegin()
        {
            int line = Buffer.Lines.FindIndex(l => l.Trim() == "begin");
            View.SetCaretPos(line, Buffer.Lines[line].Length);
            return line;
        }

        /// <summary>The user puts the caret on the name of the last method declared before the implementation; answers that line's index (-1: none).</summary>
        public int CaretOnLastMethodDeclaration()
        {
            int end = Buffer.Lines.FindIndex(l => l.Trim() == "implementation");
            int line = Buffer.Lines.FindLastIndex(end < 0 ? Buffer.Lines.Count - 1 : end, l => l.TrimStart().StartsWith("method "));
            View.SetCaretPos(line, line < 0 ? 0 : Buffer.Lines[line].IndexOf("method ") + 8);
            return line;
        }

        /// <summary>The file's code document (the parse the editor reads).</summary>
        public ParseTree.CodeDocument Document
        {
            get { return SyntaxTree.SettingsHolder.Default.Items[Buffer.FileName]; }
        }
    }
}
