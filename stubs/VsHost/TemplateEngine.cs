// Part of the Visual Studio host stand-in (stubs/VsHost): the template engine's side of a wizard
// run (RunStarted with the replacement values and the .vstemplate path, the item callbacks,
// RunFinished; for item templates also writing and adding the items), and the user's side of the
// wizard's dialog: a timer answers the first dialog that opens. Dialogs need a display (on Linux an
// X server such as xvfb).
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.VisualStudio.TemplateWizard;

namespace VsHost
{
    public static class TemplateEngine
    {
        /// <summary>The folder of the shipped templates, beside the wizard assembly.</summary>
        public static string TemplateDir
        {
            get { return Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates"), "VS"); }
        }

        /// <summary>
        /// Runs a multi-project template's wizard. answerDialog gets the first form that opens and
        /// returns the result to close it with.
        /// </summary>
        public static void RunProjectWizard(IWizard wizard, HostDte host, string vstemplate, Dictionary<string, string> replacements, Func<Form, DialogResult> answerDialog)
        {
            host.OfferSolutionServices();
            using (User(answerDialog))
            {
                wizard.RunStarted(host.Proxy, replacements, WizardRunKind.AsMultiProject, new object[] { vstemplate });
                // The engine adds the template's own items only where the wizard lets it.
                wizard.ShouldAddProjectItem(vstemplate);
                wizard.RunFinished();
            }
        }

        /// <summary>
        /// Runs an item template's wizard as Add New Item does: fileName is the name the user gave,
        /// the template's items are written into project's folder with the replacement values filled
        /// in, added, and handed to the wizard one by one. answerDialog gets the first form (or
        /// message box) that opens, as in RunProjectWizard.
        /// </summary>
        public static void RunItemWizard(IWizard wizard, HostProject project, string vstemplate, string fileName, Dictionary<string, string> replacements, Func<Form, DialogResult> answerDialog)
        {
            NameItem(project, fileName, replacements);
            ((HostDte)StandIn.ModelOf(project.get_DTE())).OfferSolutionServices();
            using (User(answerDialog))
            {
                wizard.RunStarted(project.get_DTE(), replacements, WizardRunKind.AsNewItem, new object[] { vstemplate });
                AddItems(wizard, project, vstemplate, replacements);
                wizard.RunFinished();
            }
        }

        /// <summary>The wizard a .vstemplate names in its WizardExtension (assembly and full class name).</summary>
        public static IWizard CreateWizard(string vstemplate)
        {
            XNamespace ns = "http://schemas.microsoft.com/developer/vstemplate/2005";
            XElement extension = XDocument.Load(vstemplate).Root.Element(ns + "WizardExtension");
            return (IWizard)System.Reflection.Assembly.Load(extension.Element(ns + "Assembly").Value.Trim())
                .CreateInstance(extension.Element(ns + "FullClassName").Value.Trim(), false);
        }

        /// <summary>The values the engine gives an item run: the names made from fileName, the project's namespace and fresh ids.</summary>
        public static void NameItem(HostProject project, string fileName, Dictionary<string, string> replacements)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            replacements["$rootname$"] = fileName;
            replacements["$fileinputname$"] = name;
            replacements["$itemname$"] = name;
            replacements["$safeitemname$"] = Safe(name);
            replacements["$safeitemrootname$"] = Safe(name);
            if (!replacements.ContainsKey("$rootnamespace$"))
                replacements["$rootnamespace$"] = Safe(project.Name);
            // The engine's fresh ids for the template's own use.
            for (int i = 1; i <= 10; i++)
                replacements["$guid" + i + "$"] = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The engine's step between RunStarted and RunFinished: each item of the template the wizard
        /// lets in is written with the replacement values, added to project and handed to the wizard.
        /// </summary>
        public static void AddItems(IWizard wizard, HostProject project, string vstemplate, Dictionary<string, string> replacements)
        {
            XNamespace ns = "http://schemas.microsoft.com/developer/vstemplate/2005";
            foreach (XElement element in XDocument.Load(vstemplate).Descendants(ns + "ProjectItem"))
            {
                string source = element.Value.Trim();
                if (!wizard.ShouldAddProjectItem(source))
                    continue;
                string text = File.ReadAllText(Path.Combine(Path.GetDirectoryName(vstemplate), source));
                if ((string)element.Attribute("ReplaceParameters") == "true")
                    text = Replace(text, replacements);
                string target = Path.Combine(project.Directory, Replace((string)element.Attribute("TargetFileName") ?? source, replacements));
                File.WriteAllText(target, text);
                wizard.ProjectItemFinishedGenerating(project.Items.AddFromFile(target));
            }
        }

        /// <summary>The engine's own parameter replacement: every $name$ of the dictionary, as it is.</summary>
        static string Replace(string text, Dictionary<string, string> replacements)
        {
            foreach (KeyValuePair<string, string> pair in replacements)
                if (pair.Key.StartsWith("$") && pair.Key.EndsWith("$"))
                    text = text.Replace(pair.Key, pair.Value);
            return text;
        }

        static string Safe(string name)
        {
            char[] chars = name.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
                if (!char.IsLetterOrDigit(chars[i]) && chars[i] != '_')
                    chars[i] = '_';
            return chars.Length > 0 && char.IsDigit(chars[0]) ? "_" + new string(chars) : new string(chars);
        }

        /// <summary>The user: answers the first form that opens, and acknowledges (OK) the message boxes after it.</summary>
        static HostUser User(Func<Form, DialogResult> answerDialog)
        {
            bool answered = false;
            return new HostUser(form =>
            {
                DialogResult result = answered ? DialogResult.OK : answerDialog(form);
                answered = true;
                return result;
            });
        }
    }
}
