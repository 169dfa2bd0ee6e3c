using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using RalveBex;
using Xunit;

namespace TwineCompile.Tests
{
    /// <summary>The IDE's part: hears what the build driver reports.</summary>
    public class RecordingCallback : IRalveBexCallback
    {
        public readonly List<string> Errors = new List<string>();
        public readonly List<string> Targets = new List<string>();
        public void OnError(string Sender, string File, int LineNumber, int ColumnNumber, string Code, string Message)
        {
            lock (Errors) Errors.Add(string.Format("{0}({1},{2}): {3} {4}", Path.GetFileName(File), LineNumber, ColumnNumber, Code, Message));
        }
        public void OnWarning(string Sender, string File, int LineNumber, int ColumnNumber, string Code, string Message) { }
        public void OnMessage(string Sender, string Message) { }
        public void OnConsoleMessage(string Message) { }
        public void OnTaskStarted(string TaskName) { lock (Targets) Targets.Add(TaskName); }
    }

    /// <summary>
    /// A C++ project of the IDE built through the nested-build task and the build driver. The
    /// install writes the registry values the code reads: the install folder (RalveBex.dll,
    /// TCTargets10.targets, the mtbcc32 stand-in) and the IDE's RootDir (its C++ targets stand-in).
    /// </summary>
    [Collection("registry")]
    public class DriverTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "tcdrv" + Guid.NewGuid().ToString("N"));
        readonly string project;

        public DriverTests()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\BrimeTix\TwineCompile", "InstallPath", bin);
            foreach (string version in new[] { "6.0", "7.0" })
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\CodeGear\BDS\" + version, "RootDir", Path.Combine(bin, "bds") + Path.DirectorySeparatorChar);

            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "a.cpp"), "int a() { return 1; }\n");
            File.WriteAllText(Path.Combine(dir, "b.cpp"), "int b() {\n#error b is not ready\n}\n");
            project = Path.Combine(dir, "Demo.cbproj");
            File.WriteAllText(project,
                "<Project DefaultTargets=\"Build\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n" +
                "  <PropertyGroup><IntermediateOutputDir>out/</IntermediateOutputDir><TC_StopOnErrors>false</TC_StopOnErrors></PropertyGroup>\n" +
                "  <ItemGroup><CppCompile Include=\"a.cpp\" /><CppCompile Include=\"b.cpp\" /></ItemGroup>\n" +
                "  <Import Project=\"" + Path.Combine(bin, "bds", "bin", "CodeGear.Cpp.Targets") + "\" />\n" +
                "</Project>\n");
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\BrimeTix", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\CodeGear", false);
        }

        [Fact]
        public void DriverAddsTheParallelCompileToTheProjectAndReportsToTheIde()
        {
            var callback = new RecordingCallback();
            var driver = new TalleMex();
            driver.SetCallback(callback);
            driver.LoadAndInitProject(project, null);
            driver.SetTCOptions(0, true, false, true, "", 3, false, "");   // the defaults: nothing to write

            Assert.False(driver.BuildProject("TCCompile"));
            Assert.Contains("TCCompile", callback.Targets);
            Assert.Equal("b.cpp(2,1): E1001 Error directive b is not ready", string.Join("|", callback.Errors));
            Assert.True(File.Exists(Path.Combine(dir, "out", "a.obj")));
        }

        [Fact]
        public void NestedBuildTaskBuildsTheProjectWithTheParallelCompileImported()
        {
            File.WriteAllText(Path.Combine(dir, "b.cpp"), "int b() { return 2; }\n");
            var engine = new RecordingBuildEngine();
            var task = new JTRunMSBuild { BuildEngine = engine, Project = project, Targets = "TCCompile" };

            Assert.True(task.Execute());
            Assert.Equal(0, engine.Errors);
            Assert.True(File.Exists(Path.Combine(dir, "out", "a.obj")));
            Assert.True(File.Exists(Path.Combine(dir, "out", "b.obj")));
        }
    }
}
