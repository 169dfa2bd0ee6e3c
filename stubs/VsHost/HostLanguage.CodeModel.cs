// Part of the Visual Studio host stand-in (stubs/VsHost), the "language" run: the automation
// model's and the designer's use of 012's code model on the first file given (its file
// information, as the project system holds it): the EnvDTE code model of the file (its namespaces,
// classes and members, and a nested class added through it), the code provider the form designer asks
// for (its parse of the file's class, and a field written back through the unit builder), and
// Add New Item with the language's item wizard (Visual Studio's part: AddFromTemplate).
using System;
using System.CodeDom;
using System.IO;
using System.Linq;
using BranoMex.Prirara.VisualStudio.Utilities;

namespace VsHost
{
    public static partial class LanguageJobs
    {
        /// <summary>Lists the first file's code model, then adds a nested class to its first class through it.</summary>
        public static void CodeModel(LanguageSession session)
        {
            HostLanguageProject project = ProjectOf(session);
            string file = session.Editors[0].Buffer.FileName;
            EnvDTE.ProjectItem item = project.Automation.Items.Items.First(i => i.Path == file).Proxy;
            EnvDTE.FileCodeModel model = project.Files[file].GetFileCodeModel(item);
            EnvDTE.CodeClass first = null;
            foreach (EnvDTE.CodeElement space in model.CodeElements)
            {
                session.Out.WriteLine("{0} {1}", space.Kind, space.FullName);
                foreach (EnvDTE.CodeElement type in ((EnvDTE.CodeNamespace)space).Members)
                {
                    session.Out.WriteLine("    {0} {1}", type.Kind, type.Name);
                    if (type is EnvDTE.CodeClass)
                    {
                        first = first ?? (EnvDTE.CodeClass)type;
                        foreach (EnvDTE.CodeElement member in ((EnvDTE.CodeClass)type).Members)
                            session.Out.WriteLine("        {0} {1}", member.Kind, member.Name);
                    }
                }
            }
            EnvDTE.CodeClass added = first.AddClass("TLine", -1, null, null, EnvDTE.vsCMAccess.vsCMAccessPublic);
            session.Out.WriteLine("added class TLine nested in {0} ({1}); the buffer now reads:", first.Name, added == null ? "not found after the parse" : added.FullName);
            PrintBuffer(session, file);
        }

        /// <summary>
        /// The form designer's code provider for the first file: its parse of the file's class,
        /// then a field written back through the provider's unit builder (ParseTree.IUnitBuilder).
        /// </summary>
        public static void Designer(LanguageSession session)
        {
            HostLanguageProject project = ProjectOf(session);
            string file = session.Editors[0].Buffer.FileName;
            App.Levels.CodeDomProviderWrapper wrapper = (App.Levels.CodeDomProviderWrapper)project.Files[file].GetCodeDomProvider();
            DesignTime.DesignTimeCodeProvider provider = (DesignTime.DesignTimeCodeProvider)wrapper.CodeDomProvider;
            CodeCompileUnit unit = provider.CreateParser().Parse(new StringReader(session.Services.Documents[file].Text));
            foreach (CodeNamespace space in unit.Namespaces)
                foreach (CodeTypeDeclaration type in space.Types)
                    session.Out.WriteLine("designer parse: {0}.{1}: {2}", space.Name, type.Name,
                        string.Join(", ", type.Members.Cast<CodeTypeMember>().Select(m => m.GetType().Name.Replace("CodeMember", "").ToLower() + " " + m.Name)));
            ParseTree.IUnitBuilder builder = provider.Updater;
            builder.Reset();
            builder.AddProperty("button1: System.Windows.Forms.Button;", false, ParseTree.ScopeKind.Private, true);
            builder.Complete(true);
            session.Out.WriteLine("designer wrote button1 through {0}; the buffer now reads:", builder.GetType().Name);
            PrintBuffer(session, file);
        }

