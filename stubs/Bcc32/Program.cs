// Stand-in for bcc32.exe's command line: compiles each source in turn and prints each fault as
// "Error E1001 file 3: message" (the compiler's own form). Exit code 1 when a source failed.
using System;

namespace StandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var compiler = new StandInCompiler();
            compiler.Parse(args);
            int failed = 0;
            foreach (string source in compiler.Sources)
            {
                Console.WriteLine(source + ":");
                Diagnostic d = compiler.Compile(source);
                if (d != null)
                {
                    Console.WriteLine("{0} {1} {2} {3}: {4}", d.Kind, d.Code, d.File, d.Line, d.Message);
                    failed++;
                }
            }
            return failed == 0 ? 0 : 1;
        }
    }
}
