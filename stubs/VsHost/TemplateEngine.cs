// Part of the Visual Studio host stand-in (stubs/VsHost): the template engine's side of a wizard
// run (RunStarted with the replacement values and the .vstemplate path, the item callbacks,
// RunFinished), and the user's side of the wizard's dialog: a timer answers the first dialog that
// opens. Dialogs need a display (on Linux an X server such as xvfb).
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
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
        /// returns the result to close it with. Returns the note when the run ended at the step the
        /// stand-in cannot offer (the shell's Solution Explorer, which needs WPF), else null.
        /// </summary>
        public static string RunProjectWizard(IWizard wizard, HostDte host, string vstemplate, Dictionary<string, string> replacements, Func<Form, DialogResult> answerDialog)
        {
            Timer user = new Timer();
            user.Interval = 100;
            user.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    user.Stop();
                    form.DialogResult = answerDialog(form);
                    return;
                }
            };
            user.Start();
            try
            {
                wizard.RunStarted(host.Proxy, replacements, WizardRunKind.AsMultiProject, new object[] { vstemplate });
                // The engine adds the template's own items only where the wizard lets it.
                wizard.ShouldAddProjectItem(vstemplate);
                wizard.RunFinished();
                return null;
            }
            catch (FileNotFoundException e) when (e.FileName != null && e.FileName.StartsWith("PresentationFramework"))
            {
                // The shell's ServiceProvider, which the solution wizard uses last to collapse
                // Solution Explorer, needs WPF; Mono has none. Every project is made by then.
                return "Solution Explorer is not available outside Visual Studio (" + e.FileName + ").";
            }
            finally
            {
                user.Stop();
                user.Dispose();
            }
        }
    }
}
