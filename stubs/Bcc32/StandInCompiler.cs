// Stand-in for the C++ compiler bcc32.exe (not rebuilt: a plain stand-in so the tasks can run).
// It reads the switches the tasks write (-n<dir>, -o<file>, the rest ignored) and, for each
// source, writes an object file (a text file naming its source) or reports what is wrong with
// the source in the compiler's message form: "#error" lines, braces that do not match, a missing
// file, an object file that cannot be written. Shared by bcc32.exe and the mtbcc32.exe stand-in.
using System;
using System.Collections.Generic;
using System.IO;

namespace StandIn
{
    public class Diagnostic
    {
        public string Kind;   // "Error" or "Fatal"
        public string Code;
        public string File;
        public int Line;
        public int Column;    // 0 when the fault has no place in the source
        public string Message;
    }

    public class StandInCompiler
    {
        public string OutputDir;
        public string OutputFile;
        public List<string> Sources = new List<string>();
        /// <summary>Arguments that are neither a source nor a known switch (left to the caller).</summary>
        public List<string> Others = new List<string>();

        public void Parse(IEnumerable<string> args)
        {
            foreach (string a in args)
            {
                if (a.StartsWith("-n")) OutputDir = a.Substring(2).Trim('"');
                else if (a.StartsWith("-o")) OutputFile = a.Substring(2).Trim('"');
                else if (a.StartsWith("-")) Others.Add(a);
                else Sources.Add(a);
            }
        }

        public string ObjectFileOf(string source)
        {
            if (OutputFile != null && Sources.Count == 1) return OutputFile;
            string obj = Path.GetFileNameWithoutExtension(source) + ".obj";
            return OutputDir != null ? Path.Combine(OutputDir, obj) : obj;
        }

        /// <summary>Compiles one source; returns null on success, else what is wrong.</summary>
        public Diagnostic Compile(string source)
        {
            if (!System.IO.File.Exists(source))
                return new Diagnostic { Kind = "Fatal", Code = "F1000", File = source, Line = 0, Message = "Unable to open file" };
            string[] lines = System.IO.File.ReadAllLines(source);
            int depth = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                string t = lines[i].Trim();
                if (t.StartsWith("#error"))
                    return new Diagnostic { Kind = "Error", Code = "E1001", File = source, Line = i + 1, Column = lines[i].IndexOf('#') + 1, Message = "Error directive " + t.Substring(6).Trim() };
                for (int j = 0; j < lines[i].Length; j++)
                {
                    if (lines[i][j] == '{') depth++;
                    else if (lines[i][j] == '}' && --depth < 0)
                        return new Diagnostic { Kind = "Error", Code = "E1002", File = source, Line = i + 1, Column = j + 1, Message = "Unexpected }" };
                }
            }
            if (depth > 0)
                return new Diagnostic { Kind = "Error", Code = "E1003", File = source, Line = lines.Length, Column = lines[lines.Length - 1].Length + 1, Message = "Missing } at end of file" };
            string obj = ObjectFileOf(source);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(obj)));
                System.IO.File.WriteAllText(obj, "OBJ " + Path.GetFullPath(source) + Environment.NewLine);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return new Diagnostic { Kind = "Fatal", Code = "F1001", File = source, Line = 0, Message = "Unable to create output file " + obj };
            }
            return null;
        }
    }
}
