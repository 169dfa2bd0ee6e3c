/*
 * Declares an empty internal class whose only member is a parameterless constructor.
 */
#pragma warning disable

namespace DebugProperties
{
    using Microsoft.VisualStudio.Debugger.Interop;

    internal class DebugPlaceholder
    {
        public DebugPlaceholder()
        {
        }
    }

}
