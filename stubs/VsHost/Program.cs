// Example for the Visual Studio host stand-in (stubs/VsHost): does the template engine's part for
// the ECO solution wizard, as Visual Studio does for File > New > Project with the ECO solution
// template, and lists what the wizard created. The wizard's dialog needs a display (xvfb-run -a);
// the example plays the user and accepts it with the storage and persistence given.
//   mono VsHost.exe [output folder] [None|Xml|SqlServer|Oracle] [Local|Winform|Console|IisRemoting|WinService]
// With "item", it does Add New Item with an item template into a project of output folder:
//   mono VsHost.exe item <output folder> <EcoModelItem.vstemplate|EcoWinFormItem.vstemplate|...> <file name> [referenced assembly...]
// The item wizards that need the object space look its type up in the assemblies the project
// references; with several, the example picks the first.
// With "package", it loads the framework's package, runs its commands and opens a solution in
// output folder (see PackageRun):
//   mono VsHost.exe package [output folder]
// With "language", it loads the language's editor, opens the .pas files given and runs the jobs
// named (see LanguageRun):
//   mono VsHost.exe language <file.pas> [more.pas ...] [job ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Eco.VsWizards;

namespace VsHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length >= 1 && args[0] == "package")
                return PackageRun.Run(args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "EcoPackageExample"));
            // The editor watches each opened file (SingleFileGenerator); Mono's inotify watcher can hang the
            // process's exit now and then, so the language run has Mono's own polling watcher.
            if (args.Length >= 1 && args[0] == "language")
            {
                Environment.SetEnvironmentVariable("MONO_MANAGED_WATCHER", "1");
                return LanguageRun.Run(args.Skip(1).ToArray(), Console.Out);
            }
            if (args.Length >= 4 && args[0] == "item")
                return AddItem(args[1], args[2], args[3], args.Skip(4));
            string outDir = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "EcoSolutionExample");
            Storage storage = Storage.Xml;
            Persistence persistence = Persistence.Local;
            if (args.Length > 1 && !(Enum.GetNames(typeof(Storage)).Contains(args[1], StringComparer.OrdinalIgnoreCase) && Enum.TryParse(args[1], true, out storage)) || args.Length > 2 && !(Enum.GetNames(typeof(Persistence)).Contains(args[2], StringComparer.OrdinalIgnoreCase) && Enum.TryParse(args[2], true, out persistence)))
            {
                Console.Error.WriteLine("storage is one of {0}; persistence one of {1}", string.Join(", ", Enum.GetNames(typeof(Storage))), string.Join(", ", Enum.GetNames(typeof(Persistence))));
                return 1;
            }

            HostDte host = new HostDte();
            Dictionary<string, string> replacements = new Dictionary<string, string>();
            replacements["$destinationdirectory$"] = Path.Combine(Path.Combine(outDir, "Shop"), "Shop");
            replacements["$safeprojectname$"] = "Shop";
            replacements["LanguageExtension"] = "cs";

            TemplateEngine.RunProjectWizard(new EcoSolutionWizard(), host,
                Path.Combine(TemplateEngine.TemplateDir, "EcoSolution.vstemplate"), replacements,
                delegate(Form form)
                {
                    SolutionWizardForm wizardForm = (SolutionWizardForm)form;
                    wizardForm.Storage = storage;
                    wizardForm.Persistence = persistence;
                    return DialogResult.OK;
                });

            foreach (HostProject project in host.Solution.Projects)
            {
                Console.WriteLine("{0}  ({1})", project.Name, project.FullName);
                foreach (string file in project.Files())
                    Console.WriteLine("    " + file);
                Console.WriteLine("    references: " + string.Join(", ", project.References.ToArray()));
            }
            Console.WriteLine("Solution Explorer: {0} items collapsed", host.SolutionExplorer.Collapsed.Count);
            return 0;
        }

        /// <summary>
        /// Add New Item with one of the item templates into a project "Shop" in outDir that
        /// references the given assemblies, accepting any dialog, then lists the project's files.
        /// </summary>
        static int AddItem(string outDir, string template, string fileName, IEnumerable<string> references)
        {
            HostDte host = new HostDte();
            Directory.CreateDirectory(outDir);
            HostProject project = new HostProject(host, "Shop", Path.Combine(outDir, "Shop.csproj"));
            host.Solution.Projects.Add(project);
            foreach (string reference in references)
            {
                project.References.Add(Path.GetFileNameWithoutExtension(reference));
                project.ReferencePaths[Path.GetFileNameWithoutExtension(reference)] = Path.GetFullPath(reference);
            }
            string vstemplate = Path.Combine(TemplateEngine.TemplateDir, template);
            if (!File.Exists(vstemplate))
            {
                Console.Error.WriteLine("no item template {0}: one of {1}", template, string.Join(", ", Directory.GetFiles(TemplateEngine.TemplateDir, "*Item.vstemplate").Select(Path.GetFileName)));
                return 1;
            }
            Dictionary<string, string> replacements = new Dictionary<string, string>();
            TemplateEngine.RunItemWizard(TemplateEngine.CreateWizard(vstemplate), project, vstemplate, fileName,
                replacements, form => DialogResult.OK);
            if (replacements.ContainsKey("$FullEcoSpaceTypeName$"))
                Console.WriteLine("object space: " + replacements["$FullEcoSpaceTypeName$"]);
            foreach (string file in project.Files())
                Console.WriteLine(file);
            return 0;
        }
    }
}
