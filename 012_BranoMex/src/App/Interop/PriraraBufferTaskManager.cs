/*
 * Enumerates a list of task items with a cursor: Next copies items out and advances it, Skip only
 * advances it, Reset returns it to the start, and Clone copies it onto the same list.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace App.Interop
{
    // Implementation for the task enumeration
    public class TaskItemEnumerator : IVsEnumTaskItems
    {
        List<TaskItem> items;
        /// <summary>
        /// Index of the next item to hand out; Skip and Next move it forward, and Reset sets it
        /// back to zero.
        /// </summary>
        int position = 0;
        public TaskItemEnumerator(List<TaskItem> items2)
        {
            items = items2;
        }

        public int Skip(uint count)
        {
            if (position + (int)count > items.Count)
                return 1;

            position += (int)count;

            return 0;
        }

        public int Reset()
        {
            position = 0;
            return 0;
        }

        public int Next(uint count, IVsTaskItem[] result, uint[] fetched)
        {
            // Clamps the request to the items left: with 5 items, position 3 and count 4, only 2
            // are copied; with none left the call fails.
            if (position + (int)count > items.Count)
                count = (uint)(items.Count - position);

            if (count == 0)
                return unchecked((int)0x80070057); // E_INVALIDARG

            // Get the next count number of tasks
            for (int i = 0; i < count; i++)
            {
                result[i] = items[position++];
            }

            if (fetched != null && fetched.Length > 0)
                fetched[0] = count;

            // Return success
            return 0;
        }

        public int Clone(out IVsEnumTaskItems result)
        {
            // The clone shares this list, so it sees the same items, but it moves its own cursor.
            TaskItemEnumerator clone = new TaskItemEnumerator(items);
            clone.position = position;
            result = clone;
            return 0;
        }
    }
}
