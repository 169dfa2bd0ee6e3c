// The language service asks Colorizer.fg(lines) for a buffer's colorizer: the one the buffer has,
// or a new one (GetBufferDataOrCreate).
namespace App.Interop
{
    using Microsoft.VisualStudio.TextManager.Interop;

    internal static class ColorizerJoins
    {
        extension(Colorizer)
        {
            /// <summary>The buffer's colorizer, created on first use (GetBufferDataOrCreate).</summary>
            public static Colorizer fg(IVsTextLines lines)
            {
                return Colorizer.GetBufferDataOrCreate(lines);
            }
        }
    }
}
