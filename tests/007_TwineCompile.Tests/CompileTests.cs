using System;
using System.IO;
using System.Linq;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Xunit;

namespace TwineCompile.Tests
{
    /// <summary>Sources in a scratch folder; the compiler stand-ins sit beside the tests.</summary>
    public class CompileTests : IDisposable
    {
        internal static readonly string BinDir = AppDomain.CurrentDomain.BaseDirectory;
        readonly string dir = Path.Combine(Path.GetTempPath(), "tccomp" + Guid.NewGuid().ToString("N"));
        readonly string outDir;
        readonly RecordingBuildEngine engine = new RecordingBuildEngine();

        public CompileTests()
        {
            Directory.CreateDirectory(dir);
            outDir = Path.Combine(dir, "out");
        }

        public void Dispose() { Directory.Delete(dir, true); }

        ITaskItem Source(string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return new TaskItem(path);
        }

        [Fact]
        public void ParallelCompileWritesAnObjectPerSource()
        {
            var task = new TCCompileU.TCCompile
            {
                BuildEngine = engine,
                Compile = new[] { Source("a.cpp", "int a() {\n return 1;\n}\n"), Source("b.cpp", "int b() { return 2; }\n") },
                NoLink = true,
                OutputDir = outDir,
                Threads = "2",
                ToolPath = BinDir,
                ToolExe = "mtbcc32.exe",
            };

            Assert.True(task.Execute());
            Assert.Equal(0, engine.Errors);
            string[] objs = task.ObjFiles.Select(i => i.ItemSpec).ToArray();
            Assert.Equal(new[] { Path.Combine(outDir, "a.obj"), Path.Combine(outDir, "b.obj") }, objs);
            Assert.All(objs, o => Assert.True(File.Exists(o), o));
        }

        [Fact]
        public void ParallelCompileReportsABadSourceWithFileLineAndCode()
        {
            ITaskItem bad = Source("bad.cpp", "int f() {\n#error not ready\n}\n");
            var task = new TCCompileU.TCCompile
            {
                BuildEngine = engine,
                Compile = new[] { Source("good.cpp", "int g() { return 0; }\n"), bad },
                NoLink = true,
                OutputDir = outDir,
                StopOnErrors = "false",
                ToolPath = BinDir,
                ToolExe = "mtbcc32.exe",
            };

            Assert.False(task.Execute());
            BuildErrorEventArgs e = engine.ErrorEvents.Single(x => x.Code == "E1001");
            Assert.Equal(bad.ItemSpec, e.File);
            Assert.Equal(2, e.LineNumber);
            Assert.Equal(1, e.ColumnNumber);
            Assert.Equal("Error directive not ready", e.Message);
            Assert.True(File.Exists(Path.Combine(outDir, "good.obj")));
            Assert.False(File.Exists(Path.Combine(outDir, "bad.obj")));
        }

        // The wrapper writes a warning without a column as "Warning: file line: code text" (the stand-in writes none).
        [Fact]
        public void ParallelCompileReportsAWarningWithoutAColumnWithFileLineAndCode()
        {
            var task = new TCCompileU.TCCompile { BuildEngine = engine };
            typeof(TCCompileU.TCCompile).GetMethod("LogEventsFromTextOutput", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(task, new object[] { "Warning: a.cpp 3: W8004 'n' is never used", MessageImportance.Normal });
            BuildWarningEventArgs w = engine.WarningEvents.Single();
            Assert.Equal(new object[] { "a.cpp", 3, "W8004", "'n' is never used" }, new object[] { w.File, w.LineNumber, w.Code, w.Message });
        }

        [Fact]
        public void PlainCompileParsesTheCompilersMessagesThroughTheMetadataPatterns()
        {
            ITaskItem bad = Source("b.cpp", "int b() {\n return 2;\n");
            var task = new TCBccBase.TCBCC32Base
            {
                BuildEngine = engine,
                Compile = new[] { Source("a.cpp", "int a() { return 1; }\n"), bad },
                NoLink = true,
                OutputDir = outDir,
                ToolPath = BinDir,
                ToolExe = "bcc32.exe",
            };

            Assert.False(task.Execute());
            BuildErrorEventArgs e = engine.ErrorEvents.Single(x => x.Code == "E1003");
            Assert.Equal(bad.ItemSpec, e.File);
            Assert.Equal(2, e.LineNumber);
            Assert.Equal("Missing } at end of file", e.Message);
            Assert.True(File.Exists(Path.Combine(outDir, "a.obj")));
            Assert.Equal(2, task.ObjFiles.Length);
        }

        [Fact]
        public void OptionsBecomeSwitchesByTheirArgumentType()
        {
            // A kibitz run without a host logs the option part of the command line and runs nothing.
            var task = new TCBccBase.TCBCC32Base
            {
                BuildEngine = engine,
                Compile = new[] { Source("a.cpp", "int a;\n") },
                KibitzTask = "options",
                SuppressBanner = true,
                NoLink = false,
                CallingConvention = "Stdcall",
                Defines = "DEBUG;LEVEL=2;MSG=hello world;NAME=\"two words\"",
                IncludePath = "inc;my inc",
                OutputDir = "out dir",
                ToolPath = BinDir,
                ToolExe = "bcc32.exe",
            };

            Assert.True(task.Execute());
            string line = engine.Messages.Single(m => m.StartsWith("-"));
            Assert.Equal("-q -ps -DDEBUG -DLEVEL=2 -D\"MSG=hello world\" -DNAME=\"two words\" -I\"inc;my inc\" -n\"out dir\" -v- -vi -H", line);
            Assert.False(File.Exists(Path.Combine(dir, "a.obj")));
        }

        [Fact]
        public void ObjectNamesComeFromOutputFilenameForOneSourceElseFromEachSourceAndSuffix()
        {
            // Kibitz runs (no tool started) still resolve the outputs.
            var one = new TCBccBase.TCBCC32Base
            {
                BuildEngine = engine, KibitzTask = "outputs", OutputDir = "out",
                Compile = new[] { Source("main.cpp", "") }, OutputFilename = "app.obj",
            };
            ITaskItem withSuffix = Source("util.cpp", "");
            withSuffix.SetMetadata("Suffix", "_d");
            var two = new TCBccBase.TCBCC32Base
            {
                BuildEngine = engine, KibitzTask = "outputs", OutputDir = "out",
                Compile = new[] { Source("main.cpp", ""), withSuffix }, OutputFilename = "app.obj",
            };

            Assert.True(one.Execute());
            Assert.True(two.Execute());
            Assert.Equal(new[] { "app.obj" }, one.ObjFiles.Select(i => i.ItemSpec));
            char sep = Path.DirectorySeparatorChar;
            Assert.Equal(new[] { "out" + sep + "main.obj", "out" + sep + "util_d.obj" }, two.ObjFiles.Select(i => i.ItemSpec));
        }
    }
}
