/*
 * Gives read-only access to the Prirara text-editor options held by Visual Studio, with each
 * property fetching its value through DTE on every read.
 */
using System.Runtime.InteropServices;
using SyntaxTree;

namespace BranoMex.Prirara.VisualStudio.Language
{
    [ComVisible(false)]
    public class EditorOptions : EditorOptionsBase
    {
        #region Properties
#pragma warning disable 1591
        public static LoadState IndentStyle
        {
            get { return (LoadState)GetOption("IndentStyle"); }
        }
        public static bool AutoListMembers
        {
            get { return (bool)GetOption("AutoListMembers"); }
        }
        public bool AutoListParams
        {
            get { return (bool)GetOption("AutoListParams"); }
        }
        public static bool HideAdvancedMembers
        {
            get { return (bool)GetOption("HideAdvancedMembers"); }
        }
        public static int IndentSize
        {
            get
            {
                // The option is unboxed as a short, then widened to int. A value of 0 is taken as
                // unset and replaced by 2, so a stored 0 gives 2 and a stored 4 gives 4.
                int returnVal = (short)GetOption("IndentSize"); if (returnVal == 0)
                    returnVal = 2;
                return returnVal;
            }
        }
        public static int TabSize
        {
            get
            {
                // Same rule as IndentSize: a stored 0 becomes 2.
                int returnVal = (short)GetOption("TabSize"); if (returnVal == 0)
                    returnVal = 2;
                return returnVal;
            }
        }
        public static bool InsertTabs
        {
            get
            {
                return (bool)GetOption("InsertTabs");
            }
        }
#pragma warning restore 1591
        #endregion

        /// <summary>
        /// Reads one setting from the "TextEditor" / "Prirara" property page through DTE. The
        /// result is a boxed value, so each caller casts it to the exact stored type.
        /// </summary>
        public static object GetOption(string propName)
        {
            return ShellServices.Dte.get_Properties("TextEditor", "Prirara").Item(propName).Value;
        }
    }
}
