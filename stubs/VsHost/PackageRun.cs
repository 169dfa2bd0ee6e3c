// Example for the Visual Studio host stand-in (stubs/VsHost): does Visual Studio's part for the
// framework's package (003_EcoIdeVS2005) as when it loads it: sites it, has it fill the toolbox,
// runs its About and ContextAgent commands from the Tools menu, and prints what happened. The
// package's dialogs need a display (xvfb-run -a); the example plays the user and closes each one.
//   mono VsHost.exe package
using System;
using System.Collections.Generic;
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

        public static int Run()
        {
            HostDte host = new HostDte();
            EcoVsPackage package = new EcoVsPackage();
            using (HostUser user = new HostUser(form => DialogResult.OK))
            {
                int hr = host.LoadPackage(package);
                Console.WriteLine("package loaded: {0}", hr == 0 ? "ok" : "failed 0x" + hr.ToString("x8"));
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
                    foreach (ToolboxItem item in category.Value)
                        Console.WriteLine("    " + item.TypeName);
                }
                foreach (KeyValuePair<uint, string> command in Commands)
                    Console.WriteLine("ran {0}: {1}", command.Value, host.RunCommand(package, EcoToolsMenu, command.Key) == 0 ? "ok" : "failed");
                foreach (KeyValuePair<Guid, object> frame in host.Shell.Frames)
                {
                    HostFrame window = StandIn.ModelOf(frame.Value) as HostFrame;
                    if (window != null)
                        Console.WriteLine("window \"{0}\" {1}: {2}", window.Caption, frame.Key, window.Shown ? "shown" : "not shown");
                }
                foreach (string dialog in user.Seen)
                    Console.WriteLine("user answered: " + dialog.Replace("\r", "").Replace("\n", " | "));
            }
            foreach (string entry in host.ActivityLog)
                Console.WriteLine("activity log: " + entry);
            return 0;
        }
    }
}
