using System;
using System.Diagnostics;
using Xunit;

namespace Eco.VsWizards.Tests
{
    /// <summary>
    /// The wizards' and the package's dialogs need a display (003's tests compile this file too). Without DISPLAY (as in CI) an Xvfb server is started
    /// for the tests of this collection and stopped after them.
    /// </summary>
    public sealed class Display : IDisposable
    {
        Process xvfb;

        public Display()
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                return;
            // Xvfb picks a free display itself and writes its number once it is ready.
            Process p = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp -screen 0 1024x768x24") { UseShellExecute = false, RedirectStandardOutput = true });
            string n = p.StandardOutput.ReadLine();
            if (string.IsNullOrEmpty(n))
                return;
            xvfb = p;
            Environment.SetEnvironmentVariable("DISPLAY", ":" + n.Trim());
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
