// Example for the Visual Studio host stand-in (stubs/VsHost): does the template engine's part for
// the ECO solution wizard, as Visual Studio does for File > New > Project with the ECO solution
// template, and lists what the wizard created. The wizard's dialog needs a display (xvfb-run -a);
// the example plays the user and accepts it with the storage and persistence given.
//   mono VsHost.exe [output folder] [None|Xml|SqlServer|Oracle] [Local|Winform|Console|IisRemoting|WinService]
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
    }
}
