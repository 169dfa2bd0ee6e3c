/*
 * Splits a member signature such as "Foo(a: Integer): String" at its first '(' and first ')'.
 */
namespace Compilation {
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public sealed class SignatureText {
        /// <summary>
        /// A private constructor means the class cannot be created from outside.
        /// </summary>
        private SignatureText() { }

        internal static string GetParameterList(string signature) {
            int open = signature.IndexOf('(');
            int close = signature.IndexOf(')');
            // This gives "a: Integer" for the example, and an empty string when '(' is absent or
            // comes after ')'.
            if (open >= 0 && close >= open) return signature.Substring(open + 1, close - open - 1); else return "";
        }

        internal static string GetNamePart(string signature) {
            int open = signature.IndexOf('(');
            if (open >= 0) return signature.Substring(0, open); else return signature;
        }

        internal static string GetResultPart(string signature) {
            int close = signature.IndexOf(')');
            // The colon is kept, so the example gives ": String".
            if (close >= 0) return signature.Substring(close + 1).Trim(); else return signature;
        }
    }
}
