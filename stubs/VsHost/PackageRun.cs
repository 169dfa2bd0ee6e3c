// Example for the Visual Studio host stand-in (stubs/VsHost): does Visual Studio's part for the
// framework's package (003_EcoIdeVS2005) as when it loads it: sites it, has it fill the toolbox,
// lists it as an installed product (Help > About), runs its About and ContextAgent commands from the
// Tools menu, opens a solution of two projects (in output folder) and builds it, so the framework's
// IDE service answers for them (a reference not built yet goes to the ECO output pane; Model still
// refers to the ECO 4 core assembly, so the project upgrader runs), and prints
// what happened. The package's dialogs need a display (xvfb-run -a); the example plays the user and
// closes each one.
//   mono VsHost.exe package [output folder]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Drawing.Design;
using System.Windows.Forms;
using Eco.Ide;
using Eco.Ide.VS2005;

namespace VsHost
{
    public static class PackageRun
    {
        /// <summary>The package's Tools menu commands (its command set, About, ContextAgent).</summary>
        static readonly Guid EcoToolsMenu = new Guid("7ecf6efb-6c2e-4186-81af-463180d7b716");
        static readonly Dictionary<uint, string> Commands = new Dictionary<uint, string> { { 256, "About" }, { 260, "ContextAgent" } };

        public static int Run(string outDir)
        {
            HostDte host = new HostDte();
            EcoVsPackage package = new EcoVsPackage();
            // The user upgrades the ECO 4 project (the upgrader's Yes/No box) and answers OK elsewhere.
            using (HostUser user = new HostUser(form => form.Text == "Eco upgrader" ? DialogResult.Yes : DialogResult.OK))
            {
                int hr = host.LoadPackage(package);
                Console.WriteLine("package loaded: {0}", hr == 0 ? "ok" : "failed 0x" + hr.ToString("x8"));
                Console.WriteLine("installed product: " + host.AboutBoxEntry(package));
                foreach (Type service in new[] { typeof(IIdeService), typeof(IFeatureService), typeof(IMessageService) })
                {
                    object registered = EcoIdeIntegration.GetService(service);
                    Console.WriteLine("service {0}: {1}", service.Name, registered == null ? "(none)" : registered.GetType().FullName);
                }
                foreach (KeyValuePair<uint, string> command in Commands)
                    Console.WriteLine("command {0} ({1}): OLECMDF 0x{2:x}", command.Key, command.Value, host.QueryCommand(package, EcoToolsMenu, command.Key));
                foreach (KeyValuePair<string, List<ToolboxItem>> category in host.Toolbox.Categories)
                {
                    Console.WriteLine("toolbox \"{0}\":", category.Key);
                    foreach (IGrouping<string, ToolboxItem> item in category.Value.GroupBy(i => i.TypeName))
                        Console.WriteLine("    {0}{1}", item.Key, item.Count() > 1 ? " (added " + item.Count() + " times)" : "");
                }
                foreach (KeyValuePair<uint, string> command in Commands)
                    Console.WriteLine("ran {0}: {1}", command.Value, host.RunCommand(package, EcoToolsMenu, command.Key) == 0 ? "ok" : "failed");
                foreach (KeyValuePair<Guid, object> frame in host.Shell.Frames)
                {
                    HostFrame window = StandIn.ModelOf(frame.Value) as HostFrame;
                    if (window != null)
                        Console.WriteLine("window \"{0}\" {1}: {2}{3}", window.Caption, frame.Key, window.Shown ? "shown" : "not shown",
                            window.Bitmap == null ? "" : string.Format(", image strip {0}x{1}", window.Bitmap.Width, window.Bitmap.Height));
                }
                OpenSolution(host, outDir);
                foreach (string dialog in user.Seen)
                    Console.WriteLine("user answered: " + dialog.Replace("\r", "").Replace("\n", " | "));
            }
            foreach (string entry in host.ActivityLog)
                Console.WriteLine("activity log: " + entry);
            return 0;
        }

        /// <summary>
        /// Opens a solution of two projects, Model and App, with a file each, and builds it; prints
        /// what the framework's IDE service hears and answers. Model still refers to the ECO 4 core
        /// assembly, so opening runs the package's project upgrader.
        /// </summary>
        static void OpenSolution(HostDte host, string outDir)
        {
            IIdeService ide = (IIdeService)EcoIdeIntegration.GetService(typeof(IIdeService));
            ide.ProjectOpened += (sender, e) => Console.WriteLine("IDE service: solution opened");
            ide.PreCompile += (sender, e) => Console.WriteLine("IDE service: compiling " + (e.ProjectName ?? "the solution"));
            ide.PostCompile += (sender, e) => Console.WriteLine("IDE service: compiled, " + (e.Success ? "succeeded" : "failed"));

            Directory.CreateDirectory(outDir);
            string template = Path.Combine(outDir, "Template.csproj");
            File.WriteAllText(template, "<Project />");
            List<string> files = new List<string>();
            foreach (string name in new[] { "Model", "App" })
            {
                EnvDTE.Project project = host.Solution.Proxy.AddFromTemplate(template, Path.Combine(outDir, name), name, false);
                string file = Path.Combine(outDir, name == "Model" ? "Order.cs" : "Form1.cs");
                File.WriteAllText(file, "");
                project.ProjectItems.AddFromFileCopy(file);
                files.Add(Path.Combine(Path.Combine(outDir, name), Path.GetFileName(file)));
            }
            // App refers to System.Drawing and to Model, whose assembly is not built yet.
            HostProject app = host.Solution.Find("App");
            app.ReferencePaths["System.Drawing"] = typeof(System.Drawing.Point).Assembly.Location;
            app.ReferencePaths["Model"] = Path.Combine(Path.Combine(outDir, "Model"), "bin/Debug/Model.dll");
            VSLangProj.VSProject references = (VSLangProj.VSProject)app.Proxy.Object;
            references.References.Add("System.Drawing");
            references.References.AddProject(host.Solution.Find("Model").Proxy);
            host.Solution.Find("Model").References.Add("Eco.Core");
            host.Events.RaiseOpened();
            foreach (HostProject project in host.Solution.Projects)
                Console.WriteLine("project {0} after opening: target framework 0x{1:x8}, references {2}", project.Name,
                    project.Properties.Values["TargetFramework"], string.Join(", ", project.References));
            host.Events.RaiseBuild("Debug", "Any CPU", Tuple.Create(@"Model\Model.csproj", true), Tuple.Create(@"App\App.csproj", true));

            IIdeProject active = ide.GetActiveProject();
            Console.WriteLine("IDE service: active project " + active.FileName);
            foreach (string file in files)
                Console.WriteLine("    contains {0}: {1}", file, active.ContainsFile(file) ? "yes" : "no");
            foreach (System.Reflection.AssemblyName assembly in active.GetReferredAssemblies())
                Console.WriteLine("    refers to " + assembly.FullName);
            foreach (HostOutputPane pane in host.OutputWindow.Panes)
                Console.WriteLine("output pane \"{0}\": {1}", pane.Name, pane.Text.ToString().Trim());
            foreach (string task in host.ErrorList.Tasks)
                Console.WriteLine("error list: " + task);
        }
    }
}
