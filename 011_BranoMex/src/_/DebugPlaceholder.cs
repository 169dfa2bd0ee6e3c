#pragma warning disable

namespace ә
{
    using Microsoft.VisualStudio.Debugger.Interop;

    /// <summary>
    /// Class with no members.
    /// </summary>
    internal class DebugPlaceholder
    {
        public DebugPlaceholder()
        {
        }
    }

}
