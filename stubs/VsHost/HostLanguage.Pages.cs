// Part of the Visual Studio host stand-in (stubs/VsHost), the "language" run: the shell's part for
// 012's pages. Project > Properties: the project system hands each property page its settings
// object (SetObjects), the shell activates it in its dialog, the user changes a value and the shell
// applies it. Tools > Options: the shell asks the language service for each options page's window
// (GetPropertyPage) or creates a page by its CLSID (the outlining page), and on OK sends the page
// the save notification (WM_NOTIFY). The pages need a display (xvfb-run -a).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BranoMex.Prirara.VisualStudio.PropertyPages;
using BranoMex.Prirara.VisualStudio.Language;
using Microsoft.VisualStudio.OLE.Interop;

namespace VsHost
{
    public static partial class LanguageJobs
    {
        /// <summary>
        /// Opens the project's four property pages: prints the values each shows, changes one
        /// (the user's edit) and applies it, then prints the value the project file holds after.
        /// The general page is also given an icon file that does not exist.
        /// </summary>
        static void ShowPropertyPages(TextWriter output, HostLanguageProject project)
        {
            var edits = new Dictionary<Type, Tuple<string, object, Func<object>>>
            {
                { typeof(ProjectGeneralProperties), Tuple.Create("edAssemblyName", (object)"ShopApp", (Func<object>)(() => Reloaded(project).Options.AssemblyName)) },
                { typeof(ProjectCompatibilityProperties), Tuple.Create("cbAllowGlobals", (object)true, (Func<object>)(() => Reloaded(project).Options.AllowGlobals)) },
                { typeof(ConfigBuildProperties), Tuple.Create("edConditionals", (object)"DEBUG;TRACE", (Func<object>)(() => Reloaded(project).Configuration(0).ConditionalDefines)) },
                { typeof(ConfigDebugProperties), Tuple.Create("edCommandLineArgs", (object)"/verbose", (Func<object>)(() => Reloaded(project).Configuration(0).StartAppParams)) },
            };
            foreach (var edit in edits)
            {
                PropertyPage page = (PropertyPage)Create(output, "property page", edit.Key);
                if (page == null)
                    continue;
                List<string> status = new List<string>();
                page.SetPageSite(StandIn.Of<IPropertyPageSite>(new PageSite(status)));
                page.SetObjects(1, new object[] { project });
                using (Form dialog = new Form { Text = "Project Properties", Width = 700, Height = 500 })
                {
                    dialog.Show();
                    Show(output, page, dialog);
                    output.WriteLine("property page {0}: {1}", edit.Key.Name, Values(page));
                    SetValue(page, edit.Value.Item1, edit.Value.Item2);
                    if (edit.Key == typeof(ProjectGeneralProperties))
                    {
                        SetValue(page, "edAppIcon", "missing.ico");
                        PictureBox preview = (PictureBox)Find(page, "pbAppIcon");
                        output.WriteLine("    icon \"missing.ico\" (no such file): the preview shows the project's default icon, {0}x{1}", preview.Image.Width, preview.Image.Height);
                    }
                    output.WriteLine("    {0} set to {1}: page {2}, site told {3}", edit.Value.Item1, edit.Value.Item2,
                        page.IsPageDirty() == 0 ? "dirty" : "clean", string.Join(", ", status.Distinct()));
                    page.Apply();
                    output.WriteLine("    applied: the project file holds {0}", edit.Value.Item3());
                }
                page.Dispose();
            }
        }

        /// <summary>
        /// Tools > Options: each of the language service's pages (GetPropertyPage) with the settings
        /// it shows; then the outlining page, made by its CLSID, with a setting changed and saved.
        /// </summary>
        static void ShowOptionsPages(TextWriter output, BranoMex.Prirara.VisualStudio.Language.LanguageService language)
        {
            foreach (Type type in new[] { typeof(OptionsProperties), typeof(OptionsSmartBlocks), typeof(OptionsTypeDecl), typeof(OptionsCC), typeof(OptionsProjectPrirara) })
            {
                int handle;
                try
                {
                    language.GetPropertyPage(type.GUID, out handle);
                }
                catch (Exception e) when (MonoStop(output, "options page", type, e))
                {
                    continue;
                }
                Control page = Control.FromHandle(new IntPtr(handle));
                output.WriteLine("options page {0} ({1}): {2}", type.Name, page.GetType().Name, Values(page));
            }
            Guid outlining = new Guid("9495B4CC-59EE-4d0e-9CB0-C43263AF965D");
            Type pageType = typeof(OptionsCC).Assembly.GetTypes().First(t => t.IsDefined(typeof(GuidAttribute), false) && t.GUID == outlining);
            Control created = (Control)Create(output, "options page", pageType);
            if (created != null)
            using (Control page = created)
            {
                output.WriteLine("options page {0}: {1}", pageType.Name, Values(page));
                CheckBox regions = (CheckBox)Find(page, "cbRegions");
                regions.Checked = !regions.Checked;
                try
                {
                    Notify(page, -202);
                    output.WriteLine("    cbRegions set to {0} and saved: the outlining setting Regions is {1}", regions.Checked, BuildNotifier.CollapseSettings.Regions);
                }
                catch (TargetInvocationException e)
                {
                    output.WriteLine("    saving stopped: {0}: {1}", e.InnerException.GetType().Name, e.InnerException.Message);
                }
            }
        }

