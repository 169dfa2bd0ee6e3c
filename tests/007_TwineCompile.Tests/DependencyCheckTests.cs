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
        public void LogErrorEvent(BuildErrorEventArgs e) => Errors++;
        public void LogWarningEvent(BuildWarningEventArgs e) { }
        public void LogMessageEvent(BuildMessageEventArgs e) { }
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
    }
}
