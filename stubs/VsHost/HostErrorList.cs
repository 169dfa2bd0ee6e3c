// Part of the Visual Studio host stand-in (stubs/VsHost): the Error List (IVsErrorList, which is
// also the task list IVsTaskList its providers register with). On RefreshTasks it reads the
// provider's tasks again, as the real list does, and keeps them as "Category: text" lines.
// Only the members the package calls exist; see StandIn.
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace VsHost
{
    public class HostErrorList
    {
        readonly List<uint> cookies = new List<uint>();
        readonly Dictionary<uint, IVsTaskProvider> providers = new Dictionary<uint, IVsTaskProvider>();
        readonly Dictionary<uint, List<string>> tasks = new Dictionary<uint, List<string>>();

        /// <summary>Whether the list has been brought to the front.</summary>
        public bool InFront;

        /// <summary>The tasks of all providers, in the order the providers registered.</summary>
        public List<string> Tasks
        {
            get
            {
                List<string> all = new List<string>();
                foreach (uint cookie in cookies)
                    all.AddRange(tasks[cookie]);
                return all;
            }
        }

        public int RegisterTaskProvider(IVsTaskProvider pProvider, out uint pdwProviderCookie)
        {
            pdwProviderCookie = (uint)cookies.Count + 1;
            cookies.Add(pdwProviderCookie);
            providers[pdwProviderCookie] = pProvider;
            tasks[pdwProviderCookie] = new List<string>();
            return 0;
        }

        public int RefreshTasks(uint dwProviderCookie)
        {
            List<string> list = tasks[dwProviderCookie];
            list.Clear();
            IVsEnumTaskItems items;
            providers[dwProviderCookie].EnumTaskItems(out items);
            IVsTaskItem[] item = new IVsTaskItem[1];
            uint[] fetched = new uint[1];
            while (items.Next(1, item, fetched) == 0 && fetched[0] == 1)
            {
                string text;
                item[0].get_Text(out text);
                IVsErrorItem error = item[0] as IVsErrorItem;
                uint category;
                if (error != null && error.GetCategory(out category) == 0)
                    text = (TaskErrorCategory)category + ": " + text;
                list.Add(text);
            }
            return 0;
        }

        public int BringToFront()
        {
            InFront = true;
            return 0;
        }
    }
}