        /// <summary>Creates a page as the shell does (by its class); null when Mono stops its constructor.</summary>
        static object Create(TextWriter output, string what, Type type)
        {
            try
            {
                return Activator.CreateInstance(type);
            }
            catch (TargetInvocationException e) when (MonoStop(output, what, type, e.InnerException))
            {
                return null;
            }
        }

        /// <summary>
        /// Every page takes the shell's dialog font in its constructor (LanguageService.Setup):
        /// Font.FromLogFont of the shell's UIDLGLOGFONT, which Mono's System.Drawing refuses (it
        /// casts the argument to its own internal LOGFONT). Prints that stop.
        /// </summary>
        static bool MonoStop(TextWriter output, string what, Type type, Exception e)
        {
            if (!(e is InvalidCastException) || !e.StackTrace.Contains("FromLogFont"))
                return false;
            output.WriteLine("{0} {1}: stopped by Mono: Font.FromLogFont takes only Mono's own LOGFONT, not the shell's dialog font (UIDLGLOGFONT)", what, type.Name);
            return true;
        }

        static BranoMex.Prirara.Project.PriraraProject Reloaded(HostLanguageProject project)
        {
            BranoMex.Prirara.Project.PriraraProject file = new BranoMex.Prirara.Project.PriraraProject();
            file.LoadFromFile(project.FileName);
            return file;
        }

        /// <summary>What the shell does to show a page in its dialog: Activate with the dialog as parent, then Show.</summary>
        static void Show(TextWriter output, PropertyPage page, Form dialog)
        {
            try
            {
                page.Activate(dialog.Handle, new[] { new RECT { right = 640, bottom = 440 } }, 0);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                // Mono has no user32 SetParent: the page's window is put into the dialog as SetParent would.
                output.WriteLine("    (Activate: {0}; the page is placed in the dialog directly)", e.Message);
                dialog.Controls.Add(page);
            }
            page.Show(1);
        }

        /// <summary>The shell's WM_NOTIFY to an options page (code: -202 save, -201 save pending, ...).</summary>
        static void Notify(Control page, int code)
        {
            OptionsPageBaseHeader header = new OptionsPageBaseHeader { WindowHandle = page.Handle.ToInt32(), Code = code };
            IntPtr data = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(OptionsPageBaseHeader)));
            try
            {
                Marshal.StructureToPtr(header, data, false);
                Message message = Message.Create(page.Handle, 0x004E, IntPtr.Zero, data);
                typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { message });
            }
            finally
            {
                Marshal.FreeHGlobal(data);
            }
        }

        struct OptionsPageBaseHeader
        {
            public int WindowHandle;
            public int IdFrom;
            public int Code;
        }

        /// <summary>The page's text boxes, check boxes and lists as "name=value", in tab order.</summary>
        static string Values(Control page)
        {
            List<string> values = new List<string>();
            foreach (Control c in All(page))
            {
                if (c is TextBox && c.Name != "")
                    values.Add(c.Name + "=\"" + c.Text + "\"");
                else if (c is CheckBox)
                    values.Add(c.Name + "=" + ((CheckBox)c).Checked);
                else if (c is RadioButton && ((RadioButton)c).Checked)
                    values.Add(c.Name);
                else if (c is ComboBox)
                    values.Add(c.Name + "=" + ((ComboBox)c).Text);
            }
            return string.Join(" ", values);
        }

        static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls.Cast<Control>().OrderBy(c => c.TabIndex))
            {
                yield return c;
                foreach (Control child in All(c))
                    yield return child;
            }
        }

        static Control Find(Control page, string name)
        {
            return All(page).First(c => c.Name == name);
        }

        /// <summary>The user's edit of a control: typing into a text box, ticking a check box.</summary>
        static void SetValue(Control page, string name, object value)
        {
            Control control = Find(page, name);
            if (control is CheckBox)
                ((CheckBox)control).Checked = (bool)value;
            else
                control.Text = (string)value;
        }

        /// <summary>The property frame's site for a page (IPropertyPageSite): records the status changes the page reports.</summary>
        class PageSite
        {
            readonly List<string> status;
            public PageSite(List<string> status) { this.status = status; }
            public void OnStatusChange(uint dwFlags) { status.Add(dwFlags == 1 ? "dirty" : dwFlags == 4 ? "clean" : "status " + dwFlags); }
        }
    }
}
