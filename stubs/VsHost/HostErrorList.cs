// Part of the Visual Studio host stand-in (stubs/VsHost): the Error List (IVsErrorList, which is
// also the task list IVsTaskList its providers register with). On RefreshTasks it reads the
// provider's tasks again, as the real list does, and keeps them as "Category: text" lines.
// Only the members the package calls exist; see StandIn.
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace VsHost
{
    public class HostErrorList
    {
        /// <summary>The registered providers and the tasks last read from each; a provider's cookie is its place plus one.</summary>
        readonly List<KeyValuePair<IVsTaskProvider, List<string>>> providers = new List<KeyValuePair<IVsTaskProvider, List<string>>>();

        /// <summary>Whether the list has been brought to the front.</summary>
        public bool InFront;

        /// <summary>The tasks of all providers, in the order the providers registered.</summary>
        public List<string> Tasks
        {
            get { return providers.SelectMany(p => p.Value).ToList(); }
        }

        public int RegisterTaskProvider(IVsTaskProvider pProvider, out uint pdwProviderCookie)
        {
            providers.Add(new KeyValuePair<IVsTaskProvider, List<string>>(pProvider, new List<string>()));
            pdwProviderCookie = (uint)providers.Count;
            return 0;
        }

        public int RefreshTasks(uint dwProviderCookie)
        {
            KeyValuePair<IVsTaskProvider, List<string>> provider = providers[(int)dwProviderCookie - 1];
            List<string> list = provider.Value;
            list.Clear();
            IVsEnumTaskItems items;
            provider.Key.EnumTaskItems(out items);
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

        /// <summary>A provider leaves the list: its tasks go (its place stays, so the other cookies hold).</summary>
        public int UnregisterTaskProvider(uint dwProviderCookie)
        {
            providers[(int)dwProviderCookie - 1].Value.Clear();
            return 0;
        }

        public int BringToFront()
        {
            InFront = true;
            return 0;
        }
    }
}
