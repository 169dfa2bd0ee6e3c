// Part of the Visual Studio host stand-in (stubs/VsHost): the editor's jobs of the language mode
// (see LanguageRun), each done on the first file opened as the user does it, printing what the
// editor shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.TextManager.Interop;

namespace VsHost
{
    public static partial class LanguageJobs
    {
        /// <summary>The colour of each token of each line, as the editor paints it (ColorizeLine).</summary>
        public static void Colours(LanguageSession session)
        {
            HostEditor editor = session.Editors[0];
            for (int line = 0; line < editor.Buffer.Lines.Count; line++)
            {
                string text = editor.Buffer.Lines[line];
                uint[] attributes = new uint[text.Length + 1];
                IntPtr chars = Marshal.StringToCoTaskMemUni(text);
                try
                {
                    editor.Colorizer.ColorizeLine(line, text.Length, chars, 0, attributes);
                }
                finally
                {
                    Marshal.FreeCoTaskMem(chars);
                }
                List<string> tokens = new List<string>();
                for (int start = 0, end; start < text.Length; start = end)
                {
                    for (end = start + 1; end < text.Length && attributes[end] == attributes[start]; end++) { }
                    if (text.Substring(start, end - start).Trim().Length > 0)
                        tokens.Add(string.Format("{0}:{1}", text.Substring(start, end - start).Trim(), attributes[start]));
                }
                session.Out.WriteLine("{0,3}: {1}", line + 1, string.Join(" ", tokens));
            }
        }
    }
}
