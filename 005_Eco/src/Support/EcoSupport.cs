/*
 * Collects unrelated static helpers: case-insensitive invariant-culture string comparison,
 * line-break normalisation, joining strings, integer parsing with a default, and reflection lookup
 * of a method by exact signature through the base-type chain. It also builds relative
 * backslash-separated paths, compares arrays element by element and hashes strings. The methods
 * share no state, and several are extension methods on String, ICollection<string> or IEnumerable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Eco.Support {

	public static class EcoSupport {

		public static int CaseIndependentCompare(String s1, String s2) {
			// Uses the invariant culture, so the result doesn't depend on the current thread's
			// culture.
			return CultureInfo.InvariantCulture.CompareInfo.Compare(s1, s2, CompareOptions.IgnoreCase);
		}

		public static bool CaseIndependentEqual(this String s1, String s2) {
			return CultureInfo.InvariantCulture.CompareInfo.Compare(s1, s2, CompareOptions.IgnoreCase) == 0;
		}

		// CRLF -> TAB -> CRLF. 
		// That way, using the tab character in FixLocalizedLineFeeds enables them to be fixed 
		// even when they are embedded in a string that also contains the localized linefeed characters.
		// I.e., if we have [linefeed][linefeed] in the string, we first replace them with [tab], 
		// and they are not later mistaken for [linefeed][tab] and replaced.
		public static String FixLocalizedLineFeeds(String s) {
			const string tab = "\t";
			const string lf = "\n";
			const string cr = "\r";
			// Environment.NewLine is replaced first so that a two-character CRLF collapses to one
			// tab rather than two. For example, a CRLF b becomes a, tab, b and then a, NewLine, b.
			// Tabs already in s also come out as NewLine.
			string res = s.Replace(Environment.NewLine, tab);
			res = res.Replace(lf, tab);
			res = res.Replace(cr, tab);
			res = res.Replace(tab, Environment.NewLine);
			return res;
		}

		public static string SeparateStringCollection(this ICollection<string> strings, string separator,
				string preString, string postString) {
			StringBuilder sb = new StringBuilder();
			bool first = true;
			// A null or empty collection returns an empty string without preString or postString.
			// For example, {x, y} with separator comma, preString ( and postString ) gives (x,y).
			if (strings != null && strings.Count > 0) {
				sb.Append(preString);
				foreach (string aString in strings) {
					if (first) {
						first = false;
					} else {
						sb.Append(separator);
					}
					sb.Append(aString);
				}
				sb.Append(postString);
			}
			return sb.ToString();
		}

		public static string StringsToLines(this System.Collections.IEnumerable objs) {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (object obj in objs)
				sb.AppendLine(obj.ToString());
			return sb.ToString();
		}
		public static bool ReferenceEqualsFix(object o1, object o2) {
			// Both operands are typed object, so == compares references here and no overloaded
			// equality is called.
			return o1 == o2;
		}
		/// <summary>Tries to convert a string to an integer, returns defaultValue if it fails.</summary>
		public static int StrToIntDef(string s, int defaultValue) {
			int value;
			// A null, empty or non-numeric string, or one outside the Int32 range, yields
			// defaultValue.
			if (Int32.TryParse(s, out value))
				return value;
			else
				return defaultValue;
		}
		public static void TraceLogConditional(bool condition, string logMessage, string category) {

		}
        public static System.Globalization.CultureInfo CurrentCultureInfo {
            get { return System.Threading.Thread.CurrentThread.CurrentCulture; }
        }
        private static bool MatchSignature(System.Reflection.MethodInfo mi, Type[] signature) {
            System.Reflection.ParameterInfo[] paramList = mi.GetParameters();
            if (paramList.Length != signature.Length) return false;
            for (int i = 0; i < paramList.Length; i++)
                if (paramList[i].ParameterType != signature[i]) return false;
            return true;
        }
        public static System.Reflection.MethodInfo GetMethod(Type type, string name, params System.Type[] signature) {
            System.Reflection.MethodInfo result = null;
            // Walks from type up through BaseType and stops at the first level that yields a
            // match. GetMethods also returns inherited public members, so several candidates can
            // share a name and signature; the one declared in the most derived type wins.
            for (Type currentType = type; currentType != null && result == null; currentType = currentType.BaseType) {
                System.Reflection.MethodInfo[] methods = currentType.GetMethods(System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static);
                for (int index = 0; index < methods.Length; index++) {
                    System.Reflection.MethodInfo methodInfo = methods[index];
                    if (methodInfo.Name == name && MatchSignature(methodInfo, signature))
                        if (result == null || methodInfo.DeclaringType.IsSubclassOf(result.DeclaringType))
                            result = methodInfo;
                }
            }
            return result;
        }
        public static string MakeRelativePath(string rootPath, string fileName) {
            // The trailing backslash makes the prefix test below match whole directory names only,
            // so C:\ab is not taken as lying under C:\a.
            if (!rootPath.EndsWith("\\")) rootPath += "\\";
            string rootRoot = System.IO.Path.GetPathRoot(rootPath).ToUpper(CultureInfo.InvariantCulture);
            string filenameRoot = System.IO.Path.GetPathRoot(fileName).ToUpper(CultureInfo.InvariantCulture);
            // Paths on different roots can't be made relative, so fileName is returned unchanged;
            // the comparison ignores case.
            if (rootRoot != filenameRoot)
                return fileName;
            if (fileName.ToUpper(CultureInfo.InvariantCulture).StartsWith(rootPath.ToUpper(CultureInfo.InvariantCulture)))
                return fileName.Remove(0, rootPath.Length);
            // Otherwise the last directory of rootPath is dropped and the method recurses, adding
            // one ..\ per level climbed. Example: rootPath C:\a\b and fileName C:\a\c\f.txt give
            // ..\c\f.txt.
            rootPath = rootPath.Remove(rootPath.Length - 1, 1);
            int index = rootPath.LastIndexOf("\\");
            if (index >= 0)
                return @"..\" + MakeRelativePath(rootPath.Remove(index, rootPath.Length - index), fileName);
            return fileName;
        }
        public static bool CharArraysAreEqual(object value1, object value2) {
            // Two nulls are equal and one null is not; otherwise lengths are compared, then
            // elements in order.
            if (value1 == null) return value2 == null;
            if (value2 == null) return false;
            char[] values1 = value1 as char[];
            char[] values2 = value2 as char[];
            if (values1.Length != values2.Length) return false;
            for (int i = 0; i < values1.Length; i++)
                if (values1[i] != values2[i]) return false;
            return true;
        }
        public static bool ByteArraysAreEqual(object value1, object value2) {
            // Same rules as CharArraysAreEqual, applied to byte arrays.
            if (value1 == null) return value2 == null;
            if (value2 == null) return false;
            byte[] values1 = value1 as byte[];
            byte[] values2 = value2 as byte[];
            if (values1.Length != values2.Length) return false;
            for (int i = 0; i < values1.Length; i++)
                if (values1[i] != values2[i]) return false;
            return true;
        }
        public static int GetHashCode(string value) {
            // Null and empty both hash to 0.
            if (String.IsNullOrEmpty(value)) return 0;

            unchecked {
                int num = 0;
                int num2;

                int ehash1 = 5381;
                int ehash2 = ehash1;

                // Characters at even positions feed ehash1 and those at odd positions feed ehash2,
                // each step computing h*33 XOR c, with overflow wrapping inside unchecked. A NUL
                // character at an odd position ends the loop early, so characters after it don't
                // affect the result.
                for (; num < value.Length; num += 2) {
                    num2 = ((int)value[num]);
                    ehash1 = ((ehash1 << 5) + ehash1) ^ num2;
                    // For an odd length the last character goes only into ehash1.
                    if (num == (value.Length - 1))
                        break;
                    num2 = ((int)value[num + 1]);
                    if (num2 == 0)
                        break;
                    ehash2 = ((ehash2 << 5) + ehash2) ^ num2;
                }

                // The two running values are combined into one Int32, wrapping on overflow.
                return ehash1 + (ehash2 * 1566083941);
            }
        }

    }
}
