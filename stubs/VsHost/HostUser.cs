// Part of the Visual Studio host stand-in (stubs/VsHost): the user in front of the host. A timer on
// the thread that shows the dialogs answers each form (or message box) that opens and keeps its
// caption and text. Dialogs need a display (on Linux an X server such as xvfb).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace VsHost
{
    public sealed class HostUser : IDisposable
    {
        readonly Timer timer = new Timer();

        /// <summary>Caption and text of each dialog answered, in order.</summary>
        public readonly List<string> Seen = new List<string>();

        /// <summary>answer gets each form that opens and returns the result to close it with.</summary>
        public HostUser(Func<Form, DialogResult> answer)
        {
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    Seen.Add(form.Text + ": " + string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text).Where(t => t.Length > 0)));
                    form.DialogResult = answer(form);
                    return;
                }
            };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }
}
