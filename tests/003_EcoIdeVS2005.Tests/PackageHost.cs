using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Eco.Ide;
using VsHost;

namespace Eco.Ide.VS2005.Tests
{
    /// <summary>
    /// The host with the package loaded, once per test process as Visual Studio loads a package
    /// once (its registration, licence check and the shell framework's global services hold for
    /// the process). The package lives on the host's own thread, as on Visual Studio's main thread:
    /// Run hands work to that thread. The package's dialogs need a display (tests of the "Display"
    /// collection have one).
    /// </summary>
    public static class PackageHost
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        static readonly object startLock = new object();
        static HostDte host;
        static EcoVsPackage package;

        /// <summary>What the user answered while the package loaded (the licence refusal), in order.</summary>
        public static readonly List<string> SeenAtLoad = new List<string>();

        /// <summary>The framework's IDE services as registered right after the package loaded.</summary>
        public static readonly Dictionary<Type, object> ServicesAtLoad = new Dictionary<Type, object>();

        /// <summary>Runs action on the host's thread with the host and the loaded package, and returns its result.</summary>
        public static T Run<T>(Func<HostDte, EcoVsPackage, T> action)
        {
            Start();
            T result = default(T);
            ExceptionDispatchInfo error = null;
            // Not disposed: after a time-out the host's thread may still set it.
            ManualResetEventSlim done = new ManualResetEventSlim();
            work.Add(delegate
            {
                try { result = action(host, package); }
                catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                finally { done.Set(); }
            });
            // A dialog that nobody answers would hold the host's thread for good.
            if (!done.Wait(TimeSpan.FromMinutes(2)))
                throw new TimeoutException("The host's thread did not finish the work (a dialog left open?).");
            if (error != null)
                error.Throw();
            return result;
        }

        static void Start()
        {
            lock (startLock)
            {
                if (host != null)
                    return;
                Thread thread = new Thread(delegate()
                {
                    foreach (Action action in work.GetConsumingEnumerable())
                        action();
                });
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                host = new HostDte();
                package = new EcoVsPackage();
                int hr = Run((h, p) =>
                {
                    using (HostUser user = new HostUser(form => DialogResult.OK))
                    {
                        int result = h.LoadPackage(p);
                        SeenAtLoad.AddRange(user.Seen);
                        foreach (Type service in new[] { typeof(IIdeService), typeof(IFeatureService), typeof(IMessageService) })
                            ServicesAtLoad[service] = EcoIdeIntegration.GetService(service);
                        return result;
                    }
                });
                if (hr != 0)
                    throw new InvalidOperationException("The package did not load: " + hr);
            }
        }
    }
}
