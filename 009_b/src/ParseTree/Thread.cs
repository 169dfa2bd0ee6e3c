/*
 * Runs callbacks on the thread pool under a shared, optional UI culture, then restores the pool
 * thread's own culture.
 */
namespace ParseTree;

/// <summary>
/// Summary description for Thread.
/// </summary>
public class Thread
{
    public static void QueueUserWorkItem(System.Threading.WaitCallback callback, object state)
    {
        System.Threading.ThreadPool.QueueUserWorkItem(dd =>
        {
            System.Globalization.CultureInfo x = System.Threading.Thread.CurrentThread.CurrentUICulture;
            // A null uiCulture leaves the pool thread's current culture in place.
            System.Threading.Thread.CurrentThread.CurrentUICulture = uiCulture ?? x;
            callback(state);
            // This restore runs only if callback returns normally, because an exception skips it.
            System.Threading.Thread.CurrentThread.CurrentUICulture = x;
        }, state);
    }

    public static void Reserved1() { }

    public static void Reserved2() { }

    public static void Reserved3() { }

    public Thread() { }

    public static System.Globalization.CultureInfo UICulture
    {
        get => uiCulture;
        set => uiCulture = value;
    }

    /// <summary>
    /// Read when each work item starts, not when it is queued.
    /// </summary>
    private static System.Globalization.CultureInfo uiCulture = null;
}
