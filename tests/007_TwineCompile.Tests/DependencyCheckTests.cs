using System;
using System.Collections;
using System.IO;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Xunit;

namespace TwineCompile.Tests
{
    /// <summary>Records what a task logs; the build host's part in a test.</summary>
    public class RecordingBuildEngine : IBuildEngine
    {
        public bool ContinueOnError => false;
        public int LineNumberOfTaskNode => 0;
        public int ColumnNumberOfTaskNode => 0;
        public string ProjectFileOfTaskNode => "";
        public int Errors;
        public readonly System.Collections.Generic.List<BuildErrorEventArgs> ErrorEvents = new System.Collections.Generic.List<BuildErrorEventArgs>();
        public readonly System.Collections.Generic.List<string> Messages = new System.Collections.Generic.List<string>();
        public void LogErrorEvent(BuildErrorEventArgs e) { lock (ErrorEvents) { Errors++; ErrorEvents.Add(e); } }
        public readonly System.Collections.Generic.List<BuildWarningEventArgs> WarningEvents = new System.Collections.Generic.List<BuildWarningEventArgs>();
        public void LogWarningEvent(BuildWarningEventArgs e) { lock (WarningEvents) WarningEvents.Add(e); }
        public void LogMessageEvent(BuildMessageEventArgs e) { lock (Messages) Messages.Add(e.Message); }
        public void LogCustomEvent(CustomBuildEventArgs e) { }
        public bool BuildProjectFile(string projectFileName, string[] targetNames, IDictionary globalProperties, IDictionary targetOutputs) => true;
    }

    public class DependencyCheckTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "tcdep" + Guid.NewGuid().ToString("N"));

        public DependencyCheckTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        string Touch(string name, DateTime time)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, "x");
            File.SetLastWriteTime(path, time);
            return path;
        }

        [Fact]
        public void SourceNewerThanObjectMustBeCompiled()
        {
            string obj = Touch("a.obj", DateTime.Now.AddHours(-1));
            string cpp = Touch("a.cpp", DateTime.Now);
            var task = new TCDependencyCheck.TCDependencyCheck
            {
                BuildEngine = new RecordingBuildEngine(),
                InputFiles = new ITaskItem[] { new TaskItem(cpp) },
                OutputFile = new TaskItem(obj),
            };

            Assert.True(task.Execute());
            Assert.Equal(new[] { cpp }, Array.ConvertAll(task.OutOfDate, i => i.ItemSpec));
            Assert.Empty(task.Skipped);
        }

        [Fact]
        public void UpToDateSourceIsAskedOfTheIdeCheckAndMovesWhenItsHeaderChanged()
        {
            Touch("h.h", DateTime.Now);
            string withHeader = Path.Combine(dir, "a.cpp");
            File.WriteAllText(withHeader, "#include \"h.h\"\nint a;\n");
            File.SetLastWriteTime(withHeader, DateTime.Now.AddHours(-2));
            string plain = Touch("b.cpp", DateTime.Now.AddHours(-2));
            string obj = Touch("out.obj", DateTime.Now.AddHours(-1));
            var task = new TCDependencyCheck.TCDependencyCheck
            {
                BuildEngine = new RecordingBuildEngine(),
                InputFiles = new ITaskItem[] { new TaskItem(withHeader), new TaskItem(plain) },
                OutputFile = new TaskItem(obj),
            };

            Assert.True(task.Execute());
            Assert.Equal(new[] { withHeader }, Array.ConvertAll(task.OutOfDate, i => i.ItemSpec));
            Assert.Equal(new[] { plain }, Array.ConvertAll(task.Skipped, i => i.ItemSpec));
        }

        [Fact]
        public void AllOrNoneRebuildsEverythingOnceOneIsNewerAndBuildSkipsTheChecks()
        {
            string obj = Touch("out.obj", DateTime.Now.AddHours(-1));
            string newer = Touch("a.cpp", DateTime.Now);
            string older = Touch("b.cpp", DateTime.Now.AddHours(-2));
            var allOrNone = new TCDependencyCheck.TCDependencyCheck
            {
                BuildEngine = new RecordingBuildEngine(), AllOrNone = true,
                InputFiles = new ITaskItem[] { new TaskItem(newer), new TaskItem(older) }, OutputFile = new TaskItem(obj),
            };
            var build = new TCDependencyCheck.TCDependencyCheck
            {
                BuildEngine = new RecordingBuildEngine(), Build = true,
                InputFiles = new ITaskItem[] { new TaskItem(older) }, OutputFile = new TaskItem(Path.Combine(dir, "missing.obj")),
            };

            Assert.True(allOrNone.Execute());
            Assert.True(build.Execute());
            Assert.Equal(new[] { newer, older }, Array.ConvertAll(allOrNone.OutOfDate, i => i.ItemSpec));
            Assert.Equal(new[] { older }, Array.ConvertAll(build.OutOfDate, i => i.ItemSpec));
            Assert.Null(build.Skipped);
        }
    }
}
