// Part of the Visual Studio host stand-in (stubs/VsHost), the "language" run: 012's project jobs
// as the language's project system (HostLanguageProject) and the shell start them on a project of
// the .pas files given (Project.prproj beside the first; written when missing or lacking one): the project
// information and the compiler the IDE asks, the property and options pages, the item wizard, the
// code model, the designer's code provider, the single-file generator and a page's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BranoMex.Prirara.VisualStudio.Utilities;
using BranoMex.Prirara.Everwood;

namespace VsHost
{
    public static partial class LanguageJobs
    {
        static readonly Dictionary<LanguageSession, HostLanguageProject> projects = new Dictionary<LanguageSession, HostLanguageProject>();

        /// <summary>The session's project of the files it opened, opened by the project system on first use.</summary>
        public static HostLanguageProject ProjectOf(LanguageSession session)
        {
            HostLanguageProject project;
            if (!projects.TryGetValue(session, out project))
            {
                string[] files = session.Editors.Select(e => e.Buffer.FileName).ToArray();
                projects[session] = project = new HostLanguageProject(session.Dte, Path.Combine(Path.GetDirectoryName(files[0]), "Project.prproj"), files);
                // The project's parse of each file runs on the parse queue, which drops the file once the
                // parse is taken into the code model (its unit is set before its types are collected).
                foreach (ParseTree.CodeDocument document in project.Info.Project.Files.Values)
                    for (int wait = 0; wait < 600 && (!document.IsInitialized || ParseTree.UpdateQueue.Contains(document)); wait++)
                        System.Threading.Thread.Sleep(50);
            }
            return project;
        }

        /// <summary>
        /// What the project information holds of the project: each file with the types its parse
        /// declares, and what the compiler the IDE asks for answers (debug launch, build actions).
        /// </summary>
        public static void Project(LanguageSession session)
        {
            HostLanguageProject project = ProjectOf(session);
            TextWriter output = session.Out;
            output.WriteLine("project {0}: {1} files, framework folder \"{2}\"", Path.GetFileName(project.FileName), project.Info.Project.Files.Count, project.Info.GetFrameworkFolder());
            foreach (string file in project.Files.Keys)
            {
                ParseTree.CodeDocument document = project.Info.Project.Files[file];
                output.WriteLine("    {0}: namespace {1}, types {2}", Path.GetFileName(file), document.Namespace, string.Join(", ", document.Items.Select(t => t.FullName)));
            }
            IVSPriraraCompiler compiler = new VSPriraraCompilerFactory().GetCompiler();
            output.WriteLine("compiler {0}: debug launch {1}", compiler.GetType().Name, project.Info.DisableDebugLaunch() ? "disabled" : "enabled");
            IPriraraFileInfo first = project.Files.Values.First();
            first.LoadBuildActions(project.Files.Keys.First());
            output.WriteLine("build actions: " + string.Join(", ", Enumerable.Range(0, first.GetBuildActionCount()).Select(first.GetBuildAction)));
        }

        /// <summary>
        /// The comment tasks the single-file generator feeds from the project's parse: a file of the
        /// project that no code window shows (Notes.pas, written beside the others when missing), so
        /// no outlining handler stops its parse's notifications; the task list's comment tasks after it.
        /// </summary>
        public static void CommentTasks(LanguageSession session)
        {
            HostLanguageProject project = ProjectOf(session);
            string file = Path.Combine(Path.GetDirectoryName(project.FileName), "Notes.pas");
            if (!File.Exists(file))
                File.WriteAllText(file, "namespace Shop;\n\ninterface\n\ntype\n  TNote = public class\n  // TODO: keep the notes\n    fText: String;\n  // HACK: one line\n    method Show;\n  end;\n\nimplementation\n\nmethod TNote.Show;\nbegin\n  // TODO: show the text\n  fText := fText;\nend;\n\nend.\n");
            project.Info.AddFile(file, true);
            // The generator's handler (added first) has run when the parse's CompilationFinished reaches this one.
            var parsed = new System.Threading.ManualResetEvent(false);
            project.Info.Project.Files[file].CompilationFinished += (sender, e) => parsed.Set();
            parsed.WaitOne(30000);
            PrintTasks(session, "comment tasks of Notes.pas");
        }

        public static void PropertyPages(LanguageSession session)
        {
            ShowPropertyPages(session.Out, ProjectOf(session));
        }

        public static void OptionsPages(LanguageSession session)
        {
            ShowOptionsPages(session.Out, session.Package.Service);
        }
    }
}
