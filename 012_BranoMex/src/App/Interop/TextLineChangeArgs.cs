using Microsoft.VisualStudio.TextManager.Interop;

namespace App.Interop
{
    /// <summary>
    /// Carries a single line change of a text buffer.
    /// </summary>
    public class TextLineChangeArgs
    {
        public TextLineChange Change;
        public TextLineChangeArgs(TextLineChange Change2)
        {
            Change = Change2;
        }
    }
}
