using System.Runtime.InteropServices;

internal static class NativeMethods
{
    /// <summary>
    /// The error code of the last failed platform call on this thread.
    /// </summary>
    public static int GetLastError()
    {
        return Marshal.GetLastWin32Error();
    }
}
