// Stand-in for the IDE plug-in that hosts the build driver: it does the IDE's part (hears the
// driver's callbacks and prints them) and runs one build: IdeHost <project> [target]. The
// parallel-compile settings keep their defaults (TC_* properties of the project set others).
// The install's registry values (InstallPath, the IDE's RootDir) must be set, see the README.
using System;
using System.IO;
using RalveBex;

namespace IdeHost
{
    class ConsoleCallback : IRalveBexCallback
    {
        public void OnError(string Sender, string File, int LineNumber, int ColumnNumber, string Code, string Message)
        {
            Console.WriteLine("error: {0}({1},{2}): {3} {4}", File, LineNumber, ColumnNumber, Code, Message);
        }
        public void OnWarning(string Sender, string File, int LineNumber, int ColumnNumber, string Code, string Message)
        {
            Console.WriteLine("warning: {0}({1},{2}): {3} {4}", File, LineNumber, ColumnNumber, Code, Message);
        }
        public void OnMessage(string Sender, string Message) { }
        // The driver's console logger prints the build's lines on this console itself; only the
        // driver's own reports ("RalveBex: ...") come through this callback alone.
        public void OnConsoleMessage(string Message) { if (Message.StartsWith("RalveBex: ")) Console.WriteLine(Message); }
        public void OnTaskStarted(string TaskName) { Console.WriteLine("target: " + TaskName); }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: IdeHost <project> [target]");
                return 2;
            }
            var driver = new TalleMex();
            driver.SetCallback(new ConsoleCallback());
            driver.LoadAndInitProject(Path.GetFullPath(args[0]), null);
            driver.SetTCOptions(0, true, false, true, "", 3, false, "");
            bool ok = driver.BuildProject(args.Length > 1 ? args[1] : "Build");
            Console.WriteLine(ok ? "build succeeded" : "build failed");
            return ok ? 0 : 1;
        }
    }
}
