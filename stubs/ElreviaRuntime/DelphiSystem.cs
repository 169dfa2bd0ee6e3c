// Stand-in for the Pascal-style runtime's System unit (Elrevia.Delphi.Units.System): the string,
// byte and directory routines 006 calls, over the .NET framework.
using Elrevia.Delphi;

namespace Elrevia.Delphi.Units
{
    public sealed class System
    {
        private static int lastIOResult;

        /// <summary>Single-byte text: each char is one byte (Latin-1), so bytes round-trip.</summary>
        private static readonly global::System.Text.Encoding Ansi = global::System.Text.Encoding.GetEncoding(28591);

        /// <summary>Ordinal compare; &lt;0, 0 or &gt;0.</summary>
        public static int stringcompare(string a, string b, bool ignoreCase)
        {
            return string.Compare(a ?? "", b ?? "", ignoreCase ? global::System.StringComparison.OrdinalIgnoreCase : global::System.StringComparison.Ordinal);
        }

        /// <summary>Copy(S, Index, Count): Index is 1-based; out-of-range parts are clipped.</summary>
        public static string _Copy(string s, int index, int count)
        {
            s = s ?? "";
            if (index < 1) index = 1;
            if (index > s.Length || count <= 0)
                return "";
            if (count > s.Length - index + 1)
                count = s.Length - index + 1;
            return s.Substring(index - 1, count);
        }

        /// <summary>Copy(A, Index, Count) of a character array: Index is 0-based.</summary>
        public static string _Copy(AnsiChar[] a, int index, int count)
        {
            if (a == null || index < 0 || index >= a.Length || count <= 0)
                return "";
            if (count > a.Length - index)
                count = a.Length - index;
            var chars = new char[count];
            for (int i = 0; i < count; i++)
                chars[i] = (char)a[index + i].Value;
            return new string(chars);
        }

        public static byte[] BytesOf(string s) { return Ansi.GetBytes(s ?? ""); }

        public static string StringOf(byte[] b) { return b == null ? "" : Ansi.GetString(b); }

        /// <summary>1-based position of sub in s, 0 when absent.</summary>
        public static int Pos(string sub, string s)
        {
            if (string.IsNullOrEmpty(sub) || s == null)
                return 0;
            return s.IndexOf(sub, global::System.StringComparison.Ordinal) + 1;
        }

        public static char ChrW(int c) { return (char)c; }

        public static char ChrW(AnsiChar c) { return (char)c.Value; }

        /// <summary>Makes one directory; failure is reported through IOResult, not thrown.</summary>
        public static void MkDir(string dir)
        {
            try
            {
                string p = Vcl.Units.SysUtils.NativePath(dir);
                if (global::System.IO.Directory.Exists(p) || global::System.IO.File.Exists(p))
                    lastIOResult = 183; // already exists
                else
                    global::System.IO.Directory.CreateDirectory(p);
            }
            catch (global::System.UnauthorizedAccessException) { lastIOResult = 5; }
            catch (global::System.IO.DirectoryNotFoundException) { lastIOResult = 3; }
            catch (global::System.Exception) { lastIOResult = 29; }
        }

        /// <summary>Returns and clears the code of the last failed I/O routine.</summary>
        public static int IOResult()
        {
            int r = lastIOResult;
            lastIOResult = 0;
            return r;
        }

        /// <summary>Format with the runtime's %s %d %x %f %% specifiers.</summary>
        public static string Format(string fmt, object[] args)
        {
            var sb = new global::System.Text.StringBuilder();
            int a = 0;
            for (int i = 0; i < fmt.Length; i++)
            {
                char c = fmt[i];
                if (c != '%' || i + 1 >= fmt.Length) { sb.Append(c); continue; }
                int j = i + 1;
                while (j < fmt.Length && (char.IsDigit(fmt[j]) || fmt[j] == '.' || fmt[j] == '-' || fmt[j] == ':')) j++;
                if (j >= fmt.Length) { sb.Append(fmt, i, fmt.Length - i); break; }
                char spec = char.ToLowerInvariant(fmt[j]);
                if (spec == '%') { sb.Append('%'); i = j; continue; }
                object v = args != null && a < args.Length ? args[a++] : null;
                switch (spec)
                {
                    case 'x': sb.Append(global::System.Convert.ToInt64(v).ToString("X")); break;
                    case 'f': case 'n': case 'g': case 'e':
                        sb.Append(global::System.Convert.ToDouble(v).ToString(global::System.Globalization.CultureInfo.InvariantCulture)); break;
                    default: sb.Append(global::System.Convert.ToString(v, global::System.Globalization.CultureInfo.InvariantCulture)); break;
                }
                i = j;
            }
            return sb.ToString();
        }
    }
}