        /// <summary>
        /// Add New Item with the language's item wizard: the template named by the item's
        /// "file=" parameter, from the installation's internal items folder, into the project.
        /// A parameter without '=' is not the wizard's and is passed over.
        /// </summary>
        public static void Wizard(LanguageSession session)
        {
            HostLanguageProject project = ProjectOf(session);
            Install();
            string templates = FileUtils.InternalItemsTemplatePath;
            object[] context = { "{0F90E1D1-4999-11D1-B6D1-00A0C90F2744}", project.Automation.Name, project.Automation.Items.Proxy,
                project.Automation.Directory, "Invoice.pas", FileUtils.InstallDir };
            object[] custom = { "file=Class.pas", "reference" };
            EnvDTE.wizardResult result = EnvDTE.wizardResult.wizardResultSuccess;
            new BranoMex.Prirara.VisualStudio.ItemWizard().Execute(session.Dte.Proxy, IntPtr.Zero, ref context, ref custom, ref result);
            session.Out.WriteLine("item wizard, parameters {0}: the project has {1}", string.Join(", ", custom),
                string.Join(", ", project.Automation.Items.Items.Select(i => i.Name)));
            session.Out.WriteLine("Invoice.pas: " + File.ReadAllText(Path.Combine(project.Automation.Directory, "Invoice.pas")).Trim().Replace("\n", " | "));
        }

        /// <summary>
        /// The language's installation as its setup leaves it: the install folder in the registry,
        /// with the internal item templates (here one class unit) under it.
        /// </summary>
        static void Install()
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\BranoMex\Prirara"))
            {
                if (key.GetValue("InstallDir") == null)
                    key.SetValue("InstallDir", Path.Combine(Path.GetTempPath(), "PriraraInstall"));
            }
            string folder = FileUtils.InternalItemsTemplatePath.Replace('\\', '/');
            Directory.CreateDirectory(folder);
            if (!File.Exists(Path.Combine(folder, "Class.pas")))
                File.WriteAllText(Path.Combine(folder, "Class.pas"), "namespace Shop;\n\ninterface\n\ntype\n  TNewClass = public class\n  end;\n\nimplementation\n\nend.\n");
        }

        static void PrintBuffer(LanguageSession session, string file)
        {
            HostTextBuffer buffer = session.Services.Documents[file];
            for (int line = 0; line < buffer.Lines.Count; line++)
                session.Out.WriteLine("{0,3}: {1}", line + 1, buffer.Lines[line].TrimEnd('\r', '\n'));
        }
    }

    public partial class HostItems
    {
        /// <summary>Add New Item from a template: the template copied into the folder under the item's name.</summary>
        public EnvDTE.ProjectItem AddFromTemplate(string FileName, string Name)
        {
            string path = Path.Combine(folder, Name);
            File.Copy(FileName, path, true);
            return AddFromFile(path);
        }
    }
}

namespace VsHost
{
    public static partial class LanguageJobs
    {
        /// <summary>
        /// Run Custom Tool on a resource file of the project (Strings.resx, open in the shell):
        /// RunCustomTool2 with the resource generator and the project's (default) namespace, whose output file it writes.
        /// </summary>
        public static void CustomTool(LanguageSession session)
        {
            HostLanguageProject project = ProjectOf(session);
            string resx = Path.Combine(project.Automation.Directory, "Strings.resx");
            using (System.Resources.ResXResourceWriter writer = new System.Resources.ResXResourceWriter(resx))
                writer.AddResource("Greeting", "Hello");
            session.Services.Documents[resx] = new HostTextBuffer(resx, File.ReadAllText(resx));
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(FileUtils.GetVisualStudioRegistryPath() + @"\Generators\{5133A728-E83E-4C0D-BCB9-AB02B9C172C0}\ResXFileCodeGenerator"))
                key.SetValue("CLSID", HostResXGenerator.Clsid.ToString("B"));
            IPriraraFileInfo info = project.Info.AddFile(resx, true);
            info.SetNodeInterface(new HostLanguageFile(project, resx));
            string output;
            info.RunCustomTool2("ResXFileCodeGenerator", project.DefaultNamespace, project, project.Automation.Items.AddFromFile(resx), 0, out output);
            session.Out.WriteLine("custom tool ResXFileCodeGenerator on Strings.resx wrote {0}:", Path.GetFileName(output));
            foreach (string line in File.ReadAllLines(output))
                session.Out.WriteLine("    " + line);
        }
    }
}
