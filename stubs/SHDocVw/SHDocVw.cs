// Stand-in for the Windows web browser ActiveX interop (SHDocVw): only the members 001_Licensing
// uses. The browser itself is a Windows renderer and is not rebuilt; see WebBrowserHost.cs.
// Compiled into 001_Licensing (see 001_Licensing.csproj).
namespace SHDocVw
{
    public enum OLECMDID
    {
        OLECMDID_PRINT = 6
    }

    public enum OLECMDEXECOPT
    {
        OLECMDEXECOPT_DODEFAULT = 0,
        OLECMDEXECOPT_PROMPTUSER = 1,
        OLECMDEXECOPT_DONTPROMPTUSER = 2
    }

    /// <summary>
    /// The browser object behind the control; the stand-in has no separate object.
    /// </summary>
    public class WebBrowserClass
    {
    }
}
