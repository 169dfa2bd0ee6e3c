using Microsoft.Build.Utilities;
using System.Resources;

namespace TwineCompile.Ref.Common.Metadata
{
    /// <summary>
    /// Responsible for fetching resources from the appropriate locations.  Later this might
    /// be replaced by actual satellite resources attached to the task.
    /// </summary>
    public static class TaskResources
    {
        /// <summary>
        /// Fetch the string resource using the specific metadata instance.  Later
        /// this will allow for fields to specify their TaskResources to be used instead
        /// of the tool specific.
        /// </summary>
        /// <param name="taskMetadata"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetString(TaskMetadata taskMetadata, string name)
        {
            // Returns the key unchanged; the metadata is not consulted.
            return name;
        }

        /// <summary>
        /// Fetch the string resource using the specific metadata instance.
        /// </summary>
        /// <param name="rm"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string GetString(object rm, string name)
        {
            // Returns the key unchanged whatever rm holds.
            return name;
        }
    }
}
