// Part of the Visual Studio host stand-in (stubs/VsHost), the "language" run: 012's project jobs
// as the language's project system (HostLanguageProject) and the shell start them on a project of
// the .pas files given: the project information and the compiler the IDE asks, the property pages
// and options pages, the item wizard and the contained-language support of a page's code.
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
        /// <summary>
        /// Opens a project of the files (Project.prproj beside the first) and prints what the
        /// project information holds of it: each file with the types its parse declares, and what
        /// the compiler the IDE asks for answers.
        /// </summary>
        public static HostLanguageProject OpenProject(TextWriter output, string[] files)
        {
            string projectFile = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(files[0])), "Project.prproj");
            HostLanguageProject project = new HostLanguageProject(projectFile, files);
            output.WriteLine("project {0}: {1} files, framework folder \"{2}\"", Path.GetFileName(projectFile), project.Info.Project.Files.Count, project.Info.GetFrameworkFolder());
            foreach (KeyValuePair<string, IPriraraFileInfo> file in project.Files)
            {
                b.CodeDocument document = project.Info.Project.Files[file.Key];
                _ = document.Tree;
                output.WriteLine("    {0}: namespace {1}, types {2}", Path.GetFileName(file.Key), document.Namespace,
                    string.Join(", ", document.Items.Select(t => t.FullName)));
            }
            IVSPriraraCompiler compiler = new VSPriraraCompilerFactory().GetCompiler();
            output.WriteLine("compiler {0}: debug launch {1}", compiler.GetType().Name, project.Info.DisableDebugLaunch() ? "disabled" : "enabled");
            IPriraraFileInfo first = project.Files.Values.First();
            first.LoadBuildActions(files[0]);
            output.WriteLine("build actions: " + string.Join(", ", Enumerable.Range(0, first.GetBuildActionCount()).Select(first.GetBuildAction)));
            return project;
        }
    }
}
