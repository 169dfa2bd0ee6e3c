using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Eco.VsWizards.Tests
{
    /// <summary>
    /// The wizards' dialogs need a display. Without DISPLAY (as in CI) an Xvfb server is started
    /// for the tests of this collection and stopped after them.
    /// </summary>
    public sealed class Display : IDisposable
    {
        Process xvfb;

        public Display()
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                return;
            for (int n = 90; n < 110 && xvfb == null; n++)
            {
                if (File.Exists("/tmp/.X11-unix/X" + n) || File.Exists("/tmp/.X" + n + "-lock"))
                    continue;
                Process p = Process.Start(new ProcessStartInfo("Xvfb", ":" + n + " -nolisten tcp -screen 0 1024x768x24") { UseShellExecute = false });
                for (int i = 0; i < 100 && !File.Exists("/tmp/.X11-unix/X" + n) && !p.HasExited; i++)
                    Thread.Sleep(100);
                if (p.HasExited)
                    continue;
                xvfb = p;
                Environment.SetEnvironmentVariable("DISPLAY", ":" + n);
            }
        }

        public void Dispose()
        {
            if (xvfb != null && !xvfb.HasExited)
                xvfb.Kill();
        }
    }

    [CollectionDefinition("Display")]
    public class DisplayCollection : ICollectionFixture<Display>
    {
    }
}
