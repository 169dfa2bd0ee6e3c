// Example for the Visual Studio host stand-in (stubs/VsHost): does the template engine's part for
// the ECO solution wizard, as Visual Studio does for File > New > Project with the ECO solution
// template, and lists what the wizard created. The wizard's dialog needs a display (xvfb-run -a);
// the example plays the user and accepts it with the storage and persistence given.
//   mono VsHost.exe [output folder] [None|Xml|SqlServer|Oracle] [Local|Winform|Console|IisRemoting|WinService]
// With "item", it does Add New Item with an item template into a project of output folder:
//   mono VsHost.exe item <output folder> <EcoModelItem.vstemplate|EcoSpaceItem.vstemplate|...> <file name>
// With "package", it loads the framework's package and runs its commands (see PackageRun):
//   mono VsHost.exe package
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Eco.VsWizards;

namespace VsHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length == 1 && args[0] == "package")
                return PackageRun.Run();
            if (args.Length == 4 && args[0] == "item")
                return AddItem(args[1], args[2], args[3]);
            string outDir = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "EcoSolutionExample");
            Storage storage = args.Length > 1 ? (Storage)Enum.Parse(typeof(Storage), args[1], true) : Storage.Xml;
            Persistence persistence = args.Length > 2 ? (Persistence)Enum.Parse(typeof(Persistence), args[2], true) : Persistence.Local;

            HostDte host = new HostDte();
            Dictionary<string, string> replacements = new Dictionary<string, string>();
            replacements["$destinationdirectory$"] = Path.Combine(Path.Combine(outDir, "Shop"), "Shop");
            replacements["$safeprojectname$"] = "Shop";
            replacements["LanguageExtension"] = "cs";

            string note = TemplateEngine.RunProjectWizard(new EcoSolutionWizard(), host,
                Path.Combine(TemplateEngine.TemplateDir, "EcoSolution.vstemplate"), replacements,
                delegate(Form form)
                {
                    SolutionWizardForm wizardForm = (SolutionWizardForm)form;
                    wizardForm.Storage = storage;
                    wizardForm.Persistence = persistence;
                    return DialogResult.OK;
                });
            if (note != null)
                Console.WriteLine(note);

            foreach (HostProject project in host.Solution.Projects)
            {
                Console.WriteLine("{0}  ({1})", project.Name, project.FullName);
                foreach (string file in project.Files())
                    Console.WriteLine("    " + file);
                Console.WriteLine("    references: " + string.Join(", ", project.References.ToArray()));
            }
            return 0;
        }

        /// <summary>
        /// Add New Item with one of the item templates into a project "Shop" in outDir, accepting
        /// any dialog, then lists the project's files.
        /// </summary>
        static int AddItem(string outDir, string template, string fileName)
        {
            HostDte host = new HostDte();
            Directory.CreateDirectory(outDir);
            HostProject project = new HostProject(host, "Shop", Path.Combine(outDir, "Shop.csproj"));
            host.Solution.Projects.Add(project);
            string vstemplate = Path.Combine(TemplateEngine.TemplateDir, template);
            try
            {
                TemplateEngine.RunItemWizard(TemplateEngine.CreateWizard(vstemplate), project, vstemplate, fileName,
                    new Dictionary<string, string>(), form => DialogResult.OK);
            }
            catch (FileNotFoundException e) when (e.FileName != null && e.FileName.StartsWith("PresentationFramework"))
            {
                // The object-space type lookup asks the shell's DynamicTypeService, which needs WPF.
                Console.WriteLine("The object-space types are looked up through the shell, which is not available outside Visual Studio (" + e.FileName + ").");
                return 1;
            }
            foreach (string file in project.Files())
                Console.WriteLine(file);
            return 0;
        }
    }
}
