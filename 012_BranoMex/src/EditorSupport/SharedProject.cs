/*
 * Keeps one SharedProject per project file name in a static table. A reference count lets several
 * IntellisenseProject instances for the same file share one ProjectInfo, one item collection and
 * one code-completion services object. Acquire creates or reuses the entry and increments the
 * count. Release decrements the count and, at zero, closes the ProjectInfo if needed, refreshes
 * and drops the item collection, and removes the entry. Each Acquire is matched by one Release.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell;
using BranoMex.Prirara.VisualStudio.Utilities;

namespace EditorSupport {
    /// <summary>
    ///  Holds the most essential information about the loaded projects.
    /// </summary>
    public partial class SharedProject {

        /// <summary>
        /// Keyed by the file name string as passed in, compared with the dictionary's default,
        /// case-sensitive comparer.
        /// </summary>
        private static Dictionary<string, SharedProject> instances = new Dictionary<string, SharedProject>();		

        private int referenceCount;
        private string projectFile;
        private ItemCollection files;
        private ProjectInfo projectInfo;
        

        protected SharedProject
            (string fileName, Microsoft.VisualStudio.Shell.Interop.IVsHierarchy hierarchy) {
            referenceCount = 0;
            files = new ItemCollection();
            projectFile = fileName;

            // An existing ProjectInfo for this file is reused as is; only a newly created one is
            // marked RefreshPending.
            if (!ProjectInfo.ProjectInfos.TryGetValue(fileName, out projectInfo)) {
                projectInfo = new ProjectInfo(fileName, hierarchy);
                projectInfo.RefreshPending = true;
            }

            // The services object is taken from the ProjectInfo, so instances that share a
            // ProjectInfo also share services.
            ags = projectInfo.Project;
        }

        /// <summary>
        /// Each call lowers the count by one; cleanup runs only on the call that brings it to
        /// exactly zero.
        /// </summary>
        public void Release() {
            referenceCount = (referenceCount - 1);

            if ((referenceCount == 0)) {
                // The ProjectInfo is closed only while its RefreshPending flag is still set.
                if (projectInfo.RefreshPending)
                    projectInfo.Close();

                projectInfo = null;
                files.Refresh();
                files = null;
                instances.Remove(projectFile);
            }
        }

        public static SharedProject Acquire(string fileName, Microsoft.VisualStudio.Shell.Interop.IVsHierarchy hierarchy) {
            SharedProject result = null;

            // The lookup only fills result; the null check below decides whether to create an
            // entry.
            if (SharedProject.instances.TryGetValue(fileName, out result)) {
            }

            if ((result == null)) {
                result = new SharedProject(fileName, hierarchy);
                SharedProject.instances.Add(fileName, result);
            }

            // The count rises for both new and reused entries, so the first Acquire leaves it at
            // 1.
            result.referenceCount = (result.referenceCount + 1);

            return result;
        }

        public String Name {
            get
            {
                return projectFile;
            }
            set
            {
                projectFile = value;
            }
        }

        public ItemCollection Files {
            get
            {
                return files;
            }
            set
            {
                files = value;
            }
        }

        public ProjectInfo ProjectInfoRef {
            get
            {
                return projectInfo;
            }
            set
            {
                projectInfo = value;
            }
        }

        public global::CodeCompletion.CodeCompletionProvider Services {
            get
            {
                return ags;
            }
            set
            {
                ags = value;
            }
        }
    }
}
