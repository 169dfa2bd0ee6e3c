// Stand-in for the parallel compiler wrapper mtbcc32.exe: takes the wrapper's switches
// (-ide2009, -threadsN, -jb- and the rest, which it accepts and ignores) and the compiler's
// switches, compiles the sources on N threads with the compiler stand-in, and prints progress
// ("file: 1 of 2") and faults in the wrapper's form ("Error: file 3: (Col: 5) E1001 message").
// Unless -jb- is given, no new source is started after a failure. Exit code 1 when one failed.
using System;
using System.Collections.Generic;
using System.Threading;

namespace StandIn
{
    public static class Program
    {
        static readonly string[] wrapperSwitches = { "-ide", "-threads", "-disablecaching", "-afiles", "-usepch", "-jb-", "-dep", "-pcache", "-alias", "-priority", "-affinity", "-maxcache", "-pch=" };

        public static int Main(string[] args)
        {
            int threads = Environment.ProcessorCount;
            bool stopOnErrors = true;
            var compilerArgs = new List<string>();
            foreach (string a in args)
            {
                bool wrapper = false;
                foreach (string w in wrapperSwitches)
                    if (a.StartsWith(w)) wrapper = true;
                if (a.StartsWith("-threads")) int.TryParse(a.Substring(8), out threads);
                if (a == "-jb-") stopOnErrors = false;
                if (!wrapper) compilerArgs.Add(a);
            }
            var compiler = new StandInCompiler();
            compiler.Parse(compilerArgs);

            int next = -1, done = 0, failed = 0;
            object output = new object();
            // the console's writer is set up before the workers start: Mono's text writers, first used by
            // two threads at once (a line here, an object file there), sometimes come out half set up and
            // the first line dies in StreamWriter.WriteSpan (NullReferenceException), before it is out
            Console.Out.Flush();
            var workers = new List<Thread>();
            for (int t = 0; t < Math.Max(1, threads); t++)
            {
                var worker = new Thread(() =>
                {
                    int i;
                    while ((i = Interlocked.Increment(ref next)) < compiler.Sources.Count)
                    {
                        if (stopOnErrors && Volatile.Read(ref failed) > 0) break;
                        string source = compiler.Sources[i];
                        Diagnostic d = compiler.Compile(source);
                        lock (output)
                        {
                            Console.WriteLine("{0}: {1} of {2}", source, ++done, compiler.Sources.Count);
                            if (d != null)
                            {
                                Console.WriteLine("{0}: {1} {2}: (Col: {3}) {4} {5}", d.Kind, d.File, d.Line, d.Column, d.Code, d.Message);
                                failed++;
                            }
                        }
                    }
                });
                worker.Start();
                workers.Add(worker);
            }
            foreach (var w in workers) w.Join();
            return failed == 0 ? 0 : 1;
        }
    }
}
